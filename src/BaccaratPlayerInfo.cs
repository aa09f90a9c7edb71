using System.Xml.Linq;

/// <summary>
/// Player state at a baccarat table: five bet cells always kept in the order PLAYER, BANK, TIE,
/// PLAYERPAIR, BANKPAIR.
/// </summary>
public class BaccaratPlayerInfo : PlayerInfo
{
    public BaccaratBetInfo[] Bets = new BaccaratBetInfo[0];

    public bool Confirmed;

    public BaccaratPayoutInfo[] Payouts;

    public double TotalBet;

    public BaccaratPlayerInfo()
    {
        ClearBets();
    }

    public BaccaratPlayerInfo(XElement _Player) : base(_Player)
    {
        // The server counts places from 1; the client counts from 0, so D_PLACE 3 becomes Place 2.
        Place = _Player.GetIntAttr("D_PLACE") - 1;
        Confirmed = _Player.GetBoolAttr("CONFIRMED");
        var xelement = _Player.SelectSingleElement("BETS");
        if (xelement != null)
        {
            TotalBet = xelement.GetDoubleAttr("TOTAL_AMOUNT");
            Bets = new[]
			{
				new BaccaratBetInfo(BccCellType.PLAYER, xelement.GetDoubleAttr("PLAYER")),
				new BaccaratBetInfo(BccCellType.BANK, xelement.GetDoubleAttr("BANKER")),
				new BaccaratBetInfo(BccCellType.TIE, xelement.GetDoubleAttr("TIE")),
				new BaccaratBetInfo(BccCellType.PLAYERPAIR, xelement.GetDoubleAttr("PLAYER_PAIR")),
				new BaccaratBetInfo(BccCellType.BANKPAIR, xelement.GetDoubleAttr("BANKER_PAIR"))
			};
        }
        else
        {
            // A missing BETS node resets all five bets to zero rather than keeping the old ones.
            ClearBets();
        }
        // Payouts stay null when the node is absent; callers must allow for that.
        var xelement2 = _Player.SelectSingleElement("PAYOUT");
        if (xelement2 != null)
        {
            var doubleAttr = xelement2.GetDoubleAttr("PLAYER");
            var doubleAttr2 = xelement2.GetDoubleAttr("BANKER");
            var doubleAttr3 = xelement2.GetDoubleAttr("TIE");
            var doubleAttr4 = xelement2.GetDoubleAttr("PLAYER_PAIR");
            var doubleAttr5 = xelement2.GetDoubleAttr("BANKER_PAIR");
            Payouts = new[]
            {
                new BaccaratPayoutInfo(doubleAttr, BccCellType.PLAYER),
                new BaccaratPayoutInfo(doubleAttr2, BccCellType.BANK),
                new BaccaratPayoutInfo(doubleAttr3, BccCellType.TIE),
                new BaccaratPayoutInfo(doubleAttr4, BccCellType.PLAYERPAIR),
                new BaccaratPayoutInfo(doubleAttr5, BccCellType.BANKPAIR)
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
    /// Checks whether a bet on _Type may be added; only bets with a positive amount count, so
    /// zeroed cells never block.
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

    /// <summary>
    /// PLAYER and BANK exclude each other in both directions; every other pair is allowed.
    /// </summary>
    public static bool IsCompatible(BccCellType _CellType, BccCellType _CellType2)
    {
        return (_CellType != BccCellType.PLAYER || _CellType2 != BccCellType.BANK) && (_CellType != BccCellType.BANK || _CellType2 != BccCellType.PLAYER);
    }

    public override bool CopyFrom(PlayerInfo _From)
    {
        if (!base.CopyFrom(_From))
        {
            return false;
        }
        var baccaratPlayerInfo = _From as BaccaratPlayerInfo;
        if (baccaratPlayerInfo != null)
        {
            Place = baccaratPlayerInfo.Place;
            Confirmed = baccaratPlayerInfo.Confirmed;
            TotalBet = baccaratPlayerInfo.TotalBet;
            // Null arrays in the source leave this player's current bets or payouts as they are
            // instead of clearing them.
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
