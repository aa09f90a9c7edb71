using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The hold'em table's hand replay: a played hand opened from the table's menu and left again.
    /// </summary>
    [Collection("Engine")]
    public class ReplayTests : SignedInTests
    {
        const string PLAYER = "AVATAR=\"\" LEVEL=\"5\" TNL=\"0\" CITY=\"\" COUNTRY=\"\" STATUS=\"\" EMAIL=\"\" GOLD_AMOUNT=\"0\" ONLINE=\"1\" INVITABLE=\"0\" " +
            "REAL_LOGIN=\"\" VIP=\"0\" VIPEXPIRES=\"0\" LOTTERY_TICKETS=\"0\" OFFICIAL_SUPPORT=\"0\" WEEKLY_POINTS_AMOUNT=\"0\" AUTOREBUY=\"0\" FREEAMOUNT=\"0\" VIP_LEVEL=\"0\" RESERVED=\"0\"";

        /// <summary>
        /// A guest login and desk 502 with Carol and Dave; the JOIN seats the guest at place 0 and
        /// one hand is played: his ace and king of the private cards, and he wins the pot.
        /// </summary>
        static string Script()
        {
            string carolDave = "<PLAYER ID=\"2003\" NICK=\"Carol\" AMOUNT=\"3000\" D_AMOUNT=\"3000\" D_PLACE=\"2\" " + PLAYER + "/>" +
                "<PLAYER ID=\"2004\" NICK=\"Dave\" AMOUNT=\"2000\" D_AMOUNT=\"2000\" D_PLACE=\"4\" " + PLAYER + "/>";
            string guest = "<PLAYER ID=\"1001\" NICK=\"Guest\" AMOUNT=\"1250\" D_AMOUNT=\"1250\" D_PLACE=\"1\" " + PLAYER + "/>";
            string desk = "<DESK ID=\"502\" GID=\"0\" PLACES=\"5\" MINBET=\"25\" MAXBET=\"50\" SPEED=\"1\" MIN_BUYIN=\"500\" MAX_BUYIN=\"5000\" DESKTYPE=\"0\" INGAME=\"0\" POT=\"0\" TIME=\"15\" DEALER=\"1\"><PLAYERS>" + carolDave + "</PLAYERS></DESK>";
            string notify = "<R><R NOTIFY=\"desk\" DESKID=\"502\"/><P>";
            return "on LOGINGUEST <R><R CODE=\"OK\" ID=\"{ID}\"/><P><CODE LOTPRIZE=\"0\" FBPRIZE=\"0\" HAS_FB_REG_BONUS=\"0\" FIRSTLOGIN=\"0\" ESSENTIAL=\"0\" MAX_LOTTERY_VALUE=\"0\">" +
                "<DAILY_QUESTS MILLIS_TILL_UPDATE=\"0\"/><DAILY_BONUS MILLIS_TILL_AVAILABLE=\"86400000\"/></CODE><SOCIAL CREATED=\"0\"/><GIFTS SELL_COEFF=\"0.5\"/>" +
                "<PLAYER ID=\"1001\" NICK=\"Guest\" AMOUNT=\"5000\" " + PLAYER + "/><DESKTYPES><DESKTYPE ID=\"1\" MINBET=\"10\" MAXBET=\"20\" PLACES=\"9\"/></DESKTYPES></P></R>\n" +
                "on GETTIME <R><R CODE=\"OK\" ID=\"{ID}\"/><P><TIME VALUE=\"{TIME}\"/></P></R>\n" +
                "on PLAYNOW <R><R CODE=\"OK\" ID=\"{ID}\"/><P>" + desk + "</P></R>\n" +
                "on OBSERVE <R><R CODE=\"OK\" ID=\"{ID}\"/><P>" + desk + "</P></R>\n" +
                "on JOIN <R><R CODE=\"OK\" ID=\"{ID}\"/></R>\n" +
                "on LEAVEDESK <R><R CODE=\"OK\" ID=\"{ID}\"/></R>\n" +
                "after JOIN 0.3 " + notify + "<C><M CODE=\"60\" DESKID=\"502\">" + guest + "</M></C></P></R>\n" +
                "after JOIN 0.6 " + notify + "<C><M CODE=\"3\" DESKID=\"502\" DEALER=\"0\"><DESK PLACES=\"5\" INGAME=\"1\" POT=\"0\" TIME=\"15\" DEALER=\"0\"><PLAYERS>" + guest + carolDave + "</PLAYERS></DESK></M></C></P></R>\n" +
                "after JOIN 0.8 " + notify + "<C><M CODE=\"2\" DESKID=\"502\" MAXPLAYERS=\"5\" DEALER=\"0\"/></C></P></R>\n" +
                "after JOIN 1.0 " + notify + "<C><M CODE=\"6\" DESKID=\"502\" PLACES=\"0,1,3\"/></C></P></R>\n" +
                "after JOIN 1.1 " + notify + "<P><M CODE=\"6\" DESKID=\"502\"><CARD SUITE=\"Hearts\" VALUE=\"Ace\"/><CARD SUITE=\"Spades\" VALUE=\"King\"/></M></P></P></R>\n" +
                "after JOIN 1.4 " + notify + "<C><M CODE=\"0\" DESKID=\"502\"><STAKE PLACE=\"0\" POTID=\"0\" VALUE=\"250\"/></M></C></P></R>";
        }

        /// <summary>The table's menu button of the given text key, as its menu made it.</summary>
        static UIButton MenuButton(Table _Table, string _Key)
        {
            return _Table.GetComponentsInChildren<UIButton>(true).First(_Button => _Button.Text == Language.Get(_Key));
        }

        [Fact]
        public void ReplayFromTheTableMenuShowsOnesHoleCardsAndItsLeaveGoesBackToTheTable()
        {
            // The start's scene on the start's screen signs in as a guest (multiview off) and plays now at desk 502.
            var commands = new List<string>();
            m_Server = NewStart.SignIn(Script(), commands);
            GameSettings.Get<PokerSettings>(GameID.POKER).IsNovice = false;
            TableManager.Instance.PlayNow(GameID.POKER, null);
            Poker poker = null;
            Assert.True(Frames.RunUntil(() => (poker = UnityEngine.Object.FindObjectOfType<Poker>()) != null && poker.GetPlayerByID(1001) != null), "not seated");

            // The menu's REPLAY LIST lists the hand once it has been shown; its row opens the replay over the table.
            MenuButton(poker, "GAME_MENU_REPLAY_LIST").Action();
            UIButton row = null;
            Assert.True(Frames.RunUntil(() => (row = UnityEngine.Object.FindObjectsOfType<UIButton>().FirstOrDefault(_Button => _Button.gameObject.name == "button_0")) != null), "no hand in the list");
            row.Action();
            PokerReplay replay = UnityEngine.Object.FindObjectOfType<PokerReplay>();
            Assert.Same(replay, MultiviewManager.Instance.CurrentView);

            // The replayed hand deals the guest his own cards; the live table stays at the desk.
            Assert.True(Frames.RunUntil(() => replay.ManualPlayer != null && replay.ManualPlayer.Cards != null), "no hole cards");
            Assert.Equal(new[] { "card_hearts_ace", "card_spades_king" }, replay.ManualPlayer.Cards.Select(_Card => _Card.ToString()));

            // The replay's LEAVE goes back to the table, which never left the desk.
            MenuButton(replay, "GAME_MENU_LEAVE").Action();
            Engine.Run(10);
            Assert.Same(poker, MultiviewManager.Instance.CurrentView);
            lock (commands) Assert.DoesNotContain(commands, _Command => _Command.StartsWith("LEAVEDESK"));
        }
    }
}
