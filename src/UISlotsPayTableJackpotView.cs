/*
 * Shows one jackpot item: the '&' symbol icon above a text fetched with Language.Get and no title.
 * The base bonus builder lays it out with a 650 width cap and a jackpot description style.
 */
using UnityEngine;

public class UISlotsPayTableJackpotView : UISlotsPayTableItemsBase
{
    protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
    {
        base.Create(_Rect, _SlotsType, _PayoutInfo);

        CreateBonusItemsViews(
            RectInLCS,
            new[]
            {
                new BonusItemInfo(
                    new SlotsItemInfo('&'),
                    new ItemInfoDescription(string.Empty, Language.Get("SLOTS_JACKPOT_DESCRIPTION"))
                )
            },
            0.57f, null, UIRender.GetStyle("slots_paytable_jackpotitem_description"), 650f
        );
    }
}
