/*
 * Draws a dealer tray's chip stack of one colour through shader properties (_Count and _Type in a
 * MaterialPropertyBlock), and keeps one real chip object at the top slot of that stack. Initialize
 * must run first, because it sets the factory and the info provider and creates the top chip that
 * OnChanged moves. RemoveChips creates chips from descriptions, lowers the count and places the
 * new chips on the slots the removed chips stood on. AddChips raises the count and utilizes the
 * chips it is given. Every write to ChipsCount goes through OnChanged, which refreshes the shader
 * values and the top chip's pose.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ChipsSystem;


public class DealerChipTray2 
{
	const float OFFSET_BY_TYPE = 0.1953125f;

	readonly MaterialPropertyBlock m_Properties;
	readonly Renderer m_Renderer;
	readonly int m_Capacity;

	ChipType m_Type;
	int m_ChipsCount;
	ChipsSystem.Chip m_LastChip;

	ChipsFactory m_ChipsFactory;
	IChipInfoProvider m_ChipInfoProvider;
	float m_ChipScale;

	readonly List<Vector3> m_TrayPos;
	readonly List<Quaternion> m_TrayRot;

	public ChipType ChipType { get { return m_Type; } }
	public int ChipsCount { set 
		{ 
			m_ChipsCount = value;
			OnChanged();
		} 
		private get { return m_ChipsCount; }
		}


	public DealerChipTray2(int _Capacity, Renderer _Renderer, List<Vector3> _TrayPos, List<Quaternion> _TrayRot)
	{
		m_Renderer = _Renderer;
		m_TrayPos = _TrayPos;
		m_TrayRot = _TrayRot;
		// The capacity is capped at the number of slots, so every index clamped to m_Capacity - 1
		// is a valid slot index.
		m_Capacity = Mathf.Min(_Capacity, m_TrayPos.Count);
		m_Properties = new MaterialPropertyBlock();
	}


	public void Initialize(ChipType _ChipType, ChipsFactory _ChipsFactory, IChipInfoProvider _ChipInfoProvider, float _ChipScale)
	{
		m_ChipsFactory = _ChipsFactory;
		m_ChipInfoProvider = _ChipInfoProvider;
		m_ChipScale = _ChipScale;
		m_Type = _ChipType;
		// The integer Random.Range excludes its maximum, so a capacity of 30 gives a count from 20
		// to 29, and a capacity of 8 gives 0 to 7.
		m_ChipsCount = UnityEngine.Random.Range(Mathf.Max(m_Capacity - 10, 0), m_Capacity);

		// On a repeat Initialize, the old top chip is utilized before a new one replaces it.
		if(m_LastChip != null)
		{
			m_LastChip.Utilize();
		}
		m_LastChip = m_ChipsFactory.InstantiateChip	(m_Type, m_ChipInfoProvider.GetChipCostByType(m_Type), null, m_ChipScale);

		m_LastChip.HasLabel = true;

		OnChanged();
	}


	public List<ChipsSystem.Chip> RemoveChips(PlayerAvatar _Player, List<ChipUtils.ChipDescr> _ChipDescrs)
	{
		var chips = ChipUtils.CreateChips(m_ChipsFactory, _ChipDescrs, _Player, m_ChipScale);

		// The write goes through the property, so the stack shrinks before the chips are placed.
		// For example, a count of 25 with 3 chips becomes 22, and the chips take slots 21, 22 and
		// 23, where the top of the stack stood before.
		ChipsCount -= chips.Count();

		var index = m_ChipsCount - 1;

		foreach(var chip in chips)
		{
			chip.Position = GetChipPosition(index);
			// The post-increment gives the rotation the same index as the position, then moves on
			// to the next slot.
			chip.Rotation = GetChipRotation(index++);
			chip.AngleAxisUp = UnityEngine.Random.Range(0, 90);
			chip.HasLabel = true;
		}

		return chips;
	}


	public void AddChips(List<ChipsSystem.Chip> _Chips)
	{
		ChipsCount += _Chips.Count();

		foreach(var chip in _Chips)
		{
			chip.Utilize();
		}
	}


	Vector3 GetChipPosition(int _Index)
	{
		_Index = Mathf.Clamp(_Index, 0, m_Capacity - 1);
		return m_TrayPos[_Index];
	}


	Quaternion GetChipRotation(int _Index)
	{
		_Index = Mathf.Clamp(_Index, 0, m_Capacity - 1);
		// The slot rotation is turned a further 90 degrees about X.
		return m_TrayRot[_Index] * Quaternion.AngleAxis(90.0f, Vector3.right);
	}


	void OnChanged()
	{
		SetAttribute(m_ChipsCount);
		UpdateRealChip();
	}


	void SetAttribute(int _Height)
	{
		// The shader count is kept between 0 and capacity - 1, even when m_ChipsCount goes past
		// it.
		_Height = Mathf.Clamp(_Height, 0, m_Capacity - 1);
		m_Properties.SetFloat("_Count", _Height);

		switch(m_Type)
		{
			// Each colour moves _Type by one OFFSET_BY_TYPE step: Purple is 4 × 0.1953125 =
			// 0.78125. A type not listed here keeps whatever _Type the block already holds.
			case ChipType.Red:		{ m_Properties.SetFloat("_Type", 0.0f); break; }
			case ChipType.Green:	{ m_Properties.SetFloat("_Type", OFFSET_BY_TYPE); break; }
			case ChipType.Blue:		{ m_Properties.SetFloat("_Type", OFFSET_BY_TYPE * 2); break; }
			case ChipType.Yellow:	{ m_Properties.SetFloat("_Type", OFFSET_BY_TYPE * 3); break; }
			case ChipType.Purple:	{ m_Properties.SetFloat("_Type", OFFSET_BY_TYPE * 4); break; }
		}

		m_Renderer.SetPropertyBlock(m_Properties);
	}


	void UpdateRealChip()
	{
		// The top chip sits on slot count - 1. After clamping, a count of 0 puts it on slot 0.
		m_LastChip.Position = GetChipPosition(m_ChipsCount - 1);
		m_LastChip.Rotation = GetChipRotation(m_ChipsCount - 1);
	}
}
