/*
 * Looks for a newer release: the update text is downloaded, its first non-empty line is parsed as
 * a Version and compared with the current one, and when it is newer the user may open the second
 * line's address. With showMessage false only a newer version is shown; being up to date or
 * failing then stays silent apart from the exception log.
 */
using System;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using AppKit;
using Foundation;
using quameVik.CoreFoundation;

namespace quameVik.CoreModule
{
	public static class UpdateHelper
	{
		/// <summary>
		/// Asks the update server for its newest version (first line) and download address (second
		/// line). A null updateUrl is the UpdateUrl setting, a null currentVersion the program's own.
		/// </summary>
		public static void CheckSoftUpdate(bool showMessage, string updateUrl, string currentVersion)
		{
			LanguageInterface language = LanguageInterface.Instance();
			string caption = language.GetStringTrim("Common.Info");
			try
			{
				string[] answer;
				using (WebClient client = new WebClient())
				{
					// Splitting on both \r and \n with empty entries removed accepts either line
					// ending.
					answer = client.DownloadString(updateUrl ?? ConfigurationManager.AppSettings["UpdateUrl"]).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				}
				Version newest = new Version(answer[0].Trim());
				if (newest > new Version(currentVersion ?? Assembly.GetEntryAssembly().GetName().Version.ToString(3)))
				{
					if (tbMessageBox.Show(string.Format(language.GetStringTrim("Main.Message.NewVersion"), newest), caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
					{
						NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(answer[1].Trim()));
					}
				}
				else if (showMessage)
				{
					tbMessageBox.Show(language.GetStringTrim("Main.Message.LatestVersion"), caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception e)
			{
				Common.LogException(e.ToString(), "UpdateHelper.CheckSoftUpdate");
				if (showMessage)
				{
					tbMessageBox.Show(language.GetStringTrim("Main.Message.UpdateFailed"), caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
	}
}
