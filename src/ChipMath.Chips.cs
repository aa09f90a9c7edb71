using System.Collections.Generic;

/// <summary>
/// Chip splits over the chips of the old chip system (the global Chip).
/// </summary>
public partial class ChipMath
{
	public static long GetChipsAmount(IChipInfoData _ChipInfo, List<Chip> _Chips)
	{
		return GetChipsAmount(_ChipInfo, ChipListToTypeList(_Chips));
	}

	public static List<ChipType> ChipListToTypeList(List<Chip> _Chips)
	{
		var types = new List<ChipType>();
		if (_Chips != null)
		{
			foreach (var chip in _Chips)
			{
				types.Add(chip.Type);
			}
		}
		return types;
	}

	/// <summary>
	/// Splits _Amount into at most _MaxChipsNum chips that look like the given ones: each of their
	/// types, largest first, is taken while it still fits what is left; the rest is changed into
	/// the fewest chips.
	/// </summary>
	public static List<ChipType> ChangeChipsRelative(IChipInfoData _ChipInfo, List<Chip> _Relative, long _Amount, int _MaxChipsNum = DEFAULT_MAX_CHIPS_NUM)
	{
		var result = new List<ChipType>();
		long left = _Amount;
		List<ChipType> relative = ChipListToTypeList(_Relative);
		relative.Sort((_A, _B) => _ChipInfo.GetChipCostByType(_B).CompareTo(_ChipInfo.GetChipCostByType(_A)));
		foreach (var type in relative)
		{
			long cost = _ChipInfo.GetChipCostByType(type);
			if (result.Count >= _MaxChipsNum || left <= 0)
			{
				break;
			}
			if (cost > 0 && cost <= left)
			{
				result.Add(type);
				left -= cost;
			}
		}
		result.AddRange(ChangeChips(_ChipInfo, left, true, _MaxChipsNum - result.Count));
		return result;
	}
}
