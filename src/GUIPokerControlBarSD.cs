/*
 * Lays out the SD poker control bar as two bottom panels that slide in and out of view. The simple
 * panel holds the wait-for-next-hand label and the sit-out resume controls, and the actions panel
 * holds five betting buttons. Create builds both roots, fills them, then shows the simple panel.
 * From then on, game-phase overrides switch panels through ShowSimplePanel and ShowActionsPanel,
 * which each start two eased coroutines. Button rects are computed into m_ButtonRects and returned
 * by the rect overrides. Flags such as m_InstantActionButtonsActive,
 * m_DeferredActionButtonsActive, m_WaitForNextHandEnabled and m_SitOutRootEnabled keep visibility
 * state, so rebuilding either panel restores it.
 */
using System.Collections;
using UnityEngine;

public class GUIPokerControlBarSD : GUIPokerControlBar
{
    /// <summary>
    /// Used as the side inset of the panels in the tutorial, and as the base of the gap between
    /// buttons, which is this value minus the frame's left padding minus 2.
    /// </summary>
    public static int ELEMENTS_OFFSET = 4;
    public static float PANEL_HEIGHT = 60;
    public static float LEFT_OFFSET = 60;
    public static float RIGHT_OFFSET = 60;

    /// <summary>
    /// Duration in seconds of each panel slide in MovePanelsCoroutine; the panel being shown also
    /// waits 0.05 s before it starts.
    /// </summary>
    private const float ANIM_TIME = 0.3f;

    private enum PanelType
    {
        Simple,
        Actions,
    }

    /// <summary>
    /// The bar's full-size rect shrunk by 60 on each side, or by ELEMENTS_OFFSET in the tutorial;
    /// for example, a width of 1000 gives x 60 and width 880 normally, or x 4 and width 992 in the
    /// tutorial. Both panel roots are created with this rect.
    /// </summary>
    private Rect PanelRect
    {
        get
        {
            int right_offset = Table.IsTutorial ? ELEMENTS_OFFSET : (int)RIGHT_OFFSET;
            int left_offset = Table.IsTutorial ? ELEMENTS_OFFSET : (int)LEFT_OFFSET;

            return new RectOffset(left_offset, right_offset, 0, 0).Remove(new Rect(0, 0, RectInLCS.width, RectInLCS.height));
        }
    }

    /// <summary>
    /// A PANEL_HEIGHT strip at the bottom of the bar's height, as wide as PanelRect and starting at
    /// x 0 in the panel's own space.
    /// </summary>
    private Rect PanelRectInner
    {
        get
        {
            Rect panel = PanelRect;
            return new Rect(0, RectInLCS.height - PANEL_HEIGHT, panel.width, PANEL_HEIGHT);
        }
    }

    /// <summary>
    /// A 232 by 524 raise slider area anchored near the right end of the inner strip. Its top is
    /// 520 above the strip's top, so it overlaps the strip by 4 units. It sits 240 from the strip's
    /// right end in the tutorial and 190 otherwise.
    /// </summary>
    public override Rect RaiseControlRect
    {
        get
        {
            return new Rect(PanelRectInner.x + PanelRectInner.width - (Table.IsTutorial ? 240 : 190), -520 + RectInLCS.height - PANEL_HEIGHT, 232, 524);
        }
    }

    //container for buttons
    private UINode m_SimplePanelRoot;
    private UINode m_ActionsPanelRoot;

    private UIText m_WaitForNextHand;
    private bool m_WaitForNextHandEnabled;

    private UINode m_SimplePanel;

    private UINode m_SitOutRoot;
    private bool m_SitOutRootEnabled;

    protected override UINode RootForControlButtons
    {
        get { return m_ActionsPanelRoot; }
    }

    /// <summary>
    /// Null until the first ShowSimplePanel call in Create, so that first switch always runs;
    /// afterwards it stops a switch to the panel already shown.
    /// </summary>
    private PanelType? m_ActivePanel = null;

    private UINode m_HintsButton;
    private UINode m_ChatButton;

    /// <summary>
    /// Padded button rects filled by CreateActionsPanel in the order Fold, CheckFold, Check,
    /// Call/CallAny, Raise; the rect properties below index this list directly.
    /// </summary>
    private readonly System.Collections.Generic.List<Rect> m_ButtonRects = new System.Collections.Generic.List<Rect>();
    private readonly System.Collections.Generic.List<UINode> m_ButtonRectsInWCS = new System.Collections.Generic.List<UINode>();

    protected override Rect FoldRect
    {
        get { return m_ButtonRects[0]; }
    }

    protected override Rect CheckFoldRect
    {
        get { return m_ButtonRects[1]; }
    }

    protected override Rect CheckRect
    {
        get { return m_ButtonRects[2]; }
    }

    protected override Rect CallRect
    {
        get { return m_ButtonRects[3]; }
    }

    /// <summary>
    /// Call and CallAny share slot 3; the deferred show and hide methods choose which of the two
    /// game objects is active there.
    /// </summary>
    protected override Rect CallAnyRect
    {
        get { return m_ButtonRects[3]; }
    }

    protected override Rect RaiseRect
    {
        get { return m_ButtonRects[4]; }
    }

    protected override bool DisableRaiseControl
    {
        get
        {
            // Besides the base condition, the raise control counts as disabled whenever the
            // actions panel is not the active one.
            return base.DisableRaiseControl || m_ActivePanel.Value != PanelType.Actions;
        }
        set
        {
            // Each change of the disabled state first resets the raise button label to its default
            // text.
            ButtonRaise.Text = Language.Get("POKER_PANEL_RAISE_DEFAULT");

            base.DisableRaiseControl = value;
        }
    }


    private RectOffset FramePadding { get { return UIRender.GetStyle("poker_panel_bg").Padding; } }


    private bool m_InstantActionButtonsActive = false;
    private bool m_DeferredActionButtonsActive = false;

    /// <summary>
    /// The last stake config is kept so that CreateActionsPanel can reapply the same instant
    /// buttons after a rebuild.
    /// </summary>
    private PlayerStakeEventArgsPrivate m_InstantActionButtonsArgs = null;
    /// <summary>
    /// One slot per panel root, so MovePanels can stop both previous slides before starting new
    /// ones.
    /// </summary>
    private UnityEngine.Coroutine[] m_MovePanelCoroutines = new Coroutine[2];

    public override void Create(Rect _Rect, PokerBase _Table)
    {
        base.Create(_Rect, _Table);

        // Both roots start with the same PanelRect; only their y position differs later, as
        // MovePanels slides them.
        m_SimplePanelRoot = UINode.Create(this, "SimplePanel_Root", PanelRect, false);

        m_ActionsPanelRoot = UINode.Create(this, "ImmediateActionsPanel", PanelRect, false);
        m_ActionsPanelRoot.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        CreateSimplePanel();
        CreateActionsPanel();

        ShowSimplePanel();
    }

    public override void HideInstantActionsButtons()
    {
        base.HideInstantActionsButtons();

        // Only buttons currently shown as Text are greyed out; buttons already in another state
        // keep it.
        if (ButtonFold.CurrentType == GUIPokerScreenButton.ButtonType.Text)
        {
            ButtonFold.CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
        }
        if (ButtonCall.CurrentType == GUIPokerScreenButton.ButtonType.Text)
        {
            ButtonCall.CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
        }
        if ((ButtonRaise as GUIPokerScreenButton).CurrentType == GUIPokerScreenButton.ButtonType.Text)
        {
            (ButtonRaise as GUIPokerScreenButton).CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
        }
        if (ButtonCheck.CurrentType == GUIPokerScreenButton.ButtonType.Text)
        {
            ButtonCheck.CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
        }
        if (ButtonCheckFold.CurrentType == GUIPokerScreenButton.ButtonType.Text)
        {
            ButtonCheckFold.CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
        }

        m_InstantActionButtonsActive = false;
    }

    public override void ShowInstantActionsButtons(PlayerStakeEventArgsPrivate _StakeConfig)
    {
        base.ShowInstantActionsButtons(_StakeConfig);

        // The config is stored and flagged before the null check; a null config falls through to
        // HideInstantActionsButtons, which clears the flag again.
        m_InstantActionButtonsArgs = _StakeConfig;

        m_InstantActionButtonsActive = true;

        if (_StakeConfig == null)
        {
            HideInstantActionsButtons();
        }
        else
        {
            ButtonFold.CurrentType = GUIPokerScreenButton.ButtonType.Text;
            // Check is offered only when allowed, Call only for a positive call amount, and Raise
            // for a positive raise or bet; CheckFold stays greyed while instant actions are up.
            ButtonCheck.CurrentType = _StakeConfig.Check ? GUIPokerScreenButton.ButtonType.Text : GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
            ButtonCall.CurrentType = _StakeConfig.Call > 0 ? GUIPokerScreenButton.ButtonType.Text : GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;

            (ButtonRaise as GUIPokerScreenButton).CurrentType = (_StakeConfig.Raise > 0 || _StakeConfig.Bet > 0) ? GUIPokerScreenButton.ButtonType.Text : GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
            ButtonCheckFold.CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
        }
    }

    protected override void HideDeferredActionsButtons()
    {
        // Greys out all five buttons and puts Call back into slot 3 in place of CallAny.
        ButtonFold.CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
        ButtonCall.CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
        (ButtonRaise as GUIPokerScreenButton).CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
        ButtonCheck.CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
        ButtonCheckFold.CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
        ButtonCallAny.gameObject.SetActive(false);
        ButtonCall.gameObject.SetActive(true);

        m_DeferredActionButtonsActive = false;
    }

    protected override void ShowDeferredActionsButtons()
    {
        base.ShowDeferredActionsButtons();

        // Swaps CallAny into the shared slot 3 and greys Raise, leaving the other buttons as the
        // base method set them.
        ButtonCallAny.gameObject.SetActive(true);
        ButtonCall.gameObject.SetActive(false);

        m_DeferredActionButtonsActive = true;

        (ButtonRaise as GUIPokerScreenButton).CurrentType = GUIPokerScreenButton.ButtonType.Disabled | GUIPokerScreenButton.ButtonType.Darkened;
    }

    private void MovePanels(bool _Action)
    {
        // Stopping both running slides first keeps an interrupted switch from having two
        // coroutines write the same node's position.
        foreach (var coroutine in m_MovePanelCoroutines)
            if (coroutine != null) StopCoroutine(coroutine);

        // The panel being hidden slides at once to PANEL_HEIGHT plus the screen's bottom inset;
        // the panel being shown slides to 0 after a 0.05 s delay.
        m_MovePanelCoroutines[0] = StartCoroutine(MovePanelsCoroutine(_Action ? m_SimplePanelRoot : m_ActionsPanelRoot, PANEL_HEIGHT + UICamera.ScreenRectOffset.bottom, 0));
        m_MovePanelCoroutines[1] = StartCoroutine(MovePanelsCoroutine(_Action ? m_ActionsPanelRoot : m_SimplePanelRoot, 0, 0.05f));
    }

    private IEnumerator MovePanelsCoroutine(UINode _Node, float _ToY, float _Delay)
    {
        float time = 0.0f;
        float y0 = _Node.transform.localPosition.y;
        yield return new WaitForSeconds(_Delay);

        // Stops if the control bar was destroyed during the delay, and the same check runs between
        // frames below.
        if (this.IsNULL())
            yield break;

        while (time < ANIM_TIME)
        {
            yield return null;

            if (this.IsNULL())
                yield break;

            time += Time.deltaTime;
            var pos = _Node.transform.localPosition;
            // Progress is clamped to 0..1, so a last frame that overshoots ANIM_TIME doesn't carry
            // the easing past the target.
            pos.y = Utility.EaseOutCircFunc(y0, _ToY, Mathf.Clamp01(time / ANIM_TIME));
            _Node.transform.localPosition = pos;
        }

        // Sets the exact target once the loop ends, whatever the last frame's progress was.
        var p = _Node.transform.localPosition;
        p.y = _ToY;
        _Node.transform.localPosition = p;
    }

    private void ShowSimplePanel()
    {
        if (!m_ActivePanel.HasValue || m_ActivePanel.Value != PanelType.Simple)
        {
            // The actions buttons stop taking input while they slide away.
            m_ActionsPanelRoot.IgnoreEvents = true;

            MovePanels(false);

            m_ActivePanel = PanelType.Simple;
        }
    }

    public void ShowActionsPanel()
    {
        if (!m_ActivePanel.HasValue || m_ActivePanel.Value != PanelType.Actions)
        {
            // The wait label lives in the simple panel, so it is turned off when the actions panel
            // comes in.
            HideWaitForNextHandLabel();

            m_ActionsPanelRoot.IgnoreEvents = false;

            MovePanels(true);

            m_ActivePanel = PanelType.Actions;
        }
    }

    protected override void StopSitout()
    {
        base.StopSitout();
        // Leaving sit-out swaps the resume controls back out for the simple panel content.
        HideResumePanel();
    }

    protected override void PhaseDoingStake()
    {
        // DoingStake and StandBy switch to the actions panel before the base phase logic runs; the
        // other phases switch to the simple panel after it.
        ShowActionsPanel();

        base.PhaseDoingStake();
    }

    protected override void PhaseStandBy()
    {
        ShowActionsPanel();

        base.PhaseStandBy();
    }

    protected override void PhaseBeforeFirstGame()
    {
        base.PhaseBeforeFirstGame();

        ShowSimplePanel();

        ShowWaitForNextHandLabel();
    }

    protected override void PhaseNotInGame()
    {
        base.PhaseNotInGame();

        ShowSimplePanel();
    }

    protected override void PhaseSitout()
    {
        Print.LogError("Phase sitout");
        base.PhaseSitout();

        ShowSimplePanel();
        HideWaitForNextHandLabel();

        // Sit-out shows the simple panel with the resume controls in place of the wait label.
        ShowResumePanel();
    }

    protected override void PhaseNone()
    {
        base.PhaseNone();
        HideWaitForNextHandLabel();

        ShowSimplePanel();
    }

    private void CreateSimplePanel()
    {
        // Clearing first lets this method rebuild the panel without duplicating its children.
        m_SimplePanelRoot.RemoveAllNodes();
        m_SimplePanel = GUIPokerScreenButton.Create(m_SimplePanelRoot, "simple panel", FramePadding.Remove(PanelRectInner));

        // The label is created only when a session exists, and its text depends on whether the
        // session is a tournament.
        if (Poker.IsNotNULL() && Poker.Session != null)
        {
            string text = Poker.Session.IsTournament ? "POKER_PANEL_WAIT_FOR_ALL_PLAYERS" : "POKER_PANEL_WAIT_FOR_NEXT_HAND";
            m_WaitForNextHand = UIText.Create(m_SimplePanel, "WaitForNextHandLabel", m_SimplePanel.RectInLCS, Language.Get(text), UIRender.GetStyle("poker_panel_wait_for_next_hand"));
        }

        // Applies any ShowWaitForNextHandLabel or HideWaitForNextHandLabel call made before the
        // label existed.
        if (m_WaitForNextHand.IsNotNULL())
            m_WaitForNextHand.gameObject.SetActive(m_WaitForNextHandEnabled);

        CreateSitOutControls();
    }

    private void CreateSitOutControls()
    {
        // Uses the same width formula as CreateActionsPanel, so the resume button is as wide as a
        // normal action button.
        float knobGapX = ELEMENTS_OFFSET - FramePadding.left - 2;
        float w = m_SimplePanelRoot.RectInLCS.width - 4 * knobGapX;
        float btnWidth = w / 5.8f;

        m_SitOutRoot = UINode.Create(m_SimplePanelRoot, "SitOutControls", new Rect(0, RectInLCS.height - PANEL_HEIGHT, m_SimplePanelRoot.RectInLCS.width, PANEL_HEIGHT));

        // The resume button takes the right-most btnWidth and sends ReturnToPoker for the current
        // table with empty callbacks; SitOutLabel fills the width to its left minus one gap.
        GUIPokerScreenButton.Create(m_SitOutRoot, "resume_sitout_button", FramePadding.Remove(new Rect(m_SimplePanelRoot.RectInLCS.x + m_SimplePanelRoot.RectInLCS.width - btnWidth, 0, btnWidth, m_SitOutRoot.RectInLCS.height)), () =>
        {
            GameClient.instance.Send(new Network.Packets.ReturnToPoker(Poker.Session.Table.ID,
                () => { },
                _Error => { },
                () => { })
            );
        }, Language.Get("POKER_RESUME_SITOUT_BUTTON"));

        SitOutLabel = GUIPokerScreenButton.Create(m_SitOutRoot, "SitOutLabel", FramePadding.Remove(new Rect(0, 0, m_SimplePanelRoot.RectInLCS.x + m_SimplePanelRoot.RectInLCS.width - btnWidth - knobGapX, m_SitOutRoot.RectInLCS.height)), string.Empty);
        SitOutLabel.IgnoreEvents = true;

        // Restores whichever of the simple panel content and the sit-out controls was visible
        // before the rebuild.
        m_SimplePanel.gameObject.SetActive(!m_SitOutRootEnabled);
        m_SitOutRoot.gameObject.SetActive(m_SitOutRootEnabled);
    }

    private void CreateActionsPanel()
    {
        m_ActionsPanelRoot.RemoveAllNodes();

        if (RaiseControlSlider.IsNotNULL())
            RaiseControlSlider.Remove(-1);

        Rect panel_rect = new Rect(m_ActionsPanelRoot.RectInLCS.x, RectInLCS.height - PANEL_HEIGHT, m_ActionsPanelRoot.RectInLCS.width, PANEL_HEIGHT);

        float knobGapX = ELEMENTS_OFFSET - FramePadding.left - 2;
        // The five widths add up to the full panel width: three buttons of btnWidth plus two of
        // 1.4 times it make 5.8 btnWidth, which equals w, and four gaps fill the rest. For
        // example, a 600-wide panel with a gap of 2 gives w 592, btnWidth about 102.1 and wide
        // buttons about 142.9.
        float w = panel_rect.width - 4 * knobGapX;
        float btnWidth = w / 5.8f;
        float btnRaiseWidth = w / 5.8f * 1.4f;

        m_ButtonRects.Clear();
        m_ButtonRectsInWCS.Clear();

        float x = 0f;

        for (int i = 0; i < 5; i++)
        {
            // Slots 1 (CheckFold) and 3 (Call/CallAny) get the wider width; x advances by each raw
            // width plus the gap, and the stored rect has the frame padding taken off.
            Rect rect = new Rect(x, panel_rect.y, (i == 1 || i == 3) ? btnRaiseWidth : btnWidth, panel_rect.height);
            x += rect.width + knobGapX;
            m_ButtonRects.Add(FramePadding.Remove(rect));
        }

        // From here on, FoldRect through RaiseRect find all five entries in m_ButtonRects.
        CreateScreenButtons();

        // Reapplies the remembered deferred and instant states to the new buttons; the instant
        // state goes second, so its Fold, Check, Call and Raise settings win.
        if (m_DeferredActionButtonsActive)
            ShowDeferredActionsButtons();
        else
            HideDeferredActionsButtons();

        if (m_InstantActionButtonsActive)
            ShowInstantActionsButtons(m_InstantActionButtonsArgs);
        else
            HideInstantActionsButtons();

        if (RaiseControlSlider.IsNotNULL()) //reflect the instant-deferred action buttons change
            RaiseControlSlider.Hide();
    }

    private void HideResumePanel()
    {
        if (m_ActivePanel != null && m_ActivePanel.Value == PanelType.Actions)
            ShowActionsPanel();

        if (m_ActivePanel != null && m_ActivePanel.Value == PanelType.Simple)
            ShowSimplePanel();

        // Puts the simple panel content back in place of the sit-out controls and clears the flag
        // that CreateSitOutControls reads on a rebuild.
        m_SimplePanel.gameObject.SetActive(true);
        m_SitOutRoot.gameObject.SetActive(false);

        m_SitOutRootEnabled = false;
    }

    private void ShowResumePanel()
    {
        Print.LogError("Show resume panel");
        // Swaps the sit-out controls in over the simple panel content and records this for
        // rebuilds.
        m_SimplePanel.gameObject.SetActive(false);
        m_SitOutRoot.gameObject.SetActive(true);

        m_SitOutRootEnabled = true;
    }

    private void ShowWaitForNextHandLabel()
    {
        if (m_WaitForNextHand.IsNotNULL())
        {
            m_WaitForNextHand.gameObject.SetActive(true);
        }

        // The flag is set even when the label doesn't exist yet, so CreateSimplePanel can apply it
        // later.
        m_WaitForNextHandEnabled = true;
    }

    private void HideWaitForNextHandLabel()
    {
        if (m_WaitForNextHand.IsNotNULL())
        {
            m_WaitForNextHand.gameObject.SetActive(false);
        }

        m_WaitForNextHandEnabled = false;
    }

    protected override IEnumerator CountdownCoroutine(int _Seconds)
    {
        // Runs the base countdown to completion, then shows the resume controls.
        yield return base.CountdownCoroutine(_Seconds);
        ShowResumePanel();
    }
}
