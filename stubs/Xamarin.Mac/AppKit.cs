// Stand-in for Xamarin.Mac's AppKit: only the members lanriTec calls. There is no screen: nibs are
// read from the .xib files beside the program, windows and alerts are printed, and the run loop
// takes one command a line from standard input (menu I J, url TEXT, close) until it ends.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public enum NSApplicationTerminateReply
	{
		Cancel = 0,
		Now = 1,
	}

	[Flags]
	public enum NSViewResizingMask
	{
		WidthSizable = 2,
		HeightSizable = 16,
	}

	[Flags]
	public enum NSWindowStyle
	{
		Resizable = 8,
	}

	public enum NSWindowOrderingMode
	{
		Below = -1,
		Above = 1,
	}

	public enum NSWindowButton
	{
		ZoomButton = 2,
		FullScreenButton = 7,
	}

	public enum NSWindowBackingLocation
	{
		Default = 0,
		MainMemory = 2,
	}

	public enum NSAlertStyle
	{
		Warning = 0,
		Informational = 1,
		Critical = 2,
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching(NSNotification notification)
		{
		}

		public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
		{
			return false;
		}

		public virtual NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender)
		{
			return NSApplicationTerminateReply.Now;
		}
	}

	public class NSApplication : NSObject
	{
		internal readonly List<NSWindow> Windows = new List<NSWindow>();
		readonly MainLoop loop = new MainLoop();

		public static NSApplication SharedApplication { get; private set; }
		public NSApplicationDelegate Delegate { get; set; }
		public NSMenu MainMenu { get; set; }
		public NSWindow KeyWindow { get; internal set; }
		public bool Active { get; private set; }
		internal bool Running { get; private set; }

		public event EventHandler DidBecomeActive;

		public static void Init()
		{
			SharedApplication = new NSApplication();
		}

		public static void Main(string[] args)
		{
			NSApplication app = SharedApplication;
			SynchronizationContext.SetSynchronizationContext(app.loop);
			XDocument info = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Info.plist"));
			Nib.Load(info.Descendants("key").First(k => k.Value == "NSMainNibFile").ElementsAfterSelf().First().Value, app);
			app.Delegate.DidFinishLaunching(new NSNotification());
			// Active is set true here and never cleared; AppKit sets it false whenever another
			// application comes forward.
			app.Active = true;
			app.DidBecomeActive?.Invoke(app, EventArgs.Empty);
			app.Run();
		}

		void Run()
		{
			Running = true;
			for (int i = 0; i < MainMenu.Count; i++)
			{
				NSMenuItem menu = MainMenu.ItemAt(i);
				Console.WriteLine("menu {0} {1}: {2}", i, menu.Title, string.Join(" | ", menu.Submenu.ItemArray().Select(item => item.IsSeparatorItem ? "-" : item.Title)));
			}
			Windows.ForEach(window => window.Print());
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Split(new[] { ' ' }, 2);
				if (words[0] == "menu")
				{
					int[] at = words[1].Split(' ').Select(int.Parse).ToArray();
					MainMenu.ItemAt(at[0]).Submenu.ItemAt(at[1]).Click();
				}
				else if (words[0] == "url")
				{
					NSAppleEventManager.SharedAppleEventManager.Send(AEEventClass.Internet, AEEventID.GetUrl, new NSAppleEventDescriptor(words.Length > 1 ? words[1] : null));
				}
				else if (words[0] == "close" && KeyWindow != null)
				{
					KeyWindow.Close();
				}
				loop.RunPosted(false);
			}
			loop.RunPosted(true);
		}

		[Export("terminate:")]
		public void Terminate(NSObject sender)
		{
			NSApplicationTerminateReply reply = Delegate.ApplicationShouldTerminate(this);
			Console.WriteLine("terminate: {0}", reply);
			if (reply == NSApplicationTerminateReply.Now)
			{
				Environment.Exit(0);
			}
		}
	}

	// The main thread's queue: work posted to it (a BackgroundWorker's completion) runs between
	// commands, and at the end of the input once every operation started on it has finished.
	class MainLoop : SynchronizationContext
	{
		readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();
		int operations;

		public override void Post(SendOrPostCallback d, object state)
		{
			posted.Add(() => d(state));
		}

		public override void OperationStarted()
		{
			Interlocked.Increment(ref operations);
		}

		public override void OperationCompleted()
		{
			Interlocked.Decrement(ref operations);
		}

		internal void RunPosted(bool untilDone)
		{
			Action action;
			while (posted.TryTake(out action, untilDone && operations > 0 ? 100 : 0) || (untilDone && operations > 0))
			{
				action?.Invoke();
			}
		}
	}

	// Reads an Interface Builder .xib: makes its objects, then sets their outlets and actions.
	static class Nib
	{
		static readonly Dictionary<string, Type> Kinds = new Dictionary<string, Type>
		{
			{ "menu", typeof(NSMenu) }, { "menuItem", typeof(NSMenuItem) }, { "window", typeof(NSWindow) }, { "view", typeof(NSView) },
		};

		internal static void Load(string name, NSObject owner)
		{
			Dictionary<string, object> ids = new Dictionary<string, object> { { "-2", owner } };
			List<Tuple<object, XElement>> links = new List<Tuple<object, XElement>>();
			foreach (XElement element in XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".xib")).Root.Element("objects").Elements())
			{
				Make(element, ids, links);
			}
			foreach (Tuple<object, XElement> link in links)
			{
				XElement connection = link.Item2;
				if (connection.Name == "outlet")
				{
					Set(link.Item1, (string)connection.Attribute("property"), ids[(string)connection.Attribute("destination")]);
				}
				else
				{
					// Target -1 is the First Responder: the item then has no target of its own.
					object target;
					ids.TryGetValue((string)connection.Attribute("target"), out target);
					((NSMenuItem)link.Item1).Target = target as NSObject;
					((NSMenuItem)link.Item1).Action = new Selector((string)connection.Attribute("selector"));
				}
			}
		}

		static object Make(XElement element, Dictionary<string, object> ids, List<Tuple<object, XElement>> links)
		{
			string id = (string)element.Attribute("id");
			object made = id == "-2" ? ids[id] : Create((string)element.Attribute("customClass"), element.Name.LocalName);
			if (made == null)
			{
				return null;
			}
			if (id != null)
			{
				ids[id] = made;
			}
			foreach (XAttribute attribute in element.Attributes())
			{
				Set(made, attribute.Name.LocalName, attribute.Value == "YES" ? (object)true : attribute.Value);
			}
			foreach (XElement child in element.Elements())
			{
				if (child.Name == "connections")
				{
					links.AddRange(child.Elements().Select(connection => Tuple.Create(made, connection)));
				}
				else if (child.Name == "items")
				{
					foreach (XElement item in child.Elements())
					{
						((NSMenu)made).AddItem((NSMenuItem)Make(item, ids, links));
					}
				}
				else
				{
					Set(made, (string)child.Attribute("key"), Make(child, ids, links));
				}
			}
			return made;
		}

		static object Create(string customClass, string element)
		{
			Type type = customClass == null ? (Kinds.ContainsKey(element) ? Kinds[element] : null)
				: Assembly.GetEntryAssembly().GetTypes().FirstOrDefault(t => t.GetCustomAttributes<RegisterAttribute>().Any(r => r.Name == customClass));
			if (type == null)
			{
				return null;
			}
			ConstructorInfo fromCoder = type.GetConstructor(new[] { typeof(NSCoder) });
			return fromCoder != null ? fromCoder.Invoke(new object[] { new NSCoder() }) : Activator.CreateInstance(type, true);
		}

		// Sets the writable property of that name, the case aside, when the value fits its type.
		static void Set(object target, string name, object value)
		{
			PropertyInfo property = target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(p => p.CanWrite && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) && p.PropertyType.IsInstanceOfType(value));
			if (property != null)
			{
				property.SetValue(target, value);
			}
		}
	}

	public class NSMenu : NSObject
	{
		readonly List<NSMenuItem> items = new List<NSMenuItem>();

		public string Title { get; set; }
		public int Count { get { return items.Count; } }

		public NSMenuItem ItemAt(int index)
		{
			return items[index];
		}

		public NSMenuItem[] ItemArray()
		{
			return items.ToArray();
		}

		public void AddItem(NSMenuItem newItem)
		{
			items.Add(newItem);
		}

		public void RemoveItemAt(int index)
		{
			items.RemoveAt(index);
		}
	}

	public class NSMenuItem : NSObject
	{
		public string Title { get; set; }
		public bool IsSeparatorItem { get; internal set; }
		public long Tag { get; set; }
		public NSMenu Submenu { get; set; }
		public Selector Action { get; set; }
		public NSObject Target { get; set; }

		// A target-less action goes to the First Responder: the application's delegate, then the application.
		internal void Click()
		{
			NSApplication app = NSApplication.SharedApplication;
			if (Action == null)
			{
				return;
			}
			if (Target != null)
			{
				Target.Perform(Action, this);
			}
			else if (!app.Delegate.Perform(Action, this))
			{
				app.Perform(Action, this);
			}
		}
	}

	public class NSView : NSObject
	{
		readonly List<NSView> subviews = new List<NSView>();
		internal NSWindow FrameOf;

		public CGRect Frame { get; set; }
		/// <summary>
		/// Stored only: a frame change never resizes subviews, whereas AppKit resizes them by this
		/// mask.
		/// </summary>
		public NSViewResizingMask AutoresizingMask { get; set; }
		public bool Hidden { get; set; }
		public double AlphaValue { get; set; } = 1;
		public NSView Superview { get; private set; }
		public NSView[] Subviews { get { return subviews.ToArray(); } }
		public NSWindow Window { get { return FrameOf ?? Superview?.Window; } }

		public void SetFrameOrigin(CGPoint newOrigin)
		{
			Frame = new CGRect(newOrigin, Frame.Size);
		}

		public void AddSubview(NSView aView)
		{
			AddSubview(aView, NSWindowOrderingMode.Above, null);
		}

		public void AddSubview(NSView aView, NSWindowOrderingMode place, NSView otherView)
		{
			int at = otherView == null ? (place == NSWindowOrderingMode.Below ? 0 : subviews.Count) : subviews.IndexOf(otherView) + (place == NSWindowOrderingMode.Below ? 0 : 1);
			subviews.Insert(at, aView);
			// A view that already has a superview stays in that one's list too; AppKit removes it
			// from the old superview first.
			aView.Superview = this;
		}

		internal void Remove(NSView aView)
		{
			subviews.Remove(aView);
		}
	}

	public class NSButton : NSView
	{
		public bool Enabled { get; set; } = true;
	}

	// Nothing is drawn, so a colour keeps nothing.
	public class NSColor : NSObject
	{
		public static NSColor FromRgb(double red, double green, double blue)
		{
			return new NSColor();
		}
	}

	public class NSWindow : NSObject
	{
		// The stand-in's screen, which Center places windows on.
		const double ScreenWidth = 1440, ScreenHeight = 900;
		readonly NSView frameView = new NSView();
		readonly Dictionary<NSWindowButton, NSButton> buttons = new Dictionary<NSWindowButton, NSButton>();
		NSView contentView;

		public NSWindow()
		{
			frameView.FrameOf = this;
			ContentView = new NSView();
		}

		public NSWindow(IntPtr handle) : this()
		{
		}

		public NSWindow(NSCoder coder) : this()
		{
		}

		public event EventHandler WillClose;
		public event EventHandler DidBecomeKey;
		public event EventHandler DidResignKey;

		public CGRect Frame { get; private set; }
		public NSWindowStyle StyleMask { get; set; }
		public NSWindowBackingLocation PreferredBackingLocation { get; set; }
		public bool IsKeyWindow { get { return NSApplication.SharedApplication.KeyWindow == this; } }

		public NSView ContentView
		{
			get { return contentView; }
			set
			{
				frameView.Remove(contentView);
				contentView = value;
				frameView.AddSubview(value);
			}
		}

		public void SetFrame(CGRect frameRect, bool display)
		{
			// display is ignored; AppKit redraws the window at once when it is true.
			Frame = frameRect;
		}

		public void Center()
		{
			// Centres exactly on both axes; AppKit puts the window somewhat above the vertical
			// centre.
			Frame = new CGRect((ScreenWidth - Frame.Width) / 2, (ScreenHeight - Frame.Height) / 2, Frame.Width, Frame.Height);
		}

		public NSButton StandardWindowButton(NSWindowButton b)
		{
			if (!buttons.ContainsKey(b))
			{
				buttons[b] = new NSButton();
			}
			return buttons[b];
		}

		public void MakeKeyAndOrderFront(NSObject sender)
		{
			NSApplication app = NSApplication.SharedApplication;
			app.Windows.Remove(this);
			app.Windows.Add(this);
			MoveKey(app.KeyWindow, this);
			if (app.Running)
			{
				Print();
			}
		}

		public void Close()
		{
			WillClose?.Invoke(this, EventArgs.Empty);
			NSApplication app = NSApplication.SharedApplication;
			bool shown = app.Windows.Remove(this);
			Console.WriteLine("closed {0}", GetType().Name);
			if (IsKeyWindow)
			{
				MoveKey(this, app.Windows.LastOrDefault());
			}
			if (shown && app.Windows.Count == 0 && app.Delegate.ApplicationShouldTerminateAfterLastWindowClosed(app))
			{
				app.Terminate(app);
			}
		}

		static void MoveKey(NSWindow from, NSWindow to)
		{
			NSApplication.SharedApplication.KeyWindow = to;
			if (from != to)
			{
				from?.DidResignKey?.Invoke(from, EventArgs.Empty);
				to?.DidBecomeKey?.Invoke(to, EventArgs.Empty);
			}
		}

		internal void Print()
		{
			Console.WriteLine("window {0} {1}x{2} at {3},{4}{5}", GetType().Name, Frame.Width, Frame.Height, Frame.X, Frame.Y, IsKeyWindow ? " key" : "");
		}
	}

	public class NSWindowController : NSObject
	{
		NSWindow window;

		public NSWindowController()
		{
		}

		public NSWindowController(IntPtr handle)
		{
		}

		public NSWindowController(NSCoder coder)
		{
		}

		public NSWindowController(string windowNibName)
		{
			WindowNibName = windowNibName;
		}

		public string WindowNibName { get; private set; }
		public bool ShouldCascadeWindows { get; set; }

		// Loads the nib on first use, then tells the controller.
		public NSWindow Window
		{
			get
			{
				if (window == null && WindowNibName != null)
				{
					LoadWindow();
					WindowDidLoad();
				}
				return window;
			}
			set { window = value; }
		}

		public virtual void LoadWindow()
		{
			Nib.Load(WindowNibName, this);
		}

		public virtual void WindowDidLoad()
		{
		}
	}

	public class NSAlert : NSObject
	{
		readonly List<string> buttons = new List<string>();

		public string MessageText { get; set; }
		public string InformativeText { get; set; }
		public NSAlertStyle AlertStyle { get; set; }

		public NSButton AddButton(string title)
		{
			buttons.Add(title);
			// The returned button is not tied to the alert, so changing it alters nothing; AppKit
			// returns the button the alert will show.
			return new NSButton();
		}

		// Prints the alert and takes the next line with a button's number; the end of the input
		// presses the last button.
		public int RunModal()
		{
			Console.WriteLine("alert {0} {1}: {2}", AlertStyle, MessageText, InformativeText);
			for (int i = 0; i < buttons.Count; i++)
			{
				Console.WriteLine("  {0} {1}", i + 1, buttons[i]);
			}
			string line;
			int pressed = buttons.Count;
			while ((line = Console.ReadLine()) != null && !(int.TryParse(line, out pressed) && pressed >= 1 && pressed <= buttons.Count))
			{
			}
			return 999 + (line == null ? buttons.Count : pressed);
		}
	}

	public class NSWorkspace : NSObject
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();

		public bool OpenFile(string fullPath)
		{
			// Nothing is opened: only the path's existence is checked and printed; NSWorkspace
			// returns whether an application opened it.
			bool found = File.Exists(fullPath) || Directory.Exists(fullPath);
			if (found)
			{
				Console.WriteLine("open {0}", fullPath);
			}
			return found;
		}

		public bool OpenUrl(NSUrl url)
		{
			Console.WriteLine("open {0}", url.AbsoluteString);
			// Always true, since only the address is printed; NSWorkspace reports whether the URL
			// could be opened.
			return true;
		}
	}
}
