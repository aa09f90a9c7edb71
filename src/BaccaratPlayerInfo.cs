/*
 * Holds one baccarat seat: zero-based place, confirmation flag, total bet, and per-cell bets and
 * payouts in a fixed order of PLAYER, BANK, TIE, PLAYERPAIR and BANKPAIR. The XML constructor
 * reads these from BETS and PAYOUT child elements, and CopyFrom clones them from another instance.
 * IsCompatible forbids holding a player bet and a banker bet together.
 */
using System.Xml.Linq;

public class BaccaratPlayerInfo : PlayerInfo
{
    /// <summary>
    /// Every constructor either calls ClearBets or fills in five entries, so this empty array is
    /// always replaced.
    /// </summary>
    public BaccaratBetInfo[] Bets = new BaccaratBetInfo[0];

    public bool Confirmed;

    /// <summary>
    /// Stays null when the XML has no PAYOUT node.
    /// </summary>
    public BaccaratPayoutInfo[] Payouts;

    public double TotalBet;

    public BaccaratPlayerInfo()
    {
        ClearBets();
    }

    public BaccaratPlayerInfo(XElement _Player) : base(_Player)
    {
        // D_PLACE is one-based and stored zero-based; a value of 3 becomes place 2.
        Place = _Player.GetIntAttr("D_PLACE") - 1;
        Confirmed = _Player.GetBoolAttr("CONFIRMED");
        var betsNode = _Player.SelectSingleElement("BETS");
        if (betsNode != null)
        {
            // TotalBet is taken from TOTAL_AMOUNT as sent, not summed from the five cells.
            TotalBet = betsNode.GetDoubleAttr("TOTAL_AMOUNT");
            Bets = new[]
			{
				new BaccaratBetInfo(BccCellType.PLAYER, betsNode.GetDoubleAttr("PLAYER")),
				new BaccaratBetInfo(BccCellType.BANK, betsNode.GetDoubleAttr("BANKER")),
				new BaccaratBetInfo(BccCellType.TIE, betsNode.GetDoubleAttr("TIE")),
				new BaccaratBetInfo(BccCellType.PLAYERPAIR, betsNode.GetDoubleAttr("PLAYER_PAIR")),
				new BaccaratBetInfo(BccCellType.BANKPAIR, betsNode.GetDoubleAttr("BANKER_PAIR"))
			};
        }
        else
        {
            ClearBets();
        }
        var payoutNode = _Player.SelectSingleElement("PAYOUT");
        if (payoutNode != null)
        {
            var playerPayout = payoutNode.GetDoubleAttr("PLAYER");
            var bankerPayout = payoutNode.GetDoubleAttr("BANKER");
            var tiePayout = payoutNode.GetDoubleAttr("TIE");
            var playerPairPayout = payoutNode.GetDoubleAttr("PLAYER_PAIR");
            var bankerPairPayout = payoutNode.GetDoubleAttr("BANKER_PAIR");
            Payouts = new[]
            {
                new BaccaratPayoutInfo(playerPayout, BccCellType.PLAYER),
                new BaccaratPayoutInfo(bankerPayout, BccCellType.BANK),
                new BaccaratPayoutInfo(tiePayout, BccCellType.TIE),
                new BaccaratPayoutInfo(playerPairPayout, BccCellType.PLAYERPAIR),
                new BaccaratPayoutInfo(bankerPairPayout, BccCellType.BANKPAIR)
            };
        }
    }

    public void ClearBets()
    {
        Bets = new[]
        {
            new BaccaratBetInfo(BccCellType.PLAYER, 0.0),
            new BaccaratBetInfo(BccCellType.BANK, 0.0),
            new BaccaratBetInfo(BccCellType.TIE, 0.0),
            new BaccaratBetInfo(BccCellType.PLAYERPAIR, 0.0),
            new BaccaratBetInfo(BccCellType.BANKPAIR, 0.0)
        };
        TotalBet = 0.0;
    }

    /// <summary>
    /// Returns false when any cell with a nonzero bet conflicts with the requested cell; for
    /// example, with 10 on PLAYER, asking for BANK gives false and asking for TIE gives true.
    /// </summary>
    public bool IsCompatible(BccCellType _Type)
    {
        for (var i = 0; i < Bets.Length; i++)
        {
            var baccaratBetInfo = Bets[i];
            if (baccaratBetInfo.Amount > 0.0 && !IsCompatible(baccaratBetInfo.CellType, _Type))
            {
                return false;
            }
        }
        return true;
    }

    public static bool IsCompatible(BccCellType _CellType, BccCellType _CellType2)
    {
        // Only the PLAYER and BANK pair, in either order, is incompatible; any other pair,
        // including a type with itself, passes.
        return (_CellType != BccCellType.PLAYER || _CellType2 != BccCellType.BANK) && (_CellType != BccCellType.BANK || _CellType2 != BccCellType.PLAYER);
    }

    public override bool CopyFrom(PlayerInfo _From)
    {
        // If the base copy fails, nothing baccarat-specific is copied.
        if (!base.CopyFrom(_From))
        {
            return false;
        }
        var baccaratPlayerInfo = _From as BaccaratPlayerInfo;
        // A source that is not a BaccaratPlayerInfo still returns true after the base copy,
        // leaving these fields unchanged.
        if (baccaratPlayerInfo != null)
        {
            Place = baccaratPlayerInfo.Place;
            Confirmed = baccaratPlayerInfo.Confirmed;
            TotalBet = baccaratPlayerInfo.TotalBet;
            // A null source array leaves this instance's current array in place rather than
            // clearing it.
            if (baccaratPlayerInfo.Bets != null)
            {
                Bets = BaccaratBetInfo.Clone(baccaratPlayerInfo.Bets);
            }
            if (baccaratPlayerInfo.Payouts != null)
            {
                Payouts = BaccaratPayoutInfo.Clone(baccaratPlayerInfo.Payouts);
            }
        }
        return true;
    }
}
