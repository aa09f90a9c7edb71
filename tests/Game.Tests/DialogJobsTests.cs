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
    /// Dialog jobs: the sit&amp;go dialog's PLAY, the tournaments dialog's way to the poker and roulette sit&amp;go,
    /// the weekly rating's gaps, pushed server messages, achievement claims in the news feed, the blackjack tutorial mini button's help window,
    /// the lobby's table list and stake wheel, the lottery's COLLECT and the speech manager.
    /// </summary>
    [Collection("Engine")]
    public class ZzDialogJobsTests : SignedInTests
    {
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

        /// <summary>The start's scene on the start's screen, signed in as a guest by itself against the script; the commands the server gets.</summary>
        List<string> SignIn(string _Script)
        {
            var commands = new List<string>();
            m_Server = NewStart.SignIn(_Script, commands);
            return commands;
        }

        static int Count(List<string> _Commands, string _Verb)
        {
            lock (_Commands) return _Commands.Count(_Command => _Command.StartsWith(_Verb + " "));
        }

        static bool Sent(List<string> _Commands, string _Command, string _Part = "")
        {
            return RunUntil(() => { lock (_Commands) return _Commands.Any(_Line => _Line.StartsWith(_Command) && _Line.Contains(_Part)); });
        }

        /// <summary>Taps the last button with the text in the node, through the UI camera, once the node has settled.</summary>
        static void Tap(Component _Node, string _Text)
        {
            Engine.Run(30);
            UIButton button = _Node.GetComponentsInChildren<UIButton>().Last(_Button => _Button.Text == _Text);
            Vector3 screen = UICamera.Camera.WorldToScreenPoint(button.transform.TransformPoint(button.RectInLCS.center));
            Engine.SetInputScript(new[] { "tap " + (int)screen.x + " " + (int)screen.y });
        }

        static UIDialogModal Dialog(Func<UIDialogModal, bool> _Match)
        {
            UIDialogModal found = null;
            Assert.True(RunUntil(() => (found = UnityEngine.Object.FindObjectsOfType<UIDialogModal>().FirstOrDefault(_Match)) != null), "no dialog");
            return found;
        }

        [Fact]
        public void SitAndGoDialogsPlaySendsPlayNowWithTheFirstDeskTypesBuyIn()
        {
            List<string> commands = SignIn(Script());

            // The tournaments' sit&go tile opens the dialog; a tap on its PLAY, through the UI camera, asks to play.
            UIDialogSitnGo.Instantiate(GameID.POKER);
            Tap(Dialog(_Dialog => _Dialog.GetComponentInChildren<UIPokerSitnGo>() != null), Language.Get("TOURNAMENTS_SITNGO_PLAY"));
            Assert.True(Sent(commands, "TN_PLAYNOW "), "no TN_PLAYNOW");
            lock (commands) Assert.StartsWith("TN_PLAYNOW -b100", commands.First(_Command => _Command.StartsWith("TN_PLAYNOW ")));
        }

        [Fact]
        public void SitAndGoDialogsSecondCategoryTappedOnItsWheelIsPlayedWithItsBuyIn()
        {
            List<string> commands = SignIn(Script());

            // A tap on the stake wheel's second category centres it; the dialog's PLAY then asks for that desk type's buy-in.
            UIDialogSitnGo.Instantiate(GameID.POKER);
            UIDialogModal dialog = Dialog(_Dialog => _Dialog.GetComponentInChildren<UIPokerSitnGo>() != null);
            Tap(dialog.GetComponentsInChildren<UIBuyinViewInserts>()[1], string.Empty);
            Tap(dialog, Language.Get("TOURNAMENTS_SITNGO_PLAY"));
            Assert.True(Sent(commands, "TN_PLAYNOW "), "no TN_PLAYNOW");
            lock (commands) Assert.StartsWith("TN_PLAYNOW -b1000 ", commands.First(_Command => _Command.StartsWith("TN_PLAYNOW ")));
        }

        [Fact]
        public void TournamentsDialogIsGoneOnceItsSitAndGoTableOpens()
        {
            SignIn(Script());

            // Without multiview the tournaments open as a dialog; its sit&go card's PLAY, then the sit&go dialog's PLAY.
            UIDialogTournaments.Instantiate(GameID.POKER);
            Tap(Dialog(_Dialog => _Dialog.name == UIDialogTournaments.ID && _Dialog.GetComponentInChildren<UITournamentButtonSitNGo>() != null), Language.Get("LOBBY_PLAY_BUTTON").ToUpperInvariant());
            Tap(Dialog(_Dialog => _Dialog.GetComponentInChildren<UIPokerSitnGo>() != null), Language.Get("TOURNAMENTS_SITNGO_PLAY"));
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<UIPokerTable>() != null), "no table");
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<UIDialogModal>(), _Dialog => _Dialog.name == UIDialogTournaments.ID);
        }

        [Fact]
        public void WeeklyRatingShowsAMoreRowForAPlaceMissingAtATiersStart()
        {
            // The second tier starts at place 2, which the top list lacks.
            string place = "<PLACE VALUE=\"{0}\"><PLAYER ID=\"{1}\" NICK=\"P{1}\" AMOUNT=\"1000\" " + PLAYER + "/></PLACE>";
            SignIn(Script() + "\non SEEWEEKLYTN <R><R CODE=\"OK\" ID=\"{ID}\"/><P><WEEKLY_TN><TOP>" + string.Format(place, 1, 3101) + string.Format(place, 3, 3102) +
                "</TOP><RANKS><RANK VALUE=\"1\" FROM=\"1\" TO=\"1\" CUP=\"1\" CHIPS=\"10000\" GOLD=\"0\" MAIN_REWARD=\"Chips\" REWARD_PIC_ID=\"1\"/>" +
                "<RANK VALUE=\"2\" FROM=\"2\" TO=\"10\" CUP=\"0\" CHIPS=\"2000\" GOLD=\"0\" MAIN_REWARD=\"Chips\" REWARD_PIC_ID=\"2\"/></RANKS></WEEKLY_TN></P></R>");

            UIDialogWeeklyTournamentRating.Instantiate(new WeeklyTournamentInfo(System.Xml.Linq.XElement.Parse("<WEEKLY_TN ID=\"33\" TITLE=\"Weekly Cup\" CUP=\"1\"/>")));
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<UINode>().Count(_Node => _Node.name == "nick") == 2), "no rating");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UINode>(), _Node => _Node.name == "label_more");
        }

        [Fact]
        public void RouletteTournamentsDialogLeadsToTheRouletteSitAndGoAndItsPlayNowAndIsGone()
        {
            string lobby = "<ROULETTE_LOBBY><TOURNAMENT_CATEGORIES><CATEGORY ID=\"s1\" TN_BUYIN=\"100\" TN_FEE=\"10\" MONEY=\"1000\" ROUNDS=\"5\"><REWARDS TN_FIRST=\"300\" TN_SECOND=\"100\"/></CATEGORY></TOURNAMENT_CATEGORIES></ROULETTE_LOBBY>" +
                "<ROULETTE_TN_SCHEDULE><ROULETTE_TN ID=\"77\" START=\"1\" FINISH=\"4102444800000\"/></ROULETTE_TN_SCHEDULE>";
            List<string> commands = SignIn(Script().Replace("</TN_SNG_DESKTYPES>", "</TN_SNG_DESKTYPES>" + lobby));

            // The roulette's tournaments dialog holds the roulette sit&go tile; its PLAY closes it and opens the roulette sit&go dialog, whose PLAY asks to play.
            UIDialogTournaments.Instantiate(GameID.ROULETTE);
            Tap(Dialog(_Dialog => _Dialog.name == UIDialogTournaments.ID && _Dialog.GetComponentInChildren<UITournamentButtonRouletteSitNGoBig>() != null), Language.Get("LOBBY_PLAY_BUTTON").ToUpperInvariant());
            Tap(Dialog(_Dialog => _Dialog.GetComponentInChildren<UIRouletteSitnGo>() != null), Language.Get("TOURNAMENTS_SITNGO_PLAY"));
            Assert.True(Sent(commands, "ROULETTE_TN_PLAYNOW -cs1"), "no ROULETTE_TN_PLAYNOW");
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<UIDialogModal>(), _Dialog => _Dialog.name == UIDialogTournaments.ID);
        }

        [Fact]
        public void PushedServerMessagesShowOneAfterAnotherAsDialogsClosedByTheirOk()
        {
            SignIn(Script() + "\nafter GETBUDDYLIST 1 <R><R NOTIFY=\"servermessage\"/><P><MESSAGE TITLE=\"Maintenance\" VALUE=\"Restart soon\" WARNING=\"1\"/></P></R>"
                + "\nafter GETBUDDYLIST 2 <R><R NOTIFY=\"servermessage\"/><P><MESSAGE TITLE=\"Hello\" VALUE=\"Happy hour\" WARNING=\"0\"/></P></R>");

            Func<string, Func<UIDialogModal, bool>> titled = _Title => _Dialog => _Dialog.GetComponentsInChildren<UITextPage>().Any(_Page => _Page.Title == _Title);
            Tap(Dialog(titled("Maintenance")), Language.Get("GENERAL_OK").ToUpperInvariant());
            Dialog(titled("Hello"));
        }

        /// <summary>
        /// The script with two achievement groups at the login (Poker: 101, Winner: 111), the next achievements
        /// (101 achieved), claims answered, and achievement 111 pushed after a GETACHIEVEMENTS.
        /// </summary>
        static string AchievementsScript()
        {
            string types = "<ACHIEVEMENT_TYPES><GROUP ID=\"10\" GID=\"0\" NAME=\"Poker\" DESCRIPTION=\"Feats\" VISIBLE=\"1\"><ACHIEVEMENT ID=\"101\" ICONID=\"a1\" RANK=\"1\" REWARD=\"500\" DESIREDLEVEL=\"10\"/></GROUP>" +
                "<GROUP ID=\"11\" GID=\"0\" NAME=\"Winner\" DESCRIPTION=\"Wins\" VISIBLE=\"1\"><ACHIEVEMENT ID=\"111\" ICONID=\"w1\" RANK=\"1\" REWARD=\"700\" DESIREDLEVEL=\"5\"/></GROUP></ACHIEVEMENT_TYPES>";
            return Script().Replace("</TN_SNG_DESKTYPES>", "</TN_SNG_DESKTYPES>" + types) +
                "\non GETNEXTACHIEVEMENTS <R><R CODE=\"OK\" ID=\"{ID}\"/><P><ACHIEVEMENTS><ACHIEVEMENT ID=\"101\" LEVEL=\"10\" ACHIEVED=\"1\" CLAIMED=\"0\"/></ACHIEVEMENTS></P></R>" +
                "\non CLAIMACHIEVEMENTREWARD <R><R CODE=\"OK\" ID=\"{ID}\"/></R>\non GETACHIEVEMENTS <R><R CODE=\"OK\" ID=\"{ID}\"/><P><ACHIEVEMENTS/></P></R>" +
                "\nafter GETACHIEVEMENTS 0 <R><R NOTIFY=\"event\"/><P><EVENT TYPE=\"achievement\" ID=\"91\" DATE=\"{TIME}\" ACHIEVEMENT=\"111\" CLAIMED=\"0\"/></P></R>";
        }

        /// <summary>The news feed's row of the achievement with the title, if it shows one.</summary>
        static UIAchievementNewsFeedView Row(string _Title)
        {
            return UnityEngine.Object.FindObjectsOfType<UIAchievementNewsFeedView>().FirstOrDefault(_Row => _Row.GetComponentsInChildren<UIText>().Any(_Text => _Text.Text == _Title));
        }

        static bool Claimable(string _Title)
        {
            UIAchievementNewsFeedView row = Row(_Title);
            return row != null && row.GetComponentsInChildren<UIButton>().Any(_Button => _Button.name == "button");
        }

        static void OpenAchievements()
        {
            MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Achievements);
        }

        [Fact]
        public void ClaimedPushedAchievementLeavesItsClaimAndTheOthersKeepTheirs()
        {
            List<string> commands = SignIn(AchievementsScript());
            AchievementManager.RequestAchievements(1001, null, null);
            Assert.True(RunUntil(() => EventManager.Instance.History[ServerEventType.Achievements].List.Count > 0), "no pushed achievement");

            // The news feed's achievements: the pushed one and the next one offer their claims; the pushed one is claimed.
            OpenAchievements();
            Assert.True(RunUntil(() => Claimable("WINNER") && Claimable("POKER")), "no claims");
            Tap(Row("WINNER"), Language.Get("GENERAL_OK").ToUpperInvariant());
            Assert.True(Sent(commands, "CLAIMACHIEVEMENTREWARD -a111"), "no claim");
            Assert.True(RunUntil(() => !Claimable("WINNER") && Claimable("POKER")), "the claimed one offers its claim or the other lost its own");
        }

        [Fact]
        public void OpenNewsFeedsAchievementsKeepTheirClaimsWhenOneIsPushed()
        {
            SignIn(AchievementsScript());
            OpenAchievements();
            Assert.True(RunUntil(() => Claimable("POKER")), "no claim");

            // A pushed achievement makes the next ones stale: they are asked again, and the rows offer their claims on the answer.
            AchievementManager.RequestAchievements(1001, null, null);
            Assert.True(RunUntil(() => Claimable("WINNER") && Claimable("POKER")), "the claims are gone");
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
        public void TheLobbysStakeWheelAsksForItsSecondCategorysTablesAndTheGridShowsThem()
        {
            // The server's default desk selection: the wheel labels each stake category; a tap on the second asks for its
            // small blind's tables, and the reply's desk (its ID the asked blind) fills the grid.
            List<string> commands = SignIn(Script().Replace("</DESKTYPES>", "<DESKTYPE ID=\"2\" MINBET=\"25\" MAXBET=\"50\" PLACES=\"9\" BALANCE_MIN=\"0\"/></DESKTYPES>") +
                "\non DESKS <R><R CODE=\"OK\" ID=\"{ID}\"/><P><DESKS><DESK ID=\"{-b}\" GID=\"0\" PLACES=\"5\" MINBET=\"{-b}\" MAXBET=\"50\" DESKTYPE=\"0\"><PLAYERS/></DESK></DESKS></P></R>");
            Assert.True(Sent(commands, "DESKS "), "no DESKS");
            UIBuyinViewInserts[] labels = UnityEngine.Object.FindObjectOfType<UIPokerBuyInWheel>().GetComponentsInChildren<UIBuyinViewInserts>();
            Assert.Equal(new[] { "$10/$20", "$25/$50" }, labels.Select(_Label => _Label.CategoryName));
            Tap(labels[1], string.Empty);
            Assert.True(Sent(commands, "DESKS ", " -b25 "), "no DESKS for the second category");
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIPokerTableGridRow>().Any(_Row => _Row.TableInfo != null && _Row.TableInfo.ID == 25)), "no table of the reply");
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
