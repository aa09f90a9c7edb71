/*
 * Carries a player's chips from several stacks into the tray with a hand animation, in trips of at
 * most HAND_LIMIT chip types. Start groups the stacks into passes and hands the pass layout to a
 * HandTakeBetAction from PlayerHands. It then reacts to that action's events: each ChipsTaked
 * lifts one stack's chips into the hand, ChipsStaged drops everything in the hand into the tray,
 * and Ended calls Pop. m_TakePasses, m_StacksToTake and m_AnimationChips carry the progress
 * between these callbacks, and a pass is only replaced after ChipsStaged clears m_StacksToTake.
 */
namespace ChipsSystem
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using GameActions;

    public class ChipsStackToTrayHandAction: GameAction
    {
        private const int HAND_LIMIT = 10; // количество фишек за раз

        private readonly PlayerAvatar m_Player;
        private readonly PlayerHands m_Hands;
        private HandTakeBetAction m_HandAction;
        private readonly PlayerTray m_Tray;

        /// <summary>
        /// Passes not yet started; OnChipsTaked pulls the first one into m_StacksToTake.
        /// </summary>
        private List<List<BetDesc>> m_TakePasses;
        private readonly List<StackActionInfo> m_ChipStacks;
        private readonly Func<bool> m_IsInstant;
        /// <summary>
        /// Set by Stop so that a later OnActionEnded does not call Pop.
        /// </summary>
        private bool m_Stopped;

// Collect actions
        private readonly Action m_OnStart;
        private readonly Action m_OnFinish;
        /// <summary>
        /// Chips currently held in the hand, with the newest stack first; they move into the tray
        /// on ChipsStaged.
        /// </summary>
        private readonly List<Chip> m_AnimationChips = new List<Chip>();

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="_ChipStacks">Стопки, из которых забираем ставки</param>
        /// <param name="_Tray">Лоток</param>
        public ChipsStackToTrayHandAction(PlayerAvatar _Player, PlayerHands _Hands, PlayerTray _Tray, List<StackActionInfo> _ChipStacks, Func<bool> _IsInstant, Action _Start = null, Action _Finish = null)
        {
            m_Player = _Player;
            m_Hands = _Hands;
            m_Tray = _Tray;
            m_ChipStacks = _ChipStacks;
            m_IsInstant = _IsInstant;

            m_OnStart = _Start;
            m_OnFinish = _Finish;
        }

        public override void Start()
        {
            bool instant = (m_IsInstant != null) && m_IsInstant();

            if (m_OnStart != null)
            {
                m_OnStart();
            }

            // Building the passes also builds BetDesc objects, which may take chips off their
            // stacks right here.
            m_TakePasses = this.PrepareChipStacks(m_ChipStacks);
            
            if (m_TakePasses.Count == 0)
            {
                this.Pop();
                return;
            }

            // One row per pass and one entry per stack: where the hand hovers over the stack and
            // where it grabs.
            var stacksTable = m_TakePasses.Select(_Pass => _Pass.Select(
                    _Bet => new HandTakeBetAction.StackPositionInfo(_Bet.OverPosition, _Bet.Position, false)));

            // The tray target is a lambda, so the slot is read when the hand needs it, after
            // earlier trips have raised the tray's count.
            m_HandAction = m_Hands.GetTakeBetAction(stacksTable, () => m_Tray.ChipPosition(m_Tray.Count));

            m_HandAction.SetChipsCountInHandFunction(() => m_AnimationChips.Count);
            // Reports how many stacks in the current pass are still to be taken, or 0 between
            // passes.
            m_HandAction.SetChipsCountOnTableFunction(()
                    =>
                {
                    if (m_StacksToTake == null || m_StacksToTake.Count < 1)
                    {
                        return 0;
                    }
                    return m_StacksToTake[0].Count;
                });

            m_HandAction.RetakingMoveFinished += this.OnRetakingMoveFinished;
            m_HandAction.ChipsStaged += this.OnChipsStaged;
            m_HandAction.ChipsTaked += this.OnChipsTaked;
            m_HandAction.Ended += this.OnActionEnded;

            m_HandAction.Start();

            // In instant mode the hand action is started and Pop is called without waiting for
            // Ended.
            if (instant)
            {
                this.Pop();
            }
        }

        public override void Update()
        {
            // Nothing
        }

        public override void Stop()
        {
            m_Stopped = true;
            // The hand is stopped before the handlers are removed, so events it raises while
            // stopping still reach this action; m_Stopped keeps OnActionEnded from calling Pop.
            if (m_HandAction != null)
            {
                m_HandAction.Stop();
                m_HandAction.RetakingMoveFinished -= this.OnRetakingMoveFinished;
                m_HandAction.ChipsStaged -= this.OnChipsStaged;
                m_HandAction.ChipsTaked -= this.OnChipsTaked;
                m_HandAction.Ended -= this.OnActionEnded;
            }

            if (m_OnFinish != null)
            {
                m_OnFinish();
            }
        }

        public override void Abort()
        {
            // Unlike Stop, handlers are detached first, so the hand's own stop cannot move chips.
            // Chips still in the hand never reach the tray and are utilized instead.
            if (m_HandAction != null)
            {
                m_HandAction.RetakingMoveFinished -= this.OnRetakingMoveFinished;
                m_HandAction.ChipsStaged -= this.OnChipsStaged;
                m_HandAction.ChipsTaked -= this.OnChipsTaked;
                m_HandAction.Ended -= this.OnActionEnded;
                m_HandAction.Stop();
            }

            foreach (var chip in m_AnimationChips)
            {
                chip.Utilize();
            }

            m_TakePasses.Clear();
            m_StacksToTake = null;

            if (m_OnFinish != null)
            {
                m_OnFinish();
            }
        }

        /// <summary>
        /// Greedy packing in input order: a stack joins the current pass while the pass total stays
        /// within HAND_LIMIT types; otherwise it opens a new pass. Example with 4, 5 and 3 types: 4
        /// + 5 = 9 fits, 9 + 3 = 12 does not, giving passes [4, 5] and [3]. Stacks with no chip
        /// types are skipped, and empty passes are dropped at the end.
        /// </summary>
        private List<List<BetDesc>> PrepareChipStacks(List<StackActionInfo> _ChipStacks)
        {
            List<List<BetDesc>> stackTakePasses = new List<List<BetDesc>>();
            if ((_ChipStacks == null) || (_ChipStacks.Count == 0))
            {
                return stackTakePasses;
            }

            int currentHandSize = 0;
            List<BetDesc> currentPass = new List<BetDesc>();

            foreach (var chipStack in _ChipStacks)
            {
                var types = chipStack.ChipStack.GetChipTypes(chipStack.Amount, m_Player, HAND_LIMIT);
                int typeCount = types.Count;

                if (typeCount > 0)
                {
                    var betDesc = new BetDesc(chipStack.ChipStack, m_Player, chipStack.Amount, types);
                    if (currentHandSize + typeCount > HAND_LIMIT) //we hit the hand limit
                    {
                        stackTakePasses.Add(currentPass);
                        currentHandSize = typeCount;
                        currentPass = new List<BetDesc> {betDesc};
                    }
                    else
                    {
                        currentHandSize += typeCount;
                        currentPass.Add(betDesc);
                    }
                }
            }
            stackTakePasses.Add(currentPass);

            return stackTakePasses.Where(_Stacks => _Stacks.Count > 0).ToList();
        }

        /// <summary>
        /// One stack's part of the take: the source stack, the amount, and the chip types the hand
        /// lifts from it.
        /// </summary>
        private class BetDesc
        {
            private readonly PlayerAvatar m_PlayerAvatar;
            private readonly long m_Amount;
            private readonly List<ChipType> m_Types;
            private List<Chip> m_Chips;


            public BetDesc(ChipStack _ChipStack, PlayerAvatar _PlayerAvatar, long _Amount, List<ChipType> _Types)
            {
                this.ChipFrom = _ChipStack;
                this.m_PlayerAvatar = _PlayerAvatar;
                this.m_Amount = _Amount;
                this.m_Types = _Types;

                // When the stack holds more than the amount, the chips are removed at once;
                // otherwise removal waits for the first read of Chips.
                if (_ChipStack.GetTotalCost() > _Amount)
                {
                    this.m_Chips = this.ChipFrom.RemoveChips(this.m_Amount, m_PlayerAvatar, m_Types);
                }
            }

            public List<Chip> Chips
            {
                get { return this.m_Chips ?? (this.m_Chips = this.ChipFrom.RemoveChips(this.m_Amount, m_PlayerAvatar, m_Types)); }
            }

            public ChipStack ChipFrom {get; private set;}

            public int Count
            {
                get { return m_Types.Count; }
            }

            public Vector3 OverPosition
            {
                // Once chips are removed, counting them back in gives the hover point above the
                // stack's original top.
                get { return this.m_Chips == null
                    ? ChipFrom.ChipPosition(ChipFrom.Count)
                    : ChipFrom.ChipPosition(ChipFrom.Count + m_Chips.Count);}
            }

            public Vector3 Position
            {
                // The grab point is the first removed chip, or the stack itself before removal or
                // when nothing was removed.
                get { return this.m_Chips == null || m_Chips.Count < 1
                    ? ChipFrom.Position
                    : m_Chips[0].Position;}
            }
        }

        #region Action callbacks
        private List<BetDesc> m_StacksToTake;

        private void SetParent(List<Chip> _Chips, Transform _Parent)
        {
            if (_Chips == null) { return; }

            foreach (var chip in _Chips)
            {
                chip.Parent = _Parent;
            }
        }

        private void OnRetakingMoveFinished()
        {
            this.SetParent(m_AnimationChips, null); //ставим фишкам родителя обратно
        }

        private void OnChipsTaked()
        {
            // A new pass starts only after ChipsStaged has cleared m_StacksToTake.
            if ((m_TakePasses.Count > 0) && (m_StacksToTake == null))
            {
                m_StacksToTake = m_TakePasses[0];
                m_TakePasses.RemoveAt(0);
            }

            if (m_StacksToTake == null)
            {
                return;
            }

            // Each take event handles exactly one stack of the current pass.
            if (m_StacksToTake.Count > 0)
            {
                var currStack = m_StacksToTake[0];
                m_StacksToTake.RemoveAt(0);


                if (currStack.Chips.Count > 0)
                {
                    //здесь включаем оверлеи у фишек в руке
                    currStack.Chips.ForEach(_Chip => _Chip.HasLabel = true);
                    // Inserting at index 0 keeps the most recently taken stack's chips at the
                    // front of the hand list.
                    m_AnimationChips.InsertRange(0, currStack.Chips);
                }
                // All chips in the hand, not only the new ones, are parented to the hand root.
                this.SetParent(m_AnimationChips, m_Hands.ChipsRoot); //ставим фишкам родителя руку
            }
        }

        private void OnChipsStaged()
        {
            if (m_AnimationChips.Count > 0)
            {
                // The whole hand goes into the tray in one call, and clearing m_StacksToTake lets
                // the next take open the next pass.
                m_Tray.AddChips(m_AnimationChips);
                m_AnimationChips.Clear();
            }
            m_StacksToTake = null;
        }

        private void OnActionEnded()
        {
            if (m_Stopped) { return; }
            this.Pop();
        }
        #endregion
    }
}
