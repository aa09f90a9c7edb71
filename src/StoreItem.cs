/*
 * Holds the fields each store entry reads from a server JSON dictionary, and maps the server's
 * type and badge strings to enums. Subclasses call the protected constructor with the type already
 * parsed. The static selectors build Select delegates that choose which of a page's items starts
 * selected, and the three others can fall back to SelectDefaultItem when their own rule finds
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An entry of the store: a paid tier, a pack or a free offer. The server's store JSON names the
/// goods "chips", "gold", "lottery", "special_pack" and "vip".
/// </summary>
public abstract class StoreItem
{
    /// <summary>
    /// NONE is what ParseItemType returns for any string it does not know.
    /// </summary>
    public enum ItemType
    {
        NONE,
        CHIPS,
        COINS,
        LOTTERY,
        PACK,
        VIP
    }

    public enum BadgeType
    {
        NONE,
        MOST_POPULAR,
        BEST_PRICE,
        BONUS_COMMON
    }

    /// <summary>
    /// Picks the item to show selected from the page's items, sorted by amount.
    /// </summary>
    public delegate StoreItem Select(List<StoreItem> _Items);

    #region Properties
    public string ItemID { get; protected set; }

    public ItemType Type { get; protected set; }

    public long Amount { get; protected set; }

    public string Price { get; set; }

    public string Title { get; protected set; }

    public string Icon { get; protected set; }

    public BadgeType BadgeTypeID { get; protected set; }

    public int BonusCur { get; protected set; }

    public int BonusMax { get; protected set; }

    public int ProgressiveLevel { get; protected set; }

    public int MinNoticeableLevel { get; protected set; }

    /// <summary>
    /// Zero for items without a timed sale; subclasses can override it.
    /// </summary>
    public virtual TimeSpan SaleTimeout
    {
        get { return TimeSpan.Zero; }
    }
    #endregion

    protected StoreItem()
    {
    }

    /// <summary>
    /// Each key is read through GetJson with the default given beside it, and the badge text goes
    /// through ParseBadgeType.
    /// </summary>
    protected StoreItem(Dictionary<string, object> _Data, ItemType _Type)
    {
        Type = _Type;
        ItemID = _Data.GetJson("id", string.Empty);
        Amount = _Data.GetJson("amount", 0L);
        Price = _Data.GetJson("price", string.Empty);
        Title = _Data.GetJson("title", string.Empty);
        Icon = _Data.GetJson("icon", string.Empty);
        BadgeTypeID = ParseBadgeType(_Data.GetJson("badge", string.Empty));
        BonusCur = _Data.GetJson("bonus_cur", 0);
        BonusMax = _Data.GetJson("bonus_max", 0);
        ProgressiveLevel = _Data.GetJson("progressive_level", 0);
        MinNoticeableLevel = _Data.GetJson("min_noticeable_level", 0);
    }

    public string GetStorePriceFormat()
    {
        return GetStorePriceFormat(Type);
    }

    public static string GetStorePriceFormat(ItemType _Type)
    {
        // The key is built from the enum name, so gold items look up STORE_PRICE_FORMAT_COINS;
        // {0:N0}, a whole number with group separators, is passed alongside.
        return Language.Get("STORE_PRICE_FORMAT_" + _Type, true, "{0:N0}");
    }

    public static ItemType ParseItemType(string _Type)
    {
        // Matching ignores case and null counts as empty, so "Gold" gives COINS and null or an
        // unknown word gives NONE.
        switch ((_Type ?? string.Empty).ToLowerInvariant())
        {
            case "chips":
                return ItemType.CHIPS;
            case "gold":
                return ItemType.COINS;
            case "lottery":
                return ItemType.LOTTERY;
            case "special_pack":
                return ItemType.PACK;
            case "vip":
                return ItemType.VIP;
        }
        return ItemType.NONE;
    }

    private static BadgeType ParseBadgeType(string _Badge)
    {
        switch ((_Badge ?? string.Empty).ToLowerInvariant())
        {
            case "most_popular":
                return BadgeType.MOST_POPULAR;
            case "best_price":
                return BadgeType.BEST_PRICE;
            case "bonus_common":
                return BadgeType.BONUS_COMMON;
        }
        return BadgeType.NONE;
    }

    #region Selectors
    /// <summary>
    /// The badged "most popular" item, else the middle one of the paid items, else the first.
    /// </summary>
    public static Select SelectDefaultItem()
    {
        return _Items =>
        {
            if (_Items == null || _Items.Count == 0)
                return null;
            StoreItem popular = _Items.FirstOrDefault(_Item => _Item.BadgeTypeID == BadgeType.MOST_POPULAR);
            if (popular != null)
                return popular;
            List<StoreItem> paid = _Items.Where(_Item => !(_Item is FreeItem)).ToList();
            // Integer division picks the upper middle for even counts: 5 or 4 paid items both give
            // index 2. With only free items, the first item is returned.
            return paid.Count > 0 ? paid[paid.Count / 2] : _Items[0];
        };
    }

    public static Select SelectFreeItem(ItemType _Type)
    {
        // A free item of the wanted type wins; otherwise the default rule decides.
        return _Items => _Items.FirstOrDefault(_Item => _Item is FreeItem && _Item.Type == _Type) ?? SelectDefaultItem()(_Items);
    }

    /// <summary>
    /// The cheapest paid item that brings at least _Amount, else the biggest one.
    /// </summary>
    public static Select SelectItemByAmount(long _Amount)
    {
        return _Items =>
        {
            List<StoreItem> paid = _Items.Where(_Item => !(_Item is FreeItem)).ToList();
            if (paid.Count == 0)
                return SelectDefaultItem()(_Items);
            // This relies on the list being sorted by ascending amount: with amounts 100, 500 and
            // 2000, an _Amount of 300 gives 500 and 5000 gives 2000.
            return paid.FirstOrDefault(_Item => _Item.Amount >= _Amount) ?? paid[paid.Count - 1];
        };
    }

    public static Select SelectItemByID(string _ItemID)
    {
        // IDs are compared exactly, case included; an unknown ID falls back to the default pick.
        return _Items => _Items.FirstOrDefault(_Item => _Item.ItemID == _ItemID) ?? SelectDefaultItem()(_Items);
    }
    #endregion
}
