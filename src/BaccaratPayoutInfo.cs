/*
 * Holds the payout amount for one bet cell, created from values, from the AMOUNT and TYPE
 * attributes of an XML element, or by copying. The static Clone gives a new array of per-element
 * copies.
 */
using System.Xml.Linq;

public class BaccaratPayoutInfo
{
    public BaccaratPayoutInfo()
    {
    }

    public BaccaratPayoutInfo(double _Amount, BccCellType _CellType)
    {
        Amount = _Amount;
        CellType = _CellType;
    }

    public BaccaratPayoutInfo(XElement _Payout)
    {
        Amount = _Payout.GetDoubleAttr("AMOUNT");
        // A TYPE value that does not parse falls back to BccCellType.UNKNOWN.
        CellType = _Payout.GetEnumAttr<BccCellType>("TYPE", BccCellType.UNKNOWN, true);
    }

    public double Amount { get; set; }

    public BccCellType CellType { get; set; }

    public BaccaratPayoutInfo Clone()
    {
        return new BaccaratPayoutInfo
        {
            CellType = CellType,
            Amount = Amount
        };
    }

    public static BaccaratPayoutInfo Parse(XElement _Baccarat)
    {
        return new BaccaratPayoutInfo(_Baccarat);
    }

    /// <summary>
    /// A null array gives null; otherwise each element is copied into a new array of the same
    /// length.
    /// </summary>
    public static BaccaratPayoutInfo[] Clone(BaccaratPayoutInfo[] _Payouts)
    {
        BaccaratPayoutInfo[] clones = null;
        if (_Payouts != null)
        {
            clones = new BaccaratPayoutInfo[_Payouts.Length];
            for (int i = 0; i < _Payouts.Length; i++)
            {
                clones[i] = _Payouts[i].Clone();
            }
        }
        return clones;
    }
}
