/*
 * Tests the table event buffer, the game action queue and the Deferred promises. StepAction logs
 * its start and stop together with Time.frameCount, so the action tests can check in which frame
 * each action began and ended. The GameActionsPool is a component on a new GameObject, so it
 * advances with each frame the Engine runs, and the two pool tests destroy it when they finish.
 * The Deferred test steps no frames at all: its handlers run inside the Success and Fail calls, or
 * when they are added to a promise that has already ended.
 */
using System.Collections.Generic;
using GameActions;
using Promises;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class HubsEventsTests
    {
        /// <summary>
        /// Logs its steps with the frame they ran in; ends after the given number of updates
        /// (0: in Start) and queues its follow-up actions from Start, as the dealer actions do.
        /// </summary>
        class StepAction : GameAction
        {
            readonly string m_Name;
            readonly List<string> m_Log;
            readonly int m_Updates;
            /// <summary>
            /// Put into Pool in Start, so they run straight after this action, ahead of actions
            /// that were queued earlier.
            /// </summary>
            readonly GameAction[] m_FollowUps;
            /// <summary>
            /// Counts the updates seen so far. With m_Updates 2, the first Update sets it to 1 and
            /// the second to 2 and pops, so the action stops two frames after it starts.
            /// </summary>
            int m_Count;

            public StepAction(string _Name, List<string> _Log, int _Updates, params GameAction[] _FollowUps)
            {
                m_Name = _Name;
                m_Log = _Log;
                m_Updates = _Updates;
                m_FollowUps = _FollowUps;
            }

            public override void Start()
            {
                m_Log.Add(m_Name + " start " + Time.frameCount);
                foreach (GameAction action in m_FollowUps)
                    Pool.Add(action);
                // With zero updates the action pops in Start and ends in the same frame it began.
                if (m_Updates == 0)
                    Pop();
            }

            public override void Update()
            {
                if (++m_Count >= m_Updates)
                    Pop();
            }

            public override void Stop() { m_Log.Add(m_Name + " stop " + Time.frameCount); }

            /// <summary>
            /// Logs no frame number. The reset test's log holds only "long start" and "long abort",
            /// so an action ended by Reset gets Abort and no Stop.
            /// </summary>
            public override void Abort() { m_Log.Add(m_Name + " abort"); }
        }

        static GameActionsPool CreatePool()
        {
            // Being a component, the pool runs in the frames the Engine steps.
            return new GameObject("actions").AddComponent<GameActionsPool>();
        }

        [Fact]
        public void TableEventReachesTheEventSinkSubscriber()
        {
            const ulong TABLE = 900001;
            var received = new List<Network.CheckReadyEventArgs>();
            CheckReadyEventHandler handler = _Args => received.Add(_Args);
            EventSink.CheckReady += handler;
            // Only events of a table being listened to are kept; FinishListenTable in finally ends
            // the listening even when an assertion fails.
            EventBuffer.BeginListenTable(TABLE);
            try
            {
                var check = new Network.CheckReadyEventArgs(TABLE, "check-1");
                EventBuffer.Enqueue(check);
                // An event of a table nobody listens to is dropped.
                EventBuffer.Enqueue(new Network.CheckReadyEventArgs(TABLE + 1, "other"));

                // Update hands the listened table's queued events to EventSink and returns true;
                // for the other table it returns false.
                Assert.True(EventBuffer.Update(TABLE));
                Assert.False(EventBuffer.Update(TABLE + 1));
                Assert.Single(received);
                // The handler gets the very object that was enqueued.
                Assert.Same(check, received[0]);
                Assert.Equal("check-1", received[0].CheckID);

                // With no subscriber, Update still takes the table's event and returns true, but
                // no one receives it.
                EventSink.CheckReady -= handler;
                EventBuffer.Enqueue(new Network.CheckReadyEventArgs(TABLE, "check-2"));
                Assert.True(EventBuffer.Update(TABLE));
                Assert.Single(received);
            }
            finally
            {
                EventSink.CheckReady -= handler;
                EventBuffer.FinishListenTable(TABLE);
            }
        }

        [Fact]
        public void ActionQueueRunsActionsOneAfterAnotherAcrossFrames()
        {
            GameActionsPool pool = CreatePool();
            var log = new List<string>();
            pool.Add(new StepAction("deal", log, 2));
            pool.Add(new DelayAction(0.09f, false, () => log.Add("delay done " + Time.frameCount)));
            // A CallbackAction ends in its start, so it logs in the frame the delay finishes:
            // frame first + 8.
            pool.Add(new CallbackAction(() => log.Add("callback " + Time.frameCount)));

            // The first step starts only the head of the queue; the delay and the callback wait
            // behind it.
            Engine.Step();
            int first = Time.frameCount;
            Assert.Equal(new[] { "deal start " + first }, log);
            Assert.False(pool.IsEmpty);

            Assert.True(Engine.RunUntil(() => pool.IsEmpty, 100));
            // The delay starts in the frame the deal ends; 0.09 s take six frames of 1/60 s.
            Assert.Equal(new[]
            {
                "deal start " + first,
                "deal stop " + (first + 2),
                "delay done " + (first + 8),
                "callback " + (first + 8),
            }, log);
            // Removes the pool's GameObject so it does not stay in the scene after the test.
            Object.Destroy(pool.gameObject);
        }

        [Fact]
        public void FollowUpsRunRightAfterTheirActionAndResetAbortsTheRunningOne()
        {
            GameActionsPool pool = CreatePool();
            var log = new List<string>();
            // "collect" takes one update and "make bet" none; both are queued from "update bet"'s
            // Start and still run before "next round", which was added first.
            pool.Add(new StepAction("update bet", log, 0, new StepAction("collect", log, 1), new StepAction("make bet", log, 0)));
            pool.Add(new StepAction("next round", log, 0));

            Assert.True(Engine.RunUntil(() => pool.IsEmpty, 10));
            Assert.Equal(new[] { "update bet", "collect", "make bet", "next round" },
                log.FindAll(_Line => _Line.Contains(" start ")).ConvertAll(_Line => _Line.Substring(0, _Line.IndexOf(" start "))));

            log.Clear();
            // "long" needs 1000 updates, so it is still running when Reset comes, and "never" is
            // waiting behind it.
            pool.Add(new StepAction("long", log, 1000));
            pool.Add(new StepAction("never", log, 0));
            Engine.Run(2);
            // Reset aborts the running action and drops the queued one without starting it.
            pool.Reset();
            Engine.Step();
            Assert.True(pool.IsEmpty);
            Assert.Equal(2, log.Count);
            Assert.Equal("long abort", log[1]);
            Object.Destroy(pool.gameObject);
        }

        [Fact]
        public void DeferredRunsItsHandlersOnceInOrderAndThenChains()
        {
            var login = new Deferred<string>();
            var log = new List<string>();
            login.OnResolved(() => log.Add("resolved"));
            login.OnSuccess(_Token => log.Add("success " + _Token));
            login.OnSuccess(() => log.Add("success"));
            login.OnFail(() => log.Add("fail"));
            int length = 0;
            // Once login succeeds, Then builds the next promise from its value: "token" gives 5.
            login.Then(_Token =>
            {
                var next = new Deferred<int>();
                next.Success(_Token.Length);
                return next;
            }).OnSuccess(_Length => length = _Length);

            // Only the first outcome counts; the second Success and the later Fail change nothing.
            login.Success("token");
            login.Success("again");
            login.Fail("late");

            // Success handlers run in the order they were added, and the OnResolved handler after
            // them even though it was added first; the fail handler does not run.
            Assert.Equal(new[] { "success token", "success", "resolved" }, log);
            Assert.Equal(5, length);

            // A handler added once resolved runs at once, if it matches how the promise ended.
            login.OnSuccess(_Token => log.Add("late " + _Token));
            // The promise succeeded, so the cancel handler never runs and the log stays at four
            // lines.
            login.OnCancel(() => log.Add("cancel"));
            Assert.Equal("late token", log[3]);
            Assert.Equal(4, log.Count);

            // A failure skips the factory and passes its message down the chain.
            var connect = new Deferred();
            bool factoryRan = false;
            string error = null;
            // On a failure the factory is skipped, and the promise returned by Then fails with the
            // same message.
            connect.Then(() =>
            {
                factoryRan = true;
                return new Deferred<string>();
            }).OnFail(_Error => error = _Error);
            connect.Fail("no route");
            Assert.False(factoryRan);
            Assert.Equal("no route", error);
        }
    }
}
