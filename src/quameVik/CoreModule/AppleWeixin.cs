/*
 * Holds a settable exit flag and empties the temp folder by deleting and recreating it; any
 * failure is logged, not thrown.
 */
using System;
using System.IO;
using quameVik.CoreFoundation;

namespace quameVik.CoreModule
{
	public static class AppleWeixin
	{
		public static bool HaveExited { get; set; }

		public static void ClearTemp()
		{
			try
			{
				if (Directory.Exists(Folder.TempFolder))
				{
					Directory.Delete(Folder.TempFolder, true);
				}
				Folder.CheckFolder(Folder.TempFolder);
			}
			catch (Exception e)
			{
				Common.LogException(e.ToString(), "AppleWeixin.ClearTemp");
			}
		}
	}
}
