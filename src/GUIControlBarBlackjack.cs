/*
 * Builds and drives a blackjack table's control bar, with three button groups (bets, insurance,
 * decisions) created under nodes that the HD or SD subclass supplies; at most one group is on
 * screen at a time. Callers push state through UpdateActions, which passes the allowed-action
 * flags, the manual player and the round, and that call reselects the visible group and the seat
 * glow. Each button asks a resolver whether it is enabled and a text function for its value, both
 * reading m_Player and m_Actions live, and each click is forwarded to the player only when one is
 * set. Every frame OnUpdate switches the raise button on or off when max-bet availability changes,
 * and RaiseOrBet confirms an amount and turns raise off until availability is seen again. Create
 * must run before CreateBetButtons, because the visibility pass it triggers uses m_Bj.
 */
using System;
using UnityEngine;

public abstract class GUIControlBarBlackjack : GUIControlBarWithRaiseBase
{
    /// <summary>
    /// Place reserved for the raise button, copied from RightButtonRect1 in CreateBetButtons and
    /// returned by RaiseRect; it is an empty rect until then.
    /// </summary>
    private Rect m_RaiseButtonPlaceCache;

    /// <summary>
    /// Latest round received through UpdateActions.
    /// </summary>
    private BlackjackTableInfo.RoundType m_Round;
    /// <summary>
    /// Round that UpdateButtonsVisibility last acted on; a difference from m_Round is one of the
    /// triggers for swapping the shown group.
    /// </summary>
    private BlackjackTableInfo.RoundType m_PrevRound;

    /// <summary>
    /// Bit flags of the actions currently allowed, tested one flag at a time by ActionResolver.
    /// </summary>
    private BlackjackPlayerAction m_Actions;
    private PlayerManualBlackjack m_Player;

    /// <summary>
    /// Child of BetButtonsNode that holds the max, double, min and repeat bet buttons; it is also
    /// exposed as RaiseButtonNode.
    /// </summary>
    private UINode m_BetButtonsWithRaise;
    private UIDialogModal m_RaiseControl;
    protected Blackjack m_Bj;
    private bool m_Insurance = false;

    /// <summary>
    /// Group currently on screen, or null when none is shown; it is hidden before another group is
    /// shown so two groups never overlap.
    /// </summary>
    private UINode m_RepresentedNode = null;

    protected abstract UINode BetButtonsNode { get; }
    protected abstract UINode InsuranceButtonsNode { get; }
    protected abstract UINode DecisionButtonsNode { get; }

    protected abstract Rect LeftButtonRect1 { get; }
    protected abstract Rect LeftButtonRect2 { get; }

    protected abstract Rect RightButtonRect1 { get; }
    protected abstract Rect RightButtonRect2 { get; }

    protected abstract UIStyle ControlButtonActiveStyle { get; }
    protected abstract UIStyle ControlButtonInactiveStyle { get; }

    /// <summary>
    /// Picks the HD or SD subclass from AppConfig.IS_HD, then calls Create, which attaches the bar
    /// to the camera viewport and stores the table.
    /// </summary>
    public static GUIControlBarBlackjack Instantiate(Blackjack _Blackjack)
    {
        GUIControlBarBlackjack result;
        if (AppConfig.IS_HD)
        {
            result = UITools.CreateObject<GUIControlBarBlackjackHD>(_Blackjack, "ControlBarHD");
        }
        else
        {
            result = UITools.CreateObject<GUIControlBarBlackjackSD>(_Blackjack, "ControlBarSD");
        }
        result.Create(_Blackjack);
        return result;
    }

    public virtual bool ShowHandEnable { get { return true; } }
    protected override bool HasTutorial { get { return false; } }
    /// <summary>
    /// Without a player both limits fall back to 0.
    /// </summary>
    protected override double Min { get { return m_Player == null ? 0 : m_Player.MinBetValue(); } }
    protected override double Max { get { return m_Player == null ? 0 : m_Player.MaxBetValue(); } }
    protected override GameID GameID { get { return GameID.BLACKJACK; } }
    /// <summary>
    /// The top edge always works out to 40: with RectInLCS.height 600 and RaiseRect.height 100, the
    /// height is 480 and y = 600 - 100 - 480 + 20 = 40. The 232-wide box is centred on the raise
    /// rect, so a rect at x 300, width 200 gives x = 300 + 100 - 116 = 284.
    /// </summary>
    public override Rect RaiseControlRect
    {
        get
        {
            var _Height = RectInLCS.height - RaiseRect.height - 20f;
            return new Rect
                (
                    RaiseRect.x + 0.5f * RaiseRect.width - 116f,
                    RectInLCS.height - RaiseRect.height - _Height + 20f,
                    232f,
                    _Height
                );
        }
    }
    protected PlayerManualBlackjack ManualPlayer { get { return m_Player; } }

    public override UINode RaiseButtonNode { get { return m_BetButtonsWithRaise; } }
    protected override Rect RaiseRect { get { return m_RaiseButtonPlaceCache; } }
    public UINode ChatButton { get; protected set; }
    protected UIControlBarButton2 ButtonMaxBet { get; set; }
    protected UIControlBarButton2 ButtonDoubleBetWithRaise { get; set; }
    protected UIControlBarButton2 ButtonDeclineInsurance { get; set; }
    protected UIControlBarButton2 ButtonAcceptInsurance { get; set; }
    protected UIControlBarButton2 ButtonUndoBetDublicate { get; set; }
    protected UIControlBarButton2 ButtonDoubleBetDublicate { get; set; }
    protected UIControlBarButton2 ButtonMinBet { get; set; }
    protected UIControlBarButton2 ButtonRepeatBetWithRaise { get; set; }

    protected UIControlBarButton2 ButtonHit { get; set; }
    protected UIControlBarButton2 ButtonStand { get; set; }
    protected UIControlBarButton2 ButtonSplit { get; set; }
    protected UIControlBarButton2 ButtonDoubleDown { get; set; }

    /// <summary>
    /// Stores all three values before the visibility pass, because that pass reads them through the
    /// resolvers and NeedToHideControlButton.
    /// </summary>
    public void UpdateActions(BlackjackPlayerAction _Actions, PlayerManualBlackjack _Player, BlackjackTableInfo.RoundType _RoundType)
    {
        m_Round = _RoundType;
        m_Actions = _Actions;
        m_Player = _Player;
        UpdateButtonsVisibility();
    }

    private void Update()
    {
        OnUpdate();
    }

    /// <summary>
    /// Hides a node by shifting it down by the camera height rather than deactivating it; ShowNode
    /// puts the offset back to zero. Null nodes are ignored by both.
    /// </summary>
    private void HideNode(UINode _Node)
    {
        if (_Node.IsNotNULL())
            _Node.Offset = new Vector2(0, UICamera.height);
    }

    private void ShowNode(UINode _Node)
    {
        if (_Node.IsNotNULL())
            _Node.Offset = new Vector2(0, 0);
    }

    /// <summary>
    /// By default the controls hide when there is no player or the player is leaving; subclasses
    /// may add further conditions.
    /// </summary>
    protected virtual bool NeedToHideControlButton()
    {
        return m_Player == null || m_Player.Leave;
    }

    /// <summary>
    /// Acts only when the round changed, when the controls must hide, or when nothing is shown yet;
    /// repeated calls within the same round leave the current group alone. For example, going from
    /// Bets to Insurance hides the bet node and shows the insurance node.
    /// </summary>
    private void UpdateButtonsVisibility()
    {
        if (m_PrevRound != m_Round || NeedToHideControlButton() || m_RepresentedNode.IsNULL())
        {
            // The player's seat glows only while the Bet flag is allowed.
            if (ActionResolver(BlackjackPlayerAction.Bet))
                m_Bj.Miscellaneous.ShowGlow(m_Player.PlaceIndex);
            else
                m_Bj.Miscellaneous.HideGlow();
            // The round is recorded before branching, so the next call in the same round skips the
            // whole block unless hiding is needed or nothing is shown.
            m_PrevRound = m_Round;
            if (NeedToHideControlButton())
            {
                HideNode(m_RepresentedNode);
                m_RepresentedNode = null;
            }
            else if (m_Round == BlackjackTableInfo.RoundType.Bets)
            {
                if (m_RepresentedNode.IsNotNULL())
                    HideNode(m_RepresentedNode);
                ShowNode(BetButtonsNode);
                m_RepresentedNode = BetButtonsNode;
                // Max bet and double bet share the LeftButtonRect1 slot, and this chooses which of
                // the two is visible.
                EnableDoubleBet(DoubleResolver());
            }
            else if (m_Round == BlackjackTableInfo.RoundType.Insurance)
            {
                if (m_RepresentedNode.IsNotNULL())
                    HideNode(m_RepresentedNode);

                ShowNode(InsuranceButtonsNode);
                m_RepresentedNode = InsuranceButtonsNode;
            }
            else if (m_Round == BlackjackTableInfo.RoundType.Decisions)
            {
                if (m_RepresentedNode.IsNotNULL())
                    HideNode(m_RepresentedNode);

                ShowNode(DecisionButtonsNode);
                m_RepresentedNode = DecisionButtonsNode;
            }
            else if(m_RepresentedNode.IsNULL())
            {
                ShowNode(BetButtonsNode);
                m_RepresentedNode = BetButtonsNode;
            }
        }
    }

    /// <summary>
    /// Raise availability last applied to the button; it starts true, is compared against
    /// MaxBetResolver every frame, and is reported by RaiseButtonIsActive.
    /// </summary>
    private bool m_PrevRaiseIsAvaible = true;

    /// <summary>
    /// The check runs only while both the bet node and its raise-carrying child are active
    /// themselves.
    /// </summary>
    protected virtual void OnUpdate()
    {
        if (BetButtonsNode.IsActiveSelf && m_BetButtonsWithRaise.IsActiveSelf)
        {
            if (m_PrevRaiseIsAvaible != MaxBetResolver())
            {
                // Flipping is the same as assigning the resolver's result, because this branch is
                // reached only when the two differ.
                m_PrevRaiseIsAvaible = !m_PrevRaiseIsAvaible;
                EnableRaiseButton(m_PrevRaiseIsAvaible);
            }
        }
    }

    /// <summary>
    /// The raise button always uses the active style and calls OnMaxBetClick when clicked.
    /// </summary>
    protected override UIButton CreateCustomRaiseButton(Rect _ButtonRect, UINode _Node)
    {
        return UIBlackjackRaiseButton.Create(
            _Node, 
            "active", 
            _ButtonRect, 
            Language.Get("BLACKJACK_CONTROL_RAISE_BET"),
            ControlButtonActiveStyle,
            OnMaxBetClick,
            UIButtonHoverModificator.BelowTextAppearingEffect);
    }

    /// <summary>
    /// The four decision buttons fill the four corner slots, and each one is gated by its own
    /// action flag; the node is hidden until a Decisions round shows it.
    /// </summary>
    protected virtual void CreateDecisionButtons()
    {
        ButtonHit = UIControlBarButton2.Create(
            DecisionButtonsNode, 
            "hit", 
            RightButtonRect1, 
            Language.Get("BLACKJACK_CONTROL_BUTTON_HIT"), 
            UIStyle.none, 
            ControlButtonActiveStyle,
            ControlButtonInactiveStyle,
            HitResolver,
            null,
            OnHitClick,
            UIButtonHoverModificator.BelowTextAppearingEffect);

        ButtonStand = UIControlBarButton2.Create(
            DecisionButtonsNode, 
            "stand", 
            LeftButtonRect1, 
            Language.Get("BLACKJACK_PLAYER_ACTION_STAND"), 
            UIStyle.none, 
            ControlButtonActiveStyle,
            ControlButtonInactiveStyle,
            StandResolver,
            null,
            OnStandClick,
            UIButtonHoverModificator.BelowTextAppearingEffect);

        ButtonSplit = UIControlBarButton2.Create(
            DecisionButtonsNode, 
            "split", 
            LeftButtonRect2, 
            Language.Get("BLACKJACK_PLAYER_ACTION_SPLIT"), 
            UIStyle.none, 
            ControlButtonActiveStyle,
            ControlButtonInactiveStyle,
            SplitResolver,
            null,
            OnSplitClick,
            UIButtonHoverModificator.BelowTextAppearingEffect,
            SplitTextValue);

        ButtonDoubleDown = UIControlBarButton2.Create(
            DecisionButtonsNode, 
            "repeat", 
            RightButtonRect2, 
            Language.Get("BLACKJACK_PLAYER_ACTION_DOUBLE"), 
            UIStyle.none, 
            ControlButtonActiveStyle,
            ControlButtonInactiveStyle,
            DoubleDownResolver,
            null,
            OnDoubleDownClick,
            UIButtonHoverModificator.BelowTextAppearingEffect,
            DoubledownTextValue);

        HideNode(DecisionButtonsNode);
    }

    /// <summary>
    /// Accept and decline are both gated by the Insurance flag. The undo and double buttons here
    /// always resolve false and their clicks do nothing, so they sit inactive in the remaining two
    /// slots.
    /// </summary>
    protected virtual void CreateInsuranceButtons()
    {
        ButtonDeclineInsurance = UIControlBarButton2.Create(
            InsuranceButtonsNode, 
            "DeclineInsurance",
            LeftButtonRect1, 
            Language.Get("DIALOG_QUIT_NO").ToUpperInvariant(), 
            UIStyle.none, 
            ControlButtonActiveStyle,
            ControlButtonInactiveStyle,
            InsuranceResolver,
            null,
            OnDeclineInsuranceClick,
            UIButtonHoverModificator.BelowTextAppearingEffect,
            InsuranceTextValue);

        ButtonAcceptInsurance = UIControlBarButton2.Create(
            InsuranceButtonsNode, 
            "AcceptInsurance", 
            RightButtonRect1, 
            Language.Get("BLACKJACK_PLAYER_ACTION_YES"), 
            UIStyle.none, 
            ControlButtonActiveStyle,
            ControlButtonInactiveStyle,
            InsuranceResolver,
            null,
            OnAcceptInsuranceClick,
            UIButtonHoverModificator.BelowTextAppearingEffect,
            InsuranceTextValue);

        ButtonUndoBetDublicate = UIControlBarButton2.Create(
            InsuranceButtonsNode, 
            "undo", 
            LeftButtonRect2, 
            Language.Get("BLACKJACK_BET_UNDO"), 
            UIStyle.none, 
            ControlButtonActiveStyle,
            ControlButtonInactiveStyle,
            () => { return false; },
            null, 
            () => { },
            UIButtonHoverModificator.BelowTextAppearingEffect);

        ButtonDoubleBetDublicate = UIControlBarButton2.Create(
            InsuranceButtonsNode, 
            "repeat", 
            RightButtonRect2, 
            Language.Get("BLACKJACK_BET_DOUBLE"),
            UIStyle.none, 
            ControlButtonActiveStyle,
            ControlButtonInactiveStyle,
            () => { return false; },
            null,
            () => { },
            UIButtonHoverModificator.BelowTextAppearingEffect, 
            DoubledownTextValue);

        // The insurance group stays hidden until an Insurance round shows it.
        HideNode(InsuranceButtonsNode);
    }
    /// <summary>
    /// Max and double bet share LeftButtonRect1, with double starting inactive; RightButtonRect1 is
    /// not given to any button here and is cached instead as the raise button's place.
    /// </summary>
    protected virtual void CreateBetButtons()
    {
        m_BetButtonsWithRaise = UINode.Create(BetButtonsNode, "bet_buttons_with_raise", BetButtonsNode.RectInLCS, false);
        m_BetButtonsWithRaise.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        ButtonMaxBet = UIControlBarButton2.Create(
            m_BetButtonsWithRaise,
            "max",
            LeftButtonRect1,
            Language.Get("BLACKJACK_BET_MAX"),
            UIStyle.none,
            ControlButtonActiveStyle,
            ControlButtonInactiveStyle,
            MaxBetResolver,
            null,
            OnMaxBetClick,
            UIButtonHoverModificator.BelowTextAppearingEffect,
            MaxBetTextValue);

        ButtonDoubleBetWithRaise = UIControlBarButton2.Create(
           m_BetButtonsWithRaise,
           "double",
           LeftButtonRect1,
           Language.Get("BLACKJACK_BET_DOUBLE"),
           UIStyle.none,
           ControlButtonActiveStyle,
           ControlButtonInactiveStyle,
           DoubleResolver,
           null,
           OnDoubleClick,
           UIButtonHoverModificator.BelowTextAppearingEffect,
           DoubleBetTextValue);
        // Max bet is visible first; EnableDoubleBet swaps the two buttons when the Bets round
        // begins.
        ButtonDoubleBetWithRaise.gameObject.SetActive(false);

        ButtonMinBet = UIControlBarButton2.Create(
            m_BetButtonsWithRaise,
            "max",
            LeftButtonRect2,
            Language.Get("BLACKJACK_BET_MIN"),
            UIStyle.none,
            ControlButtonActiveStyle, 
            ControlButtonInactiveStyle,
            MinBetResolver,
            null, 
            OnMinBetClick, 
            UIButtonHoverModificator.BelowTextAppearingEffect,
            MinBetTextValue);

        ButtonRepeatBetWithRaise = UIControlBarButton2.Create(
            m_BetButtonsWithRaise,
            "hit",
            RightButtonRect2,
            Language.Get("BLACKJACK_BET_REPEAT"),
            UIStyle.none,
            ControlButtonActiveStyle, 
            ControlButtonInactiveStyle,
            RepeatLastResolver,
            null, 
            OnRepeatClick, 
            UIButtonHoverModificator.BelowTextAppearingEffect,
            RepeatTextValue);

        // RaiseRect reads this cached place.
        m_RaiseButtonPlaceCache = RightButtonRect1;

        CreateScreenButtons();
        // This first visibility pass reads m_Bj, so Create must already have run.
        UpdateButtonsVisibility();
        // Hides the whole bet node, not just the represented group, when there is no player yet or
        // the player is leaving.
        if (NeedToHideControlButton())
        {
            HideNode(BetButtonsNode);
        }
    }

    /// <summary>
    /// Stores the table that the dialogs, the screenshot and the glow calls use later.
    /// </summary>
    protected virtual void Create(Blackjack _Blackjack)
    {
        base.Create(UICamera.viewPort);
        OptimizeStrategy = UIOptimizeStrategy.Parallel;
        m_Bj = _Blackjack;
    }

    /// <summary>
    /// Each click handler below does nothing when no player is set.
    /// </summary>
    private void OnHitClick()
    {
        if (m_Player != null)
            m_Player.Hit();
    }

    private void OnStandClick()
    {
        if (m_Player != null)
            m_Player.Stand();
    }

    private void OnSplitClick()
    {
        if (m_Player != null)
            m_Player.Split();
    }

    private void OnDoubleDownClick()
    {
        if (m_Player != null)
            m_Player.DobleDown();
    }

    protected virtual void OnMiscClick() { }

    /// <summary>
    /// The subclass hook runs before the dialog opens.
    /// </summary>
    protected void OnInviteClick()
    {
        OnMiscClick();
        UIDialogTableInvite.Instantiate(m_Bj);
    }

    protected void OnLockchatClick()
    {
        OnMiscClick();
        UIDialogChatBlock.Instantiate(true, m_Bj);
    }

    protected void TakeScreenshot(Vector2 _Pivot)
    {
        ScreenshotManager.Instance.TakeNodeScreenshot(m_Bj, _Pivot);
    }

    private void OnMinBetClick()
    {
        if (m_Player != null)
            m_Player.MakeMinBet();
    }

    private void OnMaxBetClick()
    {
        if (m_Player != null)
            m_Player.MakeMaxBet();
    }

    private void OnRepeatClick()
    {
        if (m_Player != null)
            m_Player.RepeatBet();
    }

    private void OnDoubleClick()
    {
        if (m_Player != null)
            m_Player.DoubleBet();
    }

    private void OnAcceptInsuranceClick()
    {
        if (m_Player != null)
            m_Player.Insure(true);
    }

    private void OnDeclineInsuranceClick()
    {
        if (m_Player != null)
            m_Player.Insure(false);
    }

    /// <summary>
    /// True when any bit of _Action is set in m_Actions; with m_Actions set to Hit and Stand,
    /// HitResolver returns true and SplitResolver returns false.
    /// </summary>
    private bool ActionResolver(BlackjackPlayerAction _Action) { return (m_Actions & _Action) != 0; }

    /// <summary>
    /// False without a player or when the maximum is 0; otherwise the player decides whether that
    /// amount can be bet. MinBetResolver follows the same steps with the minimum.
    /// </summary>
    private bool MaxBetResolver()
    {
        if (m_Player == null)
            return false;
        var bet = m_Player.MaxBetValue();
        if (bet == 0)
            return false;
        return m_Player.BetAvaible(bet);
    }

    private bool MinBetResolver()
    {
        if (m_Player == null)
            return false;
        var bet = m_Player.MinBetValue();
        if (bet == 0)
            return false;
        return m_Player.BetAvaible(bet);
    }

    private bool RepeatLastResolver()
    {
        return m_Player != null && m_Player.RepeatBetAvaible();
    }

    private bool DoubleResolver()
    {
        return m_Player != null && m_Player.DoubleBetAvaible();
    }

    private bool InsuranceResolver() { return ActionResolver(BlackjackPlayerAction.Insurance); }
    private bool HitResolver() { return ActionResolver(BlackjackPlayerAction.Hit); }
    private bool StandResolver() { return ActionResolver(BlackjackPlayerAction.Stand); }
    private bool SplitResolver() { return ActionResolver(BlackjackPlayerAction.Split); }
    private bool DoubleDownResolver() { return ActionResolver(BlackjackPlayerAction.Double); }
    protected bool ScreenshotResolver() { return UIScreenshot.IsSupport; }

    /// <summary>
    /// Exactly one of the two buttons in the shared slot stays active: true shows double bet, false
    /// shows max bet.
    /// </summary>
    private void EnableDoubleBet(bool _Enable)
    {
        ButtonMaxBet.gameObject.SetActive(!_Enable);

        ButtonDoubleBetWithRaise.gameObject.SetActive(_Enable);
    }

    /// <summary>
    /// Returns early when the button already matches. Enabling clears DisableRaiseControl before
    /// the button is turned on, and disabling turns the button off before setting it; the cast
    /// needs ButtonRaise to be the UIBlackjackRaiseButton that CreateCustomRaiseButton makes.
    /// </summary>
    private void EnableRaiseButton(bool _Enable)
    {
        if (_Enable == ((UIBlackjackRaiseButton)ButtonRaise).Enabled)
            return;
        if (_Enable)
        {
            DisableRaiseControl = false;
            ((UIBlackjackRaiseButton)ButtonRaise).Enabled = _Enable;
            ButtonRaise.IgnoreEvents = false;
        }
        else
        {
            ((UIBlackjackRaiseButton)ButtonRaise).Enabled = _Enable;
            ButtonRaise.IgnoreEvents = true;
            DisableRaiseControl = true;
        }
    }

    protected override void TimeoutForTutorial() { return; }
    protected override bool RaiseButtonIsActive() { return m_PrevRaiseIsAvaible; }

    /// <summary>
    /// After the bet is confirmed, raise is switched off and the cached flag is cleared, so
    /// OnUpdate switches raise back on during the first frame in which MaxBetResolver returns true.
    /// </summary>
    protected override void RaiseOrBet(double _Amount)
    {
        if (m_Player != null)
            m_Player.ConfirmBet(_Amount);
        EnableRaiseButton(false);
        m_PrevRaiseIsAvaible = false;
        base.RaiseOrBet(_Amount);
    }

    public abstract bool IgnoreFreeChatNotification { get; }



    /// <summary>
    /// Empty when there is no player, the player is leaving, or the minimum bet is unavailable;
    /// otherwise the minimum is shown as a currency string. MaxBetTextValue follows the same steps
    /// with the maximum.
    /// </summary>
    private string MinBetTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        if (!MinBetResolver())
            return string.Empty;
        var bet = m_Player.MinBetValue();
        if (bet == 0)
            return string.Empty;
        return bet.ToDisplayCurrencyString(true);
    }

    private string MaxBetTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        if (!MaxBetResolver())
            return string.Empty;
        var bet = m_Player.MaxBetValue();
        if (bet == 0)
            return string.Empty;
        return bet.ToDisplayCurrencyString(true);
    }
    /// <summary>
    /// This and the text functions below return empty without a player or while leaving; otherwise
    /// they pass on the string that the player formats.
    /// </summary>
    private string RepeatTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        return m_Player.RepeatValue();
    }
    private string DoubleBetTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        return m_Player.DoubleBetValue();
    }
    private string DoubledownTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        return m_Player.DoubleDownValue();
    }
    private string SplitTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        return m_Player.SplitValue();
    }
    private string InsuranceTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        return m_Player.InsuranceValue();
    }
}
