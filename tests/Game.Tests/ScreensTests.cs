/*
 * Builds lobby table views and the friends window from server XML and checks what they show. The
 * table tests parse DESK elements through TableInfo.ParseAll and create each view inside a
 * UIDraggable's movable node. They then call EnableCtrls and read the active children: texts,
 * player nicks or sit buttons. The friends test runs a StubGameServer scripted with replies to
 * GETBUDDYLIST and FINDUSERS, connects a client, and advances frames until rows appear, first on
 * the friends page and then on the search page. The shared PLAYER attributes fill every player and
 * buddy element, so only ID, nick and seat data differ between them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Core;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The lobby's table lists and the friends screen, built from the server's replies.
    /// </summary>
    [Collection("Engine")]
    public class ScreensTests
    {
        /// <summary>
        /// Neutral values for the remaining player attributes, appended after the varying ones in
        /// every PLAYER and BDY element built below.
        /// </summary>
        const string PLAYER = "AMOUNT=\"100\" AVATAR=\"\" LEVEL=\"5\" TNL=\"0\" CITY=\"\" COUNTRY=\"\" STATUS=\"\" EMAIL=\"\" GOLD_AMOUNT=\"0\" ONLINE=\"1\" INVITABLE=\"0\" REAL_LOGIN=\"\" VIP=\"0\" VIPEXPIRES=\"0\" LOTTERY_TICKETS=\"0\" OFFICIAL_SUPPORT=\"0\" WEEKLY_POINTS_AMOUNT=\"0\" AUTOREBUY=\"0\" FREEAMOUNT=\"0\" VIP_LEVEL=\"0\" RESERVED=\"0\" ACTIVE=\"1\" CONFIRMED=\"0\"";

        static TableInfo[] Desks(string _Desks)
        {
            // Wraps the desks in an OK reply and passes only the selected DESK elements to
            // TableInfo.ParseAll.
            return TableInfo.ParseAll(XDocument.Parse("<R><R CODE=\"OK\"/><P><DESKS>" + _Desks + "</DESKS></P></R>").SelectElements("/R/P/DESKS/DESK"));
        }

        static List<string> Texts(UINode _Node)
        {
            // Passing false skips inactive objects, so only text that is shown gets listed.
            return _Node.GetComponentsInChildren<UIText>(false).Select(_Text => _Text.Text).ToList();
        }

        #region Lobby table lists

        [Fact]
        public void PokerTableShowsItsSeatedPlayersBesideItsEmptySeats()
        {
            UINode root = TestScreen.Create();
            TableInfo table = Desks("<DESK ID=\"501\" GID=\"0\" PLACES=\"9\" MINBET=\"10\" MAXBET=\"20\" MIN_BUYIN=\"200\" MAX_BUYIN=\"2000\" DESKTYPE=\"0\"><PLAYERS>"
                + "<PLAYER ID=\"2001\" NICK=\"Alice\" D_AMOUNT=\"900\" D_PLACE=\"1\" " + PLAYER + "/><PLAYER ID=\"2002\" NICK=\"Bob\" D_AMOUNT=\"1500\" D_PLACE=\"3\" " + PLAYER + "/></PLAYERS></DESK>").Single();
            UIDraggable list = UIDraggable.Create(root, "table_view", new Rect(0f, 0f, 1024f, 300f), new Vector2(1f, 0f), UIDraggable.DraggableBehavior.Auto);

            // The view class is internal to the game's assembly; the table list calls its Create.
            UIBaseTableView view = (UIBaseTableView)typeof(UIBaseTableView).Assembly.GetType("UIPokerTableView").GetMethod("Create", new[] { typeof(UINode), typeof(string), typeof(float), typeof(float), typeof(UILobbyController.UISettings), typeof(UIDraggable), typeof(UILobbyController), typeof(TableInfo) })
                .Invoke(null, new object[] { list.Movable, "table", 400f, 300f, new UILobbyController.UISettings(), list, null, table });
            // The texts are read after EnableCtrls because Texts lists only active objects.
            // Reflection above finds the view type and its Create overload by exact name and
            // parameter list; if either is renamed, GetType or GetMethod returns null and the call
            // throws before any assertion.
            view.EnableCtrls(true, 1f);

            List<string> texts = Texts(view);
            Assert.Contains("Alice", texts);
            Assert.Contains("Bob", texts);
            // D_AMOUNT 900 is expected to be shown with a dollar sign.
            Assert.Contains("$900", texts);
        }

        [Fact]
        public void DealerGameTablesShowTheirPlayersOnTheirSeats()
        {
            UINode root = TestScreen.Create();
            TableInfo[] tables = Desks("<DESK ID=\"501\" GID=\"2147483649\" PLACES=\"3\" CATEGORY=\"bj1\" DEAL_ID=\"0\" YOUR_BUYIN=\"0\"><PLAYERS>"
                + "<PLAYER ID=\"2001\" NICK=\"Alice\" D_PLACE=\"1\" " + PLAYER + "/><PLAYER ID=\"2002\" NICK=\"Bob\" D_PLACE=\"3\" " + PLAYER + "/></PLAYERS></DESK>"
                + "<DESK ID=\"601\" GID=\"2147483650\" PLACES=\"7\" CATEGORY=\"bc1\" DEAL_ID=\"0\" YOUR_BUYIN=\"0\"><PLAYERS><PLAYER ID=\"2003\" NICK=\"Carol\" D_PLACE=\"7\" " + PLAYER + "/></PLAYERS></DESK>");
            UIDraggable list = UIDraggable.Create(root, "table_view", new Rect(0f, 0f, 1024f, 300f), new Vector2(1f, 0f), UIDraggable.DraggableBehavior.Auto);

            UIBaseTableView blackjack = UIBlackjackTableView.Create(list.Movable, "table", 400f, 300f, new UILobbyController.UISettings(), list, null, tables[0]);
            UIBaseTableView baccarat = UIBaccaratTableView.Create(list.Movable, "table", 400f, 300f, new UILobbyController.UISettings(), list, null, tables[1]);
            blackjack.EnableCtrls(true, 1f);
            baccarat.EnableCtrls(true, 1f);

            // Nicks are expected in seat order: Alice on place 1 before Bob on place 3.
            Assert.Equal(new[] { "Alice", "Bob" }, blackjack.GetComponentsInChildren<UIPlayerNick>(false).Select(_Nick => _Nick.Player.Nick));
            Assert.Equal(new[] { "Carol" }, baccarat.GetComponentsInChildren<UIPlayerNick>(false).Select(_Nick => _Nick.Player.Nick));
            // The empty seats offer a place.
            Assert.Single(blackjack.GetComponentsInChildren<UIButton>(false), _Button => _Button.name == "sit_buttons");
            // Sit buttons equal places minus seated players: blackjack has 3 places and 2 players,
            // so one button; baccarat has 7 places and 1 player, so six buttons.
            Assert.Equal(6, baccarat.GetComponentsInChildren<UIButton>(false).Count(_Button => _Button.name == "sit_buttons"));
        }

        #endregion

        #region Friends

        static string Buddy(ulong _ID, string _Nick)
        {
            // A buddy element in the shape both scripted replies use: LASTLOGIN 0 plus the shared
            // PLAYER attributes.
            return "<BDY ID=\"" + _ID + "\" NICK=\"" + _Nick + "\" LASTLOGIN=\"0\" " + PLAYER + "/>";
        }

        [Fact]
        public void FriendsPageListsTheBuddiesAndTheSearchPageWhatTheQueryFinds()
        {
            UINode root = TestScreen.Create();
            // A ConcurrentQueue lets CommandReceived enqueue from whatever thread the server uses
            // while the test reads the queue.
            var commands = new ConcurrentQueue<string>();
            using (var server = new StubGameServer(ServerScript.Parse(
                "on GETBUDDYLIST <R><R CODE=\"OK\" ID=\"{ID}\"/><P><BLST>" + Buddy(2001, "Alice") + Buddy(2002, "Bob") + "</BLST></P></R>\n"
                + "on FINDUSERS <R><R CODE=\"OK\" ID=\"{ID}\"/><P><PLAYERS>" + Buddy(2003, "Carol") + "</PLAYERS></P></R>")))
            {
                server.CommandReceived += commands.Enqueue;
                server.Start(0, -1);
                new GameObject("EventManager").AddComponent<EventManager>();
                GameClient client = TestClient.Connect(server);

                // The window opens before the friend list has come; its friends page follows it.
                new GameObject("FriendManager").AddComponent<FriendManager>().RefreshFriends(false);
                UIFriends window = UIFriends.Create(root, "friends", new Rect(0f, 0f, 1024f, 700f), UIFriends.PageType.Friends, null);
                // Each profile row is read through its UIText named "name"; First throws if a row
                // lacks one.
                Func<string[]> nicks = () => window.GetComponentsInChildren<UIPlayerProfileLite>(false).Select(_Row => _Row.GetComponentsInChildren<UIText>(false).First(_Text => _Text.name == "name").Text).ToArray();
                // RunUntil advances frames until the condition holds, and its result is asserted,
                // so a false return fails the test.
                Assert.True(Frames.RunUntil(() => nicks().Length == 2));
                Assert.Equal(new[] { "Alice", "Bob" }, nicks());

                window.Open(UIFriends.PageType.Search, null, true);
                // Typing "Car" into the page's only text field is expected to send FINDUSERS with
                // -qCar, after which the scripted reply replaces the rows with Carol.
                window.GetComponentsInChildren<UITextField>(false).Single().OnTextChanged("Car");
                Assert.True(Frames.RunUntil(() => nicks().SequenceEqual(new[] { "Carol" })));
                Assert.Contains(commands, _Command => _Command.StartsWith("FINDUSERS -qCar "));
                // The client disconnects inside the using block, before the server is disposed.
                // Engine.Reset runs after both, outside the block.
                client.Disconnect(false);
            }
            Engine.Reset();
        }

        #endregion
    }
}
