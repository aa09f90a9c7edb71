/*
 * Local news-feed event for a finished marathon bonus day, viewable only in the Table style as a
 * popup notification whose action opens the marathon special dialog.
 */
using System.Xml.Serialization;

using UnityEngine;

using NewsFeed;


public class MarathonBonusDayCompletedEventArgs : LocalEventArgs
{
	public MarathonBonusDayCompletedEventArgs():base(false)
	{}

	public MarathonBonusDayCompletedEventArgs(int _CampID, int _Day, int _Total):base(false)
	{
		CampID	= _CampID;
		Day		= _Day;
		Total	= _Total;
	}

	public int CampID	{ get; set; }
	public int Day		{ get; set; }
	public int Total	{ get; set; }

	/// <summary>
	/// Fixed per class, so it is left out of XML serialization.
	/// </summary>
	[XmlIgnore]
	public override ServerEventType Type				{ get { return ServerEventType.SpecialOffers; } }

	public override bool HasValidView(UIContentStyle _Style)
	{
		return _Style == UIContentStyle.Table;
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _IndexInList = 0)
	{
		if (!HasValidView(_Style))
			return null;

		// DeleteEvent runs before the popup is created, each time a Table view is requested.
		DeleteEvent();

		if (_Style == UIContentStyle.Table)
		{
			return UIPopupNotification.Create(
				 _Group
				,"marathon"
				,_Rect
				,new PopupNotificationConfig()
				{
					EventType            = Type
					,Action              = UIDialogMarathonSpecial.Instantiate
					,BackgroundStyle     = PopupNotificationConfig.SpecialsStyle
					,Icon                = PaymentManager.Instance.GetTableNotificationIcon(SpecialOfferType.MARATHON, Total != 0 ? Total : 7)
					,NameText			 = Language.Get("TABLE_NOTIFICATION_MARATHON_BONUS_CHECK_DAY")
				}
			);
		}

		return null;
	}
}
