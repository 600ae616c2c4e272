/*
 * A window that adds itself to MyWindow's list in each constructor and removes itself when
 * WillClose fires; ButtonResize maps onto the Resizable style flag.
 */
using System;
using AppKit;
using Foundation;

namespace quameVik.CoreModule
{
	/// <summary>
	/// A window listed in MyWindow.OpenWindows until it closes.
	/// </summary>
	public class tbWindow : NSWindow
	{
		public tbWindow(IntPtr handle) : base(handle)
		{
			Open();
		}

		public tbWindow(NSCoder coder) : base(coder)
		{
			Open();
		}

		public tbWindow()
		{
			Open();
		}

		void Open()
		{
			MyWindow.Windows.Add(this);
			WillClose += OnWindowWillClose;
		}

		public double tbTitleHeight { get; set; }

		public bool ButtonResize
		{
			get { return StyleMask.HasFlag(NSWindowStyle.Resizable); }
			set { StyleMask = value ? StyleMask | NSWindowStyle.Resizable : StyleMask & ~NSWindowStyle.Resizable; }
		}

		protected virtual void OnWindowWillClose(object sender, EventArgs e)
		{
			MyWindow.Windows.Remove(this);
		}

		public void BindingWindowEvent(tbMainView view)
		{
			// Both events call the same check, which reads the current key state rather than which
			// event fired.
			DidBecomeKey += (sender, e) => view.CheckActiveState(this);
			DidResignKey += (sender, e) => view.CheckActiveState(this);
		}
	}
}
