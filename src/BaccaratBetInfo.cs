/// <summary>
/// Holds one bet, the cell type it targets and its amount, with helpers that copy a single bet or a
/// whole array.
/// </summary>
public class BaccaratBetInfo
{
    public BccCellType CellType;
    public double Amount;
    
    public BaccaratBetInfo() { }
    public BaccaratBetInfo(BccCellType _CellType, double _Amount)
    {
        CellType = _CellType;
        Amount = _Amount;
    }

    public BaccaratBetInfo Clone()
    {
        return new BaccaratBetInfo { CellType = CellType, Amount = Amount };
    }

    /// <summary>
    /// A null array returns null. Each element must be non-null, because each one is cloned in
    /// turn.
    /// </summary>
    public static BaccaratBetInfo[] Clone(BaccaratBetInfo[] _Bets)
    {
        BaccaratBetInfo[] clonedBets = null;
        if (_Bets != null)
        {
            clonedBets = new BaccaratBetInfo[_Bets.Length];
            for (int i = 0; i < _Bets.Length; i++)
            {
                clonedBets[i] = _Bets[i].Clone();
            }
        }

        return clonedBets;
    }
}
