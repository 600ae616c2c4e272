/*
 * Appends timestamped lines to a per-day exception log, gives the entry assembly's name, which
 * Folder uses for the app data path, and opens a path with the workspace.
 */
using System;
using System.IO;
using System.Reflection;
using AppKit;

namespace quameVik.CoreFoundation
{
	public static class Common
	{
		static readonly object LogLock = new object();

		/// <summary>
		/// Appends to today's Exception&lt;yyyyMMdd&gt;.txt, the files that the error log export packs.
		/// </summary>
		public static void LogException(string text, string where)
		{
			// The lock keeps concurrent callers in this process from appending at the same moment.
			lock (LogLock)
			{
				Folder.CheckFolder(Folder.ExceptionFolder);
				File.AppendAllText(Path.Combine(Folder.ExceptionFolder, string.Format("Exception{0:yyyyMMdd}.txt", DateTime.Now)),
								   string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}{3}", DateTime.Now, where, text, Environment.NewLine));
			}
		}

		public static string GetApplicationName()
		{
			return Assembly.GetEntryAssembly().GetName().Name;
		}

		public static void OpenExplorer(string path)
		{
			NSWorkspace.SharedWorkspace.OpenFile(path);
		}
	}
}
