/*
 * Runs the payout phase of a roulette round as a timeline of nested timed states. Start works out
 * each bet chip's winnings and links the chips into ChipAnimator groups. It then gives every step
 * an absolute start and stop time and queues it in one StatesPool: a 2 s pause, losing chips
 * leaving for the bank, each owner's win payout in turn, bank chips pushed into the lose bank, and
 * a total-bet check. A second pool moves the weight marker over the winning number. Update passes
 * the clock to both pools, and Stop ends any running step and applies benefits or tournament
 * checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RouletteAction;

namespace RouletteAction
{
    /// <summary>
    /// Timed IState for the whole payout phase. StopTime is only known once Start has laid out the
    /// timeline, and it is then passed out through the m_SetPayoutTime callback.
    /// </summary>
    class PayoutState : IState
    {
        /// <summary>
        /// Time before StopTime at which the weight's cell highlight starts fading when there are
        /// no chip groups at all.
        /// </summary>
        private const float repeatBetsTime = 0.5f;

        private const float nonWinPayoutTime = 1f;

        /// <summary>
        /// Used both as the seconds added before the bank push and, in PushChipsCascadeState and
        /// PayoutSubState, as a height offset and a duration cap.
        /// </summary>
        private const float moveChipsInBankTime = 0.7f;

        /// <summary>
        /// Height the weight marker is raised above the result cell, 0.04 per winning straight-up
        /// chip, so it sits above the stacked winning chips.
        /// </summary>
        private float m_WeightHeight;

        /// <summary>
        /// Callback given the computed StopTime at the end of Start, so the caller learns when the
        /// phase ends.
        /// </summary>
        private System.Action<float> m_SetPayoutTime;

        /// <summary>
        /// True when the local account's summed payout is positive. Screenshots on camera change
        /// are taken only when this is false.
        /// </summary>
        private bool m_IsWin;

        /// <summary>
        /// Holds every chip-moving step in time order; Update and Stop are forwarded to it.
        /// </summary>
        private StatesPool m_SubState = new StatesPool();

        /// <summary>
        /// Separate pool for the weight animation, so it runs in parallel with the chip steps.
        /// </summary>
        private StatesPool m_WeightState = new StatesPool();

        /// <summary>
        /// Chips placed in this round. Destroyed Unity objects are removed at the start of Start.
        /// </summary>
        private List<Chip> m_BetChips = new List<Chip>();

        public PayoutState(Roulette _Roulette, float _StartTime, PlayerInfo[] _Players, RouletteBetInfo[] _Bets, System.Action<float> _SetPayoutTime, List<Chip> _BetChips)
        {
            this.Roulette = _Roulette;
            StartTime = _StartTime;
            this.Bets = _Bets;
            this.Players = _Players;
            this.m_SetPayoutTime = _SetPayoutTime;
            // A null list is replaced with an empty one, so Start can iterate without a check.
            this.m_BetChips = _BetChips != null ? _BetChips : new System.Collections.Generic.List<Chip>();
        }

        public bool IsInited { get; set; }

        public float StartTime { get; private set; }

        public float StopTime { get; private set; }

        public Roulette Roulette { get; private set; }

        public RouletteBetInfo[] Bets { get; private set; }

        public PlayerInfo[] Players { get; private set; }

        /// <summary>
        /// Order matters here. Wins must be set on each chip before Link and Sort build the groups,
        /// and the groups must exist before the timeline loops read Groups.
        /// </summary>
        public void Start()
        {
            // Subscribed here and removed in Stop; the handler only acts for non-winning rounds.
            this.Roulette.GUICamera.FinishChangeView += new Action<System.Enum>(this.TakeScreenshotIfRequired);
            this.Roulette.GUICamera.SwitchToView(ViewModeRoulette.PERSPECTIVE);
            // Clears groups left from an earlier round before the chips are linked again.
            this.Roulette.ChipAnimator.Clear();
            // The cast to UnityEngine.Object makes the null test use Unity's destroyed-object
            // check, so chips destroyed since betting are dropped.
            this.m_BetChips.RemoveAll((Chip _Chip) => (UnityEngine.Object)_Chip == null);
            int straightWinChipCount = 0;

            foreach (Chip item in this.m_BetChips)
            {
                // A chip with a positive payout gets its cell's win for the result plus its own
                // stake back; any other chip gets 0.
                item.Wins = item.Payout > 0L ? (long)(item.Cell as Cell).CountWin(item.Cost, this.Roulette.Result) + item.Cost : 0L;
                // A winning chip joins its owner's group only if the owner exists and has not
                // left. Otherwise it gets a null owner and is marked for the bank group, so chips
                // of departed winners also go to the bank.
                PlayerRoulette playerRouletteAnim = item.Wins != 0L && item.Owner != null && !item.Owner.Leave ? item.Owner as PlayerRoulette : null;
                this.Roulette.ChipAnimator.Link(playerRouletteAnim, item, playerRouletteAnim == null);

                // Counts straight-up wins only: cells covering a single number that equals the
                // result.
                if (item.Wins > 0L && (item.Cell as Cell).Types.Length == 1 && this.Roulette.Result == (item.Cell as Cell).Types[0])
                    straightWinChipCount++;
            }

            // For example, 3 winning straight-up chips give a height of 0.12.
            this.m_WeightHeight = (float)straightWinChipCount * 0.04f;
            this.Roulette.ChipAnimator.Sort();
            float pauseSec = 2f;
            // Keeps the first 2 s of the phase free of chip movement.
            this.m_SubState.Add(new PauseState(this.StartTime, this.StartTime + pauseSec));
            int groupCount = 0;

            for (int i = 0; i < this.Roulette.ChipAnimator.Groups.Count; i++)
            {
                groupCount++;
            }

            // Losing chips start moving 2.25 s after StartTime on non-American tables and 1.25 s
            // after on American ones. The added 0.75 makes these 3.0 s and 2.0 s. The longer wait
            // matches the announcement track the weight takes on non-American tables.
            float loseMoveDelay = (this.Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American ? 2.25f : 1.25f;
            float weightStartDelay = 0.75f;
            loseMoveDelay += weightStartDelay;
            float winPayoutsDuration = 0f;
            float bankMoveStartTime = this.StartTime + loseMoveDelay;
            // Total payout per player ID over all bets, used for the win panel, dealer chat lines
            // and m_IsWin.
            Dictionary<ulong, double> payoutsByPlayer = new Dictionary<ulong, double>();
            bool isActualPlayerWins =false;
            bool isBetExist = false;

            foreach (RouletteBetInfo rouletteBetInfo in this.Bets)
            {
                if (!payoutsByPlayer.ContainsKey(rouletteBetInfo.PlayerID))
                {
                    payoutsByPlayer.Add(rouletteBetInfo.PlayerID, 0.0);
                }

                payoutsByPlayer[rouletteBetInfo.PlayerID] += rouletteBetInfo.Payout;

                // A spectator counts every bet as "their own" for the NoWin message; a player
                // counts only bets with their account ID.
                if (this.Roulette.Session.Spectate || rouletteBetInfo.PlayerID == Account.instance.ID)
                {
                    isBetExist = true;

                    if (rouletteBetInfo.Payout > 0.0)
                    {
                        isActualPlayerWins = true;
                    }
                }
            }

            // TryGetValue leaves value at 0.0 when the account has no bets, so a player without
            // bets is treated as not winning.
            double value;
            payoutsByPlayer.TryGetValue(Account.instance.ID, out value);

            // Length in seconds of the lose-chip move and of each bank push. It is also added as a
            // gap before winner payouts start.
            float maxDelay = 1f;

            // Each owned group's payout starts only after all earlier winners have finished,
            // because winPayoutsDuration adds up their durations. Winners are therefore paid one after another.
            for (int i = 0; i < (this.Roulette.ChipAnimator.Groups.Count); i++)
            {
                // A group with no owner holds the chips that go to the bank: losing bets plus
                // winning chips of absent owners.
                if (this.Roulette.ChipAnimator.Groups[i].Owner == null)
                {
                    // Limits the bank group to two rows when it is laid out.
                    this.Roulette.ChipAnimator.Groups[i].m_MaxRowCount = 2;
                    float endTime = bankMoveStartTime + maxDelay;
                    // The delegate runs when this step starts. It moves the losing chips out and,
                    // in tournaments, updates every player's total bet to their winning stake. If
                    // the local account won nothing, it sets their last win to 0.
                    this.m_SubState.Add(new PayoutState.PayoutSubState(this.Roulette, bankMoveStartTime, endTime, this.Roulette.ChipAnimator.Groups[i], false, delegate (ChipAnimator.Group _Group)
                    {
                        _Group.MoveLoseChipsOut();

                        if (this.Roulette.IsTournament)
                        {
                            foreach (PlayerInfo playerInfo in Players)
                            {
                                this.Roulette.CheckTotalBet(playerInfo, PayoutState.CalcWinBet(playerInfo, this.Bets));
                            }
                        }

                        if (value == 0.0)
                        {
                            this.Roulette.CheckLastWin(this.Players.FirstOrDefault((PlayerInfo p) => p.ID == Account.instance.ID), 0L);
                        }
                    }));

                    continue;
                }

                // Winners start after the lose move has finished (loseMoveDelay + maxDelay),
                // shifted by the summed durations of the winners before them.
                float winStartTime = StartTime + loseMoveDelay + maxDelay + winPayoutsDuration;
                float winStopTime;

                this.m_SubState.Add(
                    new PayoutState.PayoutWinChips(
                        this.Roulette,
                        winStartTime,
                        this.Bets,
                        this.Roulette.ChipAnimator.Groups[i],
                        this.Players.FirstOrDefault((PlayerInfo p) => p.ID == this.Roulette.ChipAnimator.Groups[i].Owner.Info.ID),
                        out winStopTime));

                // winStopTime is the absolute stop time from the constructor, so winStopTime minus winStartTime is that
                // group's duration.
                winPayoutsDuration += winStopTime - winStartTime;
            }

            // The bank chips are pushed into the bank only after every winner's payout has
            // finished, plus the 0.7 s move time and 0.5 s of slack. For example, with loseMoveDelay of
            // 3 and winPayoutsDuration of 4, this gives 0.5 + 4 + 1 + 3 + 0.7 = 9.2 s.
            float bankPushDelay = 0.5f + winPayoutsDuration + maxDelay + loseMoveDelay + moveChipsInBankTime;

            // Second pass over the groups, so bank pushes can be scheduled after bankPushDelay,
            // which needs the full winPayoutsDuration.
            for (int i = 0; i < this.Roulette.ChipAnimator.Groups.Count; i++)
            {
                if (this.Roulette.ChipAnimator.Groups[i].Owner == null)
                {
                    // Continuing the example above, the push runs from StartTime + 9.2 to
                    // StartTime + 10.2.
                    float pushStartTime = this.StartTime + bankPushDelay;
                    float pushStopTime = pushStartTime + maxDelay;
                    this.m_SubState.Add(new PayoutState.PushChipsCascadeState(this.Roulette, pushStartTime, pushStopTime, this.Roulette.ChipAnimator.Groups[i]));
                }
            }

            // The extra second covers the bank push itself, so StopTime falls when the last push
            // ends.
            bankPushDelay += 1f;
            this.StopTime = this.StartTime + bankPushDelay;
            this.m_IsWin = (payoutsByPlayer.ContainsKey(Account.instance.ID) && payoutsByPlayer[Account.instance.ID] > 0.0);
            // Total bets are refreshed once the winner payouts are over, counted from StartTime +
            // 1 rather than from after the lose move.
            this.m_SubState.Add(new PayoutState.CheckTotalBetState(this.Roulette, this.StartTime + maxDelay + winPayoutsDuration, this.StopTime, this.Players, this.Bets));

            // The weight starts moving 0.75 s into the phase. Its cell highlight stops when the
            // losing chips start to move, or 0.5 s before the end if there are no groups.
            this.m_WeightState.Add(
                new PayoutState.WeightAnimationState(
                    this.Roulette,
                    this.StartTime + weightStartDelay,
                    this.StopTime,
                    this.m_WeightHeight,
                    this.Roulette.Weight,
                    this.Roulette.ChipAnimator.Groups.Count == 0 ? this.StopTime - repeatBetsTime : bankMoveStartTime));

            // Both pools use the same StartTime, so every queued step runs on absolute times from
            // one clock.
            this.m_SubState.Start(this.StartTime);
            this.m_WeightState.Start(this.StartTime);

            if (this.Bets != null)
            {
                if (value > 0.0)
                {
                    // Shows the local account's total payout, which is the sum of Payout and not
                    // net profit.
                    this.Roulette.GUIInfoBar.EnableWinPanel(value);
                }

                // Adds a dealer chat line for each player at the table with a positive total
                // payout, formatted as currency.
                foreach (KeyValuePair<ulong, double> keyValuePair in payoutsByPlayer)
                {
                    PlayerRoulette playerRouletteAnim = this.Roulette.GetPlayerByID(keyValuePair.Key) as PlayerRoulette;

                    if (playerRouletteAnim != null && keyValuePair.Value > 0.0)
                    {
                        ChatText chatText = new ChatText();

                        chatText.Text = Language.Format(
                            "HISTORY_PLAYERS_WIN",

                            new object[]
                            {
                                playerRouletteAnim.Info.Nick,
                                keyValuePair.Value.ToString("C", Utility.CurrencyFormatInfo)
                            });

                        chatText.Nick = Language.Get("DEALER", false, null);
                        this.Roulette.AddChatText(chatText, false);
                    }
                }

                // Sent when the viewer had bets, or is spectating a round with bets, and none of
                // them paid out.
                if (isBetExist && !isActualPlayerWins)
                {
                    this.Roulette.SendDealerMessage("NoWin");
                }
            }

            // Reports the final StopTime to the caller.
            if (this.m_SetPayoutTime != null)
            {
                this.m_SetPayoutTime(this.StopTime);
            }
        }

        /// <summary>
        /// Unsubscribing with a new delegate works because delegates compare equal by target and
        /// method.
        /// </summary>
        public void Stop()
        {
            this.Roulette.GUICamera.FinishChangeView -= new Action<System.Enum>(this.TakeScreenshotIfRequired);

            // While the roulette is closing, nothing is stopped or reset and no benefit or winner
            // checks run.
            if (!this.Roulette.Closing)
            {
                // StopCurrent ends the running step early, so Stop also works as a way to skip the
                // rest of the phase.
                this.m_SubState.StopCurrent();
                this.m_WeightState.StopCurrent();
                // Puts the weight back directly, in case its animation was cut before its return
                // move.
                this.Roulette.Weight.transform.position = this.Roulette.Weight.GetDefaultPos();

                if (!this.Roulette.IsTournament)
                {
                    foreach (PlayerInfo playerInfo in Players)
                    {
                        this.Roulette.CheckBenefits(playerInfo, this.Bets);
                    }
                }

                // In tournaments only the winner check runs here, and only while the game is still
                // going.
                if (this.Roulette.IsTournament && !this.Roulette.GameOver)
                {
                    this.Roulette.CheckWinner();
                }
            }
        }

        public void Update(float _Time)
        {
            this.m_SubState.Update(_Time);
            this.m_WeightState.Update(_Time);
        }

        /// <summary>
        /// Called when a camera view change finishes. Winning rounds take their screenshot in
        /// PushChipsCascadeState instead, while the chips fly to the tray.
        /// </summary>
        private void TakeScreenshotIfRequired(System.Enum _Mode)
        {
            if (!this.m_IsWin)
            {
                this.Roulette.TakeScreenshotIfRequired();
            }
        }

        /// <summary>
        /// Net win of one player. Each winning bet adds Payout minus Amount, truncated to long. For
        /// example, payout 36 on amount 1 adds 35. It returns 0 for null bets or player.
        /// </summary>
        private static long CalcWinAmount(PlayerInfo _Player, RouletteBetInfo[] _Bets)
        {
            long winAmount = 0L;

            if (_Bets == null || (_Player == null))
            {
                return winAmount;
            }

            foreach (RouletteBetInfo rouletteBetInfo in _Bets)
            {
                if (rouletteBetInfo.PlayerID == _Player.ID && rouletteBetInfo.Payout > 0.0)
                {
                    winAmount += (long)(rouletteBetInfo.Payout - rouletteBetInfo.Amount);
                }
            }

            return winAmount;
        }

        /// <summary>
        /// Stake that the player keeps: the sum of Amount over the player's winning bets. For
        /// example, a winning bet of 10 and a losing bet of 5 give 10. Null input gives 0.
        /// </summary>
        private static long CalcWinBet(PlayerInfo _Player, RouletteBetInfo[] _Bets)
        {
            long winBet = 0L;

            if (_Bets == null || _Player == null)
            {
                return winBet;
            }

            foreach (RouletteBetInfo rouletteBetInfo in _Bets)
            {
                if (rouletteBetInfo.PlayerID == _Player.ID)
                {
                    winBet += (rouletteBetInfo.Payout > 0.0) ? (long)rouletteBetInfo.Amount : 0L;
                }
            }

            return winBet;
        }

        /// <summary>
        /// Moves the weight marker from its default spot, through an optional announcement spot,
        /// onto the result cell and back, and blinks the result's cells meanwhile. m_CurrTrack
        /// moves forward only: ANONCE, then RESULT, then DEFAULT.
        /// </summary>
        private class WeightAnimationState : IState
        {
            public const float STAY_ANONCE_TIME = 0.5f;

            public const float STAY_RESULT_TIME = 0.75f;

            public const float MOVE_TIME = 0.5f;

            private float m_Height;

            /// <summary>
            /// True when the announcement stop is used: non-American tables with table voice on,
            /// outside tournaments.
            /// </summary>
            private bool m_AnonceTrack;

            private Vector3 m_AnoncePos;

            private Vector3 m_ResultPos;

            private Weight m_Weight;

            private PayoutState.WeightAnimationState.TrackMap m_CurrTrack;

            /// <summary>
            /// Absolute time at which the blinking cell highlight must be gone.
            /// </summary>
            private float m_StopSpellTime;

            /// <summary>
            /// Time the blinking began. Zero means it has not begun, so a start at exactly time 0
            /// would not count as started.
            /// </summary>
            private float m_StartSpellCellsTime;

            private const float SPELL_BLINK_RATE = 0.2f;

            private const int BLINK_NUM = 3;

            public WeightAnimationState(Roulette _Roulette, float _StartTime, float _StopTime, float _Height, Weight _Weight, float _StopSpellTime)
            {
                this.StartTime = _StartTime;
                this.StopTime = _StopTime;
                this.Roulette = _Roulette;
                this.m_Height = _Height;
                this.m_Weight = _Weight;
                this.IsPlaying = false;
                this.m_StopSpellTime = _StopSpellTime;
            }

            public bool IsInited { get; set; }

            public float StartTime { get; private set; }

            public float StopTime { get; private set; }

            public Roulette Roulette { get; private set; }

            private bool IsPlaying { get; set; }

            public void Start()
            {
                // Decided in Start rather than in the constructor, so it reads the table and voice
                // settings current when the step begins.
                this.m_AnonceTrack = ((this.Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American && this.Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.VOICE_LESS && !this.Roulette.IsTournament);

                if (this.m_AnonceTrack)
                {
                    this.m_CurrTrack = PayoutState.WeightAnimationState.TrackMap.ANONCE;
                    // The announcement track is indexed by the result value.
                    this.m_AnoncePos = this.Roulette.AnonceTrackList[this.Roulette.Result].gameObject.transform.position;
                }
                else
                {
                    this.m_CurrTrack = PayoutState.WeightAnimationState.TrackMap.RESULT;
                }

                // The result position is the top of the winning cell's tap view, raised by
                // m_Height.
                this.m_ResultPos = this.Roulette.FindCellByTypes(new CellType[]
                {
                    this.Roulette.Result
                }).m_TapView.transform.position + new Vector3(0f, this.m_Height, 0f);
            }

            public void Stop()
            {
                this.m_Weight.transform.position = this.m_Weight.GetDefaultPos();
                this.Roulette.Tablo.ResetActiveCells();
            }

            /// <summary>
            /// Only the current track moves the weight. The spell highlight is updated every frame
            /// regardless.
            /// </summary>
            public void Update(float _Time)
            {
                switch (this.m_CurrTrack)
                {
                    case PayoutState.WeightAnimationState.TrackMap.ANONCE:
                        this.AnonceUpdate(_Time);
                        break;
                    case PayoutState.WeightAnimationState.TrackMap.RESULT:
                        this.ResultUpdate(_Time);
                        break;
                    case PayoutState.WeightAnimationState.TrackMap.DEFAULT:
                        this.DefaultUpdate(_Time);
                        break;
                }

                this.SpellUpdate(_Time);
            }

            private void SpellUpdate(float _Time)
            {
                // Runs the fade-out only after blinking has started and within 0.2 s of
                // m_StopSpellTime. The blink branch below handles the time before that window.
                if (!Mathf.Approximately(this.m_StartSpellCellsTime, 0f) && _Time >= this.m_StopSpellTime - SPELL_BLINK_RATE)
                {
                    // Falls from 1 to 0 across the last 0.2 s and goes negative afterwards. For
                    // example, 0.05 s before the stop time it gives 0.25.
                    float fadePhase = (this.m_StopSpellTime - _Time) / SPELL_BLINK_RATE;

                    // Only an exact zero resets the cells; other values, negative ones included,
                    // are passed on as a highlight strength.
                    if (fadePhase == 0f)
                    {
                        this.Roulette.Tablo.ResetActiveCells();
                    }
                    else
                    {
                        this.Roulette.Tablo.SpellChancesAndSingleCellWithType(this.Roulette.Result, fadePhase);
                    }
                }
                else if (!Mathf.Approximately(this.m_StartSpellCellsTime, 0f))
                {
                    // Number of full 0.4 s on-off cycles since blinking began.
                    float blinkCycles = (_Time - this.m_StartSpellCellsTime) / (SPELL_BLINK_RATE * 2f);
                    float cycleTime = Mathf.Repeat(_Time - this.m_StartSpellCellsTime, SPELL_BLINK_RATE * 2f);
                    float t = cycleTime / SPELL_BLINK_RATE;
                    // Turns the 0–2 ramp into a triangle wave. For example, 0.3 s into a cycle
                    // gives 1.5, which becomes 0.5.
                    t = ((t > 1f) ? (2f - t) : t);

                    // After 2.5 cycles (1 s) the highlight stays full on.
                    if (blinkCycles >= 2.5f)
                    {
                        t = 1f;
                    }

                    this.Roulette.Tablo.SpellChancesAndSingleCellWithType(this.Roulette.Result, t);
                }

            }

            /// <summary>
            /// Moves the weight from its default spot to the announcement spot during the first 0.5
            /// s after StartTime.
            /// </summary>
            private void AnonceUpdate(float _Time)
            {
                float startTime = this.StartTime;
                float stopTime = startTime + WeightAnimationState.STAY_ANONCE_TIME;
                // The stop time is always 0.5 s after the start, so the fallback for equal times
                // never applies here.
                float phase = (stopTime != startTime) ? ((_Time - startTime) / (stopTime - startTime)) : 1f;
                this.UpdateWeight(phase, this.m_Weight.GetDefaultPos(), this.m_AnoncePos);

                // Plays a sound on arrival. While the track is still ANONCE it is always the empty
                // sound.
                if (phase >= 1f)
                {
                    if (this.m_CurrTrack == PayoutState.WeightAnimationState.TrackMap.ANONCE)
                    {
                        this.PLaySound();
                    }

                    this.m_CurrTrack = PayoutState.WeightAnimationState.TrackMap.RESULT;
                }
            }

            /// <summary>
            /// On the announcement track the move to the result starts 1 s after StartTime, so the
            /// weight waits 0.5 s at the announcement spot. Vector3.Lerp clamps the negative phase,
            /// so it stays put meanwhile.
            /// </summary>
            private void ResultUpdate(float _Time)
            {
                float startTime = this.m_AnonceTrack ? (this.StartTime + WeightAnimationState.STAY_ANONCE_TIME + WeightAnimationState.STAY_ANONCE_TIME) : this.StartTime;
                float stopTime = startTime + WeightAnimationState.STAY_ANONCE_TIME;
                float phase = (stopTime != startTime) ? ((_Time - startTime) / (stopTime - startTime)) : 1f;
                // Starts from wherever the previous track left the weight.
                Vector3 from = this.m_AnonceTrack ? this.m_AnoncePos : this.m_Weight.GetDefaultPos();
                this.UpdateWeight(phase, from, this.m_ResultPos);

                // On arrival the track turns to DEFAULT, the highlighted cells are cleared, and
                // blinking starts once.
                if (phase >= 1f)
                {
                    if (this.m_CurrTrack == PayoutState.WeightAnimationState.TrackMap.RESULT)
                    {
                        this.PLaySound();
                    }

                    this.m_CurrTrack = PayoutState.WeightAnimationState.TrackMap.DEFAULT;
                    Roulette.Tablo.ResetActiveCells();

                    if (Mathf.Approximately(0, m_StartSpellCellsTime))
                    {
                        m_StartSpellCellsTime = _Time;
                    }
                }
            }

            /// <summary>
            /// Returns the weight to its default spot during the last 0.5 s before StopTime. Before
            /// that the negative phase holds it on the result cell.
            /// </summary>
            private void DefaultUpdate(float _Time)
            {
                float startTime = this.StopTime - WeightAnimationState.STAY_ANONCE_TIME;
                float stopTime = this.StopTime;
                float phase = (stopTime != startTime) ? ((_Time - startTime) / (stopTime - startTime)) : 1f;
                this.UpdateWeight(phase, this.m_ResultPos, this.m_Weight.GetDefaultPos());

                // IsPlaying makes the landing sound play once, even though DEFAULT keeps being
                // updated after arrival.
                if (phase >= 1f && !this.IsPlaying)
                {
                    this.PLaySound();
                    this.IsPlaying = true;
                }
            }

            /// <summary>
            /// Caps the phase at 1 so the weight cannot pass the target. A negative phase is
            /// clamped by Vector3.Lerp.
            /// </summary>
            private void UpdateWeight(float _Phase, Vector3 _From, Vector3 _To)
            {
                if (_Phase > 1f)
                {
                    _Phase = 1f;
                }

                this.m_Weight.transform.position = Vector3.Lerp(_From, _To, _Phase);
            }

            /// <summary>
            /// Plays the "Weight" sound only when the result cell has chips and the weight is on
            /// the RESULT track; every other landing plays "WeightEmpty".
            /// </summary>
            private void PLaySound()
            {
                Cell cell = this.Roulette.FindCellByTypes(new CellType[]
                {
                    this.Roulette.Result
                });

                if (cell.Chips.Count > 0 && this.m_CurrTrack == PayoutState.WeightAnimationState.TrackMap.RESULT)
                {
                    this.Roulette.SoundStore.PlaySfx2D("Weight");
                }
                else
                {
                    this.Roulette.SoundStore.PlaySfx2D("WeightEmpty");
                }
            }

            private enum TrackMap
            {
                ANONCE,
                RESULT,
                DEFAULT
            }
        }

        /// <summary>
        /// Zero-length-work step: its only effect is in Start, which refreshes each present
        /// player's total bet to their winning stake.
        /// </summary>
        private class CheckTotalBetState : IState
        {
            public CheckTotalBetState(Roulette _Roulette, float _StartTime, float _StopTime, PlayerInfo[] _Players, RouletteBetInfo[] _Bets)
            {
                StartTime = _StartTime;
                StopTime = _StopTime;
                this.Roulette = _Roulette;
                this.Players = _Players;
                this.Bets = _Bets;
            }

            public bool IsInited { get; set; }

            public float StartTime { get; private set; }

            public float StopTime { get; private set; }

            public Roulette Roulette { get; private set; }

            public PlayerInfo[] Players { get; private set; }

            public RouletteBetInfo[] Bets { get; private set; }

            public void Start()
            {
                // Hides open dialogs and starts the delayed game events when the winner payouts
                // finish.
                DialogManager.instance.Hide();
                EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);

                foreach (PlayerInfo playerInfo in this.Players)
                {
                    PlayerRoulette playerRoulette = this.Roulette.GetPlayerByID<PlayerRoulette>(playerInfo.ID);

                    if (playerRoulette != null)
                    {
                        // GetPlayerByID returns null for players without a seat view, and those
                        // are skipped.
                        playerRoulette.UpdateTotalBet(CalcWinBet(playerInfo, this.Bets));
                    }
                }
            }

            public void Stop()
            {
            }

            public void Update(float _Time)
            {
            }
        }

        /// <summary>
        /// Pays one owner's group. It fetches win chips from the bank, moves them onto the owner's
        /// tray, marks the owner as winner and updates their last win. The constructor computes the
        /// step's length, so PayoutState can put the next winner right after this one.
        /// </summary>
        private class PayoutWinChips : IState
        {
            /// <summary>
            /// Chip types created as win chips for this owner, after clamping.
            /// </summary>
            private List<ChipType> m_WinChipsTypeList;

            private StatesPool m_SubState = new StatesPool();

            /// <summary>
            /// WinCell per betting cell, keyed by the cell's Hash.
            /// </summary>
            private Hashtable m_WinCells = new Hashtable();

            private RouletteBetInfo[] m_Bets;

            public float StartTime { get; private set; }

            public float StopTime { get; private set; }

            public Roulette Roulette { get; private set; }

            private ChipAnimator.Group Group { get; set; }

            private bool IsPlaying { get; set; }

            private PlayerInfo m_ActualPlayerInfo;

            public bool IsInited { get; set; }

            /// <summary>
            /// Limit on stacks of win chips shown for the local account's own payout.
            /// </summary>
            private const int MAX_STACKSNUM_FOR_WIN_CHIPS = 10;

            /// <summary>
            /// Time kept at the end of the step after the chips have reached the tray.
            /// </summary>
            public const float FINISH_PAYOUT_DELAY = 1f;

            private const float TIME_TO_MOVE_TO_TRAY = 1.5f;

            /// <summary>
            /// _StopTimeRef gives the caller the absolute stop time right away. This works only
            /// because the chip lists are built in the constructor and not in Start.
            /// </summary>
            public PayoutWinChips(Roulette _Roulette, float _StartTime, RouletteBetInfo[] _Bets, ChipAnimator.Group _Group, PlayerInfo _ActualPlayerInfo, out float _StopTimeRef)
            {
                StartTime = _StartTime;
                m_Bets = _Bets;
                m_ActualPlayerInfo = _ActualPlayerInfo;
                Group = _Group;
                Roulette = _Roulette;
                IsPlaying = false;
                InitChipsCollections();
                // For example, a local-account payout in 3 stacks lasts 1.5 + 0.5 × 3 + 1 = 4 s;
                // any other owner always counts as one stack, so 3 s.
                StopTime = StartTime + CalcPayoutDuration();
                _StopTimeRef = StopTime;
            }

            private float m_SpellWinnerTime = -1f;
            private float m_UpdateWinMoneyTime = -1f;

            /// <summary>
            /// Removes the original bet chips from the group's stacks, adds the new win chips, then
            /// schedules the bank fetch, the tournament payout and the tray push.
            /// </summary>
            public void Start()
            {
                foreach (WinCell winCell in m_WinCells.Values)
                {
                    // Splits the whole-second part of the step's length over the cell's queued
                    // chips, then halves it. An empty queue gives 0.
                    winCell.ChipStackSpeed = (winCell.m_WinChips.Count != 0) ? (Mathf.Floor(StopTime - StartTime) / winCell.m_WinChips.Count) : 0f;
                    winCell.ChipStackSpeed *= 0.5f;
                    winCell.PrevTime = StartTime;

                    foreach (ChipAnimator.Stack stack in Group.Stacks.Values)
                    {
                        List<Chip> chipsToRemove = new List<Chip>();

                        foreach (Chip chip in stack.Chips)
                        {
                            // Bet chips on winning cells are taken out of the animator stacks, so
                            // the later bank fetch and tray push only move the new win chips.
                            if (chip != null && chip.Cell != null && winCell.m_StayChips.Contains(chip))
                            {
                                chipsToRemove.Add(chip);
                            }
                        }

                        foreach (Chip chip in chipsToRemove)
                        {
                            if (chip != null)
                            {
                                stack.Chips.Remove(chip);
                            }
                        }

                        // A stack left empty is cleared so it no longer takes part in group
                        // animation.
                        if (stack.Chips.Count == 0)
                        {
                            stack.Clear();
                        }
                    }
                }

                int chipPositionInStackAni = 0;

                // Creates one new chip per clamped type, owned by the group's owner, and links it
                // into the group.
                foreach (var chipType in m_WinChipsTypeList)
                {
                    Chip ani = Roulette.ChipStore.CreateChip(Group.Owner, chipType);
                    Group.Link(Roulette, Roulette.ChipAnimator, ani.Cost, ani, true);
                    chipPositionInStackAni++;
                }

                // The first 1.5 s fetch the chips from the bank; the push to the tray then runs
                // until 1 s before StopTime.
                float to = StartTime + TIME_TO_MOVE_TO_TRAY;
                float subEndTime = to;
                float winTime = StopTime - FINISH_PAYOUT_DELAY;

                m_SubState.Add(new PayoutState.PayoutSubState(Roulette, StartTime, to, Group, false, delegate (ChipAnimator.Group _Group)
                {
                    _Group.GetChipsFromBank();
                }));

                if (Roulette.IsTournament)
                {
                    // Zero-length step. Its work happens in its Stop, which runs as soon as the
                    // pool passes this time.
                    m_SubState.Add(new PayoutState.PayoutToPlayerState(Roulette, to, to, m_Bets, m_ActualPlayerInfo));
                }

                m_SubState.Add(new PayoutState.PushChipsCascadeState(Roulette, subEndTime, winTime, Group));

                m_SpellWinnerTime = subEndTime;
                const float updateMoneyTimeOffset = 0.2f;
                // The last win is updated 20% into the tray push. For example, with StartTime 5
                // and StopTime 9 the push runs 6.5–8 and the update fires at 6.8.
                m_UpdateWinMoneyTime = subEndTime + updateMoneyTimeOffset * (winTime - subEndTime);

                m_SubState.Start(StartTime);
            }

            /// <summary>
            /// Running Update at StopTime first fires any one-shot winner or money update still
            /// pending, so they happen even when the step is cut short.
            /// </summary>
            public void Stop()
            {
                Update(StopTime);
                m_SubState.StopCurrent();
            }

            public void Update(float _Time)
            {
                m_SubState.Update(_Time);
                // -1 marks a one-shot event as unset or already fired.
                if (m_SpellWinnerTime != -1 && _Time >= m_SpellWinnerTime)
                {
                    Roulette.GUIPlayersAnim.SetWinner(Group.Owner);
                    m_SpellWinnerTime = -1;
                }

                if (m_UpdateWinMoneyTime != -1 && _Time > m_UpdateWinMoneyTime)
                {
                    Roulette.CheckLastWin(Group.Owner.Info, Group.Wins);
                    m_UpdateWinMoneyTime = -1;
                }
            }

            /// <summary>
            /// Groups this owner's chips by cell, then turns each chip's profit into whole win
            /// chips of the same type and clamps the list for display.
            /// </summary>
            private void InitChipsCollections()
            {
                foreach (ChipAnimator.Stack stack in Group.Stacks.Values)
                {
                    if (stack == null)
                    {
                        continue;
                    }

                    foreach (Chip chip in stack.Chips)
                    {
                        if (chip != null && chip.Cell != null)
                        {
                            // Cells are matched by Hash, so chips on the same cell share one
                            // WinCell that sums their profit.
                            if (!m_WinCells.ContainsKey(chip.Cell.Hash))
                            {
                                m_WinCells[chip.Cell.Hash] = new PayoutState.PayoutWinChips.WinCell
                                {
                                    TargetCell = (chip.Cell as Cell)
                                };
                            }

                            (m_WinCells[chip.Cell.Hash] as PayoutState.PayoutWinChips.WinCell).Profit += (chip.Wins - chip.Cost);
                            (m_WinCells[chip.Cell.Hash] as PayoutState.PayoutWinChips.WinCell).m_StayChips.Add(chip);
                        }
                    }
                }

                List<ChipType> chipsToAnim = new List<ChipType>();

                foreach (WinCell winCell in m_WinCells.Values)
                {
                    foreach (var chip in winCell.m_StayChips)
                    {
                        // Whole chips worth of profit at the bet chip's value, using integer
                        // division. For example, Wins 360 and Cost 10 give 35 chips of that chip's
                        // type.
                        long payoutNum = (chip.Wins - chip.Cost) / chip.Cost;

                        for (int i = 0; i < payoutNum; i++)
                        {
                            chipsToAnim.Add(chip.Type);
                        }
                    }
                }

                // The local account's own payout is limited by stack count; other owners' payouts
                // are changed to larger values and limited by chip count.
                if ((Group.Owner != null) && (Group.Owner.Info.ID == Account.instance.ID))
                {
                    chipsToAnim = Roulette.ChipAnimator.ClampChipsStackFast(chipsToAnim, MAX_STACKSNUM_FOR_WIN_CHIPS, true);

                    int stacksNum = Roulette.ChipAnimator.GetStackNumByTypes(chipsToAnim);
                    // If the clamped list still has more than 10 stacks, it is clamped again to
                    // fewer. For example, 13 stacks gives head 3 and a new limit of 7. A head of
                    // 10 or more is left alone.
                    int head = stacksNum - MAX_STACKSNUM_FOR_WIN_CHIPS;

                    if (head > 0 && head < MAX_STACKSNUM_FOR_WIN_CHIPS)
                    {
                        chipsToAnim = Roulette.ChipAnimator.ClampChipsStackFast(chipsToAnim, MAX_STACKSNUM_FOR_WIN_CHIPS - head, true);
                    }
                }
                else
                {
                    // Other owners' chips are changed to fewer, larger chips and then cut to at
                    // most 20.
                    chipsToAnim = ChipMath.ChangeDownChips(Roulette, chipsToAnim);

                    const int MaxChipsNum = 20;

                    if (chipsToAnim.Count > MaxChipsNum)
                    {
                        chipsToAnim.RemoveRange(MaxChipsNum, chipsToAnim.Count - MaxChipsNum);
                    }
                }

                m_WinChipsTypeList = chipsToAnim;
            }

            /// <summary>
            /// 1.5 s bank fetch, plus 0.5 s per stack of win chips, plus the 1 s finishing delay.
            /// </summary>
            private float CalcPayoutDuration()
            {
                float duration = TIME_TO_MOVE_TO_TRAY;

                List<List<ChipType>> chipsLists = Roulette.ChipAnimator.SeparateByStacks(m_WinChipsTypeList);
                int stackCount = (Group.Owner != null) && (Group.Owner.Info.ID == Account.instance.ID) ? chipsLists.Count : 1;

                duration += 0.5f * (float)stackCount;
                duration += FINISH_PAYOUT_DELAY;
                return duration;
            }

            /// <summary>
            /// Per-cell bookkeeping: the target cell, the summed profit, the bet chips that stay,
            /// and a queue with a timing speed set in Start.
            /// </summary>
            private class WinCell
            {
                public Cell TargetCell { get; set; }

                public float Profit;

                public float ChipStackSpeed;

                public float DeltaTime;

                public float PrevTime;

                public Queue<Chip> m_WinChips = new Queue<Chip>();

                public System.Collections.Generic.List<Chip> m_StayChips = new List<Chip>();
            }
        }

        /// <summary>
        /// Flies every chip of one group to its target: the owner's chip tray, or the lose bank
        /// when the group has no owner. Each chip is removed once it lands, and the group is
        /// cleared on finish.
        /// </summary>
        private class PushChipsCascadeState : IState
        {
            /// <summary>
            /// Makes Finish run its work once, whether it is reached from Update, from Stop or
            /// because the owner left.
            /// </summary>
            private bool m_Done;

            public PushChipsCascadeState(Roulette _Roulette, float _StartTime, float _StopTime, ChipAnimator.Group _Group)
            {
                this.Roulette = _Roulette;
                StartTime = _StartTime;
                StopTime = _StopTime;
                Group = _Group;
            }

            public bool IsInited { get; set; }

            public float StartTime { get; private set; }

            public float StopTime { get; private set; }

            private Roulette Roulette { get; set; }

            private ChipAnimator.Group Group { get; set; }

            private List<Chip> m_AnimChips = new List<Chip>();

            public const float ONE_STACK_ANIMATION_TIME_FULL = 0.5f;

            private List<List<Chip>> m_Stacks = new List<List<Chip>>();

            /// <summary>
            /// Frame in which a screenshot was taken; Update skips that frame so the chips are
            /// captured still in place.
            /// </summary>
            private int m_ScreenshotFrame = -1;

            /// <summary>
            /// Records every chip's current position as its flight start. The chips are then split
            /// into stacks and ordered for the cascade.
            /// </summary>
            public void Start()
            {
                foreach (ChipAnimator.Stack stack in Group.Stacks.Values)
                {
                    foreach (Chip chip in stack.Chips)
                    {
                        if (chip == null)
                        {
                            continue;
                        }

                        m_AnimChips.Add(chip);
                        chip.Source = chip.transform.position;
                    }
                }

                // Only the local account's chips fly stack by stack; any other group flies as one
                // list.
                if (Group.Owner != null && Group.Owner.Info.ID == Account.instance.ID)
                {
                    m_Stacks = Roulette.ChipAnimator.SeparateByStacks(m_AnimChips);
                }
                else
                {
                    m_Stacks = new List<List<Chip>>();
                    m_Stacks.Add(m_AnimChips);
                }

                foreach (List<Chip> stack in m_Stacks)
                {
                    // The highest chip in each stack is sorted first, so chips leave from the top
                    // down.
                    stack.Sort(CompareChips);
                }

                if (Group.Owner != null && !Group.Owner.Leave && !Roulette.IsTournament)
                {
                    Roulette.GUIPlayersAnim.SetDisplayMoneyMode(Group.Owner.Info.ID, GUIPlayerView.CurrentDisplayMoneyMode.LastWin);
                    Roulette.GUIPlayersAnim.SetDisplayMoneyStartPoint(Group.Owner.Info.ID, 0);
                }

                // Screenshots the local account's own win just before the chips start moving.
                if (Group.Owner != null && !Group.Owner.Leave && Group.Owner.Info.IsAccount && Group.Wins > 0L)
                {
                    Roulette.TakeScreenshotIfRequired();
                    m_ScreenshotFrame = Time.frameCount;
                }
            }

            /// <summary>
            /// Descending by height: a lower _X gives 1 and sorts after _Y. Null chips or equal
            /// heights compare as equal.
            /// </summary>
            private int CompareChips(Chip _X, Chip _Y)
            {
                if (_X == null || _Y == null || _X.transform.position.y == _Y.transform.position.y)
                {
                    return 0;
                }

                return (_X.transform.position.y < _Y.transform.position.y) ? 1 : -1;
            }

            public void Stop()
            {
                Update(StopTime);
                Finish();
            }

            public void Update(float _Time)
            {
                // On the screenshot frame nothing moves, and Finish is not checked either.
                if (Time.frameCount == m_ScreenshotFrame)
                {
                    return;
                }

                if (m_Done)
                {
                    return;
                }

                // If the owner has left, the group is cleared at once and no chips fly.
                if (Group.Owner != null && Group.Owner.Leave)
                {
                    Finish();
                    return;
                }

                // Progress through the whole step, used only to decide when to finish.
                float totalPhase = Mathf.Approximately(0f, StopTime - StartTime) ? 1f : (_Time - StartTime) / (StopTime - StartTime);
                int stackIndex = -1;
                float deltaTime = 0;

                foreach (List<Chip> stack in m_Stacks)
                {
                    stackIndex++;
                    // Each stack gets 0.025 s per chip, one stack after another. A single list
                    // always gets 0.5 s, as if it held 20 chips.
                    float stackSlotTime = 0.025f * (float)((m_Stacks.Count == 1) ? 20 : stack.Count);
                    float stackStartTime = StartTime + deltaTime;
                    deltaTime += stackSlotTime;
                    const float pixelMaxSpeed = 5;
                    // Later stacks get a flight share up to 0.2 larger, so they fly more slowly
                    // within their slot.
                    float stackOffset = m_Stacks.Count > 1 ? (float)stackIndex / (float)(m_Stacks.Count - 1) : 0;
                    stackOffset *= 0.2f;
                    float maxFlightShare = 0.35f + stackOffset;
                    const float speed0 = 0.1f;
                    float minFlightShare = speed0 + stackOffset;

                    for (int j = 0; j < stack.Count; j++)
                    {
                        Chip chip = stack[j];

                        if (chip == null)
                        {
                            continue;
                        }

                        Vector3 target = GetTarget(chip);
                        // The flight share grows with distance. It goes from minFlightShare at
                        // distance 0 to maxFlightShare at distance 5. For example, with one list,
                        // distance 2.5 gives 0.1 + 0.5 × 0.25 = 0.225, so 0.1125 s of a 0.5 s
                        // slot.
                        float flightShare = minFlightShare + (chip.Source - target).magnitude / pixelMaxSpeed * (maxFlightShare - minFlightShare);
                        float flightTime = flightShare * stackSlotTime;
                        // The rest of the slot spaces the chips' departures. In the example above,
                        // 10 chips leave about 0.039 s apart.
                        float chipInterval = (stackSlotTime - flightTime) / (float)stack.Count;
                        float chipStartTime = stackStartTime + (float)j * chipInterval;
                        float chipStopTime = chipStartTime + flightTime;
                        float chipPhase = Mathf.Approximately(0f, chipStopTime - chipStartTime) ? 1f : (_Time - chipStartTime) / (chipStopTime - chipStartTime);

                        // A hidden chip is shown the first time its flight begins, and it is taken
                        // out of the group's active stacks.
                        if (chipPhase > 0f && chip.Invisible)
                        {
                            chip.Enable(true);
                            chip.LabelDisabled = false;
                            chip.Invisible = false;
                            Group.RemoveChipFromActiveChipStacks();
                        }

                        // Chips whose flight has not started are left alone; chips past their
                        // flight are held at the target.
                        chipPhase = Mathf.Clamp01(chipPhase);
                        if (chipPhase > 0f)
                        {
                            UpdateChip(chip, chipPhase, target);
                        }
                    }
                }

                if (totalPhase >= 1f)
                {
                    Finish();
                }
            }

            /// <summary>
            /// Sets the owner's shown last win to the group total if the owner is still present,
            /// then clears the group.
            /// </summary>
            private void Finish()
            {
                if (!m_Done)
                {
                    if (Group.Owner != null && !Group.Owner.Leave)
                    {
                        Roulette.CheckLastWin(Group.Owner.Info, Group.Wins);
                    }

                    Group.Clear();
                    m_Done = true;
                }
            }

            /// <summary>
            /// On landing, it plays the place sound, adds the chip's owner and type to the owner's
            /// tray if there is one, and removes the flying chip.
            /// </summary>
            private void UpdateChip(Chip _Chip, float _Phase, Vector3 _Target)
            {
                if (_Chip == null)
                {
                    return;
                }

                _Chip.transform.position = Vector3.Lerp(_Chip.Source, _Target, _Phase);

                if (_Phase >= 1f)
                {
                    Roulette.PlayPlaceNextChipSfx();
                    GUIChipTray guichipTray = null;

                    if (Roulette.GUIPlayersAnim.GetChipTray(Group.Owner, ref guichipTray) && (guichipTray != null))
                    {
                        guichipTray.AddChipInTheEnd(_Chip.Owner, _Chip.Type, true);
                    }

                    _Chip.Remove();
                }
            }

            /// <summary>
            /// A missing tray sends owned chips to Vector3.zero.
            /// </summary>
            private Vector3 GetTarget(Chip _Chip)
            {
                if (!BankChips())
                {
                    GUIChipTray guichipTray = null;

                    if (!Roulette.GUIPlayersAnim.GetChipTray(Group.Owner, ref guichipTray))
                    {
                        return Vector3.zero;
                    }

                    if (guichipTray == null)
                    {
                        return Vector3.zero;
                    }

                    return guichipTray.GetInputPos(Group.Owner);
                }
                else
                {
                    // Bank chips aim at their slot in the lose bank, raised by the 0.7 value.
                    return (Roulette.ChipAnimator.GetChipPosInLoseBank(_Chip) + Vector3.up * moveChipsInBankTime);
                }
            }

            private bool BankChips()
            {
                return Group.Owner == null;
            }
        }

        /// <summary>
        /// Moves a group's chips from their recorded source positions by driving Group.Update with
        /// a normalised time. It runs a delegate first, fades chips of players who left, and can
        /// fade the whole animator.
        /// </summary>
        private class PayoutSubState : IState
        {
            public PayoutSubState(Roulette _Roulette, float _StartTime, float _StopTime, ChipAnimator.Group _Group, bool _FadeOut, System.Action<ChipAnimator.Group> _Delegate)
            {
                StartTime = _StartTime;
                StopTime = _StopTime;
                Group = _Group;
                Roulette = _Roulette;
                IsPlaying = false;
                FadeOut = _FadeOut;
                m_GroupMoveMapDelegate = _Delegate;
            }

            public bool IsInited { get; set; }

            public float StartTime { get; private set; }

            public float StopTime { get; private set; }

            public Roulette Roulette { get; private set; }

            private ChipAnimator.Group Group { get; set; }

            private bool IsPlaying { get; set; }

            private bool FadeOut { get; set; }

            private System.Action<ChipAnimator.Group> m_GroupMoveMapDelegate;

            /// <summary>
            /// The delegate runs first, so the group has its move (lose-out or fetch-from-bank) set
            /// up before the chips are detached and placed.
            /// </summary>
            public void Start()
            {
                if (m_GroupMoveMapDelegate != null)
                {
                    m_GroupMoveMapDelegate(Group);
                }

                foreach (ChipAnimator.Stack stack in Group.Stacks.Values)
                {
                    foreach (Chip chip in stack.Chips)
                    {
                        if (chip.Cell != null)
                        {
                            // Detaches each chip from its betting cell so the cell no longer lists
                            // it.
                            chip.Cell.RemoveChip(chip);
                        }
                    }
                }

                // Puts every chip back at its recorded source, the start point of the group's
                // move.
                foreach (ChipAnimator.Stack stack in Group.Stacks.Values)
                {
                    foreach (Chip chip in stack.Chips)
                    {
                        if (chip != null)
                        {
                            chip.transform.position = chip.Source;
                        }
                    }
                }
            }

            /// <summary>
            /// Finishes the group even if the time never reached 1. Groups of departed owners are
            /// cleared, and with FadeOut the whole animator is faded and cleared.
            /// </summary>
            public void Stop()
            {
                Group.Finish();

                if (Group.Owner != null && Group.Owner.Leave)
                {
                    Group.Clear();
                }

                if (FadeOut)
                {
                    Roulette.ChipAnimator.FadeOut(1f);
                    Roulette.ChipAnimator.Clear();
                }
            }

            public void Update(float _Time)
            {
                // Once the group reports it is complete, later updates do nothing.
                if (Group.Complete)
                {
                    return;
                }

                // The divisor is capped at 0.7 s, so longer windows finish early. For example,
                // with a 1 s window, time is 0.5 at 0.35 s and reaches 1 at 0.7 s. Equal start and
                // stop times give 1 at once.
                float time = StopTime != StartTime ? ((_Time - StartTime) / Mathf.Clamp(StopTime - StartTime, 0.01f, moveChipsInBankTime)) : 1f;

                // Chips of a player who left fade out as the move goes on, with alpha set to 1
                // minus time.
                if (Group.PlayerLeave)
                {
                    foreach (ChipAnimator.Stack stack in Group.Stacks.Values)
                    {
                        foreach (Chip chip in stack.Chips)
                        {
                            Color color = chip.GetComponent<Renderer>().sharedMaterial.color;
                            chip.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, 1f - time);
                        }
                    }

                    if (time >= 1f)
                    {
                        Group.Finish();
                    }
                }

                // The remove sound plays once, on the first update: a single-chip sound for one
                // chip, another sound for more, none for zero.
                if (!IsPlaying)
                {
                    if (Group.ChipsQty == 1)
                    {
                        Roulette.PlayRemoveOneChipSfx();
                    }
                    else if (Group.ChipsQty > 1)
                    {
                        Roulette.PlayRemoveAllChipSfx();
                    }

                    IsPlaying = true;
                }

                Group.Update(time);

                // The square root makes the fade fast at first and slow at the end.
                if (FadeOut)
                {
                    Roulette.ChipAnimator.FadeOut(Mathf.Sqrt(time));
                }

                if (time >= 1f)
                {
                    Group.Finish();
                }
            }
        }

        /// <summary>
        /// Zero-length tournament step. Its Stop applies benefits and shows the local winner's net
        /// money change from CalcWinAmount.
        /// </summary>
        private class PayoutToPlayerState : IState
        {
            private RouletteBetInfo[] m_Bets;

            private PlayerInfo m_ActualPlayerInfo;

            public PayoutToPlayerState(Roulette _Roulette, float _StartTime, float _StopTime, RouletteBetInfo[] _Bets, PlayerInfo _ActualPlayerInfo)
            {
                StartTime = _StartTime;
                StopTime = _StopTime;
                Roulette = _Roulette;
                m_ActualPlayerInfo = _ActualPlayerInfo;
                m_Bets = _Bets;
            }

            public bool IsInited { get; set; }

            public float StartTime { get; private set; }

            public float StopTime { get; private set; }

            public Roulette Roulette { get; private set; }

            public void Start()
            {
            }

            /// <summary>
            /// All work is in Stop, which the pool calls when it passes this step's time.
            /// </summary>
            public void Stop()
            {
                Roulette.CheckBenefits(m_ActualPlayerInfo, m_Bets);

                if (Roulette.IsTournament)
                {
                    Roulette.GUIPlayersAnim.ShowMoneyChanged(m_ActualPlayerInfo, CalcWinAmount(m_ActualPlayerInfo, m_Bets));
                }
            }

            public void Update(float _Time)
            {
            }
        }
    }
}
