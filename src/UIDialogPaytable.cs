/*
 * Builds the blackjack paytable modal, which is a fixed 900×520 dialog. Its content callback
 * removes the UIProcessing instance. It then fills a window frame with a title and an inner frame
 * holding a description, a separator and five outcome blocks. The blocks form one blackjack row
 * over two rows of two columns. DrawBlock draws each block as an icon ending at the block's
 * horizontal centre, with two stacked text lines to its right. The close action reads a dialog
 * variable that is assigned only after creation, so it checks for null before removing.
 */
using UnityEngine;

public class UIDialogPaytable
{
	public static void Instantiate (Table _Table)
	{
		UIDialogModal _Dialog = null;
		// Captures _Dialog by reference. It is still null when this delegate is built and holds
		// the dialog only once Instantiate returns.
		System.Action _Close = delegate {
			if ( _Dialog.IsNotNULL() ) _Dialog.Remove();
		};

		_Dialog = UIDialogModal.Instantiate( "dialog_paytable", _Table.IsNotNULL() ? _Table : null, new UISize(900.0f, 520.0f), delegate(Rect __DialogRect)
			{
				UIProcessing.DestroyInstance();

				return UIWindowFrame.Create(null, "window_paytable", __DialogRect, delegate(UINode __WindowFrame, Rect __FrameRect)
					{
						UIText.Create(__WindowFrame, "title", new Rect(0.0f, __FrameRect.y, __FrameRect.width, 45.0f), Language.Get("BLACKJACK_PAYTABLE_TITLE"), UIRender.GetStyle("blackjack_paytable_title") );

						// The inner frame starts 55 below the frame top and is 110 shorter, which
						// leaves room for the 45-high title above it.
						UIUtils.CreateInnerFrame(__WindowFrame, new Rect(__FrameRect.x, __FrameRect.y + 55.0f, __FrameRect.width, __FrameRect.height - 110.0f), delegate(Rect __Area)
							{
								UIText.Create(__WindowFrame, "title", new Rect(__Area.x, __Area.y, __Area.width, 70.0f), Language.Get("BLACKJACK_PAYTABLE_DESCRIPTION").ToUpper(), UIRender.GetStyle("blackjack_paytable_text"));
								UIImage.Create(__WindowFrame, "separator", new Rect(__Area.x + 20.0f, __Area.y + 75.0f, __Area.width - 40.0f, 4.0f), UIRender.GetStyle("chat_block_separator") );

								float __TopOffset = 90.0f;
								float __RightShift = 100.0f;
								// Three equal rows share the height left after the 90 top offset
								// and a 20 bottom margin. For example, an area 410 high gives (410
								// − 90 − 20) / 3 = 100 per row.
								float __BlockHeight = (__Area.height - __TopOffset - 20.0f) / 3.0f;
								float __BlackjackWidth = UIRender.GetStyle("paytable_combination_icon1").SpriteSize.width;
								string __BlackjackPayout = Language.Format("BLACKJACK_PAYTABLE_RESULT_PAYOUT", 3, 2);
								string __WidestPayout = Language.Format("BLACKJACK_PAYTABLE_RESULT_PAYOUT", 3, 2);
								UIStyle __CombinationStyle = UIRender.GetStyle("blackjack_paytable_combination_text");
								// The blackjack row's width is the icon sprite width plus the
								// wider payout string. The top block's position and size are
								// derived from it.
								__BlackjackWidth += Mathf.Max(__CombinationStyle.CalcWidth(__WidestPayout), __CombinationStyle.CalcWidth(__BlackjackPayout));

								// With an 800-wide area and a 200-wide blackjack row, this block
								// starts at x + 300 and is 300 wide. Its centre, where the icon
								// ends and the text begins, is therefore at x + 450.
								DrawBlock(__WindowFrame, new Rect(__Area.x + (__Area.width - __BlackjackWidth) * 0.5f, __Area.y + __TopOffset, __Area.width / 2.0f - __BlackjackWidth * 0.5f, __BlockHeight), UIRender.GetStyle("paytable_combination_icon1"), UIRender.GetStyle("blackjack_paytable_combination_text"), Language.Get("BLACKJACK_PAYTABLE_COMBINATION_BLACKJACK"), __BlackjackPayout);
								DrawBlock(__WindowFrame, new Rect(__Area.x, __Area.y + __TopOffset + __BlockHeight, __Area.width / 2.0f, __BlockHeight), UIRender.GetStyle("paytable_combination_icon4"), UIRender.GetStyle("blackjack_paytable_combination_text"), Language.Get("BLACKJACK_PAYTABLE_COMBINATION_MORE"), Language.Format("BLACKJACK_PAYTABLE_RESULT_PAYOUT", 1, 1));

								// The third row is raised by 15 in both columns.
								float __LowerShift = 15.0f;

								DrawBlock(__WindowFrame, new Rect(__Area.x, __Area.y + __TopOffset + __BlockHeight * 2.0f - __LowerShift, __Area.width / 2.0f, __BlockHeight), UIRender.GetStyle("paytable_combination_icon5"), UIRender.GetStyle("blackjack_paytable_combination_text"), Language.Get("BLACKJACK_PAYTABLE_COMBINATION_EQUAL"), Language.Get("BLACKJACK_PAYTABLE_RESULT_DRAW"));
								// The right column starts 100 left of the area centre and is half
								// the area wide.
								DrawBlock(__WindowFrame, new Rect(__Area.center.x - __RightShift, __Area.y + __TopOffset + __BlockHeight, __Area.width / 2.0f, __BlockHeight), UIRender.GetStyle("paytable_combination_icon6"), UIRender.GetStyle("blackjack_paytable_combination_text"), Language.Get("BLACKJACK_PAYTABLE_COMBINATION_LESS"), Language.Get("BLACKJACK_PAYTABLE_RESULT_LOST"));
								DrawBlock(__WindowFrame, new Rect(__Area.center.x - __RightShift, __Area.y + __TopOffset + __BlockHeight * 2.0f - __LowerShift, __Area.width / 2.0f, __BlockHeight), UIRender.GetStyle("paytable_combination_icon7"), UIRender.GetStyle("blackjack_paytable_combination_text"), Language.Get("BLACKJACK_PAYTABLE_COMBINATION_BUSTED"), Language.Get("BLACKJACK_PAYTABLE_RESULT_LOST"));
							});

						return __FrameRect;
					}, _Close);

			}, true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);
	}

	/// <summary>
	/// Splits __Rect at its centre. The image fills the space just left of the centre line and the
	/// two texts fill the right half. A null image style gives a zero-width image.
	/// </summary>
	private static void DrawBlock(UINode __Group, Rect __Rect, UIStyle __ImageStyle, UIStyle __TextStyle, string __UpperText, string __LowerText)
	{
		float __ImageSize = 0.0f;

		if (__ImageStyle != null)
			__ImageSize = __ImageStyle.SpriteSize.width;

		UIImage.Create(__Group, "image", new Rect(__Rect.x + __Rect.width / 2.0f - __ImageSize, __Rect.y, __ImageSize, __Rect.height), __ImageStyle);

		// Both text lines use the height the upper text needs when wrapped to half the block
		// width. The lower text is never measured.
		float __TextHeight = __TextStyle.CalcScreenHeight(__UpperText, __Rect.width / 2.0f, true);

		// The upper text ends at the vertical centre and the lower text starts there, so the pair
		// straddles that line.
		UIText.Create(__Group, "upper_text", new Rect(__Rect.center.x, __Rect.center.y - __TextHeight, __Rect.width / 2.0f, __TextHeight), __UpperText, __TextStyle);
		UIText.Create(__Group, "lower_text", new Rect(__Rect.center.x, __Rect.center.y, __Rect.width / 2.0f, __TextHeight), __LowerText, __TextStyle);
	}
}
