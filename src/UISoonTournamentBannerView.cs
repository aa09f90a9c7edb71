using System;
using UnityEngine;

/// <summary>
/// Banner for a tournament that has not started yet: title, description, the countdown to its
/// start with a caption above and below, and a button to the last tournament's results when
/// there is one.
/// </summary>
public class UISoonTournamentBannerView : UINode
{
	public static UISoonTournamentBannerView Create(UINode _Parent, string _ID, Rect _Rect, string _Title, string _Description, TournamentInfo _Tournament, Action _OnPrevious = null)
	{
		var view = CreateObject<UISoonTournamentBannerView>(_Parent, _ID);
		view.Create(_Rect, _Title, _Description, _Tournament, _OnPrevious);
		return view;
	}

	protected virtual void Create(Rect _Rect, string _Title, string _Description, TournamentInfo _Tournament, Action _OnPrevious)
	{
		base.Create(_Rect);

		// The timer block sits 175 units above the bottom, as on the banner of a running tournament.
		float y = RectInLCS.height - 175f;

		UIText.Create(this, "label_caption", new Rect(0f, 28f, RectInLCS.width, 56f), _Title.ToUpperInvariant(), UIRender.GetStyle("news_feed_tournaments_weekly_title"));
		UIText.Create(this, "label_short_descr", new Rect(0f, 84f, RectInLCS.width, 69f), _Description.ToUpperInvariant(), UIRender.GetStyle("tournaments_newsfeed_banner_short_descr"));

		UIText.Create(this, "label_timer_descr", new Rect(0f, y, RectInLCS.width, 20f), GetAboveTimerText(), UIRender.GetStyle("tournaments_weekly_time_remains_news_feed"));
		// The countdown reads TimeToStart on each refresh, so it runs without rebuilding the banner.
		UIClock.Create(this, "timer", new Rect(0f, y + 25f, RectInLCS.width, 50f), new UISize(25f, 50f), () => _Tournament.TimeToStart, UIRender.GetStyle("tournaments_banner_days_left_news_feed"), "DAYS_LEFT", UIRender.GetStyle("timer_dots"), UIRender.GetStyle("timer_digits"), X => _Tournament.IsSoon);
		UIText.Create(this, "label_timer_below", new Rect(0f, y + 80f, RectInLCS.width, 20f), GetBelowTimerText(), UIRender.GetStyle("tournaments_weekly_time_remains_news_feed"));

		if (_OnPrevious != null)
		{
			UIButton.Create(this, "button_previous", new Rect(RectInLCS.center.x - 136f, RectInLCS.height - 48f - 37f, 272f, 48f),
				Language.Get("TOURNAMENTS_PREVIOUS_RESULTS").ToUpperInvariant(), UIRender.GetStyle("tournaments_window_button_play"), _OnPrevious,
				UIButtonHoverModificator.AppearingEffect);
		}
	}

	protected virtual string GetAboveTimerText()
	{
		return Language.Get("TOURNAMENTS_START_IN").ToUpperInvariant();
	}

	/// <summary>
	/// Nothing below the timer unless a subclass says more.
	/// </summary>
	protected virtual string GetBelowTimerText()
	{
		return string.Empty;
	}
}
