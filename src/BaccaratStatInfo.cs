using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Statistics of a baccarat shoe read from a STATS node: the win counts of each cell, the five
/// roads and the marks the derived roads would get if the player or the banker won next.
/// </summary>
/// <example>
/// &lt;STATS GAMES="3" PLAYER="1" BANKER="1" TIE="1" PLAYER_PAIR="1" BANKER_PAIR="0"
///        P_BIG_EYE_BOY="BANK" B_BIG_EYE_BOY="PLAYER" ...&gt;
///   &lt;BIG_ROAD&gt;&lt;VALUE&gt;&lt;CELL TYPES="BANK"/&gt;&lt;CELL TYPES="TIE"/&gt;&lt;/VALUE&gt;...&lt;/BIG_ROAD&gt;
///   &lt;BEAD_PLATE&gt;... &lt;BIG_EYE_BOY&gt;... &lt;SMALL_ROAD&gt;... &lt;COCKROACH_PIG&gt;...
/// &lt;/STATS&gt;
/// </example>
public class BaccaratStatInfo
{
    public enum StatType
    {
        BigRoad,
        BigEyeBoy,
        SmallRoad,
        CockoroachPig,
        BeadPlate
    }

    #region Nested

    /// <summary>
    /// One entry of a road: the results it shows, each a list of the cells that won
    /// (e.g. BANK and PLAYERPAIR).
    /// </summary>
    public class StatValue
    {
        public List<List<BccCellType>> Types = new List<List<BccCellType>>();

        public StatValue() { }

        public StatValue(XElement _Node)
        {
            foreach (XElement cell in _Node.SelectElements("CELL"))
            {
                Types.Add(ParseTypes(cell.GetStrAttr("TYPES", string.Empty)));
            }
        }
    }

    /// <summary>
    /// One road: its entries in the order they were played.
    /// </summary>
    public class Stat
    {
        public StatValue[] Values = new StatValue[0];

        public int Count { get { return Values.Length; } }

        public Stat() { }

        public Stat(XElement _Node)
        {
            if (_Node == null)
                return;

            Values = _Node.SelectElements("VALUE").Select(_Value => new StatValue(_Value)).ToArray();
        }
    }

    #endregion

    #region Properties

    public int GamesCount;

    public int PlayerWon;
    public int BankerWon;
    public int TieWon;
    public int PlayerPairWon;
    public int BankerPairWon;

    public Stat BigRoad = new Stat();
    public Stat BeadPlate = new Stat();
    public Stat BigEyeBoy = new Stat();
    public Stat SmallRoad = new Stat();
    public Stat CockroachPig = new Stat();

    public BccCellType PWonBigEyeBoyFuture = BccCellType.UNKNOWN;
    public BccCellType PWonSmallRoadFuture = BccCellType.UNKNOWN;
    public BccCellType PWonCockroachPigFuture = BccCellType.UNKNOWN;
    public BccCellType BWonBigEyeBoyFuture = BccCellType.UNKNOWN;
    public BccCellType BWonSmallRoadFuture = BccCellType.UNKNOWN;
    public BccCellType BWonCockroachPigFuture = BccCellType.UNKNOWN;

    /// <summary>
    /// Shares of the games played, in percent (33.3 for one game in three); 0 before any game.
    /// </summary>
    public float PlayerWonRatio { get { return Ratio(PlayerWon); } }
    public float BankerWonRatio { get { return Ratio(BankerWon); } }
    public float TieWonRatio { get { return Ratio(TieWon); } }
    public float PlayerPairWonRatio { get { return Ratio(PlayerPairWon); } }
    public float BankerPairWonRatio { get { return Ratio(BankerPairWon); } }

    #endregion

    #region Operations

    public BaccaratStatInfo() { }

    /// <summary>
    /// A null node (a table with no STATS yet) gives empty statistics.
    /// </summary>
    public BaccaratStatInfo(XElement _Stats)
    {
        if (_Stats == null)
            return;

        GamesCount = _Stats.GetIntAttr("GAMES", 0);
        PlayerWon = _Stats.GetIntAttr("PLAYER", 0);
        BankerWon = _Stats.GetIntAttr("BANKER", 0);
        TieWon = _Stats.GetIntAttr("TIE", 0);
        PlayerPairWon = _Stats.GetIntAttr("PLAYER_PAIR", 0);
        BankerPairWon = _Stats.GetIntAttr("BANKER_PAIR", 0);

        BigRoad = new Stat(_Stats.SelectSingleElement("BIG_ROAD"));
        BeadPlate = new Stat(_Stats.SelectSingleElement("BEAD_PLATE"));
        BigEyeBoy = new Stat(_Stats.SelectSingleElement("BIG_EYE_BOY"));
        SmallRoad = new Stat(_Stats.SelectSingleElement("SMALL_ROAD"));
        CockroachPig = new Stat(_Stats.SelectSingleElement("COCKROACH_PIG"));

        PWonBigEyeBoyFuture = _Stats.GetEnumAttr("P_BIG_EYE_BOY", BccCellType.UNKNOWN, true);
        PWonSmallRoadFuture = _Stats.GetEnumAttr("P_SMALL_ROAD", BccCellType.UNKNOWN, true);
        PWonCockroachPigFuture = _Stats.GetEnumAttr("P_COCKROACH_PIG", BccCellType.UNKNOWN, true);
        BWonBigEyeBoyFuture = _Stats.GetEnumAttr("B_BIG_EYE_BOY", BccCellType.UNKNOWN, true);
        BWonSmallRoadFuture = _Stats.GetEnumAttr("B_SMALL_ROAD", BccCellType.UNKNOWN, true);
        BWonCockroachPigFuture = _Stats.GetEnumAttr("B_COCKROACH_PIG", BccCellType.UNKNOWN, true);
    }

    private float Ratio(int _Won)
    {
        return GamesCount > 0 ? _Won * 100f / GamesCount : 0f;
    }

    /// <summary>
    /// "BANK,PLAYERPAIR" gives [BANK, PLAYERPAIR]; names that are no cell are skipped.
    /// </summary>
    private static List<BccCellType> ParseTypes(string _Types)
    {
        var result = new List<BccCellType>();
        foreach (string name in _Types.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            BccCellType type;
            if (Enum.TryParse(name, true, out type) && Enum.IsDefined(typeof(BccCellType), type) && type != BccCellType.UNKNOWN)
                result.Add(type);
        }
        return result;
    }

    #endregion
}
