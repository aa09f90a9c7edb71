/*
 * Describes one player's payout for a round, read from a reward XML element. It holds the ANT and
 * PLAY amounts, the dealer's and the player's combination costs, and up to three optional bonuses.
 * Bonus types map both to the stored bonus and to the matching bet type. ParseAll turns a sequence
 * of reward elements into an array.
 */
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Описывает выигрыш игрока за раздачу
/// </summary>
public class TCPokerRewardInfo {
  public ulong PlayerID {
    get;
    private set;
  }

  /// <summary>
  /// Награда в ставке ANT (если Dealer о.к.)
  /// </summary>
  public long AntAmount {
    get;
    private set;
  }

  /// <summary>
  /// Награда в ставке PLAY (если комбинация выше комбинации диллера)
  /// </summary>
  public long PlayAmount {
    get;
    private set;
  }

  /// <summary>
  /// Комбинация дилера
  /// </summary>
  public WinnerCost DealerCost {
    get;
    private set;
  }

  /// <summary>
  /// Комбинация одного из игроков
  /// </summary>
  public WinnerCost PlayerCost {
    get;
    private set;
  }

  /// <summary>
  /// Бонус для ANT
  /// </summary>
  public TCPokerBonusRewardInfo AntBonus {
    get;
    private set;
  }

  public TCPokerBonusRewardInfo Lucky3 {
    get;
    private set;
  }

  public TCPokerBonusRewardInfo Lucky6 {
    get;
    private set;
  }

  public TCPokerRewardInfo(XElement _Reward) {
    PlayerID = _Reward.GetULongAttr("ID");
    AntAmount = _Reward.GetLongAttr("ANT", 0L);
    PlayAmount = _Reward.GetLongAttr("PLAY", 0L);

    DealerCost = WinnerCost.Parse(_Reward.SelectSingleElement("DEALER_COMBINATION/COST"));
    PlayerCost = WinnerCost.Parse(_Reward.SelectSingleElement("COMBINATION/COST"));

    // Each bonus element is optional, and TCPokerBonusRewardInfo.Parse returns null for a null
    // lookup. The accessors below treat null as no bonus.
    AntBonus = TCPokerBonusRewardInfo.Parse(_Reward.SelectSingleElement("ANT_BONUS"));
    Lucky3 = TCPokerBonusRewardInfo.Parse(_Reward.SelectSingleElement("LUCKY3"));
    Lucky6 = TCPokerBonusRewardInfo.Parse(_Reward.SelectSingleElement("LUCKY6"));
  }

  public bool HasBonus(TCPokerBonusRewardType _BonusType) {
    TCPokerBonusRewardInfo bonusReward = GetBonus(_BonusType);
    // A bonus counts only when it is present and has a positive amount; a zero or negative amount
    // reports false.
    return bonusReward != null && bonusReward.Amount > 0;
  }

  public TCPokerBonusRewardInfo GetBonus(TCPokerBonusRewardType _BonusType) {
    switch (_BonusType) {
      case TCPokerBonusRewardType.ANT_BONUS:
        return AntBonus;
      case TCPokerBonusRewardType.LUCKY3:
        return Lucky3;
      case TCPokerBonusRewardType.LUCKY6:
        return Lucky6;
    }

    // Any value other than the three named types gives null.
    return null;
  }

  public TCPokerBetType GetBetType(TCPokerBonusRewardType _BonusType) {
    switch (_BonusType) {
      case TCPokerBonusRewardType.ANT_BONUS:
        return TCPokerBetType.ANT;
      case TCPokerBonusRewardType.LUCKY3:
        return TCPokerBetType.LUCKY3;
      case TCPokerBonusRewardType.LUCKY6:
        return TCPokerBetType.LUCKY6;
    }

    // Unmatched types give INVALID instead of throwing, so callers must check the result.
    return TCPokerBetType.INVALID;
  }

  public long GetTotalAmount() {
    // Missing bonuses add zero. For example, ANT 100, PLAY 200 and Lucky3 50 with no other bonuses
    // total 350.
    return AntAmount + PlayAmount +
        (AntBonus != null ? AntBonus.Amount : 0) +
        (Lucky3 != null ? Lucky3.Amount : 0) +
        (Lucky6 != null ? Lucky6.Amount : 0);
  }

  public static TCPokerRewardInfo Parse(XElement _Reward) {
    if (_Reward == null) {
      return null;
    }

    return new TCPokerRewardInfo(_Reward);
  }

  static public TCPokerRewardInfo[] ParseAll(IEnumerable<XElement> _Rewards) {
    List<TCPokerRewardInfo> result = new List<TCPokerRewardInfo>();
    // A null sequence gives an empty array. A null element inside the sequence becomes a null
    // entry, because Parse returns null for it.
    if (_Rewards != null) {
      foreach (XElement _Reward in _Rewards) {
        result.Add(Parse(_Reward));
      }
    }
    return result.ToArray();
  }
}

/// <summary>
/// Amount and optional combination cost of one bonus payout, created only through its XML
/// constructor or through Parse.
/// </summary>
public class TCPokerBonusRewardInfo {
  public long Amount {
    get;
    private set;
  }

  public WinnerCost Cost {
    get;
    private set;
  }

  public TCPokerBonusRewardInfo(XElement _Bonus) {
    Amount = _Bonus.GetLongAttr("AMOUNT", 0L);
    Cost = WinnerCost.Parse(_Bonus.SelectSingleElement("COST"));
  }

  public static TCPokerBonusRewardInfo Parse(XElement _Bonus) {
    if (_Bonus == null) {
      return null;
    }

    return new TCPokerBonusRewardInfo(_Bonus);
  }
}
