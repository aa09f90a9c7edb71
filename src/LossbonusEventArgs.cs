/*
 * Shows a bonus granted after losses, as a news-feed row or a bonus dialog whose button opens the
 * chips store. The dialog has a heading but no subtitle. CreateView deletes the event before
 * building either view.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

public class LossbonusEventArgs : ServerEventArgs
{
	public long Amount { get; set; }
	public string Comment { get; set; }

	[XmlIgnoreAttribute]
	public override ServerEventType Type { get { return ServerEventType.Bonuses; } }

	/// <summary>
	/// Loss bonuses share group 1 with player-help events.
	/// </summary>
	[XmlIgnoreAttribute]
	public override int GroupId { get { return 1; } } // Important

	public LossbonusEventArgs() { }
	public LossbonusEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment)
		: base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
	}

	private string Title { get { return Language.Format("NOTIFICATION_BONUS_CHIPS_VALUE", Utility.ToDisplayCurrencyString(Amount, useShortForm: false, isLong: false, separated: true, showThousandSeparators: true, isPoints: false)); } }
	private string ButtonText { get { return Language.Get("MORE_CHIPS").ToUpperInvariant(); } }

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		DeleteEvent();

		if (_Style == UIContentStyle.NewsFeed)
		{
			return CreateNewsFeedView(_Group, _Rect, _Index);
		}
		// Null is passed as the subtitle, unlike the other bonus dialogs, which set one.
		return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red,
												Language.Get("NOTIFICATION_BONUS").ToUpperInvariant(),
												null,
												UIDialogNotificationContent.CreateInnerFrame(AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box"), false),
												UIDialogNotificationContent.CreateTexts(Title, Language.Format("NOTIFICATION_CHIPS_TEXT", ButtonText), true),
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
										new Action(() => { SoundManager.instance.PlaySfx2D("GotChips"); }));
	}

	/// <summary>
	/// The click is logged before the store opens. Null is passed as the selector, so no item is
	/// chosen here.
	/// </summary>
	private void MoreChips()
	{
		StatisticManager.LogUIButtonClick("transaction_store_button");

		MenuStore.Instantiate(UIStore.PageType.Chips, null, null, false);
	}

	private UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, int _IndexInList)
	{
		return UINewsFeedUtility.CreateNewsFeedView(_Group,
													 _SuggestedRect,
													 AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", isNewsFeed: true),
													 _View =>
														{
															// The subtitle starts 2 below the bottom of the
															// title, which is placed at y 26 and is 28 high.
															var loTitleView = UIText.Create(_View, "text", new Rect(0, 26, _View.RectInLCS.width, 28), Title.ToUpperInvariant(), UIRender.GetStyle("news_feed_item_text"));
															UIText.Create(_View, "text_small", new Rect(0, loTitleView.Rect.yMax + 2, _View.RectInLCS.width, 24), Language.Get("NOTIFICATION_BOX_BONUS_FROM_CASION"), UIRender.GetStyle("news_feed_item_text_small"));
														});
	}
}
