/*
 * Builds a bet set for the poker table from an XML bets element. It reads five long attributes and
 * adds one bet per positive amount, in a fixed order: ante, first, second, lucky 3, lucky 6. A
 * null element yields an empty set rather than an error.
 */
using System.Collections.Generic;
using System.Xml.Linq;

public class SBPokerBetSet : BetSet<SBPokerBetType>
{
    public SBPokerBetSet() { }

    public SBPokerBetSet(IEnumerable<BetInfoBase<SBPokerBetType>> _Bets) : base(_Bets) { }

    public static SBPokerBetSet Parse(XElement _Bets)
    {
        var bets = new SBPokerBetSet();

        if (_Bets == null)
            return bets;

        long ante = _Bets.GetLongAttr("ANT");
        long first = _Bets.GetLongAttr("FIRST");
        long second = _Bets.GetLongAttr("SECOND");
        long lucky3 = _Bets.GetLongAttr("LUCKY3");
        long lucky6 = _Bets.GetLongAttr("LUCKY6");

        // Only amounts above zero become bets, so a zero or negative attribute leaves that bet
        // type out of the set entirely.
        if (ante > 0)
            bets.AddBet(new BetInfoBase<SBPokerBetType>(SBPokerBetType.ANT, ante));

        if (first > 0)
            bets.AddBet(new BetInfoBase<SBPokerBetType>(SBPokerBetType.FIRST, first));

        if (second > 0)
            bets.AddBet(new BetInfoBase<SBPokerBetType>(SBPokerBetType.SECOND, second));

        if (lucky3 > 0)
            bets.AddBet(new BetInfoBase<SBPokerBetType>(SBPokerBetType.LUCKY3, lucky3));

        if (lucky6 > 0)
            bets.AddBet(new BetInfoBase<SBPokerBetType>(SBPokerBetType.LUCKY6, lucky6));

        return bets;
    }
}
