/*
 * Describes a three-card poker table parsed from a server table node; its stake details come from
 * the category registered under the table's category ID.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

public class ThreeCardPokerTableInfo : TableInfo
{
	[XmlIgnore]
	public TCPokerRoundEventArgs RoundArgs
	{
		get;
		private set;
	}

	[XmlIgnore]
	public int CardsPackColor
	{
		get;
		set;
	}

	public ThreeCardPokerCategory Category
	{
		get
		{
			// An unknown category ID yields a new category holding only that ID, so the result is
			// never null; it is looked up again on every read.
			return (ThreeCardPokerCategory)DeskCategoriesGroup.TCPoker.GetCategoryByID(CategoryID) ?? new ThreeCardPokerCategory(CategoryID);
		}
	}

	public ThreeCardPokerTableInfo()
	{
	}

	public ThreeCardPokerTableInfo(XElement _Node)
		: base(GameID.TCPOKER, _Node)
	{
		Buyin = Category.Buyin;

		Places = _Node.GetIntAttr("PLACES", 0);
		YourBuyIn = _Node.GetDoubleAttr("YOUR_BUYIN", 0d);

		RoundArgs = TCPokerRoundEventArgs.Parse(ID, _Node);

		XElement cardsPackColorNode = _Node.SelectSingleElement("CARDS_PACK_COLOR");
		// CardsPackColor stays 0 when the node is absent.
		if (cardsPackColorNode != null)
		{
			CardsPackColor = cardsPackColorNode.GetIntAttr("COLOR", 0);
		}
	}

	public override string BlindsToString()
	{
		return Category.BetsString();
	}
}
