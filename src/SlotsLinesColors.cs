/*
 * Asset that holds the palette of line colours. The indexer reads and writes the array directly,
 * and Length reports 0 when no array is set.
 */
using UnityEngine;

public class SlotsLinesColors : ScriptableObject
{
	[SerializeField]
	private SlotsLineColor[] m_Colors;

	public SlotsLineColor this [int _Index]
	{
		get { return m_Colors[_Index]; }
		set { m_Colors[_Index] = value; }
	}

	public int Length { get { return m_Colors == null ? 0 : m_Colors.Length; } }

	public SlotsLineColor[] Colors
	{
		get { return m_Colors; }
		set { m_Colors = value; }
	}
}
