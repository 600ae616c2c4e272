/*
 * Controller for the main window: it loads the MainWindow nib, builds a tbMainView and places it
 * in the window's frame view, sizes and centers the window to that view, and disables the zoom and
 * full-screen buttons. Loading runs LoadWindow, then InitWindow, then WindowDidLoad, which starts
 * the view listening; mMainView must therefore exist before StartListen.
 */
using System;

using Foundation;
using AppKit;
using quameVik.CoreFoundation;
using quameVik.CoreModule;
using CoreGraphics;

namespace lanriTec
{
	[Register("MainWindowController")]
	public class MainWindowController : NSWindowController
	{
		#region Constructors

		// Called when created from unmanaged code
		public MainWindowController(IntPtr handle) : base(handle)
		{
            Initialize();
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public MainWindowController(NSCoder coder) : base(coder)
		{
            Initialize();
		}
		// Call to load from the XIB/NIB file
		public MainWindowController() : base("MainWindow")
		{
            Initialize();
		}

        public MainWindowController(string newCreate)
        {
            Initialize();
        }
		// Shared initialization code
		void Initialize()
        {

		}

		#endregion

        tbMainView mMainView;

        public new MainWindow Window
        {
			// Casts the base window, so a nib whose window is not a MainWindow throws
			// InvalidCastException here.
			get { return (MainWindow)base.Window; }
		}

        public tbMainView CreateMainView()
        {
            tbMainView view = new tbMainView();
            view.SetFrameOrigin(CGPoint.Empty);
            // Width and height are sizable, so the view follows the window when it resizes.
            view.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            view.tbBackgroundColor = WeixinHelper.BackgroundColor;
            view.tbButtonResize = false;
            view.tbMaximizeWhenDoubleClick = false;
            view.InitSize();
            view.AutoLayoutToolButton();
            return view;
        }

        public void InitWindow(NSWindow win = null)
        {
            ShouldCascadeWindows = false;

            mMainView = CreateMainView();

            // A passed window replaces the controller's window before setup; null keeps the
            // nib-loaded one.
            if (win != null)
            {
                base.Window = win;
            }

            // The window takes the view's size at origin zero, and Center below then moves it.
            Window.SetFrame(new CGRect(CGPoint.Empty, mMainView.Frame.Size), true);
            // Inserted into the frame view beneath its first subview; this throws if the frame
            // view has no subviews.
            this.Window.ContentView.Superview.AddSubview(mMainView, NSWindowOrderingMode.Below, this.Window.ContentView.Superview.Subviews[0]);
            Window.tbTitleHeight = mMainView.tbTitleHeight;
            this.Window.Center();
            Window.BindingWindowEvent(mMainView);

            Window.StandardWindowButton(NSWindowButton.ZoomButton).Enabled = false;
            Window.ButtonResize = false;

            try
            {
                // The full-screen button can be null, and any exception here is logged rather than
                // stopping setup.
                NSButton btn = Window.StandardWindowButton(NSWindowButton.FullScreenButton);
                if (btn != null)
                {
                    btn.Hidden = true;
                }
            }
            catch(Exception e)
            {
                Common.LogException(e.ToString(), "MainWindowController.InitWindow");
            }
        }

        public override void WindowDidLoad()
        {
            base.WindowDidLoad();
            StartListen();
        }

        public void StartListen()
        {
            mMainView.StartListen();
            mMainView.CheckActiveState(Window);
        }

        /// <summary>
        /// base.LoadWindow loads the nib first, so Window is usable when InitWindow runs.
        /// </summary>
        public override void LoadWindow()
        {
            base.LoadWindow();
            InitWindow();
        }
    }
}
