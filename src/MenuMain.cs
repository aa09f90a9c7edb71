/*
 * Runs the main lobby menu: one shared instance is either built (HD or SD variant) or re-attached
 * to the top-left multiview slot, and subclasses supply the layout rects and the sign-in tooltip.
 * Banners live in FadeRegions, kept in a list sorted by descending priority, so that only the
 * highest enabled region is visible. Ad banners come from AdvertisingManager requests, and sale
 * banners are rebuilt from PaymentManager store data whenever a payment event fires. Those events
 * are subscribed on attach and released on detach. Each update tracks input idle time and, after a
 * delay, shows a one-time play-now tutorial.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Common base
/// </summary>
public abstract class MenuMain : MenuBase
{
	/// <summary>
	/// Wraps a node with a color attribute and fades its alpha with a coroutine run on a
	/// caller-supplied MonoBehaviour. Enabled is the logical wish to be shown and is kept apart
	/// from the actual alpha and active state; Priority orders the region in m_Regions.
	/// </summary>
	protected class FadeRegion
	{
		/// <summary>
		/// Both times are for a full 0 to 1 change; FadeRoutine scales them by distance, so fading
		/// in from alpha 0.5 takes 0.5 * 0.3 = 0.15 seconds.
		/// </summary>
		private const float FADE_IN_TIME	= 0.3f;
		private const float FADE_OUT_TIME	= 0.1f;

		public UINode					Root { get; private set; }

		public int						Priority { get; set; }
		public bool						Enabled { get; set; }
		/// <summary>
		/// Last requested alpha; StopFade uses it to snap the final state when a fade ends or is
		/// interrupted.
		/// </summary>
		private float					m_Target;
		private readonly UIAttributeColor	m_Color;
		/// <summary>
		/// At most one fade and one pending finish callback exist per region at a time.
		/// </summary>
		private System.Collections.IEnumerator	m_FadeRoutine;
		private System.Action			m_OnFinish;

		public FadeRegion(UINode _Root, bool _Active, int _Priority = int.MaxValue)
		{
			Root = _Root;
			Enabled = _Active;
			Priority = _Priority;
			// The attribute is attached before Toggle so the initial state sets both alpha (1 or
			// 0) and the object's active flag.
			Root.EnableAttribute(m_Color = new UIAttributeColor(Root));
			Toggle(_Active);
		}

		public void FadeIn(MonoBehaviour _Controller, bool _Instant, System.Action _OnFinish = null)
		{
			StartFade(_Controller, 1f, _Instant, FADE_IN_TIME, _OnFinish);
		}

		public void FadeOut(MonoBehaviour _Controller, bool _Instant, System.Action _OnFinish = null)
		{
			StartFade(_Controller, 0f, _Instant, FADE_OUT_TIME, _OnFinish);
		}

		/// <summary>
		/// Ends a running fade by snapping to the target, then runs the pending callback once.
		/// FadeRoutine also ends through here, so the callback fires whether the fade completes or
		/// is cut short. With a null controller nothing happens, not even the callback.
		/// </summary>
		public void StopFade(MonoBehaviour _Controller)
		{
			if (_Controller == null)
				return;

			if(m_FadeRoutine != null)
			{
				_Controller.StopCoroutine(m_FadeRoutine);
				m_FadeRoutine = null;
				// Without this snap an interrupted fade would leave a partial alpha, and a
				// faded-out region would stay active.
				Toggle(m_Target > float.Epsilon);
			}

			if(m_OnFinish != null)
			{
				m_OnFinish();
				m_OnFinish = null;
			}
		}

		private void Toggle(bool _Active)
		{
			if(m_Color != null)
				m_Color.Alpha = _Active ? 1 : 0;

			if (this.Root.IsNotNULL())
				this.Root.gameObject.SetActive(_Active);
		}

		/// <summary>
		/// Cancels any running fade without running its callback; that callback is then replaced by
		/// the new one and never fires.
		/// </summary>
		private void StartFade(MonoBehaviour _Controller, float _Target, bool _Instant, float _FadeTime, System.Action _OnFinish)
		{
			if(_Controller == null)
				return;

			if(m_FadeRoutine != null)
			{
				_Controller.StopCoroutine(m_FadeRoutine);
				m_FadeRoutine = null;
			}

			m_Target = Mathf.Clamp01(_Target);
			m_OnFinish = _OnFinish;

			if(_Instant)
			{
				// if we are Instant, fade out -> deactivate to save both UpdateTreeRoutine and batching
				Toggle(m_Target > float.Epsilon);
			}
			else
			{
				// ensure active
				if (this.Root.IsNotNULL())
					this.Root.gameObject.SetActive(true);

				// A coroutine cannot start on an inactive object, so the fade is replaced by an
				// immediate snap to the target.
				if (_Controller.gameObject.activeInHierarchy)
					_Controller.StartCoroutine(m_FadeRoutine = FadeRoutine(_Controller, _FadeTime));
				else
				{
					Toggle(m_Target > float.Epsilon);
					// m_FadeRoutine is null here, so StopFade only runs the finish callback.
					StopFade(_Controller);
				}
			}
		}

		/// <summary>
		/// time is normalized progress from 0 to 1, advanced by deltaTime / duration. When the
		/// alpha already equals the target, duration is 0, the division gives infinity or NaN, and
		/// the loop exits after its first frame.
		/// </summary>
		private System.Collections.IEnumerator FadeRoutine(MonoBehaviour _Controller, float _FadeTime)
		{
			Print.Log("Start fade region " + this.Root.name + " animation to " + m_Target);

			float source = m_Color.Alpha;
			float duration = Mathf.Abs(source - m_Target) * _FadeTime;
			float time = 0f;
			while (time < 1f)
			{
				m_Color.Alpha = Mathf.Lerp(source, m_Target, time);
				time += Time.deltaTime / duration;
				yield return null;
			}
			// The lerp stops short of the target; StopFade's Toggle sets the exact final alpha and
			// active state.
			StopFade(_Controller);
		}
	}

	/// <summary>
	/// Place ID of the ad whose load and failure callbacks drive m_AdBannerRegion; other ads ignore
	/// those callbacks.
	/// </summary>
	protected const string CENTRAL_BANNER_ID = "lobby_center";
	private const float PLAYNOW_TUTORIAL_DELAY = 5f;

	/// <summary>
	/// Shared across all Instantiate calls until DestroyInstance clears it.
	/// </summary>
	private static MenuMain			m_MenuInstance;
	protected UINode				m_MenuContentNode;

	protected UINode				m_BackgroundNode;
	private UINode					m_BannerNode;
	protected UINode				m_TooltipNode;
	private UINode					m_ForegroundNode;
	protected UINode				m_OverlayNode;

	protected UITooltip				m_Tooltip;

	protected UIOnlineCounter		m_OnlineCounter;

	protected UIMiniButtons			m_MiniButtonsContainer;

	private UIMenuFriendList		m_FriendList;
	protected UICasinoButton		m_PlayNowButton;

	/// <summary>
	/// Used to detect activity on main menu
	/// </summary>
	protected float					m_LastActionTime;

	protected FadeRegion			m_AdBannerRegion;
	protected FadeRegion			m_SaleBannerRegion;

	private UIPlayNowTutorial		m_PlayNowTutorial;

	/// <summary>
	/// Time when the tutorial conditions last became true, so the delay counts from then.
	/// </summary>
	private float					m_PlayNowTipStartTime;
	private bool					m_InvokingPlayNowTipHasStarted = false;
	
	/// <summary>
	/// Banner nodes per ad location; each ad response replaces the list for its location.
	/// </summary>
	private System.Collections.Generic.Dictionary<AdvertisingManager.AdLocation, System.Collections.Generic.List<UINode>>	m_Banners;
	/// <summary>
	/// Sorted by descending priority by InsertRegion: index 0 is the highest, the last entry the
	/// lowest.
	/// </summary>
	private System.Collections.Generic.List<FadeRegion>																		m_Regions;

	protected abstract Rect? LobbyCenterRect { get; }
	protected abstract Rect? LobbyButtonRect { get; }
	protected abstract Rect SaleBannerRect { get; }

	protected abstract Rect ProfileRect { get; }
	protected abstract Vector2 TooltipPointer { get; }
	protected abstract Vector2 FriendsOffset { get; }
	protected abstract float FriendSize { get; }

	/// <summary>
	/// Static so the sign-in tooltip cooldown outlasts a single menu instance; -1000 lets the first
	/// check pass.
	/// </summary>
	private static float m_TooltipTimer = -1000.0f;

	protected abstract void CreateSignInTooltip(string _TooltipMessageID);

	protected MenuMain() { }

	public static void Instantiate()
	{
		Instantiate(true);
	}

	public static void Instantiate(bool _Switch)
	{
		Instantiate(null, _Switch);
	}

	/// <summary>
	/// Removes the current panel. The first call creates the HD or SD view and runs the full Create
	/// sequence; later calls re-attach the existing view and hand the player to Select.
	/// </summary>
	public static void Instantiate(PlayerInfo _Selected, bool _Switch = true)
	{
		RemovePanel();

		if (m_MenuInstance.IsNULL())
		{
			if (AppConfig.IS_HD)
				m_MenuInstance = MenuUtils.CreateAndAttachView<MenuMainHD>(MultiviewSlot.TOP_LEFT, _Switch);
			else
				m_MenuInstance = MenuUtils.CreateAndAttachView<MenuMainSD>(MultiviewSlot.TOP_LEFT, _Switch);

			if (m_MenuInstance.IsNotNULL())
				m_MenuInstance.Create(_Selected);
		}
		else
		{
			MenuUtils.AttachView(MultiviewSlot.TOP_LEFT, m_MenuInstance, _Switch);
			m_MenuInstance.Select(_Selected);
		}
	}

	public static void DestroyInstance()
	{
		if (m_MenuInstance.IsNotNULL())
			m_MenuInstance.Remove();
		m_MenuInstance = null;
	}

	protected override UIMenuBar.MenuKind	MenuKind { get { return UIMenuBar.MenuKind.MAIN; } }
	/// <summary>
	/// True only when no game-selector animation runs, the view is not in the all-slots mode, the
	/// tutorial is still wanted and not already active, and no dialog is open.
	/// </summary>
	private bool							ShowTutorial
	{
		get
		{
			if (UIGameSelector.Instance.IsNotNULL() && (UIGameSelector.Instance.Phase > float.Epsilon || UIGameSelector.Instance.CanTease))
			{
				// some animation in progress - ignore
				return false;
			}

			if (MultiviewManager.Instance.CurrentSlot == MultiviewSlot.ALL)
				return false;

			if (!UIPlayNowTutorial.NeedToShow)
				return false;

			if(m_PlayNowTutorial != null && m_PlayNowTutorial.IsActiveSelf)
				return false;

			if (DialogManager.instance.IsAnyDialogActive)
				return false;

			return true;
		}
	}

	/// <summary>
	/// Both priority getters rely on m_Regions being sorted descending and return 0 for an empty
	/// list, so the first region inserted by OnCreateMenu gets priority 1.
	/// </summary>
	protected int					LowestRegionPriority { get { return m_Regions == null || m_Regions.Count == 0 ? 0 : m_Regions[m_Regions.Count - 1].Priority; } }
	private int						HighestRegionPriority { get { return m_Regions == null || m_Regions.Count == 0 ? 0 : m_Regions[0].Priority; } }
	/// <summary>
	/// Yields no rect when there is no friend list, so GetBannerMetrics leaves it out.
	/// </summary>
	private Rect?					LobbyFriendsRect { get { return m_FriendList.IsNotNULL() ? m_FriendList.RectInWCS : new Rect?(); } }

	/// <summary>
	/// Shows at most one dialog, in the order marathon, push notifications, social login reward,
	/// and otherwise teases the game selector. An explicit argument overrides the account flag, so
	/// passing false for marathon makes notifications the first candidate. Nothing shows while a
	/// table with a session that is not a tutorial is open.
	/// </summary>
	public static void ShowPopupDialogs(bool? _ShowMarathon = null, bool? _ShowNotification = null, bool? _SocialLoginReward = null)
	{
		if (TableManager.Instance.HasTableView(_Table => _Table.Session != null && !_Table.IsTutorial))
			return;

		if(_ShowMarathon ?? Account.instance.MarathonInfo.ShowAutomatically)
		{
			UIDialogMarathon.Instantiate(true);
		}
		else if (_ShowNotification ?? Account.instance.EnableNotificaitonInfo.CanShowMainMenu)
		{
			UIDialogEnablePushNotifications.Instantiate();
		}
		else if (_SocialLoginReward ?? Account.instance.SocialLoginRewardInfo.CanShow)
		{
			UIDialogSocialLoginReward.Instantiate();
		}
		else if(UIGameSelector.Instance.IsNotNULL())
		{
			UIGameSelector.Instance.Tease(1.5f);
		}
	}

	protected override void OnEnableView()
	{
		base.OnEnableView();

		// While the static instance is still unset nothing is shown; Create shows the dialogs
		// itself once the menu is built.
		if (m_MenuInstance.IsNotNULL())
            ShowPopupDialogs();
	}

	public override void OnAttachView(MultiviewSlot _Slot, UINode _Node)
	{
		base.OnAttachView(_Slot, _Node);

		if (this.IsNotNULL() && PaymentManager.Instance != null)
		{
			// These subscriptions pair with the removals in OnDetachView, so the handlers run only
			// while the view is attached.
			PaymentManager.Instance.OnReloaded			+= InitSaleBanner;
			PaymentManager.Instance.OnPurchaseBonusUpdated	+= OnPurchaseBonusUpdated;
			PaymentManager.Instance.OnMarathonBonusUpdated	+= OnMarathonBonusUpdated;
			PaymentManager.Instance.OnPersonalOfferUpdated	+= OnPersonalOfferUpdated;
			PaymentManager.Instance.OnWelcomeBonusUpdated	+= OnWelcomeBonusUpdated;
		}
	}

	public override void OnDetachView()
	{
		base.OnDetachView();

		if (this.IsNotNULL())
		{
			if (m_PlayNowTutorial.IsNotNULL())
				m_PlayNowTutorial.Remove();

			if (PaymentManager.Instance != null)
			{
				PaymentManager.Instance.OnReloaded				-= InitSaleBanner;
				PaymentManager.Instance.OnPurchaseBonusUpdated	-= OnPurchaseBonusUpdated;
				PaymentManager.Instance.OnMarathonBonusUpdated	-= OnMarathonBonusUpdated;
				PaymentManager.Instance.OnPersonalOfferUpdated	-= OnPersonalOfferUpdated;
				PaymentManager.Instance.OnWelcomeBonusUpdated	-= OnWelcomeBonusUpdated;
			}
		}
	}

	protected override void OnCreateMenu()
	{
		base.OnCreateMenu();
		
		m_MenuContentNode		= UINode.Create(m_MenuNode,	"menu_content_node",	RectInLCS);
		m_BackgroundNode		= UINode.Create(m_MenuNode,	"background_node",		RectInLCS);
		m_BannerNode			= UINode.Create(m_MenuNode,	"banner_node",			RectInLCS);
		m_TooltipNode			= UINode.Create(this,		"tooltip_node",			RectInLCS);
		m_ForegroundNode		= UINode.Create(this,		"foreground_node",		RectInLCS);
		m_OverlayNode			= UINode.Create(this,		"overlay_node",			RectInLCS);

		// the higher a banner is, the more priority it has
		int priority = this.HighestRegionPriority + 1;

		m_SaleBannerRegion		= new FadeRegion(UINode.Create(m_BannerNode,	"sale_banner_node",		RectInLCS), false, priority);
		InsertRegion(m_SaleBannerRegion);
		// Trace: the list is empty, so priority is 1 and the sale region is stored as [sale 1].
		// The ad region with priority 1 hits the equal case of the search and goes in at index 0,
		// giving [ad 1, sale 1]; the uniqueness pass then lowers sale to 0, so the ad banner
		// outranks the sale banner.
		m_AdBannerRegion		= new FadeRegion(UINode.Create(m_BannerNode,	"ad_banner_node",		RectInLCS), false, priority);
		InsertRegion(m_AdBannerRegion);

		UIMenuProfile.Create(m_MenuContentNode, "main_profile", ProfileRect, () => MenuProfile.Instantiate(UIProfile.PageType.Info, null));
		m_FriendList		= UIMenuFriendList.Create(m_MenuContentNode, "friend_list", FriendsOffset, FriendSize, (PlayerInfo _Info) => MenuFriends.Instantiate(UIFriends.PageType.Friends, _Info, false), (PlayerInfo _Info) => MenuFriends.Instantiate(UIFriends.PageType.Search, _Info, false));
	}

	protected override void OnUpdateMenu()
	{
		base.OnUpdateMenu();

		// Holding the mouse or a focused text field counts as activity and pushes back the
		// tutorial.
		if (Input.GetMouseButton(0) || UITextField.IsAnyTextfieldFocused)
			m_LastActionTime = Time.time;

        if (ShowTutorial)
        {
			if (m_InvokingPlayNowTipHasStarted == false)
			{
				m_InvokingPlayNowTipHasStarted = true;
				m_PlayNowTipStartTime = Time.time;
			}

			// Both delays must pass: 5 seconds since the conditions became true and 5 seconds
			// without input.
			if ((Time.time - m_PlayNowTipStartTime > PLAYNOW_TUTORIAL_DELAY) && (Time.time - m_LastActionTime > PLAYNOW_TUTORIAL_DELAY))
				ShowPlayNowTutorial();
		}
        else
        {
			// Resetting here restarts the delay the next time the conditions hold.
			if (m_InvokingPlayNowTipHasStarted == true)
				m_InvokingPlayNowTipHasStarted = false;
		}
    }

	protected override void DoEnable()
    {
		base.DoEnable();

		InitBanners();
    }

	protected override void DoDisable()
    {
		base.DoDisable();

		// Stopping fades snaps each region to its target and runs any pending callbacks before the
		// view goes away.
		foreach (FadeRegion region in m_Regions)
		{
			if(region != null)
				region.StopFade(this);
		}

		m_InvokingPlayNowTipHasStarted = false;
	}

	/// <summary>
	/// Order matters: the nodes and regions must exist before OnStartMenu uses the friend list and
	/// InitBanners fills the regions.
	/// </summary>
	private void Create(PlayerInfo _Selected)
	{
		OnCreateMenu(_Selected);

		OnStartMenu();
		InitBanners();
		ShowPopupDialogs();
	}

	protected virtual void Select(PlayerInfo _Selected) { }

	protected virtual void OnCreateMenu(PlayerInfo _Selected)
	{
		OnCreateMenu();
	}

	/// <summary>
	/// A guest gets the sign-in tooltip at most once every two minutes, and only if the sign-in
	/// minibutton comes first. The count used is the login counter, or the post-level-10 counter
	/// under the AB flag. Counts 6 to 10, 11 to 15 and above 15 pick the three messages.
	/// </summary>
	private void OnStartMenu()
	{
		if(Account.instance.LoginType == AccountType.Guest && Time.time - m_TooltipTimer >= 2.0f * 60.0f)
		{
			m_TooltipTimer = Time.time;

			int loginCounter = Account.instance.LoginCounter;
			if (Account.instance.ABTest != null && Account.instance.ABTest.HideSigninMinibutton)
				loginCounter = Account.instance.LoginCounterAfter10Lvl;

			if (loginCounter > 5 && m_MiniButtonsContainer.IsSigninFirst)
			{
				string messageID;
				if (loginCounter <= 10)
					messageID = "MAIN_SIGN_IN_TOOLTIP_MESSAGE";
				else if (loginCounter <= 15)
					messageID = "MAIN_SIGN_IN_TOOLTIP_MESSAGE2";
				else
					messageID = "MAIN_SIGN_IN_TOOLTIP_MESSAGE3";
				CreateSignInTooltip(messageID);
			}
		}

		if(m_FriendList.IsNotNULL())
			m_FriendList.UpdateFriendList();
	}

	/// <summary>
	/// Sets Enabled first, so a region blocked by a higher enabled one is remembered and later
	/// faded in by HideRegion. Once this region has faded in, the finish callback fades out every
	/// lower region. Example: with ad (1) enabled, showing sale (0) only sets its flag.
	/// </summary>
	protected void ShowRegion(FadeRegion _Region, bool _Instant = false)
	{
		if (_Region == null || _Region.Enabled || _Region.Root.IsNULL())
			return;

		_Region.Enabled = true;

		// fade in could also be done by lower regions
		foreach (FadeRegion region in m_Regions)
		{
			if(region.Enabled && region.Priority > _Region.Priority)
				return;
		}

		_Region.FadeIn(this, _Instant, () =>
		{
			// iterate over all lower regions
			foreach (FadeRegion region in m_Regions)
			{
				if(region != null && region.Priority < _Region.Priority)
					region.FadeOut(this, _Instant);
			}
		});
	}

	/// <summary>
	/// Because m_Regions is sorted descending, the first enabled entry is the highest region still
	/// wanted; it is faded in even if it is already visible.
	/// </summary>
	protected void HideRegion(FadeRegion _Region, bool _Instant = false)
	{
		if(_Region == null || _Region.Enabled == false || _Region.Root.IsNULL())
			return;
		_Region.Enabled = false;

		// find next lower region that is supposed to be visible
		foreach (FadeRegion region in m_Regions)
		{
			if(region.Enabled == true)
			{
				region.FadeIn(this, _Instant);
				break;
			}
		}

		_Region.FadeOut(this, _Instant);
	}

	/// <summary>
	/// Keeps m_Regions sorted by descending priority, with fast paths for a new lowest or a new
	/// highest entry.
	/// </summary>
	protected void InsertRegion(FadeRegion _Region)
	{
		if (m_Regions == null)
			m_Regions = new List<FadeRegion>();

		// first element
		if (m_Regions.Count == 0)
		{
			m_Regions.Add(_Region);
			return;
		}

		// smaller than the smallest
		if (_Region.Priority < LowestRegionPriority)
		{
			m_Regions.Add(_Region);
			return;
		}

		// greater than the greatest
		if (_Region.Priority > HighestRegionPriority)
		{
			m_Regions.Insert(0, _Region);
			return;
		}

		// search manually...
		int start = 0;
		int end = m_Regions.Count - 1;
		int index = 0;
		while (start <= end)
		{
			index = (start + end) / 2;
			if (m_Regions[index].Priority > _Region.Priority)
				start = index + 1;
			else if (m_Regions[index].Priority < _Region.Priority)
				end = index - 1;
			else
				break;

			// After each step index is the insertion point so far; the range checks stop at either
			// end of the list.
			index = start;

			if (start >= m_Regions.Count)
			{
				index = m_Regions.Count;
				break;
			}
			if (end < 0)
			{
				index = 0;
				break;
			}
		}

		m_Regions.Insert(index, _Region);

		// ensure unique
		for (int i = 1; i < m_Regions.Count; i++)
		{
			if (m_Regions[i].Priority == m_Regions[i - 1].Priority)
				m_Regions[i].Priority--;
		}
	}

	/// <summary>
	/// Removes the tutorial and marks it as not needed, so playing once stops the hint. The
	/// callback reopens the main menu unless multiview is enabled in Mode2.
	/// </summary>
	protected void PlayNow()
	{
		StatisticManager.LogUIButtonClick("button_playnow");

		System.Action _Callback = () =>
		{
			if (!Account.instance.EnableMultiview || AppConfig.MULTIVIEW_MODE != Project.MultiviewMode.Mode2)
			{
				MenuMain.Instantiate();
			}
		};

		if (m_PlayNowTutorial.IsNotNULL())
			m_PlayNowTutorial.Remove();
		UIPlayNowTutorial.NeedToShow = false;

		TableManager.Instance.PlayNow(Account.instance.CurrentGame, _Callback);
	}

	private void ShowPlayNowTutorial()
	{
		// Clearing the started flag makes OnUpdateMenu restart the delay, so an unusable moment is
		// retried later rather than skipped.
		if (this.IsNULL() || m_PlayNowButton.IsNULL() || MultiviewManager.Instance.GetSlotByView(this) != MultiviewManager.Instance.CurrentSlot)
        {
			m_InvokingPlayNowTipHasStarted = false;
			return;
		}

		m_PlayNowTutorial	= UIPlayNowTutorial.Create(m_ForegroundNode, m_PlayNowButton);
		// NeedToShow is cleared, so the tutorial shows once and ShowTutorial then stays false.
		UIPlayNowTutorial.NeedToShow = false;
	}

	/// <summary>
	/// Converts world-space rects into banner-node local space; any missing rect, or a missing
	/// banner node, leaves that entry out, so the list can be empty.
	/// </summary>
	private List<AdvertisingManager.BannerMetrics> GetBannerMetrics()
	{
		var bannerInfo = new List<AdvertisingManager.BannerMetrics>();
		if (LobbyCenterRect != null && m_BannerNode.IsNotNULL())
			bannerInfo.Add(new AdvertisingManager.BannerMetrics(m_BannerNode.transform.InverseTransformRect(LobbyCenterRect.Value), "lobby_center_rect"));
		if (LobbyFriendsRect != null && m_BannerNode.IsNotNULL())
			bannerInfo.Add(new AdvertisingManager.BannerMetrics(m_BannerNode.transform.InverseTransformRect(LobbyFriendsRect.Value), "lobby_friends_rect"));
		if (LobbyButtonRect != null && m_BannerNode.IsNotNULL())
			bannerInfo.Add(new AdvertisingManager.BannerMetrics(m_BannerNode.transform.InverseTransformRect(LobbyButtonRect.Value), "lobby_button_second_rect"));

		return bannerInfo;
	}

	private void InitBanners()
	{
		if (m_SaleBannerRegion != null)
			InitSaleBanner();
		if (m_AdBannerRegion != null)
			InitAdBanner();
	}

	/// <summary>
	/// Hides the ad region instantly whatever the location, since every ad location shares
	/// m_AdBannerRegion.
	/// </summary>
	private void RemoveBanners(AdvertisingManager.AdLocation _AdLocation)
	{
		if (m_Banners == null || !m_Banners.ContainsKey(_AdLocation))
			return;

		foreach (UINode banner in m_Banners[_AdLocation])
			banner.Remove();
		m_Banners[_AdLocation].Clear();
		HideRegion(m_AdBannerRegion, true);
	}

	private void InitAdBanner(AdvertisingManager.AdLocation _AdLocation = AdvertisingManager.AdLocation.LOBBY)
	{
		// The response can arrive after the view is destroyed, hence the IsNULL check. Old banners
		// for the location are removed before the new ones are built.
		AdvertisingManager.Instance.RequestNewAd(_AdLocation, GetBannerMetrics(), () =>
		{
			if (this.IsNULL())
				return;

			RemoveBanners(_AdLocation);

			if (m_Banners == null)
				m_Banners = new Dictionary<AdvertisingManager.AdLocation, System.Collections.Generic.List<UINode>>();

			// Create Ad Banners
			m_Banners[_AdLocation] = AdvertisingManager.Instance.CreateAdView((Rect _Rect, string _PlaceID) => GetBannerNode(m_AdBannerRegion, _Rect, _PlaceID != CENTRAL_BANNER_ID), UICamera.viewPort, _AdLocation, (string _PlaceID) =>
			{
				if (this.IsNotNULL() && _PlaceID == CENTRAL_BANNER_ID)
					ShowRegion(m_AdBannerRegion);
			}, (string _PlaceID) =>
			{
				if (this.IsNotNULL() && _PlaceID == CENTRAL_BANNER_ID)
					HideRegion(m_AdBannerRegion, true);
			});
		});
	}

	/// <summary>
	/// The four payment handlers ignore their payload and rebuild the sale banner from freshly
	/// requested store data.
	/// </summary>
	private void OnPurchaseBonusUpdated(PurchaseBonus _PurchaseBonus)
	{
		InitSaleBanner();
	}

	private void OnMarathonBonusUpdated(MarathonBonus _MarathonBonus)
	{
		InitSaleBanner();
	}

	private void OnPersonalOfferUpdated(PersonalOffer _PersonalOffer)
	{
		InitSaleBanner();
	}

	private void OnWelcomeBonusUpdated(WelcomeBonus _WelcomeBonus)
	{
		InitSaleBanner();
	}

	private void InitSaleBanner()
	{
		if (this.IsNULL())
			return;

		// Hides at once so an outdated banner is not visible while the store request is pending.
		HideRegion(m_SaleBannerRegion, true);

		if (PaymentManager.Instance != null)
		{
			PaymentManager.Instance.Request((PaymentManager.StoreData _StoreData) =>
			{
				if (this.IsNULL())
					return;

				UINode container = GetBannerNode(m_SaleBannerRegion, SaleBannerRect);
				if (container.IsNULL())
					return;

				// Clears the previous sale banner before the tier sale, global sale or special
				// offer, and welcome bonus builders are tried in that order; the first that
				// succeeds stops the rest.
				container.RemoveAllNodes();

				if (!TryCreateTierSaleBanner(_StoreData, container) && !TryCreateGlobalSaleOrSpecialOfferBanner(_StoreData, container))
					TryCreateWelcomeBonusBanner(_StoreData, container);
			});
		}
	}

	private void TryCreateWelcomeBonusBanner(PaymentManager.StoreData _StoreData, UINode _Root)
	{
		// Shown when a welcome bonus exists but cannot be claimed yet.
		if (_StoreData.WelcomeBonus != null && !_StoreData.WelcomeBonus.CanClaim && UIWelcomeBonusBanner.CanShow)
		{
			UIWelcomeBonusBanner.Create(_Root, "welcome_bonus_banner", SaleBannerRect, () =>
			{
				if (this.IsNotNULL())
					HideRegion(m_SaleBannerRegion, true);
			});
			ShowRegion(m_SaleBannerRegion);
		}
	}

	private bool TryCreateGlobalSaleOrSpecialOfferBanner(PaymentManager.StoreData _StoreData, UINode _Root)
	{
		var earlyFinishedOfferType = PaymentManager.Instance != null ? PaymentManager.Instance.GetEarlyFinishedOfferType() : new KeyValuePair<System.DateTime, NewsFeed.SpecialOfferType>?();
		if (_StoreData.Appearance != null && _StoreData.Appearance.Active && _StoreData.Appearance.SaleTimeOver > System.DateTime.Now)
		{
			// The global sale wins unless an early-finished offer ends no later than the sale
			// does.
			if (earlyFinishedOfferType == null || earlyFinishedOfferType.Value.Key > _StoreData.Appearance.SaleTimeOver)
			{
				KeyValuePair<StoreItem.ItemType, PaymentManager.ItemAppearance> item = _StoreData.Appearance.FirstOrDefault(); // Get first item on sale
				// An empty appearance gives a default pair with a null Value; returning false here
				// skips the special offer check, so the welcome bonus is tried next.
				if (item.Value == null)
					return false;
				// This banner shows the region through its own callback, unlike the other
				// builders, which call ShowRegion right away.
				UIStoreGlobalSaleBanner.Create(_Root, "store_banner", SaleBannerRect, item.Key, _StoreData.Appearance.SaleID, _StoreData.Appearance.SaleBanner, _StoreData.Appearance.SaleBackgroundColor, _StoreData.Appearance.SaleTimerColor, _StoreData.Appearance.SaleTimeOver, () =>
				{
					if (this.IsNotNULL())
						ShowRegion(m_SaleBannerRegion);
				}, () =>
				{
					if (this.IsNotNULL())
						HideRegion(m_SaleBannerRegion, true);
				});
				return true;
			}
		}
		if (earlyFinishedOfferType != null)
		{
			UISpecialOfferBanner.Create(_Root, "special_offer_banner", SaleBannerRect, earlyFinishedOfferType.Value.Value, () =>
			{
				if (this.IsNotNULL())
					HideRegion(m_SaleBannerRegion, true);
			});
			ShowRegion(m_SaleBannerRegion);
			return true;
		}
		return false;
	}

	private bool TryCreateTierSaleBanner(PaymentManager.StoreData _StoreData, UINode _Root)
	{
		List<StoreTier> tierItems = _StoreData.GetStoreTiers<StoreTier>(StoreItem.ItemType.CHIPS, StoreItem.ItemType.COINS);
		// Chips first
		tierItems.Sort((StoreTier _Tier0, StoreTier _Tier1) =>
		{
			// Chips come before coins, and within a type tiers sort by cost, highest first: chips
			// 10, chips 20, coins 5 become chips 20, chips 10, coins 5.
			return _Tier0.Type != _Tier1.Type ? _Tier0.Type == StoreItem.ItemType.CHIPS ? -1 : 1 : _Tier1.Cost.CompareTo(_Tier0.Cost);
		});
		StoreTier tierOnSale = tierItems.FirstOrDefault(_Item => _Item.SaleTimeout.TotalSeconds > 0.0);
		if (tierOnSale == null) // none tier on sale?
			return false;

		UIStoreTierSaleBanner.Create(_Root, "store_banner", SaleBannerRect, tierOnSale, _StoreData.WelcomeBonus, () =>
		{
			if (this.IsNotNULL())
				HideRegion(m_SaleBannerRegion, true);
		});
		ShowRegion(m_SaleBannerRegion);
		return true;
	}

	private UINode GetBannerNode(FadeRegion _Region, Rect _Rect, bool _ForceShow = false)
	{
		// A rect reaching past the tooltip pointer's x hides the tooltip, and the banner goes on
		// the shared banner node. The shared node is also used when forced or when the region has
		// no root; otherwise the banner sits under the region root and fades with it.
		bool showTooltip = _Rect.xMax > TooltipPointer.x;
		if (_ForceShow || showTooltip || _Region == null || _Region.Root.IsNULL())
		{
			if (showTooltip && m_Tooltip.IsNotNULL())
				m_Tooltip.Disappear();
			return m_BannerNode;
		}
		return _Region.Root;
	}
}
