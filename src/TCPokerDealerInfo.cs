/*
 * Holds the dealer's qualification flag and hand, either read from XML or given directly.
 */
using System.Xml.Linq;

public class TCPokerDealerInfo {
  public bool PassQualification {
    get;
    private set;
  }

  public TCPokerHandInfo Hand {
    get;
    private set;
  }

  private TCPokerDealerInfo(XElement _Dealer) {
    PassQualification = _Dealer.GetBoolAttr("PASS_QUALIFICATION", false);
    Hand = TCPokerHandInfo.Parse(_Dealer.SelectSingleElement("HAND"));
  }

  public TCPokerDealerInfo(bool _PassQualification, TCPokerHandInfo _Hand) {
    PassQualification = _PassQualification;
    Hand = _Hand;
  }

  public static TCPokerDealerInfo Parse(XElement _Dealer) {
    // A null element yields null, so the private constructor never sees null; Hand is likewise
    // null when the HAND lookup gives null.
    if (_Dealer == null) {
      return null;
    }

    return new TCPokerDealerInfo(_Dealer);
  }
}
