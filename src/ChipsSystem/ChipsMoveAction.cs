/*
 * Start takes the chips out of every source before any animation, so the containers' counts change
 * at once. A coroutine then starts one flight per chip, each aimed at a slot counted on from the
 * target's size at Start. Update pops the action once that coroutine is absent or no longer
 * running. Chips reach the target in two ways: one by one as each flight lands, or, for those not
 * yet added, in a single AddChips from Finish. m_AddedChips keeps a chip from being added twice,
 * and Finish, reached from Stop or Abort, does its work at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChipsSystem
{
    /// <summary>
    /// Moves the player's chips for an amount from one chip container (a stack or the tray) to
    /// another: the chips leave the source at once and fly one after another to the next free
    /// slots of the target, where each is added as it lands. Stopping or aborting lands every chip
    /// still in flight at once; the target is sorted at the end.
    /// </summary>
    public class ChipsMoveAction : GameActions.GameActionExtended
    {
        /// <summary>
        /// Seconds each chip takes to fly from its source to its slot.
        /// </summary>
        private const float DEFAULT_CHIP_MOVE_DURATION = 0.25f;
        /// <summary>
        /// Seconds between the take-offs of consecutive chips of one source; e.g. the fourth chip
        /// (index 3) leaves 0.09 s after its source's delay.
        /// </summary>
        private const float DEFAULT_CHIP_DELAY = 0.03f;

        /// <summary>
        /// One source of chips with the delay its first chip waits.
        /// </summary>
        private class Source
        {
            public IChipContainer Container;
            public long Amount;
            public float Delay;
            /// <summary>
            /// Holds what Start actually removed; its count, not Amount, decides how many flights
            /// the source gets.
            /// </summary>
            public readonly List<Chip> Chips = new List<Chip>();
        }

        private readonly PlayerAvatar m_Player;
        private readonly IChipContainer m_To;
        private readonly Func<bool> m_IsInstant;
        private readonly float m_ChipMoveDuration;
        private readonly float m_ChipDelay;
        private readonly EaseFunction m_EaseFunction;
        private readonly Action m_OnStart;
        private readonly Action m_OnFinish;
        private readonly Action<Vector3, ChipsCountInfo> m_OnPlaySound;

        private readonly List<Source> m_Sources = new List<Source>();
        /// <summary>
        /// Chips already handed to the target, so Finish adds only the rest.
        /// </summary>
        private readonly List<Chip> m_AddedChips = new List<Chip>();
        private CoroutineTask m_Coroutine;
        private int m_TargetOldSize;
        /// <summary>
        /// Sum of chips removed from all sources; zero pops the action at once, and it is the hand
        /// count in the sound info.
        /// </summary>
        private int m_TotalMovingChips;
        private bool m_SoundPlayed;
        private bool m_Finished;

        public ChipsMoveAction(PlayerAvatar _Player, long _Amount, IChipContainer _From, IChipContainer _To, Func<bool> _IsInstant,
                               Action _OnStart, Action _OnFinish, Action<Vector3, ChipsCountInfo> _OnPlaySound)
            : this(_Player, _To, _IsInstant, DEFAULT_CHIP_MOVE_DURATION, DEFAULT_CHIP_DELAY, EaseFunction.Default, _OnStart, _OnFinish, _OnPlaySound)
        {
            AddSource(_From, _Amount, 0f);
        }

        protected ChipsMoveAction(PlayerAvatar _Player, IChipContainer _To, Func<bool> _IsInstant, float _ChipMoveDuration, float _ChipDelay,
                                  EaseFunction _EaseFunction, Action _OnStart, Action _OnFinish, Action<Vector3, ChipsCountInfo> _OnPlaySound)
        {
            m_Player = _Player;
            m_To = _To;
            m_IsInstant = _IsInstant;
            m_ChipMoveDuration = _ChipMoveDuration;
            m_ChipDelay = _ChipDelay;
            // A null ease falls back to the linear Default curve.
            m_EaseFunction = _EaseFunction ?? EaseFunction.Default;
            m_OnStart = _OnStart;
            m_OnFinish = _OnFinish;
            m_OnPlaySound = _OnPlaySound;
        }

        /// <summary>
        /// Adds chips for _Amount from _From to the move; its first chip leaves after _Delay.
        /// </summary>
        protected void AddSource(IChipContainer _From, long _Amount, float _Delay)
        {
            m_Sources.Add(new Source { Container = _From, Amount = _Amount, Delay = _Delay });
        }

        public override void Start()
        {
            if (m_OnStart != null)
                m_OnStart();

            // Read before anything lands: flights number their slots from here, and the sound info
            // reports it as the chips on the table.
            m_TargetOldSize = m_To.Count;
            foreach (Source source in m_Sources)
            {
                // A null container or a non-positive amount still leaves its entry in the list,
                // only with no chips, so nothing flies from it.
                if (source.Container != null && source.Amount > 0)
                    source.Chips.AddRange(source.Container.RemoveChips(source.Amount, m_Player, int.MaxValue));
                m_TotalMovingChips += source.Chips.Count;
            }

            // On this path MoveChip never runs, so the removed chips are placed on the target only
            // by Finish.
            bool isInstant = m_IsInstant != null && m_IsInstant();
            if (isInstant || m_TotalMovingChips == 0)
                Pop();
            else
                m_Coroutine = StartCoroutine(Coroutine());
        }

        public override void Update()
        {
            // A null coroutine covers the instant and empty paths of Start.
            if (m_Coroutine == null || !m_Coroutine.IsRunning)
                Pop();
        }

        public override void Stop()
        {
            base.Stop();
            Finish();
        }

        public override void Abort()
        {
            base.Abort();
            Finish();
        }

        /// <summary>
        /// Lands every chip not landed yet, sorts the target and reports the end, once.
        /// </summary>
        private void Finish()
        {
            if (m_Finished)
                return;
            m_Finished = true;

            // Every removed chip not yet added, in source order then chip order.
            List<Chip> rest = m_Sources.SelectMany(_Source => _Source.Chips).Where(_Chip => !m_AddedChips.Contains(_Chip)).ToList();
            if (rest.Count > 0)
            {
                m_AddedChips.AddRange(rest);
                m_To.AddChips(rest);
            }
            m_To.Exchange();

            if (m_OnFinish != null)
                m_OnFinish();
        }

        private IEnumerator Coroutine()
        {
            List<CoroutineTask> flights = new List<CoroutineTask>();
            // Slots run across all sources in order: with 5 chips already on the target and
            // sources of 2 and 3 chips, the first gets slots 5 and 6 and the second 7 to 9.
            int slot = m_TargetOldSize;
            foreach (Source source in m_Sources)
            {
                for (int i = 0; i < source.Chips.Count; i++)
                {
                    // A chip leaves after its source's delay plus its index times m_ChipDelay;
                    // e.g. a source delayed 0.2 s with a 0.03 s chip delay sends its third chip at
                    // 0.26 s.
                    flights.Add(StartCoroutine(MoveChip(source.Chips[i], slot++, source.Delay + i * m_ChipDelay)));
                }
            }

            // The routine ends, letting Update pop the action, only when every flight has ended.
            yield return new WaitWhile(() => flights.Any(_Flight => _Flight.IsRunning));
        }

        private IEnumerator MoveChip(Chip _Chip, int _Slot, float _Delay)
        {
            if (_Delay > 0f)
                yield return new WaitForSeconds(_Delay);

            Vector3 startPos = _Chip.Position;
            // The slot's pose is read when this chip's delay is over, not when the action starts.
            Vector3 endPos = m_To.ChipPosition(_Slot);
            Quaternion startRot = _Chip.Rotation;
            Quaternion endRot = m_To.ChipRotation(_Slot);
            float startScale = _Chip.Scale;
            float endScale = m_To.ChipScale;

            yield return Coroutines.Update(_Phase =>
                                           {
                                               float phase = m_EaseFunction.Get(_Phase);
                                               _Chip.transform.position = ChipUtils.GetChipPos(startPos, endPos, phase);
                                               _Chip.transform.rotation = Quaternion.Lerp(startRot, endRot, phase);
                                               float scale = Mathf.Lerp(startScale, endScale, phase);
                                               _Chip.transform.localScale = new Vector3(scale, scale, scale);
                                           }, m_ChipMoveDuration, 0f);

            // The first chip to land plays the sound.
            if (!m_SoundPlayed && m_OnPlaySound != null)
            {
                m_SoundPlayed = true;
                m_OnPlaySound(_Chip.Position, new ChipsCountInfo(m_TotalMovingChips, m_TargetOldSize));
            }

            // Recorded before AddChips so a later Finish skips this chip.
            m_AddedChips.Add(_Chip);
            m_To.AddChips(new List<Chip> { _Chip });
        }
    }
}
