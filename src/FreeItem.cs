using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A free store offer (offerwall or rewarded video) from the store JSON's "offers" entry, one per
/// goods type: "offers": {"chips": {...}, "gold": {...}}. Its ID is FREE_ITEM_CHIPS or
/// FREE_ITEM_COINS, the IDs the lobby opens the store on.
/// </summary>
public class FreeItem : StoreItem
{
    #region Properties
    public string OfferwallPriotity { get; private set; }

    public string VideoOfferPriority { get; private set; }

    public bool OfferWallEnabled { get; private set; }

    public bool VideoSale { get; private set; }

    public int VideoBonusLevel { get; private set; }

    /// <summary>
    /// Request parameters of each video provider, by provider id ("tapjoy", "unity_ads").
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> VideoProviders { get; private set; }

    /// <summary>
    /// True when a provider of the offer's priority lists can serve it on this device.
    /// </summary>
    public bool IsSupport
    {
        get
        {
            string priority = OfferwallPriotity.Trim().ToLower();
            bool offerwall = OfferWallEnabled && OffersManager.HasSupportedOfferwallProvider(priority.Split(',').ToList(), priority);
            bool video = OffersManager.IsSupportVideoOffers && VideoProviders.Count > 0;
            return offerwall || video;
        }
    }
    #endregion

    public FreeItem(Dictionary<string, object> _Data, ItemType _Type) : base(_Data, _Type)
    {
        ItemID = "FREE_ITEM_" + _Type;
        OfferwallPriotity = _Data.GetJson("offerwall_priority", string.Empty);
        VideoOfferPriority = _Data.GetJson("video_priority", string.Empty);
        OfferWallEnabled = _Data.GetJson("offerwall", false);
        VideoSale = _Data.GetJson("video_sale", false);
        VideoBonusLevel = _Data.GetJson("video_bonus_level", 0);
        VideoProviders = new Dictionary<string, Dictionary<string, string>>();
        Dictionary<string, object> providers = _Data.GetJson<Dictionary<string, object>>("video_providers", null);
        if (providers != null)
        {
            foreach (KeyValuePair<string, object> pair in providers)
            {
                Dictionary<string, object> keys = pair.Value as Dictionary<string, object>;
                VideoProviders[pair.Key.ToLower()] = keys == null ? new Dictionary<string, string>()
                    : keys.ToDictionary(_Key => _Key.Key, _Key => _Key.Value == null ? string.Empty : _Key.Value.ToString());
            }
        }
    }

    public static List<FreeItem> ParseAll(Dictionary<string, object> _Offers)
    {
        List<FreeItem> items = new List<FreeItem>();
        if (_Offers == null)
            return items;
        foreach (KeyValuePair<string, object> pair in _Offers)
        {
            ItemType type = ParseItemType(pair.Key);
            Dictionary<string, object> data = pair.Value as Dictionary<string, object>;
            if (type != ItemType.NONE && data != null)
                items.Add(new FreeItem(data, type));
        }
        return items;
    }
}
