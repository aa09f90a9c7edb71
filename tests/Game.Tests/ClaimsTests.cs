/*
 * Exercises news feed lists, a daily quest's claim row, the send-chips dialog and a notification
 * dialog on a built screen. CreateScreen lays out the screen, camera and managers and, when given
 * a script, starts a scripted server and connects a client to it. Every command that server
 * receives is recorded in m_Commands, which Received searches by prefix. Tap turns a node's centre
 * into screen pixels and plays it as device input. Dispose tears everything down so the next test
 * in the "Engine" collection starts from a reset engine.
 */
using System;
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
    /// Claims, dialogs and news feed rows on a 1024x768 screen of the engine stand-in, against the
    /// game server stand-in started in-process.
    /// </summary>
    [Collection("Engine")]
    public class ClaimsTests : IDisposable
    {
        /// <summary>
        /// Set only when CreateScreen gets a script, so it and m_Client may stay null, which
        /// Dispose checks.
        /// </summary>
        StubGameServer m_Server;
        GameClient m_Client;
        Camera m_Camera;
        /// <summary>
        /// Filled from the server's CommandReceived callback and read by Received; both touch it
        /// only while holding a lock on the list itself.
        /// </summary>
        readonly List<string> m_Commands = new List<string>();

        public void Dispose()
        {
            // The client disconnects before the server is disposed, and Engine.Reset runs last so
            // the scene objects made by CreateScreen are gone before the next test.
            if (m_Client != null) m_Client.Disconnect(false);
            if (m_Server != null) m_Server.Dispose();
            Engine.Reset();
        }

        #region Scene

        /// <summary>
        /// The screen with its UI camera, dialog and view managers and a root group; with a script,
        /// the client connected to the server stand-in answering by it.
        /// </summary>
        UINode CreateScreen(string _Script = null)
        {
            UINode root = TestScreen.Create();
            // TestScreen.Create must leave an object named "UICamera" with a Camera; Tap projects
            // through this camera.
            m_Camera = GameObject.Find("UICamera").GetComponent<Camera>();
            // Each manager sits on its own named GameObject and stays until Engine.Reset in
            // Dispose.
            new GameObject("DialogManager").AddComponent<DialogManager>();
            new GameObject("MultiviewManager").AddComponent<MultiviewManager>();
            new GameObject("EventManager").AddComponent<EventManager>();

            if (_Script != null)
            {
                m_Server = new StubGameServer(ServerScript.Parse(_Script));
                m_Server.CommandReceived += _Command => { lock (m_Commands) m_Commands.Add(_Command); };
                // The server is started before TestClient.Connect, which is handed the running
                // server.
                m_Server.Start(0, -1);
                m_Client = TestClient.Connect(m_Server);
            }
            return root;
        }

        bool Received(string _Command)
        {
            // A prefix test: a recorded line "CLAIMQUESTREWARD -q80" followed by further arguments
            // still matches "CLAIMQUESTREWARD -q80".
            lock (m_Commands) return m_Commands.Any(_Line => _Line.StartsWith(_Command));
        }

        /// <summary>Taps the middle of a node on the screen, as the device would.</summary>
        void Tap(UINode _Node)
        {
            // The rect's centre is in the node's local space; TransformPoint moves it to world
            // space and the camera maps it to pixels, which are then truncated to whole numbers
            // for the input script.
            Vector3 screen = m_Camera.WorldToScreenPoint(_Node.transform.TransformPoint(_Node.RectInLCS.center));
            Engine.SetInputScript(new[] { "tap " + (int)screen.x + " " + (int)screen.y, "wait 0.3" });
            // Thirty frames let the scripted tap and what it triggers run before Tap returns.
            Engine.Run(30);
        }

        static T Find<T>(Component _Node, string _Name, Func<T, bool> _Match = null) where T : Component
        {
            // Inactive children are searched too; returns null when nothing matches, which is what
            // the Assert.Null checks rely on.
            return _Node.GetComponentsInChildren<T>(true).FirstOrDefault(_Item => _Item.gameObject.name == _Name && (_Match == null || _Match(_Item)));
        }

        #endregion

        #region News feed

        class Event : UIGrouppedEventsList.IGroupItem
        {
            public int GroupId { get; set; }
            /// <summary>
            /// Rows built from this type never count as unread.
            /// </summary>
            public bool IsUnread { get { return false; } }
        }

        [Fact]
        public void NewsFeedListShowsItsRowsAndGivesAGroupItsHeaderWhenItFirstHasItems()
        {
            UINode root = CreateScreen();
            var groups = new Dictionary<int, UIGrouppedEventsList.GroupDescr>
            {
                { 0, new UIGrouppedEventsList.GroupDescr { Position = 0, Name = "Nearly" } },
                // As the achievements' collected group: the divider in the header, empty at first.
                { 1, new UIGrouppedEventsList.GroupDescr { Position = 1, Name = "Collected", ShowMoreText = "More", GetDividerBlock = _Item => "Today", DividerInHeader = true } }
            };
            var items = new List<UIGrouppedEventsList.IGroupItem> { new Event { GroupId = 0 }, new Event { GroupId = 0 } };

            UIGrouppedEventsList list = UIGrouppedEventsList.Create(root, "list", new Rect(0f, 0f, 600f, 700f), groups,
                (_Width, _Item, _Index) => UINode.Create(null, "row", new Rect(0f, 0f, _Width, 40f)), items);
            Assert.Equal(2, list.GetComponentsInChildren<UIGrouppedItem>().Length);
            // Group 1 has no items yet, so no header carries its divider.
            Assert.Null(Find<UIText>(list, "divider_block"));

            // The two old rows plus one in group 1 give three rows, and group 1's header now shows
            // the divider "Today" as "TODAY".
            list.SetItems(new List<UIGrouppedEventsList.IGroupItem>(items) { new Event { GroupId = 1 } }, true);
            Assert.Equal(3, list.GetComponentsInChildren<UIGrouppedItem>().Length);
            Assert.Equal("TODAY", Find<UIText>(list, "divider_block").Text);
        }

        [Fact]
        public void NewsFeedGroupShownInFullOffersShowMoreAgainWhenItGetsMoreItems()
        {
            UINode root = CreateScreen();
            var groups = new Dictionary<int, UIGrouppedEventsList.GroupDescr> { { 0, new UIGrouppedEventsList.GroupDescr { Position = 0, Name = "History", ShowMoreText = "More" } } };
            var items = new List<UIGrouppedEventsList.IGroupItem> { new Event() };
            UIGrouppedEventsList list = UIGrouppedEventsList.Create(root, "list", new Rect(0f, 0f, 600f, 700f), groups,
                (_Width, _Item, _Index) => UINode.Create(null, "row", new Rect(0f, 0f, _Width, 40f)), items);
            // A single item fits, so the group offers no show-more button.
            Assert.Null(Find<UIButton>(list, "show_more"));

            list.SetItems(new List<UIGrouppedEventsList.IGroupItem>(items) { new Event(), new Event() }, true);
            // The frames let the list lay out the new button before Tap reads its position.
            Engine.Run(5);
            Tap(Find<UIButton>(list, "show_more"));
            Assert.Equal(3, list.GetComponentsInChildren<UIGrouppedItem>().Length);
        }

        [Fact]
        public void QuestRowDropsItsClaimOnceTheClaimIsAnswered()
        {
            UINode root = CreateScreen("on CLAIMQUESTREWARD <R><R CODE=\"OK\" ID=\"{ID}\"/></R>");
            XElement quests = XElement.Parse("<DAILY_QUESTS><QUEST ID=\"80\" GID=\"0\" NAME=\"Win%205%20pots\" TYPE=\"4\" PIC_ID=\"1\" CURRENT=\"5\" REQUIRED=\"5\" DONE=\"1\" CLAIMED=\"0\"><REWARD CHIPS=\"30000\" GOLD=\"2\"/></QUEST></DAILY_QUESTS>");
            // Quest 80 is done (CURRENT 5 of REQUIRED 5, DONE 1) but unclaimed, so its row shows a
            // claim button.
            DailyQuestManager.Instance.Init(QuestInfo.ParseAll(quests.Elements("QUEST")), 600000);

            UINode row = new NewsFeed.QuestItemNewsFeedWrapper(DailyQuestManager.Instance.Quests[0]).CreateView(root, new Rect(100f, 100f, 700f, 120f), UIContentStyle.NewsFeed, 0);
            Engine.Run(5);
            UIButton claim = Find<UIButton>(row, "button");
            Assert.NotNull(claim);

            Tap(claim);
            // Claimed is set once the server's OK arrives; the frames after it let the row drop
            // its button.
            Assert.True(Frames.RunUntil(() => DailyQuestManager.Instance.Quests[0].Claimed));
            Engine.Run(5);
            Assert.True(Received("CLAIMQUESTREWARD -q80"));
            Assert.Null(Find<UIButton>(row, "button"));
        }

        #endregion

        #region Send chips

        [Fact]
        public void SendChipsDialogLiesOnTheScreenAndItsOkSendsTransferThenShowsTheRefusal()
        {
            // The limit request answers 20000; every TRANSFER answers with the TRANSFER_LIMIT
            // error and its message.
            CreateScreen("on GETTRANSFERLIMIT <R><R CODE=\"OK\" ID=\"{ID}\"/><P><LIMIT VALUE=\"20000\"/></P></R>\n"
                       + "on TRANSFER <R><R CODE=\"ERROR\" ID=\"{ID}\" ERROR_ID=\"TRANSFER_LIMIT\" MSG=\"Transfer limit reached\"/></R>");
            Account.instance.Info = new PlayerInfo { ID = 1001, RealAmount = 50000 };

            UIDialogChipsSend.Instantiate(new PlayerInfo { ID = 2001, Nick = "Alice" });
            UIChipsSend picker = null;
            Assert.True(Frames.RunUntil(() => (picker = UnityEngine.Object.FindObjectOfType<UIChipsSend>()) != null));
            Engine.Run(60);

            // The whole window, its buttons included, lies on the screen.
            Rect screen = UICamera.ScreenRect;
            // The picker's grandparent is taken as the dialog window whose corners must lie on
            // screen.
            Rect window = picker.Parent.Parent.RectInWCS;
            Assert.True(screen.Contains(window.min) && screen.Contains(window.max), "window at " + window);

            Tap(Find<UIButton>(picker, "button", _Button => _Button.Text == "OK"));

            // The OK must send a transfer to player 2001 for 1000; only the start of the command
            // line is compared.
            Assert.True(Frames.RunUntil(() => Received("TRANSFER -u2001 -m1000")));
            UINode error = null;
            Assert.True(Frames.RunUntil(() => (error = UnityEngine.Object.FindObjectsOfType<UIDialogModal>().FirstOrDefault(_Dialog => _Dialog.name == "error_chips")) != null));
            // The refusal dialog, named "error_chips", must show the server's message text.
            Assert.Contains("Transfer limit reached", error.GetComponentsInChildren<UIText>(true).Select(_Text => _Text.Text));
        }

        [Fact]
        public void NotificationDialogsOkRunsItsCloseCallbackOnce()
        {
            CreateScreen();
            int closed = 0;
            UIDialogModal dialog = UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red, "NOTICE", _Buttons: _Close => new[] { new UIContentButton { Text = "OK" } },
                _Return: () => closed++);
            Engine.Run(60);

            Tap(Find<UIButton>(dialog, "button", _Button => _Button.Text == "OK"));
            Engine.Run(60);

            // Unity's == treats a destroyed object as equal to null, so this passes only once the
            // dialog has been destroyed.
            Assert.True(dialog == null);
            Assert.Equal(1, closed);
        }

        #endregion
    }
}
