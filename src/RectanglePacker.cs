using System.Collections.Generic;

/// <summary>
/// Places rectangles in a packing area of fixed size. TryPack finds a free spot for a rectangle
/// or reports that none is left; packers that keep their rectangles hand them out by id and can
/// free them again.
/// </summary>
public abstract class RectanglePacker
{
	/// <summary>
	/// A spot in the packing area; RectId is the id of the rectangle placed there, when a packer
	/// keeps ids. Points are compared by reference, so anchors can be found and removed as they
	/// were handed out.
	/// </summary>
	public class Point
	{
		public int X;
		public int Y;
		public int RectId;

		public Point(int _X, int _Y)
		{
			X = _X;
			Y = _Y;
		}

		public static Point Zero
		{
			get { return new Point(0, 0); }
		}

		public override string ToString()
		{
			return "(" + X + ", " + Y + ")";
		}
	}

	/// <summary>
	/// A placed rectangle: Right and Bottom are exclusive, so two rectangles that only touch do not
	/// intersect.
	/// </summary>
	public class Rectangle
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public int Id;
		public List<Point> Anchors = new List<Point>();

		public Rectangle(int _X, int _Y, int _Width, int _Height)
		{
			X = _X;
			Y = _Y;
			Width = _Width;
			Height = _Height;
		}

		public int Right
		{
			get { return X + Width; }
		}

		public int Bottom
		{
			get { return Y + Height; }
		}

		public bool Intersects(Rectangle _Other)
		{
			return X < _Other.Right && _Other.X < Right && Y < _Other.Bottom && _Other.Y < Bottom;
		}

		public override string ToString()
		{
			return "[" + X + ", " + Y + ", " + Width + ", " + Height + "]";
		}
	}

	private readonly int m_PackingAreaWidth;
	private readonly int m_PackingAreaHeight;

	protected RectanglePacker(int _PackingAreaWidth, int _PackingAreaHeight)
	{
		m_PackingAreaWidth = _PackingAreaWidth;
		m_PackingAreaHeight = _PackingAreaHeight;
	}

	public int PackingAreaWidth
	{
		get { return m_PackingAreaWidth; }
	}

	public int PackingAreaHeight
	{
		get { return m_PackingAreaHeight; }
	}

	/// <summary>
	/// Finds a spot for a rectangle of the given size and takes it; false when none is left.
	/// </summary>
	public abstract bool TryPack(int _RectangleWidth, int _RectangleHeight, out Point _Placement);

	/// <summary>
	/// Frees the rectangle placed under this id.
	/// </summary>
	public abstract void RemoveRect(int _RectId);

	/// <summary>
	/// The rectangle placed under this id, or null.
	/// </summary>
	public abstract Rectangle GetRectangle(int _RectId);
}
