/*
 * Lays out the SD main menu in fixed pixel positions, with a vertical offset that centres the
 * content on screens taller than 640. OnCreateMenu builds a background region and a tournament
 * region (only when a background style exists), then the online counter, the play-now and lobby
 * buttons, the mini buttons and, when more than one game is configured, a game selector. Each
 * OnUpdateMenu call shows or hides the ad banner based on ad validity and idle time, and refreshes
 * the tournament banner when poker is configured. Game changes reach the buttons through the
 * selector event, which is detached on destroy. A VIP skin event is attached only while enabled.
 */
using System;

using UnityEngine;

public class MenuMainSD : MenuMain
{
	//============================================================================//
	#region private data

	private TournamentInfo m_TournamentInfo = null;
	/// <summary>
	/// Upcoming flag of the shown tournament; a flip of this flag forces the banner to be rebuilt.
	/// </summary>
	private bool m_IsUpcoming = false;

	//============================================================================//
	private UINode m_TournamentButton = null;
	/// <summary>
	/// Region that hosts the tournament banner. It exists only if OnCreateMenu found a background
	/// style.
	/// </summary>
	private FadeRegion m_TournamentRegion = null;
	//============================================================================//
	private UICasinoButton m_LobbyButton = null;
	private FadeRegion m_BackgroundRegion = null;

	#endregion
	//============================================================================//
	#region proportions

	protected override UnityEngine.Rect? LobbyCenterRect {
		// Central panel in local space: x + 320, y + offset + 25, width - 670, height 492,
		// returned in world space.
		get { return transform.TransformRect(new UnityEngine.Rect(RectInLCS.x + 320.0f, RectInLCS.y + HorizontalOffsetForView + 25.0f, RectInLCS.width - 670.0f, 492.0f)); }
	}
	protected override UnityEngine.Rect? LobbyButtonRect { get { return m_LobbyButton.IsNotNULL() ? m_LobbyButton.RectInWCS : null; } }

	protected override UnityEngine.Rect SaleBannerRect {
		// Converts the world-space centre rect back to local space. An empty Rect stands in when
		// no value is present.
		get { return transform.InverseTransformRect(LobbyCenterRect.HasValue ? LobbyCenterRect.Value : new Rect()); }
	}

	protected override Vector2 TooltipPointer
	{
		get
		{
			// Points at the mini-button container's x, half its height up, less two margins.
			return new UnityEngine.Vector2(m_MiniButtonsContainer.transform.localPosition.x,
				m_MiniButtonsContainer.transform.localPosition.y + m_MiniButtonsContainer.RectInLCS.height / 2.0f - m_MiniButtonsContainer.Margin * 2.0f);
		}
	}

	protected override float FriendSize { get { return 94.0f; } }
	protected override UnityEngine.Rect ProfileRect { get { return new UnityEngine.Rect(12.0f, HorizontalOffsetForView + 21.0f, 282.0f, FriendSize); } }
	protected override UnityEngine.Vector2 FriendsOffset { get { return new UnityEngine.Vector2(12.0f, HorizontalOffsetForView + 118.0f); } }

	/// <summary>
	/// Half of the height beyond 640, plus 95. For example, a height of 768 gives 64 + 95 = 159,
	/// and any height of 640 or less gives 95.
	/// </summary>
	private float HorizontalOffsetForView { get { return UnityEngine.Mathf.Max(0.0f, RectInLCS.height - 640.0f) / 2.0f + 95.0f; } }

	#endregion
	//============================================================================//
	#region private UI properties

	private UIStyle PlayNowIconStyle
	{
		get
		{
			switch (Account.instance.CurrentGame)
			{
				// Poker and any unlisted game fall through to the poker icon.
				case GameID.BLACKJACK: return UIRender.GetStyle("blackjack_button_play_now_icon");
				case GameID.OMAHA: return UIRender.GetStyle("omaha_button_play_now_icon");
				case GameID.ROULETTE: return UIRender.GetStyle("button_play_now_icon");
				case GameID.BACCARAT: return UIRender.GetStyle("baccara_button_play_now_icon");
				case GameID.TCPOKER: return UIRender.GetStyle("tcpoker_button_play_now_icon");
				case GameID.SBPOKER: return UIRender.GetStyle("sbpoker_button_play_now_icon");
				case GameID.SLOTS: return UIRender.GetStyle("slots_button_play_now_icon");

				default: return UIRender.GetStyle("poker_button_play_now_icon");
			}
		}
	}

	/// <summary>
	/// Only roulette uses the plain style; every other game uses the poker-styled button.
	/// </summary>
	private UIStyle PlayNowButtonStyle { get { return Account.instance.CurrentGame == GameID.ROULETTE ? UIRender.GetStyle("play_now_button") : UIRender.GetStyle("poker_play_now_button"); } }

	private UIStyle LobbyIconStyle
	{
		get
		{
			switch (Account.instance.CurrentGame)
			{
				case GameID.BLACKJACK: return UIRender.GetStyle("blackjack_button_lobby_icon");
				case GameID.ROULETTE: return UIRender.GetStyle("button_lobby_icon");
				case GameID.OMAHA: return UIRender.GetStyle("omaha_button_lobby_icon");
				case GameID.BACCARAT: return UIRender.GetStyle("baccarat_button_lobby_icon");
				case GameID.TCPOKER: return UIRender.GetStyle("tcpoker_button_lobby_icon");
				case GameID.SBPOKER: return UIRender.GetStyle("sbpoker_button_lobby_icon");
				case GameID.SLOTS: return UIRender.GetStyle("slots_button_lobby_icon");

				default: return UIRender.GetStyle("poker_button_lobby_icon");
			}
		}
	}

	private UIStyle LobbyButtonStyle { get { return Account.instance.CurrentGame == GameID.ROULETTE ? UIRender.GetStyle("lobby_button") : UIRender.GetStyle("poker_lobby_button"); } }

	#endregion
	//============================================================================//
	#region private processing

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (UIGameSelector.Instance.IsNotNULL())
		{
			// The selector handler is attached in OnCreateMenu, so it is detached here on destroy
			// rather than on disable.
			UIGameSelector.Instance.OnGameChanged -= OnGameChanged;
		}
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		// Matches the subscription in DoEnable, so the handler is attached only while enabled.
		VipManager.instance.OnVipSkinEnable -= UpdateOnlineCounter;
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		VipManager.instance.OnVipSkinEnable += UpdateOnlineCounter;
		UpdateOnlineCounter();
	}

	protected override void OnUpdateMenu()
	{
		base.OnUpdateMenu();

		// Idle time since the last recorded action. Ads are shown or hidden only once it exceeds
		// RemoteConfig.AdsReturnTime.
		float lastActionTimeDuration = UnityEngine.Time.time - m_LastActionTime;

		if (AdvertisingManager.Instance.AdIsValid(AdvertisingManager.AdLocation.LOBBY, CENTRAL_BANNER_ID))
		{
			// A valid ad is shown again only if its region is currently inactive.
			if (!m_AdBannerRegion.Root.gameObject.activeInHierarchy && lastActionTimeDuration > RemoteConfig.AdsReturnTime)
			{
				ShowRegion(m_AdBannerRegion);
			}
		}
		else if (lastActionTimeDuration > RemoteConfig.AdsReturnTime)
		{
			// With no valid ad, the banner region is hidden once idle time passes the same
			// threshold.
			HideRegion(m_AdBannerRegion, true);
		}

		if (AppConfig.GAMES_ID.Contains(GameID.POKER))
		{
			UpdateBanner();
		}
	}

	private void UpdateBanner()
	{
		// Polled on every menu update. The banner is rebuilt only when the priority tournament
		// changes or its upcoming state flips.
		TournamentInfo next = TournamentManager.Instance.GetPriorityTournamentInfo();
		bool nextIsUpcoming = next != null && next.IsUpcoming;
		// The comparison uses the != operator, so a new info object counts as a change.
		bool needRecreate = next != m_TournamentInfo || nextIsUpcoming != m_IsUpcoming;
		m_TournamentInfo = next;
		m_IsUpcoming = nextIsUpcoming;

		if (m_TournamentInfo == null)
		{
			// With no tournament, the region is hidden and the existing button node is left in
			// place.
			HideRegion(m_TournamentRegion, false);
			return;
		}

		if (needRecreate && m_TournamentButton.IsNotNULL())
		{
			// The outdated node is removed. The block below builds a replacement only if IsNULL
			// reports the field as empty.
			m_TournamentButton.Remove();
		}

		if (m_TournamentButton.IsNULL())
		{
			// A null result leaves the field empty, so the next update tries the creation again
			// and calls ShowRegion again.
			m_TournamentButton = CreateTournamentButton(m_TournamentInfo);
			ShowRegion(m_TournamentRegion);
		}
	}

	private UINode CreateTournamentButton(TournamentInfo _Info)
	{
		// Returns null when there is no region, no region root or no centre rect to size the
		// button from.
		if (m_TournamentRegion == null || m_TournamentRegion.Root.IsNULL() || !LobbyCenterRect.HasValue)
		{
			return null;
		}
		Print.Log("Rebuild tournament button");

		// Checks run in order, so the first matching info type picks the button. Each button
		// covers the lobby centre rect, converted into the region root's local space.
		if (_Info is WeeklyTournamentInfo)
		{
			return UITournamentButtonWeekly.Create(m_TournamentRegion.Root, "tournament",
				m_TournamentRegion.Root.transform.InverseTransformRect(LobbyCenterRect.Value), null, _Info as WeeklyTournamentInfo, true);
		}

		if (_Info is PartyInfo)
		{
			return UITournamentButtonParty.Create(m_TournamentRegion.Root, "tournament",
				m_TournamentRegion.Root.transform.InverseTransformRect(LobbyCenterRect.Value), null, _Info as PartyInfo, true);
		}

		if (_Info is BoostTournamentInfo)
		{
			return UITournamentButtonBoost.Create(m_TournamentRegion.Root, "tournament",
				m_TournamentRegion.Root.transform.InverseTransformRect(LobbyCenterRect.Value), null, _Info as BoostTournamentInfo, true);
		}

		if (_Info is MTTTournamentInfo)
		{
			return UITournamentButtonMTT.Create(m_TournamentRegion.Root, "tournament",
				m_TournamentRegion.Root.transform.InverseTransformRect(LobbyCenterRect.Value), null, _Info as MTTTournamentInfo, true);
		}

		if (_Info is RouletteSitNGoInfo)
		{
			// The Sit-n-Go button is created without the info object.
			return UITournamentButtonRouletteSitNGoBig.Create(m_TournamentRegion.Root, "tournament",
				m_TournamentRegion.Root.transform.InverseTransformRect(LobbyCenterRect.Value), null, null, true);
		}
		return null;
	}

	private void UpdateOnlineCounter()
	{
		if (m_OnlineCounter.IsNotNULL())
		{
			// Re-activates the counter; it also runs whenever the VIP skin is enabled.
			m_OnlineCounter.gameObject.SetActive(true);
		}
	}

	protected override void OnCreateMenu()
	{
		base.OnCreateMenu();

		float verticalOffset = HorizontalOffsetForView;

		UIStyle background = UIRender.GetStyle("menu_main_background");
		if (background != null && background != UIStyle.none)
		{
			// Backround
			UnityEngine.Rect backgroundRect = new UnityEngine.Rect(RectInLCS.x + 325.0f, RectInLCS.y + HorizontalOffsetForView + 25.0f + 8.0f,
				RectInLCS.width - 670.0f, 512.0f + UICamera.ScreenRectOffset.bottom);
			backgroundRect.x += 19.0f;
			// One below the lowest region priority, so both regions added here rank below every
			// existing region.
			int renderPriority = LowestRegionPriority - 1;
			m_BackgroundRegion = new FadeRegion(UIImage.Create(m_BackgroundNode, "background_image", backgroundRect, background), true, renderPriority);
			InsertRegion(m_BackgroundRegion);
			// Tournament Button
			m_TournamentRegion = new FadeRegion(UINode.Create(m_BackgroundNode, "tournament_node", m_BackgroundNode.RectInLCS), false, renderPriority);
			InsertRegion(m_TournamentRegion);
		}
		// Builds the first banner immediately instead of waiting for an update.
		UpdateBanner();

		m_OnlineCounter = UIOnlineCounter.Create(m_MenuContentNode, "online_counter", new UnityEngine.Rect(RectInLCS.width - 320.0f, verticalOffset - 10.0f, 304.0f, 35.0f), null);
		UpdateOnlineCounter();

		// Play now at offset + 25 and lobby at offset + 195, both 140 high, which leaves a 30-unit
		// gap between them.
		m_PlayNowButton = CreatePlayNowButton(verticalOffset);
		m_LobbyButton = CreateLobbyButton(verticalOffset);

		m_MiniButtonsContainer = UISingleRowMiniButtons.Create(m_MenuContentNode, "mini_buttons",
			new Rect(RectInLCS.width - 324.0f, verticalOffset + 354.0f, 312.0f, 184.0f), 140.0f, 10);

		// The game selector is created only for multi-game builds that have a menu bar.
		if (AppConfig.GAMES_ID.Count > 1 && m_MenuBar.IsNotNULL())
		{
			UIGameSelector.Instantiate(m_OverlayNode, "game_selector", m_MenuBar.GameSelectorRect);
			if (UIGameSelector.Instance.IsNotNULL())
			{
				UIGameSelector.Instance.OnGameChanged += OnGameChanged;
			}
		}
	}

	protected override void CreateSignInTooltip(String _TooltipMessageID)
	{
		m_Tooltip = UITooltip.Create(m_TooltipNode, "tooltip", TooltipPointer,
			Language.Get("MAIN_SIGN_IN_TOOLTIP_TITLE"), UITooltip.TooltipType.RIGHT, UITooltip.Text(Language.Get(_TooltipMessageID)));
	}

	private UICasinoButton CreatePlayNowButton(float _MainOffset)
	{
		string playNowText = Language.Get("MAIN_PLAY_NOW");
		return UICasinoButton.Create(m_MenuContentNode, "button_playnow",
			new UnityEngine.Rect(RectInLCS.width - 320.0f, _MainOffset + 25.0f, 304.0f, 140.0f),
			(UINode _Container, int _Number, Action _Action) =>
		{
			if (_Number == 0)
			{
				return UICasinoButton.CreateDefaultButton(_Container, _Container.RectInLCS, playNowText, PlayNowIconStyle, PlayNowButtonStyle, _Action);
			}
			else
			{
				return UICasinoButton.CreateCustomButton(_Container, _Container.RectInLCS, playNowText, PlayNowIconStyle, UIRender.GetStyle("casino_playnow_button"), _Action);
			}
		}, UICasinoButton.SelectDefault, PlayNow);
	}

	private UICasinoButton CreateLobbyButton(float _MainOffset)
	{
		string lobbyText = Language.Get("MAIN_LOBBY");
		return UICasinoButton.Create(m_MenuContentNode, "button_lobby",
			new UnityEngine.Rect(RectInLCS.width - 320.0f, _MainOffset + 195.0f, 304.0f, 140.0f),
			(UINode _Container, int _Number, Action _Action) =>
		{
			if (_Number == 0)
			{
				return UICasinoButton.CreateDefaultButton(_Container, _Container.RectInLCS, lobbyText, LobbyIconStyle, LobbyButtonStyle, _Action);
			}
			else
			{
				return UICasinoButton.CreateCustomButton(_Container, _Container.RectInLCS, lobbyText, LobbyIconStyle, UIRender.GetStyle("casino_lobby_button"), _Action);
			}
		}, UICasinoButton.SelectDefault, () => { MenuLobby.Instantiate(null, true, MultiviewSlot.ALL); });
	}

	private void OnGameChanged(GameID _GameID)
	{
		if (m_PlayNowButton.IsNotNULL())
		{
			// Unlike the HD menu, this version has no tournament button to update; the lobby
			// button is updated instead.
			m_PlayNowButton.ChangeGame(_GameID, false);
		}

		if (m_LobbyButton.IsNotNULL())
		{
			m_LobbyButton.ChangeGame(_GameID, false);
		}

		if (m_MiniButtonsContainer.IsNotNULL())
		{
			m_MiniButtonsContainer.ChangeGame(_GameID);
			if (TournamentManager.Instance.GetUnreadCount(_GameID) > 0)
			{
				m_MiniButtonsContainer.ShowButton(MiniButtonType.Tournaments);
			}
		}
	}
	#endregion
}
