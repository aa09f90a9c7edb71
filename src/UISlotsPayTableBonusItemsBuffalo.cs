/*
 * Fills the buffalo pay table with two bonus-symbol entries, wild ('*') and free spins ('#'), each
 * with a localised title and description. It then lays them out over the node's whole local rect.
 * The free-spins description is formatted with two RGBA hex colours: white and a fixed custom
 * colour.
 */
using UnityEngine;

//------------------------------------------------------------------------------
public class UISlotsPayTableBonusItemsBuffalo : UISlotsPayTableItemsBase
{
    protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
    {
        base.Create(_Rect, _SlotsType, _PayoutInfo);

        BonusItemInfo[] infos =
        {
            new BonusItemInfo(new SlotsItemInfo('*'), new ItemInfoDescription(Language.Get("SLOTS_WILD_TITLE"), Language.Get("SLOTS_WILD_DESCRIPTION")), 1.0f),
            new BonusItemInfo(new SlotsItemInfo('#'), new ItemInfoDescription(Language.Get("SLOTS_FREE_SPINS_TITLE"), Language.Format("SLOTS_FREE_SPINS_DESCRIPTION",
                ColorUtility.ToHtmlStringRGBA(Color.white), ColorUtility.ToHtmlStringRGBA(new Color32(222, 151, 38, 255)))), 1.0f),
        };


        CreateBonusItemsViews(RectInLCS, infos, 0.3f, null, null, 300.0f);
    }
}
