/*
 * Places equal-size rectangles row by row in a grid, tracking only a count of placed items;
 * removal and id lookup do nothing.
 */
using UnityEngine;

public class RectangleStraightPacker : RectanglePacker
{
	int m_Width;
	int m_Height;
	int m_ItemCount;

	public RectangleStraightPacker(int _Width, int _Height)
		: base(_Width, _Height)
	{
		m_Width = _Width;
		m_Height = _Height;
	}

	public override bool TryPack(int _RectangleWidth, int _RectangleHeight, out Point _Placement)
	{
		_Placement = new Point(0, 0);
		// The grid is derived from this call's size. Example: a 100x50 area with 30x20 items gives
		// 3 columns and 2 rows, so the seventh call fails.
		int w = m_Width/_RectangleWidth;
		int h = m_Height/_RectangleHeight;

		if (m_ItemCount >= w * h)
		{
			return false;
		}

		int posX = m_ItemCount % w;
		int posY = m_ItemCount / w;

		_Placement = new Point(posX * _RectangleWidth, posY * _RectangleHeight);

		m_ItemCount++;
		return true;
	}

	public override void RemoveRect(int _RectId)
	{}

	public override Rectangle GetRectangle(int _Id)
	{
		return null;
	}
}
