/*
 * Starts a Cocoa application and sets up its single main window. Main initialises NSApplication
 * and runs its loop, logging any exception that escapes. On launch the delegate creates the window
 * controller; reading its Window loads the window, and LoadWindow then builds the custom main view
 * and inserts it into the window. WindowDidLoad then starts the view listening. Closing the main
 * window also closes the other open windows, and quitting first clears temporary data unless a
 * flag cancels it.
 */
using System;
using AppKit;
using Foundation;
using quameVik.CoreModule;
using CoreGraphics;

namespace lanriTec
{
	static class MainClassWechat
	{
		static void Main (string[] args)
		{
			try 
			{
				NSApplication.Init ();
				NSApplication.Main(args);
			}
			catch (Exception ex)
			{
				// An exception escaping the run loop is logged, not rethrown, so Main then returns
				// normally.
				tbMessageBox.LogException (ex.ToString (), "MainClass.Main");
			}
		}
	}

	[Register("MainWindowWechat")]
	public class MainWindowWechat : tbWindow
	{
		public MainWindowWechat (IntPtr handle) : base (handle)
		{
		}
		[Export ("initWithCoder:")]
		public MainWindowWechat (NSCoder coder) : base (coder)
		{
		}
		[Export ("init")]
		public MainWindowWechat() : base()
		{
		}

		protected override void OnWindowWillClose (object sender, EventArgs e)
		{
			// Every open window other than this one is closed before the base close handling runs.
			foreach (tbWindow win in MyWindow.OpenWindows) 
			{
				if (win != this)
					win.Close ();
			}
			base.OnWindowWillClose (sender, e);
		}
	}

	[Register("MainWindowWechatController")]
	public class MainWindowWechatController : NSWindowController
	{
		tbMainView mMainView = null;

#region Constructors

		#pragma warning disable 1591
		public MainWindowWechatController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public MainWindowWechatController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}


		/// <summary>
		/// Loads the window from the nib named "MainWindowWechat".
		/// </summary>
		public MainWindowWechatController () : base ("MainWindowWechat")
		{
			Initialize ();
		}

		public new MainWindowWechat Window { get { return (MainWindowWechat )base.Window; } }

		void Initialize ()
		{
		}

		#pragma warning restore 1591

#endregion
//===============================================================

		public tbMainView CreateMainView()
		{
			tbMainView view = new tbMainView ();
			view.SetFrameOrigin (CGPoint.Empty);
			view.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			view.tbBackgroundColor = WeixinHelper.BackgroundColor;
			view.tbButtonResize = false;
			view.tbMaximizeWhenDoubleClick = false;
			view.InitSize ();
			view.AutoLayoutToolButton ();
			return view;
		}

		/// <summary>
		/// A non-null win replaces the controller's window; with null, the loaded window is used.
		/// mMainView is first assigned here, so StartListen depends on this having run.
		/// </summary>
		public void InitWindow(NSWindow win = null)
		{
			ShouldCascadeWindows = false;
			mMainView = CreateMainView ();
			if (win != null)
				base.Window = win;
			// The window takes the view's size at origin zero, and Center then moves it.
			Window.SetFrame(new CGRect(CGPoint.Empty, mMainView.Frame.Size), true);
			// The view goes into the window's frame view, below the first existing subview, so it
			// is drawn behind that subview.
			Window.ContentView.Superview.AddSubview (mMainView, NSWindowOrderingMode.Below, Window.ContentView.Superview.Subviews [0]);
			Window.tbTitleHeight = mMainView.tbTitleHeight;
			Window.Center ();
			Window.BindingWindowEvent (mMainView);
			Window.StandardWindowButton (NSWindowButton.ZoomButton).Enabled = false;
			Window.ButtonResize = false;
			// A failure looking up or hiding the full-screen button is only logged, and the setup
			// already done stays in place.
			try 
			{
				var fullScreenButton = Window.StandardWindowButton (NSWindowButton.FullScreenButton);
				if (fullScreenButton != null)
					fullScreenButton.Hidden = true;
			}
			catch (Exception e)
			{
				tbMessageBox.LogException(e.ToString(), "MainWindowController.InitWindow");
			}
		}

		public override void WindowDidLoad ()
		{
			base.WindowDidLoad ();
			StartListen ();
		}

		public void StartListen()
		{
			mMainView.StartListen ();
			mMainView.CheckActiveState (Window);
		}

		public override void LoadWindow ()
		{
			base.LoadWindow ();
			InitWindow ();
		}
	}

	[Register("AppDelegateWechat")]
	public class AppDelegateWechat : NSApplicationDelegate
	{
		public static AppDelegateWechat Instance{get{ return NSApplication.SharedApplication.Delegate as AppDelegateWechat; }}
		MainWindowWechatController mainWindowController;

		public MainWindowWechatController MWController{get{ return mainWindowController; }}

		[Outlet]
		NSMenu mainMenu { get; set; }

		public void ExitApp()
		{
			NSApplication.SharedApplication.Terminate (this);
		}

		public override void DidFinishLaunching (NSNotification notification)
		{
			// Reading Window loads the window, running LoadWindow, then InitWindow, then
			// WindowDidLoad and StartListen, all before the window is shown.
			mainWindowController = new MainWindowWechatController ();
			mainWindowController.Window.MakeKeyAndOrderFront (this);
			mainWindowController.Window.PreferredBackingLocation = NSWindowBackingLocation.MainMemory;
			tbMainView.InitMenu ();
		}

		public override bool ApplicationShouldTerminateAfterLastWindowClosed (NSApplication sender)
		{
			return true;
		}

		public override NSApplicationTerminateReply ApplicationShouldTerminate (NSApplication sender)
		{
			// Quitting is cancelled while AppleWeixin.HaveExited is true. Otherwise temporary data
			// is cleared and run time recorded before the app quits at once.
			if (AppleWeixin.HaveExited)
				return NSApplicationTerminateReply.Cancel;
			AppleWeixin.ClearTemp ();
			WeixinHelper.UpdateSoftRunTime ();
			return NSApplicationTerminateReply.Now;
		}

		void ReleaseDesignerOutlets ()
		{
			if (mainMenu != null) {
				mainMenu.Dispose ();
				mainMenu = null;
			}
		}
	}
}
