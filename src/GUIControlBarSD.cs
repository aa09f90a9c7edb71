/*
 * Builds a roulette game's bottom control bar and moves it every frame. There are two strips: a
 * compact one with screenshot, chat and optional speech buttons, and a wide one with table-editing
 * buttons, five chip buttons and spin, chat and speech buttons. Init creates both strips, the help
 * button and the gift view. DoUpdate then shows the wide strip whenever a manual player can bet,
 * sliding the strips through the shared m_ViewPhase and cross-fading gift and help through a
 * second signed phase. The chip, button-rect and help-place methods read nodes that Init built, so
 * they depend on Init having run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIControlBarSD : GUIControlBar
{
    /// <summary>
    /// Besides placing the gift view, these two constants also set the height of both panel troughs
    /// (50) and of the missing-chips label (100), so changing them resizes those elements too.
    /// </summary>
    private const float GIFT_OFFSET_X = 50f;
    private const float GIFT_OFFSET_Y = 100f;

    private ViewType m_ViewType;
    /// <summary>
    /// 0 means the compact strip is fully shown, 1 the wide strip, and 0.5 both hidden. Starting at
    /// 0.5 keeps both strips off screen until the first updates slide one of them in.
    /// </summary>
    private float m_ViewPhase = 0.5f;

    private UINode m_MiniViewPanel;
    private UINode m_MiniViewButtons;

    private UINode m_FullViewPanel;
    private UINode m_FullViewButtons;

    private UIImage m_ChipLight;

    private UIToggle m_EnlargeButton;
    private TableAnimationManager.TableAnimationState m_PrevTableState;

    private UIButton m_HelpButton;
    /// <summary>
    /// Time.time at which the help button last started its 0.5 second sideways slide after a table
    /// animation change.
    /// </summary>
    private float m_HelpPhaseEnlarge;

    private UINode m_GiftView;
    /// <summary>
    /// Signed phase in [-1, 1]. Positive values fade the gift view in and negative values fade the
    /// help button in, so the two are never visible together.
    /// </summary>
    private float m_GiftHelpPhase;
    private GiftHelpState m_GiftHelpState = GiftHelpState.GIFT;

    private UINode m_ClearAllButton;
    private UINode m_ChatButtonFull;
    private UINode m_ChatButtonMini;
    private UINode m_CancelButton;
    private UINode m_RepeatButton;
    private UINode m_SpinButton;

    private Dictionary<ChipType, ChipView> m_Chips = new Dictionary<ChipType, ChipView>();
    /// <summary>
    /// Keyed by chip type and holding the chip's normal node, which is also the rect used for touch
    /// hits and returned by GetChooseChipRect.
    /// </summary>
    private Dictionary<ChipType, UINode> m_ChipButtonsMap = new Dictionary<ChipType, UINode>();

    private bool m_PrevTutorialMode;
    /// <summary>
    /// Every button that EnablePanel locks while the roulette is in tutorial mode.
    /// </summary>
    private List<UIButton> m_TutorialDisableButtonsList = new List<UIButton>();

    private GUITouchControl m_TouchControl;

    public override Rect ChatButtonRect
    {
        get
        {
            // Picks whichever strip is more than half slid in. At exactly 0.5 the compact strip's
            // chat button wins, and an empty rect is returned when the chosen button does not
            // exist.
            if (m_ViewPhase > 0.5f && m_ChatButtonFull.IsNotNULL())
            {
                return m_ChatButtonFull.RectInWCS;
            }
            if (m_ViewPhase <= 0.5f && m_ChatButtonMini.IsNotNULL())
            {
                return m_ChatButtonMini.RectInWCS;
            }
            return new Rect();
        }
    }

    public override Rect CancelButtonRect
    {
        get
        {
            return m_CancelButton.IsNotNULL() ? m_CancelButton.RectInWCS : Rect.zero;
        }
    }

    public override Rect RepeatButtonRect
    {
        get
        {
            return m_RepeatButton.IsNotNULL() ? m_RepeatButton.RectInWCS : Rect.zero;
        }
    }

    public override Rect ClearButtonRect
    {
        get
        {
            return m_ClearAllButton.IsNotNULL() ? m_ClearAllButton.RectInWCS : Rect.zero;
        }
    }

    public override Rect SpinButtonRect
    {
        get
        {
            return m_SpinButton.IsNotNULL() ? m_SpinButton.RectInWCS : Rect.zero;
        }
    }

    public override Rect ScreenshotButtonRect
    {
        get
        {
            return m_ScreenshotButton.IsNotNULL() ? m_ScreenshotButton.RectInWCS : Rect.zero;
        }
    }

    public override Rect HideOppChipsRect
    {
        get
        {
            // A zero-size rect at the centre of the UI camera's screen area.
            return new Rect(UICamera.width * 0.5f, UICamera.height * 0.5f, 0f, 0f);
        }
    }

    protected override Vector2 SpinBallTrajectory
    {
        get
        {
            return new Vector2(23f, 9f);
        }
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();

        // Every step below reads the roulette or its session, including the Spectate flag in
        // UpdateGiftAndHelp, so the whole update is skipped until both exist.
        if (m_Roulette.IsNULL() || m_Roulette.Session == null)
        {
            return;
        }
        // The wide strip is chosen if at least one manual player can currently place bets;
        // otherwise the compact strip is chosen.
        m_ViewType = ViewType.Mini;
        foreach (PlayerRoulette _player in m_Roulette.Players)
        {
            var _manual = _player as PlayerManual;
            if (_manual != null && _manual.CanMakeBets())
            {
                m_ViewType = ViewType.Full;
                break;
            }
        }

        if (m_ViewType == ViewType.Full && m_ViewPhase < 1f)
        {
            // The phase moves one unit per second, so a full swing from compact (0) to wide (1)
            // takes one second, passing through 0.5 where both strips are hidden.
            m_ViewPhase = Mathf.Clamp01(m_ViewPhase + Time.deltaTime);
        }
        else if (m_ViewType == ViewType.Mini && m_ViewPhase > 0f)
        {
            m_ViewPhase = Mathf.Clamp01(m_ViewPhase - Time.deltaTime);
        }

        if (m_MiniViewPanel.IsNotNULL())
        {
            m_MiniViewPanel.gameObject.SetActive(m_ViewType != ViewType.None);

            Vector2 _offset = m_MiniViewPanel.Offset;
            // The compact strip is on screen only in the lower half of the phase. At phase 0 the
            // factor is 1 and y is height - 66 (visible); at 0.5 the factor is 0 and y is just
            // below the screen bottom.
            _offset.y = Mathf.Lerp(UICamera.height + 10f + UICamera.ScreenRectOffset.bottom, UICamera.height - 66f, Mathf.Clamp01((0.5f - m_ViewPhase) / 0.5f));
            m_MiniViewPanel.Offset = _offset;
        }
        if (m_FullViewPanel.IsNotNULL())
        {
            m_FullViewPanel.gameObject.SetActive(m_ViewType != ViewType.None);

            Vector2 _offset = m_FullViewPanel.Offset;
            // Mirror of the compact strip. For example, at phase 0.75 the factor is 0.5, so the
            // wide strip sits halfway between off-screen and height - 66.
            _offset.y = Mathf.Lerp(UICamera.height + 10f + UICamera.ScreenRectOffset.bottom, UICamera.height - 66f, Mathf.Clamp01((m_ViewPhase - 0.5f) / 0.5f));
            m_FullViewPanel.Offset = _offset;
        }

        if (m_EnlargeButton.IsNotNULL())
        {
            // Keeps the enlarge toggle in step with the table: it shows as pressed whenever the
            // table animation is not DEFAULT, including changes not made through the toggle.
            m_EnlargeButton.Toggled = m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.DEFAULT;
        }

        if (Account.instance.EnableSpeechKit != m_EnableSpeech)
        {
            // A change to the speech setting rebuilds both button strips, because the number of
            // buttons (and so every button width) depends on it.
            m_EnableSpeech = Account.instance.EnableSpeechKit;

            if (m_MiniViewButtons.IsNotNULL())
            {
                CreateButtons(m_MiniViewButtons, false, ref m_ChatButtonMini);
            }
            if (m_FullViewButtons.IsNotNULL())
            {
                CreateButtons(m_FullViewButtons, true, ref m_ChatButtonFull);
            }
        }

        UpdateGiftAndHelp();

        if (m_Roulette.IsNotNULL() && m_PrevTutorialMode != m_Roulette.TutorialMode)
        {
            // The two values differ here, so flipping the flag makes it equal to the current
            // tutorial mode. In tutorial mode the panel buttons are disabled.
            m_PrevTutorialMode = !m_PrevTutorialMode;
            EnablePanel(!m_PrevTutorialMode);
        }
    }

    public override Rect GetChooseChipRect(ChipType _ChipType)
    {
        // The dictionary indexer requires the chip type to have been created by CreateChip during
        // Init; an unknown type throws instead of reaching the null check.
        UINode _UINode = m_ChipButtonsMap[_ChipType];
        if (_UINode.IsNULL())
        {
            return new Rect(0f, 0f, 0f, 0f);
        }
        return _UINode.RectInWCS;
    }

    public override ChipType GetSelectedChipType()
    {
        return m_SelectedChipType;
    }

    public override void SetSelectedChipType(ChipType _Value)
    {
        m_SelectedChipType = _Value;
        foreach (KeyValuePair<ChipType, ChipView> _chip in this.m_Chips)
        {
            // Only the selected chip shows its larger checked node; all the others show their
            // normal node.
            _chip.Value.Enabled = (_chip.Key == _Value);
            if (_chip.Key == _Value && m_ChipLight.IsNotNULL())
            {
                Rect _checked = _chip.Value.Checked;
                // Centres the light horizontally under the checked chip, 3 px above its bottom
                // edge. For example, a checked rect at x 100 with width 60 and a light 40 wide
                // gives x = 100 + 30 - 20 = 110.
                m_ChipLight.Offset = new Vector2(_checked.x + _checked.width * 0.5f - m_ChipLight.ImageStyle.SpriteSize.width * 0.5f, _checked.y - 3f + _checked.height);
            }
        }
    }

    public override Vector2 GetBetsInfoButtonOffset()
    {
        // The session's table must be a RouletteTableInfo, or the cast throws. European tables
        // place the button 85 px above the bottom with no padding; other types use 130 px and a 4
        // px padding.
        float _posy = UICamera.height - ((((RouletteTableInfo)m_Roulette.Session.Table).Type == RouletteType.European) ? 85 : 130);
        float _padding = (((RouletteTableInfo)m_Roulette.Session.Table).Type == RouletteType.European) ? 0 : 4;
        // Without a help button the x position falls back to the right edge of the camera
        // viewport.
        return m_HelpButton.IsNotNULL() ? new Vector2(m_HelpButton.Rect.xMin + _padding, _posy) : new Vector2(UICamera.viewPort.xMax + _padding, _posy);
    }

    public override void AnimateChip(ChipType _Type, float _Phase)
    {
        ChipView _ChipView = this.m_Chips[_Type];
        // The phase is mapped by ChipView.Scale, so 0 draws the chip at 70% size and 1 at full
        // size.
        _ChipView.Scale = _Phase;
    }

    public override void EnableGift()
    {
        m_GiftHelpState = GiftHelpState.GIFT;
    }

    public override void EnableHelp()
    {
        m_GiftHelpState = GiftHelpState.HELP;
    }

    public override void DisableHelpAndGift()
    {
        m_GiftHelpState = GiftHelpState.NONE;
    }

    public override void EnableScreenshots(bool _On)
    {
        // If a screenshot request is pending, switching screenshots on keeps the request state and
        // its indicator unchanged; any other call rebuilds the button in the matching enable or
        // disable state.
        Screenshot = null;
        if (m_ScreenshotState == ScreenshotState.Request && _On)
        {
            return;
        }
        CreateScreenshotButton(m_ScreenshotButton, _On ? ScreenshotState.Enable : ScreenshotState.Disable);
    }

    public override UINode GetGiftView()
    {
        return m_GiftView;
    }

    public override void Init()
    {
        base.Init();

        // Must be read before the strips are built, because CreateButtons uses it to decide
        // whether a speech button and its extra slot exist.
        m_EnableSpeech = Account.instance.EnableSpeechKit;

        // Must exist before CreateFullView, because CreateChip binds each chip button's touch
        // handlers to this instance.
        m_TouchControl = new GUITouchControl(m_Roulette);

        var _panelWidth = 253.65f;
        // The compact strip is 253.65 wide and sits 3.5 px from the right edge. It starts at the
        // screen bottom, and DoUpdate then sets its vertical offset from the phase.
        m_MiniViewPanel = UINode.Create(this, "mini_view", new Rect(UICamera.width - _panelWidth - 3.5f, UICamera.height, _panelWidth, 60f), false);
        CreateMiniView(m_MiniViewPanel);

        m_FullViewPanel = UINode.Create(this, "full_view", new Rect(0f, UICamera.height, UICamera.width, 60f), false);
        CreateFullView(m_FullViewPanel);

        m_HelpButton = UIButton.Create(this, "help", new Rect(0f, 0f, 60f, 60f), string.Empty, UIRender.GetStyle("game_control_help_button"), () =>
        {
            UIDialogBetsInfo.Instantiate(m_Roulette);
        }, null);

        // The rect is centred on the node origin, so the Offset set in UpdateGiftAndHelp places
        // the gift's centre.
        m_GiftView = UINode.Create(this, "gift", new Rect(-29f, -29f, 58f, 58f), true);
        UIPlayerGift.Create(m_GiftView, "control", new Rect(-29f, -29f, 58f, 58f), () =>
        {
            // Supplies the gift of the local player, found by the account ID, or null when that
            // player is not at the table.
            PlayerBase _player = m_Roulette.GetPlayerByID(Account.instance.ID);
            return _player != null ? _player.Gift : null;
        }, () =>
        {
            if (m_Roulette.IsNotNULL())
            {
                m_Roulette.GiftDialogForPlayer(m_Roulette.GetPlayerByID(Account.instance.ID));
            }
            else
            {
                Print.LogError("m_Roulette is null!");
            }
        }, false, true);

        // Places and fades gift and help right away, so the first frame already reflects the
        // initial GIFT state. This reads m_Roulette.Session, which must already be set.
        UpdateGiftAndHelp();
    }

    private void UpdateGiftAndHelp()
    {
        float _Help;
        switch (m_GiftHelpState)
        {
            case GiftHelpState.HELP:
                {
                    // Each state maps to a target phase: help -1, none 0, gift +1. Any other enum
                    // value throws.
                    _Help = -1f;
                    break;
                }
            case GiftHelpState.GIFT:
                {
                    _Help = 1f;
                    break;
                }
            case GiftHelpState.NONE:
                {
                    _Help = 0f;
                    break;
                }
            default:
                {
                    throw new ArgumentOutOfRangeException();
                }
        }

        // Moves the phase toward the target at one unit per second without overshooting, and snaps
        // it once it is approximately equal. Going from gift to help therefore takes two seconds:
        // the gift fades out during the first second and help fades in during the second.
        if (Mathf.Approximately(m_GiftHelpPhase, _Help))
        {
            m_GiftHelpPhase = _Help;
        }
        else if (m_GiftHelpPhase > _Help)
        {
            m_GiftHelpPhase = Mathf.Max(_Help, m_GiftHelpPhase - Time.deltaTime);
        }
        else if (m_GiftHelpPhase < _Help)
        {
            m_GiftHelpPhase = Mathf.Min(_Help, m_GiftHelpPhase + Time.deltaTime);
        }

        if (m_GiftView.IsNotNULL())
        {
            m_GiftView.Offset = GetGiftButtonPlace();
            m_GiftView.SetAlpha(Mathf.Clamp01(m_GiftHelpPhase));
            // Both gift and help stay hidden while spectating, whatever the phase.
            m_GiftView.gameObject.SetActive(!m_Roulette.Session.Spectate && m_GiftHelpPhase > 0f);
        }

        if (m_HelpButton.IsNotNULL())
        {
            m_HelpButton.Offset = GetHelpButtonPlace();
            m_HelpButton.SetAlpha(Mathf.Clamp01(-m_GiftHelpPhase));
            m_HelpButton.gameObject.SetActive(!m_Roulette.Session.Spectate && m_GiftHelpPhase < 0f);
        }
    }

    private Vector2 GetGiftButtonPlace()
    {
        return new Vector2(GIFT_OFFSET_X, UICamera.height - GIFT_OFFSET_Y);
    }

    private void CreateMiniView(UINode _Node)
    {
        // Clears any previous children so the strip can be built again from scratch.
        _Node.RemoveAllNodes();

        var troughRect = new Rect(12f, 7f, 235, GIFT_OFFSET_X);
        var frameRect = new Rect(4f, 0f, 251f, 67f);
        // The button strip covers almost the whole panel width and uses the panel's own height
        // (60).
        var fullRect = new Rect(6f, 0f, 249f, _Node.RectInLCS.height);

        UIImage.Create(_Node, "game_control_bg_tile", troughRect, UIRender.GetStyle("game_control_panel_tile"), false);
        // The assignment inside the call stores the strip node so a speech-setting change can
        // later rebuild only its buttons. The ref argument stores the new chat button for
        // ChatButtonRect.
        CreateButtons(m_MiniViewButtons = UINode.Create(_Node, "buttons", fullRect, false), false, ref m_ChatButtonMini);

        UIFrame.Create(_Node, "game_control_frame", new RectOffs(9f, -9f, 7f, -9f-2f).Add(frameRect), UIRender.GetStyle("game_control_frame"));
        UIFrame.Create(_Node, "game_controll_border", frameRect, UIRender.GetStyle("game_control_panel"));
    }

    private void CreateFullView(UINode _Node)
    {
        UIStyle _ChipsStyle = UIRender.GetStyle("game_control_chips_bg");
        // X position where the chip area begins, derived from 57% of the screen width. It also
        // sets the total width shared by the big buttons to its left.
        float _Offset = UICamera.width * 0.57f - _ChipsStyle.SpriteSize.width * 0.5f - 7f;

        int _BigButtonsNum = 4;
        if (!m_Roulette.SupportEnlargeTable)
        {
            _BigButtonsNum--;
        }

        // For example, with a 1024-wide screen and a 400-wide chips background, _Offset = 583.68 -
        // 200 - 7 = 376.68, and with four big buttons each is about 89.2 wide.
        float _BigButtonWidth = _Offset / _BigButtonsNum - 5f;
        List<float> _Separators = new List<float>();

        UIImage.Create(_Node, "game_control_bg_tile", new Rect(10f, 7f, UICamera.width - 20f, GIFT_OFFSET_X), UIRender.GetStyle("game_control_panel_tile"), false);

        var labelPaddings = 20f;
        // The label's x resolves to _Offset + 6 - 20, so it sits just left of the first chip.
        UILabel.Create(_Node, "miss_chips", new Rect(334f + _Offset - 328f - labelPaddings, -5f, 362f, GIFT_OFFSET_Y), string.Empty, UIStyle.none, false, null);

        float _ButtonOffset = 4f;
        if (m_Roulette.SupportEnlargeTable)
        {
            this.m_EnlargeButton = UIToggle.Create(_Node, "enlarge", new Rect(_ButtonOffset + 5f, 4f, _BigButtonWidth - 3f, _Node.RectInLCS.height - 7f), m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.DEFAULT, string.Empty, true, UIRender.GetStyle("game_control_button_enlarge_table"), delegate(bool _Changed)
            {
                // Chip stacks are reordered first. The table is then enlarged only when the
                // toggle's new value differs from the current animation state and a control round
                // is active.
                m_Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(m_Roulette.VisibleChipStackPlace.Place, false);
                var _enlarged = m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.DEFAULT;
                if (_enlarged != _Changed && m_Roulette.CurrControlRound != null)
                {
                    m_Roulette.CurrControlRound.EnlargeTable();
                }
            }, UIButtonHoverModificator.AppearingEffect);
            // Each button advances the running x by one button width, and a separator is recorded
            // at every boundary except after the last (undo) button.
            _ButtonOffset += _BigButtonWidth;
            _Separators.Add(_ButtonOffset);
            m_TutorialDisableButtonsList.Add(this.m_EnlargeButton);
        }
        m_ClearAllButton = UIButton.Create(_Node, "clear", new Rect(_ButtonOffset, 4f, _BigButtonWidth + 2f, _Node.RectInLCS.height - 7f), string.Empty, UIRender.GetStyle("game_control_button_clear"), ClearAll, UIButtonHoverModificator.AppearingEffect);
        _ButtonOffset += _BigButtonWidth;
        _Separators.Add(_ButtonOffset);
        // These casts rely on the fields having been assigned UIButton instances just above.
        m_TutorialDisableButtonsList.Add(m_ClearAllButton as UIButton);
        m_RepeatButton = UIButton.Create(_Node, "recent", new Rect(_ButtonOffset, 4f, _BigButtonWidth + 2f, _Node.RectInLCS.height - 7f), string.Empty, UIRender.GetStyle("game_control_button_repeat"), RepeatAll, UIButtonHoverModificator.AppearingEffect);
        _ButtonOffset += _BigButtonWidth;
        _Separators.Add(_ButtonOffset);
        m_TutorialDisableButtonsList.Add(m_RepeatButton as UIButton);
        m_CancelButton = UIButton.Create(_Node, "undo", new Rect(_ButtonOffset, 4f, _BigButtonWidth + 14f, _Node.RectInLCS.height - 7f), string.Empty, UIRender.GetStyle("game_control_button_undo"), CancelBet, UIButtonHoverModificator.AppearingEffect);
        m_TutorialDisableButtonsList.Add(m_CancelButton as UIButton);

        // The chips background starts at _Offset - 15, so this is its right edge, where the
        // spin/chat/speech strip begins.
        float _Start = _Offset + _ChipsStyle.SpriteSize.width - 15f;
        CreateButtons(m_FullViewButtons = UINode.Create(_Node, "buttons", new Rect(_Start, 0f, _Node.RectInLCS.width - _Start, _Node.RectInLCS.height), false), true, ref m_ChatButtonFull);

        foreach (float _Separator in _Separators)
        {
            CreateSeparator(_Node, _Separator);
        }

        UIImage.Create(_Node, "chips_bg", new Rect(_Offset - 15f, 3f, _ChipsStyle.SpriteSize.width, _ChipsStyle.SpriteSize.height), UIStyleStateType.Normal, _ChipsStyle, false);

        var frameRect = new Rect(2f, 0f, UICamera.width - 4f, 67f);

        UIFrame.Create(_Node, "game_control_frame", new RectOffs(9f, -9f, 7f, -9f-2f).Add(frameRect), UIRender.GetStyle("game_control_frame"));
        UIFrame.Create(_Node, "game_controll_border", frameRect, UIRender.GetStyle("game_control_panel"));

        UINode _ChipsArea = UINode.Create(_Node, "chips_area", _Node.RectInLCS, false);
        _ChipsArea.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        int _Y = 4;

        // The chips are 68 px apart, starting at _Offset + 6 (334 - 328), so purple's x is _Offset
        // + 278.
        CreateChip(_ChipsArea, "red_chip", 334f + _Offset - 328f, _Y, ChipType.Red, "game_control_chip_red");
        CreateChip(_ChipsArea, "green_chip", 402f + _Offset - 328f, _Y, ChipType.Green, "game_control_chip_green");
        CreateChip(_ChipsArea, "blue_chip", 470f + _Offset - 328f, _Y, ChipType.Blue, "game_control_chip_blue");
        CreateChip(_ChipsArea, "yellow_chip", 538f + _Offset - 328f, _Y, ChipType.Yellow, "game_control_chip_yellow");
        CreateChip(_ChipsArea, "purple_chip", 606f + _Offset - 328f, _Y, ChipType.Purple, "game_control_chip_purple");

        UIStyle _LightStyle = UIRender.GetStyle("game_control_chip_selected_light");
        this.m_ChipLight = UIImage.Create(_Node, "chip_light", new Rect(0f, 0f, _LightStyle.SpriteSize.width, _LightStyle.SpriteSize.height), _LightStyle, false);
        // Blue is the initial selection, set after all chips and the light exist so they can
        // reflect it.
        SelectedChipType = ChipType.Blue;
    }

    private void CreateChip(UINode _Node, string _ID, float _X, int _Y, ChipType _Type, string _Style)
    {
        var _Size = 52f;
        UIStyle _Chip = UIRender.GetStyle(_Style);
        Rect _NormalRect = new Rect(_X, _Y, _Size, _Size);
        UINode _NormalNode = UINode.Create(_Node, _ID + ".normal.node", _NormalRect, false);
        // The normal node is the chip's hit and reference rect, even while the checked node is the
        // one on screen.
        m_ChipButtonsMap[_Type] = _NormalNode;
        UILabel.Create(_NormalNode, _ID + ".normal", _NormalNode.RectInLCS, Utility.CashToCompactString(this.m_Roulette.GetChipCostByType(_Type)), _Chip, false, null);

        UIStyle _CheckedStyle = UIRender.GetStyle(_Style + "_checked");
        // The checked node is centred on the same point as the 52 px normal chip and raised by 5
        // px. For example, a 64 × 64 checked sprite gives a rect at (x - 6, y - 11).
        Rect _CheckedRect = new Rect(_X - 0.5f * (_CheckedStyle.SpriteSize.width - _Size), _Y - 0.5f * (_CheckedStyle.SpriteSize.height - _Size) - 5f, _CheckedStyle.SpriteSize.width, _CheckedStyle.SpriteSize.height);
        UINode _CheckedNode = UINode.Create(_Node, _ID + ".checked.node", _CheckedRect, false);
        UILabel.Create(_CheckedNode, _ID + ".checked", _CheckedNode.RectInLCS, Utility.CashToCompactString(this.m_Roulette.GetChipCostByType(_Type)), _CheckedStyle, false, null);

        // An invisible button over the normal rect receives the chip's touches.
        UIButton _ChipButton = UIButton.Create(_Node, _ID + ".button", _NormalRect, string.Empty, UIStyle.none, null, null);
        _ChipButton.TouchUp = m_TouchControl.OnTouchUp;
        _ChipButton.TouchMove = m_TouchControl.OnTouchMove;
        _ChipButton.TouchDown = delegate(UIEvent _Event)
        {
            // A touch first selects the chip, then passes the event to the shared touch control,
            // and finally asks the local manual player, if there is one, to start dragging a chip.
            ChipClickedButtonCallback(_Type);
            m_TouchControl.OnTouchDown(_Event);
            if (m_Roulette.IsNotNULL())
            {
                PlayerManual _manual = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual;
                if (_manual != null)
                {
                    _manual.RequestDragChip(_Event, null, true);
                }
            }
        };
        // Built after both nodes exist, because the constructor records their anchor points.
        ChipView _ChipView = new ChipView(_NormalNode, _CheckedNode);
        this.m_Chips[_Type] = _ChipView;
    }

    private void CreateSeparator(UINode _Group, float _Offset)
    {
        UIStyle _Style = UIRender.GetStyle("lobby_button_separator_v");
        UIImage.Create(_Group, "separator", new Rect(_Offset, 7f, _Style.SpriteSize.width, 49f), _Style, false);
    }

    private void CreateButtons(UINode _Node, bool _FullView, ref UINode _ChatButton)
    {
        // Everything in the strip is removed before it is rebuilt, so the spin or screenshot field
        // and the chat reference are replaced each time.
        _Node.RemoveAllNodes();
        int _ButtonsCount = 3;
        if (!m_EnableSpeech)
        {
            _ButtonsCount--;
        }
        // For example, the compact strip's 249 width gives 83 per button with speech enabled, or
        // 124.5 without it.
        float _ButtonWidth = _Node.RectInLCS.width / _ButtonsCount;
        float _ButtonOffset = _Node.RectInLCS.x;
        List<float> _Separators = new List<float>();

        if (_FullView)
        {
            float _SpinButtonOffset = _ButtonOffset;
            m_SpinButton = CreateSpinButton(_Node, _SpinButtonOffset, _ButtonWidth + 3f, _FullView);
            _ButtonOffset += _ButtonWidth;
            _Separators.Add(_ButtonOffset);
        }
        else
        {
            float _ButtonOffsetX = _ButtonOffset;
            Rect _ButtonRect = new Rect(_ButtonOffsetX, 0f, _ButtonWidth + 4f, _Node.RectInLCS.height);

            RectOffset padding = new RectOffset(4, 1, 4, 3);
            // The compact strip's first slot holds the screenshot button, inset 4 px on the left
            // and top, 1 px on the right and 3 px at the bottom.
            _ButtonRect = padding.Remove(_ButtonRect);

            m_ScreenshotButton = UINode.Create(_Node, "screenshot_button", _ButtonRect, false);
            CreateScreenshotButton(m_ScreenshotButton, m_ScreenshotState);
            _ButtonOffset += _ButtonWidth;
            _Separators.Add(_ButtonOffset);
        }

        float _ChatButtonOffset = _ButtonOffset;
        float _ChatButtonWidth = _ButtonWidth + 4;
        if (_ButtonsCount <= 2)
        {
            // With only two buttons the chat button is made 14 px narrower. In the 124.5 example
            // above, chat becomes 124.5 + 4 - 14 = 114.5 wide.
            _ChatButtonWidth -= 14;
        }
        // Writing through the ref updates the caller's m_ChatButtonMini or m_ChatButtonFull, which
        // ChatButtonRect reads.
        _ChatButton = CreateChatButton(_Node, _ChatButtonOffset, _ChatButtonWidth);
        m_TutorialDisableButtonsList.Add(_ChatButton as UIButton);

        if (m_EnableSpeech)
        {
            _ButtonOffset += _ButtonWidth;
            _Separators.Add(_ButtonOffset);
            // The speech button takes the slot after chat, and a separator is recorded between
            // them.
            m_TutorialDisableButtonsList.Add(CreateSpeechRecognitionButton(_Node, _ButtonOffset, _ButtonWidth, _FullView));
        }
        foreach (float _Separator in _Separators)
        {
            CreateSeparator(_Node, _Separator);
        }
    }

    private UIButton CreateSpinButton(UINode _Node, float _ButtonOffset, float _ButtonWidth, bool _FullView)
    {
        var buttonRect = new Rect(_ButtonOffset, 4f, _ButtonWidth, _Node.RectInLCS.height - 5f);
        if (_FullView)
        {
            // In the wide strip the spin button is 14 px wider and starts 12 px further left.
            buttonRect.width += 14f;
            buttonRect.x -= 12f;
        }

        m_SpinButtonBack = UIImage.Create(_Node, "spin_anim_back", new RectOffs(-2f, -2f, 0f, 0f).Add(buttonRect), UIRender.GetStyle("game_control_button_spin_glow"), false);
        UIButton _SpinButton = UIButton.Create(_Node, "spin", buttonRect, string.Empty, UIRender.GetStyle("game_control_button_spin"), Spin, UIButtonHoverModificator.AppearingEffect);

        Vector2 _SpinCenter = _SpinButton.RectInLCS.center;

        // Create the left spinning arrow.
        this.m_SpinLeftArrow = UINode.Create(_SpinButton, "left_arrow_pivot", new Rect(_SpinCenter.x - 10f, _SpinCenter.y + 9f, 0f, 0f), false);
        this.m_SpinLeftArrow.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
        this.m_SpinLeftArrowCenter = UINode.Create(this.m_SpinLeftArrow, "left_arrow_center", new Rect(-14f, -18f, 0f, 0f), false);

        UIImage _SpinLeftArrow = UIImage.Create(this.m_SpinLeftArrowCenter, "left_arrow", new Rect(-14f, -18f, 28f, 36f), UIRender.GetStyle("game_control_button_spin_arrow"), false);
        _SpinLeftArrow.DisablePixelPerfect();

        // Create the right spinning arrow.
        this.m_SpinRightArrow = UINode.Create(_SpinButton, "right_arrow_pivot", new Rect(_SpinCenter.x + 12f, _SpinCenter.y - 1f, 0f, 0f), false);
        this.m_SpinRightArrow.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
        this.m_SpinRightArrowCenter = UINode.Create(this.m_SpinRightArrow, "right_arrow_center", new Rect(-14f, -18f, 0f, 0f), false);
        UIImage _SpinRightArrow = UIImage.Create(this.m_SpinRightArrowCenter, "left_arrow", new Rect(-14f, -18f, 28f, 36f), UIRender.GetStyle("game_control_button_spin_arrow"), false);
        _SpinRightArrow.DisablePixelPerfect();

        // Create the spin ball and glowing effect.
        UINode _BallNode = UINode.Create(_SpinButton, "ball_node", new Rect(_SpinCenter.x - 1f, _SpinCenter.y + 1f, 0f, 0f), false);
        _BallNode.transform.localEulerAngles = new Vector3(0f, 0f, -16f);
        m_SpinButtonBall = UIImage.Create(_BallNode, "ball", new Rect(0f, 0f, 3f, 3f), UIRender.GetStyle("game_control_button_spin_ball"), false);
        ((UIImage)m_SpinButtonBall).DisablePixelPerfect();
        this.m_SpinButtonBallGlow = UINode.Create(m_SpinButtonBall, "glow_pivot", new Rect(1f, 1f, 0f, 0f), false);
        UIImage _SpinButtonBallGlow = UIImage.Create(m_SpinButtonBallGlow, "glow", new Rect(-12f, -12f, 24f, 24f), UIRender.GetStyle("game_control_button_spin_ball_slow"), false);
        _SpinButtonBallGlow.DisablePixelPerfect();

        // The glow background, ball and both arrows start inactive here; the spin button itself
        // stays visible.
        this.m_SpinButtonBack.gameObject.SetActive(false);
        this.m_SpinButtonBall.gameObject.SetActive(false);
        this.m_SpinLeftArrow.gameObject.SetActive(false);
        this.m_SpinRightArrow.gameObject.SetActive(false);

        return _SpinButton;
    }

    private UIButton CreateChatButton(UINode _Node, float _ButtonOffset, float _ButtonWidth)
    {
        return UIButton.Create(_Node, "chat", new Rect(_ButtonOffset, 4f, _ButtonWidth, _Node.RectInLCS.height - 5f), string.Empty, UIRender.GetStyle("game_control_button_chat"), OnChat, UIButtonHoverModificator.AppearingEffect);
    }

    private UIButton CreateSpeechRecognitionButton(UINode _Node, float _ButtonOffset, float _ButtonWidth, bool _FullView)
    {
        // The speech button is inset from its slot: 8 px narrower, 10 px shorter and 6 px down.
        Rect _ButtonRect = new Rect(_ButtonOffset, 6f, _ButtonWidth - 8f, _Node.RectInLCS.height-10f);
        UIStyle speechButtonStyle = UIRender.GetStyle("game_control_button_speech");
        return UIButton.Create(_Node,
            "speech",
            _ButtonRect,
            string.Empty,
            speechButtonStyle,
            delegate ()
            {
                // The position passed to Speech aligns the speech button's sprite with the right
                // edge of the screen, at a y of 575.
                Speech(new UnityEngine.Vector2(UICamera.width - speechButtonStyle.SpriteSize.width, 575f));
            },
            UIButtonHoverModificator.AppearingEffect);
    }

    private void CreateScreenshotButton(UINode _Node, ScreenshotState _State)
    {
        // The requested state is stored even if the node is missing or screenshots are
        // unsupported, so a later rebuild of the compact strip starts from it.
        m_ScreenshotState = _State;

        if (_Node.IsNULL())
        {
            return;
        }
        _Node.RemoveAllNodes();

        if (!UIScreenshot.IsSupport)
        {
            // Without screenshot support the button is drawn disabled, but m_ScreenshotState keeps
            // the requested state.
            _State = ScreenshotState.Disable;
        }
        switch (_State)
        {
            case ScreenshotState.Disable:
            {
                UINode _Btn = UIImage.Create(_Node, "image", _Node.RectInLCS, UIRender.GetStyle("game_control_button_screenshot"), false);
                _Btn.Color = new Color(1f, 1f, 1f, 0.5f);
                break;
            }
            case ScreenshotState.Enable:
            {
                UIButton.Create(_Node, "button", _Node.RectInLCS, string.Empty, UIRender.GetStyle("game_control_button_screenshot"), delegate
                {
                    ScrrenshotButtonClick();
                    // The button is rebuilt with whatever state the click handler left in
                    // m_ScreenshotState, for example a pending request.
                    CreateScreenshotButton(_Node, m_ScreenshotState);
                }, UIButtonHoverModificator.AppearingEffect);
                break;
            }
            case ScreenshotState.Request:
            {
                this.m_ScreenshotImage = UIImage.Create(_Node, "image", _Node.RectInLCS, UIRender.GetStyle("game_control_button_screenshot"), false);
                this.m_ScreenshotImage.Color = new Color(1f, 1f, 1f, 0.5f);
                // A pending request shows the dimmed icon with a light overlay. Both images are
                // kept in fields.
                this.m_ScreenshotLight = UIImage.Create(_Node, "light", _Node.RectInLCS, UIRender.GetStyle("game_control_button_screenshot_light"), false);
                break;
            }
        }
    }

    private void EnablePanel(bool _Enable)
    {
        foreach (UIButton _TutorialButton in this.m_TutorialDisableButtonsList)
        {
            if (_TutorialButton.IsNotNULL())
            {
                // Condition and State are set together, so a locked button both ignores input and
                // is drawn in its disabled style.
                _TutorialButton.Condition = _Enable;
                _TutorialButton.State = _Enable ? UIStyleStateType.Normal : UIStyleStateType.Disabled;
            }
        }

        if (m_EnlargeButton.IsNotNULL())
        {
            if (!_Enable)
            {
                // The enlarge toggle is also faded to about 51% opacity (130/255) while locked.
                m_EnlargeButton.SetAlpha(130f / 255f);
            }
            else
            {
                m_EnlargeButton.SetAlpha(1f);
            }
        }
    }

    private Vector2 GetHelpButtonPlace()
    {
        RouletteTableInfo _TableInfo = (RouletteTableInfo)m_Roulette.Session.Table;

        // For Am roulette it is placed inder the clear/raepeat/undo buttons.
        if (_TableInfo.Type != RouletteType.European)
        {
            // Placed at a fixed spot 125 px above the bottom for non-European tables.
            return new Vector2(5f, UICamera.height - 125f);
        }

        // For Eu roulette help button positions are under help button of roulette table schematic.
        GameObject _Object = (m_Roulette.TableConfig.ActiveConfig.BetsInfoButtonPlaceFrench as Component).gameObject;
        // Converts the world position of the table's French bets-info anchor into UI coordinates,
        // so the button follows the table model.
        Vector2 _Place = m_Roulette.GUICamera.WorldToUIPoint(_Object.transform.position);

        // A change of table animation restarts the 0.5 second slide, except for entering
        // VOICE_LESS and for going from VOICE_LESS to ENLARGED.
        if (m_Roulette.CurrAnimation != m_PrevTableState)
        {
            if (m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.VOICE_LESS)
            {
                // For some reason voiceless state goes twice, first to 'VoiceLess', then to 'Enlarged' so m_HelpPhaseEnlarge calculation needed to be skipped in that case.
                if (m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.ENLARGED || m_PrevTableState != TableAnimationManager.TableAnimationState.VOICE_LESS)
                {
                    m_HelpPhaseEnlarge = Time.time;
                }
            }
        }
        m_PrevTableState = m_Roulette.CurrAnimation;

        // Goes from 0 to 1 over the half second after the slide started and then stays at 1. In
        // DEFAULT it is inverted, so the button slides back.
        float _Phase = Mathf.Min(1f, (Time.time - m_HelpPhaseEnlarge) / 0.5f);
        if (m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.DEFAULT)
        {
            _Phase = 1f - _Phase;
        }

        // For example, 0.25 s after entering ENLARGED the phase is 0.5 and the button is 5 px
        // right of its anchor; in DEFAULT it returns to 0 px. A fixed (-12, -10) shift is then
        // applied.
        _Place.x += Mathf.Lerp(0f, 10f, _Phase);
        var padding = new UnityEngine.Vector2(-12, -10);
        _Place = _Place + padding;

        return _Place;
    }

    public enum ViewType
    {
        /// <summary>
        /// None is the default value of m_ViewType until DoUpdate first chooses Mini or Full.
        /// </summary>
        None,
        Full,
        Mini
    }

    /// <summary>
    /// Pairs a chip's normal and checked nodes. Each keeps an anchor point fixed while scaling: the
    /// normal node's centre and the checked node's bottom-centre, stored in both local and parent
    /// coordinates.
    /// </summary>
    private class ChipView
    {
        private Vector2 m_nLCS;
        private Vector2 m_nPCS;

        private Vector2 m_cLCS;
        private Vector2 m_cPCS;

        private UINode m_nNode;
        private UINode m_cNode;

        public ChipView(UINode _Normal, UINode _Checked)
        {
            m_cNode = _Checked;
            m_nNode = _Normal;
            this.m_nLCS = m_nNode.RectInLCS.center;
            this.m_nPCS = UIUtils.LCStoPCS(m_nNode.transform, m_nLCS);
            this.m_cLCS = new Vector2(m_cNode.RectInLCS.center.x, m_cNode.RectInLCS.yMax);
            this.m_cPCS = UIUtils.LCStoPCS(m_cNode.transform, m_cLCS);
        }

        public bool Enabled
        {
            set
            {
                // True shows the checked node and hides the normal one; false does the reverse.
                m_cNode.gameObject.SetActive(value);
                m_nNode.gameObject.SetActive(!value);
            }
        }

        public float Scale
        {
            set
            {
                // Maps 0..1 to 0.7..1.0. For example, 0.5 scales both nodes to 0.85.
                float _NormalScale = 0.7f + 0.3f * value;
                m_nNode.transform.localScale = new Vector3(_NormalScale, _NormalScale, 1f);
                // Scaling moves the anchor in parent space, so the Offset is shifted back by that
                // amount, keeping the anchor where the constructor recorded it.
                m_nNode.Offset += m_nPCS - UIUtils.LCStoPCS(m_nNode.transform, this.m_nLCS);
                m_cNode.transform.localScale = new Vector3(_NormalScale, _NormalScale, 1f);
                m_cNode.Offset += m_cPCS - UIUtils.LCStoPCS(m_cNode.transform, this.m_cLCS);
            }
        }

        public Rect Checked
        {
            get
            {
                // Rect of the checked node, which SetSelectedChipType uses to place the selection
                // light.
                return m_cNode.Rect;
            }
        }
    }

    private enum GiftHelpState
    {
        /// <summary>
        /// NONE, GIFT and HELP map to the gift/help phase targets 0, +1 and -1 in
        /// UpdateGiftAndHelp.
        /// </summary>
        NONE,
        GIFT,
        HELP
    }
}
