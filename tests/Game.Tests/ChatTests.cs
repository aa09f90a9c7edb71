using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Network;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The table chat's jobs: a typed line sent with the send button, and a seated hold'em table
    /// receiving lines, stickers and gifts through EventSink, sending a sticker picked from one's
    /// seat and the gift shop's BUY.
    /// </summary>
    [Collection("Engine")]
    public class ChatTests : SignedInTests
    {
        #region Sending

        /// <summary>The input script's tap on the middle of a node (screen y runs up, UI y down).</summary>
        static string Tap(UINode _Node)
        {
            Rect rect = _Node.RectInWCS;
            return "tap " + (int)rect.center.x + " " + (768 - (int)rect.center.y);
        }

        [Fact]
        public void SendButtonSendsTheTypedLineAndEmptiesTheField()
        {
            UINode root = TestScreen.Create();
            var sent = new List<string>();
            UIMessageTextField field = UIMessageTextField.Create(root, "text_field", new Rect(100f, 600f, 800f, 60f), string.Empty, 120, "chat_send_button", sent.Add);
            UIButton sendButton = null;
            foreach (UIButton button in field.GetComponentsInChildren<UIButton>(true))
                if (button.gameObject.name == "send_button")
                    sendButton = button;

            // Empty and blank lines send nothing; a typed line goes out as typed.
            Engine.SetInputScript(new[] {
                Tap(sendButton), "wait 0.2",
                Tap(field.TextField), "wait 0.2", "type    ", "wait 0.2", Tap(sendButton), "wait 0.2",
                Tap(field.TextField), "wait 0.2", "type nice hand & gg!", "wait 0.2", Tap(sendButton), "wait 0.2" });
            Engine.Run(120);

            Assert.Equal(new[] { "nice hand & gg!" }, sent);
            Assert.Equal(string.Empty, field.Text);
        }

        #endregion

        #region Seated table

        internal const string PLAYER = "AVATAR=\"\" LEVEL=\"5\" TNL=\"0\" CITY=\"\" COUNTRY=\"\" STATUS=\"\" EMAIL=\"\" GOLD_AMOUNT=\"0\" ONLINE=\"1\" INVITABLE=\"0\" " +
            "REAL_LOGIN=\"\" VIP=\"0\" VIPEXPIRES=\"0\" LOTTERY_TICKETS=\"0\" OFFICIAL_SUPPORT=\"0\" WEEKLY_POINTS_AMOUNT=\"0\" AUTOREBUY=\"0\" FREEAMOUNT=\"0\" VIP_LEVEL=\"0\"";

        /// <summary>
        /// A guest login with the gift shop's groups, and desk 502 where Carol and Dave sit and the
        /// guest joins.
        /// </summary>
        static string Script()
        {
            string desk = "<DESK ID=\"502\" GID=\"0\" PLACES=\"5\" MINBET=\"25\" MAXBET=\"50\" SPEED=\"1\" MIN_BUYIN=\"500\" MAX_BUYIN=\"5000\" DESKTYPE=\"0\" INGAME=\"0\" POT=\"0\" TIME=\"15\" DEALER=\"2\"><PLAYERS>" +
                "<PLAYER ID=\"2003\" NICK=\"Carol\" AMOUNT=\"3000\" D_AMOUNT=\"3000\" D_PLACE=\"2\" RESERVED=\"0\" " + PLAYER + "/>" +
                "<PLAYER ID=\"2004\" NICK=\"Dave\" AMOUNT=\"3000\" D_AMOUNT=\"3000\" D_PLACE=\"4\" RESERVED=\"0\" " + PLAYER + "/></PLAYERS></DESK>";
            return "on LOGINGUEST <R><R CODE=\"OK\" ID=\"{ID}\"/><P><CODE LOTPRIZE=\"0\" FBPRIZE=\"0\" HAS_FB_REG_BONUS=\"0\" FIRSTLOGIN=\"0\" ESSENTIAL=\"0\" MAX_LOTTERY_VALUE=\"0\">" +
                "<DAILY_QUESTS MILLIS_TILL_UPDATE=\"0\"/><DAILY_BONUS MILLIS_TILL_AVAILABLE=\"86400000\"/></CODE><SOCIAL CREATED=\"0\"/>" +
                "<GIFTS SELL_COEFF=\"0.5\"><GROUP ID=\"drinks\" NAME=\"Drinks\" TYPE=\"Gift\"><ITEM TYPEID=\"beer\" NAME=\"Beer\" COST=\"10\"/></GROUP></GIFTS>" +
                "<PLAYER ID=\"1001\" NICK=\"Guest\" AMOUNT=\"5000\" " + PLAYER + "/><DESKTYPES><DESKTYPE ID=\"1\" MINBET=\"10\" MAXBET=\"20\" PLACES=\"9\"/></DESKTYPES></P></R>\n" +
                "on GETTIME <R><R CODE=\"OK\" ID=\"{ID}\"/><P><TIME VALUE=\"{TIME}\"/></P></R>\n" +
                "on PLAYNOW <R><R CODE=\"OK\" ID=\"{ID}\"/><P>" + desk + "</P></R>\n" +
                "on OBSERVE <R><R CODE=\"OK\" ID=\"{ID}\"/><P>" + desk + "</P></R>\n" +
                "on JOIN <R><R CODE=\"OK\" ID=\"{ID}\"/></R>\n" +
                // The JOIN seats the guest: the table's "player entered" message with the guest at place 5.
                "after JOIN 0.2 <R><R NOTIFY=\"desk\" DESKID=\"502\"/><P><C><M CODE=\"60\" DESKID=\"502\">" +
                "<PLAYER ID=\"1001\" NICK=\"Guest\" AMOUNT=\"2250\" D_AMOUNT=\"2750\" D_PLACE=\"5\" RESERVED=\"0\" " + PLAYER + "/></M></C></P></R>\n" +
                "on CHATSTICKER <R><R CODE=\"OK\" ID=\"{ID}\"/></R>\n" +
                "on GIFT <R><R CODE=\"OK\" ID=\"{ID}\"/><P><GIFT ID=\"77\" TYPEID=\"beer\" FROMID=\"1001\"/></P></R>";
        }

        /// <summary>Runs paced frames until the condition holds, for at most thirty seconds.</summary>
        internal static bool RunUntil(Func<bool> _Done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!_Done())
            {
                if (DateTime.Now > end) return false;
                Engine.Step();
            }
            return true;
        }

        internal static T Find<T>(Component _Root, string _Name) where T : Component
        {
            return _Root.GetComponentsInChildren<T>().FirstOrDefault(_Node => _Node.gameObject.name == _Name);
        }

        /// <summary>A tap on a point of a node, through the UI camera as the device's touch (on the screen).</summary>
        internal static void Press(UINode _Node, Vector2 _Point)
        {
            Vector3 screen = UICamera.Camera.WorldToScreenPoint(_Node.transform.TransformPoint(_Point));
            Assert.True(new Rect(0f, 0f, Screen.width, Screen.height).Contains(screen), _Node.name + " is off the screen at " + screen);
            Engine.SetInputScript(new[] { "tap " + (int)screen.x + " " + (int)screen.y });
        }

        internal static void Press(UINode _Node)
        {
            Press(_Node, _Node.RectInLCS.center);
        }

        /// <summary>
        /// The start's scene signs in as a guest against the server stand-in, whose script has the
        /// rules given after those of desk 502.
        /// </summary>
        internal static void SignIn(List<string> _Commands, string _Rules, out StubGameServer _Server)
        {
            _Server = NewStart.SignIn(Script() + "\n" + _Rules, _Commands);
        }

        /// <summary>
        /// The start's scene signs in as a guest and plays now into hold'em desk 502.
        /// </summary>
        internal static Poker SeatAtTable(List<string> _Commands, string _Rules, out StubGameServer _Server)
        {
            SignIn(_Commands, _Rules, out _Server);
            GameSettings.Get<PokerSettings>(GameID.POKER).IsNovice = false;
            TableManager.Instance.PlayNow(GameID.POKER, null);
            Poker poker = null;
            Assert.True(RunUntil(() => (poker = UnityEngine.Object.FindObjectOfType<Poker>()) != null && poker.GetPlayerByID(2003) != null), "no table");
            return poker;
        }

        [Fact]
        public void SeatedTableShowsPushedLinesFliesGiftsSendsPickedStickersAndItsGiftShopSells()
        {
            var commands = new List<string>();
            Poker poker = SeatAtTable(commands, "", out m_Server);
            PlayerBase carol = poker.GetPlayerByID(2003), dave = poker.GetPlayerByID(2004);
            Assert.NotNull(dave);

            // Carol's two lines show above her seat one after the other; each is in the chat too.
            EventSink.InvokeChatMessage(new ChatMessageEventArgs(502, new ChatText { PlayerID = 2003, Nick = "Carol", Text = "nice hand" }));
            EventSink.InvokeChatMessage(new ChatMessageEventArgs(502, new ChatText { PlayerID = 2003, Nick = "Carol", Text = "gg" }));
            Assert.True(RunUntil(() => carol.ChatView.Active));
            Assert.Equal("nice hand", Find<UIButton>(carol.ChatView, "message").Text);
            Assert.True(RunUntil(() => carol.ChatView.Active && Find<UIButton>(carol.ChatView, "message").Text == "gg"));

            // Carol's gift to Dave flies from her gift box to his, then he holds it.
            EventSink.InvokeGameGiftReceived(new GameGiftReceivedEventArgs(502, "beer", 2003, 2004));
            GUIGiftAnimator animator = poker.GetComponentInChildren<GUIGiftAnimator>();
            Assert.True(RunUntil(() => Find<UINode>(animator, "gift") != null));
            Assert.Null(dave.Gift);
            Assert.True(RunUntil(() => dave.Gift != null));
            Assert.Equal("beer", dave.Gift.TypeID);

            // Once the JOIN has seated the guest, a tap on his own seat (above its gift box) opens the fast actions
            // panel; a tap on the slot of the sticker left of the seat (below its hanging image) sends the sticker.
            GUIPlayerView seat = null;
            Assert.True(RunUntil(() => (seat = UnityEngine.Object.FindObjectsOfType<GUIPlayerView>().FirstOrDefault(_View => _View.Player != null && _View.Player.Info.ID == 1001)) != null));
            Assert.False(poker.Session.Spectate);
            Engine.Run(30);
            UIButton profile = Find<UIButton>(seat, "show_profile");
            Press(profile, new Vector2(profile.RectInLCS.center.x, profile.RectInLCS.yMin + 8f));
            UIFastButtonsPanel panel = null;
            Assert.True(RunUntil(() => (panel = UnityEngine.Object.FindObjectOfType<UIFastButtonsPanel>()) != null && panel.gameObject.activeInHierarchy));
            Engine.Run(30);
            Vector3 sticker = panel.GetComponentsInChildren<UINode>().Where(_Node => _Node.gameObject.name == "image_node").Select(_Node => _Node.transform.localPosition).OrderBy(_Position => _Position.x).First();
            Press(panel, new Vector2(sticker.x, sticker.y - 100f));
            Assert.True(RunUntil(() => { lock (commands) return commands.Any(_Command => _Command.StartsWith("CHATSTICKER -d502 -s")); }));

            // A tap on Carol's gift box opens the shop; BUY on the beer opens the gift dialog, whose BUY for her
            // alone sends the purchase for Carol, and the reply's gift is hers.
            poker.GiftDialogForPlayer(carol);
            UIButton buy = null;
            Assert.True(RunUntil(() => (buy = UnityEngine.Object.FindObjectsOfType<UIButton>().FirstOrDefault(_Button => _Button.gameObject.name == "button_buy")) != null));
            Engine.Run(30);
            Press(buy);
            UIDialogModal dialog = null;
            Assert.True(RunUntil(() => (dialog = UnityEngine.Object.FindObjectsOfType<UIDialogModal>().FirstOrDefault(_Dialog => _Dialog.gameObject.name == "UIDialogNotification")) != null));
            UIButton dialogBuy = Find<UINode>(dialog, "buttons").GetComponentsInChildren<UIButton>().Last();
            Engine.Run(30);
            Press(dialogBuy);
            Assert.True(RunUntil(() => carol.Info.Gift != null));
            Assert.Equal("beer", carol.Info.Gift.TypeID);
            lock (commands) Assert.Contains(commands, _Command => _Command.StartsWith("GIFT -gbeer -u2003 "));
        }

        #endregion
    }
}
