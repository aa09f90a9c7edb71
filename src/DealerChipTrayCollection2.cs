/*
 * Builds one DealerChipTray2 per renderer, moving a shared local slot layout into each renderer's
 * world space. Init gives each tray its chip type from a ten-entry cost pattern that repeats over
 * the trays. GetTrayIndex searches the trays for a colour from either end. GetChipDescrs turns an
 * amount into chip descriptions through the exchanger and the info provider that Init stores, so
 * Init must run before it.
 */
using UnityEngine;
using System.Collections.Generic;
using ChipsSystem;


public class DealerChipTrayCollection2: List<DealerChipTray2>
{
    IChipExchanger m_ChipExchanger;
	IChipInfoProvider m_ChipInfoProvider;

	
	public DealerChipTrayCollection2(TrayPositions _Tray)
	{
		foreach(var r in _Tray.Renderers)
		{
			var p_Transform = r.transform;
			var p_Positions = new List<Vector3>();
			var p_Rotations = new List<Quaternion>();

			foreach(var p in _Tray.Trays.Chips)
			{
				// TransformPoint maps each local slot position into this renderer's world space.
				p_Positions.Add(p_Transform.TransformPoint(p.Position));
				// Slot rotations use the renderer's world rotation.
				p_Rotations.Add(p_Transform.rotation * p.Rotation);
			}

			Add(new DealerChipTray2(_Tray.TrayCapacity, r, p_Positions, p_Rotations));
		}
	}


	public int GetTrayIndex(ChipType _ChipType, bool _LeftToRight)
	{
		// With 10 trays, a right-to-left search starts at index 9 and steps by -1. The loop
		// returns -1 if no tray has the colour.
		int k_StartIndex = _LeftToRight ? 0 : Count - 1;
		int k_OffsetUp = _LeftToRight ? 1 : -1;

		for(int p_Index = k_StartIndex; p_Index >= 0 && p_Index < Count; p_Index += k_OffsetUp)
		{
			if(this[p_Index].ChipType == _ChipType)
			{
				return p_Index;
			}
		}

		return -1;
	}


	public List<ChipUtils.ChipDescr> GetChipDescrs(long _Amount, int _Limit)
	{
		var p_ChipTypes = m_ChipExchanger.Exchange(_Amount, _Limit);
		return ChipUtils.CalcChipsCost(m_ChipInfoProvider, p_ChipTypes, _Amount);
	}


	public void Init(IChipInfoProvider _ChipInfoProvider, ChipsFactory _ChipsFactory, IChipExchanger _ChipExchanger, float _ChipScale)
	{
		m_ChipExchanger = _ChipExchanger;
		m_ChipInfoProvider = _ChipInfoProvider;

		// initial tray count
		var p_ChipCosts = new long[10];
		// The provider must give at least five categories. Trays 0 to 4 get them in order, and
		// trays 5 to 9 get categories 2, 1, 0, 4, 3.
		var p_CostCategory = _ChipInfoProvider.ChipCategories();
		p_ChipCosts[0] = p_CostCategory[0];
		p_ChipCosts[1] = p_CostCategory[1];
		p_ChipCosts[2] = p_CostCategory[2];
		p_ChipCosts[3] = p_CostCategory[3];
		p_ChipCosts[4] = p_CostCategory[4];

		p_ChipCosts[5] = p_CostCategory[2];
		p_ChipCosts[6] = p_CostCategory[1];
		p_ChipCosts[7] = p_CostCategory[0];
		p_ChipCosts[8] = p_CostCategory[4];
		p_ChipCosts[9] = p_CostCategory[3];
		
		int p_CostCategoryIndex = 0;
		
		foreach (var tray in this)
		{
			long p_Cost = 0;

			// initial chips arrangement (in case of extension chip collection, we need to modify values)
			if(p_ChipCosts.Length > p_CostCategoryIndex)
			{
				p_Cost = p_ChipCosts[p_CostCategoryIndex];
			}

			var p_ChipType = _ChipInfoProvider.GetChipTypeByCost(p_Cost);

			tray.Initialize(p_ChipType, _ChipsFactory, _ChipInfoProvider, _ChipScale);

			p_CostCategoryIndex ++;
			// The index wraps to 0, so an eleventh tray gets category 0 again.
			if (p_CostCategoryIndex == p_ChipCosts.Length)
			{
				p_CostCategoryIndex = 0;
			}
		}
	}
}
