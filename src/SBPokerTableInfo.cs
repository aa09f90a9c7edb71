/*
 * Describes a split-bet poker table parsed from a table node. The base TableInfo reads the common
 * fields under the SBPOKER game ID. This constructor then adds places, the player's buy-in, the
 * dealer hand, the current round state and the card pack colour. Category looks up the table's
 * category in the SBPoker group and falls back to a new one with a five-element Chips array, so it
 * never returns null.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

public class SBPokerTableInfo : TableInfo
{
	public SBPokerTableInfo(){}

	public SBPokerTableInfo( XElement _Node ) : base( GameID.SBPOKER, _Node )
	{
		// Init buyin
		Buyin = Category.Buyin;

		// Parse Places
		Places = _Node.GetIntAttr( "PLACES", 0 );

		// Check money
		YourBuyIn = _Node.GetDoubleAttr( "YOUR_BUYIN", 0d );

		// Parse Dealer Hand
		DealerHand = TCPokerHandInfo.Parse( _Node.SelectSingleElement( "DEALER/HAND" ) );

		// Parse Current Table State
		RoundArgs = SBPokerRoundEventArgs.Parse( ID, _Node );

		// Cards pack color
		var packNode = _Node.SelectSingleElement( "CARDS_PACK_COLOR" );
		// Without a CARDS_PACK_COLOR element, CardsPackColor stays at its default of 0.
		if( packNode != null )
			CardsPackColor = packNode.GetIntAttr( "COLOR", 0 );
	}

	/// <summary>
	/// XmlIgnore keeps these three properties out of XmlSerializer output.
	/// </summary>
	[XmlIgnore]
	public SBPokerRoundEventArgs RoundArgs
	{ get; private set; }

	[XmlIgnore]
	public int CardsPackColor { get; set; }

	[XmlIgnore]
	public TCPokerHandInfo DealerHand { get; set; }

	public SBPokerCategory Category
	{
		get
		{
			var cat = (SBPokerCategory)DeskCategoriesGroup.SBPoker.GetCategoryByID( CategoryID );
			if( cat == null )
				cat = new SBPokerCategory( CategoryID ) { Chips = new long[5] };
			return cat;
		}
	}

	public override string BlindsToString()
	{
		return Category.BetsString();
	}
}
