/*
 * SD blackjack raise-bet control: blackjack language keys, max transfer shown, uppercase confirm,
 * its own background, and a 102x43 minimum-value label at x 65, 50 above the bottom.
 */
using UnityEngine;

public class UIRaiseBetSDBlackjack : UIRaiseBetSD
{
	protected 	override	string 			RaiseValueKey	{ get { return "BLACKJACK_CONTROL_RAISE_BET_VALUE"; } }
	protected 	override	string 			InitialRaiseButtonLanguageKey	{ get { return "BLACKJACK_CONTROL_RAISE_BET"; } }
	protected 	override	bool 			ShowMaxTransfer	{ get { return true; } }
	protected 	override	bool 			ConfirmButtonUpperCase	{ get { return true; } }
	protected 	override	UIStyle 		UnpressedBackgroundStyle { get { return UIRender.GetStyle("raise_button_bj_background"); } }
	
	protected 	override	Rect			MinValueRect { get { return new Rect(65, Rect.height - 50, 102, 43); } }	
}
