/*
 * Shows a lobby banner for one special offer, with a title, an icon, a countdown and a play
 * button, and reports clicks and expiry through StatisticManager. Create lays out the children and
 * then registers the banner with the statistics watchers, and DoDestroy unregisters it. m_Type
 * drives every per-offer lookup: the title, icon, timer source, click target, and the ID, name and
 * finish time sent with each stats event. The banner area and the play button share one action,
 * which runs the close callback, opens the offer dialog and logs an area click. The frame's close
 * button runs the close callback and logs a close click.
 */
using System;
using UnityEngine;

public class UISpecialOfferBanner : UINode, AdvertisingManager.IBanner
{
	private NewsFeed.SpecialOfferType m_Type;

	public static UISpecialOfferBanner Create(UINode _Group, string _ID, Rect _Rect, NewsFeed.SpecialOfferType _OfferType, Action _Close)
	{
		UISpecialOfferBanner uISpecialOfferBanner = UITools.CreateObject<UISpecialOfferBanner>(_Group, _ID);
		uISpecialOfferBanner.Create(_Rect, _OfferType, _Close);
		return uISpecialOfferBanner;
	}

	public UINode BannerNode
	{
		get
		{
			return this;
		}
	}

	/// <summary>
	/// Always true, so the banner counts as ready as soon as it is created.
	/// </summary>
	public bool IsLoaded
	{
		get
		{
			return true;
		}
	}

	public void OnWatched()
	{
		LogBannerStats(BannerStatsEventType.TIME_FINISHED);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// This undoes the registration made at the end of Create.
		StatisticManager.instance.UnregisterBannerFromStatisticWatchers(this);
	}

	private void Create(Rect _Rect, NewsFeed.SpecialOfferType _OfferType, Action _Close)
	{
		base.Create(_Rect);
		m_Type = _OfferType;
		UIImage.Create(this, "back", RectInLCS, UIRender.GetStyle("news_feed_offer_banner_background"), false);
		// The icon gets the height left after 259 is reserved for the caption, timer and button,
		// capped at the width minus 20. For example, a 400x500 rect gives min(241, 380) = 241.
		float iconSize = RectInLCS.height - 259f;
		iconSize = Mathf.Min(iconSize, RectInLCS.width - 20f);
		// The shine is 464x168 and centred, and its top sits 141 above the icon's bottom, so it
		// covers the icon's lower edge and reaches 27 below it.
		UIImage.Create(this, "shine", new Rect(RectInLCS.center.x - 232f, RectInLCS.yMin + 108f + iconSize - 141f, 464f, 168f), UIRender.GetStyle("news_feed_offer_banner_highlight"), false);
		float width = RectInLCS.width;
		UIText.Create(this, "label_caption", new Rect(RectInLCS.center.x - width / 2f, 25f, width, 80f), GetTitle(), UIRender.GetStyle("specials_personal_offer_banner_title"));
		UIImage.Create(this, "icon", new Rect(RectInLCS.center.x - iconSize / 2f, RectInLCS.yMin + 108f, iconSize, iconSize), GetIcon());
		CreatePlayButton(this, delegate
		{
			if (_Close != null)
			{
				_Close();
			}
			OnButtonClicked();
		});
		// The frame style depends on whether a close callback was given, and the same style sets
		// both the frame's padding and where the close button goes.
		UIStyle windowFrameStyle = UIUtils.GetWindowFrameStyle(_Close != null);
		UIFrame.Create(this, "frame", windowFrameStyle.AddPaddingToRect(RectInLCS), windowFrameStyle);
		UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, windowFrameStyle, delegate
		{
			if (_Close != null)
			{
				_Close();
			}
			LogBannerStats(BannerStatsEventType.CLOSE_BTN_CLICKED);
		});
		StatisticManager.instance.RegisterBannerInStatisticWatchers(this);
	}

	private UIStyle GetIcon()
	{
		// The day count is used only for a marathon whose bonus exists; in every other case -1 is
		// passed.
		int numDays = ((m_Type != NewsFeed.SpecialOfferType.MARATHON || PaymentManager.Instance.MarathonBonus == null) ? (-1) : PaymentManager.Instance.MarathonBonus.Days.Count);
		return PaymentManager.Instance.GetIcon(m_Type, numDays);
	}

	private string GetTitle()
	{
		switch (m_Type)
		{
		case NewsFeed.SpecialOfferType.PERSONAL_OFFER:
			return Language.Get("BANNER_PURCHASE_BONUS_TITLE");
		case NewsFeed.SpecialOfferType.MARATHON:
		{
			int dayCount = ((PaymentManager.Instance != null && PaymentManager.Instance.MarathonBonus != null) ? PaymentManager.Instance.MarathonBonus.Days.Count : 0);
			// The lookup key has the day count appended, for example
			// NEWS_FEED_MARATHON_BONUS_TITLE_7 for seven days. The generic marathon title is
			// passed as a further argument, and a missing manager or bonus gives a count of 0.
			return Language.Get("NEWS_FEED_MARATHON_BONUS_TITLE_" + dayCount, true, Language.Get("NEWS_FEED_MARATHON_BONUS_TITLE"));
		}
		case NewsFeed.SpecialOfferType.PURCHASE_BONUS:
			return Language.Get("NEWS_FEED_PURCHASE_BONUS_TITLE");
		default:
			return null;
		}
	}

	/// <summary>
	/// Returns a delegate rather than a value, so the remaining time is worked out again from
	/// DateTime.Now on each call. The delegate yields zero when the manager or the offer is
	/// missing. Personal offers read a Timeout instead of subtracting from a finish time, and
	/// unknown types get a null delegate.
	/// </summary>
	private Func<TimeSpan> GetTime()
	{
		switch (m_Type)
		{
		case NewsFeed.SpecialOfferType.PERSONAL_OFFER:
			return () => (!(PaymentManager.Instance != null) || PaymentManager.Instance.PersonalOffer == null) ? TimeSpan.Zero : PaymentManager.Instance.PersonalOffer.Timeout;
		case NewsFeed.SpecialOfferType.MARATHON:
			return () => (!(PaymentManager.Instance != null) || PaymentManager.Instance.MarathonBonus == null) ? TimeSpan.Zero : (PaymentManager.Instance.MarathonBonus.FinishTime - DateTime.Now);
		case NewsFeed.SpecialOfferType.PURCHASE_BONUS:
			return () => (!(PaymentManager.Instance != null) || PaymentManager.Instance.PurchaseBonus == null) ? TimeSpan.Zero : (PaymentManager.Instance.PurchaseBonus.FinishTime - DateTime.Now);
		default:
			return null;
		}
	}

	/// <summary>
	/// A personal offer opens its dialog through PaymentManager.Request, with the dialog's
	/// Instantiate as the callback. Marathon and purchase bonus dialogs open directly, and any
	/// other type does nothing.
	/// </summary>
	private void OnButtonClicked()
	{
		switch (m_Type)
		{
		case NewsFeed.SpecialOfferType.PERSONAL_OFFER:
			PaymentManager.Instance.Request(UIDialogPersonalOffer.Instantiate);
			break;
		case NewsFeed.SpecialOfferType.MARATHON:
			UIDialogMarathonSpecial.Instantiate();
			break;
		case NewsFeed.SpecialOfferType.PURCHASE_BONUS:
			UIDialogPurchaseBonus.Instantiate();
			break;
		}
	}

	private void CreatePlayButton(UINode _Parent, Action _Action)
	{
		Rect rectInLCS = _Parent.RectInLCS;
		float timerWidth = rectInLCS.width - 95f;
		// The 24-high caption sits right above the 50-high clock, whose top is 125 above the
		// bottom. This leaves room below for the 52-high play button at yMax - 64.
		UIText.Create(_Parent, "timer_label", new Rect(rectInLCS.center.x - timerWidth / 2f, rectInLCS.yMax - 24f - 50f - 75f, timerWidth, 24f), (m_Type != NewsFeed.SpecialOfferType.MARATHON) ? Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS").ToUpperInvariant() : Language.Get("NEWS_FEED_MARATHON_BONUS_TIMER_TITLE"), UIRender.GetStyle("special_banner_time"));
		UIClock.Create(_Parent, "timer", new Rect(rectInLCS.center.x - timerWidth / 2f, rectInLCS.yMax - 50f - 75f, timerWidth, 50f), new UISize(25f, 50f), GetTime(), UIRender.GetStyle("collection_days_expired_label"), null, null, null, UIClock.THREE_DAYS_TIMER);
		Action action = delegate
		{
			if (_Action != null)
			{
				_Action();
			}
			LogBannerStats(BannerStatsEventType.AREA_BTN_CLICKED);
		};
		// An invisible button covering the whole banner, so a click anywhere runs the same action
		// as the play button.
		UIButton.Create(_Parent, "global_button", RectInLCS, string.Empty, UIStyle.none, action);
		// On non-HD screens narrower than 1062, an inset of 16 shrinks the 280-wide button to 248
		// and moves its left edge 16 to the right, so it stays centred.
		float inset = ((UICamera.width < 1062f && !AppConfig.IS_HD) ? 16 : 0);
		UIButton.Create(_Parent, "button_play", new Rect(_Parent.RectInLCS.center.x - 140f + inset, _Parent.RectInLCS.yMax - 64f, 280f - 2f * inset, 52f), true, false, false, Language.Get("DAILY_QUESTS_DIALOG_BUTTON_JUMP").ToUpperInvariant(), null, UIRender.GetStyle("tournaments_window_button_play"), action, UIButtonHoverModificator.AppearingEffect);
	}

	private void LogBannerStats(BannerStatsEventType _Type)
	{
		// Every event is reported for the "lobby_center" placement, with the offer's ID and name
		// and its finish time converted to Unix milliseconds.
		StatisticManager.LogBannerStats(_Type, "lobby_center", GetBannerID(), GetBannerName(), -1.0, string.Empty, BannerEventState.ACTIVE, Utility.ConvertToUnixMilliTimeStamp(GetBannerFinishTime()));
	}

	/// <summary>
	/// Personal offers fall through to the default case, so their ID is always empty.
	/// </summary>
	private string GetBannerID()
	{
		if (PaymentManager.Instance == null)
		{
			return string.Empty;
		}
		switch (m_Type)
		{
		case NewsFeed.SpecialOfferType.MARATHON:
			return (PaymentManager.Instance.MarathonBonus != null) ? PaymentManager.Instance.MarathonBonus.ID.ToString() : string.Empty;
		case NewsFeed.SpecialOfferType.PURCHASE_BONUS:
			return (PaymentManager.Instance.PurchaseBonus != null) ? PaymentManager.Instance.PurchaseBonus.ID.ToString() : string.Empty;
		default:
			return string.Empty;
		}
	}

	private string GetBannerName()
	{
		if (PaymentManager.Instance == null)
		{
			return string.Empty;
		}
		switch (m_Type)
		{
		case NewsFeed.SpecialOfferType.MARATHON:
			return "special_offer_marathon";
		case NewsFeed.SpecialOfferType.PERSONAL_OFFER:
			return "special_offer_special_packs";
		case NewsFeed.SpecialOfferType.PURCHASE_BONUS:
			return "special_offer_purchase_bonus";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Falls back to DateTime.Now when the manager or the offer is missing, so the stats get the
	/// current time as the finish time.
	/// </summary>
	private DateTime GetBannerFinishTime()
	{
		if (PaymentManager.Instance == null)
		{
			return DateTime.Now;
		}
		switch (m_Type)
		{
		case NewsFeed.SpecialOfferType.PERSONAL_OFFER:
			return (PaymentManager.Instance.PersonalOffer != null) ? PaymentManager.Instance.PersonalOffer.FinishTime : DateTime.Now;
		case NewsFeed.SpecialOfferType.MARATHON:
			return (PaymentManager.Instance.MarathonBonus != null) ? PaymentManager.Instance.MarathonBonus.FinishTime : DateTime.Now;
		case NewsFeed.SpecialOfferType.PURCHASE_BONUS:
			return (PaymentManager.Instance.PurchaseBonus != null) ? PaymentManager.Instance.PurchaseBonus.FinishTime : DateTime.Now;
		default:
			return DateTime.Now;
		}
	}
}
