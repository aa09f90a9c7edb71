/*
 * Fills the genie paytable's bonus page with four symbol explanations: wild, free spins, and the
 * genie wish and genie lamps bonus symbols.
 */
using UnityEngine;

public class UISlotsPayTableBonusItemsGenies : UISlotsPayTableItemsBase
{
    // MEMBERS
    protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
    {
        // Setup
        base.Create(_Rect, _SlotsType, _PayoutInfo);

        // The wish and lamps symbols come from SlotsUtils by bonus type rather than from fixed
        // characters. The free-spins text is formatted with white and an orange (222, 151, 38),
        // both as RGBA hex strings.
        var bonusInfos = new UISlotsPayTableItemsBase.BonusItemInfo []
                       {
                           new UISlotsPayTableItemsBase.BonusItemInfo(new SlotsItemInfo('*'), new UISlotsPayTableItemsBase.ItemInfoDescription(Language.Get("SLOTS_WILD_TITLE"), Language.Get("SLOTS_WILD_DESCRIPTION")), 1.0f),
                           new UISlotsPayTableItemsBase.BonusItemInfo(new SlotsItemInfo('#'), new UISlotsPayTableItemsBase.ItemInfoDescription(Language.Get("SLOTS_FREE_SPINS_TITLE"), Language.Format("SLOTS_FREE_SPINS_DESCRIPTION", ColorUtility.ToHtmlStringRGBA(Color.white), ColorUtility.ToHtmlStringRGBA(new Color32(222, 151, 38, 255)))), 1.0f),
                           new UISlotsPayTableItemsBase.BonusItemInfo(new SlotsItemInfo(SlotsUtils.GetBonusSymbol(SlotsBonusType.GENIE_WISH)), new UISlotsPayTableItemsBase.ItemInfoDescription(Language.Get("SLOTS_GENIE_WISH_TITLE"), Language.Get("SLOTS_GENIE_WISH_DESCRIPTION")), 1.0f),
                           new UISlotsPayTableItemsBase.BonusItemInfo(new SlotsItemInfo(SlotsUtils.GetBonusSymbol(SlotsBonusType.GENIE_LAMPS)), new UISlotsPayTableItemsBase.ItemInfoDescription(Language.Get("SLOTS_GENIE_LAMPS_TITLE"), Language.Get("SLOTS_GENIE_LAMPS_DESCRIPTION")), 1.0f),
                       };
        // The entries are handed over in this order, each with the value 1.0, and 0.3 is passed
        // for the whole layout over this node's rect.
        CreateBonusItemsViews(RectInLCS, bonusInfos, 0.3f);
    }
}
