// The server's pushes: the game server stand-in in-process pushes them over the wire, and
// Core.GameClient hands them to EventNotify and NetUtils as the game does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Core;
using GameServer;
using Network;
using Network.Packets;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Tests in the Engine collection run one at a time, since the Engine, the Account and
	/// EventSink are static and shared.
	/// </summary>
	[Collection("Engine")]
	public class PushTests : IDisposable
	{
		/// <summary>
		/// Attributes the player parser reads, appended to each pushed PLAYER node.
		/// </summary>
		const string PLAYER = "AMOUNT=\"900\" AVATAR=\"\" LEVEL=\"5\" TNL=\"0\" CITY=\"\" COUNTRY=\"\" STATUS=\"\" EMAIL=\"\" GOLD_AMOUNT=\"0\" ONLINE=\"1\" " +
			"INVITABLE=\"0\" REAL_LOGIN=\"\" VIP=\"0\" VIPEXPIRES=\"0\" LOTTERY_TICKETS=\"0\" OFFICIAL_SUPPORT=\"0\" WEEKLY_POINTS_AMOUNT=\"0\" " +
			"AUTOREBUY=\"0\" FREEAMOUNT=\"0\" VIP_LEVEL=\"0\" RESERVED=\"0\"";

		/// <summary>
		/// Both are created by Connect and torn down in Dispose, which xUnit calls after each test.
		/// </summary>
		StubGameServer m_Server;
		GameClient m_Client;

		public void Dispose()
		{
			// Clears the static account status so the next test does not start logged in. Each
			// part is null-checked, since a test may fail before Connect made it.
			Account.instance.Status = AccountStatus.Disconnect;
			if (m_Client != null) m_Client.Disconnect(false);
			if (m_Server != null) m_Server.Dispose();
			Engine.Reset();
		}

		/// <summary>
		/// The client connected to the server stand-in and logged in, so pushed events run.
		/// </summary>
		void Connect(string _Script)
		{
			Engine.Reset();
			// Connect sends GetTime itself, so a GETTIME rule is always put ahead of the test's
			// own script.
			m_Server = new StubGameServer(ServerScript.Parse("on GETTIME <R><R CODE=\"OK\" ID=\"{ID}\"/><P><TIME VALUE=\"{TIME}\"/></P></R>\n" + _Script));
			m_Server.Start(0, -1);
			m_Client = TestClient.Connect(m_Server);
			// A reply shows the server holds the connection, so what it pushes next reaches the client.
			bool answered = false;
			m_Client.Send(new GetTime((_Time, _Ping) => answered = true));
			Assert.True(RunUntil(() => answered), "the server did not answer");
			// The status is set to Logged only after the reply, so pushed events run from here on.
			Account.instance.Status = AccountStatus.Logged;
		}

		/// <summary>Runs frames, and the table's queue as a seated table does, until the condition holds.</summary>
		static bool RunUntil(Func<bool> _Done, ulong _Table = 0)
		{
			// A 10-second wall-clock limit. On timeout the method returns false, so the caller's
			// Assert fails instead of hanging.
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!_Done())
			{
				if (DateTime.Now > end) return false;
				Engine.Step();
				// Drains the given table's queue each frame. Table 0 is used when no table is
				// named.
				while (EventBuffer.Update(_Table)) { }
				Thread.Sleep(2);
			}
			return true;
		}

		[Fact]
		public void Player_events_pushed_or_read_back_raise_their_events_with_the_node_read()
		{
			// The read-back reply holds an unknown "mystery" event next to a level event and a
			// chips event.
			Connect("on GETUSEREVENTS <R><R CODE=\"OK\" ID=\"{ID}\"/><P><EVENTS>" +
				"<EVENT TYPE=\"mystery\" ID=\"70\"/>" +
				"<EVENT TYPE=\"level\" ID=\"71\" LEVEL=\"4\" DATE=\"1797000000000\"/>" +
				"<EVENT TYPE=\"earned_chips\" ID=\"72\" AMOUNT=\"50000\" COMMENT=\"thanks\" REASON=\"purchase_bonus\"/>" +
				"</EVENTS></P></R>");
			MessageReceiveEventArgs message = null;
			FriendshipRequestEventArgs request = null;
			AchievementGotEventArgs achievement = null;
			LevelEarnedEventArgs level = null;
			EarnedChipsEventArgs chips = null;
			MessageReceiveEventHandler onMessage = _Args => message = _Args;
			FriendshipRequestEventHandler onRequest = _Args => request = _Args;
			AchievementGotEventHandler onAchievement = _Args => achievement = _Args;
			LevelEarnedEventHandler onLevel = _Args => level = _Args;
			EarnedChipsEventHandler onChips = _Args => chips = _Args;
			EventSink.MessageReceive += onMessage;
			EventSink.FriendshipRequest += onRequest;
			EventSink.AchievementGot += onAchievement;
			EventSink.LevelEarned += onLevel;
			EventSink.EarnedChips += onChips;
			try
			{
				// Three pushes with NOTIFY="event" arrive unasked. The read-back GETUSEREVENTS
				// request below supplies the level and chips events.
				m_Server.Push("<R><R NOTIFY=\"event\"/><P><EVENT TYPE=\"message\" ID=\"77\"><MSG ID=\"9002\" THREAD=\"501\" PID=\"2001\" TEXT=\"Are you there?\"/></EVENT></P></R>");
				m_Server.Push("<R><R NOTIFY=\"event\"/><P><EVENT TYPE=\"friendship_request\" ID=\"80\"><PLAYER ID=\"2001\" NICK=\"Alice\" " + PLAYER + "/></EVENT></P></R>");
				m_Server.Push("<R><R NOTIFY=\"event\"/><P><EVENT TYPE=\"achievement\" ID=\"88\" ACHIEVEMENT=\"102\" LEVEL=\"50\"/></P></R>");
				m_Client.Send(new GetUserEvents(true));

				// All five events must arrive, pushed and read back alike.
				Assert.True(RunUntil(() => message != null && request != null && achievement != null && level != null && chips != null));
				// A pushed message is not marked Offline.
				Assert.Equal(new object[] { 77UL, 501UL, 2001UL, "Are you there?", false },
					new object[] { message.ID, message.Message.ThreadID, message.Message.PlayerID, message.Message.Text, message.Offline });
				Assert.Equal(new object[] { 80UL, 2001UL, "Alice" }, new object[] { request.ID, request.Player.ID, request.Player.Nick });
				Assert.Equal(new object[] { 88UL, 102UL }, new object[] { achievement.ID, achievement.AchievementID });
				// Read back: offline, with the EVENT's ID (so it can be marked read) and date.
				Assert.Equal(new object[] { 71UL, 4, true, false }, new object[] { level.ID, level.Level, level.Offline, level.Deleted });
				// DATE is in milliseconds since the Unix epoch, compared in UTC.
				Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(1797000000000).UtcDateTime, level.Date.ToUniversalTime());
				// REASON="purchase_bonus" becomes TranscationReason.PURCHASE_BONUS.
				Assert.Equal(new object[] { 72UL, 50000L, "thanks", TranscationReason.PURCHASE_BONUS }, new object[] { chips.ID, chips.Amount, chips.Comment, chips.Reason });
			}
			finally
			{
				EventSink.MessageReceive -= onMessage;
				EventSink.FriendshipRequest -= onRequest;
				EventSink.AchievementGot -= onAchievement;
				EventSink.LevelEarned -= onLevel;
				EventSink.EarnedChips -= onChips;
			}
		}

		[Fact]
		public void Table_pushes_reach_the_table_they_name_through_its_queue()
		{
			const ulong TABLE = 502;
			// An empty script leaves only the GETTIME rule. Every push here comes from the test
			// itself.
			Connect("");
			var seen = new List<string>();
			var chat = new List<ChatText>();
			var gifts = new List<GameGiftReceivedEventArgs>();
			// Each handler adds a line to seen, so the order of events across the different
			// EventSink events can be checked.
			FoldEventHandler onFold = _Args => seen.Add("fold " + _Args.TableID + " " + _Args.Who);
			CardsReadyPrivateEventHandler onCards = _Args => seen.Add("cards " + string.Join(",", _Args.Cards.Select(_Card => _Card.ToString())));
			ChatMessageEventHandler onChat = _Args => { seen.Add("chat " + _Args.TableID); chat.Add(_Args.Text); };
			GameGiftReceivedEventHandler onGift = _Args => { seen.Add("gift " + _Args.TableID); gifts.Add(_Args); };
			BlackjackStateIdleEventHandler onIdle = _Args => seen.Add("blackjack idle " + _Args.TableID);
			TCPokerPlayerJoinEventHandler onJoin = _Args => seen.Add("tcpoker join " + _Args.TableID + " " + _Args.Player.Nick);
			EventSink.Fold += onFold;
			EventSink.CardsReadyPrivate += onCards;
			EventSink.ChatMessage += onChat;
			EventSink.GameGiftReceived += onGift;
			EventSink.BlackjackStateIdle += onIdle;
			EventSink.TCPokerPlayerJoin += onJoin;
			// Table 502 is listened to before anything is pushed. Desk pushes wait in its queue
			// until RunUntil drains it.
			EventBuffer.CleanListenTable(TABLE);
			try
			{
				string desk = "<R><R NOTIFY=\"desk\" DESKID=\"502\"/><P>";
				// A table not listened to gets nothing.
				m_Server.Push("<R><R NOTIFY=\"desk\" DESKID=\"503\"/><P><C><M CODE=\"20\" WHO=\"4\"/></C></P></R>");
				// A C section and a P section can come from separate pushes to the same desk: the
				// fold is common, and the cards are private.
				m_Server.Push(desk + "<C><M CODE=\"20\" WHO=\"2\" STATUS=\"2\"/></C></P></R>");
				m_Server.Push(desk + "<P><M CODE=\"6\"><CARD SUITE=\"Hearts\" VALUE=\"Ace\"/><CARD SUITE=\"Spades\" VALUE=\"King\"/></M></P></P></R>");
				// A chat and a sticker both raise ChatMessage. The sticker has no TEXT, so its
				// Text is null; the chat's StickerID is -1.
				m_Server.Push(desk + "<CHAT PLAYER=\"2003\" NICK=\"Carol\" TEXT=\"nice hand\"/></P></R>");
				m_Server.Push(desk + "<STICKER PLAYER=\"2003\" NICK=\"Carol\" ID=\"2\"/></P></R>");
				// Two GIFT nodes in one push raise two events.
				m_Server.Push(desk + "<GIFT TYPEID=\"beer\" FROMID=\"2003\" PLAYERID=\"1001\"/><GIFT TYPEID=\"beer\" FROMID=\"2003\" PLAYERID=\"2004\"/></P></R>");
				// The DESK's GID picks which game reads its EVENT: here a blackjack idle, and next
				// a three-card poker join.
				m_Server.Push(desk + "<DESK ID=\"502\" GID=\"2147483649\"><EVENT TYPE=\"idle\" ID=\"5\" DEAL_ID=\"8\"/></DESK></P></R>");
				m_Server.Push(desk + "<DESK ID=\"502\" GID=\"2147483653\"><EVENT TYPE=\"join\" ID=\"7\"><PLAYER ID=\"2002\" NICK=\"Bob\" D_PLACE=\"3\" CONFIRMED=\"0\" ACTIVE=\"1\" " + PLAYER + "/></EVENT></DESK></P></R>");

				// The seen list is shown when the wait times out.
				Assert.True(RunUntil(() => seen.Count >= 8, TABLE), string.Join("; ", seen));
				// The order matches the push order, and nothing came from desk 503.
				Assert.Equal(new[] { "fold 502 2", "cards card_hearts_ace,card_spades_king", "chat 502", "chat 502", "gift 502", "gift 502", "blackjack idle 502", "tcpoker join 502 Bob" }, seen);
				Assert.Equal(new object[] { 2003UL, "Carol", "nice hand", -1 }, new object[] { chat[0].PlayerID, chat[0].Nick, chat[0].Text, chat[0].StickerID });
				Assert.Equal(new object[] { 2003UL, null, 2 }, new object[] { chat[1].PlayerID, chat[1].Text, chat[1].StickerID });
				Assert.Equal(new[] { "beer 2003 1001", "beer 2003 2004" }, gifts.Select(_Gift => _Gift.GiftID + " " + _Gift.FromID + " " + _Gift.PlayerID));
			}
			finally
			{
				// Listening stops before the handlers are removed, in finally, so a failed test
				// leaves no queue or subscriber behind.
				EventBuffer.FinishListenTable(TABLE);
				EventSink.Fold -= onFold;
				EventSink.CardsReadyPrivate -= onCards;
				EventSink.ChatMessage -= onChat;
				EventSink.GameGiftReceived -= onGift;
				EventSink.BlackjackStateIdle -= onIdle;
				EventSink.TCPokerPlayerJoin -= onJoin;
			}
		}
	}
}
