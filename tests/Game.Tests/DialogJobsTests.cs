using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs of the start's scene: the sit&amp;go dialog's PLAY, the blackjack tutorial mini button's help window,
    /// the lobby's table list, the lottery's COLLECT and the speech manager.
    /// </summary>
    [Collection("Engine")]
    public class ZzDialogJobsTests : IDisposable
    {
        StubGameServer m_Server;

        public void Dispose()
        {
            if (Core.GameClient.instance != null) Core.GameClient.instance.Disconnect(false);
            if (m_Server != null) m_Server.Dispose();
            Engine.Paced = false;
            Engine.Reset();
        }

        const string PLAYER = "AVATAR=\"\" LEVEL=\"12\" TNL=\"0\" CITY=\"\" COUNTRY=\"\" STATUS=\"\" EMAIL=\"\" GOLD_AMOUNT=\"0\" ONLINE=\"1\" INVITABLE=\"0\" " +
            "REAL_LOGIN=\"\" VIP=\"0\" VIPEXPIRES=\"0\" LOTTERY_TICKETS=\"0\" OFFICIAL_SUPPORT=\"0\" WEEKLY_POINTS_AMOUNT=\"0\" AUTOREBUY=\"0\" FREEAMOUNT=\"0\" VIP_LEVEL=\"0\"";

        /// <summary>A guest login with two sit&amp;go desk types (buy-ins 100 and 1000), and a sit&amp;go table for TN_PLAYNOW.</summary>
        static string Script()
        {
            string desk = "<DESK ID=\"601\" GID=\"0\" PLACES=\"5\" MINBET=\"10\" MAXBET=\"20\" DESKTYPE=\"4\" MIN_BUYIN=\"100\" MAX_BUYIN=\"100\"><PLAYERS>" +
                "<PLAYER ID=\"2004\" NICK=\"Dave\" AMOUNT=\"1500\" D_AMOUNT=\"1500\" D_PLACE=\"1\" RESERVED=\"0\" " + PLAYER + "/></PLAYERS></DESK>";
            return "on LOGINGUEST <R><R CODE=\"OK\" ID=\"{ID}\"/><P><CODE LOTPRIZE=\"0\" FBPRIZE=\"0\" HAS_FB_REG_BONUS=\"0\" FIRSTLOGIN=\"0\" ESSENTIAL=\"0\" MAX_LOTTERY_VALUE=\"0\">" +
                "<DAILY_QUESTS MILLIS_TILL_UPDATE=\"0\"/><DAILY_BONUS MILLIS_TILL_AVAILABLE=\"86400000\"/></CODE><SOCIAL CREATED=\"0\"/><GIFTS SELL_COEFF=\"0.5\"/>" +
                "<PLAYER ID=\"1001\" NICK=\"Guest\" AMOUNT=\"50000\" " + PLAYER + "/><DESKTYPES><DESKTYPE ID=\"1\" MINBET=\"10\" MAXBET=\"20\" PLACES=\"9\" BALANCE_MIN=\"0\"/></DESKTYPES>" +
                "<TN_SNG_DESKTYPES><DESKTYPE ID=\"41\" MINBET=\"10\" MAXBET=\"20\" PLACES=\"5\" MIN_BUYIN=\"1500\" BALANCE_MIN=\"0\" TN_BUYIN=\"100\" TN_FEE=\"10\" TN_FIRST=\"300\" TN_SECOND=\"150\" TN_THIRD=\"50\"/>" +
                "<DESKTYPE ID=\"42\" MINBET=\"50\" MAXBET=\"100\" PLACES=\"5\" MIN_BUYIN=\"1500\" BALANCE_MIN=\"0\" TN_BUYIN=\"1000\" TN_FEE=\"100\" TN_FIRST=\"3000\" TN_SECOND=\"1500\" TN_THIRD=\"500\"/></TN_SNG_DESKTYPES></P></R>\n" +
                "on GETTIME <R><R CODE=\"OK\" ID=\"{ID}\"/><P><TIME VALUE=\"{TIME}\"/></P></R>\n" +
                "on TN_PLAYNOW <R><R CODE=\"OK\" ID=\"{ID}\"/><P>" + desk + "</P></R>\n" +
                "on OBSERVE <R><R CODE=\"OK\" ID=\"{ID}\"/><P>" + desk + "</P></R>";
        }

        /// <summary>Runs paced frames until the condition holds, for at most thirty seconds.</summary>
        static bool RunUntil(Func<bool> _Done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!_Done())
            {
                if (DateTime.Now > end) return false;
                Engine.Step();
            }
            return true;
        }

        /// <summary>The start's scene on the start's screen signs in as a guest by itself; the commands the server gets are listed.</summary>
        List<string> SignIn(string _Script)
        {
            Engine.Reset();
            Engine.ScreenWidth = 1280;
            Engine.ScreenHeight = 720;
            Account.AutoLogin = true;
            var commands = new List<string>();
            m_Server = new StubGameServer(ServerScript.Parse(_Script));
            m_Server.CommandReceived += _Command => { lock (commands) commands.Add(_Command); };
            m_Server.Start(0, StubGameServer.DEFAULT_CM_PORT);
            NewStart.Prepare();
            typeof(Program).GetMethod("LoadScene", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Engine.Paced = true;
            Assert.True(RunUntil(() => Account.instance != null && Account.instance.Status == AccountStatus.Logged && TableManager.Instance != null), "not signed in");
            return commands;
        }

        static int Count(List<string> _Commands, string _Verb)
        {
            lock (_Commands) return _Commands.Count(_Command => _Command.StartsWith(_Verb + " "));
        }

        [Fact]
        public void SitAndGoDialogsPlaySendsPlayNowWithTheFirstDeskTypesBuyIn()
        {
            List<string> commands = SignIn(Script());

            // The tournaments' sit&go tile opens the dialog; a tap on its PLAY, through the UI camera, asks to play.
            UIDialogSitnGo.Instantiate(GameID.POKER);
            UIDialogModal dialog = null;
            Assert.True(RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<UIDialogModal>()) != null && dialog.GetComponentInChildren<UIPokerSitnGo>() != null), "no dialog");
            Engine.Run(30);
            UIButton play = dialog.GetComponentsInChildren<UIButton>().Last(_Button => _Button.Text == Language.Get("TOURNAMENTS_SITNGO_PLAY"));
            Vector3 screen = UICamera.Camera.WorldToScreenPoint(play.transform.TransformPoint(play.RectInLCS.center));
            Engine.SetInputScript(new[] { "tap " + (int)screen.x + " " + (int)screen.y });
            Assert.True(RunUntil(() => Count(commands, "TN_PLAYNOW") > 0), "no TN_PLAYNOW");
            lock (commands) Assert.StartsWith("TN_PLAYNOW -b100", commands.First(_Command => _Command.StartsWith("TN_PLAYNOW ")));
        }
        [Fact]
        public void BlackjackTutorialMiniButtonOpensTheHelpPage()
        {
            // The start's scene, not signed in, with blackjack as the current game.
            Engine.Reset();
            Engine.ScreenWidth = 1280;
            Engine.ScreenHeight = 720;
            Account.AutoLogin = false;
            NewStart.Prepare();
            typeof(Program).GetMethod("LoadScene", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Engine.Run(2);
            Account.instance.TryChangeCurrentGame(GameID.BLACKJACK);
            Assert.Equal(GameID.BLACKJACK, Account.instance.CurrentGame);

            // The mini buttons' tutorial button opens the help window on its HELP page.
            UIMiniButtons buttons = UISingleRowMiniButtons.Create(MultiviewManager.Instance.CurrentView, "mini_buttons", new Rect(0f, 600f, 1000f, 100f), 90f, 5);
            var made = (Dictionary<MiniButtonType, UICasinoButton>)typeof(UIMiniButtons).GetField("m_Buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(buttons);
            made[MiniButtonType.Tutorial].GetComponentInChildren<UIButton>().Action();
            UISettingsHelpSimple help = null;
            Assert.True(RunUntil(() => (help = UnityEngine.Object.FindObjectOfType<UISettingsHelpSimple>()) != null && help.GetComponentInChildren<UITabbedWindow>() != null), "no help window");
            Assert.Equal(UISettingsHelpSimple.PageType.HELP, help.GetComponentInChildren<UITabbedWindow>().ActivePage.Type);
        }

        [Fact]
        public void TheLobbyOpenedAtSignInAsksForItsTableListOnce()
        {
            // The lobby's first load and its repeating refresh start in the same frame: only the newer one asks.
            List<string> commands = SignIn(Script());
            Assert.True(RunUntil(() => Count(commands, "DESKS") > 0), "no DESKS");
            DateTime end = DateTime.Now.AddSeconds(1.5);
            RunUntil(() => DateTime.Now > end);
            Assert.Equal(1, Count(commands, "DESKS"));
        }

        [Fact]
        public void LotteryCollectAfterAWinWithTheSharePanelOpenUsesTheTicket()
        {
            // The guest holds a ticket.
            List<string> commands = SignIn(Script().Replace("LOTTERY_TICKETS=\"0\"", "LOTTERY_TICKETS=\"1\"") + "\non SEELOTTERYTICKET <R><R CODE=\"OK\" ID=\"{ID}\"/><P><LOTTERY SEED=\"20261214\"><MULTIPLIERS>" +
                "<MULTIPLIER VALUE=\"1000\" HAPPENED=\"1\"/><MULTIPLIER VALUE=\"200\" HAPPENED=\"0\"/><MULTIPLIER VALUE=\"500\" HAPPENED=\"0\"/><MULTIPLIER VALUE=\"2000\" HAPPENED=\"0\"/>" +
                "<MULTIPLIER VALUE=\"5000\" HAPPENED=\"0\"/></MULTIPLIERS><COEFFICIENTS><COEFFICIENT VALUE=\"3\" HAPPENED=\"1\"/></COEFFICIENTS></LOTTERY></P></R>\n" +
                "on USELOTTERYTICKET <R><R CODE=\"OK\" ID=\"{ID}\"/><P><PLAYER LOTTERY_TICKETS=\"0\"/></P></R>");
            UIDialogLottery.Instantiate(true);
            UILottery lottery = null;
            Assert.True(RunUntil(() => (lottery = UnityEngine.Object.FindObjectOfType<UILottery>()) != null), "no lottery");

            // The ticket scratched to its end wins, and the share panel opens with the win; COLLECT shoots the screen, then uses the ticket.
            typeof(UILottery).GetMethod("OnScratchBegin", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lottery, null);
            typeof(UILottery).GetMethod("OnScratchFinished", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lottery, null);
            UISlidingPanel share = (UISlidingPanel)typeof(UILottery).GetField("m_ScreenshotPanel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lottery);
            Assert.True(RunUntil(() => share.Opened()), "no share panel");
            Engine.Run(60);
            UIButton collect = lottery.GetComponentsInChildren<UIButton>().Single(_Button => _Button.name == "collect_button");
            Vector3 screen = UICamera.Camera.WorldToScreenPoint(collect.transform.TransformPoint(collect.RectInLCS.center));
            Engine.SetInputScript(new[] { "tap " + (int)screen.x + " " + (int)screen.y });
            Assert.True(RunUntil(() => Count(commands, "USELOTTERYTICKET") > 0), "no USELOTTERYTICKET");
        }

        [Fact]
        public void TheFirstScenesSpeechManagerHandsTheKitsResultToTheRecognizersCaller()
        {
            Engine.Reset();
            Account.AutoLogin = false;
            NewStart.Prepare();
            typeof(Program).GetMethod("LoadScene", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Engine.Run(2);

            // The speech kit's callbacks come to the scene's object by its name.
            string heard = null;
            Recognizer recognizer = SpeechManager.instance.Begin(_Text => heard = _Text);
            GameObject speech = GameObject.Find("SpeechManager");
            speech.SendMessage("OnRecordingStarted", string.Empty);
            Assert.Equal(Recognizer.State.Recording, recognizer.Status);
            speech.SendMessage("OnRecognitionResult", "fold");
            Assert.Equal("fold", heard);
        }
    }
}
