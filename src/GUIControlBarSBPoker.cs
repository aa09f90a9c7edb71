/*
 * Abstract bottom control bar for an SBPoker table; subclasses supply the layout rects, styles and
 * the node that holds the buttons. Instantiate picks the HD or SD subclass from AppConfig.IS_HD
 * and binds it to the table. The subclass must then call CreateButtons before any of ShowButtons,
 * UpdateButtons or HideButtons, because UpdateButtons dereferences every button. The stored player
 * and round type decide which buttons are visible in UpdateButtons and which are enabled in each
 * resolver. Clicks pass through to the player's bet and decision methods.
 */
using System;
using UnityEngine;

public abstract class GUIControlBarSBPoker : UINode {
    
    protected SBPoker m_Table;
    PlayerManualSBPoker m_Player;
    SBPokerRoundEventArgs.RoundType m_RoundType;
    
    protected abstract UINode BetButtonsNode { get; }
    protected abstract Rect CombinationsDialogRect { get; }
    protected abstract Rect LeftButtonRect1 { get; }
    protected abstract Rect LeftButtonRect2 { get; }
    protected abstract Rect RightButtonRect1 { get; }
    protected abstract Rect RightButtonRect2 { get; }
    protected abstract UIStyle ControlButtonActiveStyle { get; }
    protected abstract UIStyle ControlButtonInactiveStyle { get; }

    protected GUIControlBarSBPoker() {}
    
    public static GUIControlBarSBPoker Instantiate(SBPoker _Table) {
        GUIControlBarSBPoker instance;
        if (AppConfig.IS_HD)
            instance = UITools.CreateObject<GUIControlBarSBPokerHD>(_Table, "ControlBarHD");
        else 
            instance = UITools.CreateObject<GUIControlBarSBPokerSD>(_Table, "ControlBarSD");

        instance.Create(_Table);
        return instance;
    }

    public event Action OnCombinationsOpened;
    public event Action OnButtonConfirmClicked;

    public virtual bool AutoRepeatBetsEnabled { get { return false; } }
    public virtual bool IgnoreFreeChatNotification { get { return false; } }
    public UINode ChatButton { get; protected set; }
    public UINode CombinationButton { get; protected set; }

    protected virtual bool HideButtonsIfSpectate { get { return true; } }
    public UIControlBarButton2 ConfirmButton { get; private set; }
    protected UIControlBarButton2 DoubleButton { get; private set; }
    protected UIControlBarButton2 CleanButton { get; private set; }
    protected UIControlBarButton2 RepeatButton { get; private set; }
    public UIControlBarButton2 BetButton { get; private set; }
    protected UIControlBarButton2 SplitButton { get; private set; }
    protected UIDialogSBPokerCardCombinations Combinations { get; private set; }
    protected PlayerManualSBPoker Player { get { return m_Player; } }

    // ------------------------------------------------------------------------
    // PUBLIC METHODS

    public void ShowButtons(PlayerManualSBPoker _Player) {
        // Stores the player before refreshing, because both visibility and the resolvers read
        // m_Player.
        m_Player = _Player;
        UpdateButtons();
    }

    public void UpdateButtons(SBPokerRoundEventArgs.RoundType _RoundType) {
        m_RoundType = _RoundType;
        UpdateButtons();
    }

    public void HideButtons() {
        // Clearing the player and resetting the round to Idle makes the next refresh treat the bar
        // as having no seated player.
        m_Player = null;
        m_RoundType = SBPokerRoundEventArgs.RoundType.Idle;
        UpdateButtons();
    }

    public virtual void UpdateCombination(CardCombination _Combination) {}

    public void CloseCombinations() {
        // Does nothing if CreateCombinations has not run yet.
        if (Combinations.IsNULL())
            return;
        
        Combinations.Close(false);
    }

    // ------------------------------------------------------------------------
    // protected methods /utility

    protected virtual void Create(SBPoker _Table) {
        Create(UICamera.viewPort);
        // The base Create is run with the UI camera viewport before the table is stored.
        OptimizeStrategy = UIOptimizeStrategy.Follow;

        m_Table = _Table;
    }

    protected void CreateCombinations() {
        Combinations = UIDialogSBPokerCardCombinations.Instantiate(this, CombinationsDialogRect, m_Table);
    }
    
    protected void OpenCombinations() {
        if (Combinations.IsNULL())
            return;

        Combinations.Show(false);
        // Raises OnCombinationsOpened only after the dialog is shown, and not at all when the
        // dialog was never created.
        if (OnCombinationsOpened != null)
            OnCombinationsOpened();
    }

    protected void CreateButtons() {
        
        DoubleButton = UIControlBarButton2.Create(
            BetButtonsNode, "double",
            LeftButtonRect2,
            Language.Get("BLACKJACK_BET_DOUBLE"),
            UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle,
            DoubleButtonResolver, null,
            OnDoubleClicked,
            UIButtonHoverModificator.BelowTextAppearingEffect,
            DoubleBetTextValue
        );

        CleanButton = UIControlBarButton2.Create(
            BetButtonsNode, "clean",
            LeftButtonRect1,
            Language.Get("BLACKJACK_BET_CLEAN"),
            UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle,
            CleanButtonResolver, null,
            OnCleanClicked,
            UIButtonHoverModificator.BelowTextAppearingEffect
        );

        RepeatButton = UIControlBarButton2.Create(
            BetButtonsNode, "repeat",
            RightButtonRect1,
            Language.Get("BLACKJACK_BET_REPEAT"),
            UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle,
            RepeatButtonResolver, null,
            OnRepeatClicked,
            UIButtonHoverModificator.BelowTextAppearingEffect,
            RepeatBetTextValue
        );

        ConfirmButton = UIControlBarButton2.Create(
            BetButtonsNode, "confirm",
            RightButtonRect2,
            Language.Get("BACCARAT_CONTROL_BUTTON_DEAL"),
            UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle,
            ConfirmButtonResolver, null,
            OnConfirmClicked,
            UIButtonHoverModificator.BelowTextAppearingEffect
        );

        // Split shares RightButtonRect1 with Repeat, and Bet shares RightButtonRect2 with Confirm.
        // UpdateButtons never shows both buttons of a pair at once, so they can share a slot.
        SplitButton = UIControlBarButton2.Create(
            BetButtonsNode, "split",
            RightButtonRect1,
            Language.Get("SBPOKER_CONTROL_BUTTON_PULL"),
            UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle,
            SplitButtonResolver, null,
            OnSplitClicked,
            UIButtonHoverModificator.BelowTextAppearingEffect
        );

        BetButton = UIControlBarButton2.Create(
            BetButtonsNode, "split",
            RightButtonRect2,
            Language.Get("SBPOKER_CONTROL_BUTTON_BET"),
            UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle,
            BetButtonResolver, null,
            OnBetClicked,
            UIButtonHoverModificator.BelowTextAppearingEffect
        );

        // Applies visibility right away so the new buttons match the current player and round.
        UpdateButtons();
    }

    protected void TakeScreenshot(Vector2 _Pivot) {
        ScreenshotManager.Instance.TakeNodeScreenshot(m_Table, _Pivot);        
    }

    /// <summary>
    /// Returns true when the current round matches any of the given rounds; called with no rounds,
    /// it returns false.
    /// </summary>
    bool RoundResolver(params SBPokerRoundEventArgs.RoundType[] _Rounds) {
        foreach (SBPokerRoundEventArgs.RoundType round in _Rounds)
            if (m_RoundType == round)
                return true;

        return false;
    }

    void UpdateButtons () {
        // Every round except Decision1 and Decision2 counts as a bet round here, Idle included, so
        // Repeat and Confirm stay visible outside decisions. Their resolvers still enable them
        // only in Bets.
        bool betRound = !RoundResolver(
            SBPokerRoundEventArgs.RoundType.Decision1,
            SBPokerRoundEventArgs.RoundType.Decision2
        );

        bool decisionRound = RoundResolver(
            SBPokerRoundEventArgs.RoundType.Decision1,
            SBPokerRoundEventArgs.RoundType.Decision2
        );

        // When spectators should not see buttons, both flags also need the player to be in the
        // game; for example, a spectator in Decision1 sees neither Split nor Bet.
        if (HideButtonsIfSpectate) {
            betRound &= m_Player.InGame();
            decisionRound &= m_Player.InGame();
        }

        // Double and Clean are shown in both phases, but their resolvers enable them only in the
        // Bets round.
        DoubleButton.gameObject.SetActive(betRound || decisionRound);
        CleanButton.gameObject.SetActive(betRound || decisionRound);
        RepeatButton.gameObject.SetActive(betRound);
        ConfirmButton.gameObject.SetActive(betRound);
        SplitButton.gameObject.SetActive(decisionRound);
        BetButton.gameObject.SetActive(decisionRound);
    }

    /// <summary>
    /// Each resolver requires the player to be in the game, the round to match and, for bet
    /// buttons, the player's matching Can flag.
    /// </summary>
    bool DoubleButtonResolver() {
        return m_Player.InGame() && RoundResolver(SBPokerRoundEventArgs.RoundType.Bets) && m_Player.CanDoubleBets;
    }

    bool CleanButtonResolver() {
        return m_Player.InGame() && RoundResolver(SBPokerRoundEventArgs.RoundType.Bets) && m_Player.CanCleanBets;
    }

    bool RepeatButtonResolver() {
        return m_Player.InGame() && RoundResolver(SBPokerRoundEventArgs.RoundType.Bets) && m_Player.CanRepeatBets;
    }

    bool ConfirmButtonResolver() {
        return m_Player.InGame() && RoundResolver(SBPokerRoundEventArgs.RoundType.Bets) && m_Player.CanConfirmBets;
    }

    bool SplitButtonResolver() {
        return m_Player.InGame() && RoundResolver(SBPokerRoundEventArgs.RoundType.Decision1, SBPokerRoundEventArgs.RoundType.Decision2);
    }

    bool BetButtonResolver() {
        return m_Player.InGame() && RoundResolver(SBPokerRoundEventArgs.RoundType.Decision1, SBPokerRoundEventArgs.RoundType.Decision2);
    }

    /// <summary>
    /// Gives the button's extra text: empty when the player is not in game, the button is disabled,
    /// or the amount is zero or less; otherwise the formatted currency amount.
    /// </summary>
    string DoubleBetTextValue() {
        if (!m_Player.InGame() || !DoubleButtonResolver())
            return string.Empty;

        long amount = m_Player.GetDoubleBetAmount();
        return amount > 0 ? Utility.ToDisplayCurrencyString(amount) : string.Empty;
    }

    string RepeatBetTextValue() {
        if (!m_Player.InGame() || !RepeatButtonResolver())
            return string.Empty;

        long amount = m_Player.GetRepeatBetAmount();
        return amount > 0 ? Utility.ToDisplayCurrencyString(amount) : string.Empty;
    }

    void OnDoubleClicked() {
        if (m_Player != null)
            m_Player.DoubleBets();
    }

    void OnCleanClicked() {
        if (m_Player != null)
            m_Player.CleanBets();
    }

    void OnRepeatClicked() {
        if (m_Player != null)
            m_Player.RepeatBets();
    }

    /// <summary>
    /// OnButtonConfirmClicked fires even when no player is set, after any ConfirmBets call.
    /// </summary>
    void OnConfirmClicked() {
        if (m_Player != null)
            m_Player.ConfirmBets();

        if (OnButtonConfirmClicked != null)
            OnButtonConfirmClicked();
    }

    void OnSplitClicked() {
        // The Split button sends the FOLD decision; the Bet button below sends PLAY.
        if (m_Player != null)
            m_Player.PlayerDecisionClicked(SBPokerPlayerInfo.DecisionType.FOLD);
    }

    void OnBetClicked() {
        if (m_Player != null)
            m_Player.PlayerDecisionClicked(SBPokerPlayerInfo.DecisionType.PLAY);
    }
}
