using System;
using AppKit;
using Foundation;
using lanriTec;

namespace quameVik.Android
{
	public static class ChatWebPage
	{
		// The URL scheme that Info.plist registers for the program.
		public const string AppScheme = "lanritec";

		/// <summary>
		/// The program's own links bring the main window forward; other addresses open with the system.
		/// </summary>
		public static void Navigating(string url, NSObject sender)
		{
			if (new Uri(url).Scheme == AppScheme)
			{
				AppDelegate.Instance.MWController.Window.MakeKeyAndOrderFront(sender);
			}
			else
			{
				NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(url));
			}
		}
	}
}
