/*
 * Models the daily bonus marathon from a DAILY_BONUS XML node: when the prize opens and expires,
 * the promo multiplier, the player's level and the prizes of every level. The server sends times
 * as milliseconds from now, and the constructor turns them into absolute UTC times. The
 * availability checks therefore compare against the clock each time they are read. The static
 * WasGame and IsShown flags are shared by all instances and feed ShowAutomatically. MarathonPrize
 * reads one PRIZE element and asks the shop whether a gift-type prize is a property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class MarathonInfo
{
    #region Constants
    public const int FIRST_LEVEL = 1;
    public const int AVAILABLE_IN_HOURS = 23;
    #endregion

    #region Constructors
    public MarathonInfo(XElement _DailyBonus)
    {
        if (_DailyBonus == null)
            throw new ArgumentNullException("Error in XML-response format: Node DAILY_BONUS not found");

        // Each delay becomes an absolute UTC time here, and a missing attribute gives 0, which is
        // the moment of construction. A missing MILLIS_TILL_EXPIRED therefore leaves the prize
        // unavailable from the start.
        StartTime = DateTime.UtcNow + TimeSpan.FromMilliseconds(_DailyBonus.GetDoubleAttr("MILLIS_TILL_AVAILABLE", 0));
        ExpirationTime = DateTime.UtcNow + TimeSpan.FromMilliseconds(_DailyBonus.GetDoubleAttr("MILLIS_TILL_EXPIRED", 0));
        BonusModifier = _DailyBonus.GetIntAttr("PROMO_MULTIPLIER", 1);
        BonusExpirationTime = DateTime.UtcNow + TimeSpan.FromMilliseconds(_DailyBonus.GetDoubleAttr("PROMO_EXPIRES", 0));
        CurrentLevel = _DailyBonus.GetIntAttr("CURRENT_LEVEL", FIRST_LEVEL);

        var _Prizes = new List<MarathonPrize>();
        // Prizes from all PRIZES groups are flattened into one array in document order, each
        // tagged with its group's LEVEL, or 1 when LEVEL is absent.
        foreach (var _Node in _DailyBonus.SelectElements("PRIZES"))
        {
            var _Level = _Node.GetIntAttr("LEVEL", FIRST_LEVEL);
            foreach (var _Prize in _Node.SelectElements("PRIZE"))
            {
                _Prizes.Add(new MarathonPrize(_Prize, _Level));
            }
        }

        Prizes = _Prizes.ToArray();

        // Picks the first prize whose level equals the current level, or 0 when none matches. For
        // example, levels [1, 1, 2, 2, 3] with current level 2 give index 2.
        CurrentLevelPrizeIndex = 0;
        for (int i = 0; i < Prizes.Length; i++)
        {
            if (CurrentLevel == Prizes[i].Level)
            {
                CurrentLevelPrizeIndex = i;
                break;
            }
        }
    }
    #endregion

    #region Public properties
    public static bool WasGame { get; set; }
    public static bool IsShown { get; set; }
    /// <summary>
    /// The prize is available from StartTime inclusive up to ExpirationTime exclusive.
    /// </summary>
    public bool IsPrizeAvailable { get { return StartTime <= DateTime.UtcNow && ExpirationTime > DateTime.UtcNow; } }
    public TimeSpan TimeBeforeAvailable { get { return StartTime - DateTime.UtcNow; } }

    public bool ShowAutomatically
    {
        get
        {
            // Never shown when remote config turns the bonus off, the prize is unavailable, or it
            // was already shown. Otherwise it shows for a player who has played any game, who set
            // WasGame, or who is past the first level.
            if (RemoteConfig.DailyBonusUnavailable || !IsPrizeAvailable || IsShown)
                return false;

            return Account.instance.Info.TotalGamesPlayed > 0 || WasGame || CurrentLevel > FIRST_LEVEL;
        }
    }

    public bool ShowSticker
    {
        // The promo sticker needs a multiplier above 1 and an unexpired promo. PROMO_MULTIPLIER
        // defaults to 1, so the sticker is off when that attribute is absent.
        get { return BonusModifier > 1 && BonusExpirationTime > DateTime.UtcNow; }
    }
    #endregion

    #region Internal invariant
    public readonly DateTime StartTime;
    public readonly DateTime ExpirationTime;
    public readonly int CurrentLevel;
    public readonly MarathonPrize[] Prizes;
    public readonly int BonusModifier;
    public readonly DateTime BonusExpirationTime;
    public readonly int CurrentLevelPrizeIndex;
    #endregion
}

public class MarathonPrize
{
    #region Constructors
    public MarathonPrize(XElement _Node, int _Level)
    {
        Happened = _Node.GetBoolAttr("HAPPENED", false);
        Id = _Node.GetStrAttr("ICON_ID");
        Border = _Node.GetBoolAttr("BORDER", false);
        // Type is lower-cased so that the gift and property checks below match regardless of
        // letter case in the XML.
        Type = _Node.GetStrAttr("TYPE").ToLowerInvariant();
        CaptionSmall = _Node.GetStrAttr("CAPTION_SMALL", string.Empty);
        CaptionBig = _Node.GetStrAttr("CAPTION_BIG", string.Empty);
        Quantity = _Node.GetIntAttr("QUANTITY", 0);
        Level = _Level;
    }
    #endregion

    #region Public properties
    public bool IsGift { get  { return IsGiftOrProperty && !IsProperty; } }

    /// <summary>
    /// Looks up the shop item whose type ID is this prize's ICON_ID. If the shop has no such item,
    /// a warning is logged and the prize is not treated as a property, so IsGift becomes true for
    /// it.
    /// </summary>
    public bool IsProperty
    {
        get
        {
            if (!IsGiftOrProperty)
                return false;

            var _ShopItem = ShopManager.instance.GetItemByTypeID(Id);
            if (_ShopItem != null)
                return _ShopItem.IsProperty;

            Print.LogWarning("Couldn't find shop item for id " + Id);
            return false;
        }
    }

    private bool IsGiftOrProperty { get { return Type == "gift" || Type == "property"; } }
    #endregion

    #region Internal invariant
    public readonly bool Happened;
    public readonly string Id;
    public readonly bool Border;
    public readonly string Type;
    public readonly string CaptionBig;
    public readonly string CaptionSmall;
    public readonly int Quantity;
    public readonly int Level;
    #endregion
}
