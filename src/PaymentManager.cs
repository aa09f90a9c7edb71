/*
 * Loads the store catalogue over HTTP, keeps track of the running sale and of four kinds of
 * special offer, and drives a purchase through a server-side promise check before handing it to a
 * platform-specific subclass. Catalogue JSON is parsed into StoreData, whose nested
 * StoreAppearance and ItemAppearance hold sale stickers and deadlines. The base StoreItemsList
 * raises OnComplete with that data, and the handler added in Awake passes it to UpdateSaleInfo and
 * the offer setters. Those setters compare old and new values, raise news-feed and EventSink
 * events, and notify listeners. One instance is reachable through the static Instance, which Awake
 * sets and DestroyInstance clears, and Update checks each frame for an expired sale or a disabled
 * purchase bonus.
 */
using Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using NewsFeed;

/// <summary>
/// Subclasses supply the platform hooks: installation and support checks, price formatting, tier
/// validation and DoPurchase. This base owns the requests, the parsing and the offer bookkeeping.
/// </summary>
public abstract class PaymentManager : StoreItemsList
{
    /// <summary>
    /// Sale decoration for one item type, read from one JSON object: a price multiplier taken from
    /// sticker flags, and an optional deadline.
    /// </summary>
    public class ItemAppearance
    {
        /// <summary>
        /// Stays 0 when neither sticker flag is "1"; it becomes 2 or 3 only when the matching flag
        /// is set.
        /// </summary>
        private readonly int m_SaleMultiplier;
        /// <summary>
        /// Absolute local deadline computed once at parse time; null means the sale has no time
        /// limit.
        /// </summary>
        private readonly DateTime? m_SaleTimeOver;

        public int SaleMultiplier
        {
            get
            {
                return m_SaleMultiplier;
            }
        }

        /// <summary>
        /// Remaining time until SaleTimeOver. With no limit, SaleTimeOver is the current time, so
        /// this comes out at about zero rather than null.
        /// </summary>
        public TimeSpan SaleTimeout
        {
            get
            {
                return SaleTimeOver - DateTime.Now;
            }
        }

        public bool HasSaleTimeLimit
        {
            get
            {
                return m_SaleTimeOver.HasValue;
            }
        }

        /// <summary>
        /// Falls back to the current time when there is no limit, so comparisons never meet a null;
        /// callers check HasSaleTimeLimit to tell the two cases apart.
        /// </summary>
        public DateTime SaleTimeOver
        {
            get
            {
                return (!m_SaleTimeOver.HasValue) ? DateTime.Now : m_SaleTimeOver.Value;
            }
        }

        public ItemAppearance(Dictionary<string, object> _Data)
        {
            // The stickers entry is optional; a missing, null or non-dictionary value leaves the
            // multiplier at 0.
            if (_Data.ContainsKey("stickers") && _Data["stickers"] != null)
            {
                Dictionary<string, object> stickers = _Data["stickers"] as Dictionary<string, object>;
                if (stickers != null)
                {
                    if (stickers.ContainsKey("sale2x"))
                    {
                        m_SaleMultiplier = ((!(stickers["sale2x"].ToString() == "1")) ? m_SaleMultiplier : 2);
                    }
                    // Checked after sale2x, so when both flags are "1" the result is 3. A value
                    // other than "1" keeps whatever the earlier check set.
                    if (stickers.ContainsKey("sale3x"))
                    {
                        m_SaleMultiplier = ((!(stickers["sale3x"].ToString() == "1")) ? m_SaleMultiplier : 3);
                    }
                }
            }
            // sale_time_limit is a number of seconds counted from now: 3600 parsed at 12:00 gives
            // a deadline of 13:00 local time. A value that doesn't parse as a long leaves the sale
            // unlimited.
            long saleTimeLimit = 0L;
            if (_Data.ContainsKey("sale_time_limit") && long.TryParse(_Data["sale_time_limit"].ToString(), out saleTimeLimit))
            {
                m_SaleTimeOver = DateTime.Now.AddSeconds(saleTimeLimit);
            }
        }
    }

    /// <summary>
    /// Store-wide sale description. The dictionary maps item types to their ItemAppearance, and the
    /// fields carry the sale's identity, banners, colours and overall deadline.
    /// </summary>
    public class StoreAppearance : Dictionary<StoreItem.ItemType, ItemAppearance>
    {
        private readonly string m_SaleID;

        private readonly string m_SaleTitle;

        private readonly DateTime? m_SaleTimeOver;

        private readonly string m_SaleBanner;

        private readonly Color m_SaleBackgroundColor;

        private readonly string m_SaleNewsfeedBanner;

        private readonly Color m_SaleTimerColor;

        /// <summary>
        /// A sale counts as active only when at least one item type has an appearance entry,
        /// whatever the other fields hold.
        /// </summary>
        public bool Active
        {
            get
            {
                return base.Count > 0;
            }
        }

        public bool HasSaleTimeLimit
        {
            get
            {
                return m_SaleTimeOver.HasValue;
            }
        }

        /// <summary>
        /// Same fallback as ItemAppearance.SaleTimeOver: the current time when there is no limit.
        /// </summary>
        public DateTime SaleTimeOver
        {
            get
            {
                return (!m_SaleTimeOver.HasValue) ? DateTime.Now : m_SaleTimeOver.Value;
            }
        }

        public string SaleBanner
        {
            get
            {
                return m_SaleBanner;
            }
        }

        public string SaleNewsfeedBanner
        {
            get
            {
                return m_SaleNewsfeedBanner;
            }
        }

        public Color SaleBackgroundColor
        {
            get
            {
                return m_SaleBackgroundColor;
            }
        }

        public Color SaleTimerColor
        {
            get
            {
                return m_SaleTimerColor;
            }
        }

        public string SaleID
        {
            get
            {
                return m_SaleID;
            }
        }

        public string SaleTitle
        {
            get
            {
                return m_SaleTitle;
            }
        }

        /// <summary>
        /// Private, so instances come only from Parse. The base Dictionary constructor copies the
        /// entries of _Sales into this dictionary.
        /// </summary>
        private StoreAppearance(string _SaleID, string _SaleTitle, DateTime? _SaleTimeOver, string _SaleBanner, string _SaleNewsFeedBanner, Color _SaleBackgroundColor, Color _SaleTimerColor, Dictionary<StoreItem.ItemType, ItemAppearance> _Sales) : base((IDictionary<StoreItem.ItemType, ItemAppearance>)_Sales)
        {
            m_SaleID = _SaleID;
            m_SaleTitle = _SaleTitle;
            m_SaleTimeOver = _SaleTimeOver;
            m_SaleBanner = _SaleBanner;
            m_SaleNewsfeedBanner = _SaleNewsFeedBanner;
            m_SaleBackgroundColor = _SaleBackgroundColor;
            m_SaleTimerColor = _SaleTimerColor;
        }

        /// <summary>
        /// Reads the optional "appearance" object of a store response. Returns null when that
        /// object is missing or isn't a JSON object, and StoreData then keeps a null Appearance.
        /// </summary>
        public static StoreAppearance Parse(Dictionary<string, object> _Root)
        {
            if (!_Root.ContainsKey("appearance"))
            {
                return null;
            }
            Dictionary<string, object> appearance = _Root["appearance"] as Dictionary<string, object>;
            if (appearance == null)
            {
                return null;
            }
            // Only three JSON keys are mapped: chips to CHIPS, gold to COINS and special_pack to
            // PACK. Other keys are ignored, and a key that is present but null is skipped.
            Dictionary<StoreItem.ItemType, ItemAppearance> sales = new Dictionary<StoreItem.ItemType, ItemAppearance>();
            if (appearance.ContainsKey("chips") && appearance["chips"] != null)
            {
                sales[StoreItem.ItemType.CHIPS] = new ItemAppearance(appearance["chips"] as Dictionary<string, object>);
            }
            if (appearance.ContainsKey("gold") && appearance["gold"] != null)
            {
                sales[StoreItem.ItemType.COINS] = new ItemAppearance(appearance["gold"] as Dictionary<string, object>);
            }
            if (appearance.ContainsKey("special_pack") && appearance["special_pack"] != null)
            {
                sales[StoreItem.ItemType.PACK] = new ItemAppearance(appearance["special_pack"] as Dictionary<string, object>);
            }
            DateTime? saleTimeOver = null;
            long saleTimeLimit = 0L;
            // Same seconds-from-now rule as in ItemAppearance, measured from when parsing runs
            // rather than from when the server built the response.
            if (appearance.ContainsKey("sale_time_limit") && long.TryParse(appearance["sale_time_limit"].ToString(), out saleTimeLimit))
            {
                saleTimeOver = DateTime.Now.AddSeconds(saleTimeLimit);
            }
            // A missing or non-string id or title becomes an empty string, and UpdateSaleInfo
            // treats an empty sale id as no sale.
            string saleID = string.Empty;
            if (appearance.ContainsKey("sale_id"))
            {
                saleID = (appearance["sale_id"] as string ?? string.Empty);
            }
            string saleTitle = string.Empty;
            if (appearance.ContainsKey("sale_title"))
            {
                saleTitle = (appearance["sale_title"] as string ?? string.Empty);
            }
            // When their keys are absent, the banners default to null, the background colour to
            // white and the timer colour to a fixed RGB value. Colour strings go through
            // Utility.Str2Color.
            return new StoreAppearance(saleID, saleTitle, saleTimeOver, (!appearance.ContainsKey("sale_banner")) ? null : appearance["sale_banner"].ToString(), (!appearance.ContainsKey("newsfeed_banner")) ? null : appearance["newsfeed_banner"].ToString(), (!appearance.ContainsKey("sale_bg_color")) ? Color.white : Utility.Str2Color(appearance["sale_bg_color"].ToString()), (!appearance.ContainsKey("sale_timer_color")) ? new Color(0.15f, 0.65f, 0f) : Utility.Str2Color(appearance["sale_timer_color"].ToString()), sales);
        }
    }

    /// <summary>
    /// Parsed result of one store response: sale appearance, free offers, purchasable tiers grouped
    /// by item type, pictures to preload, and the two special offers.
    /// </summary>
    public class StoreData
    {
        public StoreAppearance Appearance;

        public List<FreeItem> FreeItems;

        public Dictionary<StoreItem.ItemType, List<StoreTier>> StoreTiers;

        public List<string> PreloadPics;

        public WelcomeBonus WelcomeBonus;

        public PersonalOffer PersonalOffer;

        /// <summary>
        /// The special_offers object is extracted once and handed to both PersonalOffer.Parse and
        /// WelcomeBonus.Parse; each field parser handles its own missing keys.
        /// </summary>
        public static StoreData Parse(Dictionary<string, object> _Root)
        {
            Dictionary<string, object> specialOffers = _Root.GetJson<Dictionary<string, object>>("special_offers", null);
            return new StoreData
            {
                Appearance = StoreAppearance.Parse(_Root),
                FreeItems = ParseFreeItems(_Root),
                StoreTiers = ParseStoreItems(_Root),
                PreloadPics = ParsePreloadPics(_Root),
                PersonalOffer = global::PersonalOffer.Parse(specialOffers),
                WelcomeBonus = global::WelcomeBonus.Parse(specialOffers)
            };
        }

        /// <summary>
        /// Joins the tier lists of the requested types in argument order and skips types with no
        /// list, then casts each tier to T. Any tier that isn't a T makes Cast throw
        /// InvalidCastException when ToList runs.
        /// </summary>
        public List<T> GetStoreTiers<T>(params StoreItem.ItemType[] _Types) where T : StoreItem
        {
            List<StoreTier> tiers = new List<StoreTier>();
            foreach (StoreItem.ItemType type in _Types)
            {
                List<StoreTier> typeTiers;
                StoreTiers.TryGetValue(type, out typeTiers);
                if (typeTiers != null)
                {
                    tiers.AddRange(typeTiers);
                }
            }
            return tiers.Cast<T>().ToList();
        }

        /// <summary>
        /// Packs are returned only when the current personal offer has this campaign id. Otherwise,
        /// or when there is no PACK list, the result is an empty list, never null.
        /// </summary>
        public List<StorePack> GetStorePacks(string _CampainID)
        {
            if (PersonalOffer != null && PersonalOffer.OfferID == _CampainID && StoreTiers.ContainsKey(StoreItem.ItemType.PACK))
            {
                return StoreTiers[StoreItem.ItemType.PACK].Where((StoreTier _StoreTier) => _StoreTier.CampainID == _CampainID).Cast<StorePack>().ToList();
            }
            return new List<StorePack>();
        }

        /// <summary>
        /// NONE acts as a wildcard that searches every type; a specific type searches only its own
        /// list. The first match in dictionary enumeration order wins, and null means no tier has
        /// that id.
        /// </summary>
        public StoreTier GetTier(string _TierID, StoreItem.ItemType _Type = StoreItem.ItemType.NONE)
        {
            foreach (KeyValuePair<StoreItem.ItemType, List<StoreTier>> pair in StoreTiers)
            {
                if (pair.Key != _Type && _Type != StoreItem.ItemType.NONE)
                {
                    continue;
                }
                StoreTier tier = pair.Value.FirstOrDefault((StoreTier _Tier) => _Tier.ItemID == _TierID);
                if (tier != null)
                {
                    return tier;
                }
            }
            return null;
        }

        /// <summary>
        /// Free offers plus all tiers. LoadItemsRoutine treats a total of 0 as an unsupported
        /// store.
        /// </summary>
        public int GetNumStoreItems()
        {
            int freeCount = (FreeItems == null) ? 0 : FreeItems.Count;
            return freeCount + GetNumStoreTiers();
        }

        public int GetNumStoreTiers()
        {
            int count = 0;
            if (StoreTiers != null)
            {
                count += StoreTiers.Sum((KeyValuePair<StoreItem.ItemType, List<StoreTier>> _Tier) => _Tier.Value.Count);
            }
            return count;
        }

        /// <summary>
        /// Finds the earliest deadline strictly after _MinTime among tier sale and common
        /// deadlines, the store-wide and per-item sale deadlines, and the personal offer's finish
        /// time; DateTime.MaxValue means nothing is pending. Example: a tier sale ending at 10:05,
        /// a personal offer ending at 10:02 and a _MinTime of 10:03 give 10:05, because 10:02 is
        /// not after the minimum.
        /// </summary>
        public DateTime GetReloadTime(DateTime? _MinTime = default(DateTime?))
        {
            DateTime reloadTime = DateTime.MaxValue;
            DateTime minTime = (!_MinTime.HasValue) ? DateTime.MinValue : _MinTime.Value;
            if (StoreTiers != null)
            {
                foreach (KeyValuePair<StoreItem.ItemType, List<StoreTier>> pair in StoreTiers)
                {
                    foreach (StoreTier tier in pair.Value)
                    {
                        // A tier's sale deadline counts only when the tier has a limit, while
                        // CommonTimeOver is always considered.
                        if (tier.HasSaleTimeLimit && tier.SaleTimeOver < reloadTime && tier.SaleTimeOver > minTime)
                        {
                            reloadTime = tier.SaleTimeOver;
                        }
                        if (tier.CommonTimeOver < reloadTime && tier.CommonTimeOver > minTime)
                        {
                            reloadTime = tier.CommonTimeOver;
                        }
                    }
                }
            }
            if (Appearance != null)
            {
                if (Appearance.HasSaleTimeLimit && Appearance.SaleTimeOver < reloadTime && Appearance.SaleTimeOver > minTime)
                {
                    reloadTime = Appearance.SaleTimeOver;
                }
                foreach (ItemAppearance itemAppearance in Appearance.Values)
                {
                    if (itemAppearance.HasSaleTimeLimit && itemAppearance.SaleTimeOver < reloadTime && itemAppearance.SaleTimeOver > minTime)
                    {
                        reloadTime = itemAppearance.SaleTimeOver;
                    }
                }
            }
            if (PersonalOffer != null && PersonalOffer.HasTimeLimit && PersonalOffer.FinishTime < reloadTime && PersonalOffer.FinishTime > minTime)
            {
                reloadTime = PersonalOffer.FinishTime;
            }
            return reloadTime;
        }

        /// <summary>
        /// Returns null, not an empty list, when misc or misc.preload is missing or isn't a list; a
        /// non-string entry makes Cast throw.
        /// </summary>
        private static List<string> ParsePreloadPics(Dictionary<string, object> _Root)
        {
            if (_Root.ContainsKey("misc"))
            {
                Dictionary<string, object> misc = _Root["misc"] as Dictionary<string, object>;
                if (misc != null && misc.ContainsKey("preload"))
                {
                    IList preload = misc["preload"] as IList;
                    if (preload != null)
                    {
                        return preload.Cast<string>().ToList();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads "result" with the indexer, so a response without that key throws
        /// KeyNotFoundException out to StoreData.Parse. Each key goes through
        /// StoreItem.ParseItemType and unknown keys (NONE) are skipped. A type whose tiers fail to
        /// parse is logged and left out, while the other types still load.
        /// </summary>
        private static Dictionary<StoreItem.ItemType, List<StoreTier>> ParseStoreItems(Dictionary<string, object> _Root)
        {
            Dictionary<StoreItem.ItemType, List<StoreTier>> storeTiers = new Dictionary<StoreItem.ItemType, List<StoreTier>>();
            Dictionary<string, object> result = _Root["result"] as Dictionary<string, object>;
            if (result != null)
            {
                foreach (KeyValuePair<string, object> pair in result)
                {
                    StoreItem.ItemType itemType = StoreItem.ParseItemType(pair.Key);
                    if (itemType != StoreItem.ItemType.NONE)
                    {
                        try
                        {
                            storeTiers[itemType] = StoreTier.ParseAll(pair.Value as IList, itemType);
                        }
                        catch (Exception ex)
                        {
                            Print.LogError(ex.Message);
                        }
                    }
                }
            }
            return storeTiers;
        }

        /// <summary>
        /// Always returns a list: an empty one when offers is absent or FreeItem.ParseAll throws.
        /// The exception is logged, not rethrown.
        /// </summary>
        private static List<FreeItem> ParseFreeItems(Dictionary<string, object> _Root)
        {
            List<FreeItem> freeItems = new List<FreeItem>();
            if (_Root.ContainsKey("offers"))
            {
                try
                {
                    freeItems = FreeItem.ParseAll(_Root["offers"] as Dictionary<string, object>);
                    return freeItems;
                }
                catch (Exception ex)
                {
                    Print.LogError("[PaymentManager] Parse offers exception: " + ex.Message);
                    return freeItems;
                }
            }
            return freeItems;
        }
    }

    /// <summary>
    /// Chooses what PurchaseProcess does when the store can't confirm support: Browser reports the
    /// purchase as failed, and Error does neither.
    /// </summary>
    public enum ErrorHandler
    {
        Error,
        Browser
    }

    /// <summary>
    /// Matches the 5.0 seconds written directly in WaitForSupportedRoutine.
    /// </summary>
    private const float IS_SUPPORTED_WAIT_TIMEOUT = 5f;

    /// <summary>
    /// Same pattern as the format strings written out in LoadItemPromise, SaveItemPromise and
    /// DeleteItemPromise; all of them must agree for a saved promise to be found again.
    /// </summary>
    private const string ITEM_PROMISE_KEY = "ITEM_PROMISE_{0}";

    /// <summary>
    /// m_Giftee and m_Item are set by PurchaseProcess just before DoPurchase, so the subclass knows
    /// the recipient and the tier of the purchase in progress.
    /// </summary>
    protected PlayerInfo m_Giftee;

    protected StoreTier m_Item;

    /// <summary>
    /// True until the OnComplete handler has processed the first store response; it lets the first
    /// SaleStarted event carry the first-launch flag.
    /// </summary>
    private bool m_FirstRequest;

    public static PaymentManager Instance { get; set; }

    public StoreAppearance ActiveSale { get; private set; }

    public bool IsInitialized { get; set; }

    /// <summary>
    /// Null until the platform answers. WaitForSupported waits on it, and HasResultInfo needs it to
    /// be true.
    /// </summary>
    public bool? IsSupported { get; set; }

    public virtual bool HasResultInfo
    {
        get
        {
            return IsStoreInstalled && IsSupported.HasValue && IsSupported == true;
        }
    }

    public abstract bool IsStoreInstalled { get; }

    public abstract bool GiftPurchaseAvaible { get; }

    public abstract ErrorHandler StoreErrorHandler { get; }

    public abstract string PaymentPlatform { get; }

    public abstract string RateMeLink { get; }

    public abstract string DoFormatPrice(StoreTier _Tier, double _Price);

    /// <summary>
    /// LoadItemsRoutine waits on this unless validation is skipped, and counts the items only
    /// afterwards.
    /// </summary>
    protected abstract CustomYieldInstruction ValidateStoreTiers(StoreData _StoreData);

    /// <summary>
    /// Called only from PurchaseProcess, once the store is installed and supported and m_Item and
    /// m_Giftee have been set.
    /// </summary>
    protected abstract void DoPurchase();

    /// <summary>
    /// Store endpoint built from the configured scheme and automation domain; PromiseUrl and
    /// BonusClaimUrl are built the same way.
    /// </summary>
    private string StoreUrl
    {
        get
        {
            return string.Format("{0}base.{1}/poker/automation/v2/store/store.php", AppConfig.DEFAULT_HTTP_SCHEME, AppConfig.AUTOMATION_DOMAIN_NAME);
        }
    }

    private string PromiseUrl
    {
        get
        {
            return string.Format("{0}base.{1}/poker/automation/v2/store/promise.php", AppConfig.DEFAULT_HTTP_SCHEME, AppConfig.AUTOMATION_DOMAIN_NAME);
        }
    }

    public event Action<PurchaseBonus> OnPurchaseBonusUpdated;

    public event Action<MarathonBonus> OnMarathonBonusUpdated;

    public event Action<PersonalOffer> OnPersonalOfferUpdated;

    public event Action<WelcomeBonus> OnWelcomeBonusUpdated;

    /// <summary>
    /// Seconds an offer must still have left for its start to be announced in the news feed; an
    /// offer ending within two minutes gets no start event.
    /// </summary>
    private const double MIN_TIME_FOR_EVENT = 120.0;

    private PurchaseBonus m_PurchaseBonus;

    private MarathonBonus m_MarathonBonus;

    private PersonalOffer m_PersonalOffer;

    private WelcomeBonus m_WelcomeBonus;

    public PurchaseBonus PurchaseBonus
    {
        get
        {
            return m_PurchaseBonus;
        }
        private set
        {
            // New means a different ID, not just changed content, so a refreshed copy of the same
            // bonus isn't announced again.
            bool isNew = value != null && (m_PurchaseBonus == null || m_PurchaseBonus.ID != value.ID);
            // Runs before the assignment because it compares the previous bonus with the incoming
            // one.
            CheckPurchaseBonusRank(m_PurchaseBonus, value);
            m_PurchaseBonus = value;
            // Example: a new bonus finishing in 90 seconds fails the 120-second test and gets no
            // start event, yet the listeners below are still told of it.
            if (isNew && !HasStartedEvents(NewsFeed.SpecialOfferType.PURCHASE_BONUS) && value.FinishTime > DateTime.Now.AddSeconds(MIN_TIME_FOR_EVENT))
            {
                InvokeEvent(NewsFeed.SpecialOfferType.PURCHASE_BONUS);
            }
            // Listeners are called on every assignment, including null when the bonus is removed.
            if (this.OnPurchaseBonusUpdated != null)
            {
                this.OnPurchaseBonusUpdated(m_PurchaseBonus);
            }
        }
    }

    public MarathonBonus MarathonBonus
    {
        get
        {
            return m_MarathonBonus;
        }
        private set
        {
            // Same rules as PurchaseBonus: new means a changed ID, and the day check runs before
            // the old value is replaced.
            bool isNew = value != null && (m_MarathonBonus == null || m_MarathonBonus.ID != value.ID);
            CheckMarathonDay(m_MarathonBonus, value);
            m_MarathonBonus = value;
            if (isNew && !HasStartedEvents(NewsFeed.SpecialOfferType.MARATHON) && value.FinishTime > DateTime.Now.AddSeconds(MIN_TIME_FOR_EVENT))
            {
                InvokeEvent(NewsFeed.SpecialOfferType.MARATHON);
            }
            if (this.OnMarathonBonusUpdated != null)
            {
                this.OnMarathonBonusUpdated(m_MarathonBonus);
            }
        }
    }

    public PersonalOffer PersonalOffer
    {
        get
        {
            return m_PersonalOffer;
        }
        private set
        {
            // Only a change from no offer to an offer counts as new; replacing one offer with
            // another raises no start event.
            bool isNew = value != null && m_PersonalOffer == null;
            m_PersonalOffer = value;
            if (isNew && !HasStartedEvents(NewsFeed.SpecialOfferType.PERSONAL_OFFER) && value.FinishTime > DateTime.Now.AddSeconds(MIN_TIME_FOR_EVENT))
            {
                InvokeEvent(NewsFeed.SpecialOfferType.PERSONAL_OFFER);
            }
            if (this.OnPersonalOfferUpdated != null)
            {
                this.OnPersonalOfferUpdated(m_PersonalOffer);
            }
        }
    }

    public WelcomeBonus WelcomeBonus
    {
        get
        {
            return m_WelcomeBonus;
        }
        private set
        {
            // Two separate changes are tracked. A first-seen bonus that can't be claimed yet gets
            // a start event, with no minimum-time check. A change to a claimable state raises
            // WelcomeBonusReceived, at most once, guarded by the event history.
            bool isNew = value != null && m_WelcomeBonus == null && !value.CanClaim;
            bool becameClaimable = value != null && value.CanClaim && (m_WelcomeBonus == null || !m_WelcomeBonus.CanClaim);
            m_WelcomeBonus = value;
            if (isNew && !HasStartedEvents(NewsFeed.SpecialOfferType.WELCOME_BONUS))
            {
                InvokeEvent(NewsFeed.SpecialOfferType.WELCOME_BONUS);
            }
            if (becameClaimable && !HasWelcomeBonusReceivedEvent())
            {
                EventSink.InvokeWelcomeBonusReceived(new WelcomeBonusReceivedEventArgs());
            }
            if (this.OnWelcomeBonusUpdated != null)
            {
                this.OnWelcomeBonusUpdated(m_WelcomeBonus);
            }
        }
    }

    private string BonusClaimUrl
    {
        get
        {
            return string.Format("{0}base.{1}/poker/automation/v2/claim_bonus.php", AppConfig.DEFAULT_HTTP_SCHEME, AppConfig.AUTOMATION_DOMAIN_NAME);
        }
    }

    /// <summary>
    /// MaxValue marks that no expiry is pending; Update clears the sale once the current time
    /// passes this value.
    /// </summary>
    private DateTime m_SaleFinishTime = DateTime.MaxValue;

    protected PaymentManager()
    {
    }

    /// <summary>
    /// Replaces any existing instance; the new GPPaymentManager object registers itself as Instance
    /// in its Awake.
    /// </summary>
    public static void CreateInstance()
    {
        if (Instance != null)
        {
            DestroyInstance();
        }
        Utility.CreateObject<GPPaymentManager>(GameManager.instance.transform, "PaymentManager");
    }

    public static void DestroyInstance()
    {
        if (Instance != null)
        {
            // DestroyImmediate runs OnDestroy at once, so the EventSink handlers are removed
            // before Instance is cleared.
            UnityEngine.Object.DestroyImmediate(Instance.gameObject);
        }
        Instance = null;
    }

    /// <summary>
    /// Drops all queued day-completed and rank-completed events before each update, so only the
    /// changes detected by the update itself remain.
    /// </summary>
    public void SetupBonuses(PurchaseBonus _PurchaseBonus, MarathonBonus _Marathon)
    {
        EventManager.Instance.ReadAndRemoveEvents(ServerEventType.SpecialOffers, true, (MarathonBonusDayCompletedEventArgs _Args) => true);
        UpdateMarathon(_Marathon);
        EventManager.Instance.ReadAndRemoveEvents(ServerEventType.SpecialOffers, true, (PurchaseBonusRankCompletedEventArgs _Args) => true);
        UpdatePurchaseBonus(_PurchaseBonus);
    }

    /// <summary>
    /// Returns the enabled offer with the earliest finish time, using the ordering of
    /// SortedDictionary, or null when no offer qualifies. A marathon counts unless today's day is
    /// completed and the bonus isn't achieved. Two offers with exactly equal finish times make Add
    /// throw ArgumentException.
    /// </summary>
    public KeyValuePair<DateTime, NewsFeed.SpecialOfferType>? GetEarlyFinishedOfferType()
    {
        SortedDictionary<DateTime, NewsFeed.SpecialOfferType> offers = new SortedDictionary<DateTime, NewsFeed.SpecialOfferType>();
        if (PersonalOffer != null && PersonalOffer.IsEnabled)
        {
            offers.Add(PersonalOffer.FinishTime, NewsFeed.SpecialOfferType.PERSONAL_OFFER);
        }
        if (MarathonBonus != null && MarathonBonus.IsEnabled && (!MarathonBonus.IsTodayCompleted || MarathonBonus.Achieved))
        {
            offers.Add(MarathonBonus.OfferFinishTime, NewsFeed.SpecialOfferType.MARATHON);
        }
        if (PurchaseBonus != null && PurchaseBonus.IsEnabled)
        {
            offers.Add(PurchaseBonus.FinishTime, NewsFeed.SpecialOfferType.PURCHASE_BONUS);
        }
        if (!offers.Any())
        {
            return null;
        }
        return offers.FirstOrDefault();
    }

    /// <summary>
    /// Sends the claim packet. On success the bonus returned by the server replaces the current one
    /// before _Success runs; a failure is only logged.
    /// </summary>
    public void ClaimPurchaseBonus(ulong _BonusID, ulong _RankID, Action _Success)
    {
        GameClient.instance.Send(new Network.Packets.ClaimPurchaseOfferRankReward(_BonusID, _RankID, delegate(PurchaseBonus _Bonus)
        {
            UpdatePurchaseBonus(_Bonus);
            if (_Success != null)
            {
                _Success();
            }
        }, delegate()
        {
            Print.LogError("Error claiming purchase bonus");
        }));
    }

    /// <summary>
    /// UpdateMarathon serves as the success callback, so the server's marathon replaces the current
    /// one.
    /// </summary>
    public void ClaimMarathonBonus(int _BonusID)
    {
        GameClient.instance.Send(new Network.Packets.ClaimMarathonReward(_BonusID, UpdateMarathon, delegate(string _Error)
        {
            Print.LogError("Error claiming marathon bonus: " + _Error);
        }));
    }

    /// <summary>
    /// Both outcomes reach the caller: the refreshed marathon is applied before _Success, and
    /// _Failed runs after the error is logged.
    /// </summary>
    public void RecoverMarathonBonus(int _BonusID, int _DayID, Action _Success, Action _Failed)
    {
        GameClient.instance.Send(new Network.Packets.RecoverMarathonBonus(_BonusID, _DayID, delegate(MarathonBonus _Bonus)
        {
            UpdateMarathon(_Bonus);
            if (_Success != null)
            {
                _Success();
            }
        }, delegate(string _Error)
        {
            Print.LogError("Error claiming marathon day: " + _Error);
            if (_Failed != null)
            {
                _Failed();
            }
        }));
    }

    /// <summary>
    /// Same callback pattern as RecoverMarathonBonus, but it sends a completion packet.
    /// </summary>
    public void CompleteMarathonBonus(int _BonusID, int _DayID, Action _Success, Action _Failed)
    {
        GameClient.instance.Send(new Network.Packets.CompleteMarathonBonus(_BonusID, _DayID, delegate(MarathonBonus _Bonus)
        {
            UpdateMarathon(_Bonus);
            if (_Success != null)
            {
                _Success();
            }
        }, delegate(string _Error)
        {
            Print.LogError("Error claiming marathon day: " + _Error);
            if (_Failed != null)
            {
                _Failed();
            }
        }));
    }

    /// <summary>
    /// Matches every SpecialOfferStarted event under the offer's server event type. It passes false
    /// to ReadAndRemoveEvents, where RemoveEvent passes true.
    /// </summary>
    public void ReadEvent(NewsFeed.SpecialOfferType _OfferType)
    {
        EventManager.Instance.ReadAndRemoveEvents(_OfferType.ToServerEventType(), false, (SpecialOfferStartedEventArgs _Args) => true);
    }

    /// <summary>
    /// Marathon icons are chosen by day count: a _SubType of 7 gives specials_marathon7days_icon,
    /// and the default -1 is put into the name as it is. Unknown types return null.
    /// </summary>
    public UIStyle GetIcon(NewsFeed.SpecialOfferType _Type, int _SubType = -1)
    {
        switch (_Type)
        {
            case NewsFeed.SpecialOfferType.PERSONAL_OFFER:
                return AtlasManager.instance.PrefetchSpecialOfferIcon("specials_personal_offer_icon");
            case NewsFeed.SpecialOfferType.MARATHON:
                return AtlasManager.instance.PrefetchSpecialOfferIcon("specials_marathon" + _SubType + "days_icon");
            case NewsFeed.SpecialOfferType.PURCHASE_BONUS:
                return AtlasManager.instance.PrefetchSpecialOfferIcon("specials_purchase_bonus_icon");
            case NewsFeed.SpecialOfferType.WELCOME_BONUS:
                return AtlasManager.instance.PrefetchSpecialOfferIcon("specials_welcome_bonus_icon");
            default:
                return null;
        }
    }

    /// <summary>
    /// Same naming rule as GetIcon for the marathon styles.
    /// </summary>
    public UIStyle GetTableNotificationIcon(NewsFeed.SpecialOfferType _Type, int _SubType = -1)
    {
        switch (_Type)
        {
            case NewsFeed.SpecialOfferType.WELCOME_BONUS:
                return UIRender.GetStyle("specials_table_icon_welcome_bonus");
            case NewsFeed.SpecialOfferType.PERSONAL_OFFER:
                return UIRender.GetStyle("specials_table_icon_personal_offer");
            case NewsFeed.SpecialOfferType.PURCHASE_BONUS:
                return UIRender.GetStyle("specials_table_icon_purchase_bonus");
            case NewsFeed.SpecialOfferType.MARATHON:
                return UIRender.GetStyle("specials_table_icon_marathon" + _SubType + "days");
            default:
                return null;
        }
    }

    /// <summary>
    /// Shows a processing overlay while the claim request runs. In the callback, the welcome bonus
    /// is cleared, Reload is called and the overlay is removed.
    /// </summary>
    public void ClaimWelcomeBonus()
    {
        UIProcessing.Instantiate();
        HttpManager.GET("claim welcome bonus", GetWelcomeBonusClaimUrl(), delegate
        {
            UpdateWelcomeBonus(null);
            Reload();
            UIProcessing.DestroyInstance();
        });
    }

    /// <summary>
    /// Subscribes to static EventSink events. UnitializeOffers must undo each subscription, or the
    /// destroyed manager would keep receiving them.
    /// </summary>
    private void InitializeOffers()
    {
        EventSink.MarathonCampUpdated += EventSink_MarathonCampUpdated;
        EventSink.PurchaseBonusUpdated += EventSink_PurchaseBonusUpdated;
    }

    private void UnitializeOffers()
    {
        EventSink.MarathonCampUpdated -= EventSink_MarathonCampUpdated;
        EventSink.PurchaseBonusUpdated -= EventSink_PurchaseBonusUpdated;
    }

    /// <summary>
    /// A null offer also removes its news-feed start event before the setter runs.
    /// UpdateWelcomeBonus, UpdatePurchaseBonus and UpdateMarathon follow the same pattern.
    /// </summary>
    private void UpdatePersonalOffer(PersonalOffer _Offer)
    {
        if (_Offer == null)
        {
            RemoveEvent(NewsFeed.SpecialOfferType.PERSONAL_OFFER);
        }
        PersonalOffer = _Offer;
    }

    private void UpdateWelcomeBonus(WelcomeBonus _Bonus)
    {
        if (_Bonus == null)
        {
            RemoveEvent(NewsFeed.SpecialOfferType.WELCOME_BONUS);
        }
        if (_Bonus == null)
        {
            // Clearing the bonus also drops any WelcomeBonusReceived event, so a later claimable
            // bonus can raise it again.
            EventManager.Instance.ReadAndRemoveEvents(ServerEventType.WelcomeBonus, true, (WelcomeBonusReceivedEventArgs _Args) => true);
        }
        WelcomeBonus = _Bonus;
    }

    private void UpdatePurchaseBonus(PurchaseBonus _Bonus)
    {
        if (_Bonus == null)
        {
            RemoveEvent(NewsFeed.SpecialOfferType.PURCHASE_BONUS);
        }
        PurchaseBonus = _Bonus;
    }

    private void UpdateMarathon(MarathonBonus _Marathon)
    {
        if (_Marathon == null)
        {
            RemoveEvent(NewsFeed.SpecialOfferType.MARATHON);
        }
        MarathonBonus = _Marathon;
    }

    /// <summary>
    /// Called each frame from Update. A bonus that has become disabled is cleared through the
    /// setter, which notifies listeners with null.
    /// </summary>
    private void UpdatePurchaseBonus()
    {
        if (PurchaseBonus != null && !PurchaseBonus.IsEnabled)
        {
            PurchaseBonus = null;
        }
    }

    private void InvokeEvent(NewsFeed.SpecialOfferType _Type)
    {
        EventSink.InvokeSpecialOfferStarted(new SpecialOfferStartedEventArgs(_Type));
    }

    /// <summary>
    /// Looks in the event history for a SpecialOfferStarted event of this offer type, which keeps
    /// each setter from announcing the same offer twice.
    /// </summary>
    private bool HasStartedEvents(NewsFeed.SpecialOfferType _OfferType)
    {
        EventManager.EventsList events;
        if (EventManager.Instance.History.TryGetValue(_OfferType.ToServerEventType(), out events))
        {
            return events.List.FirstOrDefault((ServerEventArgs _Args) => _Args is SpecialOfferStartedEventArgs && ((SpecialOfferStartedEventArgs)_Args).OfferType == _OfferType) != null;
        }
        return false;
    }

    private bool HasWelcomeBonusReceivedEvent()
    {
        EventManager.EventsList events;
        if (EventManager.Instance.History.TryGetValue(ServerEventType.WelcomeBonus, out events))
        {
            return events.List.FirstOrDefault((ServerEventArgs _Args) => _Args is WelcomeBonusReceivedEventArgs) != null;
        }
        return false;
    }

    /// <summary>
    /// Removes only the start event of this offer type and leaves the other events under the same
    /// server event type.
    /// </summary>
    private void RemoveEvent(NewsFeed.SpecialOfferType _OfferType)
    {
        EventManager.Instance.ReadAndRemoveEvents(_OfferType.ToServerEventType(), true, (SpecialOfferStartedEventArgs _Args) => _Args.OfferType == _OfferType);
    }

    private void EventSink_PurchaseBonusUpdated(PurchaseBonusUpdatedEventArgs _Args)
    {
        if (_Args != null)
        {
            UpdatePurchaseBonus(_Args.PurchaseBonus);
        }
    }

    private void EventSink_MarathonCampUpdated(MarathonCampUpdatedEventArgs _Args)
    {
        if (_Args != null)
        {
            UpdateMarathon(_Args.MarathonBonus);
        }
    }

    /// <summary>
    /// Compares days by index over the shorter of the two lists. Each day that moved from EMPTY to
    /// BOUGHT raises its own completed event, so several can fire in one update. Each event carries
    /// the old ID, the day ID and the new day count.
    /// </summary>
    private void CheckMarathonDay(MarathonBonus _Old, MarathonBonus _New)
    {
        if (_Old != null && _New != null)
        {
            for (int i = 0; i < _Old.Days.Count && i < _New.Days.Count; i++)
            {
                if (_Old.Days[i].State == MarathonBonus.DayState.EMPTY && _New.Days[i].State == MarathonBonus.DayState.BOUGHT)
                {
                    EventSink.InvokeMarathonBonusDayCompleted(new MarathonBonusDayCompletedEventArgs(_Old.ID, _Old.Days[i].ID, _New.Days.Count));
                }
            }
        }
    }

    /// <summary>
    /// Unlike the marathon check, this stops after the first rank that became achieved and is still
    /// unclaimed, so at most one rank event fires per update. Example: if ranks 2 and 3 become
    /// achieved at once, only rank 2 raises an event.
    /// </summary>
    private void CheckPurchaseBonusRank(PurchaseBonus _OldBonus, PurchaseBonus _NewBonus)
    {
        if (_OldBonus == null || _NewBonus == null)
        {
            return;
        }
        for (int i = 0; i < _OldBonus.Ranks.Count && i < _NewBonus.Ranks.Count; i++)
        {
            if (!_OldBonus.Ranks[i].Achieved && _NewBonus.Ranks[i].Achieved && !_NewBonus.Ranks[i].Claimed)
            {
                EventSink.InvokePurchaseBonusRankCompleted(new PurchaseBonusRankCompletedEventArgs(_OldBonus.ID, _OldBonus.Ranks[i].ID));
                break;
            }
        }
    }

    /// <summary>
    /// Adds the shared request parameters and the campaign name to the claim URL.
    /// </summary>
    private string GetWelcomeBonusClaimUrl()
    {
        return new StringBuilder().Append(BonusClaimUrl + "?").Append(Utility.GetRequestParams()).Append("&camp=first_bonus").ToString();
    }

    /// <summary>
    /// Instance is set first so other code can reach the manager. The OnComplete handler runs for
    /// each store response and clears m_FirstRequest only after the sale has been processed.
    /// </summary>
    public override void Awake()
    {
        Instance = this;
        m_FirstRequest = true;
        OnComplete += delegate(StoreData _StoreData)
        {
            UpdateSaleInfo(_StoreData);
            UpdatePersonalOffer(_StoreData.PersonalOffer);
            UpdateWelcomeBonus(_StoreData.WelcomeBonus);
            m_FirstRequest = false;
        };
        InitializeOffers();
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        m_SaleFinishTime = DateTime.MaxValue;
        ActiveSale = null;
        UnitializeOffers();
    }

    /// <summary>
    /// Runs every frame. Once m_SaleFinishTime has passed it is first reset to MaxValue, so the
    /// sale is cleared only once; then the disabled-purchase-bonus check runs.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (DateTime.Now > m_SaleFinishTime)
        {
            m_SaleFinishTime = DateTime.MaxValue;
            UpdateSaleInfo(null);
        }
        UpdatePurchaseBonus();
    }

    /// <summary>
    /// Returns true only when the app isn't installed and the download link was opened; false
    /// leaves the handling to an override.
    /// </summary>
    public virtual bool OpenAppInStore(string _FinalUrl, bool _OpenOutside, Action _CallBack = null)
    {
        if (!IsStoreInstalled)
        {
            UrlProcessor.Open(AppConfig.DOWNLOAD_APP_LINK, true, null, null, null, null);
            return true;
        }
        return false;
    }

    public void ReadSales()
    {
        MarkStartedArgsAsRead();
    }

    /// <summary>
    /// The callback runs when IsSupported gets a value or after five seconds, whichever comes
    /// first, so it must check IsSupported itself.
    /// </summary>
    public void WaitForSupported(Action _OnComplete)
    {
        StartCoroutine(WaitForSupportedRoutine(_OnComplete));
    }

    /// <summary>
    /// A player without an account gets a separate StoreItemsList component on _Service, with that
    /// player set; the account player shares this manager.
    /// </summary>
    public StoreItemsList GetTiersList(GameObject _Service, PlayerInfo _Player)
    {
        if (!_Player.IsAccount)
        {
            StoreItemsList list = _Service.AddComponent<StoreItemsList>();
            list.Player = _Player;
            return list;
        }
        return this;
    }

    /// <summary>
    /// Coroutine that fetches the catalogue. An HTTP failure, a parse exception or a catalogue with
    /// no items each end in _Failed with the same message; otherwise _Success gets the parsed data.
    /// </summary>
    public IEnumerator LoadItemsRoutine(bool _SkipValidation, PlayerInfo _Giftee, Action<StoreData> _Success, Action<string> _Failed)
    {
        MetricsManager.LogMetric(MetricsEventType.TIERS_REQUESTED);
        HttpManager.Request request = null;
        yield return HttpManager.GETCoroutine("shop items list", GetStoreRequest(_Giftee), delegate(HttpManager.Request _Request)
        {
            request = _Request;
        });
        // Treated as a failure when the request isn't done or reported an error text.
        if (!request.IsDone || !string.IsNullOrEmpty(request.Error))
        {
            if (_Failed != null)
            {
                _Failed("Store tiers are not supported.");
            }
        }
        else
        {
            StoreData data;
            try
            {
                // Any exception from deserializing or parsing is caught below, where it is logged,
                // sent as a metric and turned into a failure.
                data = StoreData.Parse(MiniJSON.Deserialize(request.Text) as Dictionary<string, object>);
                MetricsManager.LogMetric(MetricsEventType.TIERS_RECEIVED, new Dictionary<string, object>
                {
                    {
                        "count",
                        data.GetNumStoreTiers().ToString()
                    }
                });
            }
            catch (Exception ex)
            {
                Print.LogException(ex);
                MetricsManager.LogMetric(MetricsEventType.TIERS_RECV_ERROR, new Dictionary<string, object> { 
                {
                    "text",
                    ex.Message
                } });
                if (_Failed != null)
                {
                    _Failed("Store tiers are not supported.");
                }
                // Ends the coroutine, so a failed parse never reaches validation or _Success.
                yield break;
            }
            if (!_SkipValidation)
            {
                // Waits for the subclass to validate the tiers. The item count is taken
                // afterwards, so it reflects whatever state validation leaves.
                yield return ValidateStoreTiers(data);
            }
            if (data.GetNumStoreItems() != 0)
            {
                if (_Success != null)
                {
                    _Success(data);
                }
            }
            else if (_Failed != null)
            {
                _Failed("Store tiers are not supported.");
            }
        }
    }

    /// <summary>
    /// Coroutine for one purchase: it asks the server for the status of the tier's promise, and
    /// only an OK status, compared without regard to case, goes on to PurchaseProcess. Items with
    /// no ID are ignored.
    /// </summary>
    public IEnumerator PurchaseRoutine(StoreTier _Item, PlayerInfo _Giftee)
    {
        if (_Item == null || string.IsNullOrEmpty(_Item.ItemID))
        {
            yield break;
        }
        UIProcessing.Instantiate(Language.Get("STORE_CONNECTING_TO_STORE"));
        MetricsManager.LogMetric(MetricsEventType.PRIMISE_REQUESTED, new Dictionary<string, object>
        {
            {
                "tier_id",
                _Item.ItemID
            },
            {
                "promise",
                _Item.Promise
            }
        });
        HttpManager.Request request = null;
        yield return HttpManager.GETCoroutine("Purchase promise", GetPromiseRequest(_Item.Promise), delegate(HttpManager.Request _Request)
        {
            request = _Request;
        });
        // A network failure removes the overlay and records the metric without showing a dialog,
        // whereas a non-OK status below shows an error dialog.
        if (!request.IsDone || !string.IsNullOrEmpty(request.Error))
        {
            MetricsManager.LogMetric(MetricsEventType.PRIMISE_RECV_ERROR, new Dictionary<string, object>
            {
                {
                    "tier_id",
                    _Item.ItemID
                },
                {
                    "promise",
                    _Item.Promise
                },
                {
                    "text",
                    request.Error
                }
            });
            UIProcessing.DestroyInstance();
        }
        else
        {
            string status = GetPrimiseState(request.Text);
            if (!string.Equals(status, "OK", StringComparison.OrdinalIgnoreCase))
            {
                UIProcessing.DestroyInstance();
                MetricsManager.LogMetric(MetricsEventType.PRIMISE_RECV_ERROR, new Dictionary<string, object>
                {
                    {
                        "tier_id",
                        _Item.ItemID
                    },
                    {
                        "promise",
                        _Item.Promise
                    },
                    {
                        "text",
                        "Promise status: " + status
                    }
                });
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_BUY_ITEM"), true, UIDialog.BehaviourType.HideIfHidden);
            }
            else
            {
                MetricsManager.LogMetric(MetricsEventType.PRIMISE_RECV, new Dictionary<string, object>
                {
                    {
                        "tier_id",
                        _Item.ItemID
                    },
                    {
                        "promise",
                        _Item.Promise
                    },
                    {
                        "text",
                        "Promise status: " + status
                    }
                });
                // Saved by item ID before the platform purchase starts, so subclasses can read it
                // with LoadItemPromise and remove it with DeleteItemPromise; a later purchase of
                // the same item overwrites it. The overlay stays up until ProductPurchaseFailed or
                // ProductPurchaseSuccess removes it.
                SaveItemPromise(_Item.ItemID, _Item.Promise);
                PurchaseProcess(_Item, _Giftee);
            }
        }
    }

    /// <summary>
    /// Builds the catalogue query from the shared request parameters plus client, user and platform
    /// fields, adding the optional parts only when present. Example: supported tests a and b add
    /// &amp;supported_tests=a,b, and a giftee adds targetUid with that player's ID.
    /// </summary>
    private string GetStoreRequest(PlayerInfo _Giftee)
    {
        string supportedTests = string.Empty;
        if (ABTest.SupportedTests != null && ABTest.SupportedTests.Count != 0)
        {
            supportedTests = "&supported_tests=" + string.Join(",", ABTest.SupportedTests.ToArray());
        }
        string affectedGroups = string.Empty;
        if (Account.instance.ABTest != null && Account.instance.ABTest.AffectedGroups != null && Account.instance.ABTest.AffectedGroups.Count != 0)
        {
            affectedGroups = "&affected_test_groups=" + string.Join(",", Account.instance.ABTest.AffectedGroups.Select((string _Number) => _Number.ToString()).ToArray());
        }
        string target = string.Empty;
        if (_Giftee != null)
        {
            target = "&targetUid=" + _Giftee.ID;
        }
        return new StringBuilder().Append(StoreUrl + "?").Append(Utility.GetRequestParams()).Append("&clientType=" + AppConfig.CLIENT_TYPE)
            .Append("&userID=" + Account.instance.ID)
            .Append("&platform=" + PaymentPlatform)
            .Append("&format=json")
            .Append("&badges_support=2")
            .Append("&iconset=unity")
            .Append(supportedTests)
            .Append(affectedGroups)
            .Append(target)
            .ToString();
    }

    /// <summary>
    /// Three outcomes. A missing store, or a tier forced to an alternate store, reports failure.
    /// Confirmed support records the tier and giftee, logs the balances and calls DoPurchase.
    /// Otherwise the Browser handler reports failure and the Error handler does neither.
    /// </summary>
    private void PurchaseProcess(StoreTier _Item, PlayerInfo _Giftee)
    {
        bool failed = false;
        if (!IsStoreInstalled || _Item.ForceAltStore)
        {
            failed = true;
        }
        else if (IsSupported.HasValue && IsSupported.Value)
        {
            m_Giftee = _Giftee;
            m_Item = _Item;
            MetricsManager.LogMetric(MetricsEventType.BUY_ACTION, new Dictionary<string, object>
            {
                {
                    "tier_id",
                    m_Item.ItemID
                },
                {
                    "chips_balance",
                    Account.instance.Info.Amount.ToString(CultureInfo.InvariantCulture)
                },
                {
                    "gold_balance",
                    Account.instance.Info.Gold.ToString(CultureInfo.InvariantCulture)
                }
            });
            DoPurchase();
        }
        else if (StoreErrorHandler == ErrorHandler.Browser)
        {
            failed = true;
        }
        if (failed)
        {
            ProductPurchaseFailed(_Item.ItemID);
        }
    }

    /// <summary>
    /// Returns the response's status field, or a fixed message when the JSON has no status or can't
    /// be read. That message never equals OK, so the caller treats it as a failure and logs it as
    /// the status text. A non-string status throws InvalidCastException, which is caught here.
    /// </summary>
    private string GetPrimiseState(string _Response)
    {
        try
        {
            Dictionary<string, object> response = MiniJSON.Deserialize(_Response) as Dictionary<string, object>;
            if (response != null && response.ContainsKey("status"))
            {
                return (string)response["status"];
            }
        }
        catch (Exception ex)
        {
            Print.LogError("Cant parse response: " + ex.Message);
        }
        return "Cant parse promise from response";
    }

    /// <summary>
    /// Returns the promise stored by SaveItemPromise; all three helpers build the key the same way.
    /// </summary>
    protected string LoadItemPromise(string _ItemID)
    {
        return PlayerPrefsController.GetString(string.Format("ITEM_PROMISE_{0}", _ItemID));
    }

    private void SaveItemPromise(string _ItemID, string _Promise)
    {
        PlayerPrefsController.SetString(string.Format("ITEM_PROMISE_{0}", _ItemID), _Promise);
    }

    protected void DeleteItemPromise(string _ItemID)
    {
        PlayerPrefsController.DeleteKey(string.Format("ITEM_PROMISE_{0}", _ItemID));
    }

    protected void ProductPurchaseFailed(string _ProductID)
    {
        UIProcessing.DestroyInstance();
        EventSink.InvokePurchaseFailed(new PurchaseEventArgs(_ProductID));
    }

    /// <summary>
    /// Marks the account as having purchases before announcing success, so listeners see the
    /// updated flag.
    /// </summary>
    protected void ProductPurchaseSuccess(string _ProductID)
    {
        UIProcessing.DestroyInstance();
        if (!Account.instance.HasPurchases)
        {
            Account.instance.HasPurchases = true;
        }
        EventSink.InvokePurchaseSuccess(new PurchaseEventArgs(_ProductID));
    }

    /// <summary>
    /// WaitWhile keeps yielding while support is unknown and the deadline, fixed when the coroutine
    /// starts, hasn't passed.
    /// </summary>
    private IEnumerator WaitForSupportedRoutine(Action _OnComplete)
    {
        DateTime timeout = DateTime.Now + TimeSpan.FromSeconds(5.0);
        yield return new WaitWhile(() => !IsSupported.HasValue && DateTime.Now < timeout);
        if (_OnComplete != null)
        {
            _OnComplete();
        }
    }

    /// <summary>
    /// Appends the promise to the promise endpoint along with the shared request parameters.
    /// </summary>
    private string GetPromiseRequest(string _Promise)
    {
        return new StringBuilder().Append(PromiseUrl + "?").Append(Utility.GetRequestParams()).Append("&promise=" + _Promise).ToString();
    }

    /// <summary>
    /// Works out which sale should be active: one from data with an active appearance whose
    /// deadline hasn't passed. An empty string stands for no sale on both sides, and nothing
    /// changes when the old and new IDs match.
    /// </summary>
    private void UpdateSaleInfo(StoreData _StoreData)
    {
        bool hasSale = _StoreData != null && _StoreData.Appearance != null && _StoreData.Appearance.Active && _StoreData.Appearance.SaleTimeOver >= DateTime.Now;
        string oldSaleID = (ActiveSale != null) ? ActiveSale.SaleID : string.Empty;
        string newSaleID = (!hasSale) ? string.Empty : _StoreData.Appearance.SaleID;
        // Runs even when the sale is unchanged, so the started events of any other sale keep being
        // marked read.
        MarkStartedArgsAsRead(newSaleID);
        if (newSaleID == oldSaleID)
        {
            return;
        }
        // The previous sale is reported finished before the new one starts, so listeners see an
        // end and then a start when one sale replaces another.
        ActiveSale = ((!hasSale) ? null : _StoreData.Appearance);
        if (!string.IsNullOrEmpty(oldSaleID))
        {
            EventSink.InvokeSaleFinished(new SaleFinishedEventArgs(oldSaleID));
        }
        if (!string.IsNullOrEmpty(newSaleID) && !HasEventWithSaleID(newSaleID))
        {
            // The start event is skipped when the history already holds one for this ID. The item
            // type passed is the first key in the appearance dictionary, and the first-launch flag
            // is true only for the first store response of a first launch.
            EventSink.InvokeSaleStarted(new SaleStartedEventArgs(m_FirstRequest && GameManager.IsFirstLaunch, newSaleID, _StoreData.Appearance.SaleTitle, _StoreData.Appearance.SaleTimeOver, _StoreData.Appearance.FirstOrDefault().Key));
        }
    }

    /// <summary>
    /// True when the Sale event history holds a SaleStarted event with this ID.
    /// </summary>
    private bool HasEventWithSaleID(string _SaleID)
    {
        EventManager.EventsList events;
        if (EventManager.Instance.History.TryGetValue(ServerEventType.Sale, out events))
        {
            return events.List.FirstOrDefault((ServerEventArgs _Args) => _Args is SaleStartedEventArgs ? (_SaleID == ((SaleStartedEventArgs)_Args).SaleID) : false) != null;
        }
        return false;
    }

    /// <summary>
    /// Acts on every SaleStarted event whose ID differs from _ActiveSaleID. With the default null,
    /// as from ReadSales, that means every event with a non-null ID.
    /// </summary>
    private void MarkStartedArgsAsRead(string _ActiveSaleID = null)
    {
        EventManager.Instance.ReadAndRemoveEvents(ServerEventType.Sale, false, (SaleStartedEventArgs _Args) => _ActiveSaleID != _Args.SaleID);
    }
}
