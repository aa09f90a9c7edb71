/*
 * Runs the betting phase of a roulette round, from StartTime to StopTime, as a state driven by
 * time. Start prepares the players, camera, timer and ball. Update is called with the current time
 * and does three things: it sends the timed dealer messages, starts the ball and wheel near the
 * end, and turns chip-animator requests into sub-state pools. Stop settles or drops those pools
 * and prepares the spin. Start must run first, because it re-arms the one-shot flags and clears
 * the per-player bet timing that Update relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RouletteAction
{
    class BetsState : IState
    {
        /// <summary>
        /// Seconds before StopTime when the "LastBets" window opens. It is also the floor of the
        /// remaining-time cutoff for "BeginBets".
        /// </summary>
        private float m_LastBetsTimeout = 8.0f;
        /// <summary>
        /// Length of a visible pay-change sub-state. ChangeBetState uses the last 0.3 s of it to
        /// rescale control-bar chips.
        /// </summary>
        private const float PAY_CHANGE_TIME = 0.7F;

        public const float ANONCE_BET_ANIMATION_DURATION = 0.4f;
        public const float REPEAT_BET_ANIMATION_DURATION = 0.2f;
        public const float OPPONENTS_BET_DURATION = 0.4f;
        public const float OPPONENTS_BET_DELAY = 0.1f;
        private const float CREATE_BETS_DURATION = 0f;

        /// <summary>
        /// Seconds before StopTime when "FinishBets" is sent in multiplayer. This value plus 3 s
        /// also closes the last-bets window and marks when the ball and wheel start.
        /// </summary>
        private float m_AnonceFinishBetsTimeout = 0.5f;

        private readonly List<StatesPool> m_SubStates = new List<StatesPool>();
        /// <summary>
        /// Maps a player ID to the time that player's latest bet lands, so the next bet from the
        /// same player is queued behind it.
        /// </summary>
        private readonly Dictionary<ulong, float> m_LastAnimatedBetTime = new Dictionary<ulong, float>();

        private bool m_AnonceLastBets;
        private bool m_StartBall;
        private bool m_AnonceBets;
        private bool m_AnonceFinishBets;
        private readonly bool m_FirstSpin;
        private readonly BallType m_Ball;
        private readonly int m_BallDirection;
        private readonly int m_Magic;
        private readonly float m_Min;
        private readonly float m_Max;
        private readonly PlayerInfo[] m_Players;

        public BetsState(Roulette _Roulette, PlayerInfo[] _Players,
            float _StartTime, float _StopTime,
            bool _FirstSpin,
            BallType _Ball, int _BallDirection,
            int _Magic, float _Min, float _Max)
        {
            Roulette = _Roulette;
            StartTime = _StartTime;
            StopTime = _StopTime;
            m_FirstSpin = _FirstSpin;
            m_Ball = _Ball;
            m_BallDirection = _BallDirection;
            m_Magic = _Magic;
            m_Min = _Min;
            m_Max = _Max;
            m_Players = _Players;
        }

        public bool IsInited { get; set; }
        public float StartTime { get; private set; }
        public float StopTime { get; private set; }
        private Roulette Roulette { get; set; }

        public void Start()
        {
            Roulette.GUIControlBar.EnableScreenshots(false);
            DialogManager.instance.Show();

            EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);

            Roulette.GUIInfoBar.DisableWinPanel();
            // Single sessions give the timer zero length instead of the bet duration.
            Roulette.Timer.Init(Roulette.Session.IsSingle ? 0f : StopTime - StartTime);

            Roulette.GUICamera.SwitchToView(ViewModeRoulette.PERSPECTIVE);

            // Pending player-leave events are applied before the player list is refreshed.
            // Deferred bets are processed only after the remaining players have begun play.
            Roulette.ProcessDefferedEvents(Roulette.DefferedEventType.PLAYER_LEAVE);
            if (m_Players != null)
                Roulette.UpdateAllPlayers(m_Players);

            foreach (var player in Roulette.Players)
            {
                if (player != null && !player.Leave)
                {
                    player.BeginPlay();
                    Roulette.GUIPlayersAnim.SetDisplayMoneyMode(player.Info.ID, GUIPlayerView.CurrentDisplayMoneyMode.InGame);
                }
            }

            Roulette.UpdatePlayerPositions();
            Roulette.ProcessDefferedEvents(Roulette.DefferedEventType.BET);

            EventSink.PlayerJoin += EventSink_PlayerJoin;

            m_AnonceLastBets = true;
            m_AnonceBets = true;
            m_AnonceFinishBets = true;
            m_StartBall = true;
            if (!Roulette.Session.IsSingle)
                Roulette.Ball.Stop(StartTime);
            // After clearing, a player's first bet finds a stored time of 0, so playerDelay is
            // large and the bet waits only its own Delay.
            m_LastAnimatedBetTime.Clear();

            if (!m_FirstSpin)
                Roulette.History.ShowBetsStatistics();
            Roulette.History.IncRound();

            if (m_FirstSpin)
                FirstSpinBallSpinAnimation();

            Roulette.ChipAnimator.NeedToFadeChips();

            Roulette.OnHandEndedForSwitchToMTT();
        }

        /// <summary>
        /// Checks a pending bet of _Amount against the pending total for _TargetCell. It returns
        /// true to drop the bet when the total is zero, has the opposite sign, or would pass zero;
        /// otherwise it subtracts the amount and keeps the bet. Example: a total of 8 and an amount
        /// of 5 leaves 3 and keeps the bet; a further 5 would give -2, so that bet is dropped and
        /// the total stays 3.
        /// </summary>
        private bool ShouldRemoveState(Dictionary<Cell, double> _Result, Cell _TargetCell, double _Amount)
        {
            if (_Result[_TargetCell] == 0 || Math.Sign(_Amount) != Math.Sign(_Result[_TargetCell]))
                return true;

            double newBet = _Result[_TargetCell] - _Amount;
            int sign = Math.Sign(_Result[_TargetCell]);
            if (sign * newBet >= 0)
                _Result[_TargetCell] = newBet;
            else
                return true;

            return false;
        }

        /// <summary>
        /// Pools holding one state that is not yet inited count as pending. They are matched
        /// against the summed CreateBetState amounts per cell. Pools that don't fit are removed
        /// without being stopped, StopCurrent is called on every other pool, and then the list is
        /// emptied.
        /// </summary>
        public void StopSubStates()
        {
            var removeList = new List<StatesPool>();
            m_SubStates.RemoveAll(_State => _State.Length == 0);

            var allAnimSubStates = m_SubStates.Where(_State => _State.First != null && _State.Length == 1 && !_State.First.IsInited);

            var existingCreateBets = new Dictionary<Cell, double>();
            foreach (var anim in allAnimSubStates)
            {
                if (!(anim.First is CreateBetState))
                    continue;

                var create = anim.First as CreateBetState;
                if (!existingCreateBets.ContainsKey(create.TargetCell))
                    existingCreateBets[create.TargetCell] = 0;

                existingCreateBets[create.TargetCell] += create.Amount;
            }

            // Flights and creates each use their own copy of the totals, so a flight and its
            // matching create both consume the same amount. Example: creates of 5 and 3 on one
            // cell give 8 in each copy, and the two flights bring the first copy to 0.
            var existingCreateBetsCopy = new Dictionary<Cell, double>(existingCreateBets);

            foreach (var anim in allAnimSubStates)
            {
                if (anim.First is AnimatedBetState)
                {
                    var bet = (anim.First as AnimatedBetState).Bet;
                    if (ShouldRemoveState(existingCreateBets, bet.TargetCell, bet.BetAmount))
                        removeList.Add(anim);
                }
                else if (anim.First is CreateBetState)
                {
                    var bet = anim.First as CreateBetState;
                    if (ShouldRemoveState(existingCreateBetsCopy, bet.TargetCell, bet.Amount))
                        removeList.Add(anim);
                }
            }

            // Removal waits until after both loops, because the lazy query reads m_SubStates and
            // the list must not change while it is being enumerated.
            foreach (var state in removeList)
                m_SubStates.Remove(state);

            foreach (var subState in m_SubStates)
                subState.StopCurrent();

            m_SubStates.Clear();
        }

        public void Stop()
        {
            // The handler is removed before the Closing check, so it is removed even when the rest
            // of Stop is skipped.
            EventSink.PlayerJoin -= EventSink_PlayerJoin;
            if (Roulette.Closing)
                return;

            StopSubStates();

            Roulette.VisibleChipStackPlace.Reset();
            Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(Roulette.VisibleChipStackPlace.Place, true);

            foreach (Cell cell in Roulette.CellObjectsList)
                cell.FadeGeneralStack(1f);

            Roulette.ChipAnimator.SetStacksVisibility(Roulette.VisibleChipStackPlace.Place);
            Roulette.Timer.Sample(StopTime - StartTime);

            foreach (var player in Roulette.Players)
                player.EndPlay();

            // Update sends "FinishBets" only in multiplayer, so single sessions send it here,
            // once.
            if (Roulette.Session.IsSingle && m_AnonceFinishBets)
            {
                Roulette.SendDealerMessage("FinishBets");
                m_AnonceFinishBets = false;
            }

            Roulette.PrepareForStartOtherSpin(m_Ball, m_BallDirection, m_Min, m_Max, m_Magic);
            Roulette.GUIControlBar.DisableHelpAndGift();
        }

        /// <summary>
        /// Example with 20 s of betting: minLastBets = max(7, 8) = 8. "BeginBets" can go out only
        /// while more than 11 s remain, and "LastBets" while 3.5 to 8 s remain. The ball and wheel
        /// start once under 3.5 s remain, and in multiplayer "FinishBets" goes out under 0.5 s.
        /// </summary>
        public void Update(float _Time)
        {
            Roulette.Timer.Sample(_Time - StartTime);
            float timeToFinish = StopTime - _Time;
            float betDuration = StopTime - StartTime;
            float minLastBets = Mathf.Max(0.35f * betDuration, m_LastBetsTimeout);

            if (timeToFinish > minLastBets + 3.0f || Roulette.Session.IsSingle)
            {
                if (m_AnonceBets && _Time - StartTime > OPPONENTS_BET_DELAY)
                {
                    Roulette.SendDealerMessage("BeginBets");
                    m_AnonceBets = false;
                }
            }

            if (timeToFinish > m_AnonceFinishBetsTimeout + 3.0f && timeToFinish < m_LastBetsTimeout)
            {
                if (m_AnonceLastBets)
                {
                    Roulette.SendDealerMessage("LastBets");
                    m_AnonceLastBets = false;
                }
            }

            if (timeToFinish < m_AnonceFinishBetsTimeout + 3.0f)
            {
                if (m_StartBall)
                {
                    m_StartBall = false;
                    Roulette.PrepareForStartOtherSpin(m_Ball, m_BallDirection, m_Min, m_Max, m_Magic);
                    // Init ball before anonce
                    Roulette.Ball.Play(_Time);
                    Roulette.Wheel.Play(_Time);
                }
            }

            if (!Roulette.Session.IsSingle && timeToFinish < m_AnonceFinishBetsTimeout)
            {
                if (m_AnonceFinishBets)
                {
                    Roulette.SendDealerMessage("FinishBets");
                    m_AnonceFinishBets = false;
                }
            }

            foreach (PlayerRoulette player in Roulette.Players)
                player.Process(_Time - StartTime);

            // Each change request gets its own ChangeBetState. A group owned by another player
            // whose place isn't visible gets zero length; any other group lasts PAY_CHANGE_TIME.
            ChipAnimator.Group bg;
            while ((bg = Roulette.ChipAnimator.NextChangeRequest()) != null)
            {
                bool blinkingPayChange = bg.Owner != null && bg.Owner.Info.ID != Account.instance.ID && !Roulette.VisibleChipStackPlace.IsVisible(bg.Owner.PlaceIndex);
                float endTime = blinkingPayChange ? _Time : _Time + PAY_CHANGE_TIME;
                var changeBetState = new ChangeBetState(Roulette, _Time, endTime, bg);
                AddSubState(changeBetState, _Time);
            }

            // Bet requests become pools before all pools are stepped, so pools started this frame
            // also update this frame.
            UpdateBetRequests(_Time);

            foreach (StatesPool subState in m_SubStates)
                subState.Update(_Time);

            Roulette.Wheel.Sample(_Time);
            Roulette.Ball.Sample(_Time);
        }

        /// <summary>
        /// Drains the chip animator's bet queue. Each bet gets a flight (AnimatedBetState) and then
        /// a zero-length CreateBetState at the moment the flight lands. A player's bets are queued
        /// one behind another.
        /// </summary>
        private void UpdateBetRequests(float _Time)
        {
            ChipAnimator.AnimateBetDesc betDesc;
            while ((betDesc = Roulette.ChipAnimator.NextAnimatedBet()) != null)
            {
                if (betDesc.Owner == null || betDesc.Owner.Leave)
                    continue;

                float betStartTime;
                float betStopTime;
                float commonDuration = betDesc.Duration;
                float maxDistance = 4.0f;

                // Flight time scales with distance, and 4 units takes the full Duration. Example:
                // a Duration of 0.4 over 2 units gives 0.2 s.
                commonDuration *= ((betDesc.TargetCell.transform.position - betDesc.Source).magnitude / maxDistance);

                var playerID = betDesc.Owner.Info.ID;
                if (!m_LastAnimatedBetTime.ContainsKey(playerID))
                    m_LastAnimatedBetTime[playerID] = 0;

                // Example: with Delay 0.5 and the previous bet landed 0.2 s ago, the target is
                // _Time + 0.3. A 0.2 s flight then starts at _Time + 0.1. If the previous bet
                // lands in the future, playerDelay is negative and the wait grows by that much.
                float playerDelay = _Time - m_LastAnimatedBetTime[playerID];
                float absolutePlayerTime;
                if (playerDelay > betDesc.Delay)
                    absolutePlayerTime = _Time + betDesc.Delay;
                else
                    absolutePlayerTime = _Time + (betDesc.Delay - playerDelay);

                float fullPlayerDelay = absolutePlayerTime - _Time;
                fullPlayerDelay = Mathf.Max(0.0f, fullPlayerDelay - commonDuration);
                // In the first 0.5 s of a first-spin round the flight has zero length.
                float negativeDuration = (_Time - StartTime < 0.5f && m_FirstSpin) ? -commonDuration : 0.0f;

                betStartTime = _Time + fullPlayerDelay;
                betStopTime = betStartTime + commonDuration + negativeDuration;

                var anim = new AnimatedBetState(Roulette, betStartTime, betStopTime, betDesc);
                AddSubState(anim, _Time);

                float createBetStartTime = betStopTime;
                float createBetStopTime = createBetStartTime;
                var createBetState = new CreateBetState(Roulette, createBetStartTime, createBetStopTime, betDesc.TargetCell, betDesc.Owner, betDesc.BetAmount, betDesc.PlaySound);
                AddSubState(createBetState, _Time);
                // This stored time can lie in the future, so several bets from one player in the
                // same frame line up one after another.
                m_LastAnimatedBetTime[playerID] = createBetStopTime;
            }
        }

        private void AddSubState(IState _State, float _Time)
        {
            var pool = new StatesPool();
            m_SubStates.Add(pool);
            pool.Add(_State);
            pool.Start(_Time);
        }

        void EventSink_PlayerJoin(PlayerJoinEventArgs _Args)
        {
            if (!Roulette.CheckEvent(_Args))
                return;

            var player = Roulette.GetPlayerByID(_Args.Player.ID) as PlayerRoulette;
            if (player != null)
                player.BeginPlay();
        }

        /// <summary>
        /// Starts the ball and wheel earlier than StartTime by the track's animation duration, so
        /// that much of the track has already played by StartTime.
        /// </summary>
        private void FirstSpinBallSpinAnimation()
        {
            Roulette.PrepareForStartOtherSpin(m_Ball, 0, 1000f, 40000, 0);
            Roulette.Ball.Play(StartTime - Roulette.CurrentTrackDesc.Track.AnimationDuration, Roulette.CurrentTrackDesc);
            Roulette.Wheel.Play(StartTime - Roulette.CurrentTrackDesc.Track.AnimationDuration, Roulette.CurrentTrackDesc);
        }
    }
}
