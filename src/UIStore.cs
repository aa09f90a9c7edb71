/*
 * Builds a tabbed store window whose tabs depend on remote configuration and on whether a gift
 * recipient is set, and fills each tab through a page factory callback. The static Create makes
 * the node and hands off to the instance Create, which picks the tabs and passes CreatePage to the
 * tabbed window. Open reuses an existing window: it stores a new pending selection and giftee,
 * then switches tab. CreatePage consumes the pending selection, so only the next page it builds
 * receives it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIStore : UINode
{
	public enum PageType
	{
		None = 0,
		Chips,
		Coins,
		Vip,
		Other,
		Terms
	}

	public static string ID {get{ return typeof(UIStore).Name; } }

	private UITabbedWindow m_Window = null;
	private StoreItem.Select m_SelectItem = null;
	private Action m_CloseAction = null;
	private PlayerInfo m_Giftee = null;

	public static UIStore Create(UINode _Parent, string _ID, Rect _Rect, PageType _PageType, StoreItem.Select _Select, Action _CloseAction, PlayerInfo _Giftee, bool _Preload)
	{
		UIStore _window = UITools.CreateObject<UIStore>(_Parent, _ID);

		_window.Create(_Rect, _PageType, _Select, _CloseAction, _Giftee, _Preload);

		return _window;
	}

	public void Create(Rect _Rect, PageType _PageType, StoreItem.Select _SelectItem, Action _CloseAction, PlayerInfo _Giftee, bool _Preload)
	{
		Create(_Rect);

		m_SelectItem = _SelectItem;
		m_CloseAction = _CloseAction;

		m_Giftee = _Giftee;

		List<StoreItem.ItemType> offers = RemoteConfig.StoreOffersTypes;
		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>();
		// With no giftee, every purchasable tab is considered; with a giftee, a tab appears only
		// if its item type is in the remote offer list. The Other and Vip tabs have further
		// availability gates, and Terms is added in every case.
		if(m_Giftee == null || offers.Contains(StoreItem.ItemType.CHIPS))
			pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Chips, Title = Language.Get("STORE_CHIPS_PAGE"), GetCount = null });
		if(m_Giftee == null || offers.Contains(StoreItem.ItemType.COINS))
			pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Coins, Title = Language.Get("STORE_COINS_PAGE"), GetCount = null });
		if(m_Giftee == null || offers.Contains(StoreItem.ItemType.LOTTERY))
		{
			if (RemoteConfig.LotteryUnavailable == false && RemoteConfig.SupportStoreOther) 
				pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Other, Title = Language.Get("STORE_OTHER_PAGE")});
		}
		if(m_Giftee == null || offers.Contains(StoreItem.ItemType.VIP))
		{
			if (VipManager.instance.VipAvailable) 
				pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Vip, Title = Language.Get("STORE_VIP_PAGE")});
		}

		pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Terms, Title = Language.Get("STORE_TERMS_PAGE")});

		// The close handler checks m_CloseAction each time it runs, so a null action makes closing
		// a no-op.
		m_Window = UITabbedWindow.Create(this, "tabbed_window", RectInLCS, _PageType, pages.ToArray(), CreatePage, UITabbedWindow.ViewMode.WINDOW, _Preload, () =>
		{
			if (m_CloseAction != null)
				m_CloseAction();
		});
	}

	public void Open(PageType _Page, StoreItem.Select _SelectItem, PlayerInfo _Giftee)
	{
		if (m_Window.IsNotNULL())
		{
			m_SelectItem = _SelectItem;
			m_Giftee = _Giftee;
			m_Window.SwitchToPage(_Page, true);
		}
	}

	/// <summary>
	/// Builds the content for one tab when the tabbed window asks for it, returning null for a page
	/// type with no branch, such as None.
	/// </summary>
	private UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		Rect _store_rect = new RectOffset(0,0,0,-53).Add(_Rect);

		// The selection is read and then cleared, so pages built later get null instead of
		// repeating the same preselected item.
		StoreItem.Select selectItem = m_SelectItem;
		m_SelectItem = null;

		if (_Page.Equals(PageType.Chips))
			return UIStoreBase.Create(_Node, "page_chips", _store_rect, StoreItem.ItemType.CHIPS, selectItem, m_Giftee);
		else if (_Page.Equals(PageType.Coins))
			return UIStoreBase.Create(_Node, "page_coins", _store_rect, StoreItem.ItemType.COINS, selectItem, m_Giftee);
		else if (_Page.Equals(PageType.Other))
			return UIStoreBase.Create(_Node, "page_other", _store_rect, StoreItem.ItemType.LOTTERY, selectItem, m_Giftee);
		else if (_Page.Equals(PageType.Vip))
			return UIStoreVip.Create(_Node, "page_vip", _store_rect);
		else if (_Page.Equals(PageType.Terms))
			return UIHtmlViewPage.Create(_Node, "page_terms", new RectOffset(0,0,0,-17).Add(_Rect), RemoteConfig.HelpFaqTermsDomain + "/common/terms-of-use/?lang=" + Language.Current);

		return null;
	}

	/// <summary>
	/// Maps a tab to the item type it sells; Vip, Terms and None all give NONE, while Other gives
	/// LOTTERY.
	/// </summary>
	public static StoreItem.ItemType GetRequestByPage(PageType _Page)
	{
		return _Page == PageType.Chips ? StoreItem.ItemType.CHIPS :
				_Page == PageType.Coins ? StoreItem.ItemType.COINS :
				_Page == PageType.Other ? StoreItem.ItemType.LOTTERY : StoreItem.ItemType.NONE;
	}
}
