/*
 * Zips every file under folder into zipFile, which must not exist yet.
 */
using System.IO.Compression;

namespace quameVik.CoreFoundation
{
	public static class Utility
	{
		public static void PackFiles(string zipFile, string folder)
		{
			ZipFile.CreateFromDirectory(folder, zipFile);
		}
	}
}
