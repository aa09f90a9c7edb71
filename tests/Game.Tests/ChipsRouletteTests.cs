using System;
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class ChipsRouletteTests
    {
        #region FSM graph
        enum Finger { Hidden, Shown, Pressed, Dragged }

        class RecordingTransition : FSMTransition
        {
            readonly List<string> m_Log;
            public RecordingTransition(Enum _Src, Enum _Dst, List<string> _Log) : base(_Src, _Dst) { m_Log = _Log; }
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
            graph.CreateSingleLine(new RecordingTransition(Finger.Pressed, Finger.Pressed, log));
            var started = new List<Enum>();
            var finished = new List<Enum>();
            graph.OnStartChangeState += started.Add;
            graph.OnFinishChangeState += finished.Add;

            graph.Init(Finger.Hidden);
            graph.Goto(Finger.Pressed);
            Assert.True(graph.IsChanging);
            for (int i = 0; i < 5; ++i) graph.Update();

            Assert.Equal(new Enum[] { Finger.Hidden }, started);
            Assert.Equal(new Enum[] { Finger.Pressed }, finished);
            Assert.False(graph.IsChanging);
            Assert.Equal(new[] { "start Hidden>Shown@Shown", "finish Hidden>Shown", "start Shown>Pressed@Pressed",
                "finish Shown>Pressed", "start Pressed>Pressed@Pressed" }, log);
        }
        #endregion
    }
}
