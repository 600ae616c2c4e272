// Stand-in for Xamarin.Mac's CoreGraphics geometry, in doubles where the real one has nfloat.
namespace CoreGraphics
{
	/// <summary>
	/// Lacks the (x, y) constructor of CoreGraphics' CGPoint; callers set the fields.
	/// </summary>
	public struct CGPoint
	{
		public static readonly CGPoint Empty;
		public double X, Y;
	}

	public struct CGSize
	{
		public double Width, Height;

		public CGSize(double width, double height)
		{
			Width = width;
			Height = height;
		}
	}

	public struct CGRect
	{
		public CGPoint Location;
		public CGSize Size;

		public CGRect(CGPoint location, CGSize size)
		{
			Location = location;
			Size = size;
		}

		public CGRect(double x, double y, double width, double height) : this(new CGPoint { X = x, Y = y }, new CGSize(width, height))
		{
		}

		public double X { get { return Location.X; } }
		public double Y { get { return Location.Y; } }
		public double Width { get { return Size.Width; } }
		public double Height { get { return Size.Height; } }
	}
}
