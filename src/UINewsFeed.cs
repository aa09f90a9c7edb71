/*
 * Builds a news feed panel with a scrollable list of enabled categories on the left and the
 * selected category's own view on the right. While enabled, it subscribes to many manager and sink
 * events. Each handler calls RefreshEventList(false), which syncs the set of shown categories,
 * re-queries the list when visibility changed, and then either refreshes the selected category's
 * view in place or rebuilds it through OnCategorySelect. m_CreatingViews is raised while views are
 * built or refreshed, so events fired during that work are ignored. The static counters add up
 * badge counts over all categories and split them into major (non-minor) and minor unread items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NewsFeed;
using UnityEngine;

public class UINewsFeed : UINode
{
	private UINode m_Content;
	private UINode m_CategoryView;
	/// <summary>
	/// Holds the single selected item and its view; RefreshEventList, OnUpdateCategories and
	/// LogNewsFeedState all read the selection from here.
	/// </summary>
	private UIObjectsList.SingleSelector m_CategorySelector;
	private UIObjectsList m_Categories;
	/// <summary>
	/// View returned by the selected category's CreateView; it is handed back to RefreshView, and
	/// its ArrowOffset is kept aligned with the selected list item.
	/// </summary>
	private UIGrouppedEventsList m_MainList;

	/// <summary>
	/// Re-entrancy guard: true while a category view is being created or refreshed, and
	/// RefreshEventList returns at once while it is set.
	/// </summary>
	private bool m_CreatingViews;
	/// <summary>
	/// Category types currently believed visible. GetCategories only adds to it, and
	/// RefreshEventList toggles entries whose IsEnabled state differs, which is how visibility
	/// changes are detected.
	/// </summary>
	private readonly HashSet<ServerEventType> m_ShownCategories = new HashSet<ServerEventType>();

	/// <summary>
	/// Creates the node and lays it out; with _OpenCategory left as None, Create picks the category
	/// to open itself.
	/// </summary>
	public static UINewsFeed Create(UINode _Parent, string _Id, Rect _Rect, ServerEventType _OpenCategory = ServerEventType.None)
	{
		UINewsFeed feed = UITools.CreateObject<UINewsFeed>(_Parent, _Id);
		feed.Create(_Rect, _OpenCategory);
		return feed;
	}

	/// <summary>
	/// Each subscription here has a matching removal in DoDisable, behind the same null checks, so
	/// managers without an instance are simply skipped.
	/// </summary>
	protected override void DoEnable()
	{
		base.DoEnable();
		EventManager.OnUpdateEvents += this.EventManager_OnUpdateEvents;
		EventSink.SaleStarted += this.EventSink_SaleUpdate;
		EventSink.SaleFinished += this.EventSink_SaleUpdate;
		if (TournamentManager.Instance != null)
		{
			TournamentManager.Instance.PartySchedule.OnStarted += this.PartyStarted;
			TournamentManager.Instance.PartySchedule.OnFinished += this.PartyFinished;
			TournamentManager.Instance.PartySchedule.OnSoonChanged += this.SoonPartyChanged;
			TournamentManager.Instance.WeeklySchedule.OnStarted += this.OnWeeklyTournamentStarted;
			TournamentManager.Instance.WeeklySchedule.OnFinished += this.OnWeeklyTournamentFinished;
			TournamentManager.Instance.WeeklySchedule.OnSoonChanged += this.SoonWeeklyTournamentChanged;
			TournamentManager.Instance.BoostSchedule.OnStarted += this.OnBoostTournamentStarted;
			TournamentManager.Instance.BoostSchedule.OnFinished += this.OnBoostTournamentFinished;
			TournamentManager.Instance.BoostSchedule.OnSoonChanged += this.SoonBoostTournamentChanged;
			TournamentManager.Instance.MTTSchedule.OnStarted += this.OnMTTTournamentStarted;
			TournamentManager.Instance.MTTSchedule.OnFinished += this.OnMTTTournamentFinished;
			TournamentManager.Instance.MTTSchedule.OnSoonChanged += this.SoonMTTTournamentChanged;
			TournamentManager.Instance.RouletteSitNGoSchedule.OnStarted += this.OnRouletteSitNGoStarted;
			TournamentManager.Instance.RouletteSitNGoSchedule.OnFinished += this.OnRouletteSitNGoFinished;
			TournamentManager.Instance.RouletteSitNGoSchedule.OnSoonChanged += this.SoonRouletteSitNGoChanged;
		}
		EventSink.WeeklyTournamentFinished += this.OnWeeklyTournamentResult;
		if (DailyQuestManager.Instance != null)
			DailyQuestManager.Instance.OnUpdateQuest += this.DailyQuestManager_OnQuestUpdated;

		if (CollectionManager.Instance != null)
			CollectionManager.Instance.OnUpdateCollection += this.CollectionManager_OnUpdateEvents;

		if (AchievementManager.Instance != null)
			AchievementManager.Instance.GotNextAchievements += this.AchievementManager_GotNextAchievements;

		if (PaymentManager.Instance != null)
		{
			PaymentManager.Instance.OnPurchaseBonusUpdated += this.PaymentManager_OnPurchaseBonusUpdated;
			PaymentManager.Instance.OnMarathonBonusUpdated += this.PaymentManager_OnMarathonBonusUpdated;
			PaymentManager.Instance.OnPersonalOfferUpdated += this.PaymentManager_OnPersonalOfferUpdated;
			PaymentManager.Instance.OnWelcomeBonusUpdated += this.PaymentManager_OnWelcomeBonusUpdated;
		}
		// The instant refresh forces a category re-query and, when major unread items exist, jumps
		// the selection to the first (highest-weighted) category.
		this.RefreshEventList(true);

        // Logging needs a populated list, because LogNewsFeedState reads the list items and the
        // current selection.
        if (ExtensionUINode.IsNotNULL(this.m_Categories) && this.m_Categories.Items != null && this.m_Categories.Items.Count > 0)
        {
            this.LogNewsFeedState();
        }
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		EventManager.OnUpdateEvents -= this.EventManager_OnUpdateEvents;
		EventSink.SaleStarted -= this.EventSink_SaleUpdate;
		EventSink.SaleFinished -= this.EventSink_SaleUpdate;
		if (TournamentManager.Instance != null)
		{
			TournamentManager.Instance.PartySchedule.OnStarted -= this.PartyStarted;
			TournamentManager.Instance.PartySchedule.OnFinished -= this.PartyFinished;
			TournamentManager.Instance.PartySchedule.OnSoonChanged -= this.SoonPartyChanged;
			TournamentManager.Instance.WeeklySchedule.OnStarted -= this.OnWeeklyTournamentStarted;
			TournamentManager.Instance.WeeklySchedule.OnFinished -= this.OnWeeklyTournamentFinished;
			TournamentManager.Instance.WeeklySchedule.OnSoonChanged -= this.SoonWeeklyTournamentChanged;
			TournamentManager.Instance.BoostSchedule.OnStarted -= this.OnBoostTournamentStarted;
			TournamentManager.Instance.BoostSchedule.OnFinished -= this.OnBoostTournamentFinished;
			TournamentManager.Instance.BoostSchedule.OnSoonChanged -= this.SoonBoostTournamentChanged;
			TournamentManager.Instance.MTTSchedule.OnStarted -= this.OnMTTTournamentStarted;
			TournamentManager.Instance.MTTSchedule.OnFinished -= this.OnMTTTournamentFinished;
			TournamentManager.Instance.MTTSchedule.OnSoonChanged -= this.SoonMTTTournamentChanged;
			TournamentManager.Instance.RouletteSitNGoSchedule.OnStarted -= this.OnRouletteSitNGoStarted;
			TournamentManager.Instance.RouletteSitNGoSchedule.OnFinished -= this.OnRouletteSitNGoFinished;
			TournamentManager.Instance.RouletteSitNGoSchedule.OnSoonChanged -= this.SoonRouletteSitNGoChanged;
		}
		EventSink.WeeklyTournamentFinished -= this.OnWeeklyTournamentResult;
		if (DailyQuestManager.Instance != null)
			DailyQuestManager.Instance.OnUpdateQuest -= this.DailyQuestManager_OnQuestUpdated;

		if (CollectionManager.Instance != null)
			CollectionManager.Instance.OnUpdateCollection -= this.CollectionManager_OnUpdateEvents;

		if (AchievementManager.Instance != null)
			AchievementManager.Instance.GotNextAchievements -= this.AchievementManager_GotNextAchievements;

		if (PaymentManager.Instance != null)
		{
			PaymentManager.Instance.OnPurchaseBonusUpdated -= this.PaymentManager_OnPurchaseBonusUpdated;
			PaymentManager.Instance.OnMarathonBonusUpdated -= this.PaymentManager_OnMarathonBonusUpdated;
			PaymentManager.Instance.OnPersonalOfferUpdated -= this.PaymentManager_OnPersonalOfferUpdated;
			PaymentManager.Instance.OnWelcomeBonusUpdated -= this.PaymentManager_OnWelcomeBonusUpdated;
		}
	}

	/// <summary>
	/// Sums badge counts of every category in the manager, enabled or not, whose badge is not
	/// minor; a category with 2 major and one with 3 minor give 2 here.
	/// </summary>
	public static int GetUnreadMajorCount()
	{
		int count = 0;
		foreach (NewsFeedCategory category in NewsFeedCategoryManager.Instance.Categories.Values)
		{
			if (!category.IsMinorBadge())
				count += category.GetBadgeCountForCategory();
		}
		return count;
	}

	/// <summary>
	/// Mirror of GetUnreadMajorCount that counts only minor-badge categories; with the same example
	/// it returns 3.
	/// </summary>
	public static int GetUnreadMinorCount()
	{
		int count = 0;
		foreach (NewsFeedCategory category in NewsFeedCategoryManager.Instance.Categories.Values)
		{
			if (category.IsMinorBadge())
				count += category.GetBadgeCountForCategory();
		}
		return count;
	}

	/// <summary>
	/// Major counts take precedence: with 2 major and 3 minor this returns 2, and only when no
	/// major items exist does it fall back to the minor total, 3.
	/// </summary>
	public static int GetUnreadCount()
	{
		int count = GetUnreadMajorCount();
		if (count > 0)
			return count;
		return GetUnreadMinorCount();
	}

	/// <summary>
	/// True when every category that has a positive badge is minor, and also true when no category
	/// has any badge at all.
	/// </summary>
	public static bool IsMinorBadge()
	{
		return NewsFeedCategoryManager.Instance.Categories.Values.All(_Category => _Category.GetBadgeCountForCategory() <= 0 || _Category.IsMinorBadge());
	}

	public void Create(Rect _Rect, ServerEventType _OpenCategory)
	{
		base.Create(_Rect);

		// With multiview enabled, 45 units are taken off the bottom of the inner frame instead of
		// 17.
		var verticalOffset = Account.instance.EnableMultiview ? 45 : 17;
		var innerFrameRect = new Rect(this.RectInLCS.x, this.RectInLCS.y, this.RectInLCS.width, this.RectInLCS.height - verticalOffset);
		var innerFrameStyle = Account.instance.EnableMultiview && UICamera.ScreenRectOffset == RectOffs.zero
			? UIRender.GetStyle("menu_inner_frame_multiview")
			: UIRender.GetStyle("menu_inner_frame");
		// The style's padding shrinks the frame rect into the area that holds the background and
		// all content.
		var contentRect = innerFrameStyle.Padding.Remove(innerFrameRect);
		UIImage.Create(this, "inner_frame_background", contentRect, UIRender.GetStyle("news_feed_back_pattern"));

		this.m_Content = UINode.Create(this, "content", contentRect);
		this.m_Content.EnableAttribute(UIAttributeClipping.ID, true);
		// Selector width is fixed at 335 from 1060 up; below that it is 305 + (width - 884) / 3.4,
		// so 884 gives 305 and 1000 gives about 339.1.
		var categoriesWidth = _Rect.width >= 1060 ? 335f : (305f + (_Rect.width - 884f) / 3.4f);
		// The category view starts 13 units left of the selector's right edge and runs 9 units
		// past the remaining width, so the two overlap slightly.
		this.m_CategoryView = UINode.Create(this.m_Content, "category_view", new Rect(categoriesWidth-13, 0, contentRect.width-categoriesWidth+9, contentRect.height));

		// Items come from GetCategories and are built by CreateCategory; a user selection goes
		// through OnCategorySelect as non-instant, which recenters the list.
		this.m_Categories = UIObjectsList.Create(this.m_Content, "categories_selector", new Rect(0, 0, categoriesWidth, contentRect.height), this.GetCategories, CreateCategory, this.m_CategorySelector = new UIObjectsList.SingleSelector(false, _Object => this.OnCategorySelect(_Object, false)), _ObjectStyle: "news_feed_categories_selector");
		this.m_Categories.SearchAgainUsingLastQuery(true);
		// Scrolling the selector moves the selected item, so the main list's arrow is realigned on
		// each draggable update.
		this.m_Categories.Draggable.OnUpdate += this.OnUpdateCategories;

        UIFrame.Create(this, "inner_frame", innerFrameRect, innerFrameStyle);

        // An explicit category wins; otherwise the last opened one is restored, but only when
        // nothing major is unread, so that major items surface first from the top of the weighted
        // list.
        ServerEventType openCategory = _OpenCategory;
        if (openCategory == ServerEventType.None && GetUnreadMajorCount() == 0 && Account.instance.LastOpenedNewsFeedCategory != ServerEventType.None)
            openCategory = Account.instance.LastOpenedNewsFeedCategory;
        if (openCategory == ServerEventType.None)
            this.m_Categories.SelectFirstOrDefault(_Item => true);
        else
            this.SelectCategory(openCategory);
        // When payment data arrives, a non-instant refresh updates the feed without moving the
        // selection.
        if (PaymentManager.Instance != null)
            PaymentManager.Instance.Request(_Data => this.RefreshEventList(false));
        this.LogNewsFeedState();
        
    }

	/// <summary>
	/// None is ignored; otherwise the first list item that is a NewsFeedCategory of that type is
	/// selected.
	/// </summary>
	public void SelectCategory(ServerEventType _Category)
	{
		if(_Category == ServerEventType.None)
			return;
		this.m_Categories.SelectFirstOrDefault(_Item => _Item is NewsFeedCategory && ((NewsFeedCategory)_Item).Type == _Category);
	}

	/// <summary>
	/// The query is ignored: the list always holds all enabled categories, each type is recorded as
	/// shown, and they are sorted by descending weight before being passed to the response.
	/// </summary>
	private void GetCategories(string _Query, int _QueryId, bool _Reset, UIObjectsList.ResponseDelegate _Response)
	{
		List<NewsFeedCategory> result = GetAllCategories().ToList();
		foreach (NewsFeedCategory category in result)
			this.m_ShownCategories.Add(category.Type);
		result.Sort((NewsFeedCategory _Category0, NewsFeedCategory _Category1) => GetCategoryWeight(_Category1).CompareTo(GetCategoryWeight(_Category0)));

		if(_Response != null)
			_Response(new ArrayList(result), _QueryId, _Reset);
	}

	/// <summary>
	/// A category with a major badge gets 1000 extra, so weight 5 with a major badge (1005) sorts
	/// above weight 50 without one (50); minor badges add nothing.
	/// </summary>
	private static int GetCategoryWeight(NewsFeedCategory _Category)
	{
		return (_Category.GetBadgeCountForCategory() > 0 && !_Category.IsMinorBadge() ? 1000 : 0) + _Category.Weight;
	}

	private static IEnumerable<NewsFeedCategory> GetAllCategories()
	{
		return NewsFeedCategoryManager.Instance.Categories.Values.Where(_Category => _Category.IsEnabled());
	}

	/// <summary>
	/// Big categories get 150-unit rows with the big style, the rest 100-unit rows; a null item
	/// yields no view.
	/// </summary>
	private static UIObjectsListItem CreateCategory(UINode _Group, string _Background, object _Item, int _Index)
	{
		NewsFeedCategory category = (NewsFeedCategory)_Item;
		if (category != null)
			return UINewsFeedCategoryView.Create(_Group, "support_category", new Rect(0, 0, _Group.RectInLCS.width, category.IsBig ? 150 : 100), category, category.IsBig ? "news_feed_categories_selector_big" : "news_feed_categories_selector");
		return null;
	}

	private void RefreshEventList(bool _Instant)
	{
		// Callbacks can arrive after this node is destroyed or while it is inactive, so both cases
		// return early.
		if (ExtensionUINode.IsNULL(this))
			return;
		if (this.m_CreatingViews || !this.gameObject.activeInHierarchy)
			return;
		if (ExtensionUINode.IsNotNULL(this.m_Categories))
		{
			// An instant refresh always re-queries the list, even when no category's visibility
			// changed.
			bool categoryVisibilityChanged = _Instant;
			foreach (NewsFeedCategory category in NewsFeedCategoryManager.Instance.Categories.Values)
			{
				// A category counts as changed when its enabled state disagrees with
				// m_ShownCategories; the set is then toggled to match.
				if (category.IsEnabled() != this.m_ShownCategories.Contains(category.Type))
				{
					categoryVisibilityChanged = true;
					if (this.m_ShownCategories.Contains(category.Type))
						this.m_ShownCategories.Remove(category.Type);
					else
						this.m_ShownCategories.Add(category.Type);
				}
			}
			if (categoryVisibilityChanged)
				this.m_Categories.SearchAgainUsingLastQuery(_Reset: false);
			// The selection is captured before SelectFirstOrDefault may change it, so the check
			// below can tell whether it moved.
			NewsFeedCategory selectedCategory = this.m_CategorySelector.SelectedItem as NewsFeedCategory;
			// Jumping to the top category for major unread items happens only on instant
			// refreshes, so background events never steal the user's selection.
			bool selectMajor = GetUnreadMajorCount() > 0 && _Instant;
			if (selectedCategory == null || selectMajor)
				this.m_Categories.SelectFirstOrDefault(_Item => true);
			if(selectedCategory != null)
			{
				// If the jump moved the selection to another category, the previously selected one
				// is not refreshed here.
				if(!selectMajor || this.m_CategorySelector.SelectedItem == selectedCategory)
				{
					// True from RefreshView means the view must be rebuilt via OnCategorySelect;
					// false means it was updated in place and only the arrow is realigned.
					if (this.RefreshCategory(selectedCategory, _Instant))
						this.OnCategorySelect(selectedCategory, _Instant);
					else
						this.OnUpdateCategories(_Instant);
				}
			}
		}
		else if (ExtensionUINode.IsNotNULL(this.m_MainList))
			this.m_CategoryView.RemoveAllNodes();
	}

	/// <summary>
	/// Raises m_CreatingViews around RefreshView so any events it triggers do not re-enter
	/// RefreshEventList.
	/// </summary>
	private bool RefreshCategory(NewsFeedCategory _Category, bool _Instant)
	{
		this.m_CreatingViews = true;
		bool result = _Category.RefreshView(this.m_MainList, _Instant);
		this.m_CreatingViews = false;
		return result;
	}

	private void EventSink_SaleUpdate(ServerEventArgs _Args)
	{
		this.RefreshEventList(false);
	}

	private void EventManager_OnUpdateEvents(ServerEventType _Type)
	{
		this.RefreshEventList(false);
	}

	private void DailyQuestManager_OnQuestUpdated(QuestUpdatedEventArgs _Args)
	{
		this.RefreshEventList(false);
	}

	private void CollectionManager_OnUpdateEvents(Collection _Collection, bool _StatCehanged)
	{
		this.RefreshEventList(false);
	}

	private void PaymentManager_OnPurchaseBonusUpdated(PurchaseBonus _PurchaseBonus)
	{
		this.RefreshEventList(false);
	}

	private void PaymentManager_OnMarathonBonusUpdated(MarathonBonus _MarathonBonus)
	{
		this.RefreshEventList(false);
	}

	private void PaymentManager_OnPersonalOfferUpdated(PersonalOffer _PersonalOffer)
	{
		this.RefreshEventList(false);
	}

	private void PaymentManager_OnWelcomeBonusUpdated(WelcomeBonus _WelcomeBonus)
	{
		this.RefreshEventList(false);
	}

	private void AchievementManager_GotNextAchievements()
	{
		this.RefreshEventList(false);
	}

	/// <summary>
	/// Replaces the right pane with the new category's view, realigns the arrow, and stores the
	/// type in Account so Create can reopen it next time. Recentering is skipped for instant
	/// changes, and the guard flag covers the whole rebuild.
	/// </summary>
	private void OnCategorySelect(object _NewCategory, bool _Instant)
	{
		this.m_CreatingViews = true;
		this.m_CategoryView.RemoveAllNodes();
		this.m_MainList = ((NewsFeedCategory)_NewCategory).CreateView(this.m_CategoryView);
		this.OnUpdateCategories(true, false);
		Account.instance.LastOpenedNewsFeedCategory = ((NewsFeedCategory)_NewCategory).Type;
		if (!_Instant)
			this.m_Categories.Draggable.Recenter(this.m_CategorySelector.SelectedView, false);
		this.m_CreatingViews = false;
	}

	/// <summary>
	/// The arrow offset is the selected item's position in the main list's local space plus half
	/// the item's height; an item at local y 200 and 100 high gives 250.
	/// </summary>
	private void OnUpdateCategories(bool _Instant, bool _Scrolled=false)
	{
		if (ExtensionUINode.IsNULL(this.m_MainList)) return;

		UIObjectsListItem currentView = this.m_CategorySelector.SelectedView;
		if (ExtensionUINode.IsNULL(currentView)) return;

		this.m_MainList.ArrowOffset = this.m_MainList.transform.InverseTransformPoint(currentView.transform.position).y + 0.5f * currentView.Rect.height;
	}

    /// <summary>
    /// Nothing is logged when no category is selected; otherwise all list items and the selected
    /// type are sent.
    /// </summary>
    private void LogNewsFeedState()
    {
        NewsFeedCategory currentCategory = this.m_CategorySelector.SelectedItem as NewsFeedCategory;
        if (currentCategory != null)
        {
            var categories = this.m_Categories.Items;
            StatisticManager.LogNewsFeedState(categories.Cast<object>(), currentCategory.Type);
        }
    }

	#region Tournament callbacks

	/// <summary>
	/// Every schedule and tournament callback below ignores its argument and requests a non-instant
	/// refresh, which keeps the current selection.
	/// </summary>
	private void SoonPartyChanged(PartyInfo _PartyInfo)
	{
		this.RefreshEventList(false);
	}

	private void PartyFinished(PartyInfo _PartyInfo)
	{
		this.RefreshEventList(false);
	}

	private void PartyStarted(ServerEventArgs _Args)
	{
		this.RefreshEventList(false);
	}

	private void SoonWeeklyTournamentChanged(WeeklyTournamentInfo _Info)
	{
		this.RefreshEventList(false);
	}

	private void OnWeeklyTournamentStarted(ServerEventArgs _Args)
	{
		this.RefreshEventList(false);
	}

	private void OnWeeklyTournamentFinished(WeeklyTournamentInfo _Info)
	{
		this.RefreshEventList(false);
	}

	private void SoonBoostTournamentChanged(BoostTournamentInfo _Args)
	{
		this.RefreshEventList(false);
	}

	private void OnBoostTournamentStarted(ServerEventArgs _Args)
	{
		this.RefreshEventList(false);
	}

	private void OnBoostTournamentFinished(BoostTournamentInfo _Info)
	{
		this.RefreshEventList(false);
	}

	private void SoonRouletteSitNGoChanged(RouletteSitNGoInfo _Args)
	{
		this.RefreshEventList(false);
	}

	private void OnRouletteSitNGoStarted(ServerEventArgs _Args)
	{
		this.RefreshEventList(false);
	}

	private void OnRouletteSitNGoFinished(RouletteSitNGoInfo _Info)
	{
		this.RefreshEventList(false);
	}

	private void SoonMTTTournamentChanged(MTTTournamentInfo _Args)
	{
		this.RefreshEventList(false);
	}

	private void OnMTTTournamentStarted(ServerEventArgs _Args)
	{
		this.RefreshEventList(false);
	}

	private void OnMTTTournamentFinished(MTTTournamentInfo _Info)
	{
		this.RefreshEventList(false);
	}

	private void OnWeeklyTournamentResult(WeeklyTournamentFinishedEventArgs _Args)
	{
		this.RefreshEventList(false);
	}

	#endregion
}
