/*
 * Builds a paytable page listing three bonus symbols, each with a localized title and description,
 * and hands them to the shared bonus-item layout after the base setup.
 */
using UnityEngine;

/// <summary>
/// Paytable page for the wild, free-spins and tiles-bonus symbols.
/// </summary>
public class UISlotsPayTableBonusItemsCleopatra : UISlotsPayTableItemsBase
{
	protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
	{
		base.Create(_Rect, _SlotsType, _PayoutInfo);

		// The free-spins text is formatted with two colors given as RGBA hex strings, and the
		// third symbol comes from the tiles bonus type rather than a fixed character.
		BonusItemInfo[] items = new BonusItemInfo[]
		{
			new BonusItemInfo(new SlotsItemInfo('*'),
			new ItemInfoDescription(Language.Get("SLOTS_WILD_TITLE"), Language.Get("SLOTS_WILD_DESCRIPTION"))),

			new BonusItemInfo(new SlotsItemInfo('#'),
			new ItemInfoDescription(Language.Get("SLOTS_FREE_SPINS_TITLE"), Language.Format("SLOTS_FREE_SPINS_DESCRIPTION", ColorUtility.ToHtmlStringRGBA(Color.white), ColorUtility.ToHtmlStringRGBA(new Color32(222, 151, 38, 255))))),

			new BonusItemInfo(new SlotsItemInfo(SlotsUtils.GetBonusSymbol(SlotsBonusType.CLEOPATRA_TILES)),
			new ItemInfoDescription(Language.Get("SLOTS_CLEOPATRA_TILES_TITLE"), Language.Get("SLOTS_CLEOPATRA_TILES_DESCRIPTION")))
		};

		this.CreateBonusItemsViews(this.RectInLCS, items, 0.3f, null, null, 300.0f);
	}
}
