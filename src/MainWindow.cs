using System;
using Foundation;
using AppKit;
using quameVik.CoreFoundation;
using quameVik.CoreModule;

namespace lanriTec
{
	[Register("MainWindow")]
	public class MainWindow : tbWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public MainWindow(IntPtr handle) : base(handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public MainWindow(NSCoder coder) : base(coder)
		{
		}
		// Shared initialization code
		[Export("init")]
		public MainWindow()
		{
		}

		#endregion

        /// <summary>
        /// Closing the main window closes every other open window, so none outlive it when the app
        /// quits.
        /// </summary>
        protected override void OnWindowWillClose(object sender, EventArgs e)
        {
            foreach (tbWindow win in MyWindow.OpenWindows)
            {
                // Skips this window, which is already closing, to avoid closing it twice.
                if (win != this)
                {
                    win.Close();
                }
            }

            // Runs only after the other windows are closed, so base cleanup sees the final window
            // list.
            base.OnWindowWillClose(sender, e);
        }      
	}
}
