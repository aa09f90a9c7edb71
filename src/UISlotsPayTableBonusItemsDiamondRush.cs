/*
 * Fills the Diamond Rush pay table's bonus page with three entries in order: the wild symbol, the
 * free-spins symbol and the Diamond bonus symbol. The wild carries two title/description pairs,
 * one for the plain wild and one for the expanding wild.
 */
using UnityEngine;

public class
UISlotsPayTableBonusItemsDiamondRush : UISlotsPayTableItemsBase
{
    //-----------------------------------------------------
	// Overriden functions
	
	protected override void
	Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
	{
		base.Create(_Rect, _SlotsType, _PayoutInfo);
        
        var items = new BonusItemInfo[]
        {
            new BonusItemInfo(new SlotsItemInfo('*'), new ItemInfoDescription(new TitleDescriptionPair[]{
                new TitleDescriptionPair(Language.Get("SLOTS_WILD_TITLE"), Language.Get("SLOTS_DIAMOND_RUSH_WILD_DESCRIPTION"), 0),
                new TitleDescriptionPair(Language.Get("SLOTS_EXPANDING_WILD_TITLE"), Language.Get("SLOTS_EXPANDING_WILD_DESCRIPTION"), 1)
            }, 2, new int[]{1})),
            new BonusItemInfo(new SlotsItemInfo('#'), new ItemInfoDescription(
                Language.Get("SLOTS_FREE_SPINS_TITLE"),
                Language.Format("SLOTS_DIAMOND_RUSH_FREE_SPINS_DESCRIPTION", ColorUtility.ToHtmlStringRGBA(Color.white), ColorUtility.ToHtmlStringRGBA(new Color32(222, 151, 38, 255))))),
            new BonusItemInfo(new SlotsItemInfo(SlotsUtils.GetBonusSymbol(SlotsBonusType.DIAMOND_BONUS)), new ItemInfoDescription(Language.Get("SLOTS_DIAMOND_BONUS_TITLE"), Language.Get("SLOTS_DIAMOND_BONUS_DESCRIPTION")))
        };

        CreateBonusItemsViews(RectInLCS, items, 0.5f, null, null, 300);
	}
}
