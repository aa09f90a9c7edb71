using System.Xml.Linq;

/// <summary>
/// A roulette table: the wheel type, the time left to confirm bets before the spin, the
/// table's statistics and its category's limits.
/// </summary>
public class RouletteTableInfo : TableInfo
{
	/// <summary>
	/// What the server keeps of the table between spins.
	/// </summary>
	public class TableState
	{
		public StatInfo Stat = new StatInfo();
	}

	public RouletteType Type;

	/// <summary>
	/// Seconds before the spin in which the bets are confirmed (CONFIRM_TIMEOUT, ms).
	/// </summary>
	public float ConfirmTimeout;

	public TableState State = new TableState();

	public RouletteTableInfo()
	{
	}

	public RouletteTableInfo(XElement _Table) : base(GameID.ROULETTE, _Table)
	{
		Type = (RouletteType)_Table.GetIntAttr("TYPE", (int)RouletteType.European);
		Places = _Table.GetIntAttr("PLACES", 0);
		YourBuyIn = _Table.GetDoubleAttr("YOUR_BUYIN", 0.0);
		ConfirmTimeout = _Table.GetIntAttr("CONFIRM_TIMEOUT", 0) / 1000f;
		State = new TableState { Stat = new StatInfo(_Table.SelectSingleElement("STAT")) };
		Buyin = Category.Buyin;
	}

	/// <summary>
	/// The category of the lobby's list; a table of a category the lobby does not know gets empty
	/// limits.
	/// </summary>
	public virtual RouletteCategory Category
	{
		get
		{
			var category = DeskCategoriesGroup.Roulette == null ? null : DeskCategoriesGroup.Roulette.GetCategoryByID(CategoryID) as RouletteCategory;
			return category ?? new RouletteCategory(CategoryID);
		}
	}

	public override string BlindsToString()
	{
		return Category.BetsString();
	}
}
