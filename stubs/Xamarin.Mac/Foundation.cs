// Stand-in for Xamarin.Mac's Foundation and ObjCRuntime: only the members lanriTec calls, so that it
// runs under Mono with no macOS. Selectors are dispatched to the methods exported under them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObjCRuntime;

namespace ObjCRuntime
{
	public class Selector
	{
		public Selector(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}

namespace Foundation
{
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	public class ExportAttribute : Attribute
	{
		public ExportAttribute(string selector)
		{
			Selector = selector;
		}

		public string Selector { get; private set; }
	}

	public class OutletAttribute : Attribute
	{
	}

	public class NSObject : IDisposable
	{
		public void InvokeOnMainThread(Action action)
		{
			// Runs the action at once on the calling thread; Xamarin.Mac runs it on the main
			// thread and waits for it.
			action();
		}

		/// <summary>
		/// Releases nothing; Xamarin.Mac's Dispose drops the native object reference.
		/// </summary>
		public void Dispose()
		{
		}

		// Sends the selector: false when no method is exported under it.
		internal bool Perform(Selector selector, params object[] args)
		{
			MethodInfo method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.GetCustomAttributes<ExportAttribute>().Any(a => a.Selector == selector.Name));
			if (method == null)
			{
				return false;
			}
			method.Invoke(this, args.Take(method.GetParameters().Length).ToArray());
			return true;
		}
	}

	public class NSNotification : NSObject
	{
	}

	public class NSCoder : NSObject
	{
	}

	public class NSUrl : NSObject
	{
		public NSUrl(string urlString)
		{
			AbsoluteString = urlString;
		}

		public string AbsoluteString { get; private set; }
	}

	public enum AEEventClass : uint
	{
		Internet = 0x4755524C, // 'GURL'
	}

	public enum AEEventID : uint
	{
		GetUrl = 0x4755524C,
	}

	public class NSAppleEventDescriptor : NSObject
	{
		readonly Dictionary<uint, NSAppleEventDescriptor> parameters = new Dictionary<uint, NSAppleEventDescriptor>();

		// An event whose direct object ('----') is the text; an empty text leaves it out.
		internal NSAppleEventDescriptor(string directObject)
		{
			if (!string.IsNullOrEmpty(directObject))
			{
				parameters[0x2D2D2D2D] = new NSAppleEventDescriptor(null) { StringValue = directObject };
			}
		}

		public string StringValue { get; private set; }

		public NSAppleEventDescriptor ParamDescriptorForKeyword(uint keyword)
		{
			NSAppleEventDescriptor value;
			return parameters.TryGetValue(keyword, out value) ? value : null;
		}
	}

	public class NSAppleEventManager : NSObject
	{
		readonly Dictionary<Tuple<AEEventClass, AEEventID>, Tuple<NSObject, Selector>> handlers = new Dictionary<Tuple<AEEventClass, AEEventID>, Tuple<NSObject, Selector>>();

		public static NSAppleEventManager SharedAppleEventManager { get; } = new NSAppleEventManager();

		public void SetEventHandler(NSObject handler, Selector handleEventSelector, AEEventClass eventClass, AEEventID eventID)
		{
			handlers[Tuple.Create(eventClass, eventID)] = Tuple.Create(handler, handleEventSelector);
		}

		internal void Send(AEEventClass eventClass, AEEventID eventID, NSAppleEventDescriptor descriptor)
		{
			Tuple<NSObject, Selector> handler;
			if (handlers.TryGetValue(Tuple.Create(eventClass, eventID), out handler))
			{
				handler.Item1.Perform(handler.Item2, descriptor, new NSAppleEventDescriptor(null));
			}
		}
	}
}
