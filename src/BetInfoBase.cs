/*
 * Pairs a bet of type TBet with its long amount; both are set only through the constructor.
 */
using System.Runtime.CompilerServices;

public struct BetInfoBase<TBet>
{
    public TBet Type { get; private set; }
    public long Amount { get; private set; }

    public BetInfoBase(TBet _Type, long _Amount) : this()
    {
        Type = _Type;
        Amount = _Amount;
    }
}
