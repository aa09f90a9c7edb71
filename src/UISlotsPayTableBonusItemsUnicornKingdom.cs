/*
 * Fills the unicorn kingdom bonus pay table with two entries, with all text taken from Language
 * keys: the wild symbol '*' with one title and description, and the unicorn bonus symbol with a
 * bonus pair and a second-chance pair.
 */
using UnityEngine;

// Bonus item pay table items.
public class UISlotsPayTableBonusItemsUnicornKingdom : UISlotsPayTableItemsBase
{
	//----------------------------------------------------------------------------------------------
	// public method
	//----------------------------------------------------------------------------------------------	
	protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
	{
		// create container
		base.Create(_Rect, _SlotsType, _PayoutInfo);

		// create pay table views
		BonusItemInfo[] bonusItemInfos = new BonusItemInfo[]
		{
			new BonusItemInfo(new SlotsItemInfo('*'), new ItemInfoDescription(Language.Get("SLOTS_WILD_TITLE"),
				Language.Get("SLOTS_UNICORN_WILD_DESCRIPTION")), 1f),
			new BonusItemInfo(new SlotsItemInfo(SlotsUtils.GetBonusSymbol(SlotsBonusType.UNICORN_BONUS)),
				new ItemInfoDescription(new TitleDescriptionPair[]
				{
					new TitleDescriptionPair(Language.Get("SLOTS_UNICORN_BONUS_TITLE"), Language.Get("SLOTS_UNICORN_BONUS_DESCRIPTION"), 0),
					new TitleDescriptionPair(Language.Get("SLOTS_UNICORN_SECOND_CHANCE_TITLE"), Language.Get("SLOTS_UNICORN_BONUS_SECOND_CHANCE_DESCRIPTION"), 0)
				}, 1, null), 1f)
		};
		// Lays both entries out across the whole container rect, passing 0.44 and 300 to the
		// shared view builder and null for its two other options.
		CreateBonusItemsViews(RectInLCS, bonusItemInfos, 0.44f, null, null, 300f);
	}
}
