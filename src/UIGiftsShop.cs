/*
 * Builds a gift shop panel with a showcase row of gift shop groups above a horizontal list of the
 * selected group's items, where each buy button opens a gift dialog. CreateContent filters
 * ShopManager groups into showcase entries and picks a default group. Selecting a group swaps its
 * active and normal views and shows a loader; after a short coroutine delay the items list is
 * re-queried, which runs FindItems and CreateItemView against the active group. m_ActiveItem is
 * the shared state that FindItems and BuyButtonClicked read. Viewed and last-viewed group IDs are
 * stored per account in player prefs so that unseen groups are offered first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGiftsShop : UINode
{
	/*================================================================================*/
	public class GiftGroupShowcaseItem : ShowcaseItem
	{
		/// <summary>
		/// Showcase entry wrapping one ShopClass; its ID is the value that selection, the
		/// viewed-group lists and the active-group check compare.
		/// </summary>
		public GiftGroupShowcaseItem(ShopClass _ShopClass)
		{
			ShopClass = _ShopClass;
		}
		public ShopClass ShopClass { get; private set; }
		/// <summary>
		/// Drawing goes to UIGiftGroupItemShowcaseView, which gets this entry (and so ShopClass)
		/// plus the showcase's selection callback.
		/// </summary>
		public override void CreateView(UINode _Node, string _ID, Rect _Rect, System.Action _OnSelect)
		{
			UIGiftGroupItemShowcaseView.Create(_Node, _ID, _Rect, this, _OnSelect);
		}
	}

	/*================================================================================*/
	private class UIItemView : UIObjectsListItem
	{
		/*--------------------------------------------------------------------------------*/
		public static UIItemView Create(UINode _Group, string _ID, Rect _Rect, ShopItem _ShopItem, System.Action<ShopItem> _BuyButtonClicked)
		{
			// Two-step construction: CreateObject makes the node under _Group, then the private
			// Create lays out icon, name and buy button.
			UIItemView instance = CreateObject<UIItemView>(_Group, _ID);
			instance.Create(_Rect, _ShopItem, _BuyButtonClicked);
			return instance;
		}

		/*--------------------------------------------------------------------------------*/
		private ShopItem m_ShopItem = null;
		/// <summary>
		/// Invoked with this view's item by OnBuyClicked; when null, clicks do nothing.
		/// </summary>
		private System.Action<ShopItem> m_BuyButtonAction = null;
		private UIButton m_BuyButton = null;
		/// <summary>
		/// Set when a VIP change arrives while the view is inactive, so DoEnable can apply the
		/// skipped refresh.
		/// </summary>
		private bool m_UpdateCost = false;

		/*--------------------------------------------------------------------------------*/
		private UIStyle BuyButtonStyle
		{
			get
			{
				// VIP items get the golden radial style and others the positive radial one;
				// UpdateCost reapplies it after VIP state changes.
				return m_ShopItem.IsVIP ? ExtensionButtonType.ToStyle(UIContentButton.ButtonType.GoldenRadial) : ExtensionButtonType.ToStyle(UIContentButton.ButtonType.PositiveRadial);
			}
		}

		/*--------------------------------------------------------------------------------*/
		private string BuyButtonText
		{
			get
			{
				// Cost is for quantity 1; when non-empty it goes on a second line under the
				// localized SHOP_BUY_BUTTON text, and an empty cost leaves only that text.
				string cost = m_ShopItem.GetCost(1);
				if (!string.IsNullOrEmpty(cost)) cost = "\n" + cost;
				return Language.Get("SHOP_BUY_BUTTON") + cost;
			}
		}

		/*--------------------------------------------------------------------------------*/
		private void Create(Rect _Rect, ShopItem _ShopItem, System.Action<ShopItem> _BuyButtonAction)
		{
			Create(_Rect);

			m_ShopItem = _ShopItem;
			m_BuyButtonAction = _BuyButtonAction;

			// Fixed pixel layout inside a cell SHOP_ITEM_VIEW_WIDTH wide: a 92x92 icon, a name
			// strip at y=120 and the buy button at y=173.
			Rect imageRect = new Rect(23, 21, 92, 92);
			UIWebImage.Create(this, "image", imageRect, AtlasManager.instance.PrefetchStoreItemIcon(m_ShopItem.Icon), false, true, UIScaleMode.ScaleToFit, UIReflectType.None, UIWebImage.FadeAnimationType.FADE_IN_FADE_OUT);

			Rect labelRect= new Rect(0, 120, UIGiftsShop.SHOP_ITEM_VIEW_WIDTH, 50);
			UIText.Create(this, "label", labelRect, m_ShopItem.Name, UIRender.GetStyle("shop_item_name"));

			Rect buyButtonRect = new Rect(21, 173, 96, 61);
			// Invisible tap area covering the cell down to where the buy button starts (height
			// 173), so tapping the icon or name also calls OnBuyClicked.
			Rect areaRect = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, 173);
			m_BuyButton = UIButton.Create(this, "button_buy", buyButtonRect, true, true, false, BuyButtonText, null, BuyButtonStyle, OnBuyClicked, UIButtonHoverModificator.AppearingEffect);
			UIButton.Create(this, "tap_area", areaRect, string.Empty, UIStyle.none, OnBuyClicked, null);

			// Refreshes price and style when VIP is enabled; DoDestroy removes this handler so the
			// manager stops calling into a destroyed view.
			VipManager.instance.OnVipEnable += UpdateCost;
		}

		/*--------------------------------------------------------------------------------*/
		protected override void DoEnable()
		{
			base.DoEnable();
			// Applies a cost refresh that UpdateCost skipped while the view was inactive.
			if (m_UpdateCost) UpdateCost();
		}

		/*--------------------------------------------------------------------------------*/
		protected override void DoDestroy()
		{
			base.DoDestroy();
			VipManager.instance.OnVipEnable -= UpdateCost;
		}

		/*--------------------------------------------------------------------------------*/
		private void OnBuyClicked()
		{
			if (m_BuyButtonAction == null) return;
			m_BuyButtonAction(m_ShopItem);
		}

		/*--------------------------------------------------------------------------------*/
		private void UpdateCost()
		{
			// Inactive views only flag the refresh and leave it for DoEnable.
			if (!gameObject.activeInHierarchy)
			{
				m_UpdateCost = true;
				return;
			}

			m_UpdateCost = false;
			if (IsNotNULL(m_BuyButton))
			{
				m_BuyButton.Text = BuyButtonText;
				m_BuyButton.Style = BuyButtonStyle;
			}
		}
	}

	/*==============================================================================*/
	const string LAST_VIEWED_GROUP = "LAST_VIEWED_GROUP_{0}_{1}";
	/// <summary>
	/// Both keys are filled with ShopClassType.Gift and the account ID, so each account keeps its
	/// own records.
	/// </summary>
	const string ALL_VIEWED_GROUPS = "ALL_VIEWED_GROUPS_{0}_{1}";
	/*==============================================================================*/
	const float SHOP_ITEM_VIEW_WIDTH  = 138.0f;
	/// <summary>
	/// CreateItemView places item i at x = SHOP_ITEM_VIEW_WIDTH * i, so index 2 starts at x=276.
	/// </summary>
	const float SHOP_ITEM_VIEW_HEIGHT = 250.0f;
	/// <summary>
	/// Seconds between choosing a group and reloading the items list, while the loader is shown.
	/// </summary>
	const float SHOP_RELOAD_TIMEOUT = 0.3f;
	/*==============================================================================*/
	private List<ShowcaseItem> m_GroupDescr = new List<ShowcaseItem>();
	private List<ShopItem> m_ShopItems = new List<ShopItem>();
	/// <summary>
	/// Currently selected group; only SelectGroup sets it to a group, FindItems answers nothing
	/// while it is null, and BuyButtonClicked reads it.
	/// </summary>
	private GiftGroupShowcaseItem m_ActiveItem = null;
	private PlayerInfo[] m_Targets = null;
	private System.Action<Gift> m_Success = null;
	private System.Action<bool> m_Failed = null;
	private UIItemsShowcase m_GroupsView = null;
	private UIObjectsList m_ItemsView = null;
	private UINodeObserver m_Holder = null;

	private UILoader m_Loader = null;

	/*==============================================================================*/
	public static UIGiftsShop Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo[] _Targets, System.Action<Gift> _Success, System.Action<bool> _Failed, UINodeObserver _Holder = null)
	{
		UIGiftsShop instance = CreateObject<UIGiftsShop>(_Group, _ID);
		instance.Create(_Rect, _Targets, _Success, _Failed, _Holder);
		return instance;
	}
	
	/*==============================================================================*/
	public UINodeObserver Holder
	{
		get { return m_Holder; }
		set { m_Holder = value; }
	}

	/*==============================================================================*/
	public PlayerInfo[] Targets
	{
		// Write-only; it affects the next CreateContent through IsTargetAccount and the next
		// purchase.
		set { m_Targets = value; }
	}

	/*==============================================================================*/
	private string LastViewedGroupID
	{
		// Empty string when this account has no stored last-viewed group.
		get { return PlayerPrefsController.GetString(string.Format(LAST_VIEWED_GROUP, ShopClassType.Gift, Account.instance.ID), string.Empty); }
		set { PlayerPrefsController.SetString(string.Format(LAST_VIEWED_GROUP, ShopClassType.Gift, Account.instance.ID), value); }
	}

	/*==============================================================================*/
	private List<string> AllViewedGroups
	{
		// Stored as comma-joined IDs with empty entries dropped, so an unset key yields an empty
		// list and "a,b" yields [a, b].
		get { return new List<string>(PlayerPrefsController.GetString(string.Format(ALL_VIEWED_GROUPS, ShopClassType.Gift, Account.instance.ID), string.Empty).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)); }
		set { PlayerPrefsController.SetString(string.Format(ALL_VIEWED_GROUPS, ShopClassType.Gift, Account.instance.ID), string.Join(",", value.ToArray())); }
	}

	/*==============================================================================*/
	private bool IsTargetAccount
	{
		// True only when the first target is the account itself; it decides whether sticky groups
		// are listed.
		get { return m_Targets != null && m_Targets.Length > 0 && m_Targets[0].IsAccount; }
	}

	/*==============================================================================*/
	public void Create(Rect _Rect, PlayerInfo[] _Targets, System.Action<Gift> _Success, System.Action<bool> _Failed, UINodeObserver _Holder)
	{
		Create(_Rect);

		m_Targets = _Targets;
		m_Success = _Success;
		m_Failed = _Failed;
		m_Holder = _Holder;

		UIStoreSkin skin = UIStoreSkin.Create(StoreItem.ItemType.NONE);

		string title = Language.Get("SHOP_GIFT_PAGE");
		UIStyle titleStyle = UIRender.GetStyle("dialog_title");
		// Height of the title wrapped to the width minus horizontal padding, plus vertical
		// padding; the groups row and items frame are placed below it.
		float titleHeight = titleStyle.CalcHeight(title, RectInLCS.width - titleStyle.Padding.horizontal) + titleStyle.Padding.vertical;
		Rect titleRect = new Rect(0, 0, RectInLCS.width, titleHeight);
		UIText.Create(this, "title", titleRect, title, titleStyle);

		// The items frame is 260 high at titleHeight+180, while the groups row at titleHeight is
		// 190 high.
		Rect listRect = new Rect(0, titleHeight + 180, RectInLCS.width, 260);
		UIUtils.CreateInnerFrame(this, listRect,
		(Rect _Area) =>
		{
			// FindItems supplies the rows and CreateItemView builds each cell; this list is handed
			// to the groups showcase below.
			m_ItemsView = UIObjectsList.Create(this,
				"group_item",
				_Area,
				FindItems,
				CreateItemView,
				null,
				"table_cell_toggle",
				"table_cell_empty",
				true,
				UIDraggable.DraggableBehavior.None);
			// Hidden until UpdateItemsView reveals it after a group is chosen.
			m_ItemsView.gameObject.SetActive(false);
			m_ItemsView.EnableAttribute(UIAttributeClipping.ID);

			// Loader covers the same area and is shown while a group switch is pending.
			m_Loader = UILoader.Create(this, "loader", _Area);
		}, false, skin.InnerFrame, skin.TierViewInnerBg);

		Rect groupsRect = new Rect(0, titleHeight, RectInLCS.width, 190);
		m_GroupsView = UIItemsShowcase.Create(this, "group_view", groupsRect, 170, 180, m_ItemsView, SelectGroup);
		m_GroupsView.EnableAttribute(UIAttributeClipping.ID);

		CreateContent();
	}

	/*==============================================================================*/
	protected override void DoEnable()
	{
		base.DoEnable();
		// Rebuilds groups on each re-enable so they follow the current ShopManager state and
		// targets; the checks skip the rebuild until both views exist.
		if (IsNotNULL(m_GroupsView) && IsNotNULL(m_ItemsView)) CreateContent();
	}

	/*==============================================================================*/
	private void CreateContent()
	{
		Print.Log("[GiftsShop] Build shop view for gift.");

		// A fresh list on every build, so groups no longer present are dropped.
		m_GroupDescr = new List<ShowcaseItem>();
		foreach (ShopClass shopClass in ShopManager.instance.Groups)
		{
			// Only visible gift groups are listed, and sticky ones only when the target is the
			// account, so gifting to another player hides sticky groups.
			if (shopClass.IsHidden || shopClass.ClassType != ShopClassType.Gift) continue;
			if (!IsTargetAccount && shopClass.IsSticky) continue;
			{
				m_GroupDescr.Add(new GiftGroupShowcaseItem(shopClass));
			}
		}

		m_GroupsView.Populate(m_GroupDescr);
		SelectDefaultPage();
	}
	/*==============================================================================*/
	private void SelectDefaultPage()
	{
		// m_ActiveItem is only set through SelectGroup, so each null check below falls through to
		// the next choice unless the selection reached it.
		m_ActiveItem = null;
		if (m_GroupDescr.Count <= 0) return;

		// Priority: the first group not yet in the viewed list, else the last viewed group, else
		// the first group; every unseen group is added to the list so it is not preferred next
		// time.
		List<string> allViewed = AllViewedGroups;

		foreach (ShowcaseItem item in m_GroupDescr)
		{
			GiftGroupShowcaseItem _Item = item as GiftGroupShowcaseItem;
			if (_Item == null) continue;

			if (!allViewed.Contains(_Item.ShopClass.ID))
			{
				allViewed.Add(_Item.ShopClass.ID);

				if (m_ActiveItem == null)
				{
					m_GroupsView.SelectByDefault(item, false);
				}
			}
		}

		// Persists the updated viewed list, including all groups just marked as seen.
		AllViewedGroups = allViewed;

		if (m_ActiveItem == null)
		{
			string lastViewedID = LastViewedGroupID;
			foreach (ShowcaseItem item in m_GroupDescr)
			{
				GiftGroupShowcaseItem _Item = item as GiftGroupShowcaseItem;
				if (_Item == null) continue;

				if (_Item.ShopClass.ID == lastViewedID)
				{
					m_GroupsView.SelectByDefault(item, false);
					break;
				}
			}
		}

		if (m_ActiveItem == null)
		{
			// FirstOrDefault cannot be null here because the list was checked to be non-empty.
			m_GroupsView.SelectByDefault(m_GroupDescr.FirstOrDefault(), false);
		}
	}
	/*==============================================================================*/
	void SelectGroup(ShowcaseItem _Item)
	{
		GiftGroupShowcaseItem group = _Item as GiftGroupShowcaseItem;
		// Non-gift entries and reselecting the current group are ignored, so no reload starts.
		if (group == null) return;
		if (m_ActiveItem != null && m_ActiveItem.ShopClass.ID == group.ShopClass.ID) return;

		foreach (ShowcaseItem item in m_GroupDescr)
		{
			GiftGroupShowcaseItem groupItem = item as GiftGroupShowcaseItem;
			if (groupItem == null) continue;

			// Marks the chosen group active and shows the active view only for it, the normal view
			// for all others.
			if (groupItem.ShopClass.ID == group.ShopClass.ID) m_ActiveItem = groupItem;
			if (IsNotNULL(groupItem.ActiveView)) groupItem.ActiveView.gameObject.SetActive(groupItem.ShopClass.ID == group.ShopClass.ID);
			if (IsNotNULL(groupItem.NormalView)) groupItem.NormalView.gameObject.SetActive(groupItem.ShopClass.ID != group.ShopClass.ID);
		}

		m_ItemsView.gameObject.SetActive(false);
		m_Loader.gameObject.SetActive(true);

		// Stops a pending reload so quick switches only load the last group chosen.
		if (m_Waiting != null) StopCoroutine(m_Waiting);
		m_Waiting = StartCoroutine(UpdateItemsView(group.ShopClass.ID));
	}

	/*==============================================================================*/
	UnityEngine.Coroutine m_Waiting = null;
	private IEnumerator UpdateItemsView(string _GroupID)
	{
		yield return new WaitForSeconds(SHOP_RELOAD_TIMEOUT);

		// Saved only after the delay, so a group passed through quickly is not recorded as last
		// viewed.
		LastViewedGroupID = _GroupID;

		m_ItemsView.gameObject.SetActive(true);
		m_Loader.gameObject.SetActive(false);
		// Re-runs the list query, which reaches FindItems with the now-active group.
		m_ItemsView.SearchAgainUsingLastQuery();
	}

	/*==============================================================================*/
	private void FindItems(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
	{
		// Does not call _Response when the shop is destroyed or no group is active.
		if (IsNULL(this) || m_ActiveItem == null) return;

		ArrayList result = new ArrayList();
		// Returns every item of the active group; _Query is not used for filtering.
		result.AddRange(m_ActiveItem.ShopClass.Items.ToArray());

		if (_Response != null) _Response(result, _QueryID, _Reset);
	}

	/*==============================================================================*/
	private UIObjectsListItem CreateItemView(UINode _Group, string _Style, object _Item, int _Index)
	{
		ShopItem item = _Item as ShopItem;
		// Entries that are not ShopItem get no view.
		if (item == null) return null;
		m_ShopItems.Add(item);
		// Cell ID comes from TypeID and its x offset from _Index times the cell width.
		return UIItemView.Create(_Group, $"item_{item.TypeID}", new Rect(UIGiftsShop.SHOP_ITEM_VIEW_WIDTH * _Index, 0, UIGiftsShop.SHOP_ITEM_VIEW_WIDTH, UIGiftsShop.SHOP_ITEM_VIEW_HEIGHT), item, BuyButtonClicked);
	}

	/*==============================================================================*/
	private void BuyButtonClicked(ShopItem _Item)
	{
		// Sticky groups always send the gift to the account's own info; other groups use
		// m_Targets, and both callbacks are passed on.
		UIDialogGift.Instantiate(m_Holder, _Item, m_ActiveItem.ShopClass.IsSticky ? new PlayerInfo[] { Account.instance.Info } : m_Targets, m_Success, m_Failed);
	}
}
