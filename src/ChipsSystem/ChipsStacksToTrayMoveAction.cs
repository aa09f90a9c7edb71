using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChipsSystem
{
    /// <summary>
    /// Takes the chips of a set of bets from their table stacks back to the player's tray: the
    /// stack nearest the reference pivot starts first, each next one a stack delay later, and the
    /// chips of a stack leave one chip delay apart.
    /// </summary>
    public class ChipsStacksToTrayMoveAction : ChipsMoveAction
    {
        public ChipsStacksToTrayMoveAction(PlayerAvatar _Player, IEnumerable<BetInfo> _Bets, PlayerTray _Tray, Func<bool> _IsInstant,
                                           Vector2 _ReferencePivot, float _StackDelay, float _ChipDelay, float _ChipMoveDuration, EaseFunction _EaseFunction,
                                           Action<Vector3, ChipsCountInfo> _OnPlaySound)
            : base(_Player, _Tray, _IsInstant, _ChipMoveDuration, _ChipDelay, _EaseFunction, null, null, _OnPlaySound)
        {
            // Several bets on one cell leave together, as one stack.
            Dictionary<ChipStack, long> amounts = new Dictionary<ChipStack, long>();
            foreach (BetInfo bet in _Bets)
            {
                ChipStack stack = bet.Cell.ChipStack;
                long amount;
                amounts.TryGetValue(stack, out amount);
                amounts[stack] = amount + bet.Amount;
            }

            // Distance uses the x/z ground plane only.
            List<ChipStack> stacks = new List<ChipStack>(amounts.Keys);
            stacks.Sort((_Stack1, _Stack2) => Vector2.Distance(_ReferencePivot, new Vector2(_Stack1.Position.x, _Stack1.Position.z))
                .CompareTo(Vector2.Distance(_ReferencePivot, new Vector2(_Stack2.Position.x, _Stack2.Position.z))));

            float delay = 0f;
            foreach (ChipStack stack in stacks)
            {
                AddSource(stack, amounts[stack], delay);
                delay += _StackDelay;
            }
        }
    }
}
