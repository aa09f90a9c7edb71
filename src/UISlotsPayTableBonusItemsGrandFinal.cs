/*
 * Fills the grand-final paytable's bonus page with just two entries, wild and free spins.
 */
using UnityEngine;

public class UISlotsPayTableBonusItemsGrandFinal : UISlotsPayTableItemsBase
{
    // MEMBERS
    protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
    {
        // Setup
        base.Create(_Rect, _SlotsType, _PayoutInfo);

        // These are the same wild and free-spins entries and colours as on the genie page, without
        // the two bonus-game symbols.
        var bonusInfos = new UISlotsPayTableItemsBase.BonusItemInfo []
                       {
                           new UISlotsPayTableItemsBase.BonusItemInfo(new SlotsItemInfo('*'), new UISlotsPayTableItemsBase.ItemInfoDescription(Language.Get("SLOTS_WILD_TITLE"), Language.Get("SLOTS_WILD_DESCRIPTION")), 1.0f),
                           new UISlotsPayTableItemsBase.BonusItemInfo(new SlotsItemInfo('#'), new UISlotsPayTableItemsBase.ItemInfoDescription(Language.Get("SLOTS_FREE_SPINS_TITLE"), Language.Format("SLOTS_FREE_SPINS_DESCRIPTION", ColorUtility.ToHtmlStringRGBA(Color.white), ColorUtility.ToHtmlStringRGBA(new Color32(222, 151, 38, 255)))), 1.0f)
                       };
        // The entries are laid out over this node's whole rect with the same 0.3 value the other
        // bonus pages pass.
        CreateBonusItemsViews(RectInLCS, bonusInfos, 0.3f);
    }
}
