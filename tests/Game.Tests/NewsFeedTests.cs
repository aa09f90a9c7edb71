/*
 * Signs in against an in-process stub server whose script answers GETUSEREVENTS with one
 * friendship request. It waits for the event manager's Friends history to fill, then builds the
 * friends category view and checks that the request appears as a row showing the requester's nick.
 */
using System;
using System.Linq;
using System.Threading;
using Core;
using GameServer;
using NewsFeed;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The player's events read back at login reach the news feed's rows, against the game server
	/// stand-in started in-process.
	/// </summary>
	[Collection("Engine")]
	public class NewsFeedTests : IDisposable
	{
		StubGameServer m_Server;
		GameClient m_Client;

		public void Dispose()
		{
			// The status set to Logged during the test is undone before the client disconnects and
			// the engine resets.
			Account.instance.Status = AccountStatus.Disconnect;
			if (m_Client != null) m_Client.Disconnect(false);
			if (m_Server != null) m_Server.Dispose();
			Engine.Reset();
		}

		[Fact]
		public void ReadBackFriendshipRequestShowsAsARowOfTheFriendsCategory()
		{
			UINode root = TestScreen.Create();
			new GameObject("EventManager").AddComponent<EventManager>();
			new GameObject("FriendManager").AddComponent<FriendManager>();
			m_Server = new StubGameServer(ServerScript.Parse("on GETUSEREVENTS <R><R CODE=\"OK\" ID=\"{ID}\"/><P><EVENTS>" +
				"<EVENT TYPE=\"friendship_request\" ID=\"81\" DATE=\"1797000000000\"><PLAYER ID=\"2005\" NICK=\"Frank\" AMOUNT=\"700\" AVATAR=\"\" LEVEL=\"4\" " +
				"TNL=\"0\" CITY=\"\" COUNTRY=\"\" STATUS=\"\" EMAIL=\"\" GOLD_AMOUNT=\"0\" ONLINE=\"1\" INVITABLE=\"1\" REAL_LOGIN=\"\" VIP=\"0\" VIPEXPIRES=\"0\" " +
				"LOTTERY_TICKETS=\"0\" OFFICIAL_SUPPORT=\"0\" WEEKLY_POINTS_AMOUNT=\"0\" AUTOREBUY=\"0\" FREEAMOUNT=\"0\" VIP_LEVEL=\"0\" RESERVED=\"0\"/></EVENT>" +
				"</EVENTS></P></R>"));
			m_Server.Start(0, -1);
			m_Client = TestClient.Connect(m_Server);
			Account.instance.Status = AccountStatus.Logged;

			EventManager.Instance.Initialize(true);
			// Frames are stepped until the reply has been parsed into the Friends history; without
			// the wait the view would be built with no events.
			Assert.True(Frames.RunUntil(() => EventManager.Instance.History[ServerEventType.Friends].List.Any()), "the request was not read back");

			new FriendsCategory().CreateView(root);
			// Single also fails if the event produced more than one request row.
			UIFriendshipRequestNewsFeedView row = root.GetComponentsInChildren<UIFriendshipRequestNewsFeedView>(true).Single();
			Assert.Contains(row.GetComponentsInChildren<UIText>(true), _Text => _Text.Text == "Frank");
		}
	}
}
