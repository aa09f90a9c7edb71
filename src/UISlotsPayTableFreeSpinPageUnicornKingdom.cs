/*
 * Builds the unicorn kingdom free-spins pay table page: the static factory creates the node and
 * calls Create, which describes the '#' symbol with three title and description pairs and passes
 * that single entry to the shared bonus view builder.
 */
using UnityEngine;

// Create free spin page for unicorn kingdom slots.
public class UISlotsPayTableFreeSpinPageUnicornKingdom : UISlotsPayTableItemsBase
{
	public static UISlotsPayTableFreeSpinPageUnicornKingdom Create(UINode _Group, string _ID, Rect _Rect)
	{
		// create instance
		UISlotsPayTableFreeSpinPageUnicornKingdom payTable = UITools.CreateObject<UISlotsPayTableFreeSpinPageUnicornKingdom>(_Group, _ID);
		// Payout info is passed as null; the page's own Create builds its entry from Language keys
		// only.
		payTable.Create(_Rect, SlotsType.UNICORN_KINGDOM, null);
		return payTable;
	}

	/// <summary>
	/// The first two descriptions each get two color arguments formatted as RGBA hex: white gives
	/// FFFFFFFF and (222, 151, 38, 255) gives DE9726FF.
	/// </summary>
	protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
	{
		// create container
		base.Create(_Rect, _SlotsType, _PayoutInfo);

		// bonus data
		BonusItemInfo freeSpinsBonus = new BonusItemInfo(new SlotsItemInfo('#'),
			new ItemInfoDescription(new TitleDescriptionPair[]
			{
				new TitleDescriptionPair(Language.Get("SLOTS_FREE_SPINS_TITLE"), Language.Format("SLOTS_UNICORN_FREE_SPINS_DESCRIPTION", ColorUtility.ToHtmlStringRGBA(Color.white), ColorUtility.ToHtmlStringRGBA(new Color32(222, 151, 38, 255))), 0),
				new TitleDescriptionPair(Language.Get("SLOTS_UNICORN_FREE_SPINS_BASE_TITLE"), Language.Format("SLOTS_FREE_SPINS_DESCRIPTION", ColorUtility.ToHtmlStringRGBA(Color.white), ColorUtility.ToHtmlStringRGBA(new Color32(222, 151, 38, 255))), 1),
				new TitleDescriptionPair(Language.Get("SLOTS_UNICORN_SECOND_CHANCE_TITLE"), Language.Get("SLOTS_UNICORN_FREE_SPINS_SECOND_CHANCE_DESCRIPTION"), 2)
			}, 3, new int[] { 1 }), 1f);

		// create pay table views
		CreateBonusItemsViews(RectInLCS, new BonusItemInfo[] { freeSpinsBonus }, 0.44f, null, null, 250f);
	}
}
