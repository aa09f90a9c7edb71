/*
 * Describes a server event in which the player received gold, either bought or as a bonus, and
 * turns it into one of two views. CreateView first calls DeleteEvent, then builds a news feed item
 * for the NewsFeed style or a notification dialog for any other style. Every text, icon and banner
 * color is computed on each read from Reason, so the values passed to the constructor decide the
 * whole view. PURCHASE gets purchase wording, PURCHASE_BONUS and CASINO_BONUS share bonus wording,
 * and any other reason yields empty strings and UIStyle.none.
 */
using System;
using System.Xml.Serialization;

public class BoughtGoldEventArgs : ServerEventArgs
{
	/// <summary>
	/// Parameterless constructor for XmlSerializer, which needs one to create the object before it
	/// sets the public read-write properties from the XML.
	/// </summary>
	public BoughtGoldEventArgs () : base ()
	{
	}

	public BoughtGoldEventArgs (bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason) : base (_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
		Reason = _Reason;
	}

	public long Amount { get; set; }
	
	public string Comment { get; set; }
	
	public TranscationReason Reason { get; set; }

	/// <summary>
	/// Marked XmlIgnore so serialization skips it; the value is fixed by the class rather than
	/// stored, and every event of this kind reports group 1.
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
				// Amount goes to Language.Format as the raw long, with no currency formatting
				// applied first.
				return Language.Format ("NOTIFICATION_PURCHASE_COINS_VALUE", Amount);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return Language.Format ("NOTIFICATION_BONUS_COINS_VALUE", Amount);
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
				return Language.Get ("NOTIFICATION_PURCHASE_COINS");
			case TranscationReason.CASINO_BONUS:
				return Language.Get ("NOTIFICATION_BOX_BONUS_FROM_CASION");
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get ("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_GOLD");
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
				return Language.Get ("NOTIFICATION_PURCHASE_COINS").ToUpperInvariant ();
			// A casino bonus dialog gets no text line under its heading; the amount is shown only
			// through Title in the texts block.
			case TranscationReason.CASINO_BONUS:
				return String.Empty;
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get ("NOTIFICATION_BONUS_COINS").ToUpperInvariant ();
			default:
				return String.Empty;
			}
		}
	}

	private string ButtonText
	{
		get { return Language.Get ("MORE_GOLD").ToUpperInvariant (); }
	}

	private UIStyle IconStyle
	{
		get 
		{
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_purchase_coins", true);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_bonus_coins", true);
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
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_purchase_coins");
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_bonus_coins");
			default:
				return UIStyle.none;
			}
		}
	}
	
	private UIDialogNotificationContent.BannerColor BannerColor
	{
		get 
		{
			// Only CASINO_BONUS is red; PURCHASE, PURCHASE_BONUS and any other reason all fall
			// through to yellow.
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

		// Banner, heading, text and icon all come from Reason. CreateTexts gets Title, the balance
		// text wrapping ButtonText, and true only for the two bonus reasons. The single button
		// runs MoreCoins, and the last callback plays the GotCoins sound.
		return UIDialogNotification.Instantiate (BannerColor, DialogTitle, DialogText, UIDialogNotificationContent.CreateInnerFrame (DialogIconStyle), UIDialogNotificationContent.CreateTexts (Title, Language.Format ("NOTIFICATION_BALANCE_TEXT", ButtonText), Reason == TranscationReason.CASINO_BONUS || Reason == TranscationReason.PURCHASE_BONUS), _Close => new UIContentButton[] { new UIContentButton () { Text = ButtonText, Delegate = MoreCoins, Type = UIContentButton.ButtonType.PositiveRadial } }, UIDialog.BehaviourType.HideIfHidden, () =>
		{
			SoundManager.instance.PlaySfx2D ("GotCoins");
		});
	}

	private void MoreCoins ()
	{
		// The click is logged under the same name the chips event uses, then the coins page of the
		// store opens.
		StatisticManager.LogUIButtonClick ("transaction_store_button");
		MenuStore.Instantiate (UIStore.PageType.Coins);
	}

	private UINode CreateNewsFeedView (UINode _Group, UnityEngine.Rect _SuggestedRect, int _IndexInList)
	{
		return UINewsFeedUtility.CreateNewsFeedView (_Group, _SuggestedRect, IconStyle, _NewsFeedContent =>
		{
			// The header starts at y 26 with height 28, so it ends at 54; the small text below
			// starts 2 lower at 56 and, with height 24, ends at 80. Both span the full content
			// width.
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
