using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs that rest on the placeholder art: the carousel's PLAY, the lottery's scratch cells and the
    /// multiview lock, sized by their styles' sprites, and the slots bet tutorial's star effects.
    /// </summary>
    [Collection("Engine")]
    public class ZzPlaceholderArtJobsTests : SignedInTests
    {
        readonly List<string> m_Commands = new List<string>();

        /// <summary>The start's scene on the start's screen, signed in as a guest against the server answering by the script.</summary>
        void Start(string _Script, Action _SavedSettings = null)
        {
            m_Server = NewStart.SignIn(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", _Script)), m_Commands, _SavedSettings);
        }

        /// <summary>A level 20 player who turned multiple screens on and has seen the game selector open by itself.</summary>
        void StartWithMultipleScreens()
        {
            Start("multiview-lock.script", () =>
            {
                PlayerPrefs.SetInt(MutualPlayerPrefs.ENABLE_MULTIVIEW, 1);
                PlayerPrefs.SetInt("CASINO_GAME_SELECT_WATCHED_KEY_1001", 1);
            });
        }

        /// <summary>The slots machine opened by PLAY NOW, spun once at the first bet; returns its spin button.</summary>
        UIButton SpinAtTheFirstBet()
        {
            Start("slots-spin.script");
            TableManager.Instance.PlayNow(GameID.SLOTS, null);
            UIButton spin = null;
            Assert.True(RunUntil(() => (spin = UnityEngine.Object.FindObjectOfType<UISlotsSpinButton>()) != null), "no machine");
            Engine.Run(120);
            Tap(Centre(spin));
            Assert.True(RunUntil(() => Received("SLOTS_BET -d1 -b1")), "no first spin");
            return spin;
        }

        bool Received(string _Command)
        {
            lock (m_Commands) return m_Commands.Any(_Line => _Line.StartsWith(_Command));
        }

        /// <summary>Runs paced frames until the condition holds, for at most thirty seconds.</summary>
        static bool RunUntil(Func<bool> _Done)
        {
            return Frames.RunUntil(_Done, 30);
        }

        /// <summary>Taps these world points through the UI camera, one after the other, as the device would.</summary>
        static void Tap(params Vector3[] _Points)
        {
            Engine.SetInputScript(_Points.Select(_Point => UICamera.Camera.WorldToScreenPoint(_Point)).Select(_Screen => "tap " + (int)_Screen.x + " " + (int)_Screen.y).Concat(new[] { "wait 0.5" }).ToArray());
            Assert.True(RunUntil(() => Engine.InputDone), "the taps were not played");
        }

        static Vector3 Centre(UINode _Node)
        {
            return _Node.transform.TransformPoint(_Node.RectInLCS.center);
        }

        [Fact]
        public void CarouselPlayTappedWhereItIsDrawnJoinsTheTable()
        {
            Start("carousel-join.script");
            UIButton play = null;
            // The carousel shows desk 502, which has free seats, in front.
            Assert.True(RunUntil(() => (play = UnityEngine.Object.FindObjectsOfType<UIBaseTableView>().Where(_View => _View.TableInfo != null && _View.TableInfo.ID == 502)
                .SelectMany(_View => _View.GetComponentsInChildren<UIButton>()).FirstOrDefault(_Button => _Button.name == "playButton")) != null), "no carousel");
            Assert.True(RunUntil(() => play.Action != null), "the card is not in front");

            // Where PLAY is drawn on the card.
            Renderer drawn = play.GetComponentsInChildren<UIImage>().First(_Image => _Image.name == "image").GetComponent<Renderer>();
            Assert.True(drawn != null, "PLAY is not drawn");
            Tap(drawn.bounds.center);
            Assert.True(RunUntil(() => Received("JOIN -d502")), "no JOIN");
        }

        [Fact]
        public void LosingTicketScratchedCellByCellIsUsed()
        {
            Start("lottery-lose.script");
            UIDialogLottery.Instantiate(true);
            UINode layer = null;
            Assert.True(RunUntil(() => (layer = UnityEngine.Object.FindObjectsOfType<UINode>().FirstOrDefault(_Node => _Node.name == "scratchlayer" && _Node.GetComponentsInChildren<UIImage>().Count(_Image => _Image.name == "img") == 8)) != null), "no ticket");
            Engine.Run(60);
            UINode labels = UnityEngine.Object.FindObjectsOfType<UINode>().First(_Node => _Node.name == "labelslayer");

            // A cell is wiped at the centres of its sixteenths: the first shows its prize alone, the last ends the ticket.
            List<UIImage> cells = layer.GetComponentsInChildren<UIImage>().Where(_Image => _Image.name == "img").ToList();
            Action<UIImage> scratch = _Cell => Tap(Enumerable.Range(0, 16).Select(_Part => _Cell.transform.TransformPoint(new Vector2(_Cell.RectInLCS.x + (_Part % 4 + 0.5f) * _Cell.RectInLCS.width / 4f, _Cell.RectInLCS.y + (_Part / 4 + 0.5f) * _Cell.RectInLCS.height / 4f))).ToArray());
            scratch(cells[0]);
            Assert.Equal(1, labels.GetComponentsInChildren<UIText>().Count(_Label => _Label.TextStyle.Name == "lottery_ticket_block_number_scratched"));
            cells.Skip(1).ToList().ForEach(scratch);
            Assert.True(RunUntil(() => Received("USELOTTERYTICKET")), "no USELOTTERYTICKET");
        }

        [Fact]
        public void LockTappedInTheFourScreenViewLocksIt()
        {
            StartWithMultipleScreens();
            MultiviewManager multiview = MultiviewManager.Instance;
            Assert.True(Account.instance.EnableMultiview, "multiview is off");
            bool? locked = null;
            multiview.OnMultiviewLockedChanged += _Locked => locked = _Locked;
            UIButton screens = null;
            Assert.True(RunUntil(() => (screens = MenuBarHD.Instance != null ? MenuBarHD.Instance.MultiviewButton : null) != null), "no menu bar");
            Tap(Centre(screens));
            Assert.True(RunUntil(() => multiview.CurrentSlot == MultiviewSlot.ALL && !multiview.IsSwitching && multiview.LockButton.Visible), "no four-screen view with its lock");
            // The lock stands where the four screens meet: where the lines between them cross.
            Func<string, Vector3> line = _Name => Centre(multiview.GetComponentsInChildren<UIImage>().First(_Line => _Line.name == _Name));
            Tap(new Vector3(line("vertical_line").x, line("horizontal_line").y, 0f));
            Assert.True(locked, "the lock did not change");
            Assert.True(multiview.Locked);

            // Locked, a tap on a screen leaves the four-screen view as it is.
            Tap(Centre(multiview.GetBucketBySlot(MultiviewSlot.TOP_LEFT)));
            Assert.Equal(MultiviewSlot.ALL, multiview.CurrentSlot);
        }

        [Fact]
        public void EachScreenOfTheFourScreenViewIsDrawnOnItsOwnLayer()
        {
            StartWithMultipleScreens();
            MultiviewManager multiview = MultiviewManager.Instance;
            Assert.True(RunUntil(() => MenuBarHD.Instance != null && multiview.GetViewInSlot(MultiviewSlot.TOP_LEFT) is MenuMain), "no main menu");

            // The messages screen built anew: every screen's view is on that screen's layer, the one the camera shows
            // while the screen is in front.
            MenuSignals.DestroyInstance();
            MenuSignals.Instantiate(UISignals.PageType.None, null, false);
            Assert.IsType<MenuSignals>(multiview.GetViewInSlot(MultiviewSlot.TOP_RIGHT));
            var layers = new Dictionary<MultiviewSlot, int> { { MultiviewSlot.TOP_LEFT, Layers.LT_UI }, { MultiviewSlot.TOP_RIGHT, Layers.RT_UI },
                { MultiviewSlot.BOTTOM_LEFT, Layers.LB_UI }, { MultiviewSlot.BOTTOM_RIGHT, Layers.RB_UI } };
            foreach (KeyValuePair<MultiviewSlot, int> slot in layers)
                Assert.Equal(slot.Value, multiview.GetViewInSlot(slot.Key).gameObject.layer);
        }

        [Fact]
        public void SlotsBetTutorialGoesAwayWithTheNextSpin()
        {
            UIButton spin = SpinAtTheFirstBet();
            Engine.Run(360);

            // A higher bet shows the tutorial over the jackpot; the next spin hides it.
            Tap(Centre(UnityEngine.Object.FindObjectsOfType<UIButton>().First(_Button => _Button.name == "add_bet_button")));
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<UITutorialBlackScreen>() != null), "no tutorial");
            Tap(Centre(spin));
            Assert.True(RunUntil(() => Received("SLOTS_BET -d1 -b5")), "no second spin");
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<UITutorialBlackScreen>() == null), "the tutorial stays");
        }

        [Fact]
        public void SlotsBetTutorialCalledOffDuringASpinShowsWithALaterBet()
        {
            SpinAtTheFirstBet();
            Slots slots = UnityEngine.Object.FindObjectOfType<Slots>();

            // Asked for while the reels spin, the tutorial waits for them; a jackpot switched off
            // meanwhile calls it off. A higher bet after the spin shows it again.
            slots.ShowBetTutorial(5);
            slots.EnableJackpot(false);
            slots.EnableJackpot(true);
            Engine.Run(360);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UITutorialBlackScreen>());
            Tap(Centre(UnityEngine.Object.FindObjectsOfType<UIButton>().First(_Button => _Button.name == "add_bet_button")));
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<UITutorialBlackScreen>() != null), "no tutorial");
        }
    }
}
