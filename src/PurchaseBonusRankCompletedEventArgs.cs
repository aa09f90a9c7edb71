/*
 * A local event marking a completed purchase-bonus rank, shown only as a special-offers popup over
 * a table. Tapping it opens the purchase bonus dialog, and the event is deleted as soon as a Table
 * view is requested.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class PurchaseBonusRankCompletedEventArgs : LocalEventArgs
{
	public PurchaseBonusRankCompletedEventArgs() : base(false)
	{
	}

	public PurchaseBonusRankCompletedEventArgs(ulong _BonusID, ulong _RankID) : base(false)
	{
		this.PurchaseBonusID = _BonusID;
		this.RankID = _RankID;
	}

	public ulong PurchaseBonusID { get; set; }

	public ulong RankID { get; set; }

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.SpecialOffers;
		}
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		return _Style == UIContentStyle.Table;
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _IndexInList = 0)
	{
		if (!this.HasValidView(_Style))
		{
			return null;
		}
		// Deletion happens only after the style check passes, so requests for other styles leave
		// the event in place.
		this.DeleteEvent(null);
		if (_Style != UIContentStyle.Table)
		{
			return null;
		}
		PopupNotificationConfig notification = new PopupNotificationConfig
		{
			EventType = this.Type,
			Action = delegate
			{
				UIDialogPurchaseBonus.Instantiate();
			},
			BackgroundStyle = PopupNotificationConfig.SpecialsStyle,
			Icon = PaymentManager.Instance.GetTableNotificationIcon(NewsFeed.SpecialOfferType.PURCHASE_BONUS, -1),
			NameText = Language.Get("TABLE_NOTIFICATION_PURCHASE_BONUS", false, null)
		};
		return UIPopupNotification.Create(_Group, "purchase_bonus", _Rect, notification);
	}
}
