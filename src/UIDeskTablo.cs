using UnityEngine;

/// <summary>
/// Table sign showing the title and the minimum and maximum bet limits over a stretched background.
/// </summary>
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
		string text = Language.Get("GAME_BETDESK_TITLE");
		UISize uISize = (UISize)_TextStyle.CalcSize(text, RectInLCS.width - 60f);
		// Title is centred vertically in a 68-unit band starting at y 72.
		UIText.Create(this, "bet_label", new Rect(30f, 72f + (68f - uISize.height) * 0.5f, RectInLCS.width - 60f, uISize.height), text, _TextStyle);
		string text2 = Format("GAME_BETDESK_MIN_PARAMS", _MinBet);
		string text3 = Format("GAME_BETDESK_MAX_PARAMS", _MaxBet);
		UISize uISize2 = (UISize)_TextStyle.CalcSize(text2, RectInLCS.width - 60f);
		// Spreads the two limit lines over a 130-unit band from y 142: with lines 25 high the gap
		// is (130 - 50) / 3 = 26.67, placed above the first line. Both lines use the min text's
		// measured height.
		float num = (130f - uISize2.height * 2f) / 3f;
		UIText.Create(this, "min_bet", new Rect(0f, 142f + num, RectInLCS.width - 10f, uISize2.height), text2, _TextStyle);
		UIText.Create(this, "max_bet", new Rect(0f, 142f + num + uISize2.height, RectInLCS.width - 10f, uISize2.height), text3, _TextStyle);
	}

	private static string Format(string _Format, double _Value)
	{
		// Infinite limits, such as no maximum, show as "∞" rather than a number.
		return Language.Format(_Format, (!Utility.IsInfinity(_Value)) ? Utility.ToDisplayCurrencyString(_Value) : "∞");
	}
}
