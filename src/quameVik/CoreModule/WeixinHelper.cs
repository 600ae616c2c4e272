using System;
using System.Diagnostics;
using System.IO;
using AppKit;
using quameVik.CoreFoundation;

namespace quameVik.CoreModule
{
	public static class WeixinHelper
	{
		public static readonly NSColor BackgroundColor = NSColor.FromRgb(0.96, 0.96, 0.96);

		/// <summary>
		/// Writes when this run started and how many seconds it has lasted.
		/// </summary>
		public static void UpdateSoftRunTime()
		{
			DateTime start = Process.GetCurrentProcess().StartTime;
			Folder.CheckFolder(Folder.AppDataFolder);
			File.WriteAllText(Path.Combine(Folder.AppDataFolder, "RunTime.txt"), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", start, (long)(DateTime.Now - start).TotalSeconds));
		}
	}
}
