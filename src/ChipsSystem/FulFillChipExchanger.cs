using System;
using System.Collections.Generic;

namespace ChipsSystem
{
	public class FulFillChipExchanger : ChipExchanger
	{
		public FulFillChipExchanger(IChipInfoProvider _Provider)
			: base(_Provider)
		{
		}

		/// <summary>
		/// Amounts are exchanged like the default exchanger; only the chip-list overload restacks.
		/// </summary>
		public override List<ChipType> Exchange(long _Amount, int _Limit = int.MaxValue)
		{
			return ChangeChips(_Amount, _MinimumStack: true, _Limit);
		}

		public override List<ChipType> Exchange(List<ChipType> _Chips, int _Limit = int.MaxValue)
		{
			List<ChipType> list = new List<ChipType>(_Chips);
			List<ChipType> list2 = ClampChipsStack(list, _Limit);
			return list2.GetRange(0, UnityEngine.Mathf.Min(_Limit, list2.Count));
		}

		/// <summary>
		/// Walks back from the top of the stack, growing a tail group until it can be swapped for
		/// fewer chips of equal value, then recurses. Each swap shrinks the stack, so the recursion
		/// ends.
		/// </summary>
		private List<ChipType> ClampChipsStack(List<ChipType> _Chips, int _CountLimit)
		{
			if (_Chips.Count <= _CountLimit)
			{
				return _Chips;
			}
			List<ChipType> list = new List<ChipType>
			{
				_Chips[_Chips.Count - 1]
			};
			_Chips.RemoveAt(_Chips.Count - 1);
			List<ChipType> list2 = new List<ChipType>(_Chips);
			list2.Reverse();
			foreach (ChipType item in list2)
			{
				list.Add(item);
				_Chips.RemoveAt(_Chips.Count - 1);
				// Capping at one chip fewer than the group makes an equal-value result a strict
				// reduction.
				List<ChipType> list3 = ChangeChips(list, _MinimumStack: true, list.Count - 1);
				if (GetChipsAmount(list3) == GetChipsAmount(list) && list3.Count < list.Count)
				{
					List<ChipType> list4 = new List<ChipType>(_Chips);
					list4.AddRange(list3);
					return ClampChipsStack(list4, _CountLimit);
				}
			}
			// If no group can be merged, the stack comes back in its original order and may still
			// go over the limit; the caller then truncates it.
			list.Reverse();
			return list;
		}
	}
}
