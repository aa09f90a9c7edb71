/*
 * Exchanges an amount, or a chip list's total, in minimum-stack mode and passes the caller's limit
 * on chip count straight to ChangeChips.
 */
using System.Collections.Generic;

namespace ChipsSystem
{
	public class DefaultChipExchanger : ChipExchanger
	{
		public DefaultChipExchanger(IChipInfoProvider _Provider)
			: base(_Provider)
		{
		}

		public override List<ChipType> Exchange(long _Amount, int _Limit = int.MaxValue)
		{
			return ChangeChips(_Amount, _MinimumStack: true, _Limit);
		}

		public override List<ChipType> Exchange(List<ChipType> _Chips, int _Limit = int.MaxValue)
		{
			return ChangeChips(_Chips, _MinimumStack: true, _Limit);
		}
	}
}
