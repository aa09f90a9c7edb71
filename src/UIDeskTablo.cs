/*
 * Bet-limits board: a stretched background with a localized title and minimum and maximum bet
 * lines, laid out in fixed vertical bands.
 */
using UnityEngine;

public class UIDeskTablo : UINode
{
	public static UIDeskTablo Create(UINode _Group, string _ID, Rect _Rect, double _MinBet, double _MaxBet, UIStyle _TextStyle, Texture _Background)
	{
		UIDeskTablo uIDeskTablo = UITools.CreateObject<UIDeskTablo>(_Group, _ID);
		uIDeskTablo.Create(_Rect, _MinBet, _MaxBet, _TextStyle, _Background);
		return uIDeskTablo;
	}

	private void Create(Rect _Rect, double _MinBet, double _MaxBet, UIStyle _TextStyle, Texture _Background)
	{
		Create(_Rect);
		UITextureImage.Create(this, "bg", RectInLCS, _Background, UIScaleMode.StretchToFill);
		string titleText = Language.Get("GAME_BETDESK_TITLE");
		UISize titleSize = (UISize)_TextStyle.CalcSize(titleText, RectInLCS.width - 60f);
		// Centers the title in the 68-high band that starts at y 72; a 28-high title lands at 72 +
		// 20 = 92.
		UIText.Create(this, "bet_label", new Rect(30f, 72f + (68f - titleSize.height) * 0.5f, RectInLCS.width - 60f, titleSize.height), titleText, _TextStyle);
		string minBetText = Format("GAME_BETDESK_MIN_PARAMS", _MinBet);
		string maxBetText = Format("GAME_BETDESK_MAX_PARAMS", _MaxBet);
		UISize limitSize = (UISize)_TextStyle.CalcSize(minBetText, RectInLCS.width - 60f);
		// Splits the 130-high band below y 142 into three equal gaps around two lines; with
		// 25-high lines the gap is 26.67, and the max line sits directly below the min line. Both
		// lines use the min text's measured height.
		float limitGap = (130f - limitSize.height * 2f) / 3f;
		UIText.Create(this, "min_bet", new Rect(0f, 142f + limitGap, RectInLCS.width - 10f, limitSize.height), minBetText, _TextStyle);
		UIText.Create(this, "max_bet", new Rect(0f, 142f + limitGap + limitSize.height, RectInLCS.width - 10f, limitSize.height), maxBetText, _TextStyle);
	}

	private static string Format(string _Format, double _Value)
	{
		// Infinite limits show as ∞ instead of a currency amount.
		return Language.Format(_Format, (!Utility.IsInfinity(_Value)) ? Utility.ToDisplayCurrencyString(_Value) : "∞");
	}
}
