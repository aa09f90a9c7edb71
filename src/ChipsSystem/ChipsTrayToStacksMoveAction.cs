/*
 * Moves chips from a player's tray onto the chip stacks of bet cells as a timed game action. Start
 * groups the bets by stack, asks the tray which chips each amount needs, records each stack's size
 * before the move, and gives each stack a start delay by distance from the reference pivot,
 * farthest first. Unless the action is instant, a coroutine launches one MoveChip per chip. Each
 * MoveChip waits, removes its chip from the tray, eases it into the next slot above the old top,
 * adds it, and sorts the stack after the last chip. Stop, which Abort also calls, finishes
 * whatever is incomplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChipsSystem
{
    public class ChipsTrayToStacksMoveAction : GameActions.GameActionExtended
    {
        /// <summary>
        /// Bookkeeping for one stack, shared by that stack's MoveChip coroutines and by Stop.
        /// </summary>
        private class StackInfo
        {
            /// <summary>
            /// The next launch slot. Each MoveChip increments it as it starts waiting.
            /// </summary>
            public int ChipIndex;
            /// <summary>
            /// The stack's count before this action; new chips go to slot OldSize plus their index.
            /// </summary>
            public int OldSize;
            public float Delay;
            public bool Sorted;

            public readonly List<ChipUtils.ChipDescr> ChipDescrs = new List<ChipUtils.ChipDescr>();
            public readonly List<Chip> Chips = new List<Chip>();
            /// <summary>
            /// Chips already handed to the stack. Stop checks this list so that no chip is added
            /// twice.
            /// </summary>
            public readonly List<Chip> AddedChips = new List<Chip>();
        }

        private readonly PlayerAvatar m_Player;
        private readonly PlayerTray m_Tray;
        private readonly IEnumerable<BetInfo> m_Bets;
        private readonly Func<bool> m_IsInstant;
        private readonly Vector2 m_ReferencePivot;
        private readonly float m_StackDelay;
        private readonly float m_ChipDelay;
        private readonly float m_ChipMoveDuration;
        private readonly EaseFunction m_EaseFunction;
        private readonly Action<Vector3, ChipsCountInfo> m_OnPlaySound;

        private readonly Dictionary<ChipStack, StackInfo> m_StackToInfo = new Dictionary<ChipStack, StackInfo>();
        private CoroutineTask m_Coroutine;
        private bool m_FirstChipStarted;
        /// <summary>
        /// Both totals are reported with the sound. Placed chips are counted once per bet, so a
        /// stack with two bets adds its count twice.
        /// </summary>
        private int m_TotalMovingChips;
        private int m_TotalPlacedChips;

        public ChipsTrayToStacksMoveAction(PlayerAvatar _Player, IEnumerable<BetInfo> _Bets, PlayerTray _Tray, Func<bool> _IsInstant,
                                           Vector2 _ReferencePivot, float _StackDelay, float _ChipDelay, float _ChipMoveDuration, EaseFunction _EaseFunction,
                                           Action<Vector3, ChipsCountInfo> _OnPlaySound)
        {
            m_Player = _Player;
            m_Bets = _Bets;
            m_Tray = _Tray;
            m_IsInstant = _IsInstant;

            m_ReferencePivot = _ReferencePivot;
            m_StackDelay = _StackDelay;
            m_ChipDelay = _ChipDelay;
            m_ChipMoveDuration = _ChipMoveDuration;
            m_EaseFunction = _EaseFunction;
            m_OnPlaySound = _OnPlaySound;
        }

        public override void Start()
        {
            bool isInstant = m_IsInstant != null && m_IsInstant();

            foreach (BetInfo bet in m_Bets)
            {
                ChipStack stack = bet.Cell.ChipStack;
                // Counted before any chip moves.
                m_TotalPlacedChips += stack.Count;
                if (!m_StackToInfo.ContainsKey(stack))
                {
                    m_StackToInfo[stack] = new StackInfo();
                }

                StackInfo stackInfo = m_StackToInfo[stack];
                // Two bets on the same stack append their chip lists one after the other.
                List<ChipUtils.ChipDescr> chipDescrs = m_Tray.GetChipDescrs(bet.Amount, m_Player, int.MaxValue);
                stackInfo.ChipDescrs.AddRange(chipDescrs);
                m_TotalMovingChips += chipDescrs.Count;
            }

            foreach (KeyValuePair<ChipStack, StackInfo> pair in m_StackToInfo)
            {
                // Recorded after all bets are read and before any chip is moved.
                pair.Value.OldSize = pair.Key.Count;
            }

            // сортируем в стек тарелок
            List<ChipStack> sortedByPlatesStacks = new List<ChipStack>(m_StackToInfo.Keys);
            // The comparison is reversed, so the farthest stack comes first. For example, stacks
            // at distances 3 and 1 get delays of 0 and m_StackDelay.
            sortedByPlatesStacks.Sort((ChipStack _Stack1, ChipStack _Stack2) =>
                                      {
                                          float dist1 = Vector2.Distance(m_ReferencePivot, new Vector2(_Stack1.Position.x, _Stack1.Position.z));
                                          float dist2 = Vector2.Distance(m_ReferencePivot, new Vector2(_Stack2.Position.x, _Stack2.Position.z));
                                          return dist2.CompareTo(dist1);
                                      });

            float delay = 0.0f;
            foreach (ChipStack stack in sortedByPlatesStacks)
            {
                m_StackToInfo[stack].Delay = delay;
                delay += m_StackDelay;
            }

            if (!isInstant && m_StackToInfo.Count >= 0)
            {
                m_Coroutine = StartCoroutine(Coroutine());
            }
            else
            {
                // Instant mode skips the animation and pops the action right away.
                Pop();
            }
        }

        public override void Stop()
        {
            base.Stop();

            // если действие остановлено, то просто выкладываем все фишки в стеки
            foreach (KeyValuePair<ChipStack, StackInfo> pair in m_StackToInfo)
            {
                StackInfo stackInfo = pair.Value;
                ChipStack stack = pair.Key;

                // выкладываем фишки, если нехватает
                for (int i = stackInfo.Chips.Count; i < stackInfo.ChipDescrs.Count; i++)
                {
                    Chip chip = m_Tray.RemoveChip(m_Player, stackInfo.ChipDescrs[i].ChipType, stackInfo.ChipDescrs[i].Cost);
                    stackInfo.Chips.Add(chip);
                }

                // добавляем все фишки, кроме добавленных
                List<Chip> chips = new List<Chip>();
                foreach (Chip chip in stackInfo.Chips)
                {
                    // Chips still in flight were removed from the tray but not yet added, so they
                    // are added here.
                    if (!stackInfo.AddedChips.Contains(chip))
                    {
                        chips.Add(chip);
                    }
                }

                if (chips.Count > 0)
                {
                    stack.AddChips(chips);
                }

                // сортируем
                if (!stackInfo.Sorted)
                {
                    // The Sorted flag keeps Exchange to at most one call per stack, whether it
                    // comes from here or from MoveChip.
                    stack.Exchange();
                    stackInfo.Sorted = true;
                }
            }
        }

        public override void Update()
        {
            // The action pops once its coroutine has finished, or when there is none.
            if (m_Coroutine == null || !m_Coroutine.IsRunning)
            {
                Pop();
            }
        }

        public override void Abort()
        {
            base.Abort();
            // An aborted action still places all of its chips.
            Stop();
        }

        private IEnumerator Coroutine()
        {
            List<CoroutineTask> coroutines = new List<CoroutineTask>();

            foreach (KeyValuePair<ChipStack, StackInfo> pair in m_StackToInfo)
            {
                foreach (ChipUtils.ChipDescr chipDescr in pair.Value.ChipDescrs)
                {
                    // Every chip is launched at once; the staggering comes from the wait at the
                    // start of MoveChip.
                    CoroutineTask coroutine = StartCoroutine(MoveChip(chipDescr, pair.Key, pair.Value));
                    coroutines.Add(coroutine);
                }
            }

            // Finishes only when every chip coroutine has stopped running.
            yield return new WaitWhile(() => coroutines.Any(_Coroutine => _Coroutine.IsRunning));
        }

        private IEnumerator MoveChip(ChipUtils.ChipDescr _ChipDescr, ChipStack _Stack, StackInfo _StackInfo)
        {
            // The nth chip of a stack waits n times m_ChipDelay plus the stack delay; for example,
            // index 2 with a chip delay of 0.1 and a stack delay of 0.3 waits 0.5 s.
            yield return new WaitForSeconds(_StackInfo.ChipIndex++ * m_ChipDelay + _StackInfo.Delay);

            bool firstChip = false;
            // Only the first chip to finish waiting, across all stacks, plays the sound after its
            // move.
            if (!m_FirstChipStarted)
            {
                m_FirstChipStarted = true;
                firstChip = true;
            }

            Chip chip = m_Tray.RemoveChip(m_Player, _ChipDescr.ChipType, _ChipDescr.Cost);
            chip.HasLabel = true;
            _StackInfo.Chips.Add(chip);
            // The index follows removal order; lastChip marks the removal of this stack's final
            // chip.
            int chipIndex = _StackInfo.Chips.Count - 1;
            bool lastChip = chipIndex == _StackInfo.ChipDescrs.Count - 1;

            Vector3 startPos = chip.Position;
            // The target slot sits above the old stack top, so chips that already existed are not
            // displaced.
            Vector3 endPos = _Stack.ChipPosition(_StackInfo.OldSize + chipIndex);

            Quaternion startRot = chip.Rotation;
            Quaternion endRot = _Stack.ChipRotation(_StackInfo.OldSize + chipIndex);

            float startScale = chip.Scale;
            float endScale = _Stack.ChipScale;

            // Waits for the eased move, which lasts m_ChipMoveDuration.
            yield return Coroutines.Update(_Phase =>
                                           {
                                               float currentPhase = m_EaseFunction.Get(_Phase);
                                               chip.transform.position = ChipUtils.GetChipPos(startPos, endPos, currentPhase);
                                               chip.transform.rotation = Quaternion.Lerp(startRot, endRot, currentPhase);
                                               float scale = Mathf.Lerp(startScale, endScale, currentPhase);
                                               chip.transform.localScale = new Vector3(scale, scale, scale);
                                           }, m_ChipMoveDuration, 0f);

            if (firstChip && m_OnPlaySound != null)
            {
                m_OnPlaySound(chip.Position, new ChipsCountInfo(m_TotalMovingChips, m_TotalPlacedChips));
            }

            _StackInfo.AddedChips.Add(chip);
            _Stack.AddChips(new List<Chip> {chip});

            if (lastChip)
            {
                // The last chip removed is sorted in here. Every move has the same duration, so it
                // is also the last chip to land.
                _Stack.Exchange();
                _StackInfo.Sorted = true;
            }
        }
    }
}
