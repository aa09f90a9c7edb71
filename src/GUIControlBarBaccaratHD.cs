/*
 * Builds and runs the HD baccarat control bar. It holds bet and decision buttons, a misc row, two
 * toggles, a leave/stand-up menu and a chat panel, and a GUIBaccaratScreenAnimatorHD places each
 * of them for its current screen mode. Create must run first: it makes the animator, subscribes to
 * its chat open and close events, builds every node and then registers each one with the animator
 * under a ButtonType. DoDestroy removes those subscriptions. m_PrevScreenMode is shared by opening
 * chat, the layout button and the chat's close callback, so closing chat returns to the layout
 * that was active before it opened.
 */
using UnityEngine;
using System;

public class GUIControlBarBaccaratHD : GUIControlBarBaccarat
{
	GUIBaccaratScreenAnimatorHD 			m_ScreenAnimator;

	/// <summary>
	/// Screen mode saved before switching to chat or to the next layout; the chat close callback
	/// built in Create switches the animator back to it.
	/// </summary>
	BaccaratScreenMode						m_PrevScreenMode;

	UIChatHD								m_Chat;
	UIControlBarButton2						m_CameraAnimationToggle;
	UIControlBarButton2						m_ShowStatToggle;
	UINode									m_BetButtons;
	UINode									m_MiscButtons;
	UINode									m_ToggleButtons;

	public override bool		IgnoreFreeChatNotification
	{
		get
		{
			// True while the animator is in a chat mode.
			return m_ScreenAnimator.IsChatMode;	
		}
	}

	protected override UIStyle 			ControlButtonActiveStyle
	{
		get
		{
			return UIRender.GetStyle("bcc_control_button_2_active_hd");
		}
	}

	protected override UIStyle			ControlButtonInactiveStyle
	{
		get
		{
			return UIRender.GetStyle("bcc_control_button_2_inactive_hd");
		}
	}

	protected override UINode			BetButtonsNode
	{
		get
		{
			return m_BetButtons;
		}
	}

	/// <summary>
	/// Each button rect is asked of the animator for the current mode, so it follows layout
	/// changes. Left1 maps to ControlButton2 and Left2 to ControlButton1, which match the controls
	/// registered in Create (CleanButton under ControlButton2, DoubleButton under ControlButton1).
	/// </summary>
	protected override Rect			LeftButtonRect1
	{
		get{return m_ScreenAnimator.GetRectForCurrentMode(GUIBaccaratScreenAnimatorHD.ButtonType.ControlButton2);}
	}

	protected override Rect			LeftButtonRect2
	{
		get{return m_ScreenAnimator.GetRectForCurrentMode(GUIBaccaratScreenAnimatorHD.ButtonType.ControlButton1);}
	}
	protected override Rect			RightButtonRect1
	{
		get{return m_ScreenAnimator.GetRectForCurrentMode(GUIBaccaratScreenAnimatorHD.ButtonType.ControlButton3);}
	}
	protected override Rect			RightButtonRect2
	{
		get{return m_ScreenAnimator.GetRectForCurrentMode(GUIBaccaratScreenAnimatorHD.ButtonType.ControlButton4);}
	}

	public override bool	ShowHandEnable
	{
		get
		{
			// True when the camera toggle was never created or is toggled on; CreateToggleButtons
			// starts it on.
			return m_CameraAnimationToggle.IsNULL() || m_CameraAnimationToggle.Toggled;
		}
	}

	static UISize			MiscButtonSize
	{
		get{return new UISize(36f,36f);}
	}

	public override void OpenChat (string _Text)
	{
		OpenChat(false, _Text);
	}

	/// <summary>
	/// Opens the chat with default text when the panel exists, then switches the screen to OpenChat
	/// mode. If the screen is already in a chat mode it returns before touching m_PrevScreenMode,
	/// so a repeated open can't overwrite the layout to restore with a chat mode.
	/// </summary>
	void OpenChat (bool _Instant, string _TextDefault = null)
	{
		if (m_Chat.IsNotNULL())
		{
			m_Chat.SetTextAndOpen(_TextDefault);
		}
		if (m_ScreenAnimator.IsChatMode)
		{
			return;
		}
		m_PrevScreenMode = m_ScreenAnimator.ScreenMode;
		m_ScreenAnimator.ChangedMode(BaccaratScreenMode.OpenChat, false, _Instant);
	}

	/// <summary>
	/// Cycles layouts in the order LeftChat, RightChat, CenterChat, SplitButtons, CenterChatReflect
	/// and back to LeftChat; any other mode leaves the screen as it is.
	/// </summary>
	void OnChangeLayoutClick()
	{
		// Ignored while chat is open so the saved mode stays the one the chat close returns to.
		if (m_ScreenAnimator.IsChatMode)
		{
			return;
		}
		
		m_PrevScreenMode = m_ScreenAnimator.ScreenMode;

		switch(m_PrevScreenMode)
		{
		case BaccaratScreenMode.LeftChat:
			m_ScreenAnimator.ChangedMode(BaccaratScreenMode.RightChat, true, false);
			break;
		case BaccaratScreenMode.RightChat:
			m_ScreenAnimator.ChangedMode(BaccaratScreenMode.CenterChat, true, false);
			break;
		case BaccaratScreenMode.CenterChat:
			m_ScreenAnimator.ChangedMode(BaccaratScreenMode.SplitButtons, true, false);
			break;
		case BaccaratScreenMode.SplitButtons:
			m_ScreenAnimator.ChangedMode(BaccaratScreenMode.CenterChatReflect, true, false);
			break;
		case BaccaratScreenMode.CenterChatReflect:
			m_ScreenAnimator.ChangedMode(BaccaratScreenMode.LeftChat, true, false);
			break;
		}
	}

	/// <summary>
	/// Called from the animator's ChatOpened event so the chat panel learns its opening animation
	/// has finished; OnChatClosed does the same for closing.
	/// </summary>
	void OnChatOpened()
	{
		m_Chat.AnimationOpenFinished();
	}

	void OnChatClosed()
	{
		m_Chat.AnimationCloseFinished();
	}

	protected override bool NeedToHideControlButton()
	{
		return false;
	}

	protected override void DoDestroy ()
	{
		base.DoDestroy();
		// The null check covers a bar destroyed before Create assigned the animator.
		if (m_ScreenAnimator.IsNotNULL())
		{
			m_ScreenAnimator.	ChatOpened 	-= OnChatOpened;
			m_ScreenAnimator.	ChatClosed	-= OnChatClosed;
		}
	}


	protected override void OnUpdate()
	{
		// Brings the stat toggle in line with Settings.AutoShowStatEnabled on each update, writing
		// only when they differ; skipped when the toggle or Settings is missing.
		if (m_ShowStatToggle.IsNotNULL() && m_Baccarat.Settings != null && m_ShowStatToggle.Toggled != m_Baccarat.Settings.AutoShowStatEnabled)
		{
			m_ShowStatToggle.Toggled = m_Baccarat.Settings.AutoShowStatEnabled;
		}
	}


	protected override void Create(Baccarat _Baccarat)
	{
		base.Create(_Baccarat);
		m_ScreenAnimator = GUIBaccaratScreenAnimatorHD.Instantiate(this);

		m_ScreenAnimator.	ChatOpened 	+= OnChatOpened;
		m_ScreenAnimator.	ChatClosed	+= OnChatClosed;

		// Spans the whole bar and is returned by BetButtonsNode.
		m_BetButtons = UINode.Create(this, "bet_buttons", RectInLCS, false);
		m_BetButtons.OptimizeStrategy	= UIOptimizeStrategy.Parallel;


		CreateDecisionButtons();

		// Misc and toggle nodes take their starting rects from the animator's current mode; they
		// are registered at the end of Create so later mode changes move them.
		m_MiscButtons = UINode.Create(this, "misc_buttons", m_ScreenAnimator.GetRectForCurrentMode(GUIBaccaratScreenAnimatorHD.ButtonType.MiscButtons), false);
		m_ToggleButtons = UINode.Create(this, "toggle_buttons", m_ScreenAnimator.GetRectForCurrentMode(GUIBaccaratScreenAnimatorHD.ButtonType.ToggleButtons), false);

		// RectOffset.Add with top 4 and bottom -2 moves the background's top 4 units above the
		// node and its bottom 2 units up; it ignores events so clicks reach the buttons on top.
		UIImage.Create(m_MiscButtons, "misc_buttons_bg", new RectOffset(0,0,4,-2).Add(m_MiscButtons.RectInLCS), UIRender.GetStyle("bcc_control_button_2_misc_hd"), false).IgnoreEvents = true;
		UIImage.Create(m_ToggleButtons, "toggle_buttons_bg", new RectOffset(0,0,4,-2).Add(m_ToggleButtons.RectInLCS), UIRender.GetStyle("bcc_control_button_2_misc_hd"), false).IgnoreEvents = true;

		CreateMiscButtons();

		CreateToggleButtons();

		// The chat's open callback goes back through OpenChat(bool, string), using its flag as the
		// instant argument, and its close callback returns the animator to m_PrevScreenMode.
		m_Chat = UIChatHD.Instantiate(this, m_Baccarat, "Chat", RectInLCS, m_ScreenAnimator.GetRectForCurrentMode(GUIBaccaratScreenAnimatorHD.ButtonType.Chat), _Open => OpenChat(_Open), () => {m_ScreenAnimator.ChangedMode(m_PrevScreenMode, true, false); }, null );
		ChatButton = m_Chat.Chat;

		UINode menuNode = UINode.Create(this, "menu_node", m_ScreenAnimator.GetRectForCurrentMode(GUIBaccaratScreenAnimatorHD.ButtonType.MenuButtons), false);
		menuNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		// Leave is always enabled; it quits to the menu, passing true as the second argument only
		// when m_Baccarat exists and is not spectating.
		UIControlBarButton2.Create
		(
			menuNode, "leave_button", 
			new Rect(0f, 0f, menuNode.RectInLCS.width, 48f),
			Language.Get("GAME_MENU_LEAVE"),UIStyle.none,
			ControlButtonActiveStyle, ControlButtonInactiveStyle,
			() => true, null,
			() => m_Baccarat.QuitToMenu(false, m_Baccarat.IsNotNULL() && !m_Baccarat.Spectate),
			UIButtonHoverModificator.BelowTextAppearingEffect
		);


		// Stand-up sits 44 units down and is enabled only when not spectating, as StandupResolver
		// returns.
		UIControlBarButton2.Create
		(
			menuNode, "standup_button", 
			new Rect(0f, 44f, menuNode.RectInLCS.width, 48f),
			Language.Get("GAME_MENU_STANDUP"), UIStyle.none,
			ControlButtonActiveStyle, ControlButtonInactiveStyle,
			StandupResolver, null,
			m_Baccarat.StandupFromTable, UIButtonHoverModificator.BelowTextAppearingEffect
		);

		// Each control is handed to the animator under the same ButtonType key that the rect
		// properties and node creation query, so the animator can move it on mode changes.
		m_ScreenAnimator.AddControl(GUIBaccaratScreenAnimatorHD.ButtonType.MenuButtons, menuNode);
		m_ScreenAnimator.AddControl(GUIBaccaratScreenAnimatorHD.ButtonType.Chat, ChatButton);
		m_ScreenAnimator.AddControl(GUIBaccaratScreenAnimatorHD.ButtonType.ControlButton2, CleanButton);
		m_ScreenAnimator.AddControl(GUIBaccaratScreenAnimatorHD.ButtonType.ControlButton1, DoubleButton);
		m_ScreenAnimator.AddControl(GUIBaccaratScreenAnimatorHD.ButtonType.ControlButton3, RepeatButton);
		m_ScreenAnimator.AddControl(GUIBaccaratScreenAnimatorHD.ButtonType.ControlButton4, ConfirmButton);
		m_ScreenAnimator.AddControl(GUIBaccaratScreenAnimatorHD.ButtonType.MiscButtons, m_MiscButtons);
		m_ScreenAnimator.AddControl(GUIBaccaratScreenAnimatorHD.ButtonType.ToggleButtons, m_ToggleButtons);


	}

	void CreateMiscButtons()
	{
		// The row is split into four equal quarters, each holding one 36x36 button centred in it,
		// vertically within the rect shrunk by 4 at top and bottom. For a 200-wide row a quarter
		// is 50 and the centring offset is (50 - 36) / 2 = 7, so the buttons start at x 7, 57, 107
		// and 157.
		Rect size = new RectOffset(0,0,-4,-4).Add(m_MiscButtons.Rect);

		UIControlBarButton2.Create
		(
			m_MiscButtons, "paytables",
			new Rect((size.width* 0.25f - MiscButtonSize.width) * 0.5f, (size.height - MiscButtonSize.height) * 0.5f, MiscButtonSize.width, MiscButtonSize.height),
			String.Empty, UIRender.GetStyle("bcc_control_button_misc_paytable_hd"), UIStyle.none,
			UIStyle.none, () => true, null,
			() => UIDialogBccPaytable.Instantiate(m_Baccarat),  UIButtonHoverModificator.BelowTextAppearingEffect
		);

		Rect rect = new Rect(size.width * 0.25f + (size.width * 0.25f - MiscButtonSize.width) * 0.5f, (size.height - MiscButtonSize.height) * 0.5f, MiscButtonSize.width, MiscButtonSize.height);

		// Declared before assignment so the click lambda can capture it and read the button's
		// world centre when clicked.
		UIControlBarButton2 screenshotButton = null;

        screenshotButton = UIControlBarButton2.Create
		(
			m_MiscButtons, "screenshot",
			rect,
			String.Empty, UIRender.GetStyle("game_control_button_misc_screenshot_hd"), UIStyle.none,
			UIStyle.none, ScreenshotResolver, null,
			() => TakeScreenshot(screenshotButton.RectInWCS.center), UIButtonHoverModificator.BelowTextAppearingEffect
		);

		UIControlBarButton2.Create
		(
			m_MiscButtons, "lock_chat",
			new Rect(size.width *0.5f + (size.width * 0.25f - MiscButtonSize.width) * 0.5f, (size.height - MiscButtonSize.height) * 0.5f, MiscButtonSize.width, MiscButtonSize.height),
			String.Empty, UIRender.GetStyle("game_control_button_misc_lockchat_hd"), UIStyle.none,
			UIStyle.none, () => true, null,
			() => UIDialogChatBlock.Instantiate(false, m_Baccarat),UIButtonHoverModificator.BelowTextAppearingEffect 
		);

		UIControlBarButton2.Create
		(
			m_MiscButtons, "layout_btn",
			new Rect(size.width * 0.75f + (size.width * 0.25f - MiscButtonSize.width) * 0.5f, (size.height - MiscButtonSize.height) * 0.5f, MiscButtonSize.width, MiscButtonSize.height),
			String.Empty, UIRender.GetStyle("game_control_button_misc_layout_hd"), UIStyle.none,
			UIStyle.none, () => true, null,
			OnChangeLayoutClick, UIButtonHoverModificator.BelowTextAppearingEffect
		);
	}

	void CreateToggleButtons()
	{
		// The two toggles split the row into halves: auto stat on the left, camera animation on
		// the right.
		Rect size = new RectOffset(0,0,-4,-4).Add(m_ToggleButtons.Rect);
		m_ShowStatToggle = UIControlBarButton2.Create
		(
			m_ToggleButtons, "auto_stat",
			new Rect(0, 0, size.width * 0.5f, size.height),
			Language.Get("BACCARAT_AUTOSHOW_STAT_TOGGLE"),UIStyle.none,
			UIRender.GetStyle("bcc_control_button_2_def_active_hd"), UIRender.GetStyle("bcc_control_button_2_def_inactive_hd"),
			() => true, null,
			AutoshowStatClick, UIButtonHoverModificator.BelowTextAppearingEffect
		);
		// Settings may be absent, in which case the toggle keeps its default. AutoshowStatClick
		// writes to Settings with the same check.
		if(m_Baccarat.Settings != null)
		{
			m_ShowStatToggle.Toggled = m_Baccarat.Settings.AutoShowStatEnabled;
		}
		m_CameraAnimationToggle = UIControlBarButton2.Create
		(
			m_ToggleButtons, "auto_zoom",
			new Rect(size.width * 0.5f, 0, size.width * 0.5f, size.height),
			Language.Get("BLACKJACK_SHOW_HAND_TOGGLE"),UIStyle.none,
			UIRender.GetStyle("bcc_control_button_2_def_active_hd"), UIRender.GetStyle("bcc_control_button_2_def_inactive_hd"),
			() => true, null,
			AutoZoomClick, UIButtonHoverModificator.BelowTextAppearingEffect
		);
		// Starts on, which keeps ShowHandEnable true until the user switches it off.
		m_CameraAnimationToggle.Toggled = true;
	}

	void AutoshowStatClick(bool _Toggle)
	{
		// OnUpdate keeps the toggle in line with this value afterwards.
		if (m_Baccarat.Settings != null)
		{
			m_Baccarat.Settings.AutoShowStatEnabled = _Toggle;
		}
	}

	void AutoZoomClick(bool _Toggle)
	{
	}

	bool ScreenshotResolver()
	{
		// The screenshot button is enabled only where UIScreenshot reports support.
		return UIScreenshot.IsSupport;
	}

	bool StandupResolver()
	{
		return !m_Baccarat.Spectate;
	}
}
