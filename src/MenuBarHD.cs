/*
 * Builds and runs the top menu bar on HD screens: a translucent frame, a row of fixed-width menu
 * buttons with unread badges, and a centre area that holds either a game selector or a game title.
 * Create lays out the controls once. CheckGame then decides whether the centre shows the selector
 * or a single table's title, and crossfades between them with a coroutine. It is re-run when the
 * multiview slot changes or the VIP skin is enabled. Every frame, Update fades or restores the
 * multiview backdrop, and DoAwake/DoDestroy subscribe and unsubscribe the shared events and keep
 * the static Instance.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Menu bar for HD devices
/// </summary>
public class MenuBarHD : UIMenuBar
{
	// Public fields

	public const float MIDDLE_LINE_Y = 38;
	public const float LABEL_HEIGHT = 21;
	public const float DEFAULT_OPACITY = 0.5f;

	// Private fields

	private UINode m_MultiviewBackGround;
	/// <summary>
	/// Last seen value of ShowBackground; null until the first background update, so the first call
	/// only records it and starts no fade.
	/// </summary>
	private bool? m_PrevShowBgValue;
	/// <summary>
	/// Time.time at which the multiview backdrop began to fade out.
	/// </summary>
	private float m_StartShowTime;
	private UIImage m_Background;
	/// <summary>
	/// Gap between the left and right button groups, filled in by Create; UpdateGameTitle uses its
	/// size when a game has no title style.
	/// </summary>
	private Rect m_CentralRect;
	private UINode m_SelectorNode;
	private UINode m_TitleNode;
	private Coroutine m_ChangeCoroutine;
	private float m_Opacity = DEFAULT_OPACITY;
	/// <summary>
	/// Starts true to match the initial layout, where the selector node is visible and the title
	/// node is hidden.
	/// </summary>
	private bool m_ShowingSelector = true;

	/// <summary>
	/// Gets the current menu bar instance.
	/// </summary>
	public static MenuBarHD Instance { get; private set; }

	/// <summary>
	/// Creates the MenuBarHD dialog.
	/// </summary>
	public static void Instantiate()
	{
		if (Instance.IsNotNULL())
		{
			Print.LogError("Cant create menu bar becasuse it is already created");
		}

		Instance = Utility.CreateObject<MenuBarHD>(Account.instance.DialogHolder.transform, ID);
	}


	public override Rect GameSelectorRect
	{
		get
		{
			float width = 270f;
			// Centres a 270-wide box in the bar, 16 below the top and 26 shorter. With zero
			// padding on a 1920-wide camera this is (825, 16, 270, 34).
			return new Rect(GeneralRect.center.x - (width / 2), GeneralRect.y + 16f, width, GeneralRect.height - 26f);
		}
	}

	/// <summary>
	/// Gets height of rectangle.
	/// </summary>
	public static float ViewHeight
	{
		get
		{
			return 60;
		}
	}


	public float Opacity
	{
		set
		{
			// Skips the work when the value is unchanged. Before Create runs, the value is only
			// stored and is applied when the frame is built.
			if (m_Opacity == value)
			{
				return;
			}

			m_Opacity = value;
			if (m_Background.IsNotNULL())
			{
				m_Background.SetAlpha(m_Opacity);
			}
		}
	}

	private float Padding
	{
		get
		{
			// The 2-unit inset is used only when the app ships exactly one game and that game is
			// one of the five listed; otherwise the bar runs edge to edge.
			if (AppConfig.GAMES_ID.Count == 1)
			{
				switch (AppConfig.DEFAULT_GAME_ID)
				{
				case GameID.BLACKJACK:
				case GameID.ROULETTE:
				case GameID.BACCARAT:
				case GameID.TCPOKER:
				case GameID.SBPOKER:
					return 2;
				}
			}

			return 0;
		}
	}

	private Rect GeneralRect
	{
		get
		{
			// Example: with padding 2 on a 1920-wide camera, (2, 2, 1916, 58).
			return new Rect(Padding, Padding, UICamera.width - 2 * Padding, ViewHeight - Padding);
		}
	}


	/// <summary>
	/// Gets background color mask.
	/// </summary>
	public Color BgMask
	{
		get
		{
			if (VipManager.instance.VipSkinEnabled)
			{
				return UIRender.GetStyle("menubar_bg_mask_vip").StateNormal.ColorMask;
			}

			return UIRender.GetStyle("menubar_bg_mask").StateNormal.ColorMask;
		}
	}

	private bool ShowBackground
	{
		get
		{
			// The backdrop is wanted while every slot is shown at once or while the multiview is
			// animating between layouts.
			return (MultiviewManager.Instance.CurrentSlot == MultiviewSlot.ALL) ||
			       MultiviewManager.Instance.IsSwitching;
		}
	}

	/// <summary>
	/// Enables or disables buttons.
	/// </summary>
	/// <param name="_Enable">TRUE - enable, FALSE - disable.</param>
	public void EnableControls(bool _Enable)
	{
		foreach (UINode button in Buttons.Values)
		{
			if (button.IsNotNULL())
			{
				// Disabled buttons are dimmed to 130/255, about 0.51 alpha, and have their
				// Condition cleared.
				button.SetAlpha(_Enable ? 1.0f : 130f / 255f);
				(button as UIButton).Condition = _Enable;
			}
		}
	}

	/// <summary>
	/// Create all UI control of the window.
	/// </summary>
	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		m_Background = UIImage.Create(this, "frame", GeneralRect, UIRender.GetStyle("mainmenu_frame_blank"));
		m_Background.SetAlpha(m_Opacity);

		if (Account.instance.EnableMultiview)
		{
			m_MultiviewBackGround = UIImage.Create(this, "multibg", GeneralRect, UIRender.GetStyle("white_pattern"));
			m_MultiviewBackGround.Color = BgMask;
			// Applies the current show/hide state at once, so the backdrop starts out right before
			// the first Update.
			OnUpdateBackgorundView();
		}

		UINode buttonsNode = UINode.Create(this, "buttons", RectInLCS);
		buttonsNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		m_CentralRect = new Rect();
		float offset = 0;

		PopupButtons = UIPopupButtons.Create(buttonsNode, "popup_buttons",
		(root, action) =>
		{
			// The offset variable is captured by this lambda. Whatever value it holds when
			// UIPopupButtons invokes the factory decides where the events button sits.
			return UIButton.Create(root, "main_button", new Rect(offset, 0, 90, GeneralRect.height),
				Language.Get("NEWS_FEED_TITLE"), UIRender.GetStyle("menu_bar_button_events_text_hd"), action, UIButtonHoverModificator.AppearingEffect);
		},
		(root) =>
		{
			UINode image = UIImage.Create(root, "main_button_icon", new Rect(offset, 20f, 90f, GeneralRect.height),
				UIRender.GetStyle("menu_bar_button_events_hd"));
			image.IgnoreEvents = true;
			return image;
		}, null,
		new System.Collections.Generic.Dictionary<ServerEventType, PopupShowType>
		{
			{ ServerEventType.Message, PopupShowType.IF_HAVE_BADGE },
			{ ServerEventType.MyFriends, PopupShowType.NOT_CLICKABLE }
		});

		// Each offset += 90 runs inside the argument list, so the button starts at the incremented
		// value: store at 90, messages at 180.
		m_Buttons[MenuKind.STORE] = UIStoreButton.Create(
			buttonsNode,
			"panel_button_store",
			new Rect(offset += 90, 0, 90, GeneralRect.height),
			Language.Get("STORE_MENU_TITLE"),
			UIRender.GetStyle("menu_bar_button_store_text_hd"),
			StoreButtonDelegate,
			UIButtonHoverModificator.AppearingEffect);
		m_Buttons[MenuKind.SIGNALS] = UIButton.Create(
			buttonsNode,
			"panel_button_messages",
			new Rect(offset += 90, 0, 90, GeneralRect.height),
			Language.Get("MESSAGES_MENU_TITLE"),
			UIRender.GetStyle("menu_bar_button_messages_hd"),
			SignalsButtonDelegate,
			UIButtonHoverModificator.AppearingEffect);

		// The centre gap runs from 180 to width - 270. The right group starts at width - 360, and
		// each += 90 puts its first button at width - 270.
		m_CentralRect.xMin = offset;
		offset = UICamera.width - 360;
		m_CentralRect.xMax = offset + 90;

		m_Buttons[MenuKind.FRIENDS] = UIButton.Create(
			buttonsNode,
			"panel_button_friends",
			new Rect(offset += 90, 0, 90, GeneralRect.height),
			Language.Get("FRIENDS_MENU_TITLE"),
			UIRender.GetStyle("menu_bar_button_friends_hd"),
			FriendsButtonDelegate,
			UIButtonHoverModificator.AppearingEffect);
		// With multiview, settings takes width - 180 and the screens button width - 90. Without
		// it, help and settings take those two places instead.
		if (Account.instance.EnableMultiview)
		{
			m_Buttons[MenuKind.SETTINGS] = UIButton.Create(
			buttonsNode,
			"panel_button_settings",
			new Rect(offset += 90, 0, 90, GeneralRect.height),
			Language.Get("SETTINGS_MENU_TITLE"),
			UIRender.GetStyle("menu_bar_button_settings_help_hd"),
			SettingsButtonDelegate,
			UIButtonHoverModificator.AppearingEffect);
			MultiviewButton = UIMultiviewButton.Create(
				buttonsNode,
				"panel_button_screens",
				new Rect(offset += 90, -1, 90, 60),
				UIRender.GetStyle("screens_button"),
				UIButtonHoverModificator.AppearingEffect,
				true,
				false);
		}
		else
		{
			m_Buttons[MenuKind.HELP] = UIButton.Create(
			buttonsNode,
			"panel_button_help",
			new Rect(offset += 90, 0, 90, GeneralRect.height),
			Language.Get("HELP_MENU_TITLE"),
			UIRender.GetStyle("menu_bar_button_help_hd"),
			HelpButtonDelegate,
			UIButtonHoverModificator.AppearingEffect);


			m_Buttons[MenuKind.SETTINGS] = UIButton.Create(
			buttonsNode,
			"panel_button_settings",
			new Rect(offset += 90, 0, 90, GeneralRect.height),
			Language.Get("SETTINGS_MENU_TITLE"),
			UIRender.GetStyle("menu_bar_button_settings_hd"),
			SettingsButtonDelegate,
			UIButtonHoverModificator.AppearingEffect);
		}

		UINode buttonMessages = m_Buttons[MenuKind.SIGNALS];
		if (buttonMessages.IsNotNULL())
		{
			// Badges sit 64 units right of their button's offset and 16 down. They read their
			// counts through the given delegates.
			UIBadge.Create(this, "panel_count_messages",
				new Vector2(buttonMessages.Offset.x + 64f, 16f),
				UIMessages.GetUnreadCount);
		}

		// This badge reports minor or major state depending on whether the popup buttons only have
		// minor badges.
		UIBadge.Create(this, "panel_count_events",
			new Vector2(PopupButtons.Offset.x + 64f, 16f),
			PopupButtons.GetFullBadgeCount,
			() => PopupButtons.IsMinorBadge() ? UIBadge.StateType.MINOR : UIBadge.StateType.MAJOR);


		CreateTitle();
		CheckGame();
	}

	/// <summary>
	/// Because of the Conditional attribute, calls to this method compile only in builds that
	/// define UNITY_WEBGL.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_WEBGL")]
	private void UpdateFullscreenButton()
	{
	}

	private void CreateTitle()
	{
		m_TitleNode = UINode.Create(this, "game_title_node", RectInLCS);
		// With more than one game, the title node is made but hidden and the selector is shown.
		// With one game, there is no selector and the title is drawn at once.
		if (AppConfig.GAMES_ID.Count > 1)
		{
			m_TitleNode.gameObject.SetActive(false);
			CreateGameSelector();
		}
		else
		{
			UpdateGameTitle(Account.instance.CurrentGame);
		}
	}

	private void UpdateGameTitle(GameID _GameID)
	{
		m_TitleNode.RemoveAllNodes();

		UIStyle titleStyle = GetTitleStyle(_GameID);

		UISize titleSize = titleStyle != null
			? titleStyle.SpriteSize
			: m_CentralRect.GetSize();

		// Shrink mode applies when less than 24 units remain under the title sprite. Example: bar
		// height 60 and sprite height 40 leave 20, so the label is 40 tall and centred at y + 10.
		// Otherwise it spans from y + 24 to the bottom.
		bool shrinkHeight = GeneralRect.height - titleSize.height < 24;

		if (titleStyle != null)
		{
			UILabel.Create(m_TitleNode, "game_title",
				new Rect(GeneralRect.x + (GeneralRect.width - titleSize.width) / 2,
					shrinkHeight ? GeneralRect.y + (GeneralRect.height - titleSize.height) / 2 : GeneralRect.y + 24,
					titleSize.width,
					shrinkHeight ? titleSize.height : GeneralRect.height - 24),
				string.Empty, titleStyle);
		}

		// The indicators block gets the title width so it can lay out around the title; a null
		// style falls back to the centre-gap width.
		UIIndicatorsBlock.Create(m_TitleNode, "indicators_block", GeneralRect, false, shrinkHeight, titleSize.width);
	}

	private void CreateGameSelector()
	{
		m_SelectorNode = UINode.Create(this, "selector_node", RectInLCS);
		UIIndicatorsBlock.Create(m_SelectorNode, "indicators_block", GeneralRect, true, false, 0);
		UIGameSelector.Instantiate(m_SelectorNode,
			"game_selector",
			GameSelectorRect,
			float.MaxValue,
			float.MinValue,
			float.MaxValue);

		if (UIGameSelector.Instance.IsNotNULL())
		{
			UIGameSelector.Instance.OnGameSelectionStarted += OnGameSelectionStarted;
			UIGameSelector.Instance.OnGameSelectionEnded += OnGameSelectionEnded;
		}

		// Only set up when a selector exists, so multiview changes re-run CheckGame just in
		// multi-game builds.
		MultiviewManager.Instance.OnMultiviewChanged += OnMultiviewChanged;
	}

	private void CheckGame()
	{
		// Single-game bars have no selector and keep the static title from CreateTitle.
		if (!m_SelectorNode.IsNotNULL())
		{
			return;
		}

		bool showTitle = false;
		GameID gameID = Account.instance.CurrentGame;

		// A title replaces the selector only when one slot is focused on a non-tutorial Table;
		// that table's game then overrides the account's current game.
		if (MultiviewManager.Instance.CurrentSlot != MultiviewSlot.ALL)
		{
			Table table = MultiviewManager.Instance.CurrentView as Table;
			if (table.IsNotNULL() && !table.IsTutorial)
			{
				showTitle = true;
				gameID = table.GameID;
			}
		}

		// A state change restarts the crossfade and stops any fade still running. With no change
		// and the title showing, the title is only redrawn, for example after a switch to a table
		// of another game or a VIP skin change.
		if (!showTitle != m_ShowingSelector)
		{
			if (m_ChangeCoroutine != null)
			{
				StopCoroutine(m_ChangeCoroutine);
			}

			m_ChangeCoroutine = StartCoroutine(ChangeSelectorCoroutine(!showTitle, gameID));
		}
		else if (showTitle)
		{
			UpdateGameTitle(gameID);
		}
	}

	private IEnumerator ChangeSelectorCoroutine(bool _Show, GameID _GameID)
	{
		// The new state is recorded at once, so CheckGame calls made during the fade compare
		// against the target state.
		m_ShowingSelector = _Show;
		m_TitleNode.gameObject.SetActive(true);
		m_SelectorNode.gameObject.SetActive(true);

		if (!_Show)
		{
			// The title is rebuilt before fading in so it shows the new game while it appears.
			UpdateGameTitle(_GameID);
		}

		const float CHANGE_TIME = 0.3f;
		float t = 0;
		while (t < CHANGE_TIME)
		{
			t += Time.deltaTime;
			// Example: 0.15 s into the 0.3 s fade gives 0.5. When hiding the selector, it is
			// inverted so the selector goes 1→0 while the title goes 0→1.
			float alpha = Mathf.Clamp01(t / CHANGE_TIME);
			if (!_Show)
			{
				alpha = 1 - alpha;
			}

			m_SelectorNode.Alpha = alpha;
			m_TitleNode.Alpha = 1 - alpha;
			yield return null;
		}

		// Both alphas are reset to 1 and only the target node stays active, so the next fade
		// starts from full opacity.
		m_TitleNode.Alpha = 1;
		m_SelectorNode.Alpha = 1;
		m_TitleNode.gameObject.SetActive(!_Show);
		m_SelectorNode.gameObject.SetActive(_Show);
		m_ChangeCoroutine = null;
	}

	private UIStyle GetTitleStyle(GameID _GameID)
	{
		switch (_GameID)
		{
		case GameID.ROULETTE:
			return UIRender.GetStyle("roulettist_title_hd");
		case GameID.BLACKJACK:
			return UIRender.GetStyle("blackjack_title_hd");
		case GameID.BACCARAT:
			return UIRender.GetStyle("baccarat_title_hd");
		case GameID.POKER:
			// Poker and Omaha are the only games with separate VIP title art.
			return VipManager.instance.VipSkinEnabled ? UIRender.GetStyle("garbetia_title_vip_hd") : UIRender.GetStyle("garbetia_title_hd");
		case GameID.OMAHA:
			return VipManager.instance.VipSkinEnabled ? UIRender.GetStyle("omaha_title_vip_hd") : UIRender.GetStyle("omaha_title_hd");
		case GameID.TCPOKER:
			return UIRender.GetStyle("tcpoker_title_hd");
		case GameID.SBPOKER:
			return UIRender.GetStyle("sbpoker_title_hd");
		case GameID.SLOTS:
			return UIRender.GetStyle("slots_title_hd");
		}

		return null;
	}

	/// <summary>
	/// Reapplies the VIP or normal mask and redraws the title, whose style can depend on the VIP
	/// skin.
	/// </summary>
	private void OnVipSkinEnabled()
	{
		if (m_MultiviewBackGround.IsNotNULL())
		{
			m_MultiviewBackGround.Color = BgMask;
		}

		CheckGame();
	}

	private void OnUpdateBackgorundView()
	{
		if (!m_PrevShowBgValue.HasValue)
		{
			m_PrevShowBgValue = this.ShowBackground;
		}

		// When the wanted state turns to hidden, the fade start time is stamped once on that
		// transition, not on every frame.
		if (m_PrevShowBgValue != this.ShowBackground || !m_PrevShowBgValue.HasValue)
		{
			m_PrevShowBgValue = this.ShowBackground;
			if (!this.ShowBackground)
			{
				m_StartShowTime = Time.time;
			}
		}

		if (this.m_MultiviewBackGround.IsNotNULL())
		{
			bool needChange = (this.m_MultiviewBackGround.gameObject.activeSelf && !this.ShowBackground) ||
				(!this.m_MultiviewBackGround.gameObject.activeSelf && this.ShowBackground);
			if (needChange && !this.ShowBackground)
			{
				const float CHANGE_TIME = 0.2f;
				// Fades out over 0.2 s from m_StartShowTime. Example: 0.1 s in gives alpha 0.5;
				// the node is deactivated once alpha reaches 0.
				var alpha = 1f - Mathf.Clamp01((Time.time - this.m_StartShowTime) / CHANGE_TIME);
				this.m_MultiviewBackGround.SetAlpha(alpha);
				if (alpha <= 0f && this.m_MultiviewBackGround.gameObject.activeSelf)
				{
					this.m_MultiviewBackGround.gameObject.SetActive(false);
				}
			}

			if (this.ShowBackground)
			{
				// Showing is immediate: an inactive or partly faded backdrop is switched on at
				// full alpha, which also cuts short a fade-out in progress.
				if (!this.m_MultiviewBackGround.IsActiveSelf || this.m_MultiviewBackGround.Color.a < 1)
				{
					this.m_MultiviewBackGround.gameObject.SetActive(true);
					this.m_MultiviewBackGround.SetAlpha(1);
				}
			}
		}
	}

	private void OnGameSelectionStarted()
	{
		// While a selection is in progress, the bar's touch area and the selector's are stretched
		// downward by the screen height left below them. The end handler resets them to zero.
		TouchOffset = new RectOffs(0, 0, 0, UICamera.height - Rect.height);
		if (m_SelectorNode.IsNotNULL())
		{
			m_SelectorNode.TouchOffset = new RectOffs(0, 0, 0, UICamera.height - m_SelectorNode.Rect.height);
		}
	}

	private void OnGameSelectionEnded()
	{
		TouchOffset = new RectOffs(0, 0, 0, 0);
		if (m_SelectorNode.IsNotNULL())
		{
			m_SelectorNode.TouchOffset = new RectOffs(0, 0, 0, 0);
		}
	}

	private void OnMultiviewChanged(MultiviewSlot _Slot)
	{
		CheckGame();
	}

	private void Update()
	{
		// Runs the backdrop fade each frame. It is also called from Create and on
		// EventSink.MultiviewAnimated.
		this.OnUpdateBackgorundView();
	}

	protected override void DoAwake()
	{
		base.DoAwake();

		// Registers a render group covering the whole viewport at menu-bar priority; DoDestroy
		// unregisters it.
		UIRender.RegisterGroup(this, new Rect(0, 0, UICamera.viewPort.width, UICamera.viewPort.height), UIPriority.MenuBar);

		VipManager.instance.OnVipSkinEnable += this.OnVipSkinEnabled;
		EventSink.MultiviewAnimated += OnUpdateBackgorundView;
	}

	protected override void DoDestroy()
	{
		if (UIGameSelector.Instance.IsNotNULL())
		{
			UIGameSelector.Instance.OnGameSelectionStarted -= OnGameSelectionStarted;
			UIGameSelector.Instance.OnGameSelectionEnded -= OnGameSelectionEnded;
		}

		base.DoDestroy();
		UIRender.UnregisterGroup(this);

		VipManager.instance.OnVipSkinEnable -= this.OnVipSkinEnabled;
		EventSink.MultiviewAnimated -= OnUpdateBackgorundView;
		MultiviewManager.Instance.OnMultiviewChanged -= OnMultiviewChanged;
		// Clears the static reference so Instantiate can create a new bar.
		Instance = null;
	}
}
