using System;
using UnityEngine;

namespace ChipsSystem
{
    /// <summary>
    /// A chips move whose flight time and easing the caller sets (the player's animation
    /// parameters for making or cancelling a bet).
    /// </summary>
    public class ChipsMoveExtendableAction : ChipsMoveAction
    {
        private const float CHIP_DELAY = 0.03f;

        public ChipsMoveExtendableAction(PlayerAvatar _Player, long _Amount, IChipContainer _From, IChipContainer _To, Func<bool> _IsInstant,
                                         float _ChipMoveDuration, EaseFunction _EaseFunction, Action<Vector3, ChipsCountInfo> _OnPlaySound)
            : base(_Player, _To, _IsInstant, _ChipMoveDuration, CHIP_DELAY, _EaseFunction, null, null, _OnPlaySound)
        {
            AddSource(_From, _Amount, 0f);
        }
    }
}
