/*
 * Exercises the roulette client's support code through its results: a state graph and a state
 * machine asset that route to a goal state along the shortest or cheapest path, splines sampled by
 * parameter or at even speed, a clock-driven pool of timed states, and chip exchangers that split
 * amounts into chips. It also covers a recorded spin track read from a binary stream, purchase
 * tracking and lobby category parsing. The tests drive the code through its calls in order (Init
 * before Goto, then repeated updates) and check the outputs or an event log shared with small
 * helper subclasses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChipsSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests grouped by subsystem in regions; each helper class in a region exists only to log
    /// calls or supply data for that region's tests.
    /// </summary>
    public class ChipsRouletteTests
    {
        #region FSM graph
        enum Finger { Hidden, Shown, Pressed, Dragged }

        /// <summary>
        /// Transition that writes its start and finish into a list shared with the test, so the
        /// callbacks of every edge the graph walks can be checked as one ordered sequence.
        /// </summary>
        class RecordingTransition : FSMTransition
        {
            readonly List<string> m_Log;
            public RecordingTransition(Enum _Src, Enum _Dst, List<string> _Log) : base(_Src, _Dst) { m_Log = _Log; }
            /// <summary>
            /// Logs source, destination and the target passed in; the expected log shows that
            /// target is the edge's own destination, not the final goal.
            /// </summary>
            public override void OnStart(Enum _Target) { m_Log.Add("start " + SrcState + ">" + DstState + "@" + _Target); }
            public override void OnFinish(Enum _Target) { m_Log.Add("finish " + SrcState + ">" + DstState); }
        }

        [Fact]
        public void FsmGraphWalksTheShortestPathAndFinishesOnTheTargetLoop()
        {
            var log = new List<string>();
            var graph = new FSMGraph();
            // A longer way round, registered first, that the search must not take.
            graph.CreateSingleLine(new RecordingTransition(Finger.Hidden, Finger.Dragged, log));
            graph.CreateSingleLine(new RecordingTransition(Finger.Dragged, Finger.Shown, log));
            graph.CreateDoubleLine(new RecordingTransition(Finger.Hidden, Finger.Shown, log));
            graph.CreateDoubleLine(new RecordingTransition(Finger.Shown, Finger.Pressed, log));
            // A self-loop on the goal: once the graph arrives it starts this edge, as the last log
            // entry shows, yet IsChanging still reads false afterwards.
            graph.CreateSingleLine(new RecordingTransition(Finger.Pressed, Finger.Pressed, log));
            var started = new List<Enum>();
            var finished = new List<Enum>();
            graph.OnStartChangeState += started.Add;
            graph.OnFinishChangeState += finished.Add;

            graph.Init(Finger.Hidden);
            graph.Goto(Finger.Pressed);
            Assert.True(graph.IsChanging);
            // Five updates are more than the two edges of the route need, so the log also shows
            // that nothing but the goal's loop runs after arrival.
            for (int i = 0; i < 5; ++i) graph.Update();

            // The change events fire once for the whole route: start with the state left, finish
            // with the goal, and none for Shown in between.
            Assert.Equal(new Enum[] { Finger.Hidden }, started);
            Assert.Equal(new Enum[] { Finger.Pressed }, finished);
            Assert.False(graph.IsChanging);
            // Hidden>Shown>Pressed is two edges against three for Hidden>Dragged>Shown>Pressed, so
            // the path registered first is passed over.
            Assert.Equal(new[] { "start Hidden>Shown@Shown", "finish Hidden>Shown", "start Shown>Pressed@Pressed",
                "finish Shown>Pressed", "start Pressed>Pressed@Pressed" }, log);
        }
        #endregion

        #region State machine asset
        /// <summary>
        /// Transition asset that keeps the base start behaviour and then logs source&gt;destination
        /// names into the test's list.
        /// </summary>
        class LoggedTransition : SMTransition
        {
            public List<string> Log;
            public override void OnStart(SMState _Src, SMState _Dst) { base.OnStart(_Src, _Dst); Log.Add(_Src.Name + ">" + _Dst.Name); }
        }

        [Fact]
        public void StateMachineAssetTakesTheCheapestPathOneEdgePerUpdate()
        {
            var log = new List<string>();
            var asset = ScriptableObject.CreateInstance<SMGraph>();
            // Local helpers: each state and edge is created as a ScriptableObject and added to the
            // asset's lists, and every edge's transition shares the one log.
            SMState State(string _Name)
            {
                var state = ScriptableObject.CreateInstance<SMState>();
                state.Name = _Name;
                asset.States.Add(state);
                return state;
            }
            void Edge(SMState _Src, SMState _Dst, float _Weight)
            {
                var edge = ScriptableObject.CreateInstance<SMEdge>();
                edge.Src = _Src; edge.Dst = _Dst;
                var transition = ScriptableObject.CreateInstance<LoggedTransition>();
                transition.Log = log; transition.Weight = _Weight;
                edge.Transition = transition;
                asset.Edges.Add(edge);
            }
            SMState idle = State("Idle"), zoom = State("Zoom"), table = State("Table"), wheel = State("Wheel");
            // The direct edge costs 5 while Idle>Zoom>Table>Wheel costs 1 + 1 + 1 = 3, so the
            // three-edge route wins.
            Edge(idle, wheel, 5f);
            Edge(idle, zoom, 1f);
            Edge(zoom, table, 1f);
            Edge(table, wheel, 1f);

            // Loading the asset builds its transition map, as Unity does for an asset on disk.
            var graph = UnityEngine.Object.Instantiate(asset);
            var finished = new List<string>();
            graph.OnTransitionFinish += _T => finished.Add(_T.Dst.Name);
            graph.Init("Idle");
            graph.Goto("Wheel");
            // Four updates for three edges: the log holds one entry per edge, so the fourth update
            // starts nothing.
            for (int i = 0; i < 4; ++i) graph.DoUpdate();

            Assert.Equal(new[] { "Idle>Zoom", "Zoom>Table", "Table>Wheel" }, log);
            // The finish event reports each reached state in turn, the intermediate ones included.
            Assert.Equal(new[] { "Zoom", "Table", "Wheel" }, finished);
            Assert.Equal("Wheel", graph.CurState.Name);
            Assert.Null(graph.CurTransition);
            // No edge leads back: the state is set at once, with no transition.
            graph.Goto("Idle");
            Assert.Equal("Idle", graph.CurState.Name);
            // Still three entries: the direct jump called no transition's OnStart.
            Assert.Equal(3, log.Count);
        }
        #endregion

        #region Splines
        /// <summary>
        /// Builds a two-node spline asset with the same tangent on both ends.
        /// </summary>
        static SplineSerialized Line(Vector3 _From, Vector3 _To, Vector3 _Tangent)
        {
            var asset = ScriptableObject.CreateInstance<SplineSerialized>();
            asset.Nodes = new[] { new SplineNode { Position = _From, Tangent = _Tangent }, new SplineNode { Position = _To, Tangent = _Tangent } };
            return asset;
        }

        [Fact]
        public void SplineAssetGivesPositionsAtConstantSpeed()
        {
            // Zero tangents make the Hermite curve ease in and out along the x axis.
            var hermite = Line(Vector3.zero, new Vector3(10, 0, 0), Vector3.zero).GetSpline();
            // With zero tangents only the end-point basis 3t² − 2t³ moves the point: at t = 0.25
            // it is 0.1875 − 0.03125 = 0.15625, times 10 gives 1.5625, short of the 2.5 an even
            // walk would reach.
            Assert.Equal(1.5625f, hermite.Get(0.25f).x, 3);

            // Resampled by distance, the quarter point lands near x = 2.5 (checked to one
            // decimal), and t = 1 lands exactly on the end.
            var even = new ConstantVelocitySpline3(hermite, 10);
            Assert.Equal(10f, even.Length, 3);
            Assert.Equal(2.5f, even.Get(0.25f).x, 1);
            Assert.Equal(new Vector3(10, 0, 0), even.Get(1f));

            // A straight path keeps only its two ends once the points in line are dropped.
            var points = SplineUtility.FromTo(even, 0.1f);
            Assert.Equal(new[] { Vector3.zero, new Vector3(10, 0, 0) }, points);
            Assert.Empty(SplineUtility.FromTo(even, 0.8f, 0.2f));
        }

        [Fact]
        public void CurvedSplinesPassThroughTheirInnerPointsAndKeepTheBends()
        {
            var p = new[] { new Vector3(-1, 0, 0), Vector3.zero, new Vector3(4, 4, 0), new Vector3(8, 0, 0), new Vector3(9, 0, 0) };
            // Centripetal Catmull-Rom over five points: the first and last only shape the ends,
            // and the curve starts on p[1].
            var catmull = new CatmullRomSpline3(CatmullRomSpline3.Kind.Centripetal, p);
            Assert.True(Vector3.Distance(p[1], catmull.Get(0f)) < 1e-4f);
            // The asserted parameters are 0 for p[1], 0.5 for p[2] and 2 for p[3], so the
            // parameter does not advance one unit per segment.
            Assert.True(Vector3.Distance(p[2], catmull.Get(0.5f)) < 1e-3f);
            Assert.True(Vector3.Distance(p[3], catmull.Get(2f)) < 1e-4f);
            Assert.Equal(Vector3.zero, new CatmullRomSpline3(CatmullRomSpline3.Kind.Chordal, p[1], p[2], p[3]).Get(0.5f));

            var bezier = new QuadraticBezierSpline3(Vector3.zero, new Vector3(5, 10, 0), new Vector3(10, 0, 0));
            // A quadratic Bezier at t = 0.5 weighs its points 0.25, 0.5 and 0.25: x = 0 + 2.5 +
            // 2.5 = 5 and y = 0.5 × 10 = 5.
            Assert.Equal(new Vector3(5, 5, 0), bezier.Get(0.5f));
            var bent = SplineUtility.FromTo(bezier, 0.1f);
            // The bend keeps inner points, unlike the straight line above, while both ends stay
            // exact.
            Assert.True(bent.Count > 2);
            Assert.Equal(Vector3.zero, bent.First());
            Assert.Equal(new Vector3(10, 0, 0), bent.Last());
        }
        #endregion

        #region States pool
        /// <summary>
        /// Test state with fixed start and stop times that logs its Start, its Stop and each Update
        /// with the time it was given.
        /// </summary>
        class TimedState : IState
        {
            readonly List<string> m_Log;
            readonly string m_Name;
            public TimedState(string _Name, float _Start, float _Stop, List<string> _Log) { m_Name = _Name; StartTime = _Start; StopTime = _Stop; m_Log = _Log; }
            public bool IsInited { get; set; }
            public float StartTime { get; private set; }
            public float StopTime { get; private set; }
            public void Start() { m_Log.Add(m_Name + " start"); }
            public void Stop() { m_Log.Add(m_Name + " stop"); }
            public void Update(float _Time) { m_Log.Add(m_Name + " @" + _Time); }
        }

        [Fact]
        public void StatesPoolRunsItsStatesOnTheClock()
        {
            var log = new List<string>();
            var pool = new StatesPool();
            // Windows 0–2, 3–5 and 5–9, added in time order.
            pool.Add(new TimedState("bets", 0f, 2f, log));
            pool.Add(new TimedState("spin", 3f, 5f, log));
            pool.Add(new TimedState("payout", 5f, 9f, log));

            pool.Update(1f);
            // At 2.5 bets is past its stop and spin is not yet due, so the pool stops bets and has
            // no current state.
            pool.Update(2.5f);
            Assert.Null(pool.Current);
            // Jumping to 6 passes spin's whole window: it is started and stopped with no Update,
            // then payout starts and gets the update at 6.
            pool.Update(6f);
            Assert.Equal(new[] { "bets start", "bets @1", "bets stop", "spin start", "spin stop", "payout start", "payout @6" }, log);
            // Only payout remains; finished states leave the pool.
            Assert.Equal(1, pool.Length);
        }

        [Fact]
        public void StatesPoolStopsEveryStateOrDropsTheUnstarted()
        {
            var log = new List<string>();
            var pool = new StatesPool();
            pool.Add(new TimedState("a", 0f, 5f, log));
            pool.Add(new TimedState("b", 5f, 9f, log));
            pool.Start(1f);
            // Stopping the current state also takes the later one through its start and stop, so
            // every state ends stopped.
            pool.StopCurrent();
            Assert.Equal(new[] { "a start", "a stop", "b start", "b stop" }, log);

            log.Clear();
            pool.Add(new TimedState("c", 0f, 5f, log));
            pool.Add(new TimedState("d", 5f, 9f, log));
            pool.Start(1f);
            // StopAll stops only the started state; d is dropped without a Start or Stop, and the
            // pool is left empty.
            pool.StopAll();
            Assert.Equal(new[] { "c start", "c stop" }, log);
            Assert.Null(pool.First);
        }
        #endregion

        #region Chip exchange
        /// <summary>
        /// Chip table for the exchangers: the nth cost goes to the chip type whose value is n + 1;
        /// an unknown type costs 0, and an unknown cost gives the default type.
        /// </summary>
        class ChipCosts : IChipInfoProvider, IChipInfoData
        {
            readonly Dictionary<ChipType, long> m_Costs = new Dictionary<ChipType, long>();
            public ChipCosts(params long[] _Costs) { for (int i = 0; i < _Costs.Length; ++i) m_Costs[(ChipType)(i + 1)] = _Costs[i]; }
            public long[] ChipCategories() { return m_Costs.Values.ToArray(); }
            public ChipType GetChipTypeByCost(long _Cost) { return m_Costs.FirstOrDefault(_P => _P.Value == _Cost).Key; }
            public long GetChipCostByType(ChipType _Type) { return m_Costs.TryGetValue(_Type, out var cost) ? cost : 0; }
            public float ChipWidth() { return 1f; }
            public int GetMaxChipNominalTextLength() { return 3; }
        }

        /// <summary>
        /// Five costs, so ChipType values 1 to 5 map to 1, 5, 25, 100 and 500.
        /// </summary>
        static readonly ChipCosts Costs = new ChipCosts(1, 5, 25, 100, 500);

        [Fact]
        public void ChipExchangerSplitsAnAmountIntoTheFewestChips()
        {
            // 130 = 100 + 25 + 5, three chips, the fewest possible, listed from the largest chip
            // down.
            var chips = new DefaultChipExchanger(Costs).Exchange(130);
            Assert.Equal(new[] { ChipType.Yellow, ChipType.Blue, ChipType.Green }, chips);
            // ChipMath gives the same split, and 26 chips of 5, also 130, are changed down to the
            // same three.
            Assert.Equal(chips, ChipMath.ChangeChips(Costs, 130, true));
            Assert.Equal(new[] { ChipType.Yellow, ChipType.Blue, ChipType.Green },
                ChipMath.ChangeDownChips(Costs, Enumerable.Repeat(ChipType.Green, 26).ToList()));
        }

        [Fact]
        public void ChipExchangeRulesForLimitsAndAmountsThatDoNotSplit()
        {
            // More than the largest chip times the limit: the greedy fallback, capped at the limit.
            Assert.Equal(new[] { ChipType.Purple, ChipType.Purple, ChipType.Purple }, new DefaultChipExchanger(Costs).Exchange(2000, 3));
            // No exact split: the greedy fallback, and one smallest chip when nothing fits.
            var noOnes = new ChipCosts(5, 25, 100);
            // With costs 5, 25 and 100, 33 has no exact split: greedy takes 25 and 5 and drops the
            // 3 left; an amount of 3 alone still yields one 5-chip.
            Assert.Equal(new[] { ChipType.Green, ChipType.Red }, new DefaultChipExchanger(noOnes).Exchange(33));
            Assert.Equal(new[] { ChipType.Red }, new DefaultChipExchanger(noOnes).Exchange(3));
            // The maximum exchanger prefers the small chips within the limit.
            Assert.Equal(Enumerable.Repeat(ChipType.Red, 12), new MaximumChipExchanger(Costs).Exchange(12, 20));
            // An amount of 0 yields no chips.
            Assert.Empty(ChipMath.ChangeChips(Costs, 0, true));
        }

        [Fact]
        public void FulFillExchangerRestacksOverTheLimitAndKeepsTheValue()
        {
            var exchanger = new FulFillChipExchanger(Costs);
            // One 100-chip and five 1-chips: 105 in six chips, over the limit of 3.
            var stack = new List<ChipType> { ChipType.Yellow, ChipType.Red, ChipType.Red, ChipType.Red, ChipType.Red, ChipType.Red };
            var restacked = exchanger.Exchange(stack, 3);
            // Restacked as 100 + 5 with the value kept, while the input list still holds its six
            // chips.
            Assert.Equal(new[] { ChipType.Yellow, ChipType.Green }, restacked);
            Assert.Equal(6, stack.Count);
            var underLimit = exchanger.Exchange(stack, 10);
            // Under the limit the stack comes back with the same chips.
            Assert.Equal(stack, underLimit);
        }

        [Fact]
        public void ChipLabelShowsItsTextInWhite()
        {
            // The TextMesh sits on the Label object, which is where SetText's markup is read back
            // from.
            var chip = new GameObject("chip").AddComponent<global::Chip>();
            chip.Label = new GameObject("label");
            var text = chip.Label.AddComponent<TextMesh>();
            chip.SetText(2500);
            Assert.Equal("<color=#FFFFFFFF>" + Utility.CashToCompactString(2500) + "</color>", text.text);
        }
        #endregion

        #region Tracks
        /// <summary>
        /// Writes a spin record in the field order the Track constructor reads from its stream,
        /// then rewinds so reading starts at the first byte.
        /// </summary>
        static Track CompressedTrack()
        {
            var data = new MemoryStream();
            var w = new BinaryWriter(data);
            w.Write(true);                       // compressed layout
            w.Write(1); w.Write(3); w.Write(2);  // start, end and fall keys
            w.Write(true);                       // optimized
            w.Write(17);                         // winning zone
            foreach (var f in new float[] { 0, 0, 0, 6, 6, 6 }) w.Write(f);
            w.Write(1); w.Write((short)2); w.Write((byte)Track.BallSoundType.WOOD_STRIKE); w.Write((byte)51);
            w.Write(5);
            foreach (ushort x in new ushort[] { 0, 10923, 21845, 32768, 43690 }) { w.Write(x); w.Write((ushort)0); w.Write((ushort)65535); }
            w.Write(5);
            foreach (ushort a in new ushort[] { 0, 58254, 63715, 1820, 3641 }) w.Write(a);
            // Trailing float: by the wheel assertions below, the wheel's speed after the end key,
            // in radians per second.
            w.Write(2f);
            data.Position = 0;
            return new Track(0, new BinaryReader(data));
        }

        [Fact]
        public void TrackReadsARecordedSpinAndSamplesBallAndWheel()
        {
            var track = CompressedTrack();
            Assert.Equal(17, track.WinZone);
            // Durations count frames at 60 per second: end key 3 − start key 1 = 2 frames, fall
            // key 2 − 1 = 1 frame.
            Assert.Equal(2f / 60f, track.AnimationDuration, 4);
            Assert.Equal(1f / 60f, track.FallDuration, 4);

            // Times count from the start key (frame 1, x = 1).
            var ball = track.ApproximateBallPosition(0.5f / 60f);
            Assert.Equal(1.5f, ball.x, 2);
            Assert.Equal(6f, ball.z, 2);
            Assert.Equal(Track.BallSoundType.WOOD_STRIKE, track.GetBallSound(1f / 60f));
            Assert.Equal(0.2f, track.ApproximateBallVolume(1f / 60f), 2);
            // The same query repeated is expected to give −1 rather than 0.2.
            Assert.Equal(-1f, track.ApproximateBallVolume(1f / 60f));
            // Long after the end key the ball holds the end key's position, x = 3.
            Assert.True(Vector3.Distance(new Vector3(3, 0, 6), track.ApproximateBallPosition(1f)) < 1e-3f);

            // 350 to 10 degrees crosses zero forwards; after the end key the wheel turns on.
            Assert.Equal(360f, track.ApproximateWheelAngle(1.5f / 60f), 0);
            // 20 degrees in one frame is 20 × 60 = 1200 degrees per second.
            Assert.Equal(20f * 60f, track.ApproximateWheelSpeed(1.1f / 60f), 1f);
            // One second past the end key, at 2/60 s, the wheel has turned 2 radians beyond its
            // last angle of 10 degrees.
            Assert.Equal(10f + Mathf.Rad2Deg * 2f, track.ApproximateWheelAngle(1f + 2f / 60f), 0);
        }
        #endregion

        #region Install tracking
        [Fact]
        public void PurchaseIsTrackedAfterLaunchWithSeventyPercentOfTheRevenueInDollars()
        {
            // Init and then Purchase through the bridge; the assertions read the recorded events
            // and state of the static AppsFlyer class.
            AppsFlyerBridge.Init("dev-key", "app-id", "");
            AppsFlyerBridge.Purchase(42UL, "chips_pack_1", 10.0);

            Assert.True(AppsFlyer.LaunchTracked);
            Assert.Null(AppsFlyer.GCMProjectNumber);
            var purchase = AppsFlyer.TrackedEvents.Last(_Event => _Event.Key == AFInAppEvents.PURCHASE).Value;
            Assert.Equal("42", AppsFlyer.CustomerUserID);
            Assert.Equal("chips_pack_1", purchase[AFInAppEvents.CONTENT_ID]);
            // 10.0 paid is reported as 7.0: seventy percent, in USD.
            Assert.Equal(7.0, double.Parse(purchase[AFInAppEvents.REVENUE]), 6);
            Assert.Equal("USD", purchase[AFInAppEvents.CURRENCY]);
        }
        #endregion

        #region Roulette categories
        [Fact]
        public void RouletteCategoriesFromTheLobbyAreSortedByTheirStraightUpLimits()
        {
            var lobby = System.Xml.Linq.XElement.Parse(
                "<ROULETTE_LOBBY><TABLE_CATEGORIES>" +
                "<CATEGORY ID='high' BALANCE_MIN='100000'><BUYIN MIN_BUYIN='5000'/>" +
                "<CHIPS><CHIP VALUE='5000'/><CHIP VALUE='1000'/></CHIPS>" +
                "<BETS TOTAL='500000'><BET NUMBERS='1' MIN_AMOUNT='1000' MAX_AMOUNT='50000'/>" +
                "<BET NUMBERS='1' MIN_AMOUNT='1' MAX_AMOUNT='2'/><BET NUMBERS='18' MIN_AMOUNT='2000' MAX_AMOUNT='90000'/></BETS></CATEGORY>" +
                "<CATEGORY ID='low'><CHIPS><CHIP VALUE='10'/></CHIPS><BETS><BET NUMBERS='2' MIN_AMOUNT='10' MAX_AMOUNT='20'/></BETS></CATEGORY>" +
                "</TABLE_CATEGORIES></ROULETTE_LOBBY>");

            // ParseAll returns the base category type, so the list is cast back to read the
            // roulette fields.
            var categories = Category.ParseAll<RouletteCategory>(lobby.Element("TABLE_CATEGORIES").Elements("CATEGORY")).Cast<RouletteCategory>().ToList();

            // No straight-up bet in "low": its limits are zero, so it sorts first.
            Assert.Equal(new[] { "low", "high" }, categories.Select(_Category => _Category.ID));
            Assert.Equal(0.0, categories[0].Cell.MaxBet);
            // Missing attributes fall back to maximum values: BALANCE_MIN to long.MaxValue and
            // TOTAL to double.MaxValue.
            Assert.Equal(long.MaxValue, categories[0].MinBalance);
            Assert.Equal(double.MaxValue, categories[0].Total);

            var high = categories[1];
            // Chip values come back in ascending order whatever their order in the XML.
            Assert.Equal(new long[] { 1000, 5000 }, high.Chips);
            Assert.Equal(5000, high.Buyin.MinBuyin);
            Assert.Equal(100000, high.MinBalance);
            Assert.Equal(500000.0, high.Total);
            // The first entry for a number count wins.
            Assert.Equal(50000.0, high.Cell.MaxBet);
            Assert.Equal(90000.0, high.Bets[18].MaxBet);
            // The sort key is the straight-up bet's minimum: 1000 here, and 0 for low.
            Assert.Equal(1000, high.SortValue);
            // The limits text joins the straight-up minimum and maximum in compact cash form.
            Assert.Equal("$" + Utility.CashToCompactString(1000.0) + "/" + Utility.CashToCompactString(50000.0), high.BetsString());
        }
        #endregion
    }
}
