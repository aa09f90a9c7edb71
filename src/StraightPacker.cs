/*
 * Places square items of one fixed size in a square grid, each cell padded on both sides, ignoring
 * the size passed to TryPack. Placement depends only on how many items were placed so far; there
 * is no removal or id lookup.
 */
using UnityEngine;

public class StraightPacker : RectanglePacker
{
	int m_Size;
	int m_ItemSize;
	int m_HPadding;
	int m_VPadding;
	int m_ItemCount;

	public StraightPacker(int _Size, int _ItemSize)
		: base(_Size, _Size)
	{
		m_Size = _Size;
		m_ItemSize = _ItemSize;
	}

	public StraightPacker(int _Size, int _ItemSize, int _ItemPadding)
		: base(_Size, _Size)
	{
		m_Size = _Size;
		m_ItemSize = _ItemSize;
		m_HPadding = _ItemPadding;
		m_VPadding = _ItemPadding;
	}

	public StraightPacker(int _Size, int _ItemSize, int _HPadding, int _VPadding)
		: base(_Size, _Size)
	{
		m_Size = _Size;
		m_ItemSize = _ItemSize;
		m_HPadding = _HPadding;
		m_VPadding = _VPadding;
	}

	 public override bool TryPack(int _RectangleWidth, int _RectangleHeight, out Point _Placement)
	{
		_Placement = new Point(0, 0);
		if (IsFull())
		{
			return false;
		}

		// Example: size 100, item 20, padding 5 gives 30-wide cells and 3 per side; the fifth item
		// (count 4) lands in column 1, row 1, at (35, 35).
		int x = m_ItemCount % SideSize();
		int y = Mathf.FloorToInt((float)m_ItemCount / SideSize());

		int pw = m_ItemSize + m_HPadding * 2;
		int ph = m_ItemSize + m_VPadding * 2;

		_Placement = new Point(x * pw + m_HPadding, y * ph + m_VPadding);

		m_ItemCount++;
		return true;
	}

	public override void RemoveRect(int _RectId)
	{}

	public override Rectangle GetRectangle(int _Id)
	{
		return null;
	}

	/// <summary>
	/// The grid is square, so capacity is the side count squared: 9 in the example above.
	/// </summary>
	int MaxItemsCount()
	{
		int sideSize = SideSize();
		return sideSize * sideSize;
	}

	int SideSize()
	{
		// The larger padding sets the count, which is used for rows as well.
		return Mathf.FloorToInt((float)m_Size / (m_ItemSize + (Mathf.Max(m_HPadding, m_VPadding) * 2)));
	}

	bool IsFull()
	{
		return m_ItemCount >= MaxItemsCount();
	}
}
