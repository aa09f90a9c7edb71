/*
 * Base class for a player seated at this poker table. It ties the server's player info to an
 * avatar, a card hand and a registered player view, and it reacts to the table's round phases.
 * Round drivers call the public Start, Update and End methods for the bets, decision and result
 * phases; each returns early for an inactive player and otherwise forwards to a protected virtual
 * Impl hook that subclasses can extend. Money is reloaded from the server's DAmount when betting
 * starts or updates, and TakeWin and folding add to it. Initialize must run before any other
 * member, because nearly all of them use the table, the info and the view it sets up.
 */
using ChipsSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class PlayerSBPoker : PlayerBase
{
    /// <summary>
    /// Table passed to Initialize, cast to SBPoker; every member that works with the table reads it
    /// through the Table property.
    /// </summary>
    private SBPoker m_Table = null;

    /// <summary>
    /// The one info object for this player. UpdateInfo copies server fields into it rather than
    /// replacing it, so Info, PlayerInfo and PlaceIndex all keep reading the same instance.
    /// </summary>
    private SBPokerPlayerInfo m_Info = null;
    /// <summary>
    /// View returned when the player registers with the table's GUIPlayersAnim; timeouts, confirm
    /// marks, winner effects and money-change popups all go through it.
    /// </summary>
    private GUIPlayerView m_PlayerView = null;

    public PlayerCardHand PlayerCardHand { get; private set; }

    public PlayerAvatar PlayerAvatar { get; private set; }

    public override PlayerInfo Info { get { return m_Info; } }

    public override double Money { get; set; }
    public override double LastWin { get; set; }

    /// <summary>
    /// The seat index lives in the info's Place field; cells, won stacks and combination flags are
    /// all looked up by it.
    /// </summary>
    public override int PlaceIndex { get { return m_Info.Place; } set { m_Info.Place = value; } }

    public override bool Leave { get; set; }

    public override Gift Gift { get; set; }

    public SBPokerPlayerInfo PlayerInfo { get { return m_Info; } }

    protected SBPoker Table { get { return m_Table; } }

    /// <summary>
    /// The base class is initialized first, then the typed references are cached. Money must be set
    /// before the tray is seeded at the end of this method.
    /// </summary>
    public virtual void Initialize(Table _Table, PlayerInfo _Info, PlayerAvatar _PlayerAvatar, PlayerCardHand _PlayerCardHand, bool _Created)
    {
        base.Initialize(_Table, _Info, _Created);

        m_Info = _Info as SBPokerPlayerInfo;
        m_Table = _Table as SBPoker;

        Gift = _Info.Gift;

        Money = _Info.DAmount;

        Leave = false;

        PlayerAvatar = _PlayerAvatar;
        PlayerCardHand = _PlayerCardHand;

        m_PlayerView = m_Table.GUIPlayersAnim.RegisterPlayer(this);
        ChatView = GUIPlayerChatView.Instantiate(m_Table.UIRootForPlayerChat, m_Table, this);

        // The tray holds whole amounts, so the double Money is truncated by the cast; for example
        // 1250.7 shows as 1250.
        PlayerAvatar.TrayMoney = (long)Money;
        PlayerAvatar.RefreshTray();
    }

    /// <summary>
    /// Undoes the seat's table state. It clears won stacks and cell highlights found by PlaceIndex,
    /// so the seat index must still be this player's seat when this is called.
    /// </summary>
    public override void Unitialize()
    {
        Leave = true;

        StopListening();

        Table.GUIPlayersAnim.UnregisterPlayer(this);

        PlayerAvatar.Clear();

        PlayerCardHand.Reset(true);
        Table.PlayerCombinationFlags[PlaceIndex].HideText(-1f);

        Table.CellsManager.UtilizeAllWonStacksByPlace(PlaceIndex);
        foreach (var cell in Table.CellsManager.GetPlayerCells(PlaceIndex))
        {
            cell.SetHighlightType(ChipsSystem.Cell.CellHighlightType.NONE);
        }
    }

    /// <summary>
    /// Empty hook that Unitialize calls before unregistering, so a subclass can detach its own
    /// listeners.
    /// </summary>
    public virtual void StopListening() { }

    /// <summary>
    /// Clears per-hand visuals (bets, queued avatar actions, cards, combination text, winner
    /// effect) while the player keeps the seat.
    /// </summary>
    public virtual void Reset()
    {
        PlayerAvatar.ClearBets();
        PlayerAvatar.StopActions();

        PlayerCardHand.Reset(true);

        Table.PlayerCombinationFlags[PlaceIndex].HideText(-1f);

        EndWinnerEffect();
    }

    /// <summary>
    /// All eight phase entry points share this gate: a player whose info is not Active gets no hook
    /// call for that phase at all.
    /// </summary>
    public void StartRoundBets(float _Time, float _Timeout)
    {
        if (!PlayerInfo.Active) return;

        StartRoundBetsImpl(_Time, _Timeout);
    }

    public void UpdateRoundBets(float _Time, float _Timeout)
    {
        if (!PlayerInfo.Active) return;

        UpdateRoundBetsImpl(_Time, _Timeout);
    }

    public void EndRoundBets()
    {
        if (!PlayerInfo.Active) return;

        EndRoundBetsImpl();
    }

    public void StartRoundDecision(float _Time, float _Timeout)
    {
        if (!PlayerInfo.Active) return;

        StartRoundDecisionImpl(_Time, _Timeout);
    }

    public void UpdateRoundDecision(float _Time, float _Timeout)
    {
        if (!PlayerInfo.Active) return;

        UpdateRoundDecisionImpl(_Time, _Timeout);
    }
    
    public void EndRoundDecision()
    {
        if (!PlayerInfo.Active) return;

        EndRoundDecisionImpl();
    }

    public void StartRoundResult()
    {
        if (!PlayerInfo.Active) return;

        StartRoundResultImpl();
    }

    public void EndRoundResult()
    {
        if (!PlayerInfo.Active) return;

        EndRoundResultImpl();
    }

    /// <summary>
    /// Only a portrait view has a confirm mark; for any other view type the cast gives null and the
    /// call does nothing.
    /// </summary>
    public void SetConfirm(bool _Confirm)
    {
        GUIPlayerViewPortrait playerView = m_PlayerView as GUIPlayerViewPortrait;
        if (playerView.IsNotNULL()) playerView.SetConfirm(_Confirm);
    }

    /// <summary>
    /// Refreshes all five bet types this player can hold.
    /// </summary>
    public void UpdateBets(bool _Instant)
    {
        UpdateBets(_Instant, SBPokerBetType.ANT, SBPokerBetType.FIRST, SBPokerBetType.SECOND, SBPokerBetType.LUCKY3, SBPokerBetType.LUCKY6);
    }

    /// <summary>
    /// Builds a map from each of this seat's cells whose Type is in _BetTypes to the amount the
    /// BetSet holds for that type. Cells of other types are left out, and an empty _BetTypes gives
    /// an empty map. The avatar then brings its chips in line with the map, instantly or animated
    /// as _Instant says.
    /// </summary>
    public void UpdateBets(bool _Instant, params SBPokerBetType[] _BetTypes)
    {
        Dictionary<ChipsSystem.Cell, long> cellsData = new Dictionary<ChipsSystem.Cell, long>();

        var cells = Table.CellsManager.GetPlayerCells(PlaceIndex);
        foreach (var cell in cells)
        {
            if (_BetTypes.Contains(cell.Type))
            {
                cellsData[cell] = PlayerInfo.BetSet.GetBetAmount(cell.Type);
            }
        }

        PlayerAvatar.ValidateCells(cellsData, _Instant);
    }

    /// <summary>
    /// Collects each cell's main stack plus its won stacks and moves this player's share of them to
    /// the tray. Because every cell adds its main stack, nothing happens when _Cells is empty, and
    /// in that case _OnFinish is never called.
    /// </summary>
    public void TakeWin(SBPokerCell[] _Cells, long _Payout, float _Delay = 0f, Action _OnFinish = null)
    {
        List<ChipStack> stacks = new List<ChipStack>();
        foreach (var cell in _Cells)
        {
            stacks.Add(cell.ChipStack);
            stacks.AddRange(cell.WonChipStacks); 
        }

        if (stacks.Count > 0)
        {
            if (_Delay > 0f) PlayerAvatar.Wait(_Delay);

            // Each stack is valued only by the chips this avatar owns. For example, a stack
            // holding 300 of ours and 200 of another player's moves 300, and a stack with none of
            // ours is dropped.
            var wonStacks = stacks.Select(_Stack => new StackActionInfo(_Stack, _Stack.GetTotalCostByOwner(PlayerAvatar))).Where(_Stack => _Stack.Amount > 0).ToList();
            PlayerAvatar.MoveStacksToTray(wonStacks, false, false, () =>
            {
                // Money grows by _Payout rather than by the sum of the moved stacks. A zero payout
                // changes nothing and shows no popup or sound.
                Money += _Payout;

                if (_Payout > 0L && m_PlayerView.IsNotNULL())
                {
                    m_PlayerView.ShowMoneyChanged(_Payout);
                    PlayChipsComeSound();
                }
            },
            () =>
            {
                // The given cells' won stacks are utilized only after the move, and then the
                // caller's _OnFinish runs.
                foreach (var c in _Cells)
                    c.UtilizeAllWonStacks();

                if (_OnFinish != null) _OnFinish();
            });
        }
    }

    public virtual void EnableWinnerEffect()
    {
        // Passes float.MaxValue as the effect time, so the effect ends only through
        // EndWinnerEffect, which Reset also calls.
        m_PlayerView.EnableWinnerEffect(float.MaxValue);
    }

    public void EndWinnerEffect()
    {
        m_PlayerView.EndWinnerEffectWithFade();
    }

    public virtual void OnBetsConfirmed(SBPokerBetsConfirmedEventArgs _Args) { }

    public virtual void OnBetCreated(SBPokerCreateBetEventArgs _Args) { }

    /// <summary>
    /// Copies the seven per-hand fields from the server's info into the cached object; Place, Gift
    /// and the other fields stay as they were. A null argument is ignored. Money is not touched
    /// here; the bet hooks reload it from DAmount.
    /// </summary>
    public void UpdateInfo(SBPokerPlayerInfo _Info)
    {
        if (_Info == null) return;

        m_Info.BetSet = _Info.BetSet;
        m_Info.Hand = _Info.Hand;
        m_Info.Active = _Info.Active;
        m_Info.DAmount = _Info.DAmount;
        m_Info.Confirmed = _Info.Confirmed;
        m_Info.FirstDecision = _Info.FirstDecision;
        m_Info.SecondDecision = _Info.SecondDecision;
    }

    /// <summary>
    /// Cards are revealed only once, and only when the server has sent a full hand (Cards.Length
    /// equals CardsCount). Each card slot receives its info before the open action is queued on the
    /// avatar.
    /// </summary>
    public void OpenCards(Action _OnFinish = null)
    {
        if (!PlayerCardHand.Opened &&
            PlayerInfo.Hand != null &&
            PlayerInfo.Hand.Cards != null &&
            PlayerInfo.Hand.Cards.Length == PlayerInfo.Hand.CardsCount)
        {
            for (int i = 0; i < PlayerInfo.Hand.Cards.Length; i++)
            {
                Card card = PlayerCardHand.GetCard(i);
                if (card != null) card.Info = m_Info.Hand.Cards[i];
            }

            OpenPlayerCardsHandAction openCards = new OpenPlayerCardsHandAction(PlayerAvatar, PlayerCardHand);
            PlayerAvatar.AddAction(openCards);
        }

        // _OnFinish waits for all queued avatar actions, and it runs even when no cards were
        // opened.
        if (_OnFinish != null) PlayerAvatar.WaitForActionsEnds(_OnFinish);
    }

    /// <summary>
    /// Empty hook; the decision round calls it with the decision that belongs to the current
    /// decision round.
    /// </summary>
    public virtual void PlayerDecision(SBPokerPlayerInfo.DecisionType _Decision)
    {

    }

    /// <summary>
    /// Money is reloaded from the server and the bets are redrawn instantly. The timer, bet input
    /// and unconfirmed mark are started only for a player who has not yet confirmed.
    /// </summary>
    protected virtual void StartRoundBetsImpl(float _Time, float _Timeout)
    {
        Money = Info.DAmount;

        UpdateBets(true);

        if (!PlayerInfo.Confirmed)
        {
            StartTimeout(_Time, _Timeout);
            PlayerAvatar.SetBetsState(true);
            SetConfirm(false);
        }
    }

    /// <summary>
    /// Drops the avatar's pending bet state and queued actions before resyncing Money and bets with
    /// the server. Unlike the start hook, it leaves bet input and the confirm mark as they are.
    /// </summary>
    protected virtual void UpdateRoundBetsImpl(float _Time, float _Timeout)
    {
        PlayerAvatar.ResetBetsState();
        PlayerAvatar.StopActions();

        Money = Info.DAmount;

        UpdateBets(true);

        if (!PlayerInfo.Confirmed)
        {
            StartTimeout(_Time, _Timeout);
        }
    }

    protected virtual void EndRoundBetsImpl()
    {
        StopTimeout();

        PlayerAvatar.SetBetsState(false);
        SetConfirm(true);
    }

    protected virtual void StartRoundDecisionImpl(float _Time, float _Timeout)
    {
        // The decision timer restarts with whatever time the round passes, both at the start and
        // on every update.
        StartTimeout(_Time, _Timeout);
    }

    protected virtual void UpdateRoundDecisionImpl(float _Time, float _Timeout)
    {
        StartTimeout(_Time, _Timeout);
    }

    protected virtual void EndRoundDecisionImpl()
    {
        StopTimeout();

        SetConfirm(true);
    }

    protected virtual void StartRoundResultImpl()
    {
        SetConfirm(false);
    }

    protected virtual void EndRoundResultImpl()
    {
        Table.PlayerCombinationFlags[PlaceIndex].HideText(-1f);
    }

    /// <summary>
    /// Records the decision for the current decision round and ignores calls made in any other
    /// round. It ends this player's decision phase directly, without the Active gate.
    /// </summary>
    protected void OnPlayerDecision(SBPokerPlayerInfo.DecisionType _Decision)
    {
        if (Table.Round.Type != SBPokerRoundEventArgs.RoundType.Decision1 && Table.Round.Type != SBPokerRoundEventArgs.RoundType.Decision2)
            return;

        if (Table.Round.Type == SBPokerRoundEventArgs.RoundType.Decision1)
            PlayerInfo.FirstDecision = _Decision;
        else
            PlayerInfo.SecondDecision = _Decision;

        if (_Decision == SBPokerPlayerInfo.DecisionType.FOLD)
        {
            // Only Decision1 or Decision2 can reach here, so a fold in Decision1 refunds the
            // SECOND bet and a fold in Decision2 refunds the LUCKY3 bet. For example, folding in
            // Decision1 with a SECOND bet of 200 adds 200 to DAmount and to Money and animates
            // those chips from the cell back to the tray.
            SBPokerBetType pokerBetType = Table.Round.Type == SBPokerRoundEventArgs.RoundType.Decision1 ? SBPokerBetType.SECOND : SBPokerBetType.LUCKY3;

            var bet = PlayerInfo.BetSet.GetBet(pokerBetType);
            Info.DAmount += bet.Amount;
            Money += bet.Amount;

            SBPokerCell sbPokerCell = Table.CellsManager.GetCell(PlaceIndex, bet.Type);
            PlayerAvatar.CancelBetToTray(new ChipsSystem.BetInfo(sbPokerCell, bet.Amount), false);
        }

        EndRoundDecisionImpl();
    }

    /// <summary>
    /// The view's timer is started first, then the subclass hook is told.
    /// </summary>
    private void StartTimeout(float _Time, float _Timeout)
    {
        m_PlayerView.StartTimeout(_Time, _Timeout);

        OnStartTimeout(_Time, _Timeout);
    }

    private void StopTimeout()
    {
        m_PlayerView.StopTimeout();

        OnStopTimeout();
    }

    /// <summary>
    /// Empty hooks for subclasses, called after the view's timer starts or stops.
    /// </summary>
    protected virtual void OnStartTimeout(float _Time, float _Timeout) { }

    protected virtual void OnStopTimeout() { }

    /// <summary>
    /// Empty hook that TakeWin calls when a positive payout is shown.
    /// </summary>
    protected virtual void PlayChipsComeSound() { }
}
