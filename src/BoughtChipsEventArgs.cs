using System;
using System.Xml.Serialization;

/// <summary>
/// arguments of the event that indicates that the player bought chips.
/// </summary>
public class BoughtChipsEventArgs : ServerEventArgs
{
	/// <summary>
	/// initializes a new instance of the <see cref="BoughtChipsEventArgs"/> class.
	/// not intended to be used for regular instantiation.
	/// </summary>
	public BoughtChipsEventArgs () : base ()
	{
	}

	/// <summary>
	/// initializes a new instance of the <see cref="BoughtChipsEventArgs"/> class.
	/// intended to be used for regular instantiation.
	/// </summary>
	/// <param name='_Offline'>
	/// is <c>true</c> if the event happend during offline period.
	/// </param>
	/// <param name='_Date'>
	/// date of the event.
	/// </param>
	/// <param name='_EventID'>
	/// ID of the event.
	/// </param>
	/// <param name='_Amount'>
	/// <see cref="Amount"/>.
	/// </param>
	/// <param name='_Comment'>
	/// <see cref="Comment"/>.
	/// </param>
	/// <param name='_Reason'>
	/// <see cref="Reason"/>.
	/// </param>
	public BoughtChipsEventArgs (bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason) : base (_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
		Reason = _Reason;
	}

	/// <summary>
	/// Gets or sets the amount of chips the player bought.
	/// </summary>
	/// <value>
	/// The amount of bought chips.
	/// </value>
	public long Amount { get; set; }
	
	/// <summary>
	/// optional comment. can be empty.
	/// </summary>
	/// <value>
	/// The comment.
	/// </value>
	public string Comment { get; set; }
	
	/// <summary>
	/// Gets or sets the reason for getting chips.
	/// </summary>
	/// <value>
	/// The reason.
	/// </value>
	public TranscationReason Reason { get; set; }

	/// <summary>
	/// All four purchase events share group 1 and the Bonuses type; both are excluded from XML
	/// serialization since they are fixed per class.
	/// </summary>
	[XmlIgnore]
	public override int GroupId { get { return 1; } }
	
	/// <summary>
	/// Gets the type.
	/// </summary>
	/// <value>
	/// The type.
	/// </value>
	[XmlIgnore]
	public override ServerEventType Type { get { return ServerEventType.Bonuses; } }

	/// <summary>
	/// Only purchases get a green banner; casino bonuses and any unlisted reason fall back to red.
	/// </summary>
	private UIDialogNotificationContent.BannerColor BannerColor
	{
		get 
		{
			switch (Reason)
			{
			case TranscationReason.CASINO_BONUS:
				return UIDialogNotificationContent.BannerColor.Red;
			case TranscationReason.PURCHASE:
			case TranscationReason.PURCHASE_BONUS:
				return UIDialogNotificationContent.BannerColor.Green;
			default:
				return UIDialogNotificationContent.BannerColor.Red;
			}
		}
	}

	/// <summary>
	/// Amount is shown as a currency string; any reason other than the three handled yields an
	/// empty title.
	/// </summary>
	private string Title
	{
		get
		{
			// The long is cast to double for formatting, so amounts above 2^53 may lose precision
			// in the display.
			string strAmount = Utility.ToDisplayCurrencyString ((double)Amount, false, false, true);
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				return Language.Format ("NOTIFICATION_MESSAGE_CHIPS_COUNT", strAmount);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return Language.Format ("NOTIFICATION_BONUS_CHIPS_VALUE", strAmount);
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
				return Language.Get ("NOTIFICATION_PURCHASE_CHIPS");
			case TranscationReason.CASINO_BONUS:
				return Language.Get ("NOTIFICATION_BOX_BONUS_FROM_CASION");
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get ("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_CHIPS");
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

	/// <summary>
	/// Casino bonuses have no dialog subtitle on purpose; only the title line and the bonus flag
	/// distinguish them.
	/// </summary>
	private string DialogText
	{
		get
		{
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				return Language.Get ("NOTIFICATION_PURCHASE_CHIPS").ToUpperInvariant ();
			case TranscationReason.CASINO_BONUS:
				return String.Empty;
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get ("NOTIFICATION_BONUS_CHIPS").ToUpperInvariant ();
			default:
				return String.Empty;
			}
		}
	}

	private string ButtonText
	{
		get { return Language.Get ("MORE_CHIPS").ToUpperInvariant (); }
	}

	/// <summary>
	/// News feed icons pass true to the prefetch call while dialog icons do not; keep the two
	/// getters separate.
	/// </summary>
	private UIStyle IconStyle
	{
		get 
		{
			switch (Reason)
			{
			case TranscationReason.PURCHASE:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_purchase_chips", true);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_bonus_chips", true);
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
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_purchase_chips");
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon ("notification_bonus_chips");
			default:
				return UIStyle.none;
			}
		}
	}

	/// <summary>
	/// Creates the view of the notification.
	/// </summary>
	/// <returns>
	/// The created subview.
	/// </returns>
	/// <param name='_Group'>
	/// desired parent group.
	/// </param>
	/// <param name='_Rect'>
	/// rect of content.
	/// </param>
	/// <param name='_Style'>
	/// content style.
	/// </param>
	/// <param name='_Index'>
	/// index in gallery.
	/// </param>
	public override UINode CreateView (
		UINode _Group, UnityEngine.Rect _Rect,
		UIContentStyle _Style,
		int _Index)
	{
		// Deleting first means opening the view marks the event as handled for both styles.
		DeleteEvent (null);

		if (_Style == UIContentStyle.NewsFeed)
			return CreateNewsFeedView (_Group, _Rect, _Index);

		// The final flag marks bonus reasons; the sound plays through the callback passed last.
		return UIDialogNotification.Instantiate (BannerColor, DialogTitle, DialogText, UIDialogNotificationContent.CreateInnerFrame (DialogIconStyle), UIDialogNotificationContent.CreateTexts (Title, Language.Format ("NOTIFICATION_CHIPS_TEXT", ButtonText), Reason == TranscationReason.CASINO_BONUS || Reason == TranscationReason.PURCHASE_BONUS), _Close => new UIContentButton[] { new UIContentButton () { Text = ButtonText, Delegate = MoreChips, Type = UIContentButton.ButtonType.PositiveRadial } }, UIDialog.BehaviourType.HideIfHidden, () =>
		{
			SoundManager.instance.PlaySfx2D ("GotChips");
		});
	}

	/// <summary>
	/// shows store page with chips.
	/// </summary>
	private void MoreChips ()
	{
		// Logged under the same button name as the gold store button, so both are counted together
		// in statistics.
		StatisticManager.LogUIButtonClick ("transaction_store_button");
		MenuStore.Instantiate (UIStore.PageType.Chips);
	}

	private UINode CreateNewsFeedView (UINode _Group, UnityEngine.Rect _SuggestedRect, int _IndexInList)
	{
		return UINewsFeedUtility.CreateNewsFeedView (_Group, _SuggestedRect, IconStyle, _NewsFeedContent =>
		{
			// The header sits 26 units down and is 28 tall; the small text starts 2 below it, e.g.
			// at 56 and 24 tall.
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
