/*
 * Pairs a chip stack with an amount. The BetInfo constructor takes the stack from the bet's cell
 * and copies the bet amount.
 */
namespace ChipsSystem
{
    public class StackActionInfo
    {
        public ChipStack ChipStack { get; private set; }
        public long Amount { get; private set; }

        public StackActionInfo(ChipStack _ChipStack, long _Amount)
        {
            ChipStack = _ChipStack;
            Amount = _Amount;
        }

        public StackActionInfo(BetInfo _Bet) : this(_Bet.Cell.ChipStack, _Bet.Amount)
        {
        }
    }
}
