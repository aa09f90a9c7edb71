/*
 * Abstract base for the baccarat bet control bar: Instantiate picks the HD or SD subclass and runs
 * the virtual Create, and the subclass supplies the bet node, button rects and styles used by
 * CreateDecisionButtons. UpdateActions stores the current round, action flags and player, then
 * recomputes which node is on screen. Nodes are shown or hidden by moving their offset, not by
 * deactivating them. Each button's active state and value text come from resolver callbacks that
 * read the stored player and flags. Clicks call into the stored player, and double and repeat
 * follow their own action with a bet send.
 */
using System;
using UnityEngine;

/// <summary>
/// Bottom bar with clean, double, repeat and confirm bet buttons, shown only during the bets round
/// for a player still at the table.
/// </summary>
public abstract class GUIControlBarBaccarat : UINode
{
    private BaccaratTableInfo.RoundType m_Round;
    /// <summary>
    /// Holds the round last handled by UpdateButtonsVisibility, so repeated UpdateActions calls
    /// with an unchanged round do not re-show the bet node.
    /// </summary>
    private BaccaratTableInfo.RoundType m_PrevRound;
    /// <summary>
    /// Action bit flags from the most recent UpdateActions call; every resolver reads them through
    /// ActionResolver.
    /// </summary>
    private BaccaratPlayerAction m_Actions;
    private PlayerManualBaccarat m_Player;
    protected Baccarat m_Baccarat;
    /// <summary>
    /// The node currently shown by this bar, or null after a hide; it lets a new node replace the
    /// old one by hiding the old one first.
    /// </summary>
    private UINode m_RepresentedNode;
    
    public UINode ChatButton { get; protected set; }
    protected UIControlBarButton2 CleanButton { get; set; }
    protected UIControlBarButton2 DoubleButton { get; set; }
    protected UIControlBarButton2 RepeatButton { get; set; }
    protected UIControlBarButton2 ConfirmButton { get; set; }

    public virtual bool IgnoreFreeChatNotification { get { return false; } }
    public virtual bool ShowHandEnable { get { return true; } }

    protected abstract UINode BetButtonsNode { get; }
    protected abstract Rect LeftButtonRect1 { get; }
    protected abstract Rect LeftButtonRect2 { get; }
    protected abstract Rect RightButtonRect1 { get; }
    protected abstract Rect RightButtonRect2 { get; }
    protected abstract UIStyle ControlButtonActiveStyle { get; }
    protected abstract UIStyle ControlButtonInactiveStyle { get; }

    protected PlayerManualBaccarat ManualPlayer { get { return m_Player; } }

    /// <summary>
    /// The fields are stored before the visibility update because UpdateButtonsVisibility and
    /// NeedToHideControlButton read them rather than the arguments.
    /// </summary>
    public void UpdateActions(BaccaratPlayerAction _Actions, PlayerManualBaccarat _Player, BaccaratTableInfo.RoundType _RoundType)
    {
        m_Round = _RoundType;
        m_Actions = _Actions;
        m_Player = _Player;
        UpdateButtonsVisibility();
    }

    public abstract void OpenChat(string _Text);

    /// <summary>
    /// The concrete type is chosen by AppConfig.IS_HD, and each variant gets its own object name.
    /// Create is virtual, so a subclass override runs here, before the caller receives the bar.
    /// </summary>
    public static GUIControlBarBaccarat Instantiate(Baccarat _Baccarat)
    {
        GUIControlBarBaccarat _Result;

        if (AppConfig.IS_HD)
            _Result = UITools.CreateObject<GUIControlBarBaccaratHD>(_Baccarat, "ControlBarHD");
        else
            _Result = UITools.CreateObject<GUIControlBarBaccaratSD>(_Baccarat, "ControlBarSD");

        _Result.Create(_Baccarat);
        return _Result;
    }

    /// <summary>
    /// Forwards the per-frame tick to OnUpdate, which is empty here so that subclasses can add
    /// per-frame work.
    /// </summary>
    private void Update()
    {
        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void Create(Baccarat _Baccarat)
    {
        // m_Baccarat is assigned only after the node is created and its strategy set, so it is
        // still null during those two steps.
        this.Create(UICamera.viewPort);
        this.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        this.m_Baccarat = _Baccarat;
    }

    protected virtual void CreateDecisionButtons()
    {
        // Clean and confirm pass a null text handler, so only double and repeat show a value next
        // to their label; each button's resolver decides whether it is active.
        CleanButton = UIControlBarButton2.Create(BetButtonsNode, "clean", LeftButtonRect1, Language.Get("BLACKJACK_BET_CLEAN", false), UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, new UIControlBarButton2.IsButtonActiveHandler(this.CleanButtonResolver), (UIControlBarButton2.IsButtonActiveHandler) null, new Action(this.OnCleanClicked), UIButtonHoverModificator.BelowTextAppearingEffect, (UIControlBarButton2.TextParameterValueHandler) null);
        DoubleButton = UIControlBarButton2.Create(BetButtonsNode, "double", LeftButtonRect2, Language.Get("BLACKJACK_BET_DOUBLE", false), UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, new UIControlBarButton2.IsButtonActiveHandler(this.DoubleButtonResolver), (UIControlBarButton2.IsButtonActiveHandler) null, new Action(this.OnDoubleClicked), UIButtonHoverModificator.BelowTextAppearingEffect, new UIControlBarButton2.TextParameterValueHandler(this.DoubleBetTextValue));
        RepeatButton = UIControlBarButton2.Create(BetButtonsNode, "repeat", RightButtonRect1, Language.Get("BLACKJACK_BET_REPEAT", false), UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, new UIControlBarButton2.IsButtonActiveHandler(this.RepeatButtonResolver), (UIControlBarButton2.IsButtonActiveHandler) null, new Action(this.OnRepeatClicked), UIButtonHoverModificator.BelowTextAppearingEffect, new UIControlBarButton2.TextParameterValueHandler(this.RepeatBetTextValue));
        ConfirmButton = UIControlBarButton2.Create(BetButtonsNode, "deal", RightButtonRect2, Language.Get("BACCARAT_CONTROL_BUTTON_DEAL", false), UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, new UIControlBarButton2.IsButtonActiveHandler(this.ConfirmButtonResolver), (UIControlBarButton2.IsButtonActiveHandler) null, new Action(this.OnConfirmClicked), UIButtonHoverModificator.BelowTextAppearingEffect, (UIControlBarButton2.TextParameterValueHandler) null);
        // Runs before the hide check so the bet node has a known position straight after creation.
        UpdateButtonsVisibility();
        // Hides the freshly built bet node when there is no player or the player is leaving,
        // matching the rule UpdateButtonsVisibility applies later.
        if (!NeedToHideControlButton())
            return;
        HideNode(BetButtonsNode);
    }

    /// <summary>
    /// UpdateButtonsVisibility calls this twice and CreateDecisionButtons once, so an override
    /// changes all three checks.
    /// </summary>
    protected virtual bool NeedToHideControlButton()
    {
        // A missing player or one who is leaving hides the bet buttons.
        return m_Player == null || m_Player.Leave;
    }

    protected void TakeScreenshot(Vector2 _Pivot)
    {
        ScreenshotManager.Instance.TakeNodeScreenshot(m_Baccarat, _Pivot, true);
    }

    private void UpdateButtonsVisibility()
    {
        // Only reacts when the round changes, but a hide request is applied every time. Rounds
        // other than Bets keep the current node as it is.
        if (m_PrevRound != m_Round || NeedToHideControlButton())
        {
            m_PrevRound = m_Round;
            if (NeedToHideControlButton())
            {
                HideNode(m_RepresentedNode);
                m_RepresentedNode = null;
            }
            else if (m_Round == BaccaratTableInfo.RoundType.Bets)
            {
                if (ExtensionUINode.IsNotNULL(m_RepresentedNode))
                    HideNode(m_RepresentedNode);

                ShowNode(BetButtonsNode);
                m_RepresentedNode = BetButtonsNode;
            }
        }
    }

    /// <summary>
    /// Hiding shifts the node up by a full UICamera.height, so it sits off screen while still
    /// active. For a height of 768 the offset becomes (0, 768). ShowNode puts it back at (0, 0).
    /// </summary>
    private void HideNode(UINode _Node)
    {
        if (ExtensionUINode.IsNotNULL(_Node))
            _Node.Offset = new Vector2(0f, UICamera.height);
    }

    private void ShowNode(UINode _Node)
    {
        if (ExtensionUINode.IsNotNULL(_Node))
            _Node.Offset = new Vector2(0f, 0f);
    }

    /// <summary>
    /// With m_Actions holding Bet plus another flag, the AND leaves the Bet bit, which is nonzero,
    /// so the result is true. With m_Actions at zero the result is false.
    /// </summary>
    private bool ActionResolver(BaccaratPlayerAction _Action)
    {
        // Actions are bit flags; a button needs the Bet bit set.
        return (uint) (m_Actions & _Action) > 0U;
    }

    private bool CleanButtonResolver()
    {
        // These resolvers check m_Player for null before calling into it. Repeat
        // checks for null instead of InGame.
        return m_Player != null && m_Player.InGame() && this.ActionResolver(BaccaratPlayerAction.Bet) && m_Player.CleanBetAvailable();
    }

    private bool DoubleButtonResolver()
    {
        return m_Player != null && m_Player.InGame() && this.ActionResolver(BaccaratPlayerAction.Bet) && m_Player.DoubleLastBetAvaible();
    }

    private bool ConfirmButtonResolver()
    {
        return m_Player != null && m_Player.InGame() && this.ActionResolver(BaccaratPlayerAction.Bet) && m_Player.ConfirmBetAvailable();
    }

    private bool RepeatButtonResolver()
    {
        return m_Player != null && this.ActionResolver(BaccaratPlayerAction.Bet) && m_Player.RepeatLastBetAvailable();
    }

    /// <summary>
    /// The resolver is evaluated again here, so DoubleLastBetValue is reached only when m_Player is
    /// not null.
    /// </summary>
    private string DoubleBetTextValue()
    {
        // An inactive button shows no value text.
        if (!this.DoubleButtonResolver())
            return string.Empty;
        return m_Player.DoubleLastBetValue();
    }

    private string RepeatBetTextValue()
    {
        // As with double, a failing resolver guards the RepeatLastBetValue call against a null
        // player.
        if (!this.RepeatButtonResolver())
            return string.Empty;
        return m_Player.RepeatLastBetValue();
    }

    /// <summary>
    /// A click with no stored player does nothing.
    /// </summary>
    private void OnCleanClicked()
    {
        if (m_Player != null)
            m_Player.ClearAllBets();
    }

    private void OnDoubleClicked()
    {
        if (m_Player != null)
            m_Player.DoubleLastBet();
        // Double and repeat send the bets straight away, so no separate confirm is needed.
        this.OnConfirmClicked();
    }

    private void OnRepeatClicked()
    {
        if (m_Player != null)
            m_Player.RepeatLastBet();
        this.OnConfirmClicked();
    }

    /// <summary>
    /// Both the deal button and the tail of double and repeat end here, so all bet sends from this
    /// bar go through this one call.
    /// </summary>
    private void OnConfirmClicked()
    {
        if (m_Player != null)
            m_Player.SendBets(true);
    }

    protected void OnInviteClick()
    {
        UIDialogTableInvite.Instantiate(this.m_Baccarat);
    }
}
