/*
 * Adds a list of chip types to the stack-and-amount pair. A null list is replaced by an empty one,
 * so ChipTypes is never null.
 */
using System.Collections.Generic;

namespace ChipsSystem
{
    public class StackMakeBetActionInfo : StackActionInfo
    {
        public List<ChipType> ChipTypes { get; private set; }
        
        public StackMakeBetActionInfo(ChipStack _ChipStack, long _Amount, List<ChipType> _ChipTypes) : base(_ChipStack, _Amount)
        {
            ChipTypes = _ChipTypes ?? new List<ChipType>();
        }
    }
}
