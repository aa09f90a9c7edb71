using System.Collections.Generic;
using ChipsSystem;

/// <summary>
/// Splits amounts into chip types for the old chip system. The split itself is done by
/// ChangeChipsInternal: the exact search of the chip exchangers by default, a subclass may
/// replace it (SimpleChipMath's greedy split).
/// </summary>
public partial class ChipMath
{
	#region Table chip categories

	/// <summary>
	/// The chip type of a cost among a table's chip categories: the first category is type 1;
	/// a cost that is no category is Unknown.
	/// </summary>
	public static ChipType TypeByCost(long[] _Chips, long _Cost)
	{
		int index = System.Array.IndexOf(_Chips, _Cost);
		return index < 0 ? ChipType.Unknown : (ChipType)(index + 1);
	}

	/// <summary>
	/// The cost of a chip type among a table's chip categories; 0 for a type it has not.
	/// </summary>
	public static long CostByType(long[] _Chips, ChipType _Type)
	{
		int index = (int)_Type - 1;
		return index >= 0 && index < _Chips.Length ? _Chips[index] : 0;
	}

	/// <summary>
	/// The longest compact text of the table's chip costs.
	/// </summary>
	public static int MaxNominalTextLength(long[] _Chips)
	{
		int max = 0;
		foreach (long cost in _Chips)
			max = System.Math.Max(max, Utility.CashToCompactString(cost).Length);
		return max;
	}

	#endregion

	#region Private members
	/// <summary>
	/// Lets an IChipInfoData answer as the chip exchangers' IChipInfoProvider: both ask the same
	/// three questions.
	/// </summary>
	private class ChipInfoProvider : IChipInfoProvider
	{
		private readonly IChipInfoData m_Info;

		public ChipInfoProvider(IChipInfoData _Info)
		{
			m_Info = _Info;
		}

		public long[] ChipCategories() { return m_Info.ChipCategories(); }
		public ChipType GetChipTypeByCost(long _Cost) { return m_Info.GetChipTypeByCost(_Cost); }
		public long GetChipCostByType(ChipType _ChipType) { return m_Info.GetChipCostByType(_ChipType); }
	}

	/// <summary>
	/// Chips one split may give when the caller sets no limit.
	/// </summary>
	private const int DEFAULT_MAX_CHIPS_NUM = 64;

	private static readonly ChipMath s_Math = new ChipMath();
	#endregion

	#region Public methods
	/// <summary>
	/// Splits _Amount into at most _MaxChipsNum chips: the fewest chips when _MinimumStack is set,
	/// otherwise the split with more small chips.
	/// </summary>
	public static List<ChipType> ChangeChips(IChipInfoData _ChipInfo, long _Amount, bool _MinimumStack, int _MaxChipsNum = DEFAULT_MAX_CHIPS_NUM)
	{
		if (_Amount <= 0 || _MaxChipsNum <= 0)
		{
			return new List<ChipType>();
		}
		return s_Math.ChangeChipsInternal(_ChipInfo, _Amount, _MinimumStack, _MaxChipsNum);
	}

	/// <summary>
	/// Changes a set of chips into chips of the same total value, fewest chips first.
	/// </summary>
	public static List<ChipType> ChangeDownChips(IChipInfoData _ChipInfo, List<ChipType> _Chips, bool _MinimumStack = true, int _MaxChipsNum = DEFAULT_MAX_CHIPS_NUM)
	{
		return ChangeChips(_ChipInfo, GetChipsAmount(_ChipInfo, _Chips), _MinimumStack, _MaxChipsNum);
	}

	public static long GetChipsAmount(IChipInfoData _ChipInfo, List<ChipType> _Chips)
	{
		long amount = 0;
		if (_Chips == null)
		{
			return amount;
		}
		foreach (var type in _Chips)
		{
			amount += _ChipInfo.GetChipCostByType(type);
		}
		return amount;
	}
	#endregion

	#region Protected methods
	protected virtual List<ChipType> ChangeChipsInternal(IChipInfoData _IChipInfo, long _Amount, bool _MinimumStack, int _MaxChipsNum)
	{
		var provider = new ChipInfoProvider(_IChipInfo);
		IChipExchanger exchanger = _MinimumStack
			? (IChipExchanger)new DefaultChipExchanger(provider)
			: new MaximumChipExchanger(provider);
		return exchanger.Exchange(_Amount, _MaxChipsNum);
	}
	#endregion
}
