using System;
using System.Collections.Generic;
using System.Threading;
using Core;
using GameServer;
using Network.Packets;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The client's connection: Core.GameClient in the engine stand-in's loop against the game
    /// server stand-in started in-process.
    /// </summary>
    [Collection("Engine")]
    public class GameClientTests : IDisposable
    {
        /// <summary>
        /// Set by Connect and null in a test that never connected, which is why Dispose checks both
        /// fields before using them.
        /// </summary>
        StubGameServer m_Server;
        GameClient m_Client;

        public void Dispose()
        {
            if (m_Client != null) m_Client.Disconnect(false);
            if (m_Server != null) m_Server.Dispose();
            Engine.Reset();
        }

        /// <summary>
        /// Starts the server stand-in with the script and the client in a fresh scene. Without a
        /// launch server the client finds the server through the lookup on port 20011.
        /// </summary>
        void Connect(string _Script, bool _Lookup = false)
        {
            Engine.Reset();
            m_Server = new StubGameServer(ServerScript.Parse(_Script));
            m_Server.Start(0, _Lookup ? StubGameServer.DEFAULT_CM_PORT : -1);
            m_Client = TestClient.Connect(m_Server, _Lookup);
        }

        /// <summary>
        /// Each script line has the form "on COMMAND reply"; {ID} in a reply is filled with the
        /// request's ID, and the client needs it to match each reply to the request it sent.
        /// </summary>
        [Fact]
        public void Requests_and_their_replies_cross_the_wire_to_the_packet_handlers()
        {
            // The GETTIME reply is long enough to come compressed; TRANSFER is refused.
            Connect("on GETTIME <R><R CODE=\"OK\" ID=\"{ID}\"/><P><TIME VALUE=\"1700000000123\"/><NOTE>" + new string('x', 700) + "</NOTE></P></R>\n"
                  + "on TRANSFER <R><R CODE=\"ERROR\" ID=\"{ID}\" ERROR_ID=\"TRANSFER_LIMIT\" MSG=\"Transfer limit reached\"/></R>", true);

            long serverTime = 0;
            m_Client.Send(new GetTime((_ServerTime, _Ping) => serverTime = _ServerTime));
            string error = null;
            bool succeeded = false;
            // The arguments after the two numbers are the success callback, the error callback
            // (given the reply's MSG text) and the cancel callback.
            m_Client.Send(new Transfer(42, 1000, () => succeeded = true, _Error => error = _Error, null));

            // Both requests are in flight together, so the wait ends only once both the time and
            // the error have arrived, or after RunUntil's ten seconds.
            Assert.True(Frames.RunUntil(() => serverTime != 0 && error != null));
            Assert.Equal(1700000000123L, serverTime);
            Assert.Equal("Transfer limit reached", error);
            Assert.False(succeeded);
        }

        [Fact]
        public void Asking_to_move_to_the_server_already_reached_keeps_the_connection_and_reports_a_failure()
        {
            Connect("", true);
            // The first move really reaches server 2, so the ChangeServer call below asks for the
            // server the client is already on.
            m_Client.ChangeServer("2", false, true);
            m_Client.Connect(true);
            Assert.True(Frames.RunUntil(() => m_Client.IsConnected), "the client did not reach server 2");

            string reason = null;
            ConnectionFailedEventHandler handler = _Args => reason = _Args.Reason;
            EventSink.ConnectionFailed += handler;
            try
            {
                // Asking for server 2 again is refused: ConnectionFailed is raised with the
                // message asserted below, and the connection is kept.
                m_Client.ChangeServer("2", false, true);
                Engine.Run(10);
            }
            finally { EventSink.ConnectionFailed -= handler; }

            Assert.Equal("You're connected to 2 server already!", reason);
            Assert.True(m_Client.IsConnected);
        }

        [Fact]
        public void A_pushed_balance_reaches_its_subscriber_on_the_main_thread_once_logged_in()
        {
            Connect("");
            int mainThread = Thread.CurrentThread.ManagedThreadId;
            List<double> amounts = new List<double>();
            int handlerThread = -1;
            BalanceUpdateEventHandler handler = _Args => { amounts.Add(_Args.Amount); handlerThread = Thread.CurrentThread.ManagedThreadId; };
            EventSink.BalanceUpdate += handler;
            try
            {
                Account.instance.Status = AccountStatus.Disconnect;
                m_Server.Push("<R><R NOTIFY=\"balance\"/><P><BALANCE AMOUNT=\"5000\" FREEAMOUNT=\"250\"/></P></R>");
                // Events wait in the client's queue until the account is logged in.
                Engine.Run(30);
                // The pause gives the push time to arrive, so an empty list afterwards means the
                // event was held back, not just late.
                Thread.Sleep(200);
                Engine.Run(30);
                Assert.Empty(amounts);

                // Logging in releases the queued balance on the following frames.
                Account.instance.Status = AccountStatus.Logged;
                Assert.True(Frames.RunUntil(() => amounts.Count > 0));
                Assert.Equal(new[] { 5000.0 }, amounts);
                // The handler ran on the test's own thread, which is the thread stepping the
                // frames.
                Assert.Equal(mainThread, handlerThread);
            }
            finally
            {
                EventSink.BalanceUpdate -= handler;
                // Account.instance is shared, so its status is set back to Disconnect even when an
                // assertion fails.
                Account.instance.Status = AccountStatus.Disconnect;
            }
        }

        [Fact]
        public void A_request_without_reply_is_cancelled_after_thirty_seconds()
        {
            // The ping is answered, so the connection stays up while the request waits.
            Connect("on GETTIME <R><R CODE=\"OK\" ID=\"{ID}\"/><P><TIME VALUE=\"{TIME}\"/></P></R>");
            bool cancelled = false, failed = false;
            // TRANSFER has no script line, so this request never gets a reply and can only end by
            // being cancelled.
            m_Client.Send(new Transfer(42, 1000, null, _Error => failed = true, () => cancelled = true));
            System.Diagnostics.Stopwatch waited = System.Diagnostics.Stopwatch.StartNew();

            // Paced is on only for this loop and is switched off again in finally; the loop gives
            // up after forty seconds if the cancel never comes.
            Engine.Paced = true;
            try
            {
                DateTime end = DateTime.Now.AddSeconds(40);
                while (!cancelled && DateTime.Now < end) Engine.Step();
            }
            finally { Engine.Paced = false; }

            Assert.True(cancelled);
            // The cancel must come no earlier than 29.9 s and no later than 32 s of wall-clock
            // time after the send.
            Assert.InRange(waited.Elapsed.TotalSeconds, 29.9, 32.0);
            // A timeout reaches only the cancel callback, not the error callback, and it leaves
            // the connection up.
            Assert.False(failed);
            Assert.True(m_Client.IsConnected);
        }
    }
}
