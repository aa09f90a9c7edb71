/*
 * Keeps a given chip list as it is when it fits the limit. Otherwise it merges chips from the end
 * of the list into fewer chips of equal total until the list fits. Amounts are changed in
 * minimum-stack mode.
 */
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

		public override List<ChipType> Exchange(long _Amount, int _Limit = int.MaxValue)
		{
			return ChangeChips(_Amount, _MinimumStack: true, _Limit);
		}

		public override List<ChipType> Exchange(List<ChipType> _Chips, int _Limit = int.MaxValue)
		{
			List<ChipType> chips = new List<ChipType>(_Chips);
			List<ChipType> clampedChips = ClampChipsStack(chips, _Limit);
			return clampedChips.GetRange(0, UnityEngine.Mathf.Min(_Limit, clampedChips.Count));
		}

		private List<ChipType> ClampChipsStack(List<ChipType> _Chips, int _CountLimit)
		{
			if (_Chips.Count <= _CountLimit)
			{
				return _Chips;
			}
			List<ChipType> tailChips = new List<ChipType>
			{
				_Chips[_Chips.Count - 1]
			};
			_Chips.RemoveAt(_Chips.Count - 1);
			List<ChipType> reversedChips = new List<ChipType>(_Chips);
			reversedChips.Reverse();
			foreach (ChipType item in reversedChips)
			{
				tailChips.Add(item);
				_Chips.RemoveAt(_Chips.Count - 1);
				// The tail grows backwards from the last chip. A re-change capped at one chip
				// fewer than the tail is accepted only if it keeps the exact total and lowers the
				// count, and the shorter list is then clamped again.
				List<ChipType> exchangedChips = ChangeChips(tailChips, _MinimumStack: true, tailChips.Count - 1);
				if (GetChipsAmount(exchangedChips) == GetChipsAmount(tailChips) && exchangedChips.Count < tailChips.Count)
				{
					List<ChipType> restackedChips = new List<ChipType>(_Chips);
					restackedChips.AddRange(exchangedChips);
					return ClampChipsStack(restackedChips, _CountLimit);
				}
			}
			// When no merge is found, the tail holds every chip in reverse, so reversing it
			// restores the input order, and Exchange then cuts it to the limit.
			tailChips.Reverse();
			return tailChips;
		}
	}
}
