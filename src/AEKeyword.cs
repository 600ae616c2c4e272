/*
 * Four-character Apple Event keyword codes packed into 32-bit integers; AppDelegate uses
 * DirectObject to read the argument of a get-URL event.
 */
namespace lanriTec
{
    public static class AEKeyword
    {
        private static uint Create(string key)
        {
            // The first character goes in the top byte, so "errn" gives 0x6572726E; only four
            // characters are read, and a shorter key throws.
            return ((uint)key[0] << 24) | ((uint)key[1] << 16) | ((uint)key[2] << 8) | ((uint)key[3] << 0);
        }

        public static readonly uint DirectObject = Create("----");
        public static readonly uint ErrorNumber = Create("errn");
        public static readonly uint ErrorString = Create("errs");
        public static readonly uint ProcessSerialNumber = Create("psn ");
        public static readonly uint PreDispatch = Create("phac");
        public static readonly uint SelectProc = Create("selh");
        public static readonly uint AERecorderCount = Create("recr");
        public static readonly uint AEVersion = Create("vers");
    }
}
