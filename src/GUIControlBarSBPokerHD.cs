/*
 * Builds the HD control bar for the SBPoker table: bet buttons, a five-slot misc strip, two
 * toggles, a chat panel and a leave/stand-up menu, each registered with a screen animator that
 * moves it for the current screen mode. Create runs the base setup first and instantiates the
 * animator before any GetRectForCurrentMode call, since every slot rect comes from it. The screen
 * mode is shared state: layout clicks cycle five non-chat modes and save each to prefs, while
 * opening chat stores the current mode in m_PrevScreenMode and switches to OpenChat without
 * saving. The chat's close callback restores that stored mode. Animator chat events are forwarded
 * to the chat, and DoDestroy removes those subscriptions.
 */
using UnityEngine;

public class GUIControlBarSBPokerHD : GUIControlBarSBPoker
{
	/// <summary>
	/// Supplies every slot rect used here, including the four control-button rects, so it has to
	/// exist before any of them is read.
	/// </summary>
	private GUISBPokerScreenAnimatorHD m_ScreenAnimator;

	/// <summary>
	/// Mode to go back to when chat closes; OnOpenChat writes it only outside chat modes, and
	/// OnChangeLayoutClick writes it before each layout change.
	/// </summary>
	private SBPokerScreenMode m_PrevScreenMode;

	private UIChatHD m_Chat;

	private UINode m_BetButtons;

	private UINode m_MiscButtons;

	private UINode m_ToggleButtons;

	private UIControlBarButton2 m_CameraAnimationToggle;

	private UIControlBarButton2 m_AutoRepeatBetsToggle;

	public override bool AutoRepeatBetsEnabled
	{
		get
		{
			// Returns false rather than failing while the toggle has not yet been created by
			// CreateToggleButtons.
			return m_AutoRepeatBetsToggle.IsNotNULL() && m_AutoRepeatBetsToggle.Toggled;
		}
	}

	public override bool IgnoreFreeChatNotification
	{
		get
		{
			return IsChatMode;
		}
	}

	protected override UIStyle ControlButtonActiveStyle
	{
		get
		{
			return UIRender.GetStyle("bcc_control_button_2_active_hd");
		}
	}

	protected override UIStyle ControlButtonInactiveStyle
	{
		get
		{
			return UIRender.GetStyle("bcc_control_button_2_inactive_hd");
		}
	}

	protected override UINode BetButtonsNode
	{
		get
		{
			return m_BetButtons;
		}
	}

	protected override Rect LeftButtonRect1
	{
		get
		{
			// Left rect 1 maps to animator slot ControlButton2 and left rect 2 to ControlButton1,
			// matching the AddControl calls that put CleanButton in ControlButton2 and
			// DoubleButton in ControlButton1.
			return m_ScreenAnimator.GetRectForCurrentMode(GUISBPokerScreenAnimatorHD.ButtonType.ControlButton2);
		}
	}

	protected override Rect LeftButtonRect2
	{
		get
		{
			return m_ScreenAnimator.GetRectForCurrentMode(GUISBPokerScreenAnimatorHD.ButtonType.ControlButton1);
		}
	}

	protected override Rect RightButtonRect1
	{
		get
		{
			return m_ScreenAnimator.GetRectForCurrentMode(GUISBPokerScreenAnimatorHD.ButtonType.ControlButton3);
		}
	}

	protected override Rect RightButtonRect2
	{
		get
		{
			return m_ScreenAnimator.GetRectForCurrentMode(GUISBPokerScreenAnimatorHD.ButtonType.ControlButton4);
		}
	}

	protected override Rect CombinationsDialogRect
	{
		get
		{
			return new Rect(11f, 125f, 316f, 534f);
		}
	}

	protected override bool HideButtonsIfSpectate
	{
		get
		{
			return false;
		}
	}

	private static UISize MiscButtonSize
	{
		get
		{
			return new UISize(36f, 36f);
		}
	}

	public bool IsChatMode
	{
		get
		{
			return m_ScreenAnimator.ScreenMode == SBPokerScreenMode.DownChat || m_ScreenAnimator.ScreenMode == SBPokerScreenMode.OpenChat;
		}
	}

	public void OpenChat(string _Text)
	{
		// Does nothing until Create has built the chat.
		if (m_Chat.IsNotNULL())
		{
			m_Chat.SetTextAndOpen(_Text);
		}
	}

	protected override void Create(SBPoker _Table)
	{
		base.Create(_Table);
		// Created right after the base setup because every rect below is read from the animator's
		// current mode.
		m_ScreenAnimator = GUISBPokerScreenAnimatorHD.Instantiate(this);
		m_ScreenAnimator.ChatOpened += OnChatOpened;
		m_ScreenAnimator.ChatClosed += OnChatClosed;
		// Spans the whole bar and is created before CreateButtons, so BetButtonsNode already
		// returns this node when that call runs.
		m_BetButtons = UINode.Create(this, "bet_buttons", RectInLCS);
		m_BetButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		CreateButtons();
		m_MiscButtons = UINode.Create(this, "misc_buttons", m_ScreenAnimator.GetRectForCurrentMode(GUISBPokerScreenAnimatorHD.ButtonType.MiscButtons));
		m_ToggleButtons = UINode.Create(this, "toggle_buttons", m_ScreenAnimator.GetRectForCurrentMode(GUISBPokerScreenAnimatorHD.ButtonType.ToggleButtons));
		// The background extends 4 units above the node and ends 2 units short of its bottom, and
		// it is set to ignore events.
		UIImage miscButtonsBackground = UIImage.Create(m_MiscButtons, "misc_buttons_bg", new RectOffset(0, 0, 4, -2).Add(m_MiscButtons.RectInLCS), UIRender.GetStyle("bcc_control_button_2_misc_hd"));
		miscButtonsBackground.IgnoreEvents = true;
		UIImage toggleButtonsBackground = UIImage.Create(m_ToggleButtons, "toggle_buttons_bg", new RectOffset(0, 0, 4, -2).Add(m_ToggleButtons.RectInLCS), UIRender.GetStyle("bcc_control_button_2_misc_hd"));
		toggleButtonsBackground.IgnoreEvents = true;
		CreateMiscButtons();
		CreateToggleButtons();
		// The close callback restores the mode saved in m_PrevScreenMode and writes it to prefs,
		// undoing the unsaved switch to OpenChat made in OnOpenChat.
		m_Chat = UIChatHD.Instantiate(this, m_Table, "Chat", RectInLCS, m_ScreenAnimator.GetRectForCurrentMode(GUISBPokerScreenAnimatorHD.ButtonType.Chat), OnOpenChat, delegate
		{
			m_ScreenAnimator.ChangedMode(m_PrevScreenMode, _SaveInPrefs: true);
		}, ChatResolver);
		ChatButton = m_Chat.Chat;
		UINode menuNode = UINode.Create(this, "menu_node", m_ScreenAnimator.GetRectForCurrentMode(GUISBPokerScreenAnimatorHD.ButtonType.MenuButtons));
		menuNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		// Leave and stand-up are 48 units tall and placed 44 apart, so the second overlaps the
		// first by 4.
		UIControlBarButton2.Create(menuNode, "leave_button", new Rect(0f, 0f, menuNode.RectInLCS.width, 48f), Language.Get("GAME_MENU_LEAVE"), UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, () => true, null, delegate()
		{
			// The second argument is true only when the table exists and is not spectating.
			m_Table.QuitToMenu(false, m_Table.IsNotNULL() && !m_Table.Spectate);
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
		UIControlBarButton2.Create(menuNode, "standup_button", new Rect(0f, 44f, menuNode.RectInLCS.width, 48f), Language.Get("GAME_MENU_STANDUP"), UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, StandupResolver, null, m_Table.StandupFromTable, UIButtonHoverModificator.BelowTextAppearingEffect);
		// Each control is tied to an animator slot so it moves with screen-mode changes;
		// ControlButton4 holds both Confirm and Bet, and ControlButton3 holds both Repeat and
		// Split.
		m_ScreenAnimator.AddControl(GUISBPokerScreenAnimatorHD.ButtonType.MenuButtons, menuNode);
		m_ScreenAnimator.AddControl(GUISBPokerScreenAnimatorHD.ButtonType.Chat, ChatButton);
		m_ScreenAnimator.AddControl(GUISBPokerScreenAnimatorHD.ButtonType.ControlButton2, CleanButton);
		m_ScreenAnimator.AddControl(GUISBPokerScreenAnimatorHD.ButtonType.ControlButton1, DoubleButton);
		m_ScreenAnimator.AddControl(GUISBPokerScreenAnimatorHD.ButtonType.ControlButton3, RepeatButton);
		m_ScreenAnimator.AddControl(GUISBPokerScreenAnimatorHD.ButtonType.ControlButton4, ConfirmButton);
		m_ScreenAnimator.AddControl(GUISBPokerScreenAnimatorHD.ButtonType.ControlButton4, BetButton);
		m_ScreenAnimator.AddControl(GUISBPokerScreenAnimatorHD.ButtonType.ControlButton3, SplitButton);
		m_ScreenAnimator.AddControl(GUISBPokerScreenAnimatorHD.ButtonType.MiscButtons, m_MiscButtons);
		m_ScreenAnimator.AddControl(GUISBPokerScreenAnimatorHD.ButtonType.ToggleButtons, m_ToggleButtons);
		CreateCombinations();
	}

	private void CreateMiscButtons()
	{
		// Shrinks the node rect by 4 at top and bottom, then splits it into five equal columns; a
		// 200-wide strip gives 40-wide columns at x = 0, 40, 80, 120 and 160.
		Rect rect = new RectOffset(0, 0, -4, -4).Add(m_MiscButtons.Rect);
		int columnCount = 5;
		float columnWidth = rect.width / (float)columnCount;
		// Buttons are 36 tall and centred vertically, so a shrunk height of 44 puts them at y = 4.
		Rect buttonRect = new Rect(0f, (rect.height - MiscButtonSize.height) * 0.5f, columnWidth, MiscButtonSize.height);
		UIControlBarButton2.Create(m_MiscButtons, "paytables", buttonRect, string.Empty, UIStyle.none, UIRender.GetStyle("bcc_control_button_misc_paytable_hd"), UIRender.GetStyle("bcc_control_button_misc_paytable_inactive_hd"), () => !TutorialIsPlaying(), null, delegate ()
		{
			UIDialogSBPokerPaytable.Instantiate(m_Table);
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
		buttonRect.x += columnWidth;
		// Declared before assignment so the click delegate can capture the variable and read the
		// button's own centre when pressed.
		UIControlBarButton2 screenshotButton = null;
		screenshotButton = UIControlBarButton2.Create(m_MiscButtons, "screenshot", buttonRect, string.Empty, UIStyle.none, UIRender.GetStyle("game_control_button_misc_screenshot_hd"), UIRender.GetStyle("game_control_button_misc_screenshot_inactive_hd"), () => ScreenshotResolver() && !TutorialIsPlaying(), null, delegate()
		{
			TakeScreenshot(screenshotButton.RectInWCS.center);
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
		buttonRect.x += columnWidth;
		UIControlBarButton2.Create(m_MiscButtons, "lock_chat", buttonRect, string.Empty, UIStyle.none, UIRender.GetStyle("game_control_button_misc_lockchat_hd"), UIRender.GetStyle("game_control_button_misc_lockchat_inactive_hd"), () => !TutorialIsPlaying(), null, delegate()
		{
			UIDialogChatBlock.Instantiate(false, m_Table);
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
		buttonRect.x += columnWidth;
		UIControlBarButton2.Create(m_MiscButtons, "layout_btn", buttonRect, string.Empty, UIStyle.none, UIRender.GetStyle("game_control_button_misc_layout_hd"), UIRender.GetStyle("game_control_button_misc_layout_inactive_hd"), () => !TutorialIsPlaying(), null, OnChangeLayoutClick, UIButtonHoverModificator.BelowTextAppearingEffect);
		buttonRect.x += columnWidth;
		// The last column holds the combinations toggle, which is always enabled, while the other
		// four are disabled during a tutorial animation and the screenshot button also needs
		// screenshot support.
		CombinationButton = UIControlBarButton2.Create(m_MiscButtons, "combinations", buttonRect, string.Empty, UIRender.GetStyle("blackjack_control_button_misc_paytable_hd"), UIStyle.none, UIStyle.none, () => true, null, OnCombinationsClick, UIButtonHoverModificator.BelowTextAppearingEffect);
	}

	private bool ChatResolver()
	{
		// Chat is enabled unless a tutorial is animating; with no tutorial the chat button
		// stays on.
		return !TutorialIsPlaying();
	}

	private bool TutorialIsPlaying()
	{
		// False when the table has no tutorial.
		return m_Table.Tutorial.IsNotNULL() && m_Table.Tutorial.Animating;
	}

	private void CreateToggleButtons()
	{
		// Uses the same 4-unit vertical shrink as the misc strip; the two toggles take the left
		// and right halves and are enabled only while Player is set.
		Rect rect = new RectOffset(0, 0, -4, -4).Add(m_ToggleButtons.Rect);
		m_AutoRepeatBetsToggle = UIControlBarButton2.Create(m_ToggleButtons, "auto_repeat", new Rect(0f, 0f, rect.width * 0.5f, rect.height), Language.Get("BLACKJACK_AUTO_REPEAT"), UIStyle.none, UIRender.GetStyle("bcc_control_button_2_def_active_hd"), UIRender.GetStyle("bcc_control_button_2_def_inactive_hd"), () => Player != null, null, delegate(bool _Toggled)
		{
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
		m_CameraAnimationToggle = UIControlBarButton2.Create(m_ToggleButtons, "auto_zoom", new Rect(rect.width * 0.5f, 0f, rect.width * 0.5f, rect.height), Language.Get("BLACKJACK_SHOW_HAND_TOGGLE"), UIStyle.none, UIRender.GetStyle("bcc_control_button_2_def_active_hd"), UIRender.GetStyle("bcc_control_button_2_def_inactive_hd"), () => Player != null, null, AutoZoomClick, UIButtonHoverModificator.BelowTextAppearingEffect);
		// Starts from the stored camera setting, and AutoZoomClick writes every change back to it.
		m_CameraAnimationToggle.Toggled = SBPokerSettings.Instance.ZoomCamera;
	}

	private void OnOpenChat(bool _Instant)
	{
		// Opening chat closes the combinations panel first.
		CloseCombinations();
		// Saving only outside chat modes keeps a second open from overwriting the stored mode with
		// a chat mode, which the close callback would then restore.
		if (!IsChatMode)
		{
			m_PrevScreenMode = m_ScreenAnimator.ScreenMode;
			m_ScreenAnimator.ChangedMode(SBPokerScreenMode.OpenChat, _SaveInPrefs: false, _Instant);
		}
	}

	private void OnChangeLayoutClick()
	{
		// Layout changes are ignored while in a chat mode.
		if (IsChatMode)
		{
			return;
		}
		m_PrevScreenMode = m_ScreenAnimator.ScreenMode;
		// Cycles LeftChat to RightChat to CenterChat to SplitButtons to CenterChatReflect and back
		// to LeftChat, saving each step to prefs; any other mode is left unchanged.
		switch (m_PrevScreenMode)
		{
		case SBPokerScreenMode.LeftChat:
			m_ScreenAnimator.ChangedMode(SBPokerScreenMode.RightChat, _SaveInPrefs: true);
			break;
		case SBPokerScreenMode.RightChat:
			m_ScreenAnimator.ChangedMode(SBPokerScreenMode.CenterChat, _SaveInPrefs: true);
			break;
		case SBPokerScreenMode.CenterChat:
			m_ScreenAnimator.ChangedMode(SBPokerScreenMode.SplitButtons, _SaveInPrefs: true);
			break;
		case SBPokerScreenMode.SplitButtons:
			m_ScreenAnimator.ChangedMode(SBPokerScreenMode.CenterChatReflect, _SaveInPrefs: true);
			break;
		case SBPokerScreenMode.CenterChatReflect:
			m_ScreenAnimator.ChangedMode(SBPokerScreenMode.LeftChat, _SaveInPrefs: true);
			break;
		}
	}

	private void OnCombinationsClick()
	{
		if (Combinations.IsShown)
		{
			CloseCombinations();
		}
		else
		{
			OpenCombinations();
		}
	}

	/// <summary>
	/// Raised by the animator, and tells the chat that its open animation has finished.
	/// </summary>
	private void OnChatOpened()
	{
		m_Chat.AnimationOpenFinished();
	}

	private void OnChatClosed()
	{
		m_Chat.AnimationCloseFinished();
	}

	private void AutoZoomClick(bool _Toggle)
	{
		SBPokerSettings.Instance.ZoomCamera = _Toggle;
	}

	private bool ScreenshotResolver()
	{
		return UIScreenshot.IsSupport;
	}

	private bool StandupResolver()
	{
		return !m_Table.Spectate;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// Unsubscribes the handlers added in Create; the check covers a destroy that happens
		// before the animator was created.
		if (m_ScreenAnimator.IsNotNULL())
		{
			m_ScreenAnimator.ChatOpened -= OnChatOpened;
			m_ScreenAnimator.ChatClosed -= OnChatClosed;
		}
	}
}
