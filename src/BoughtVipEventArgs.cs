/*
 * Describes a server event in which the player received VIP, either bought or as a bonus, and
 * builds either a news feed item or a notification dialog for it. CreateView first calls
 * DeleteEvent, then branches on the content style. All display texts, icons and the banner color
 * are computed on each read from Reason. PURCHASE gets purchase wording, PURCHASE_BONUS and
 * CASINO_BONUS share bonus wording, and other reasons give empty strings and UIStyle.none. The
 * dialog's single button leads to the VIP page of the store.
 */
using System;
using System.Xml.Serialization;

public class BoughtVipEventArgs : ServerEventArgs
{
	/// <summary>
	/// Parameterless constructor for XmlSerializer, which needs one to create the object before it
	/// sets the public read-write properties.
	/// </summary>
	public BoughtVipEventArgs () : base ()
	{
	}

	public BoughtVipEventArgs (bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason) : base (_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
		Reason = _Reason;
	}

	public long Amount { get; set; }
	
	public string Comment { get; set; }
	
	public TranscationReason Reason { get; set; }

	/// <summary>
	/// Marked XmlIgnore so serialization skips these computed values; every event of this kind
	/// reports group 1 and type Bonuses.
	/// </summary>
	[XmlIgnore]
	public override int GroupId { get { return 1; } }
	
	[XmlIgnore]
	public override ServerEventType Type { get { return ServerEventType.Bonuses; } }

	private string Title
	{
		get
		{
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				// Amount goes to Language.Format as the raw long; both bonus reasons use the bonus
				// key instead.
				return Language.Format ("NOTIFICATION_PURCHASE_VIP_VALUE", Amount);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return Language.Format ("NOTIFICATION_BONUS_VIP_VALUE", Amount);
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
				return Language.Get ("NOTIFICATION_PURCHASE_VIP");
			case TranscationReason.CASINO_BONUS:
				return Language.Get ("NOTIFICATION_BOX_BONUS_FROM_CASION");
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get ("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_VIP");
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
				return Language.Get ("NOTIFICATION_PURCHASE_VIP").ToUpperInvariant ();
			case TranscationReason.CASINO_BONUS:
				// A casino bonus dialog gets no text line under its heading; Title carries the
				// amount.
				return String.Empty;
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get ("NOTIFICATION_BONUS_VIP").ToUpperInvariant ();
			default:
				return String.Empty;
			}
		}
	}

	private string ButtonText
	{
		get { return Language.Get ("MORE_VIP").ToUpperInvariant (); }
	}

	private UIStyle IconStyle
	{
		get 
		{
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_purchase_vip", true);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_bonus_vip", true);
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
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_purchase_vip");
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_bonus_vip");
			default:
				return UIStyle.none;
			}
		}
	}

	private UIDialogNotificationContent.BannerColor BannerColor
	{
		get 
		{
			// Only CASINO_BONUS is red; PURCHASE, PURCHASE_BONUS and any other reason fall through
			// to yellow.
			if (Reason == TranscationReason.CASINO_BONUS)
				return UIDialogNotificationContent.BannerColor.Red;
			return UIDialogNotificationContent.BannerColor.Yellow;
		}
	}
	
	public override UINode CreateView (
		UINode _Group, UnityEngine.Rect _Rect,
		UIContentStyle _Style,
		int _Index)
	{
		// Called before the style check, so both the news feed path and the dialog path go through
		// it.
		DeleteEvent (null);
		if (_Style == UIContentStyle.NewsFeed)
			return CreateNewsFeedView (_Group, _Rect, _Index);

		// Heading, text and icon come from Reason. CreateTexts gets Title, the VIP text wrapping
		// ButtonText, and true only for the two bonus reasons.
		return UIDialogNotification.Instantiate (BannerColor, DialogTitle, DialogText, UIDialogNotificationContent.CreateInnerFrame (DialogIconStyle),
			UIDialogNotificationContent.CreateTexts (Title, Language.Format ("NOTIFICATION_VIP_TEXT", ButtonText),
				Reason == TranscationReason.CASINO_BONUS || Reason == TranscationReason.PURCHASE_BONUS),
			_Close => new UIContentButton[] { new UIContentButton () { Text = ButtonText, Delegate = MoreVip, Type = UIContentButton.ButtonType.PositiveRadial } },
			UIDialog.BehaviourType.HideIfHidden,
			() =>
			{
				// The last callback passed to Instantiate plays the GotChips sound.
				SoundManager.instance.PlaySfx2D ("GotChips");
			}
		);
	}

	private void MoreVip ()
	{
		// Opens the Vip page of the store directly, with no click logged first.
		MenuStore.Instantiate (UIStore.PageType.Vip);
	}

	private UINode CreateNewsFeedView (UINode _Group, UnityEngine.Rect _SuggestedRect, int _IndexInList)
	{
		return UINewsFeedUtility.CreateNewsFeedView (_Group, _SuggestedRect, IconStyle, _NewsFeedContent =>
		{
			// The header starts at y 26 with height 28 and ends at 54; the small text starts 2
			// lower at 56 and, with height 24, ends at 80. Both span the full content width.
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
