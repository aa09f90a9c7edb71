/*
 * Splits an amount into chips greedily. Category values are copied and sorted ascending, then each
 * step takes the largest value not above the remainder, until the amount is covered or the chip
 * limit is reached. The chosen values are mapped to chip types, and any that map to Unknown are
 * dropped.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SimpleChipMath : ChipMath
{
    protected override List<ChipType> ChangeChipsInternal ( IChipInfoData _IChipInfo, long _Amount, bool _MinimumStack, int _MaxChipsNum )
    {
        long[] Categories = _IChipInfo.ChipCategories ();

        if ( Categories.Length == 0 )
        {
            return new List<ChipType> ();
        }

        long[] ChipValueOrder = new long [ Categories.Length ];
        bool IsSorted = true;

        for ( int C = 0; C < Categories.Length; C++ )
        {
            ChipValueOrder [ C ] = Categories [ C ];

            if ( IsSorted && C > 0 && ChipValueOrder [ C ] < ChipValueOrder [ C - 1 ] )
            {
                IsSorted = false;
            }
        }

        if ( !IsSorted )
        {
            Array.Sort ( ChipValueOrder );
        }

        long RetAmount = 0;
        int ChipIndex = 0;
        int JChipIndex = Categories.Length - 1;
        int MaxCapacity = Mathf.Min ( _MaxChipsNum, 20 );
        List<long> Chips = new List<long> ( MaxCapacity );

        for ( ; RetAmount < _Amount && ChipIndex < _MaxChipsNum; ChipIndex++ )
        {
            // JChipIndex only moves down, which works because the remainder only shrinks. When
            // nothing fits, it stops at index 0 and takes the smallest chip, so the total can
            // overshoot. With values 1, 5 and 25 and an amount of 32, the chips are 25, 5, 1, 1.
            for ( long Ost = _Amount - RetAmount; ChipValueOrder [ JChipIndex ] > Ost && JChipIndex > 0 ; JChipIndex-- ) ;

            Chips.Add ( ChipValueOrder [ JChipIndex ] );
			RetAmount += ChipValueOrder [ JChipIndex ];
		}

        List<ChipType> Ret = new List<ChipType> ( MaxCapacity );

        for ( int I = 0; I < Chips.Count; I++ )
        {
            long Count = Chips [ I ];
            ChipType CType = _IChipInfo.GetChipTypeByCost ( Count );

            if ( CType != ChipType.Unknown )
            {
                Ret.Add ( CType );
            }
        }

        return Ret;
	}
}
