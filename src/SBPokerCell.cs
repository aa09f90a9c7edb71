/*
 * A bet cell that knows its seat place and bet type and places won chip stacks at child
 * transforms. Init uses child "Pos" for the bet stack and every child of "Win" as one won-stack
 * slot, so the number of Win children is WonStacksMaxCount.
 */
using System.Collections.Generic;
using ChipsSystem;
using UnityEngine;

public class SBPokerCell : ChipsSystem.Cell
{
	private int m_Place;

	private SBPokerBetType m_Type;

	private readonly List<Transform> m_WinStackPositions = new List<Transform>();

	public int Place
	{
		get
		{
			return m_Place;
		}
	}

	public SBPokerBetType Type
	{
		get
		{
			return m_Type;
		}
	}

	public int WonStacksMaxCount
	{
		get
		{
			return m_WinStackPositions.Count;
		}
	}

	public void Init(ChipsFactory _ChipsFactory, IChipExchanger _ChipExchanger, int _StackLimit, float _ChipScale, CellStyle _Style, SBPokerBetType _Type, int _Place)
	{
		Transform posTransform = base.transform.Find("Pos");
		Transform winTransform = base.transform.Find("Win");
		foreach (Transform item in winTransform)
		{
			m_WinStackPositions.Add(item);
		}
		Init(_ChipsFactory, GetComponentInChildren<MeshRenderer>(), posTransform.position, posTransform.rotation, _ChipExchanger, _StackLimit, _ChipScale, _Style);
		m_Place = _Place;
		m_Type = _Type;
	}

	/// <summary>
	/// The index must be below WonStacksMaxCount, or the list indexer throws.
	/// </summary>
	protected override Vector3 GetWinStackPostion(int _Index)
	{
		return m_WinStackPositions[_Index].position;
	}

	protected override Quaternion GetWinStackRotation(int _Index)
	{
		return m_WinStackPositions[_Index].rotation;
	}
}
