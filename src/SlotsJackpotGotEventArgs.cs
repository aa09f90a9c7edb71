/*
 * Server notification that the player won a slots jackpot, carrying the amount, slot type and
 * category id as settable properties. The get-only members are marked XmlIgnore. CreateView builds
 * a popup for the table style or an entry for the news feed, each showing the jackpot icon and the
 * formatted amount, and returns null for any other style. HasValidView reports true only for those
 * two styles when the slot type and the category can both be resolved.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class SlotsJackpotGotEventArgs : ServerEventArgs
{
	public long Amount
	{
		get;
		set;
	}

	public string CategoryID
	{
		get;
		set;
	}

	public SlotsType SlotsType
	{
		get;
		set;
	}

	[XmlIgnore]
	private string SlotsName
	{
		get
		{
			return SlotsUtils.GetSlotsNameByType(this.SlotsType);
		}
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			// This type is also used as the popup's EventType and as the filter for the signals
			// page opened from it.
			return ServerEventType.Bonuses;
		}
	}

	[XmlIgnore]
	public override int GroupId
	{
		get
		{
			return 1;
		}
	}

	/// <summary>
	/// XmlSerializer needs a public parameterless constructor to rebuild the event.
	/// </summary>
	public SlotsJackpotGotEventArgs()
	{
	}

	public SlotsJackpotGotEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, SlotsType _SlotsType, string _CategoryID) : base(_Offline, _Date, _EventID)
	{
		this.Amount = _Amount;
		this.SlotsType = _SlotsType;
		this.CategoryID = _CategoryID;
	}

	public override UINode CreateView(UINode _Group, Rect _SuggestedRect, UIContentStyle _Style, int _Index)
	{
		// DeleteEvent runs on every call, whatever the style, including styles that return null.
		base.DeleteEvent(null);
		switch (_Style)
		{
			case UIContentStyle.Table:
			{
				// Tapping the popup opens the news-feed signals page filtered to bonuses.
				return UIPopupNotification.Create(_Group, "notification", _SuggestedRect, new PopupNotificationConfig()
				{
					EventType = this.Type,
					Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Bonuses),
					BackgroundStyle = PopupNotificationConfig.BlueStyle,
					Icon = UIRender.GetStyle("slots_jackpot_got_icon"),
					NameText = Utility.ToDisplayCurrencyString((double)this.Amount, true, false, false, true, false),
					SecondaryText = Language.Format("SLOTS_JACKPOT_NOTIFICATION_TABLE", new object[] { this.SlotsName })
				});
			}
			case UIContentStyle.NewsFeed:
			{
				return UINewsFeedUtility.CreateNewsFeedView(_Group, _SuggestedRect, UIRender.GetStyle("slots_jackpot_got_icon"), (UINode _Content) => {
					UIText uIText = UIText.Create(_Content, "text", new Rect(0f, 26f, _Content.RectInLCS.width, 28f), Language.Format("DIALOG_EARNED_CHIPS_AMOUNT", new object[] { Utility.ToDisplayCurrencyString((double)this.Amount, true, false, false, true, false) }), UIRender.GetStyle("news_feed_item_text"), false);
					// Looks the category up again by CategoryID and uses the result without a null
					// check; HasValidView checks that this lookup is non-null.
					UIText.Create(_Content, "text_small", new Rect(0f, uIText.Rect.yMax + 2f, _Content.RectInLCS.width, 24f), Language.Format("SLOTS_JACKPOT_NOTIFICATION", new object[] { this.SlotsName, DeskCategoriesGroup.Slots.GetCategoryByID(this.CategoryID).BetsString() }), UIRender.GetStyle("news_feed_item_text_small"), false);
				}, null, null, null, NotificationButtonStyle.GREEN);
			}
			default:
			{
				return null;
			}
		}
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		// Valid only for NewsFeed or Table, a defined SlotsType other than INVALID, and a known
		// category that has a Buyin.
		if ((_Style == UIContentStyle.NewsFeed || _Style == UIContentStyle.Table) && Enum.IsDefined(typeof(SlotsType), this.SlotsType) && this.SlotsType != SlotsType.INVALID && DeskCategoriesGroup.Slots != null && DeskCategoriesGroup.Slots.GetCategoryByID(this.CategoryID) != null && DeskCategoriesGroup.Slots.GetCategoryByID(this.CategoryID).Buyin != null)
		{
			return true;
		}
		return false;
	}
}
