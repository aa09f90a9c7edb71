/*
 * Exchanges an amount, or a chip list's total, with minimum stack off, so the exact search tries
 * small counts per category before large ones, within the caller's limit.
 */
using System.Collections.Generic;

namespace ChipsSystem
{
	public class MaximumChipExchanger : ChipExchanger
	{
		public MaximumChipExchanger(IChipInfoProvider _Provider)
			: base(_Provider)
		{
		}

		public override List<ChipType> Exchange(long _Amount, int _Limit = int.MaxValue)
		{
			return ChangeChips(_Amount, _MinimumStack: false, _Limit);
		}

		public override List<ChipType> Exchange(List<ChipType> _Chips, int _Limit = int.MaxValue)
		{
			return ChangeChips(_Chips, _MinimumStack: false, _Limit);
		}
	}
}
