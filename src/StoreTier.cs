using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A paid store tier read from one entry of the store JSON's "result" lists. Price, LocalCost and
/// CurrencyCode are replaced by the platform's own prices once the store validates the tier.
/// </summary>
public class StoreTier : StoreItem
{
    private readonly DateTime? m_SaleTimeOver;
    private readonly DateTime? m_CommonTimeOver;

    #region Properties
    public double Cost { get; protected set; }

    public double LocalCost { get; set; }

    public string CurrencyCode { get; set; }

    public string Promise { get; protected set; }

    public string CampainID { get; protected set; }

    public bool ForceAltStore { get; protected set; }

    public string Background { get; protected set; }

    public Color BackgroundColor { get; protected set; }

    public long BonusSize { get; protected set; }

    public Dictionary<ItemType, long> ItemGoods { get; protected set; }

    public Dictionary<ItemType, long> BonusGoods { get; protected set; }

    public bool HasSaleTimeLimit
    {
        get { return m_SaleTimeOver.HasValue; }
    }

    /// <summary>
    /// The end of the tier's sale; a tier without a sale limit reports the current time.
    /// </summary>
    public DateTime SaleTimeOver
    {
        get { return m_SaleTimeOver ?? DateTime.Now; }
    }

    /// <summary>
    /// The moment the tier itself stops being offered; DateTime.MaxValue when it never does.
    /// </summary>
    public DateTime CommonTimeOver
    {
        get { return m_CommonTimeOver ?? DateTime.MaxValue; }
    }

    public override TimeSpan SaleTimeout
    {
        get { return HasSaleTimeLimit ? SaleTimeOver - DateTime.Now : TimeSpan.Zero; }
    }
    #endregion

    public StoreTier(Dictionary<string, object> _Data, ItemType _Type) : base(_Data, _Type)
    {
        Cost = _Data.GetJson("cost", 0.0);
        LocalCost = Cost;
        CurrencyCode = _Data.GetJson("currency", string.Empty);
        Promise = _Data.GetJson("promise", string.Empty);
        CampainID = _Data.GetJson("campain_id", string.Empty);
        ForceAltStore = _Data.GetJson("force_alt_store", false);
        Background = _Data.GetJson("background", string.Empty);
        BackgroundColor = _Data.ContainsKey("background_color") ? Utility.Str2Color(_Data["background_color"].ToString()) : Color.white;
        BonusSize = _Data.GetJson("bonus_size", 0L);
        ItemGoods = ParseGoods(_Data.GetJson<Dictionary<string, object>>("goods", null));
        BonusGoods = ParseGoods(_Data.GetJson<Dictionary<string, object>>("bonus_goods", null));
        long seconds;
        if (_Data.ContainsKey("sale_time_limit") && long.TryParse(_Data["sale_time_limit"].ToString(), out seconds))
            m_SaleTimeOver = DateTime.Now.AddSeconds(seconds);
        if (_Data.ContainsKey("time_limit") && long.TryParse(_Data["time_limit"].ToString(), out seconds))
            m_CommonTimeOver = DateTime.Now.AddSeconds(seconds);
    }

    /// <summary>
    /// Parses the tiers of one goods type; a special pack entry becomes a StorePack.
    /// </summary>
    public static List<StoreTier> ParseAll(IList _Data, ItemType _Type)
    {
        List<StoreTier> tiers = new List<StoreTier>();
        if (_Data == null)
            return tiers;
        foreach (object entry in _Data)
        {
            Dictionary<string, object> data = entry as Dictionary<string, object>;
            if (data == null)
                continue;
            tiers.Add(_Type == ItemType.PACK ? new StorePack(data) : new StoreTier(data, _Type));
        }
        return tiers;
    }

    private static Dictionary<ItemType, long> ParseGoods(Dictionary<string, object> _Goods)
    {
        Dictionary<ItemType, long> goods = new Dictionary<ItemType, long>();
        if (_Goods == null)
            return goods;
        foreach (KeyValuePair<string, object> pair in _Goods)
        {
            ItemType type = ParseItemType(pair.Key);
            long amount;
            if (type != ItemType.NONE && pair.Value != null && long.TryParse(pair.Value.ToString(), out amount))
                goods[type] = amount;
        }
        return goods;
    }
}
