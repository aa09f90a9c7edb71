/*
 * Shows a help bonus that counts how many of a limited number of help grants have been used. It
 * appears as a news-feed row or as a dialog whose button opens the chips store. Before opening the
 * store, the button derives a target amount from the buy-ins of the open tables and preselects a
 * store item near that amount. CreateView deletes the event before building either view.
 */
using System;

using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class PlayerHelpEventArgs : ServerEventArgs
{
	public int Count { get; set; }
	public int MaxCount { get; set; }
	public string Comment { get; set; }
	/// <summary>
	/// Amount is a double here, where the other bonus events use long.
	/// </summary>
	public double Amount { get; set; }

	[XmlIgnoreAttribute]
	public override ServerEventType Type { get { return ServerEventType.Bonuses; } }

	[XmlIgnoreAttribute]
	public override int GroupId { get { return 1; } } // Important

	public PlayerHelpEventArgs() { }
	public PlayerHelpEventArgs(bool _Offline, DateTime _Date, ulong _EventID, int _Count, int _MaxCount, string _Comment, double _Amount)
		: base(_Offline, _Date, _EventID)
	{
		Count = _Count;
		MaxCount = _MaxCount;
		Comment = _Comment;
		Amount = _Amount;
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
		return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red,
												Language.Format("NOTIFICATION_PLAYER_HELP", Count, MaxCount).ToUpperInvariant(),
												Language.Get("NOTIFICATION_PLAYER_HELP_SUBTITLE").ToUpperInvariant(),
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
	/// Finds the largest MaxBuyin among table views that are neither tutorial nor tournament. A
	/// table is skipped if its session, table or buy-in is null. If none qualify, the value stays
	/// -1 and the store uses its default selection. Otherwise the target is five times that buy-in:
	/// for example, a 2000 max buy-in asks for about 10000.
	/// </summary>
	private void MoreChips()
	{
		long loAmount = -1;
		foreach (Table lTable in TableManager.Instance.GetTableViews(_Predicate: _Element => !_Element.IsTutorial && !_Element.IsTournament))
		{
			if (lTable.Session != null && lTable.Session.Table != null && lTable.Session.Table.Buyin != null && loAmount < lTable.Session.Table.Buyin.MaxBuyin)
				loAmount = lTable.Session.Table.Buyin.MaxBuyin;
		}

		MenuStore.Instantiate(UIStore.PageType.Chips,
							  loAmount < 0 ? StoreItem.SelectDefaultItem() : new StoreItem.Select(x => SelectElementInStore(x, 5 * loAmount)),
							  null,
							  false);
	}

	/// <summary>
	/// Walks the items in list order and returns the first non-free item whose Amount exceeds the
	/// target, or the last item if none does. For example, with items [Free, 5000, 12000, 50000]
	/// and a target of 10000, it skips past 5000 and returns 12000. An empty list returns null.
	/// </summary>
	StoreItem SelectElementInStore(List<StoreItem> _Items, long _Amount)
	{
		var loSelectedElement = default(StoreItem);
		foreach (StoreItem lElement in _Items)
		{
			loSelectedElement = lElement;
			if (lElement is FreeItem)
			{
				// Find always searches from the start of the list, so this tests the first
				// non-free item, not the one after this free item. The free item is kept when
				// there is no non-free item or that item already exceeds the target.
				var loNext = _Items.Find(t => !(t is FreeItem));
				if (loNext == null || loNext.Amount > _Amount)
				{
					break;
				}
			}
			else if (lElement.Amount > _Amount)
			{
				break;
			}
		}
		return loSelectedElement;
	}

	private UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, int _IndexInList)
	{
		return UINewsFeedUtility.CreateNewsFeedView(_Group,
													 _SuggestedRect,
													 AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", isNewsFeed: true),
													 _View =>
														{
															// The title sits at y 13, and a 50-high subtitle
															// below it shows the used and maximum help counts.
															var loTitleView = UIText.Create(_View, "text", new Rect(0, 13, _View.RectInLCS.width, 28), Title.ToUpperInvariant(), UIRender.GetStyle("news_feed_item_text"));
															UIText.Create(_View, "text_small", new Rect(0, loTitleView.Rect.yMax + 2, _View.RectInLCS.width, 50), Language.Format("NOTIFICATION_BOX_BONUS_FROM_CASION_COUNT", Count, MaxCount), UIRender.GetStyle("news_feed_item_text_small"));
														});
	}
}
