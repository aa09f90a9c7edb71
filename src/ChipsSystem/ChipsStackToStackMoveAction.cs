/*
 * Moves a player's chips from one chip stack onto another with a short tween. Start records the
 * source stack's pose and the slot just past the target's top chip. Update eases the whole source
 * stack toward that slot over ANIMATION_DURATION seconds and calls Pop once the time is up. Stop
 * does the real transfer: it snaps the tween to its end, moves the chips between stacks, calls
 * Exchange on the target and puts the source stack back where it began. Abort runs Stop, so an
 * aborted move still transfers the chips.
 */
namespace ChipsSystem
{
    using System;
    using UnityEngine;
    using GameActions;

    public class ChipsStackToStackMoveAction: GameAction
    {
        private const float ANIMATION_DURATION = 0.13f;
        private readonly PlayerAvatar m_Player;
        private readonly ChipStack m_StackForMove;
        private readonly ChipStack m_StackTo;
        private readonly long m_Amount;
        private readonly Action m_OnStart;
        private readonly Action m_OnFinish;
        private readonly Func<bool> m_IsInstant;
        private bool m_Instant;

        private float m_StartTime;
        private Vector3 m_StartPosition;
        private Vector3 m_FinishPosition;
        private Quaternion m_StartRotation;

        public ChipsStackToStackMoveAction(PlayerAvatar _Player, long _Amount, ChipStack _StackForMove, ChipStack _StackTo, Func<bool> _IsInstant, Action _Start = null, Action _Finish = null)
        {
            this.m_Amount = _Amount;
            this.m_Player = _Player;
            this.m_StackForMove = _StackForMove;
            this.m_StackTo = _StackTo;
            this.m_IsInstant = _IsInstant;
            this.m_OnStart = _Start;
            this.m_OnFinish = _Finish;
        }

        public override void Start()
        {
            // A null predicate means not instant. When instant, Start calls Pop at once and
            // InternalUpdate treats the phase as 1.
            this.m_Instant = (m_IsInstant != null) && m_IsInstant();
            this.m_StartTime = Time.time;
            this.m_StartRotation = this.m_StackForMove.Rotation;
            this.m_StartPosition = this.m_StackForMove.Position;
            // ChipPosition is asked for index Count, one past the last chip, so the moving stack
            // lands on top of the target.
            this.m_FinishPosition = this.m_StackTo.ChipPosition(this.m_StackTo.Count);
            if (m_OnStart != null)
            {
                m_OnStart();
            }

            if (this.m_Instant)
            {
                this.Pop();
            }
        }

        public override void Stop()
        {
            //Do not delete it. It is needed for onto-move phase because of different chip dimensions.
            this.InternalUpdate(true);

            // The chips change stacks only after the pose has been forced to its end. The source
            // stack's pose is then restored, because the moved chips now belong to the target.
            this.m_StackTo.AddChips(this.m_StackForMove.RemoveChips(this.m_Amount, m_Player, int.MaxValue));
            this.m_StackTo.Exchange();
            this.m_StackForMove.Position = this.m_StartPosition;
            this.m_StackForMove.Rotation = this.m_StartRotation;

            if (this.m_OnFinish != null)
            {
                m_OnFinish();
            }
        }

        public override void Update()
        {
            this.InternalUpdate(false);
            if (this.Finished())
            {
                this.Pop();
            }
        }

        public override void Abort()
        {
            this.Stop();
        }

        private bool Finished()
        {
            return (this.m_Instant || ((Time.time - this.m_StartTime) >= ANIMATION_DURATION));
        }

        private void InternalUpdate(bool _Stop)
        {
            if (_Stop)
            {
                this.m_Instant = true;
            }

            float timeFromStart = Mathf.Max(0, Time.time - this.m_StartTime);
            // Example: 0.065 s after Start the phase is 0.065 / 0.13 = 0.5. Max guards against a
            // negative elapsed time, and Clamp01 caps late frames at 1.
            float phase = this.m_Instant ? 1f : Mathf.Clamp01(timeFromStart / ANIMATION_DURATION);
            this.MoveStack(phase);
        }

        private void MoveStack(float _Phase)
        {
            this.m_StackForMove.Position = ChipUtils.GetChipPos(this.m_StartPosition, this.m_FinishPosition, EaseFunction.EaseInOutCubic.Get(_Phase));
            // Position follows the eased phase, while rotation uses the raw linear phase.
            this.m_StackForMove.Rotation = Quaternion.Lerp(this.m_StartRotation, this.m_StackTo.Rotation, _Phase);
        }
    }
}
