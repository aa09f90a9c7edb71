/*
 * Builds a store screen for one item type: a clipped horizontal showcase of items above a content
 * area that shows the selected item in full. Create lays out the nodes, subscribes ReloadStore to
 * the VIP skin event and to the tiers list reload event, then calls ReloadStore. ReloadStore
 * clears the view, shows a loader and requests store data with CreateStore as the callback.
 * CreateStore collects the items, and PrepareItemsBanner assigns badge types and finds the run of
 * items that shares a sale banner. The showcase calls CreateItemViewFull when an item is selected,
 * and purchases go back through the tiers list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class UIStoreBase : UINode
{
	public static UIStoreBase Create(UINode _Parent, string _ID, Rect _Rect, StoreItem.ItemType _ItemType, StoreItem.Select _Select = null, PlayerInfo _Giftee = null)
	{
		UIStoreBase lStore = UITools.CreateObject<UIStoreBase>(_Parent, _ID);
		lStore.Create(_Rect, _ItemType, _Select, _Giftee);
		return lStore;
	}
	
	
	/// <summary>
	/// Removing the node and setting m_IsDestroyed makes IsNeedToBeNULL report true from here on.
	/// </summary>
	protected override void DoDisable()
	{
		base.DoDisable();
		Remove(0.0f);
		m_IsDestroyed = true;
	}

	/// <summary>
	/// Unsubscribes the two ReloadStore handlers added in Create; the tiers list handler exists
	/// only when PaymentManager.Instance was present at creation.
	/// </summary>
	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (m_TiersList != null) {
			m_TiersList.OnReloaded -= ReloadStore;
		}

		VipManager.instance.OnVipSkinEnable -= ReloadStore;
	}
	
	private void Create(Rect _Rect, StoreItem.ItemType _ItemType, StoreItem.Select _Select, PlayerInfo _Giftee)
	{
		base.Create(_Rect);
		
		m_ItemsViewList = new List<UIStoreItemShowcaseView.StoreShowcaseItem>();
		
		m_Skin = UIStoreSkin.Create(_ItemType);
		m_Select = _Select;
		m_Giftee = _Giftee;
		m_ItemType = _ItemType;
		
		StatisticManager.LogOpenStore(m_ItemType);
		
		// m_Content is set inside this callback and is then the target area for the loader, error
		// text and full item views.
		UIUtils.CreateInnerFrame(this, new Rect(0, 214, RectInLCS.width, RectInLCS.height - 172), _Area => {
			                         m_Content = UINode.Create(this, "content", _Area, false);
		                         }, false, m_Skin.InnerFrame, m_Skin.TierViewInnerBg);
		// The showcase sits in a clipping node that extends 14 units past each side of the store,
		// so items beyond it are cut off.
		UINode _Clipping = UINode.Create(this, "clipping", new Rect(-14.0f, -17.0f, RectInLCS.width + 28, 244.0f), false);
		_Clipping.EnableAttribute(UIAttributeClipping.ID, true);
		
		m_GroupView = UIItemsShowcase.Create(_Clipping, "group_view", _Clipping.RectInLCS, 170, 242, m_Content, CreateItemViewFull);
		
		VipManager.instance.OnVipSkinEnable += ReloadStore;
		
		// Without a PaymentManager, m_TiersList stays null, so ReloadStore shows the loader but
		// never requests data and BuyItem does nothing.
		if ( PaymentManager.Instance != null )
		{
			// When gifting, the tiers are fetched for the giftee instead of the local account.
			m_TiersList = PaymentManager.Instance.GetTiersList(gameObject, m_Giftee ?? Account.instance.Info);
			m_TiersList.OnReloaded += ReloadStore;
			
			if ( m_TiersList.NeedReload )
			{
				m_TiersList.Reload();
			}
		}
		
		ReloadStore();
	}
	
	public override bool IsNeedToBeNULL()
	{
		return base.IsNeedToBeNULL() || m_IsDestroyed;
	}

	private void CreateLoader()
	{
		if (ExtensionUINode.IsNULL(this)) {
			return;
		}

		m_Content.RemoveAllNodes();
		UILoader.Create(m_Content, "loader", m_Content.RectInLCS, Language.Get("STORE_CONNECTING_TO_STORE"),
			null, null, 0.0f);
	}
	
	/// <summary>
	/// Rebuilds everything on each trigger, and m_Skin is recreated from m_ItemType on each call.
	/// If an item is active in the showcase, m_Select is replaced with a lookup by that item's
	/// ItemID, so the same item is selected again once the new data arrives.
	/// </summary>
	private void ReloadStore()
	{
		if ( ExtensionUINode.IsNULL(this) ) {
			return;
		}

		m_Skin = UIStoreSkin.Create(m_ItemType);
		
		UIStoreItemShowcaseView.StoreShowcaseItem _Selected = m_GroupView.Active as UIStoreItemShowcaseView.StoreShowcaseItem;
		if ( _Selected != null && _Selected.Item != null )
		{
			string _ID = _Selected.Item.ItemID;
			m_Select = (_Items) => _Items.Find(_Item => _Item.ItemID == _ID);
		}
		
		if ( ExtensionUINode.IsNotNULL(m_GlobalBanner) ) {
			m_GlobalBanner.Remove();
		}

		if ( ExtensionUINode.IsNotNULL(m_Content) ) {
			m_Content.RemoveAllNodes();
		}

		if ( ExtensionUINode.IsNotNULL(m_GroupView) ) {
			m_GroupView.Clear();
		}

		CreateLoader();
		
		if ( m_TiersList != null )
		{
			// CreateStore runs when the data is delivered; like the other callbacks it returns
			// early when IsNULL(this) holds, since the store may have been disabled by then.
			m_TiersList.Request(CreateStore);
		}
	}
	
	private void OnLoadingError(string _Message)
	{
		if ( ExtensionUINode.IsNULL(this) ) {
			return;
		}

		m_Content.RemoveAllNodes();
		UIText.Create(m_Content, "error", m_Content.RectInLCS, _Message, UIRender.GetStyle("menu_message_label"));
	}
	
	/// <summary>
	/// Free items come first and are offered only when not gifting, filtered by type and IsSupport;
	/// tiers of the same type follow. An empty result shows an error text instead of the showcase.
	/// </summary>
	private void CreateStore(PaymentManager.StoreData _StoreData)
	{
		if ( ExtensionUINode.IsNULL(this) ) {
			return;
		}

		m_WelcomeBonus = _StoreData.WelcomeBonus;
		List<StoreItem> _Items = new List<StoreItem>();
		if( m_Giftee == null )
			_Items.AddRange( _StoreData.FreeItems.Where(_Item => _Item.Type == m_ItemType && _Item.IsSupport).Cast<StoreItem>() );
		_Items.AddRange( _StoreData.GetStoreTiers<StoreItem>(m_ItemType) );
		
		if ( _Items.Count == 0 )
		{
			OnLoadingError(Language.Get("ERROR_CANT_ACCESS_TO_STORE"));
			return;
		}
		
		OnLoadingSuccess(_StoreData.Appearance, _Items);
	}
	
	/// <summary>
	/// Badge types are set on the view items before Populate hands them to the showcase. The banner
	/// is created after Populate because CreateGlobalBanner reads the items' ContainerView rects.
	/// </summary>
	private void OnLoadingSuccess(PaymentManager.StoreAppearance _Appearance, List<StoreItem> _ItemsList)
	{
		
		m_ItemsViewList = _ItemsList
			.Select(_Item => new UIStoreItemShowcaseView.StoreShowcaseItem(m_Skin, _Item))
			.ToList();
		
		int _BannerFirstItem, _BannerLastItem;
		bool _CreateBanner = PrepareItemsBanner(_Appearance, m_ItemsViewList, out _BannerFirstItem, out _BannerLastItem);
		m_GroupView.Populate(m_ItemsViewList.ConvertAll<ShowcaseItem>(_Item => _Item));

		if (_CreateBanner)
		{
			CreateGlobalBanner(_Appearance, m_ItemsViewList[_BannerFirstItem], m_ItemsViewList[_BannerLastItem]);
		}

		// Selection works on a copy sorted by Amount, so the selector sees ascending amounts while
		// the showcase keeps display order. A null from m_Select falls back to the default
		// selector.
		List<StoreItem> _Items = new List<StoreItem>(_ItemsList);
		_Items.Sort((_X, _Y) => _X.Amount.CompareTo(_Y.Amount));
		StoreItem _SelectedItem = ((m_Select != null) ? m_Select(_Items) : null) ?? StoreItem.SelectDefaultItem()(_Items);
		
		// The flag is true only when m_Select is null, meaning no caller selector and no item kept
		// from an earlier load.
		m_GroupView.SelectByDefault(m_ItemsViewList.Find(_Item => _Item.Item == _SelectedItem), m_Select == null);
	}
	
	/// <summary>
	/// Any previous banner is removed first, and nothing is created when either end item has no
	/// container view.
	/// </summary>
	private void CreateGlobalBanner(PaymentManager.StoreAppearance _Appearance
		, UIStoreItemShowcaseView.StoreShowcaseItem _FirstItem, UIStoreItemShowcaseView.StoreShowcaseItem _LastItem)
	{
		if ( ExtensionUINode.IsNotNULL(m_GlobalBanner) ) {
			m_GlobalBanner.Remove();
		}

		if ( ExtensionUINode.IsNULL(_FirstItem.ContainerView) || ExtensionUINode.IsNULL(_LastItem.ContainerView) ) {
			return;
		}
		
		// The width runs from the first container's left edge to the last one's right edge, plus
		// 170, the same width value passed to UIItemsShowcase.Create.
		float _BannerWidth = _LastItem.ContainerView.RectInWCS.xMax - _FirstItem.ContainerView.RectInWCS.xMin + 170.0f;
		// The banner is global only when the run covers every item and is wider than the content
		// area; it is then attached to this node with 32 units of overhang on each side. Otherwise
		// it hangs off the first item's container, with the world width divided by lossyScale.x to
		// get local units and 11 added on each side.
		bool _GlobalBanner = _FirstItem == m_ItemsViewList.First() && _LastItem == m_ItemsViewList.Last() && _BannerWidth > m_Content.RectInWCS.width;
		Rect _Rect = _GlobalBanner
			? new Rect(-32, -14, RectInLCS.width + 32.0f + 32.0f, 64)
			: new Rect(-11, 4, (_LastItem.ContainerView.RectInWCS.xMax - _FirstItem.ContainerView.RectInWCS.x) / transform.lossyScale.x + 22, 64);
		// _Appearance[m_ItemType] exists here because GetItemsForGlobalBanner returns true only
		// after checking ContainsKey.
		m_GlobalBanner = UIStoreSaleBanner.Create(_GlobalBanner ? this : _FirstItem.ContainerView, "sale_banner", _Rect, _Appearance[m_ItemType], m_ItemType);
	}

	/// <summary>
	/// Works in passes over the items in display order and returns the banner range through the out
	/// values, which stay -1 when it returns false.
	/// </summary>
	private bool PrepareItemsBanner(PaymentManager.StoreAppearance _Appearance, List<UIStoreItemShowcaseView.StoreShowcaseItem> _ItemsList, out int _BannerFirstItem, out int _BannerLastItem)
	{
		UIStoreItemShowcaseView.StoreShowcaseItem _BannerItem = null;
		int _BannerItemCount = 0;
		
		//select banner item
		foreach (UIStoreItemShowcaseView.StoreShowcaseItem _Item in _ItemsList)
		{
			if (_Item.Item is FreeItem)
			{
				//no banner for free item
				continue;
			}

			// A running sale timer wins over a progressive bonus, which wins over a plain bonus;
			// items with none keep their current BadgeType.
			if (_Item.Item.SaleTimeout.TotalSeconds > 0)
			{
				_Item.BadgeType = UIStoreItemShowcaseView.ItemBadgeType.Banner_Timer;
			}
			else if (_Item.Item.BonusMax > 0)
			{
				_Item.BadgeType = UIStoreItemShowcaseView.ItemBadgeType.Ribbon_Bonus_Progressive;
			}
			else if (_Item.Item.BonusCur > 0)
			{
				_Item.BadgeType = UIStoreItemShowcaseView.ItemBadgeType.Ribbon_Bonus_Common;
			}

			// Tracks the highest BonusCur and how many items share it, and a strictly higher value
			// resets the count to 1. With bonuses 2, 3, 3 the count ends at 2, so no Banner_Bonus
			// is set; with 2, 3, 1 the item with 3 gets it.
			if (_Item.Item.BonusCur > 0)
			{
				if (_BannerItem == null || _Item.Item.BonusCur > _BannerItem.Item.BonusCur)
				{
					_BannerItem = _Item;
					_BannerItemCount = 1;
				}
				else
				{
					if (_BannerItemCount > 0 && _BannerItem != null && _Item.Item.BonusCur == _BannerItem.Item.BonusCur)
					{
						++_BannerItemCount;
					}
				}
			}
		}
		
		//add banner
		if (_BannerItem != null && _BannerItemCount == 1 && _BannerItem.BadgeType != UIStoreItemShowcaseView.ItemBadgeType.Banner_Timer)
		{
			_BannerItem.BadgeType = UIStoreItemShowcaseView.ItemBadgeType.Banner_Bonus;
		}
		
		//process the other
		bool _FirstTimerFound = false;
		// Scanning from the end keeps only the rightmost Banner_Timer item as a timer, and every
		// other timer item is shown as Banner_Bonus.
		for (int _I = _ItemsList.Count - 1; _I >= 0; --_I)
		{
			UIStoreItemShowcaseView.StoreShowcaseItem _Item = _ItemsList[_I];
			if (!_FirstTimerFound && _Item.BadgeType == UIStoreItemShowcaseView.ItemBadgeType.Banner_Timer)
			{
				_FirstTimerFound = true;
			}
			else if (_Item.BadgeType == UIStoreItemShowcaseView.ItemBadgeType.Banner_Timer)
			{
				_Item.BadgeType = UIStoreItemShowcaseView.ItemBadgeType.Banner_Bonus;
			}
		}
		
		//get banner interval
		if (!GetItemsForGlobalBanner(_Appearance, _ItemsList, out _BannerFirstItem, out _BannerLastItem))
		{
			return false;
		}
		
		// Global banner badges override whatever was chosen above for each item in the range.
		for (int _I = _BannerFirstItem; _I <= _BannerLastItem; ++_I)
		{
			_ItemsList[_I].BadgeType = UIStoreItemShowcaseView.ItemBadgeType.Banner_Global;
		}

		return true;
	}

	/// <summary>
	/// Splits the list into runs of adjacent items with equal BonusCur and picks the leftmost of
	/// the longest runs. A plain run is kept only when its bonus is above zero. Example: BonusCur
	/// 0, 1, 1, 1, 2, 2 gives runs at indices {0}, {1,2,3} and {4,5}; {0} is dropped, the longest
	/// run has 3 items, so first is 1 and last is 3.
	/// </summary>
	private bool GetItemsForGlobalBanner(PaymentManager.StoreAppearance _Appearance
		, List<UIStoreItemShowcaseView.StoreShowcaseItem> _ItemsList, out int _BannerFirstItem, out int _BannerLastItem)
	{
		_BannerFirstItem = _BannerLastItem = -1;

		// _Appearance uses singleton shared object with cached data.
		// So at a time we could have the situation when it doesn't contains or doesn't have an active item type.
		// The additional checks show the banner only if we have a banner.
		if (_Appearance == null
			|| !_Appearance.Active
			|| !_Appearance.ContainsKey(m_ItemType)
			|| _Appearance[m_ItemType].SaleMultiplier == 0
		) {
			return false;
		}

		//find max interval and save all others for future use
		List<List<int>> _ItemGroups = new List<List<int>>();
		List<int> _ItemGroup = new List<int>();
		int _MaxItemGroup = 0;
		for (int _I = 0; _I < _ItemsList.Count; ++_I)
		{
			if (_ItemGroup.Count == 0)
			{
				_ItemGroup.Add(_I);
			}
			else
			{
				UIStoreItemShowcaseView.StoreShowcaseItem _ItemInGroup = _ItemsList[_ItemGroup.Last()];
				UIStoreItemShowcaseView.StoreShowcaseItem _Item = _ItemsList[_I];

				//add free items separately
				if (_ItemInGroup.Item is FreeItem)
				{
					FreeItem _FreeItem = (FreeItem)_ItemInGroup.Item;
					if (_FreeItem.VideoSale && _FreeItem.VideoBonusLevel == _Item.Item.BonusCur)
					{
						_ItemGroup.Add(_I);
						// At the last index the run is recorded instead of continuing, because the
						// loop ends afterwards.
						if (_I != _ItemsList.Count - 1)
						{
							continue;
						}
					}

					if (_FreeItem.VideoSale && _FreeItem.VideoBonusLevel > 0)
					{
						if (_ItemGroup.Count > _MaxItemGroup)
						{
							_MaxItemGroup = _ItemGroup.Count;
						}
						
						_ItemGroups.Add(_ItemGroup);
					}
				}
				else
				{
					if (_Item.Item.BonusCur == _ItemInGroup.Item.BonusCur)
					{
						_ItemGroup.Add(_I);
						if (_I != _ItemsList.Count - 1)
						{
							continue;
						}
					}
					
					if (_ItemInGroup.Item.BonusCur > 0)
					{
						if (_ItemGroup.Count > _MaxItemGroup)
						{
							_MaxItemGroup = _ItemGroup.Count;
						}
						
						_ItemGroups.Add(_ItemGroup);
					}
				}

				// The item that broke the previous run starts the next one. A one-item run left at
				// the end is not recorded, and that cannot change the result because runs of one
				// are rejected below.
				_ItemGroup = new List<int> { _I };
			}
		}
		
		//get banner interval
		_BannerFirstItem = _BannerLastItem = -1;
		
		if (_MaxItemGroup <= 1)
		{
			//No need in global group with 1 item
			return false;
		}
		
		// Ties go to the leftmost run because groups are stored in list order.
		foreach (List<int> _Group in _ItemGroups)
		{
			if (_Group.Count != _MaxItemGroup) continue;
			_BannerFirstItem = _Group.First();
			_BannerLastItem = _Group.Last();
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Handed to the full tier view as its purchase action.
	/// </summary>
	private void BuyItem(StoreTier _Tier)
	{
		if ( m_TiersList != null )
		{
			m_TiersList.Purchase(_Tier);
		}
	}
	
	/// <summary>
	/// Showcase callback for the selected item: replaces the content area with a full tier view or
	/// a free item view, and leaves it empty for any other item kind.
	/// </summary>
	private void CreateItemViewFull(ShowcaseItem _Item)
	{
		UIStoreItemShowcaseView.StoreShowcaseItem _SelectedItem = _Item as UIStoreItemShowcaseView.StoreShowcaseItem;
		if ( _SelectedItem == null )
		{
			return;
		}
		
		if ( ExtensionUINode.IsNULL(m_Content) ) {
			return;
		}

		m_Content.RemoveAllNodes();
		
		if (_SelectedItem.Item is StoreTier)
		{
			// m_WelcomeBonus comes from the last CreateStore, and the flag passed after BuyItem is
			// true when gifting.
			UIStoreTierViewFull.Create(m_Content, "store_item", m_Content.RectInLCS, (StoreTier)_SelectedItem.Item, m_WelcomeBonus, BuyItem, m_Giftee != null, m_Skin);
		}
		else if (_SelectedItem.Item is FreeItem)
		{
			UIFreeItemViewFull.Create(m_Content, "free_item", m_Content.RectInLCS, (FreeItem)_SelectedItem.Item, m_Skin);
		}
	}
	
	
	private UIStoreSkin                    m_Skin                                         = null;
	
	/// <summary>
	/// Chooses the item to select after a load; it comes from the caller and is replaced by an
	/// ItemID lookup on each reload that has an active item.
	/// </summary>
	private StoreItem.Select               m_Select                                       = null;
	/// <summary>
	/// View items in display order; the banner indices from PrepareItemsBanner index into this
	/// list.
	/// </summary>
	private List<UIStoreItemShowcaseView.StoreShowcaseItem> m_ItemsViewList = new List<UIStoreItemShowcaseView.StoreShowcaseItem>();
	private string                         m_ProductID                                    = null;
	
	private StoreItem.ItemType             m_ItemType                                     = StoreItem.ItemType.NONE;
	private UINode                         m_Content                                      = null;
	
	private UIItemsShowcase                m_GroupView                                    = null;
	
	private StoreItemsList                 m_TiersList                                    = null;
	
	private PlayerInfo                     m_Giftee                                       = null;
	private WelcomeBonus                   m_WelcomeBonus                                 = null;
	
	/// <summary>
	/// Set on disable and reported through IsNeedToBeNULL.
	/// </summary>
	private bool                           m_IsDestroyed                                  = false;
	
	/// <summary>
	/// Sale banner node, parented either to this store or to an item container, and removed before
	/// each rebuild.
	/// </summary>
	private UINode                         m_GlobalBanner                                 = null;
}
