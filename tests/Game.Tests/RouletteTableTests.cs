/*
 * Tests the roulette table's bet spots and its spin event using bare game objects instead of a
 * loaded scene. A bet spot is a Cell initialised against a Roulette whose private chip store is
 * set by reflection. The tap test builds a two-layer collider under a CollisionGroup, and the
 * chip-track test constructs animation arguments three times on one track. The event test pushes a
 * desk notification through NetUtils.ProcessDesk and EventBuffer while a handler on
 * EventSink.GameActionSpin captures the result. The Engine collection keeps these tests from
 * running in parallel with other tests in that collection.
 */
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The roulette table's jobs: a bet spot's numbers and payout, and a spin pushed by the server
    /// reaching the table as a typed event.
    /// </summary>
    [Collection("Engine")]
    public class RouletteTableTests
    {
        #region Bet spots

        /// <summary>
        /// A cell as the table makes it from its cloth: the scene gives the table its chip store.
        /// </summary>
        static Cell MakeCell(params CellType[] _Types)
        {
            var table = new GameObject("Roulette").AddComponent<Roulette>();
            var store = new GameObject("ChipStore").AddComponent<ChipStoreRoulette>();
            // GetField matches the private field by its name string, so renaming m_ChipStore makes
            // it return null and this line throw a NullReferenceException rather than fail an
            // assertion.
            typeof(Roulette).GetField("m_ChipStore", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(table, store);
            var cell = new GameObject("Cell").AddComponent<Cell>();
            cell.Init(table, _Types, 0, new BetMinMax { MinBet = 1, MaxBet = 100 });
            return cell;
        }

        [Fact]
        public void BetSpotCoversItsNumbersAndPaysByHowManyItCovers()
        {
            var straight = MakeCell(CellType.Number17);
            var split = MakeCell(CellType.Number0, CellType.Number00);
            // Maps 1 to 12 through Cell.IntToType, giving a spot that covers the first dozen.
            var dozen = MakeCell(Enumerable.Range(1, 12).Select(Cell.IntToType).ToArray());

            // One bit per number: 0 is bit 0, 17 bit 17, 00 bit 37.
            Assert.Equal(1UL << 17, straight.Hash);
            // 0 and 00 are bits 0 and 37, so the split's hash is 1 + 2^37, and decoding it must
            // give the two types back in that order.
            Assert.Equal(1UL | (1UL << 37), split.Hash);
            Assert.Equal(new[] { CellType.Number0, CellType.Number00 }, Cell.GetCellTypesByHash(split.Hash));

            // Each expected win is the stake times 36 divided by the count of covered numbers,
            // minus one: 10 × (36/1 − 1) = 350, 10 × (36/2 − 1) = 170 and 10 × (36/12 − 1) = 20. A
            // result outside the spot wins 0.
            Assert.Equal(350.0, straight.CountWin(10, CellType.Number17));
            Assert.Equal(0.0, straight.CountWin(10, CellType.Number18));
            Assert.Equal(170.0, split.CountWin(10, CellType.Number00));
            Assert.Equal(20.0, dozen.CountWin(10, CellType.Number12));
            Assert.Equal(0.0, dozen.CountWin(10, CellType.Number13));
        }

        [Fact]
        public void TapRayPicksTheBetSpotAheadOfItsOriginNotOneBehind()
        {
            // A cloth at height 0 under a rail at height 2; the ray starts between them, looking down.
            var mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(0, 2, 0), new Vector3(0, 2, 1), new Vector3(1, 2, 0),
                                    new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 0) };
            // Vertices 0 to 2 make the rail triangle at height 2, and 3 to 5 make the cloth at
            // height 0. The point at x 0.2, z 0.2 lies inside both.
            mesh.triangles = new[] { 0, 1, 2, 3, 4, 5 };
            var group = new GameObject("Cells").AddComponent<CollisionGroup>();
            var spot = new GameObject("Cell");
            spot.transform.parent = group.transform;
            var collider = spot.AddComponent<MeshCollider>();
            collider.sharedMesh = mesh;
            CollisionMesh.Replace(collider);

            // The ray starts at height 1, so the rail is one unit behind it and the cloth one unit
            // ahead. A hit at y 0 shows that only the triangle in front was taken.
            var hit = group.Hit(new Ray(new Vector3(0.2f, 1, 0.2f), Vector3.down), 1);

            Assert.NotNull(hit);
            Assert.Equal(0f, hit.Point.y, 3);
        }

        [Fact]
        public void ChipTrackKeepsTenTimesItsSpeedOverRepeatedTableTransitions()
        {
            var table = new GameObject("Roulette").AddComponent<Roulette>();
            var track = new GameObject("ChipTrack");
            // An empty clip registered under this exact name gives the track an animation state
            // whose speed the assertion reads.
            track.AddComponent<Animation>().AddClip(new AnimationClip(), "Roulette_for-Engine_12");

            // Enlarge, back, enlarge again: each transition makes the track's argument afresh.
            new TableAnimationManager.AnimationArg(track, null, table, 0, false, 0, 10.0f);
            new TableAnimationManager.AnimationArg(track, null, table, 0, true, 0, 10.0f);
            new TableAnimationManager.AnimationArg(track, null, table, 0, false, 0, 10.0f);

            // Each construction passes 10, so the state must read 10 after all three, not a value
            // carried over or multiplied between transitions.
            Assert.Equal(10f, TableAnimationManager.GetAnimationState(track).speed);
        }

        #endregion

        #region Server events

        [Fact]
        public void SpinPushedForTheTableArrivesAsATypedSpinEvent()
        {
            const ulong table = 912;
            GameActionSpinEventArgs spin = null;
            GameActionSpinEventHandler handler = _Args => spin = _Args;
            // The handler and the listening are both undone in the finally block, so a failing
            // step does not leave them attached for later tests.
            EventSink.GameActionSpin += handler;
            EventBuffer.BeginListenTable(table);
            try
            {
                // The bet's CELL attribute carries the bitmask of 17 and 20, which the parsed bet
                // must decode back into the two cell types.
                var cells = Cell.GetHashForCellTypes(CellType.Number17, CellType.Number20);
                var notify = XDocument.Parse(
                    "<R><R NOTIFY='desk' DESKID='912'/><P><DESK ID='912' GID='" + (uint)GameID.ROULETTE + "'>" +
                    "<EVENT TYPE='spin' ID='7' TIMEOUT='25000' NUMBER='17' MAGIC='3' BALL='1' DIRECTION='1' TIMEOUT_MIN='4000' TIMEOUT_MAX='9000'>" +
                    "<PLAYERS/>" +
                    "<BETS><BET PLAYER_ID='5' CELL='" + cells + "' AMOUNT='10' PAYOUT='170'/></BETS></EVENT>" +
                    "<EVENT TYPE='sitngo' ROUND='2' ISOVER='1'><PARTICIPANTS><PLAYER ID='5' AMOUNT='1070' POSITION='1'/></PARTICIPANTS></EVENT>" +
                    "</DESK></P></R>");

                // ProcessDesk returns an action that is invoked at once. The spin reaches the
                // handler only when EventBuffer.Update runs the table's queue, which must return
                // true here.
                Network.NetUtils.ProcessDesk(notify)();
                Assert.True(EventBuffer.Update(table));
            }
            finally
            {
                EventSink.GameActionSpin -= handler;
                EventBuffer.FinishListenTable(table);
            }

            Assert.NotNull(spin);
            Assert.Equal(7UL, spin.ID);
            Assert.Equal(CellType.Number17, spin.Result);
            // TIMEOUT 25000 is expected as about 25 seconds left, with a second of slack for time
            // passed before the read.
            Assert.InRange(spin.Remaining, 24f, 25f);
            Assert.Equal(1, spin.BallDirection);
            Assert.Equal(4000f, spin.MinSpinTime);
            Assert.Empty(spin.Players);
            var bet = Assert.IsType<RouletteBetInfo>(spin.Bets.Single());
            Assert.Equal(new[] { CellType.Number17, CellType.Number20 }, bet.Cells);
            Assert.Equal(170.0, bet.Payout);
            // The second EVENT, of type sitngo, is expected to show up on the spin's SitngoState
            // with its ROUND and ISOVER values.
            Assert.True(spin.SitngoState.IsOver);
            Assert.Equal(2, spin.SitngoState.Round);
        }

        #endregion
    }
}
