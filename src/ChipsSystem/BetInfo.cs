/*
 * An immutable pairing of a table cell with an amount bet on it.
 */
using UnityEngine;
using ChipsSystem;

namespace ChipsSystem
{
    public class BetInfo
    {
        public Cell Cell { get; private set; }
        public long Amount { get; private set; }

        public BetInfo(Cell _Cell, long _Amount)
        {
            Cell = _Cell;
            Amount = _Amount;
        }
    }
}
