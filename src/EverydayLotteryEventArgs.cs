/*
 * Builds the notification for a daily lottery chip win, either as a magenta dialog or as a compact
 * news-feed row, depending on the style passed to CreateView. Both views share the formatted chip
 * title. The dialog's single button reads RemoteConfig.LotteryUnavailable twice: once for its
 * label in ButtonText and once when pressed in MoreChips, which either opens the lottery dialog or
 * does nothing beyond closing. The event is deleted before either view is built.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Daily lottery win notification; its button leads to the lottery only while remote config allows
/// it.
/// </summary>
public class EverydayLotteryEventArgs : ServerEventArgs
{
	public long Amount { get; set; }
	public string Comment { get; set; }

	/// <summary>
	/// Type is computed from the class, so XmlIgnore keeps it out of the serialized form.
	/// </summary>
	[XmlIgnore]
	public override ServerEventType Type { get { return ServerEventType.Bonuses; } }

	[XmlIgnore]
	public override int GroupId { get { return 2; } } // Important

	/// <summary>
	/// XmlSerializer needs a public parameterless constructor to deserialize this event.
	/// </summary>
	public EverydayLotteryEventArgs() { }
	public EverydayLotteryEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment)
		: base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
	}

	/// <summary>
	/// Amount is formatted in full rather than short form, with thousand separators, and inserted
	/// into the localized template. The dialog uses this title as is, while the news-feed row
	/// upper-cases it.
	/// </summary>
	private string Title { get { return Language.Format("NOTIFICATION_MESSAGE_CHIPS_COUNT", Utility.ToDisplayCurrencyString(Amount, useShortForm: false, isLong: false, separated: true, showThousandSeparators: true, isPoints: false)); } }
	private string ButtonText
	{
		get
		{
			// This must test the same flag as MoreChips, so the OK label matches a button that
			// does nothing.
			return RemoteConfig.LotteryUnavailable ? Language.Get("GENERAL_OK").ToUpperInvariant() : Language.Get("LOTTERY_PLAY_MOTE").ToUpperInvariant();
		}
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		// Deleted before building the view, so the event is consumed for every style.
		DeleteEvent();

		// Only the news-feed style gets the compact row; every other style falls through to the
		// dialog.
		if (_Style == UIContentStyle.NewsFeed)
		{
			return CreateNewsFeedView(_Group, _Rect, _Index);
		}
		return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Magenta,
												Language.Get("NOTIFICATION_BOX_EVERY_DAY_LOTTARY_TITLE").ToUpperInvariant(),
												null,
												UIDialogNotificationContent.CreateInnerFrame(AtlasManager.instance.PrefetchNotificationIcon("notification_lottery_win"), false),
												UIDialogNotificationContent.CreateTexts(Title, Language.Get("MESSAGES_EVENT_EVERY_DAY_LOTTERY_TEXT"), false),
									new Func<Action, UIContentButton[]>(_Close =>
									{
										return new UIContentButton[]
									   {
											new UIContentButton
											{
												Text = ButtonText,
												Delegate = MoreChips,
												Type = UIContentButton.ButtonType.PositiveRadial
											}
									   };
									}),
									UIDialog.BehaviourType.HideIfHidden,
										new Action(() => { SoundManager.instance.PlaySfx2D("Bonus"); }));
	}

	private void MoreChips()
	{
		// When the lottery is unavailable the button only closes the dialog.
		if (!RemoteConfig.LotteryUnavailable)
		{
			UIDialogLottery.Instantiate(true);
		}
	}

	private UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, int _IndexInList)
	{
		return UINewsFeedUtility.CreateNewsFeedView(_Group,
													 _SuggestedRect,
													 AtlasManager.instance.PrefetchNotificationIcon("notification_lottery_win", isNewsFeed: true),
													 _View =>
														{
															var loTitleView = UIText.Create(_View, "text", new Rect(0, 26, _View.RectInLCS.width, 28), Title.ToUpperInvariant(), UIRender.GetStyle("news_feed_item_text"));
															// The small text starts 2 units below the title's
															// bottom edge. The title sits at y 26 with height
															// 28, so it ends at 54 and this line starts at 56.
															UIText.Create(_View, "text_small", new Rect(0, loTitleView.Rect.yMax + 2, _View.RectInLCS.width, 24), Language.Get("MESSAGES_EVENT_EVERY_DAY_LOTTERY_TEXT"), UIRender.GetStyle("news_feed_item_text_small"));
														});
	}
}
