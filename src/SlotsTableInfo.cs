using System.Xml.Linq;

/// <summary>
/// A slots machine table: its machine type and layout, the stake category, the jackpot and the
/// spin the server last played on it. The round that spin belongs to can be replayed as an event,
/// e.g. when the table is rebuilt after a reconnect in the middle of a spin.
/// </summary>
public class SlotsTableInfo : TableInfo
{
	private XElement m_Node;

	public SlotsType SlotsType = SlotsType.INVALID;

	/// <summary>
	/// The bet of a spin is the line bet times this.
	/// </summary>
	public int BetMultiplier;

	[System.Xml.Serialization.XmlIgnore]
	public SlotsTypeInfo TypeInfo;

	[System.Xml.Serialization.XmlIgnore]
	public SlotsJackpotInfo JackpotInfo;

	[System.Xml.Serialization.XmlIgnore]
	public SlotsSpinInfo SpinInfo;

	public SlotsTableInfo() { }

	public SlotsTableInfo(XElement _Table) : base(GameID.SLOTS, _Table)
	{
		m_Node = _Table;
		SlotsType = (SlotsType)_Table.GetIntAttr("SLOTS_TYPE", (int)SlotsType.INVALID);
		Places = _Table.GetIntAttr("PLACES", 1);
		BetMultiplier = _Table.GetIntAttr("BET_MULTIPLIER", 1);
		Buyin = Category != null ? Category.Buyin : null;

		XElement type = _Table.SelectSingleElement("TYPE_INFO");
		if (type != null)
			TypeInfo = new SlotsTypeInfo(type);

		XElement jackpot = _Table.SelectSingleElement("JACKPOT");
		if (jackpot != null)
			JackpotInfo = new SlotsJackpotInfo(jackpot);

		XElement spin = _Table.SelectSingleElement("SPIN");
		if (spin != null)
			SpinInfo = new SlotsSpinInfo(spin);
	}

	public int LinesCount { get { return TypeInfo != null ? TypeInfo.LinesCount : 0; } }

	public SlotsCategory Category
	{
		get { return DeskCategoriesGroup.Slots.GetCategoryByID(CategoryID) as SlotsCategory; }
	}

	/// <summary>
	/// Queues the round of the table's last spin for the table, as if the server had just sent it.
	/// </summary>
	public void InvokeRoundArgs()
	{
		if (m_Node == null)
			return;

		SlotsRoundEventArgs args = SlotsRoundEventArgs.Parse(ID, ServerEventArgs.INVALID_ID, m_Node);
		if (args != null)
			EventBuffer.Enqueue(args);
	}
}
