/*
 * Pairs a bet amount with the cell it is placed on.
 */
using UnityEngine;

public struct BetInfo2
{
    public double Amount;
    public Cell Cell;

    public BetInfo2(double _Amount, Cell _Cell)
    {
        Amount = _Amount;
        Cell = _Cell;
    }
}
