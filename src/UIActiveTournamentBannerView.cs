/*
 * Builds a news-feed banner for a running tournament, top to bottom: an upper-cased title and
 * description, an optional content area filled by the caller, a label above a countdown clock, and
 * a centred play button. The static Create overloads make the node and then call the protected
 * virtual Create. Subclasses can reuse that layout and override CreateButton and GetAboveTimerText
 * to change the button or the label text.
 */
using System;
using UnityEngine;

public class UIActiveTournamentBannerView : UINode
{
	public static UIActiveTournamentBannerView Create(UINode _Parent, string _ID, Rect _Rect, string _Title, string _Description, TournamentInfo _Tournament, Action _PlayAction)
	{
		return Create(_Parent, _ID, _Rect, _Title, _Description, null, _Tournament, _PlayAction);
	}

	public static UIActiveTournamentBannerView Create(UINode _Parent, string _ID, Rect _Rect, string _Title, string _Description, Action<UINode, Rect> _Content, TournamentInfo _Tournament, Action _PlayAction)
	{
		var view = CreateObject<UIActiveTournamentBannerView>(_Parent, _ID);
		view.Create(_Rect, _Title, _Description, _Content, _Tournament, _PlayAction);
		return view;
	}

	protected virtual void Create(Rect _Rect, string _Title, string _Description, Action<UINode, Rect> _Content, TournamentInfo _Tournament, Action _PlayAction)
	{
		base.Create(_Rect);
		
		// y is the top of the timer block, 175 units above the bottom, and the content area, label
		// and clock are placed relative to it. For example, a height of 500 gives y = 325, so the
		// content runs from 112 to 325 and the clock starts at 350.
		float y = RectInLCS.height - 175f;
		
		UIText.Create(this, "label_caption", new Rect(0f, 28f, RectInLCS.width, 56f), _Title.ToUpperInvariant(), UIRender.GetStyle("news_feed_tournaments_weekly_title"));
		UIText.Create(this, "label_short_descr", new Rect(0f, 84f, RectInLCS.width, 69f), _Description.ToUpperInvariant(), UIRender.GetStyle("tournaments_newsfeed_banner_short_descr"));
		
		if (_Content != null)
		{
			float top = 112f;
			_Content(this, new Rect(0f, top, RectInLCS.width, y - top));
		}
		
		// The clock is handed delegates, not values. It reads the tournament's current
		// TimeToFinish and IsFinishedSoon whenever it evaluates them, and the last delegate
		// ignores its argument.
		UIClock.Create(this, "timer", new Rect(0f, y + 20f + 5f, RectInLCS.width, 50f), new UISize(25f, 50f), () => _Tournament.TimeToFinish, UIRender.GetStyle("tournaments_banner_days_left_news_feed"), "DAYS_LEFT", UIRender.GetStyle("timer_dots"), UIRender.GetStyle("timer_digits"), X => _Tournament.IsFinishedSoon);
		
		UIText.Create(this, "label_timer_descr", new Rect(0f, y, RectInLCS.width, 20f), GetAboveTimerText(), UIRender.GetStyle("tournaments_weekly_time_remains_news_feed"));
		
		// The button is 272 wide, centred horizontally, with its bottom edge 37 units above the
		// banner's bottom.
		CreateButton(this, new Rect(RectInLCS.center.x - 136f, RectInLCS.height - 48f - 37f, 272f, 48f), _PlayAction, Language.Get("NOTIFICATION_MESSAGE_PLAY").ToUpperInvariant());
	}
	
	protected virtual void CreateButton(UINode _Group, Rect _Rect, Action _PlayAction, string _Text)
	{
		UIButton.Create(_Group, "button", _Rect, true, false, false, _Text,
						UIRender.GetStyle("tournaments_window_button_play"), _PlayAction, UIButtonHoverModificator.AppearingEffect);
	}
	
	protected virtual string GetAboveTimerText()
	{
		return Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS").ToUpperInvariant();
	}
}
