using System;
using System.IO;

namespace quameVik.CoreFoundation
{
	/// <summary>
	/// The program's folders, all under one app data folder in the user's home.
	/// </summary>
	public static class Folder
	{
		public static readonly string AppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Application Support", Common.GetApplicationName());
		public static readonly string ExceptionFolder = Path.Combine(AppDataFolder, "Exception");
		public static readonly string TempFolder = Path.Combine(AppDataFolder, "Temp");

		public static void CheckFolder(string path)
		{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
	}
}
