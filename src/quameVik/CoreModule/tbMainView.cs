/*
 * A view that sizes itself to 860x600 and lays out three title-bar buttons, dimming them to half
 * opacity unless its window is key and the application active. tbWindow.BindingWindowEvent calls
 * CheckActiveState on key changes, and StartListen adds a call on application activation.
 */
using System.Linq;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

namespace quameVik.CoreModule
{
	/// <summary>
	/// The main window's view: its default size, and the title bar's tool buttons.
	/// </summary>
	public class tbMainView : NSView
	{
		const double DefaultWidth = 860, DefaultHeight = 600, ButtonSize = 12, ButtonSpace = 8;

		// Close, minimize and resize, left to right.
		readonly NSButton[] toolButtons = { new NSButton(), new NSButton(), new NSButton() };

		public tbMainView()
		{
			foreach (NSButton button in toolButtons)
			{
				AddSubview(button);
			}
		}

		public NSColor tbBackgroundColor { get; set; }
		public bool tbButtonResize { get; set; } = true;
		public bool tbMaximizeWhenDoubleClick { get; set; } = true;
		public double tbTitleHeight { get; set; } = 38;
		public bool IsActive { get; private set; }

		public void InitSize()
		{
			Frame = new CGRect(Frame.Location, new CGSize(DefaultWidth, DefaultHeight));
		}

		public void AutoLayoutToolButton()
		{
			// Hiding the resize button before the loop lets the visible ones close up, so no gap
			// is left where it was.
			toolButtons[2].Hidden = !tbButtonResize;
			double x = ButtonSpace;
			foreach (NSButton button in toolButtons.Where(b => !b.Hidden))
			{
				// This puts each button's centre at the title bar's centre, counted up from the
				// bottom: with height 600 and title 38, y = 600 - (38 + 12) / 2 = 575, and x runs
				// 8, 28, 48.
				button.Frame = new CGRect(x, Frame.Height - (tbTitleHeight + ButtonSize) / 2, ButtonSize, ButtonSize);
				x += ButtonSize + ButtonSpace;
			}
		}

		public void StartListen()
		{
			NSApplication.SharedApplication.DidBecomeActive += (sender, e) => CheckActiveState(Window);
		}

		public void CheckActiveState(NSWindow window)
		{
			IsActive = window != null && window.IsKeyWindow && NSApplication.SharedApplication.Active;
			foreach (NSButton button in toolButtons)
			{
				button.AlphaValue = IsActive ? 1 : 0.5;
			}
		}

		/// <summary>
		/// Names the app menu's Quit item and points it at the application.
		/// </summary>
		public static void InitMenu()
		{
			NSMenuItem[] items = NSApplication.SharedApplication.MainMenu.ItemAt(0).Submenu.ItemArray();
			NSMenuItem quit = items[items.Length - 1];
			quit.Title = LanguageInterface.Instance().GetStringTrim("WeChat.Menu.Exit");
			quit.Action = new Selector("terminate:");
		}
	}
}
