/*
 * Plans how a player's bets go from the tray to several stacks, and queues the work in Pool
 * instead of animating itself. Start walks the targets and batches them so that one trip holds at
 * most 10 chip types, emitting one ChipsTrayToStackHandActionSimple per batch. When a target stack
 * is full but already holds this player's chips, it first emits a ChipsStackToTrayHandAction to
 * bring that bet back, and adds its value to the new bet. Start then calls Pop, and Stop and Abort
 * only run the finish callback.
 */
namespace ChipsSystem
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using UnityEngine;
    using GameActions;

    public class ChipsTrayToStackHandAction: GameAction
    {
        private readonly PlayerAvatar m_Player;
        private readonly PlayerHands m_Hands;
        private readonly PlayerTray m_Tray;
        private readonly List<StackActionInfo> m_ChipsTo;
        private readonly Func<bool> m_IsInstant;

// Collect actions
        private readonly Action m_OnStart;
        private readonly Action m_OnFinish;

        private List<StackMakeBetActionInfo> m_StacksToAdd = new List<StackMakeBetActionInfo>();

        public ChipsTrayToStackHandAction(PlayerAvatar _Player, PlayerHands _Hands, PlayerTray _Tray, List<StackActionInfo> _ChipsTo, Func<bool> _IsInstant, Action _Start = null, Action _Finish = null)
        {
            m_Player = _Player;
            m_Hands = _Hands;
            m_Tray = _Tray;
            m_ChipsTo = _ChipsTo;
            m_IsInstant = _IsInstant;

            m_OnStart = _Start;
            m_OnFinish = _Finish;
        }

        public override void Start()
        {
            if (m_OnStart != null)
            {
                m_OnStart();
            }
            foreach (var chipInfo in m_ChipsTo)
            {
                // Default cap on chip types for one stack, matching the hand limit.
                int cCapacity = 10;
                int vacantSpace = chipInfo.ChipStack.Capacity - chipInfo.ChipStack.Count;
                bool isSpace = vacantSpace > 0;
                long ownerBetAmount = chipInfo.ChipStack.GetTotalCostByOwner(m_Player);
                long amount = chipInfo.Amount;

                // A full stack with the player's own bet: the pending batch is flushed so it stays
                // ahead of the take-back in Pool, the bet is taken back, and the old plus new
                // amount is placed again, capped by the stack's capacity. Example: an amount of 50
                // and an own bet of 200 give a new bet of 250.
                if (!isSpace && (ownerBetAmount > 0))
                {
                    m_StacksToAdd = this.AddTrayToStackAction(m_StacksToAdd);
                    var chipStack = new StackActionInfo(chipInfo.ChipStack, ownerBetAmount);
                    this.AddStackToTrayAction(chipStack);
                    amount += ownerBetAmount;
                    cCapacity = Math.Min(chipInfo.ChipStack.Capacity, cCapacity);
                }
                else if (isSpace)
                {
                    cCapacity = Math.Min(vacantSpace, cCapacity); //если есть свободное место
                }

                // If the stack is full and holds no bet of this player, the cap stays at 10.
                this.AddStack(new StackMakeBetActionInfo(chipInfo.ChipStack, amount, m_Tray.GetChipTypes(amount, m_Player, cCapacity)));
            }

            this.AddTrayToStackAction(m_StacksToAdd);

            //но это все-таки действие :)
            this.Pop();
        }

        public override void Update()
        {
        }

        public override void Stop()
        {
            if (m_OnFinish != null)
            {
                m_OnFinish();
            }
        }

        public override void Abort()
        {
            if (m_OnFinish != null)
            {
                m_OnFinish();
            }
        }

        private void AddStack(StackMakeBetActionInfo _StackInfo)
        {
            // Example: a batch with 7 types plus a stack with 4 gives 11, so the batch is emitted
            // and the stack starts a new one.
            if (m_StacksToAdd.Sum(_Info => _Info.ChipTypes.Count) + _StackInfo.ChipTypes.Count > 10) //10 - hand limit
            {
                m_StacksToAdd = this.AddTrayToStackAction(m_StacksToAdd);
            }

            m_StacksToAdd.Add(_StackInfo);
        }

        private List<StackMakeBetActionInfo> AddTrayToStackAction(List<StackMakeBetActionInfo> _StacksToAdd)
        {
            // Returns a fresh empty list when a batch was queued, or the same list when there was
            // nothing to queue.
            if (_StacksToAdd.Count > 0)
            {
                var trayToStackAction = new ChipsTrayToStackHandActionSimple(m_Player, m_Hands, m_StacksToAdd, m_Tray, m_IsInstant);
                Pool.Add(trayToStackAction);
                return new List<StackMakeBetActionInfo>();
            }

            return _StacksToAdd;
        }

        private void AddStackToTrayAction(StackActionInfo _StackInfo)
        {
            var stackToTrayAction = new ChipsStackToTrayHandAction(m_Player, m_Hands, m_Tray, new List<StackActionInfo> {_StackInfo}, m_IsInstant);
            Pool.Add(stackToTrayAction);
        }
    }
}
