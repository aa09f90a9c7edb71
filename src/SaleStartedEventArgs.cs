/*
 * Local event for a started sale that renders only in the Table style as a green popup
 * notification. The popup shows the sale title and a remaining time recomputed from SaleTimeOver
 * on each call, and its action opens the news feed on the Sale section.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

using NewsFeed;


public class SaleStartedEventArgs : LocalEventArgs
{
	/// <summary>
	/// Parameterless form passes false as the offline flag; properties are then set individually.
	/// </summary>
	public SaleStartedEventArgs():base(false)
	{}

	public SaleStartedEventArgs( bool _Offline, string _SaleID, string _Title, DateTime _SaleTimeOver, StoreItem.ItemType _ItemType):base(_Offline)
	{
		SaleID = _SaleID;
		SaleTimeOver = _SaleTimeOver;
		ItemType = _ItemType;
		Title = _Title;
	}

	public string				SaleID			{ get; set; }
	public DateTime				SaleTimeOver	{ get; set; }
	public StoreItem.ItemType	ItemType		{ get; set; }
	public string				Title			{ get; set; }

	[XmlIgnore]
	public override ServerEventType Type					{ get { return ServerEventType.Sale; } }

	public override bool HasValidView(UIContentStyle _Style)
	{
		return _Style == UIContentStyle.Table;
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _IndexInList = 0)
	{
		if (!HasValidView(_Style))
			return null;

		if (_Style == UIContentStyle.Table)
		{
			return UIPopupNotification.Create(
				_Group
				, "notification"
				, _Rect
				, new PopupNotificationConfig()
				  {
					  EventType            = Type
				    , Action               = OpenNewsFeed
				    , BackgroundStyle      = PopupNotificationConfig.GreenStyle
				    , Icon                 = UIRender.GetStyle("news_feed_table_notification_sale")
				    , NameText             = Language.Get("NEWS_FEED_SALE").ToUpperInvariant()
				    , SecondaryText        = (Title ?? string.Empty).ToUpperInvariant()
					, GetTime			   = () => { return SaleTimeOver - DateTime.Now; }
				  }
			);
		}


		return null;
	}

	private void OpenNewsFeed()
	{
		MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, Type);
	}
}
