/*
 * Integer point and rectangle types whose Right and Bottom edges are inclusive; each rectangle
 * keeps its four corner points and can test for overlap.
 */
using System.Collections.Generic;

using UnityEngine;

public class Point
{
	public static Point Zero;

	static Point ()
	{
		Zero = new Point ( 0, 0 );
	}

    public int X;
    public int Y;

    public int RectId;

    public Point ( int _X, int _Y )
    {
        X = _X;
        Y = _Y;
    }
}

public class Rectangle
{
    public int X;
    public int Y;
    public int Height;
    public int Width;

    public Rectangle ( int _X, int _Y, int _Width, int _Height )
    {
        X = _X;
        Y = _Y;
        Width = _Width;
        Height = _Height;

        // Corners are computed once here, so later writes to the public X, Y, Width or Height
        // fields leave them stale.
        LeftTop = new Point ( Left, Top );
        LeftBottom = new Point ( Left, Bottom );
        RightTop = new Point ( Right, Top );
        RightBottom = new Point ( Right, Bottom );
    }

    /// <summary>
    /// The edge is inclusive: X 2 with Width 3 covers columns 2, 3 and 4, so Right is 4.
    /// </summary>
    public int Right { get { return X + Width - 1; } }
	public int Left { get { return X; } }
	public int Bottom { get { return Y + Height - 1; } }
	public int Top { get { return Y; } }

	public bool Intersects (Rectangle _Rect)
	{
		// Overlap holds when the larger left is at most the smaller right, and the same holds for
		// top and bottom, so rectangles sharing a single edge column still intersect.
		return ( Mathf.Max ( Left, _Rect.Left ) <= Mathf.Min ( Right, _Rect.Right ) ) && !( Mathf.Max ( Top, _Rect.Top ) > Mathf.Min ( Bottom, _Rect.Bottom ) );
	}

    public Point LeftTop { get; private set; }
    public Point LeftBottom { get; private set; }
    public Point RightTop { get; private set; }
    public Point RightBottom { get; private set; }
    public int Id { get; set; }
    public List<Point> Anchors { get; set; }
}
