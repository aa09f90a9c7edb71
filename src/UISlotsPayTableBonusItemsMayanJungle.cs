/*
 * Fills the Mayan jungle paytable's bonus page with a wild entry and a free-spins entry.
 */
using UnityEngine;

public class UISlotsPayTableBonusItemsMayanJungle : UISlotsPayTableItemsBase
{
    // MEMBERS
    protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
    {
        // Setup
        base.Create(_Rect, _SlotsType, _PayoutInfo);

        // The wild entry holds two title and description pairs built from two separate description
        // keys. The second pair has an empty title, and an extra argument of 1 follows the pairs.
        // The free-spins entry matches the other bonus pages.
        var bonusInfos = new UISlotsPayTableItemsBase.BonusItemInfo []
        {
            new UISlotsPayTableItemsBase.BonusItemInfo(new SlotsItemInfo('*'), new UISlotsPayTableItemsBase.ItemInfoDescription(new UISlotsPayTableItemsBase.TitleDescriptionPair[] { new UISlotsPayTableItemsBase.TitleDescriptionPair(Language.Get("SLOTS_WILD_TITLE"), Language.Get("SLOTS_MAYAN_JUNGLE_WILD_DESCRIPTION_1")), new UISlotsPayTableItemsBase.TitleDescriptionPair(string.Empty, Language.Get("SLOTS_MAYAN_JUNGLE_WILD_DESCRIPTION_2")) }, 1), 1.0f),
            new UISlotsPayTableItemsBase.BonusItemInfo(new SlotsItemInfo('#'), new UISlotsPayTableItemsBase.ItemInfoDescription(Language.Get("SLOTS_FREE_SPINS_TITLE"), Language.Format("SLOTS_FREE_SPINS_DESCRIPTION", ColorUtility.ToHtmlStringRGBA(Color.white), ColorUtility.ToHtmlStringRGBA(new Color32(222, 151, 38, 255)))), 1.0f)
        };
        // Both entries go into one layout across the full rect.
        CreateBonusItemsViews(RectInLCS, bonusInfos, 0.3f);
    }
}
