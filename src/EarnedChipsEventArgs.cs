/*
 * Shows chips the player earned, either as a news-feed row or as a congratulation dialog with one
 * button that opens the chips store. The Reason value switches every text and the icon. GGPLAY
 * gets an "OK" button, an empty subtitle and subtext, and its own icon and news-feed line. All
 * other reasons share the generic chips wording. CreateView always deletes the event before it
 * builds anything.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

public class EarnedChipsEventArgs : ServerEventArgs
{
	public long Amount { get; set; }
	public string Comment { get; set; }
	public TranscationReason Reason { get; set; }

	[XmlIgnore]
	public override ServerEventType Type { get { return ServerEventType.Bonuses; } }

	[XmlIgnore]
	public override int GroupId { get { return 2; } } // Important

	public EarnedChipsEventArgs() { }
	public EarnedChipsEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason)
		: base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
		Reason = _Reason;
	}

	private string Title { get { return Language.Format("NOTIFICATION_BONUS_CHIPS_VALUE", Utility.ToDisplayCurrencyString(Amount, useShortForm: false, isLong: false, separated: true, showThousandSeparators: true, isPoints: false)); } }
	/// <summary>
	/// For reasons other than GGPLAY, the label depends on whether the free-offer view reports
	/// itself open. Subtext reuses it, so the body text names the same label as the button.
	/// </summary>
	private string ButtonText
	{
		get
		{
			switch (Reason)
			{
				case TranscationReason.GGPLAY:
					return Language.Get("GENERAL_OK");
				default:
					return UIFreeItemViewFreeOffer.IsOpened ? Language.Get("WITHDRAW_CHIPS").ToUpperInvariant() : Language.Get("MORE_CHIPS").ToUpperInvariant();
			}
		}
	}
	private string Subtitle
	{
		get
		{
			switch (Reason)
			{
				case TranscationReason.GGPLAY:
					return string.Empty;
				default:
					return Language.Get("NOTIFICATION_EARNED_CHIPS").ToUpperInvariant();
			}
		}
	}
	private string NewsFeedSubtitle
	{
		get
		{
			switch (Reason)
			{
				case TranscationReason.GGPLAY:
					return Language.Get("GGPLAY_YOU_RECEIVE_BONUS");
				default:
					return Language.Get("NOTIFICATION_EARNED_CHIPS");
			}
		}
	}
	/// <summary>
	/// For non-GGPLAY reasons the hint text embeds ButtonText, so both change together.
	/// </summary>
	private string Subtext
	{
		get
		{
			switch (Reason)
			{
				case TranscationReason.GGPLAY:
					return string.Empty;
				default:
					return Language.Format("NOTIFICATION_CHIPS_TEXT", ButtonText);
			}
		}
	}

	/// <summary>
	/// GGPLAY takes a fixed style. Every other reason goes through the atlas manager's
	/// notification-icon prefetch.
	/// </summary>
	private UIStyle Icon
	{
		get
		{
			switch (Reason)
			{
				case TranscationReason.GGPLAY:
					return UIRender.GetStyle("worker_icon_chips_icon");
				default:
					return AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box");
			}
		}
	}


	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		DeleteEvent();

		if (_Style == UIContentStyle.NewsFeed)
		{
			return CreateNewsFeedView(_Group, _Rect, _Index);
		}
		// Any style other than NewsFeed gets the full dialog, not null. The sound plays through
		// the last action.
		return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red,
										 Language.Get("NOTIFICATION_CONGRATULATIONS").ToUpperInvariant(),
										 Subtitle,
										 UIDialogNotificationContent.CreateInnerFrame(Icon, false),
										 UIDialogNotificationContent.CreateTexts(Title, Subtext, true),
									new Func<Action, UIContentButton[]>(_Close =>
									{
										return new UIContentButton[]
									   {
											new UIContentButton
											{
												// The button calls MoreChips for every reason,
												// including GGPLAY, where its label is "OK".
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
	/// Opens the chips store page. The selector picks the first FreeItem in list order; if there is
	/// none, it falls back to the store's default selection.
	/// </summary>
	private void MoreChips()
	{
		MenuStore.Instantiate(UIStore.PageType.Chips,
							  new StoreItem.Select(_Items =>
							  {
								  foreach (StoreItem lItem in _Items)
								  {
									  if (lItem is FreeItem)
									  {
										  return lItem;
									  }
								  }
								  return StoreItem.SelectDefaultItem()(_Items);
							  }),
							  null,
							  false);
	}

	private UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, int _IndexInList)
	{
		return	UINewsFeedUtility.CreateNewsFeedView(_Group,
													 _SuggestedRect,
													 AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", isNewsFeed: true),
													 _View =>
														{
															// The title sits at y 26, 28 high. The subtitle
															// starts 2 below the title's bottom, at 56 if yMax
															// is y plus height.
															var loTitleView = UIText.Create(_View, "text", new Rect(0, 26, _View.RectInLCS.width, 28), Title.ToUpperInvariant(), UIRender.GetStyle("news_feed_item_text"));
															UIText.Create(_View, "text_small", new Rect(0, loTitleView.Rect.yMax + 2, _View.RectInLCS.width, 24), NewsFeedSubtitle, UIRender.GetStyle("news_feed_item_text_small"));
														});
	}
}
