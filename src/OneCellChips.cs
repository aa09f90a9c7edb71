using System;
using UnityEngine;

/// <summary>
/// One place of a chip group's mesh: a stack's position, its chips' colours bottom first, and
/// how far it is faded in. A change marks the group's mesh for rebuilding.
/// </summary>
public class OneCellChips
{
	private static readonly int[] NO_COLORS = new int[0];

	private readonly ChipCreatorCell m_Cell;
	private Vector3 m_Position;
	private int[] m_Colors = NO_COLORS;
	private float m_Alpha = 1f;

	public OneCellChips(ChipCreatorCell _Cell)
	{
		m_Cell = _Cell;
	}

	public bool InUse { get; set; }

	public Vector3 Position
	{
		get { return m_Position; }
		set { m_Position = value; m_Cell.Dirty = true; }
	}

	public int Height { get { return m_Colors.Length; } }

	public int[] Colors { get { return m_Colors; } }

	public float Alpha
	{
		get { return m_Alpha; }
		set { m_Alpha = value; m_Cell.Dirty = true; }
	}

	/// <summary>
	/// _Height chips; colours missing from _Colors (or all, for null) repeat the last one given,
	/// or colour 0.
	/// </summary>
	public void SetHeight(int _Height, int[] _Colors)
	{
		int height = Mathf.Max(0, _Height);
		int[] colors = new int[height];
		for (int i = 0; i < height; i++)
		{
			if (_Colors != null && i < _Colors.Length)
				colors[i] = _Colors[i];
			else
				colors[i] = i > 0 ? colors[i - 1] : 0;
		}
		m_Colors = colors;
		m_Cell.Dirty = true;
	}

	public void Clear()
	{
		m_Colors = NO_COLORS;
		m_Alpha = 1f;
		m_Cell.Dirty = true;
	}

	public void Clone(OneCellChips _Source)
	{
		m_Position = _Source.m_Position;
		m_Colors = (int[])_Source.m_Colors.Clone();
		m_Alpha = _Source.m_Alpha;
		m_Cell.Dirty = true;
	}
}
