/*
 * Checks that BaccaratStatInfo reads game counts, win ratios, road cells and the predicted next
 * cells from a STATS element. It also checks that a missing element yields empty statistics and
 * that unknown cell names are dropped.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Xunit;

namespace Game.Tests
{
    public class BlackjackBaccaratTests
    {
        #region Baccarat roads

        /// <summary>
        /// Mixes case on purpose ('player' in lower case) and leaves out COCKROACH_PIG and
        /// P_COCKROACH_PIG, so the tests can check defaults.
        /// </summary>
        const string STATS = @"<STATS GAMES='3' PLAYER='1' BANKER='1' TIE='1' PLAYER_PAIR='1' BANKER_PAIR='0'
                                       P_BIG_EYE_BOY='BANK' B_SMALL_ROAD='player'>
            <BIG_ROAD>
              <VALUE><CELL TYPES='BANK,PLAYERPAIR'/><CELL TYPES='TIE'/></VALUE>
              <VALUE><CELL TYPES='PLAYER'/></VALUE>
            </BIG_ROAD>
            <BEAD_PLATE><VALUE><CELL TYPES='BANK'/><CELL TYPES='TIE'/><CELL TYPES='PLAYER'/></VALUE></BEAD_PLATE>
          </STATS>";

        [Fact]
        public void RoadStatisticsAreReadFromTheStatsNode()
        {
            var stat = new BaccaratStatInfo(XElement.Parse(STATS));

            Assert.Equal(3, stat.GamesCount);
            Assert.Equal(2, stat.BigRoad.Count);
            // A CELL's comma-separated TYPES become one list per cell, kept in the order written.
            Assert.Equal(new List<BccCellType> { BccCellType.BANK, BccCellType.PLAYERPAIR }, stat.BigRoad.Values[0].Types[0]);
            Assert.Equal(new List<BccCellType> { BccCellType.TIE }, stat.BigRoad.Values[0].Types[1]);
            Assert.Equal(3, stat.BeadPlate.Values[0].Types.Count);
            // A road whose element is absent has no values rather than being null.
            Assert.Equal(0, stat.CockroachPig.Count);
            Assert.Equal(BccCellType.BANK, stat.PWonBigEyeBoyFuture);
            // The lower-case 'player' still reads as PLAYER, so prediction names are matched
            // without regard to case.
            Assert.Equal(BccCellType.PLAYER, stat.BWonSmallRoadFuture);
            // An absent prediction attribute gives UNKNOWN.
            Assert.Equal(BccCellType.UNKNOWN, stat.PWonCockroachPigFuture);
            // One player win in three games gives 33.3, checked to one decimal place.
            Assert.Equal(33.3f, stat.PlayerWonRatio, 1);
            Assert.Equal(0f, stat.BankerPairWonRatio);
        }

        [Fact]
        public void RoadStatisticsOfATableWithoutStatsAreEmpty()
        {
            // A table without a STATS element passes null.
            var stat = new BaccaratStatInfo(null);

            Assert.Equal(0, stat.GamesCount);
            Assert.Equal(0, stat.BigRoad.Count);
            // No game played: the ratios stay 0 instead of dividing by zero.
            Assert.Equal(0f, stat.TieWonRatio);
        }

        [Fact]
        public void RoadCellsSkipNamesThatAreNoCell()
        {
            var stat = new BaccaratStatInfo(XElement.Parse("<STATS><SMALL_ROAD><VALUE><CELL TYPES='bank, UNKNOWN,DRAGON,9'/></VALUE></SMALL_ROAD></STATS>"));

            // From 'bank, UNKNOWN,DRAGON,9' only BANK is kept; UNKNOWN, DRAGON and 9 are dropped.
            Assert.Equal(new List<BccCellType> { BccCellType.BANK }, stat.SmallRoad.Values[0].Types[0]);
        }

        #endregion
    }
}
