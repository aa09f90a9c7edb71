/*
 * Represents a betting cell that covers one or more wheel outcomes, stored as a 64-bit mask with
 * one bit per outcome (bit index = TypeToInt). Static helpers convert outcomes between enum, text,
 * integer and mask forms. CountWin tests the winning outcome against the mask, and GetCellColor
 * gives each outcome's colour.
 */
using System.Collections.Generic;

public class Cell : BaseCell
{
    public CellType[] m_Types;
    public int m_Priority;

    public void Init(Roulette _Roulette, CellType[] _Types, int _Priority, BetMinMax _BetMinMax)
    {
        // The base Init is called before Hash is set, so Hash is rebuilt from _Types afterwards.
        Init(_BetMinMax, _Roulette.ChipStore, _Roulette.ChipStore, 5);
        m_Types = _Types;
        Hash = GetHashForCellTypes(_Types);
        m_Priority = _Priority;
    }

    public int Priority { 
        get
        {
            return m_Priority;
        }
    }

    public CellType[] Types
    {
        get
        {
            return m_Types;
        }
    }

    protected override ulong GetCellsHash()
    {
        return GetHashForCellTypes(m_Types);
    }

    public double CountWin(double _Cost, CellType _WinCellType)
    {
        if (Types == null || Types.Length == 0)
        {
            return 0.0;
        }
        else
        {
            // This is the payout multiple by the number of covered outcomes, using integer
            // division: 1 gives 35, 2 gives 17, 3 gives 11, 6 gives 5, 12 gives 2 and 18 gives 1.
            int multiplyer = (36 - Types.Length) / Types.Length;
            // The cell pays only if the winning outcome's bit is set in Hash, and the return is
            // the stake times the multiple.
            ulong mask = 1UL << TypeToInt(_WinCellType);
            if ((mask & Hash) != 0)
            {
                return _Cost * multiplyer;
            }
            else
            {
                return 0.0;
            }
        }
    }

    public static CellType StringToType(string _Type)
    {
        // "00" is checked first because it would otherwise parse as 0 and map to Number0. Any
        // other non-numeric text gives Unknown.
        if (_Type == "00")
        {
            return CellType.Number00;
        }
        else
        {
            int number = 0;
            if (int.TryParse(_Type, out number))
            {
                return IntToType(number);
            }
            else
            {
                return CellType.Unknown;
            }
        }
    }

    public static string TypeToString(CellType _Type)
    {
        if (_Type == CellType.Number00)
        {
            return "00";
        }
        else
        {
            return ((int)_Type - 1).ToString();
        }
    }

    public static int TypeToInt(CellType _Type)
    {
        return (int)_Type - 1;
    }

    /// <summary>
    /// Integer n maps to enum value n + 1, the inverse of TypeToInt. Values outside 0..37 give
    /// Unknown.
    /// </summary>
    public static CellType IntToType(int _Number)
    {
        if (_Number >= 0 && _Number <= 37)
        {
            return (CellType)(1 + _Number);
        }
        else
        {
            return CellType.Unknown;
        }
    }

    public static ulong GetHashForCellTypes(params CellType[] _Types)
    {
        // For example, types whose integer forms are 1 and 2 give the mask 0b110, which is 6.
        ulong hash = 0;
        foreach (CellType t in _Types)
        {
            hash |= 1UL << TypeToInt(t);
        }
        return hash;
    }

    public static CellType[] GetCellTypesByHash(ulong _Hash)
    {
        List<CellType> list = new List<CellType>();
        // The loop walks bits 0 through 37, the range IntToType accepts, so a mask from
        // GetHashForCellTypes comes back as its types in ascending order.
        for (int i=0; i <= 37; i++)
        {
            if ((_Hash & (1UL << i)) != 0)
            {
                list.Add(IntToType(i));
            }
        }
        return list.ToArray();
    }

    public static CellColor GetCellColor(CellType _Type)
    {
        switch (_Type)
        {
            case CellType.Number1:
            case CellType.Number3:
            case CellType.Number5:
            case CellType.Number7:
            case CellType.Number9:
            case CellType.Number12:
            case CellType.Number14:
            case CellType.Number16:
            case CellType.Number18:
            case CellType.Number19:
            case CellType.Number21:
            case CellType.Number23:
            case CellType.Number25:
            case CellType.Number27:
            case CellType.Number30:
            case CellType.Number32:
            case CellType.Number34:
            case CellType.Number36:
                return CellColor.Red;
            case CellType.Number0:
            case CellType.Number00:
                return CellColor.Green;
            case CellType.Unknown:
                return CellColor.Unknown;
            // Every outcome not listed above falls here and counts as Black.
            default:
                return CellColor.Black;
        }
    }
}
