/*
 * Declares lookups between chip types and their long costs, plus category values.
 */
using UnityEngine;

namespace ChipsSystem
{
    public interface IChipInfoProvider
    {
        long[] ChipCategories();
        ChipType GetChipTypeByCost(long _Cost);
        long GetChipCostByType(ChipType _ChipType);
    }
}
