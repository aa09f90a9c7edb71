/*
 * Holds one poker hand, with its cards, a separate card count and its combination cost. The hand
 * can be parsed from XML, copied, or turned into a space-joined string of localized card names.
 */
using System.Xml.Linq;
using System.Linq;

public class TCPokerHandInfo {
  public CardInfo[] Cards = new CardInfo[0];
  /// <summary>
  /// Read from the COUNT attribute rather than taken from Cards.Length, so the two values can
  /// differ.
  /// </summary>
  public int CardsCount;
  public WinnerCost Cost;

  public TCPokerHandInfo() {
  }


  public TCPokerHandInfo(XElement _Hand) {
    XElement cardsNode = _Hand.SelectSingleElement("CARDS");
    CardsCount = cardsNode.GetIntAttr("COUNT", 0);
    Cards = CardInfo.ParseAll(cardsNode.SelectElements("CARD"));
    Cost = WinnerCost.Parse(_Hand.SelectSingleElement("COST"));
  }

  public static TCPokerHandInfo Clone(TCPokerHandInfo _HandInfo) {
    if (_HandInfo == null) {
      return null;
    }

    return new TCPokerHandInfo() {
      CardsCount = _HandInfo.CardsCount,
      Cards = CardInfo.Clone(_HandInfo.Cards),
      Cost = _HandInfo.Cost.Clone()
    };
  }

  public static TCPokerHandInfo Parse(XElement _Hand) {
    if (_Hand == null) {
      return null;
    }

    return new TCPokerHandInfo(_Hand);
  }

  public string GetLocalizedCardsStr() {
    // A null Cards array gives an empty string; for example, two cards give their two localized
    // names separated by one space.
    return Cards == null ? string.Empty : string.Join(" ", Cards.Select(Utility.GetPokerCardLocalizedName).ToArray());
  }
}
