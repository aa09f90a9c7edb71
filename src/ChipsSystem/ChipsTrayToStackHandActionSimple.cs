/*
 * Runs one hand trip that takes chips from the tray and sets them down on one or more stacks in
 * turn. Start makes the needed chips in the tray, removes them again into m_Chips in stack order,
 * and starts a HandMakeBetAction over the stack positions. On ChipsTaked the chips are parented to
 * a temporary root and aimed at the first stack. HandMoved carries the root along the hand path
 * while each chip slides to its slot, and each ChipsStaged gives the front chips to the current
 * stack and aims the rest at the next one. Ended calls Pop unless Stop has already run.
 */
namespace ChipsSystem
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using GameActions;

    public class ChipsTrayToStackHandActionSimple: GameAction
    {
        private readonly PlayerAvatar m_Player;
        private readonly PlayerHands m_Hands;
        /// <summary>
        /// Stacks still to be served, in order; the hand's table-count function peeks at the head.
        /// </summary>
        private readonly Queue<StackMakeBetActionInfo> m_TargetStacks = new Queue<StackMakeBetActionInfo>();
        private HandMakeBetAction m_HandAction;
        private readonly PlayerTray m_Tray;
        private readonly Func<bool> m_IsInstant;
        private bool m_Stopped;

// Collect actions
        private readonly Action m_OnStart;
        private readonly Action m_OnFinish;

// Move animation
        private Quaternion m_StartRot;
        private Quaternion m_TargetRot;
        private Vector3 m_TargetPos;
        private readonly List<StackMakeBetActionInfo> m_Stacks;
        private List<Chip> m_Chips = new List<Chip>();
        private StackMakeBetActionInfo m_TargetStack;
        /// <summary>
        /// One entry per chip in the hand for the current leg, rebuilt on every retarget.
        /// </summary>
        private List<AnimDesc> m_ChipAnimations = new List<AnimDesc>();
        private Transform m_ChipsRoot;

// Animation helper class
        private class AnimDesc
        {
            private readonly Chip m_Chip;
            private readonly Vector3 m_StartPos;
            private readonly Vector3 m_TargetPos;
            /// <summary>
            /// The start is the chip's local position under the root. The world target slot is
            /// mapped into the frame the root will have at the target, so lerping the local
            /// position lands the chip on its slot when the root arrives.
            /// </summary>
            public AnimDesc(Chip _Chip, Vector3 _TargetRootPos, Quaternion _TargetRootRot, Vector3 _TargetPos)
            {
                m_Chip = _Chip;
                m_StartPos = _Chip.LocalPosition;

                var transformMatrix = Matrix4x4.TRS(_TargetRootPos, _TargetRootRot, Vector3.one);
                m_TargetPos = transformMatrix.inverse.MultiplyPoint(_TargetPos);
            }

            public void Move(float _Phase)
            {
                if (m_Chip != null)
                {
                    m_Chip.LocalPosition = Vector3.Lerp(m_StartPos, m_TargetPos, _Phase);
                }
            }
        }

        public ChipsTrayToStackHandActionSimple(PlayerAvatar _Player, PlayerHands _Hands, List<StackMakeBetActionInfo> _Stacks, PlayerTray _Tray, Func<bool> _IsInstant, Action _Start = null, Action _Finish = null)
        {
            this.m_Player = _Player;
            this.m_Hands = _Hands;
            this.m_Stacks = _Stacks;
            this.m_Tray = _Tray;
            this.m_IsInstant = _IsInstant;
            
            this.m_OnStart = _Start;
            this.m_OnFinish = _Finish;
        }

        public override void Start()
        {
            bool instant = (m_IsInstant != null) && m_IsInstant();

            if (m_OnStart != null)
            {
                m_OnStart();
            }

            var handStacks = new List<Vector3>();
            m_Chips = new List<Chip>();

            // Only stacks with chip types get chips, a queue entry and a hand stop.
            foreach (var stack in m_Stacks.Where(_Stack => _Stack.ChipTypes.Count > 0))
            {
                foreach (var chipType in stack.ChipTypes)
                {
                    // Chips of the planned types are added to the tray first, so the removal below
                    // finds them.
                    m_Tray.AddChip(chipType);
                }

                m_TargetStacks.Enqueue(stack);
                handStacks.Add(stack.ChipStack.ChipPosition(stack.ChipStack.Count));
            }

            // Walking backwards and inserting at the front leaves m_Chips in forward stack order.
            // StageChips relies on this when it takes the first ChipTypes.Count chips for each
            // target.
            for (int i = m_Stacks.Count - 1; i >= 0; i--)
            {
                var stack = m_Stacks[i];

                if (stack.ChipTypes.Count > 0)
                {
                    m_Chips.InsertRange(0, m_Tray.RemoveChips(stack.Amount, m_Player, stack.ChipTypes.Count));
                }
            }

            // With nothing to place, Pop is called before the root or the hand action is created.
            if (m_TargetStacks.Count == 0)
            {
                this.Pop();
                return;
            }

            m_ChipsRoot = new GameObject("animation_root").transform;

            m_HandAction = m_Hands.GetMakeBetAction(m_Tray.ChipPosition(m_Tray.Count), handStacks, MoveHandFunction);

            m_HandAction.SetChipsCountInHandFunction(() => m_Chips.Count);
            m_HandAction.SetChipsCountOnTableFunction(
                ()
                    =>
                {
                    if ((m_TargetStacks == null) || (m_TargetStacks.Count == 0))
                    {
                        return 0;
                    }
                    return m_TargetStacks.Peek().ChipTypes.Count;
                });

            m_HandAction.ChipsTaked += this.OnChipsTaked;
            m_HandAction.HandMoved += this.OnHandMoved;
            m_HandAction.ChipsStaged += this.OnChipsStaged;
            m_HandAction.Ended += this.OnHandActionEnded;

            m_HandAction.Start();

            // In instant mode Pop is called right after the hand action starts, without waiting
            // for Ended.
            if (instant)
            {
                this.Pop();
            }
        }

        public override void Update()
        {
        }

        public override void Stop()
        {
            m_Stopped = true;
            if (m_HandAction != null)
            {
                m_HandAction.Stop();
                m_HandAction.ChipsTaked -= this.OnChipsTaked;
                m_HandAction.HandMoved -= this.OnHandMoved;
                m_HandAction.ChipsStaged -= this.OnChipsStaged;
                m_HandAction.Ended -= this.OnHandActionEnded;
            }

            if (m_ChipsRoot != null)
            {
                // The temporary root created in Start is destroyed immediately.
                UnityEngine.Object.DestroyImmediate(m_ChipsRoot.gameObject);
            }

            if (m_OnFinish != null)
            {
                m_OnFinish();
            }
        }

        public override void Abort()
        {
            // Handlers are detached before the hand is stopped, and chips not yet set down are
            // utilized rather than placed.
            if (m_HandAction != null)
            {
                m_HandAction.ChipsTaked -= this.OnChipsTaked;
                m_HandAction.HandMoved -= this.OnHandMoved;
                m_HandAction.ChipsStaged -= this.OnChipsStaged;
                m_HandAction.Ended -= this.OnHandActionEnded;
                m_HandAction.Stop();
            }

            foreach (var chip in m_Chips)
            {
                chip.Utilize();
            }

            if (m_ChipsRoot != null)
            {
                UnityEngine.Object.DestroyImmediate(m_ChipsRoot.gameObject);
            }
        }

        /// <summary>
        /// The hand moves in a straight line from start to target, plus a lift that rises linearly
        /// to 0.4 at phase 0.75 and falls back to 0 at phase 1; Mathf.Lerp clamps its factor.
        /// Example: phase 0.375 gives f = 1 - (0.5 + 0) = 0.5, a lift of 0.2. Phase 0.875 gives 1 -
        /// (0 + 0.5) = 0.5 again, and phases 0 and 1 give no lift.
        /// </summary>
        private static Vector3 MoveHandFunction(Vector3 _Start, Vector3 _Target, float _Phase)
        {
            Vector3 extraPos = 0.4f * Vector3.up;
            const float THRESHOLD = 0.75f; //при каком соотношении начала и конца перемещения рук
            float f = 1 - (Mathf.Lerp(1, 0, _Phase /THRESHOLD) + Mathf.Lerp(0, 1, (_Phase - THRESHOLD) / (1 - THRESHOLD)));


            return Vector3.Lerp(_Start, _Target, _Phase) + extraPos * f;
        }

        //Retargeting
        private void Retarget()
        {
            // With no stacks left the list stays empty, so later HandMoved calls move only the
            // root.
            m_ChipAnimations = new List<AnimDesc>();

            if (m_TargetStacks.Count > 0)
            {
                m_TargetStack = m_TargetStacks.Dequeue();
            }
            else
            {
                return;
            }

            // Each leg rotates from wherever the root is now to the rotation of the target stack's
            // next slot.
            m_StartRot = m_ChipsRoot.rotation;
            m_TargetRot = m_TargetStack.ChipStack.ChipRotation(m_TargetStack.ChipStack.Count);
            m_TargetPos = m_TargetStack.ChipStack.ChipPosition(m_TargetStack.ChipStack.Count);

            for (int i = 0; i < m_Chips.Count; i++)
            {
                var chip = m_Chips[i];
                // Chip i aims at slot Count + i. For example, on a stack of 3 chips the first chip
                // goes to slot 3 and the second to slot 4.
                m_ChipAnimations.Add(new AnimDesc(chip, m_TargetPos, m_TargetRot, m_TargetStack.ChipStack.ChipPosition(m_TargetStack.ChipStack.Count + i)));
            }
        }

        //Staging phase
        private void StageChips()
        {
            if ((m_Chips.Count == 0) || (m_TargetStack == null))
            {
                return;
            }

            // Example: with 7 chips in the hand and a target with 3 types, the first 3 chips go
            // onto the stack and 4 stay for the next target.
            int stackCount = m_TargetStack.ChipTypes.Count;
            m_TargetStack.ChipStack.AddChips(m_Chips.Take(stackCount).ToList());
            m_TargetStack.ChipStack.Exchange();
            m_Chips = m_Chips.Skip(stackCount).ToList();
        }

        #region Action callbacks
        private void OnChipsTaked()
        {
            if (m_Chips.Count == 0) { return; }

            // The root takes the pose of the chip on the hand's side, which is the last chip when
            // left-handed.
            m_ChipsRoot.position = m_Hands.LeftHanded ? m_Chips[m_Chips.Count - 1].Position : m_Chips[0].Position;
            m_ChipsRoot.rotation = m_Hands.LeftHanded ? m_Chips[m_Chips.Count - 1].Rotation : m_Chips[0].Rotation;
            foreach (var chip in m_Chips)
            {
                chip.HasLabel = true;
                chip.Parent = m_ChipsRoot;
            }

            this.Retarget();
        }

        private void OnHandMoved(Vector3 _Position, float _Phase)
        {
            m_ChipsRoot.position = _Position;
            // Position comes straight from the hand, while rotation follows the same phase from
            // m_StartRot to m_TargetRot.
            m_ChipsRoot.rotation = Quaternion.Lerp(m_StartRot, m_TargetRot, _Phase);

            foreach (var anim in m_ChipAnimations)
            {
                anim.Move(_Phase);
            }
        }

        private void OnChipsStaged()
        {
            this.StageChips();
            this.Retarget();
        }

        private void OnHandActionEnded()
        {
            if (m_Stopped) { return; }
            this.Pop();
        }
        #endregion
    }
}
