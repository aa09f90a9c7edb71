/*
 * Builds and drives the HD layout of a roulette table's control bar. Init loads the styles and
 * creates eight buttons at fixed offsets from the camera's width and height edges. Each button is
 * wired to an enable predicate, in some cases a visibility predicate that hides it while
 * spectating, and a click handler. The spin button gets extra arrow, ball and glow nodes that
 * start hidden. The screenshot button's look follows m_ScreenshotState (Request, Enable or
 * Disable), and the opponent-chips icon is refreshed on every DoUpdate so it matches the table's
 * current chip display.
 */
using UnityEngine;

public class GUIControlBarHD : GUIControlBar
{
    private UIStyle m_SmallBlue;
    private UIStyle m_SmallOrange;
    private UIStyle m_SmallGrey;
    private UIStyle m_BigBlue;
    private UIStyle m_BigRed;
    private UIStyle m_BigYellow;
    private UIStyle m_BigGrey;
    private UIStyle m_LargeGreen;
    private UIStyle m_LargeGrey;
    private UIStyle m_HideOppChips;
    private UIStyle m_ShowOppChips;
    private UIStyle m_Spin;
    private UIStyle m_ScreenShot;
    private UIStyle m_Repeat;
    private UIStyle m_RemoveAll;
    private UIStyle m_Chat;
    private UIStyle m_Cancel;
    private UIStyle m_LockChat;

    private UIStyle m_SpinLabelStyle;

    /// <summary>
    /// Stored so the rect properties below can report its bounds; the lock-chat button is created
    /// in Init but never kept in a field.
    /// </summary>
    private UIControlBarButton m_ChatButton;

    private UIControlBarButton m_SpinButton;

    private UIControlBarButton m_ClearAllButton;

    private UIControlBarButton m_CancelButton;

    private UIControlBarButton m_RepeatButton;

    private UIControlBarButton m_ShowOppChipsButton;
    /// <summary>
    /// Parent for the screenshot image and light, built inside the screenshot button's content node
    /// by CreateAnimationNodes.
    /// </summary>
    protected UINode m_AnimationScreenshotNode;

    /// <summary>
    /// Positions are computed once, when the object is constructed, from UICamera's size at that
    /// moment; a later resolution change does not move them. For example, m_SpinPos sits 48 units
    /// in from both the width and the height edge.
    /// </summary>
    private Vector2 m_LockChatPos = new Vector2(29f, (float)UICamera.height - 95f);

    private Vector2 m_ScreenshotPos = new Vector2(77f, (float)UICamera.height - 77f);

    private Vector2 m_ShowChipsPos = new Vector2(95f, (float)UICamera.height - 29f);

    private Vector2 m_ChatPos = new Vector2(35f, (float)UICamera.height - 35f);

    private Vector2 m_RemoveAllPos = new Vector2((float)UICamera.width - 36f, (float)UICamera.height - 123f);

    private Vector2 m_CancelPos = new Vector2((float)UICamera.width - 104f, (float)UICamera.height - 104f);

    private Vector2 m_RepeatPos = new Vector2((float)UICamera.width - 123f, (float)UICamera.height - 36f);

    private Vector2 m_SpinPos = new Vector2((float)UICamera.width - 48f, (float)UICamera.height - 48f);
    /// <summary>
    /// Each rect property returns the button's world-space rect, or Rect.zero when the button has
    /// not been created yet (before Init) or has been destroyed.
    /// </summary>
    public override Rect ChatButtonRect
    {
        get
        {
            return ExtensionUINode.IsNotNULL(m_ChatButton) ? m_ChatButton.RectInWCS : Rect.zero;
        }
    }
    public override Rect CancelButtonRect
    {
        get
        {
            return ExtensionUINode.IsNotNULL(m_CancelButton) ? m_CancelButton.RectInWCS : Rect.zero;
        }
    }
    public override Rect RepeatButtonRect
    {
        get
        {
            return ExtensionUINode.IsNotNULL(m_RepeatButton) ? m_RepeatButton.RectInWCS : Rect.zero;
        }
    }
    public override Rect ClearButtonRect
    {
        get
        {
            return ExtensionUINode.IsNotNULL(m_ClearAllButton) ? m_ClearAllButton.RectInWCS : Rect.zero;
        }
    }
    public override Rect SpinButtonRect
    {
        get
        {
            return ExtensionUINode.IsNotNULL(m_SpinButton) ? m_SpinButton.RectInWCS : Rect.zero;
        }
    }
    public override Rect ScreenshotButtonRect
    {
        get
        {
            return ExtensionUINode.IsNotNULL(m_ScreenshotButton) ? m_ScreenshotButton.RectInWCS : Rect.zero;
        }
    }
    public override Rect HideOppChipsRect
    {
        get
        {
            return ExtensionUINode.IsNotNULL(m_ShowOppChipsButton) ? m_ShowOppChipsButton.RectInWCS : Rect.zero;
        }
    }
    /// <summary>
    /// Fixed pair used by the base class for the spin-ball animation in this HD layout.
    /// </summary>
    protected override Vector2 SpinBallTrajectory
    {
        get
        {
            return new Vector2(18f, 7f);
        }
    }
    /// <summary>
    /// Any stored screenshot is cleared first. A pending Request is not overwritten by enabling
    /// again, so a capture in progress keeps its dimmed look; disabling always takes effect.
    /// </summary>
    public override void EnableScreenshots(bool _On)
    {
        Screenshot = null;
        if (m_ScreenshotState == GUIControlBar.ScreenshotState.Request && _On)
        {
            return;
        }
        m_ScreenshotState = (_On ? GUIControlBar.ScreenshotState.Enable : GUIControlBar.ScreenshotState.Disable);
        UpdateScreenshotButtonState();
    }
    public override void ShowOpponentsChips(bool _Enable)
    {
        base.ShowOpponentsChips(_Enable);
        UpdateShowChipsView();
    }
    /// <summary>
    /// Falls back to the first chip button when no name matches, so a rect is still returned for an
    /// unknown chip type. A chip type whose ToString is "Gold" would be looked up as "choose_gold".
    /// </summary>
    public override Rect GetChooseChipRect(ChipType _ChipType)
    {
        GUIChipButton chipButton = m_Roulette.GUIChipButtons[0];
        string chipName = string.Format("choose_{0}", _ChipType.ToString().ToLowerInvariant());
        GUIChipButton[] chipButtons = m_Roulette.GUIChipButtons;
        foreach (GUIChipButton button in chipButtons)
        {
            if (button.name == chipName)
            {
                chipButton = button;
                break;
            }
        }
        GameObject gameObject = chipButton.gameObject;
        // Unity's overloaded == also treats a destroyed GameObject as null, so a torn-down chip
        // yields an empty rect rather than an exception.
        if (gameObject == null)
        {
            return default(Rect);
        }
        // The chip's world position is projected into UI space by the GUI camera and then moved
        // through the roulette transform; the returned rect is 10 by 10 and centred on that point.
        Vector2 point = m_Roulette.transform.TransformPoint(m_Roulette.GUICamera.WorldToUIPoint(gameObject.transform.position));
        return new Rect(point.x - 5f, point.y - 5f, 10f, 10f);
    }

    /// <summary>
    /// Call order matters: base.Init must run first, since the creates below use m_Roulette, and
    /// the screenshot button must exist before CreateAnimationNodes reads its ContentNode.
    /// </summary>
    public override void Init()
    {
        base.Init();
        m_SmallBlue = UIRender.GetStyle("game_control_smal_blue_hd");
        m_SmallOrange = UIRender.GetStyle("game_control_smal_orange_hd");
        m_SmallGrey = UIRender.GetStyle("game_control_smal_grey_hd");
        m_BigBlue = UIRender.GetStyle("game_control_big_blue_hd");
        m_BigRed = UIRender.GetStyle("game_control_big_red_hd");
        m_BigYellow = UIRender.GetStyle("game_control_big_yelow_hd");
        m_BigGrey = UIRender.GetStyle("game_control_big_grey_hd");
        m_LargeGreen = UIRender.GetStyle("game_control_large_green_hd");
        m_LargeGrey = UIRender.GetStyle("game_control_large_grey_hd");
        m_HideOppChips = UIRender.GetStyle("game_control_button_oppchips_off_hd");
        m_ShowOppChips = UIRender.GetStyle("game_control_button_oppchips_on_hd");
        m_Spin = UIRender.GetStyle("game_control_button_spin_hd");
        m_ScreenShot = UIRender.GetStyle("game_control_button_screenshot_hd");
        m_Repeat = UIRender.GetStyle("game_control_button_repeat_hd");
        m_RemoveAll = UIRender.GetStyle("game_control_button_clear_hd");
        m_Chat = UIRender.GetStyle("game_control_button_chat_hd");
        m_Cancel = UIRender.GetStyle("game_control_button_undo_hd");
        m_LockChat = UIRender.GetStyle("game_control_block_chat_hd");
        m_SpinLabelStyle = UIRender.GetStyle("game_control_button_large_label_hd");
        UIStyle smallSpellStyle = UIRender.GetStyle("game_control_button_small_spell_hd");
        UIStyle bigSpellStyle = UIRender.GetStyle("game_control_button_big_spell_hd");
        // Only the lock-chat button takes no visibility predicate and is not stored; its enable
        // predicate only checks tutorial mode.
        UIControlBarButton.Create(this, "lockchat", m_LockChatPos, string.Empty, m_LockChat, m_SmallBlue, m_SmallGrey, smallSpellStyle, UIStyle.none, LockChatResolve, null, OnLockChat, UIButtonHoverModificator.AppearingEffect, false, false, false, null);
        m_ScreenshotButton = UIControlBarButton.Create(this, "screenshot", m_ScreenshotPos, string.Empty, UIStyle.none, m_SmallBlue, m_SmallGrey, smallSpellStyle, UIStyle.none, ScrenshotResolve, null, OnScreenShot, UIButtonHoverModificator.AppearingEffect, false, false, false, null);
        m_ShowOppChipsButton = UIControlBarButton.Create(this, "show_opp_chips", m_ShowChipsPos, string.Empty, m_HideOppChips, m_SmallOrange, m_SmallGrey, smallSpellStyle, UIStyle.none, ShowChipsResolve, null, OnShowChips, UIButtonHoverModificator.AppearingEffect, false, false, false, null);
        m_ChatButton = UIControlBarButton.Create(this, "chat", m_ChatPos, string.Empty, m_Chat, m_BigBlue, m_BigGrey, bigSpellStyle, UIStyle.none, ChatResolve, null, OnChat, UIButtonHoverModificator.AppearingEffect, false, false, false, null);
        CreateSpinButton();
        // The last three buttons share SpectateVisibilityResolver, so they are hidden entirely for
        // spectators rather than just disabled.
        m_ClearAllButton = UIControlBarButton.Create(this, "clearall", m_RemoveAllPos, string.Empty, m_RemoveAll, m_BigRed, m_BigGrey, bigSpellStyle, UIStyle.none, ClearAllResolve, SpectateVisibilityResolver, OnClearAll, UIButtonHoverModificator.AppearingEffect, false, false, false, null);
        m_CancelButton = UIControlBarButton.Create(this, "cancel", m_CancelPos, string.Empty, m_Cancel, m_BigYellow, m_BigGrey, bigSpellStyle, UIStyle.none, CancelResolve, SpectateVisibilityResolver, OnCancel, UIButtonHoverModificator.AppearingEffect, false, false, false, null);
        m_RepeatButton = UIControlBarButton.Create(this, "repeat", m_RepeatPos, string.Empty, m_Repeat, m_BigBlue, m_BigGrey, bigSpellStyle, UIStyle.none, RepeatResolve, SpectateVisibilityResolver, OnRepeat, UIButtonHoverModificator.AppearingEffect, false, false, false, null);
        // Sets the correct colour and icon on the chips toggle right after creation instead of
        // waiting for the first DoUpdate.
        UpdateShowChipsView();
        CreateAnimationNodes((m_ScreenshotButton as UIControlBarButton).ContentNode);
    }
    /// <summary>
    /// The label key depends on whether the session is single-player. The callback handed to Create
    /// is the only place m_SpinButtonBack is assigned, so the SetActive calls at the end rely on
    /// Create having run it.
    /// </summary>
    void CreateSpinButton()
    {
        UIStyle style_button = UIRender.GetStyle("game_control_button_large_spell_hd");

        m_SpinButton = UIControlBarButton.Create(this, "spin", m_SpinPos, m_Roulette.Session.IsSingle ? "GAME_SPIN_SINGLE" : "GAME_SPIN_MULTI", m_Spin, m_LargeGreen, m_LargeGrey, style_button, m_SpinLabelStyle, SpinResolve, SpectateVisibilityResolver, Spin, UIButtonHoverModificator.AppearingEffect, false, false, false,
            (_Node, _Rect) =>
            {
                m_SpinButtonBack = UIImage.Create(_Node, "spin_anim_back", _Rect, UIRender.GetStyle("game_control_large_green_glow_hd"), false);
            }
            );

        // Arrows, ball and glow are placed relative to the centre of the button's local rect, so
        // they follow the button if its size changes.
        var _Center = m_SpinButton.RectInLCS.center;
        // Each arrow uses a zero-size pivot node rotated about z (-90 degrees left, +90 right)
        // with a child centre node, so the arrow image can be spun around the pivot by the base
        // class animation.
        m_SpinLeftArrow = UINode.Create(m_SpinButton, "left_arrow_pivot", new Rect(_Center.x - 10f, _Center.y - 9f, 0f, 0f), false);
        m_SpinLeftArrow.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
        m_SpinLeftArrowCenter = UINode.Create(m_SpinLeftArrow, "left_arrow_center", new Rect(-10f, -13f, 0f, 0f), false);
        UIImage.Create(m_SpinLeftArrowCenter, "left_arrow", new Rect(-10f, -13f, 20f, 26f), UIRender.GetStyle("game_control_button_spin_arrow_hd"), false).DisablePixelPerfect();
        m_SpinRightArrow = UINode.Create(m_SpinButton, "right_arrow_pivot", new Rect(_Center.x + 9f, _Center.y - 14f, 0f, 0f), false);
        m_SpinRightArrow.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
        m_SpinRightArrowCenter = UINode.Create(m_SpinRightArrow, "right_arrow_center", new Rect(-10f, -13f, 0f, 0f), false);
        UIImage.Create(m_SpinRightArrowCenter, "left_arrow", new Rect(-10f, -13f, 20f, 26f), UIRender.GetStyle("game_control_button_spin_arrow_hd"), false).DisablePixelPerfect();
        // The ball sits on a node tilted -16 degrees; its glow is parented to the ball through a
        // pivot at (1,1), the middle of the 3 by 3 ball, so the glow moves with it.
        UINode _BallNode = UINode.Create(m_SpinButton, "ball_node", new Rect(_Center.x - 2f, _Center.y - 13f, 0f, 0f), false);
        _BallNode.transform.localEulerAngles = new Vector3(0f, 0f, -16f);
        m_SpinButtonBall = UIImage.Create(_BallNode, "ball", new Rect(0f, 0f, 3f, 3f), UIRender.GetStyle("game_control_button_spin_ball"), false);
        ((UIImage)m_SpinButtonBall).DisablePixelPerfect();
        m_SpinButtonBallGlow = UINode.Create(m_SpinButtonBall, "glow_pivot", new Rect(1f, 1f, 0f, 0f), false);
        UIImage.Create(m_SpinButtonBallGlow, "glow", new Rect(-12f, -12f, 24f, 24f), UIRender.GetStyle("game_control_button_spin_ball_slow"), false).DisablePixelPerfect();
        // All spin animation parts start hidden; the base class is expected to show them when the
        // animation runs.
        m_SpinButtonBack.gameObject.SetActive(false);
        m_SpinButtonBall.gameObject.SetActive(false);
        m_SpinLeftArrow.gameObject.SetActive(false);
        m_SpinRightArrow.gameObject.SetActive(false);
    }
    /// <summary>
    /// False when the local account has no PlayerRoulette at the table, so the spin stays available
    /// to a missing player only if the other checks allow it.
    /// </summary>
    private bool BetsConfirmed()
    {
        PlayerRoulette playerRoulette = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerRoulette;
        return playerRoulette != null && playerRoulette.BetsConfirmed;
    }
    /// <summary>
    /// A missing session counts as spectating, which disables or hides every predicate that calls
    /// this.
    /// </summary>
    private bool Spectate()
    {
        return m_Roulette.Session == null || m_Roulette.Session.Spectate;
    }
    private PlayerManual GetPlayer()
    {
        PlayerManual playerManual = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual;
        if (playerManual != null)
        {
            return playerManual;
        }
        return null;
    }
    /// <summary>
    /// Blue style with the "hide" icon while the local manual player is present and the table shows
    /// manual players' chips; otherwise orange with the "show" icon.
    /// </summary>
    private void UpdateShowChipsView()
    {
        if (ExtensionUINode.IsNotNULL(m_ShowOppChipsButton))
        {
            if (GetPlayer() != null && m_Roulette.VisibleChipStackPlace.IsShowingManualPlayerChips())
            {
                m_ShowOppChipsButton.ActiveButtonStyle = m_SmallBlue;
                m_ShowOppChipsButton.IconStyle = m_HideOppChips;
            }
            else
            {
                m_ShowOppChipsButton.ActiveButtonStyle = m_SmallOrange;
                m_ShowOppChipsButton.IconStyle = m_ShowOppChips;
            }
        }
    }
    public override Vector2 GetBetsInfoButtonOffset()
    {
        return new Vector2(UICamera.viewPort.xMax, 0f);
    }
    protected override void DoUpdate()
    {
        base.DoUpdate();
        UpdateShowChipsView();
    }
    /// <summary>
    /// Clicks are ignored in tutorial mode; the statistics call is made only when the remote config
    /// flag is on, before the chat-block dialog opens.
    /// </summary>
    private void OnLockChat()
    {
        if (m_Roulette.TutorialMode)
        {
            return;
        }
        if (RemoteConfig.LogPokerTableButton)
            StatisticManager.LogUIButtonClick("table_button_block", null);
        UIDialogChatBlock.Instantiate(false, m_Roulette);
    }
    /// <summary>
    /// A click while a screenshot is already requested is dropped so a second capture cannot start;
    /// otherwise the base click runs and the button is redrawn for the new state.
    /// </summary>
    private void OnScreenShot()
    {
        if (m_ScreenshotState == GUIControlBar.ScreenshotState.Request)
        {
            return;
        }

        ScrrenshotButtonClick();
        UpdateScreenshotButtonState();
    }
    /// <summary>
    /// Passes the table's current showing state to ShowOpponentsChips, whose override also
    /// refreshes the icon.
    /// </summary>
    private void OnShowChips()
    {
        if (m_Roulette.TutorialMode)
        {
            return;
        }
        ShowOpponentsChips(m_Roulette.VisibleChipStackPlace.IsShowingManualPlayerChips());
    }
    private void OnClearAll()
    {
        ClearAll();
    }
    private void OnCancel()
    {
        CancelBet();
    }
    private void OnRepeat()
    {
        RepeatAll();
    }
    private bool LockChatResolve()
    {
        return !m_Roulette.TutorialMode;
    }
    /// <summary>
    /// Screenshots need platform support, no tutorial, a player seat and a state other than
    /// Disable; a pending Request still counts as enabled.
    /// </summary>
    private bool ScrenshotResolve()
    {
        return UIScreenshot.IsSupport && !m_Roulette.TutorialMode && !Spectate() && !(m_ScreenshotState == GUIControlBar.ScreenshotState.Disable);
    }
    private bool ShowChipsResolve()
    {
        return !m_Roulette.TutorialMode && !Spectate() && m_Roulette.IsBetstate();
    }
    /// <summary>
    /// Spin is offered only during the betting state of a non-idle round, to a non-spectator whose
    /// bets are not yet confirmed. The clear, cancel and repeat predicates build on this one.
    /// </summary>
    private bool SpinResolve()
    {
        return !Spectate() && m_Roulette.IsBetstate() && !BetsConfirmed() && !m_Roulette.IsIdleRound;
    }
    /// <summary>
    /// Clear and cancel additionally need the local manual player to have a total bet above zero;
    /// with no bets on the table both stay disabled.
    /// </summary>
    private bool ClearAllResolve()
    {
        return !m_Roulette.TutorialMode && SpinResolve() && !Spectate() && m_Roulette.IsBetstate() && GetPlayer() != null && GetPlayer().TotalBet > 0.0 && !m_Roulette.IsIdleRound;
    }
    private bool CancelResolve()
    {
        return !m_Roulette.TutorialMode && SpinResolve() && !Spectate() && m_Roulette.IsBetstate() && GetPlayer() != null && GetPlayer().TotalBet > 0.0 && !m_Roulette.IsIdleRound;
    }
    /// <summary>
    /// Repeat replaces the bet-size check with RepeatIsValid on the local manual player.
    /// </summary>
    private bool RepeatResolve()
    {
        return !m_Roulette.TutorialMode && SpinResolve() && !Spectate() && m_Roulette.IsBetstate() && GetPlayer() != null && GetPlayer().RepeatIsValid() && !m_Roulette.IsIdleRound;
    }
    /// <summary>
    /// Image and light both copy the content node's local rect so they overlay the button icon
    /// exactly. ResetScreenshotButton is safe here only because both have just been created.
    /// </summary>
    void CreateAnimationNodes(UINode _Node)
    {
        m_AnimationScreenshotNode = UINode.Create(_Node, "screenshot_animation", _Node.RectInLCS, false);

        m_ScreenshotImage = UIImage.Create(m_AnimationScreenshotNode, "image", _Node.RectInLCS, m_ScreenShot, false);
        m_ScreenshotLight = UIImage.Create(m_AnimationScreenshotNode, "light", _Node.RectInLCS, UIRender.GetStyle("game_control_button_screenshot_light_hd"), false);

        ResetScreenshotButton();
    }
    /// <summary>
    /// Resets scale, offset and visibility, then dims the image to half alpha while a request is
    /// pending or shows it fully otherwise; the light is hidden in both cases. The null checks let
    /// this run before CreateAnimationNodes.
    /// </summary>
    void UpdateScreenshotButtonState()
    {
        if (ExtensionUINode.IsNotNULL(m_ScreenshotImage) && ExtensionUINode.IsNotNULL(m_ScreenshotLight))
        {
            ResetScreenshotButton();
        }
        if (m_ScreenshotState == GUIControlBar.ScreenshotState.Request)
        {           
            if (ExtensionUINode.IsNotNULL(m_ScreenshotImage))
            {
                m_ScreenshotImage.Color = new Color(1, 1, 1, 0.5f);
            }
            if (ExtensionUINode.IsNotNULL(m_ScreenshotLight))
            {
                m_ScreenshotLight.gameObject.SetActive(false);
            }
        }
        else
        {
            if (ExtensionUINode.IsNotNULL(m_ScreenshotImage))
            {
                m_ScreenshotImage.Color = new Color(1, 1, 1, 1f);
            }
            if (ExtensionUINode.IsNotNULL(m_ScreenshotLight))
            {
                m_ScreenshotLight.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Dereferences both images without checks, so it must only be called once CreateAnimationNodes
    /// has built them.
    /// </summary>
    void ResetScreenshotButton()
    {
        m_ScreenshotImage.transform.localScale = new Vector3(1, 1, 1);
        m_ScreenshotLight.transform.localScale = new Vector3(1, 1, 1);

        m_ScreenshotImage.Offset = Vector2.zero;
        m_ScreenshotLight.Offset = Vector2.zero;

        m_ScreenshotImage.gameObject.SetActive(true);
        m_ScreenshotLight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Passed as the visibility predicate to spin, clear, cancel and repeat, hiding them for
    /// spectators and when there is no session.
    /// </summary>
    bool SpectateVisibilityResolver()
    {
        return !Spectate();
    }
}
