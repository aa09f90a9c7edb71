/*
 * Declares a chip holder that gives out and takes back Chip objects and reports each chip's
 * position and rotation by index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChipsSystem
{
    public interface IChipContainer
    {
        float ChipScale { get; }
        int Count { get; }
        List<Chip> RemoveChips(long _Amount, PlayerAvatar _Player, int _Limit);
        void AddChips(List<Chip> _Chips);
        Vector3 ChipPosition(int _Index);
        Quaternion ChipRotation(int _Index);
        void Exchange();
    }
}
