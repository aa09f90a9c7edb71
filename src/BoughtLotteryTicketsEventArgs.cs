/*
 * Describes a server event in which the player received lottery tickets, bought or as a bonus, and
 * builds either a news feed item or a notification dialog for it. Reason picks the wording, icons
 * and banner as in the other purchase events. The dialog's button also depends on two RemoteConfig
 * flags that are read each time the view is built. IsStoreAvailable, ButtonText, the dialog's body
 * text and MoreTickets all branch on LotteryUnavailable and SupportStoreOther, so the button label
 * and the store page it opens follow the same flags.
 */
using System;
using System.Xml.Serialization;

public class BoughtLotteryTicketsEventArgs : ServerEventArgs
{
	/// <summary>
	/// Parameterless constructor for XmlSerializer, which needs one to create the object before it
	/// sets the public read-write properties.
	/// </summary>
	public BoughtLotteryTicketsEventArgs () : base ()
	{
	}

	public BoughtLotteryTicketsEventArgs (bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason) : base (_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
		Reason = _Reason;
	}

	public long Amount { get; set; }
	
	public string Comment { get; set; }
	
	public TranscationReason Reason { get; set; }

	[XmlIgnore]
	public override int GroupId { get { return 1; } }
	
	[XmlIgnore]
	public override ServerEventType Type { get { return ServerEventType.Bonuses; } }

	private bool IsStoreAvailable
	{
		// True only for one flag combination, LotteryUnavailable false with SupportStoreOther
		// true; the other three combinations give false.
		get { return !RemoteConfig.LotteryUnavailable && RemoteConfig.SupportStoreOther; }
	}

	private string Title
	{
		get
		{
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				// The ticket count goes to Language.Format as the raw long; both bonus reasons use
				// the free-tickets key instead.
				return Language.Format ("NOTIFICATION_BOX_COUNT_LOTTERY_TICKETS", Amount);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return Language.Format ("NOTIFICATION_BOX_COUNT_FREE_LOTTERY_TICKETS", Amount);
			default:
				return String.Empty;
			}
		}
	}

	private string NewsFeedText
	{
		get
		{
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				return Language.Get ("NOTIFICATION_PURCHASE_TICKETS");
			case TranscationReason.CASINO_BONUS:
				return Language.Get ("NOTIFICATION_BOX_BONUS_FROM_CASION");
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get ("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_TICKETS");
			default:
				return String.Empty;
			}
		}
	}

	private string DialogTitle
	{
		get
		{
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				return Language.Get ("NOTIFICATION_PURCHASE").ToUpperInvariant ();
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return Language.Get ("NOTIFICATION_BONUS").ToUpperInvariant ();
			default:
				return String.Empty;
			}
		}
	}

	private string DialogText
	{
		get
		{
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				return Language.Get ("NOTIFICATION_PURCHASE_TICKETS").ToUpperInvariant ();
			case TranscationReason.CASINO_BONUS:
				// A casino bonus dialog gets no text line under its heading; Title carries the
				// ticket count.
				return String.Empty;
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get ("NOTIFICATION_BONUS_TICKETS").ToUpperInvariant ();
			default:
				return String.Empty;
			}
		}
	}

	private string ButtonText
	{
		get
		{
			// Three outcomes. With the store available the label offers more tickets. With the
			// lottery off it offers chips. With the lottery on but SupportStoreOther unset it
			// shows the withdraw label. The lottery check can come second because IsStoreAvailable
			// is already false whenever the lottery is off.
			if (IsStoreAvailable)
				return Language.Get ("MORE_LOTTERY_TICKETS").ToUpperInvariant ();
			if (RemoteConfig.LotteryUnavailable)
				return Language.Get ("MORE_CHIPS").ToUpperInvariant ();
			return Language.Get ("WITHDRAW_TICKETS").ToUpperInvariant ();
		}
	}

	private UIStyle IconStyle
	{
		get 
		{
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_purchase_tickets", true);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_bonus_tickets", true);
			default:
				return UIStyle.none;
			}
		}
	}

	private UIStyle DialogIconStyle
	{
		get 
		{
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_purchase_tickets");
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_bonus_tickets");
			default:
				return UIStyle.none;
			}
		}
	}

	private UIDialogNotificationContent.BannerColor BannerColor
	{
		get 
		{
			// Only CASINO_BONUS is red; every other reason, including unknown ones, falls through
			// to magenta.
			if (Reason == TranscationReason.CASINO_BONUS)
				return UIDialogNotificationContent.BannerColor.Red;
			return UIDialogNotificationContent.BannerColor.Magenta;
		}
	}
	
	public override UINode CreateView (
		UINode _Group, UnityEngine.Rect _Rect,
		UIContentStyle _Style,
		int _Index)
	{
		// Called before the style check, so both the news feed and the dialog path go through it.
		DeleteEvent (null);
		
		if (_Style == UIContentStyle.NewsFeed)
			return CreateNewsFeedView (_Group, _Rect, _Index);

		// The body text follows the same flag as ButtonText. With the lottery off it is the
		// balance text, and otherwise it is the withdraw-tickets text, each wrapping the current
		// ButtonText. The button runs MoreTickets, and the last callback plays the GotCoins sound.
		return UIDialogNotification.Instantiate (BannerColor, DialogTitle, DialogText, UIDialogNotificationContent.CreateInnerFrame (DialogIconStyle), UIDialogNotificationContent.CreateTexts (Title, RemoteConfig.LotteryUnavailable ? Language.Format ("NOTIFICATION_BALANCE_TEXT", ButtonText) : Language.Format ("NOTIFICATION_WITHDRAW_TICKETS_TEXT", ButtonText), Reason == TranscationReason.CASINO_BONUS || Reason == TranscationReason.PURCHASE_BONUS), _Close => new UIContentButton[] { new UIContentButton () { Text = ButtonText, Delegate = MoreTickets, Type = UIContentButton.ButtonType.PositiveRadial } }, UIDialog.BehaviourType.HideIfHidden, () =>
		{
			SoundManager.instance.PlaySfx2D ("GotCoins");
		});
	}

	private void MoreTickets ()
	{
		// Follows the first two ButtonText branches: the Other store page when IsStoreAvailable
		// holds, the chips page when the lottery is off.
		if (IsStoreAvailable)
			MenuStore.Instantiate (UIStore.PageType.Other);
		else if (RemoteConfig.LotteryUnavailable)
			MenuStore.Instantiate (UIStore.PageType.Chips);
	}

	private UINode CreateNewsFeedView (UINode _Group, UnityEngine.Rect _SuggestedRect, int _IndexInList)
	{
		return UINewsFeedUtility.CreateNewsFeedView (_Group, _SuggestedRect, IconStyle, _NewsFeedContent =>
		{
			// The header starts at y 26 and ends at 54; the small text starts 2 lower at 56 and
			// ends at 80. Both span the full content width.
			UIText headerText = UIText.Create (
				_NewsFeedContent, "text", new UnityEngine.Rect (0, 26f, _NewsFeedContent.RectInLCS.width, 28f),
				Title.ToUpperInvariant (), UIRender.GetStyle ("news_feed_item_text")
			);
			
			UIText.Create (_NewsFeedContent, "text_small", new UnityEngine.Rect (0, headerText.Rect.yMax + 2f, _NewsFeedContent.RectInLCS.width, 24f),
				NewsFeedText, UIRender.GetStyle ("news_feed_item_text_small")
			);
		}, NotificationButtonStyle: NotificationButtonStyle.GREEN);
	}
}
