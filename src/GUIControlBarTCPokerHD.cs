/*
 * HD control bar. On top of the base buttons it builds a row of misc icons, two toggles, a chat
 * panel and leave and stand-up menu buttons, and hands every group to a screen animator that
 * places them for the current layout. The animator is created first because every button rect is
 * read from it for its current mode. Each control is registered with the animator under the slot
 * it was laid out in, so later mode changes move it. Opening chat saves the current screen mode
 * and the chat's close callback restores it, while the layout button cycles through the non-chat
 * modes.
 */
using UnityEngine;
using System;

public class GUIControlBarTCPokerHD : GUIControlBarTCPoker
{
	/// <summary>
	/// Created in Create and read by every rect property, so those properties cannot be used before
	/// Create runs.
	/// </summary>
	private GUITCPokerScreenAnimatorHD m_ScreenAnimator = null;
	/// <summary>
	/// Mode to return to when chat closes. OnOpenChat and OnChangeLayoutClick set it.
	/// </summary>
	private TCPokerScreenMode m_PrevScreenMode;

    private UIChatHD m_Chat;
	private UINode 				m_BetButtons;
	private UINode				m_MiscButtons;
	private UINode				m_ToggleButtons;

	private UIControlBarButton2 m_CameraAnimationToggle;
	private UIControlBarButton2 m_AutoRepeatBetsToggle;

	/// <summary>
	/// Reads the toggle's own state and is false until CreateToggleButtons has built it.
	/// </summary>
	public override bool AutoRepeatBetsEnabled
    {
    	get
    	{ return m_AutoRepeatBetsToggle != null && m_AutoRepeatBetsToggle.Toggled; }
    }

	public override bool IgnoreFreeChatNotification
    {
    	get
    	{ return IsChatMode; }
    }

	protected override UIStyle ControlButtonActiveStyle
	{
		get
		{ return UIRender.GetStyle("bcc_control_button_2_active_hd"); }
	}

	protected override UIStyle ControlButtonInactiveStyle
	{
		get
		{ return UIRender.GetStyle("bcc_control_button_2_inactive_hd"); }
	}

	protected override UINode BetButtonsNode
	{
		get
		{ return m_BetButtons; }
	}

	/// <summary>
	/// The left rects map to animator slots ControlButton2 and ControlButton1, and the right rects
	/// to ControlButton3 and ControlButton4. The AddControl calls in Create use the same slots.
	/// </summary>
	protected override Rect LeftButtonRect1
	{
		get
		{ return m_ScreenAnimator.GetRectForCurrentMode(GUITCPokerScreenAnimatorHD.ButtonType.ControlButton2); }
	}

	protected override Rect LeftButtonRect2
	{
		get
		{ return m_ScreenAnimator.GetRectForCurrentMode(GUITCPokerScreenAnimatorHD.ButtonType.ControlButton1); }
	}

	protected override Rect RightButtonRect1
	{
		get
		{ return m_ScreenAnimator.GetRectForCurrentMode(GUITCPokerScreenAnimatorHD.ButtonType.ControlButton3); }
	}

	protected override Rect RightButtonRect2
	{
		get
		{ return m_ScreenAnimator.GetRectForCurrentMode(GUITCPokerScreenAnimatorHD.ButtonType.ControlButton4); }
	}

	/// <summary>
	/// A fixed rect in the bar's local space; unlike the button rects, it does not follow the
	/// screen mode.
	/// </summary>
	protected override Rect CombinationsDialogRect
	{
		get
		{ return new Rect(11f, 125f, 316f, 534f); }
	}

	/// <summary>
	/// Spectators see the bet and decision buttons in their inactive state instead of having them
	/// hidden.
	/// </summary>
	protected override bool HideButtonsIfSpectate
	{
		get
		{ return false; }
	}

	private static UISize MiscButtonSize
	{
		get
		{ return new UISize(36f, 36f); }
	}

	/// <summary>
	/// Both chat modes count. IgnoreFreeChatNotification, OnOpenChat and OnChangeLayoutClick rely
	/// on this.
	/// </summary>
	public bool IsChatMode
	{
		get { return m_ScreenAnimator.ScreenMode == TCPokerScreenMode.DownChat ||
				     m_ScreenAnimator.ScreenMode == TCPokerScreenMode.OpenChat; }
	}

	public void OpenChat(string _Text)
    {
	    if(m_Chat != null)
			m_Chat.SetTextAndOpen(_Text);
    }

	/// <summary>
	/// Order matters. base.Create sets m_TCPoker, the animator must exist before any rect property
	/// is read, and m_BetButtons must exist before CreateButtons because BetButtonsNode returns it.
	/// </summary>
	protected override void Create(TCPoker _Table)
	{
		base.Create(_Table);

		m_ScreenAnimator = GUITCPokerScreenAnimatorHD.Instantiate(this);
		m_ScreenAnimator.ChatOpened += OnChatOpened;
		m_ScreenAnimator.ChatClosed += OnChatClosed;

		// Betting buttons creation
		m_BetButtons = UINode.Create(this, "bet_buttons", RectInLCS, false);
		m_BetButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		CreateButtons();

		// Misc buttons creation
		m_MiscButtons = UINode.Create(this, "misc_buttons", m_ScreenAnimator.GetRectForCurrentMode(GUITCPokerScreenAnimatorHD.ButtonType.MiscButtons), false);
		m_ToggleButtons = UINode.Create(this, "toggle_buttons", m_ScreenAnimator.GetRectForCurrentMode(GUITCPokerScreenAnimatorHD.ButtonType.ToggleButtons), false);

		// RectOffset.Add moves y up by top and adds top plus bottom to the height, so each
		// background reaches 4 units above its node and ends 2 short of its bottom. IgnoreEvents
		// leaves clicks to the buttons on top.
		UIImage.Create(m_MiscButtons, "misc_buttons_bg", new RectOffset(0, 0, 4, -2).Add(m_MiscButtons.RectInLCS),
			UIRender.GetStyle("bcc_control_button_2_misc_hd"), false).IgnoreEvents = true;
		UIImage.Create(m_ToggleButtons, "toggle_buttons_bg", new RectOffset(0, 0, 4, -2).Add(m_ToggleButtons.RectInLCS),
			UIRender.GetStyle("bcc_control_button_2_misc_hd"), false).IgnoreEvents = true;

		CreateMiscButtons();
		CreateToggleButtons();

		// Chat creation
		m_Chat = UIChatHD.Instantiate(this, m_TCPoker, "Chat",
		                              RectInLCS,
		                              m_ScreenAnimator.GetRectForCurrentMode(GUITCPokerScreenAnimatorHD.ButtonType.Chat),
		                              _Instant => OnOpenChat(_Instant),
			new System.Action(() => m_ScreenAnimator.ChangedMode(m_PrevScreenMode, true, false)),
			() => ChatResolver());

		// ChatButton comes from the chat so the animator can move it under the Chat slot. The
		// chat's callbacks open through OnOpenChat, return to m_PrevScreenMode on close, and take
		// ChatResolver for the enabled state.
		ChatButton = m_Chat.Chat;

		// Menu buttons creation
		UINode menuNode = UINode.Create(this, "menu_node", m_ScreenAnimator.GetRectForCurrentMode(GUITCPokerScreenAnimatorHD.ButtonType.MenuButtons), false);
		menuNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		
		// Leave is always enabled, and the second argument to QuitToMenu is true only when the
		// table exists and is not spectating. Stand-up starts at y 44 with height 48, so the two
		// 48-high buttons overlap by 4 units.
		UIControlBarButton2.Create(menuNode, "leave_button",
		                           new Rect(0f, 0f, menuNode.RectInLCS.width, 48f),
			Language.Get("GAME_MENU_LEAVE"),
		                           UIStyle.none,
		                           ControlButtonActiveStyle,
		                           ControlButtonInactiveStyle,
		                           () => true,
		                           null,
		                           () => m_TCPoker.QuitToMenu(false, m_TCPoker != null && m_TCPoker.Spectate == false),
			UIButtonHoverModificator.BelowTextAppearingEffect);
		// Enabled only while not spectating; it calls the table's StandupFromTable directly.
		UIControlBarButton2.Create(menuNode, "standup_button",
		                           new Rect(0f, 44f, menuNode.RectInLCS.width, 48f),
			Language.Get("GAME_MENU_STANDUP"),
		                           UIStyle.none,
		                           ControlButtonActiveStyle,
		                           ControlButtonInactiveStyle,
		                           StandupResolver,
		                           null,
		                           m_TCPoker.StandupFromTable,
			UIButtonHoverModificator.BelowTextAppearingEffect);

		// Repeat and fold both register under ControlButton3, and confirm and play under
		// ControlButton4, matching the rects they share. The animator then moves the visible
		// button of each pair together with its hidden partner.
		m_ScreenAnimator.AddControl(GUITCPokerScreenAnimatorHD.ButtonType.MenuButtons, menuNode);
		m_ScreenAnimator.AddControl(GUITCPokerScreenAnimatorHD.ButtonType.Chat, ChatButton);
		m_ScreenAnimator.AddControl(GUITCPokerScreenAnimatorHD.ButtonType.ControlButton2, CleanButton);
		m_ScreenAnimator.AddControl(GUITCPokerScreenAnimatorHD.ButtonType.ControlButton1, DoubleButton);
		m_ScreenAnimator.AddControl(GUITCPokerScreenAnimatorHD.ButtonType.ControlButton3, RepeatButton);
		m_ScreenAnimator.AddControl(GUITCPokerScreenAnimatorHD.ButtonType.ControlButton4, ConfirmButton);
		m_ScreenAnimator.AddControl(GUITCPokerScreenAnimatorHD.ButtonType.ControlButton4, PlayButton);
		m_ScreenAnimator.AddControl(GUITCPokerScreenAnimatorHD.ButtonType.ControlButton3, FoldButton);
		m_ScreenAnimator.AddControl(GUITCPokerScreenAnimatorHD.ButtonType.MiscButtons, m_MiscButtons);
		m_ScreenAnimator.AddControl(GUITCPokerScreenAnimatorHD.ButtonType.ToggleButtons, m_ToggleButtons);
		// Built last, once m_TCPoker and the layout exist. OnCombinationsClick reads Combinations,
		// so the dialog must exist before the icon can be clicked.
		CreateCombinations();
	}

	/// <summary>
	/// Unsubscribes from the animator events added in Create. The null check covers a bar destroyed
	/// before Create made the animator.
	/// </summary>
	protected override void DoDestroy()
	{
		base.DoDestroy();
		if(m_ScreenAnimator != null)
		{
			m_ScreenAnimator.ChatOpened -= OnChatOpened;
			m_ScreenAnimator.ChatClosed -= OnChatClosed;
		}
	}

	/// <summary>
	/// Lays out five icons in equal slots across the misc node, shrunk by 4 units at top and
	/// bottom, and uses only its width and height. Example: a 300-wide rect gives 60-wide slots at
	/// x 0, 60, 120, 180 and 240, each 36 high and centred vertically. buttonCount must match the
	/// five buttons created below.
	/// </summary>
	private void CreateMiscButtons()
	{
		Rect miscButtonsRect = new RectOffset(0, 0, -4, -4).Add(m_MiscButtons.Rect);

		const int buttonCount = 5;

		float buttonWidth = miscButtonsRect.width / (float) buttonCount;
		Rect iconRect = new Rect(0f, (miscButtonsRect.height - MiscButtonSize.height) * 0.5f, buttonWidth, MiscButtonSize.height);
		UIControlBarButton2.Create(m_MiscButtons, "paytables", iconRect, string.Empty, UIStyle.none,
			UIRender.GetStyle("bcc_control_button_misc_paytable_hd"),
			UIRender.GetStyle("bcc_control_button_misc_paytable_inactive_hd"),
			() => !ButtonsTutorialIsPlaying(), null, () => UIDialogTCPokerPaytable.Instantiate(m_TCPoker), UIButtonHoverModificator.BelowTextAppearingEffect);
		iconRect.x += buttonWidth;

		// Declared before assignment so the click lambda can read the button's own world-space
		// centre at click time.
		UIControlBarButton2 screenshotButton = null;
		screenshotButton = UIControlBarButton2.Create(m_MiscButtons, "screenshot", iconRect, string.Empty, UIStyle.none,
			UIRender.GetStyle("game_control_button_misc_screenshot_hd"),
			UIRender.GetStyle("game_control_button_misc_screenshot_inactive_hd"),
			() => ScreenshotResolver() && !ButtonsTutorialIsPlaying(), null, () => TakeScreenshot(screenshotButton.RectInWCS.center), UIButtonHoverModificator.BelowTextAppearingEffect);
		iconRect.x += buttonWidth;

		UIControlBarButton2.Create(m_MiscButtons, "lock_chat", iconRect, string.Empty, UIStyle.none,
			UIRender.GetStyle("game_control_button_misc_lockchat_hd"),
			UIRender.GetStyle("game_control_button_misc_lockchat_inactive_hd"),
			() => !ButtonsTutorialIsPlaying(), null, () => UIDialogChatBlock.Instantiate(false, m_TCPoker), UIButtonHoverModificator.BelowTextAppearingEffect);
		iconRect.x += buttonWidth;

		UIControlBarButton2.Create(m_MiscButtons, "layout_btn", iconRect, string.Empty, UIStyle.none,
			UIRender.GetStyle("game_control_button_misc_layout_hd"),
			UIRender.GetStyle("game_control_button_misc_layout_inactive_hd"),
			() => !ButtonsTutorialIsPlaying(), null, OnChangeLayoutClick, UIButtonHoverModificator.BelowTextAppearingEffect);
		iconRect.x += buttonWidth;

		// Uses only a normal style and is always enabled, so it stays usable during the tutorial
		// steps that disable the other icons.
		CombinationButton = UIControlBarButton2.Create(m_MiscButtons, "combinations",
		                           iconRect, 
		                           string.Empty,
		                           UIRender.GetStyle("blackjack_control_button_misc_paytable_hd"),
		                           UIStyle.none,
		                           UIStyle.none,
		                           () => true,
		                           null,
		                           OnCombinationsClick, UIButtonHoverModificator.BelowTextAppearingEffect);
	}

	/// <summary>
	/// Chat is enabled when there is no tutorial or none of the four listed steps is animating.
	/// This list also blocks ANTE_BET, which ButtonsTutorialIsPlaying does not.
	/// </summary>
	private bool ChatResolver()
	{
			return m_TCPoker.Tutorial == null || !(
				m_TCPoker.Tutorial.IsAnimating(GUITutorialTCPoker.TutorialStepType.COMBINATIONS) ||
				m_TCPoker.Tutorial.IsAnimating(GUITutorialTCPoker.TutorialStepType.PLAY) ||
				m_TCPoker.Tutorial.IsAnimating(GUITutorialTCPoker.TutorialStepType.ANTE_BET) ||
				m_TCPoker.Tutorial.IsAnimating(GUITutorialTCPoker.TutorialStepType.CONFIRM_BETS));
	}

	private bool ButtonsTutorialIsPlaying()
	{
		return m_TCPoker.Tutorial != null && (
			m_TCPoker.Tutorial.IsAnimating(GUITutorialTCPoker.TutorialStepType.COMBINATIONS) ||
			m_TCPoker.Tutorial.IsAnimating(GUITutorialTCPoker.TutorialStepType.PLAY) ||
			m_TCPoker.Tutorial.IsAnimating(GUITutorialTCPoker.TutorialStepType.CONFIRM_BETS));
	}

	/// <summary>
	/// Splits the toggle node into two equal halves. Both toggles are enabled only after
	/// ShowButtons has set a player. The auto-repeat click does nothing itself because
	/// AutoRepeatBetsEnabled reads its Toggled state.
	/// </summary>
	private void CreateToggleButtons()
	{
		Rect miscButtonsRect = new RectOffset(0, 0, -4, -4).Add(m_ToggleButtons.Rect);
		m_AutoRepeatBetsToggle = UIControlBarButton2.Create(m_ToggleButtons, "auto_repeat", 
		                                                    new Rect(0f, 0f, miscButtonsRect.width * 0.5f, miscButtonsRect.height),
		                                                    Language.Get("BLACKJACK_AUTO_REPEAT"),
		                                                    UIStyle.none,
		                                                    UIRender.GetStyle("bcc_control_button_2_def_active_hd"),
		                                                    UIRender.GetStyle("bcc_control_button_2_def_inactive_hd"),
		                                                    () => Player != null,
		                                                    null,
		                                                    _Toggle => { },
		                                                    UIButtonHoverModificator.BelowTextAppearingEffect);
		m_CameraAnimationToggle = UIControlBarButton2.Create(m_ToggleButtons, "auto_zoom", 
		                                                     new Rect(miscButtonsRect.width * 0.5f, 0f, miscButtonsRect.width * 0.5f, miscButtonsRect.height),
		                                                     Language.Get("BLACKJACK_SHOW_HAND_TOGGLE"),
		                                                     UIStyle.none,
		                                                     UIRender.GetStyle("bcc_control_button_2_def_active_hd"),
		                                                     UIRender.GetStyle("bcc_control_button_2_def_inactive_hd"),
		                                                     () => Player != null,
		                                                     null,
		                                                     AutoZoomClick,
		                                                     UIButtonHoverModificator.BelowTextAppearingEffect);

		// Starts from the saved zoom setting, and AutoZoomClick writes changes back.
		m_CameraAnimationToggle.Toggled = TCPokerSettings.Instance.ZoomCamera;
	}

	/// <summary>
	/// Combinations close even when chat is already open. The mode is saved only when leaving a
	/// non-chat mode, so closing chat returns to the layout the user had.
	/// </summary>
	private void OnOpenChat(bool _Instant)
    {
        CloseCombinations();

        if (IsChatMode)
            return;

		m_PrevScreenMode = m_ScreenAnimator.ScreenMode;
		m_ScreenAnimator.ChangedMode(TCPokerScreenMode.OpenChat, false, _Instant);
	}

	/// <summary>
	/// Cycles LeftChat, RightChat, CenterChat, SplitButtons, CenterChatReflect and back to
	/// LeftChat. The chat modes return early, and any other mode is left unchanged.
	/// </summary>
	private void OnChangeLayoutClick()
	{
		if (IsChatMode)
			return;

		m_PrevScreenMode = m_ScreenAnimator.ScreenMode;

		switch(m_PrevScreenMode)
		{
			case TCPokerScreenMode.LeftChat:
			{
				m_ScreenAnimator.ChangedMode(TCPokerScreenMode.RightChat, true, false);
				break;
			}
			case TCPokerScreenMode.RightChat:
			{
				m_ScreenAnimator.ChangedMode(TCPokerScreenMode.CenterChat, true, false);
				break;
			}
			case TCPokerScreenMode.CenterChat:
			{
				m_ScreenAnimator.ChangedMode(TCPokerScreenMode.SplitButtons, true, false);
				break;
			}
			case TCPokerScreenMode.SplitButtons:
			{
				m_ScreenAnimator.ChangedMode(TCPokerScreenMode.CenterChatReflect, true, false);
				break;
			}
			case TCPokerScreenMode.CenterChatReflect:
			{
				m_ScreenAnimator.ChangedMode(TCPokerScreenMode.LeftChat, true, false);
				break;
			}
			default:
			{
				break;
			}
		}
	}

	/// <summary>
	/// Toggles the dialog; CloseCombinations and OpenCombinations raise the matching events.
	/// </summary>
	private void OnCombinationsClick()
	{
		if(Combinations.IsShown == true)
		{ CloseCombinations(); }
		else
		{ OpenCombinations(); }
	}

	/// <summary>
	/// The animator has finished the chat transition, so the chat is told it can finish its own
	/// open or close.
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
		TCPokerSettings.Instance.ZoomCamera = _Toggle;
	}

	private bool ScreenshotResolver()
	{
		return UIScreenshot.IsSupport;
	}

	private bool StandupResolver()
	{
		return m_TCPoker.Spectate == false;
	}
}
