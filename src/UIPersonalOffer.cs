/*
 * Popup that shows up to three packs of the player's personal store offer side by side. Each pack
 * shows its goods and either a struck-out reference price with a buy button or a bought mark.
 * Store reloads and purchase success are subscribed in Create and unsubscribed in DoDestroy. On a
 * purchase, the matching pack is redrawn at once with its button disabled while its ID sits in
 * m_LoadingItemID. The store is then requested again, and packs whose bought state changed, or
 * that were loading, are rebuilt and swapped in. The timer closes the popup once the offer's
 * finish time has passed.
 */
using Network;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public class UIPersonalOffer : UIBonusPopup
{

    /// <summary>
    /// Multiplies every layout rect of the pack cards.
    /// </summary>
    private float                       m_Scale;
    private PaymentManager.StoreData    m_StoreData;
    /// <summary>
    /// Kept when a reloaded store carries no personal offer.
    /// </summary>
    private DateTime                    m_FinishTime;

    /// <summary>
    /// Holds the pack cards on display; replacements are built under m_FadeRoot and moved here when
    /// swapped in.
    /// </summary>
    private UINode                                      m_PacksRoot;
    private UINode                                      m_FadeRoot;
    private List<KeyValuePair<StorePack, UINode>>       m_Items = new List<KeyValuePair<StorePack, UINode>>();
    /// <summary>
    /// For each item type, maps each distinct nonzero amount to its 1-based rank among all packs'
    /// amounts of that type; the rank selects the icon variant.
    /// </summary>
    private Dictionary<StoreItem.ItemType, SortedDictionary<long, int>>
                                                        m_Icons = new Dictionary<StoreItem.ItemType, SortedDictionary<long, int>>();
    /// <summary>
    /// ID of a pack whose purchase succeeded but whose store data has not yet been reloaded; its
    /// buy button is disabled.
    /// </summary>
    private string                                      m_LoadingItemID;


    public static UIPersonalOffer Create(UINode _Parent, string _ID, Rect _Rect, float _Scale, PaymentManager.StoreData _StoreData, Action _Close)
    {
        UIPersonalOffer ret = UITools.CreateObject<UIPersonalOffer>(_Parent, _ID);
        ret.Create(_Rect, _Scale, _StoreData, _Close);
        return ret;
    }

    private void Create(Rect _Rect, float _Scale, PaymentManager.StoreData _StoreData, Action _Close)
    {
        if (PaymentManager.Instance != null)
        {
            PaymentManager.Instance.ReadEvent(NewsFeed.SpecialOfferType.PERSONAL_OFFER);
        }

        m_Scale         = _Scale;
        m_StoreData     = _StoreData;
        m_FinishTime    = _StoreData.PersonalOffer.FinishTime;

        Create(_Rect, Language.Get("POPUP_PERSONAL_OFFER_TITLE"), Language.Get("POPUP_PERSONAL_OFFER_HELP_TITLE"), Language.Get("POPUP_PERSONAL_OFFER_HELP_TEXT"), _Close);
        
        if (PaymentManager.Instance != null)
        {
            PaymentManager.Instance.OnReloaded += ReloadStore;
        }

        EventSink.PurchaseSuccess += PurchaseSuccess;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        if (PaymentManager.Instance != null)
        {
            PaymentManager.Instance.OnReloaded -= ReloadStore;
        }

        EventSink.PurchaseSuccess -= PurchaseSuccess;
    }
    
    protected override void CreateContent(UINode _Parent)
    {
        List<StorePack> packs = m_StoreData.GetStorePacks(m_StoreData.PersonalOffer.OfferID);
        StatisticManager.LogPersonalOffer(m_StoreData.PersonalOffer, packs);

        CreateIconsCache(packs);

        m_PacksRoot = UINode.Create(_Parent, "packs", _Parent.RectInLCS);
        m_PacksRoot.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // An array of default pairs sized to at most three, so that CreateStorePack can assign by
        // index; any packs after the third are not shown.
        m_Items = new KeyValuePair<StorePack, UINode>[Mathf.Min(3, packs.Count)].ToList();
        for (int i = 0; i < m_Items.Count; ++i)
        {
            CreateStorePack(m_PacksRoot, i, m_StoreData, packs[i]);
        }

        m_FadeRoot = UINode.Create(_Parent, "fade", _Parent.RectInLCS);
        m_FadeRoot.OptimizeStrategy = UIOptimizeStrategy.Parallel;
    }

    /// <summary>
    /// Example: chip amounts 500, 1000 and 500 across packs give keys {500, 1000}, ranked 1 and 2,
    /// which yields icons "personal_offer_chips_1" and "personal_offer_chips_2".
    /// </summary>
    private void CreateIconsCache(List<StorePack> _Packs)
    {
        foreach (StorePack pack in _Packs)
        {
            foreach (KeyValuePair<StoreItem.ItemType, long> kvp in pack.ItemGoods)
            {
                // Zero amounts get no rank and later fall back to icon index 0.
                if (kvp.Value == 0)
                {
                    continue;
                }

                SortedDictionary<long, int> packValues;
                if (!m_Icons.TryGetValue(kvp.Key, out packValues))
                {
                    m_Icons.Add(kvp.Key, packValues = new SortedDictionary<long, int>());
                }

                packValues[kvp.Value] = 0;
            }
        }

        foreach (var kvp in m_Icons)
        {
            int index = 0;
            // The keys are copied with ToList because setting values while enumerating the
            // SortedDictionary itself would throw.
            foreach(long value in kvp.Value.Keys.ToList())
            {
                kvp.Value[value] = ++index;
            }
        }
    }

    private UINode CreateStorePack(UINode _Parent, int _Index, PaymentManager.StoreData _Data, StorePack _Pack)
    {
        // Cards are 276 wide on a 294 pitch, leaving an 18 gap; the whole rect, offset included,
        // is scaled.
        UINode node = UINode.Create(_Parent, "item_" + _Index,
            new Rect(16.0f + _Parent.RectInLCS.x + 294 * _Index, _Parent.RectInLCS.y + 14.0f, 276.0f, 442.0f).Scale(m_Scale));

        UIImage.Create(node, "back", new RectOffset(12, 12, 10, 14).Add(node.RectInLCS), _Pack.Bought ? UIStyleStateType.Selected : UIStyleStateType.Normal, UIRender.GetStyle("personal_offer_background"));

        // Moves down 106 (scaled) per good, so the price area lands below the last good.
        Rect itemsPos = new RectOffset(2, 0, 0, 0).Remove(node.RectInLCS);
        bool bought = _Pack.Bought;

        foreach (KeyValuePair<StoreItem.ItemType, long> kvp in _Pack.ItemGoods)
        {
            // A bought pack's goods are drawn at half opacity.
            UIImage.Create(node, "image", new RectOffs(itemsPos.x, itemsPos.x, itemsPos.y, itemsPos.y).Add(new Rect(-1.0f, 6.0f, 97.0f, 97.0f).Scale(m_Scale)),
                UIRender.GetStyle(GetRewardIcon(kvp.Key, kvp.Value))).Alpha = bought ? 0.5f : 1.0f;

            UIText.Create(node, "count", new RectOffs(itemsPos.x, itemsPos.x, itemsPos.y, itemsPos.y).Add(new Rect(96.0f, 16.0f, 156.0f, 18.0f).Scale(m_Scale)),
                GetRewardTitle(kvp.Key), UIRender.GetStyle("personal_offer_what_text")).Alpha = bought ? 0.5f : 1.0f;

            UIImage.Create(node, "count_back", new RectOffs(itemsPos.x, itemsPos.x, itemsPos.y, itemsPos.y).Add(new Rect(96.0f, 42.0f, 156.0f, 40.0f).Scale(m_Scale)),
                UIRender.GetStyle("personal_offer_count"));

            // A zero amount is shown as "-".
            UIText.Create(node, "count", new RectOffs(itemsPos.x, itemsPos.x, itemsPos.y, itemsPos.y).Add(new Rect(96.0f, 42.0f, 156.0f, 40.0f).Scale(m_Scale)),
                kvp.Value > 0 ? Utility.CashToCompactString(kvp.Value) : "-", UIRender.GetStyle("personal_offer_count")).Alpha = bought ? 0.5f : 1.0f;

            UIImage.Create(node, "separator", new Rect(itemsPos.x, itemsPos.y + 106.0f * m_Scale, itemsPos.width, 2.0f * m_Scale), UIRender.GetStyle("personal_offer_separator"));

            itemsPos.yMin += m_Scale * 106.0f;
        }

        // A bought pack that is still loading keeps its price and disabled button until the reload
        // arrives.
        if (!bought || _Pack.ItemID == m_LoadingItemID)
        {
            // The reference tier provides the struck-out price; the pack itself is used when that
            // tier is missing.
            StoreTier prices = _Data.GetTier(_Pack.ReferenceTier, StoreItem.ItemType.NONE) ?? _Pack;
            string oldPrice = PaymentManager.Instance != null ? PaymentManager.Instance.FormatPrice(prices, prices.LocalCost * _Pack.Multiplier) : string.Empty;

            UIStyle oldStyle = UIRender.GetStyle("personal_offer_old_amount");
            UIText oldPriceText = UIText.Create(node, "old_amount", new Rect(itemsPos.x, itemsPos.y + 15.0f * m_Scale, itemsPos.width, 28.0f * m_Scale), oldPrice, oldStyle );
            // The strike line is 20 units wider than the text and is centered on it through a
            // zero-size pivot that is then rotated by -10 degrees.
            float width = m_Scale * (oldStyle.CalcWidth(oldPrice) + 20.0f);
            UINode stropOutPivot = UINode.Create(node, "strike_out_pivot", new Rect(oldPriceText.Rect.center, Vector2.zero));
            UIImage.Create(stropOutPivot, "strike_out", new Rect(-0.5f * width, -3.0f * m_Scale, width, 7.0f * m_Scale), UIRender.GetStyle("personal_offer_red_line"));
            stropOutPivot.transform.Rotate(Vector3.forward, -10.0f);

            UIButton button = UIButton.Create(node, "button",
                new RectOffs(itemsPos.x, itemsPos.x, itemsPos.y, itemsPos.y).Add(new Rect(40.0f, 62.0f, 192.0f, 40.0f).Scale(m_Scale)), true, false, false,
                Language.Format("STORE_BUTTON_BUY", _Pack.Price).ToUpperInvariant(), UIRender.GetStyle("personal_offer_buy_button"),
                () => { if (PaymentManager.Instance != null) { PaymentManager.Instance.Purchase(_Pack); } StatisticManager.LogUIButtonClick("personal_offer_buy_button"); },
                UIButtonHoverModificator.AppearingEffect);
            // Passes false for the pack awaiting reload.
            button.SetState(_Pack.ItemID != m_LoadingItemID);
        }
        else
        {
            UIText.Create(node, "old_amount", new Rect(itemsPos.x, itemsPos.y + 15.0f * m_Scale, itemsPos.width, 28.0f * m_Scale), Language.Get("POPUP_PERSONAL_OFFER_BUTTON_BOUGHT"), UIRender.GetStyle("personal_offer_old_amount"));
            UIImage.Create(node, "complete_icon", new RectOffs(itemsPos.x, itemsPos.x, itemsPos.y, itemsPos.y).Add(new Rect(40.0f, 62.0f, 192.0f, 40.0f).Scale(m_Scale)), UIRender.GetStyle("personal_offer_complete"));
        }

        // Overwrites the slot, so later reloads and purchase matches see the newest card.
        m_Items[_Index] = new KeyValuePair<StorePack, UINode>(_Pack, node);
        
        return node;
    }

    private string GetRewardIcon(StoreItem.ItemType _Type, long _Value)
    {
        string icon = null;

        switch (_Type)
        {
            case StoreItem.ItemType.CHIPS:      icon = "personal_offer_chips_"; break;
            case StoreItem.ItemType.COINS:      icon = "personal_offer_gold_"; break;
            case StoreItem.ItemType.LOTTERY:    icon = "personal_offer_lottery_"; break;
        }

        SortedDictionary<long, int> packValues;
        if (!m_Icons.TryGetValue(_Type, out packValues))
        {
            // Unknown types have a null prefix, so only the number remains; amounts missing from
            // the cache use variant 0.
            return icon + 0;
        }

        int index;
        if (!packValues.TryGetValue(_Value, out index))
        {
            return icon + 0;
        }

        return icon + index;
    }

    private string GetRewardTitle(StoreItem.ItemType _Type)
    {
        switch (_Type)
        {
            case StoreItem.ItemType.CHIPS:       return Language.Get("DAILY_BONUS_CHIPS");
            case StoreItem.ItemType.COINS:       return Language.Get("NEWS_FEED_WELCOME_BONUS_ITEM_COINS");
            case StoreItem.ItemType.LOTTERY:     return Language.Get("NEWS_FEED_WELCOME_BONUS_ITEM_TICKETS");
            default: return null;
        }
    }

    private void PurchaseSuccess(PurchaseEventArgs _Args)
    {
        if (m_Items == null)
        {
            return;
        }

        // Each displayed pack matching the product is redrawn instantly from the current data and
        // marked as loading; the store is then fetched again.
        for (int i = 0; i < m_Items.Count; ++i)
        {
            if (m_Items[i].Key.ItemID == _Args.ProductID)
            {
                StorePack pack = m_StoreData.GetTier(m_Items[i].Key.ItemID, StoreItem.ItemType.PACK) as StorePack ?? m_Items[i].Key;
                if (pack != null)
                {
                    m_LoadingItemID = pack.ItemID;
                }

                ReloadPackItem(i, pack, true);
            }
        }

        ReloadStore();
    }

    private void ReloadStore()
    {
        Print.LogWarning("Reload personal offer items.");

        if (PaymentManager.Instance != null)
        {
            PaymentManager.Instance.Request((PaymentManager.StoreData _StoreData) =>
            {
                // The popup may have been destroyed before the request returns.
                if (IsNULL(this))
                {
                    return;
                }

                // Receiving the same data object means nothing changed.
                if (m_StoreData == _StoreData)
                {
                    return;
                }

                m_StoreData = _StoreData;
                m_FinishTime = _StoreData.PersonalOffer != null ? _StoreData.PersonalOffer.FinishTime : m_FinishTime;

                // Cleared before rebuilding so the reloaded cards enable their buttons again.
                string loadingItemID = m_LoadingItemID;
                m_LoadingItemID = null;

                for (int i = 0; i < m_Items.Count; ++i)
                {
                    StorePack pack = m_StoreData.GetTier(m_Items[i].Key.ItemID, StoreItem.ItemType.PACK) as StorePack;
                    // Skips packs whose bought state is unchanged and that were not loading.
                    if (pack != null && pack.Bought == m_Items[i].Key.Bought && pack.ItemID != loadingItemID)
                    {
                        continue;
                    }

                    // A pack missing from the new data, or one whose bought state flipped, is
                    // faded in; a loading pack with unchanged state is swapped at once.
                    ReloadPackItem(i, pack ?? m_Items[i].Key, pack != null && pack.Bought == m_Items[i].Key.Bought);
                }
            });
        }
    }

    private void ReloadPackItem(int _Index, StorePack _Pack, bool _Instant)
    {
        UINode prev = m_Items[_Index].Value;
        // The replacement is built under the fade layer, and CreateStorePack already points
        // m_Items at it.
        UINode curr = CreateStorePack(m_FadeRoot, _Index, m_StoreData, _Pack);

        Action part1 = () =>
        {
            if (IsNotNULL(prev)) { prev.Remove(-1.0f); }
            if (IsNotNULL(curr)) { m_PacksRoot.LinkChild(curr); }
        };

        if (_Instant)
        {
            part1();
        }
        else
        {
            // Drives the new card's alpha with an eased value over 0.5 seconds and hands part1
            // over to remove the old card and relink the new one.
            StartCoroutine(Coroutines.Update(
                null,
                (float _Time) => { curr.Alpha = EaseFunction.Default.Get(_Time); },
                part1,
                0.5f));
        }
    }

    protected override Func<TimeSpan> GetTimer()
    {
        return () =>
        {
            TimeSpan remain = m_FinishTime - DateTime.Now;
            if (remain <= TimeSpan.Zero)
            {
                if (m_Close != null)
                {
                    m_Close();
                }

                // Cleared so the close callback runs once while the timer keeps being polled past
                // expiry.
                m_Close = null;
            }

            return remain;
        };
    }

    protected override string GetNameForStatistic()
    {
        return "special_packs";
    }

}
