/*
 * HD blackjack version of the raise-bet control. It gives UIRaiseBetHD blackjack language keys,
 * the always-on max-transfer and uppercase-confirm flags, and blackjack style names. It also
 * places the value balloon so that it rides along the slider with the thumb.
 */
using UnityEngine;

public class UIRaiseBetHDBlackjack : UIRaiseBetHD
{
	protected 	override	string 			RaiseValueKey	{ get { return "BLACKJACK_CONTROL_RAISE_BET_VALUE"; } }
	protected 	override	string 			InitialRaiseButtonLanguageKey	{ get { return "BLACKJACK_CONTROL_RAISE_BET"; } }
	protected 	override	bool 			ShowMaxTransfer	{ get { return true; } }
	protected 	override	bool 			ConfirmButtonUpperCase	{ get { return true; } }
	protected 	override	UIStyle 		UnpressedBackgroundStyle { get { return UIRender.GetStyle("raise_button_background_bj_hd"); } }
	protected 	override	UIStyle 		ValueLeftStyle	{ get { return UIRender.GetStyle("dialog_transfer_value_left_bj_hd"); } }
	protected 	override	UIStyle 		ValueRightStyle	{ get { return UIRender.GetStyle("dialog_transfer_value_right_bj_hd"); } }
	protected 	override	UIStyle 		BalloonStyle	{ get { return UIRender.GetStyle("raise_balloon_bj_hd"); } }
	protected 	override	UIStyle 		AllinBalloonStyle	{ get { return UIRender.GetStyle("raise_balloon_allin_text_bj_hd"); } }
	protected 	override	UIStyle 		UnpressedLabelStyle	{ get { return UIRender.GetStyle("raise_button_bj_hd"); } }
	protected 	override	UIStyle 		SliderThumbStyle	{ get { return UIRender.GetStyle("raise_thumb_bj_hd"); } }
	protected 	override	UIStyle 		TransferAllInLeftStyle	{ get { return UIRender.GetStyle("raise_balloon_allin_background_left_bj_hd"); } }
	protected 	override	UIStyle 		TransferAllInRightStyle	{ get { return UIRender.GetStyle("raise_balloon_allin_background_right_bj_hd"); } }
	
	/// <summary>
	/// Left half of the pressed transfer rect, made 9 units wider.
	/// </summary>
	protected	override	Rect			ValueRectLeft { get { return new Rect(TransferPressed.RectInLCS.x, TransferPressed.RectInLCS.y, TransferPressed.RectInLCS.width / 2.0f +9, TransferPressed.RectInLCS.height); } }
	/// <summary>
	/// A 142x60 box centred horizontally that tracks the thumb. Its top is the slider top plus half
	/// the thumb, the top padding and PercentValue times the usable track height, plus the thumb
	/// style's Y offset, minus 70. For example, slider y 100, height 400, thumb 40, padding top 10
	/// and vertical 20, percent 0.5, offset 0: 100+20+10+170-70 = 230.
	/// </summary>
	protected 	override	Rect			TransferPressedRect { get { return new Rect(RectInLCS.center.x - 71, SliderRect.y + ThumbHeight / 2 + SliderPadding.top + (SliderRect.height - ThumbHeight - SliderPadding.vertical) * (float)PercentValue + SliderThumbStyle.ContentOffset.y - 70, 142, 60); } }
	protected 	override	Rect			TransferUnpressedRect { get { return new Rect(RectInLCS.center.x - 71, SliderRect.y + ThumbHeight / 2 + SliderPadding.top + (SliderRect.height - ThumbHeight - SliderPadding.vertical) * (float)PercentValue + SliderThumbStyle.ContentOffset.y - 70, 142, 60); } }
}
