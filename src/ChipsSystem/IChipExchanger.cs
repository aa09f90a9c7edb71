/*
 * Declares turning a ChipType list or a long amount into a ChipType list; _Limit defaults to
 * Int32.MaxValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChipsSystem
{
    public interface IChipExchanger
    {
        List<ChipType> Exchange(List<ChipType> _Chips, int _Limit = Int32.MaxValue);
        List<ChipType> Exchange(long _Amount, int _Limit = Int32.MaxValue);
    }
}
