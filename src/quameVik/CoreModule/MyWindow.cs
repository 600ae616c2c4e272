using System.Collections.Generic;

namespace quameVik.CoreModule
{
	public static class MyWindow
	{
		internal static readonly List<tbWindow> Windows = new List<tbWindow>();

		/// <summary>
		/// A copy, so that windows can be closed while it is walked.
		/// </summary>
		public static tbWindow[] OpenWindows
		{
			get { return Windows.ToArray(); }
		}
	}
}
