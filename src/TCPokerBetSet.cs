/*
 * Builds a bet set for this poker variant from an XML element whose ANT, LUCKY3 and LUCKY6
 * attributes hold stake amounts. It adds one bet entry for each positive amount.
 */
using System.Collections.Generic;
using System.Xml.Linq;

public class TCPokerBetSet : BetSet<TCPokerBetType> {
  public TCPokerBetSet() {
  }

  public TCPokerBetSet(IEnumerable<BetInfoBase<TCPokerBetType>> _Bets)
      : base(_Bets) {
  }

  public static TCPokerBetSet Parse(XElement _Bets) {
    TCPokerBetSet betSet = new TCPokerBetSet();
    // A null element yields an empty set rather than null, so callers can use the result without a
    // null check.
    if (_Bets == null) {
      return betSet;
    }

    long antAmount = _Bets.GetLongAttr("ANT", 0);
    long lucky3Amount = _Bets.GetLongAttr("LUCKY3", 0);
    long lucky6Amount = _Bets.GetLongAttr("LUCKY6", 0);
    // Amounts of zero or less add no entry, so the set holds only the bets that were actually
    // placed.
    if (antAmount > 0) {
      betSet.AddBet(new BetInfoBase<TCPokerBetType>(TCPokerBetType.ANT, antAmount));
    }

    if (lucky3Amount > 0) {
      betSet.AddBet(new BetInfoBase<TCPokerBetType>(TCPokerBetType.LUCKY3, lucky3Amount));
    }

    if (lucky6Amount > 0) {
      betSet.AddBet(new BetInfoBase<TCPokerBetType>(TCPokerBetType.LUCKY6, lucky6Amount));
    }

    return betSet;
  }
}
