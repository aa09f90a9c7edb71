/*
 * Exercises UI widgets and screens by building each one from test data and checking what it
 * produces. Most tests create a root with TestScreen.Create, build one widget under it, and drive
 * it with Engine.SetInputScript taps and Engine.Run frames. They then check its texts, child nodes
 * and callback counts. The Texts and Find helpers search a node's children, including inactive
 * ones, so assertions see widgets whatever their active state. Several tests call static helpers
 * directly (formatting, validation, rect fitting, hand scoring) with no widget built. The tests
 * share engine-wide state such as screen size and the input script, and the Engine collection
 * keeps them from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The screens' jobs in the engine stand-in: widgets built from their data with their nodes and
    /// texts, button and touch handlers and their effects, and the rules the screens rest on.
    /// </summary>
    [Collection("Engine")]
    public class UiScreensTests
    {
        #region Scene

        /// <summary>
        /// The texts under a node, in creation order.
        /// </summary>
        static List<string> Texts(UINode _Node)
        {
            // Passing true to GetComponentsInChildren includes inactive children, so texts on
            // hidden widgets still count. Callers compare the whole list in order, as the timer
            // test does with its eight characters.
            var result = new List<string>();
            foreach (UIText text in _Node.GetComponentsInChildren<UIText>(true))
                result.Add(text.Text);
            return result;
        }

        /// <summary>
        /// Returns the first T, inactive children included, whose GameObject name equals _Name
        /// exactly. It returns null when nothing matches, which lets callers assert absence or fall
        /// back with ??.
        /// </summary>
        static T Find<T>(UINode _Node, string _Name) where T : Component
        {
            foreach (T component in _Node.GetComponentsInChildren<T>(true))
                if (component.gameObject.name == _Name)
                    return component;
            return null;
        }

        #endregion

        #region Menus

        [Fact]
        public void LoginMenuOpensWithItsSignInButtons()
        {
            // Reset comes before the screen size and login setting so nothing from an earlier test
            // carries into the start this test prepares.
            Engine.Reset();
            Engine.ScreenWidth = 1024;
            Engine.ScreenHeight = 768;
            // Auto login is turned off before the start is prepared, and the test then expects the
            // login menu to be the current view.
            Account.AutoLogin = false;
            NewStart.Prepare();
            // The first scene's objects, as the start builds them, with the view manager a scene holds;
            // the game manager's start then opens the first menu.
            var objects = new List<GameObject>();
            // Each inner array lists the components for one object.
            foreach (Type[] entry in new[] { new[] { typeof(ThreadDispatcher) }, new[] { typeof(Core.GameClient) }, new[] { typeof(EventManager) },
                new[] { typeof(MetricsManager) }, new[] { typeof(OffersManager) }, new[] { typeof(DialogManager) }, new[] { typeof(TextManager) },
                new[] { typeof(Camera), typeof(UICamera) }, new[] { typeof(MultiviewManager) }, new[] { typeof(GameManager) } })
            {
                // The object is named after the last type in its entry, so the camera pair yields
                // an object named UICamera.
                var go = new GameObject(entry[entry.Length - 1].Name);
                // Objects stay inactive while their components are added. All of them are
                // activated together below, so none is switched on before the whole set exists.
                go.SetActive(false);
                foreach (Type type in entry)
                    go.AddComponent(type);
                objects.Add(go);
            }
            objects.ForEach(_Object => _Object.SetActive(true));
            Engine.Run(2);

            // The as-cast gives null both when there is no view and when another view type is
            // current, so the one NotNull check covers both.
            MenuLogin menu = MultiviewManager.Instance.CurrentView as MenuLogin;
            Assert.NotNull(menu);
            foreach (string name in new[] { "button_guest", "button_forgot", "button_register", "button_login" })
                Assert.NotNull(Find<UIButton>(menu, name));
        }

        #endregion

        #region Timers

        [Fact]
        public void TimerShowsTheProviderTimeAndFollowsItFrameByFrame()
        {
            UINode root = TestScreen.Create();
            TimeSpan left = new TimeSpan(1, 2, 5);
            // The provider lambda captures left, so reassigning left later changes what the timer
            // reads on its following frames.
            UITimer timer = UITimer.Create(root, "timer", new Rect(0f, 0f, 200f, 40f), new UISize(20f, 40f), () => left);

            Assert.Equal("01:02:05", timer.Shown);
            // Each character gets its own text node: 01:02:05 becomes eight texts, digits and
            // colons alike.
            Assert.Equal(new[] { "0", "1", ":", "0", "2", ":", "0", "5" }, Texts(timer).ToArray());

            // A negative remaining time is shown as all zeros, not as a negative value.
            left = TimeSpan.FromSeconds(-3);
            Engine.Run(2);
            Assert.Equal("00:00:00", timer.Shown);
            // With the second argument true, 5 minutes 9 seconds gives 05:09 with no hours part.
            // 26 hours gives 26:00:00, so hours past a day stay hours instead of becoming days.
            Assert.Equal("05:09", UITimer.Format(new TimeSpan(0, 5, 9), true));
            Assert.Equal("26:00:00", UITimer.Format(TimeSpan.FromHours(26), true));
        }

        [Fact]
        public void ClockShowsDaysUntilTheChoiceSaysCountdown()
        {
            UINode root = TestScreen.Create();
            TimeSpan left = TimeSpan.FromDays(4.5);
            // The four nulls leave optional arguments unset. THREE_DAYS_TIMER picks the mode
            // checked below: at 4.5 days a days text shows instead of the timer, and at 2 days the
            // timer shows.
            UIClock clock = UIClock.Create(root, "clock", new Rect(0f, 0f, 200f, 40f), new UISize(20f, 40f), () => left, null, null, null, null, UIClock.THREE_DAYS_TIMER);

            Assert.False(clock.IsTimerShown);
            Assert.NotNull(clock.DaysText);

            left = TimeSpan.FromDays(2);
            Engine.Run(2);
            Assert.True(clock.IsTimerShown);
            // Find searches inactive children too, so a null result means the days text node was
            // removed, not just hidden.
            Assert.Null(Find<UIText>(clock, "days"));
        }

        #endregion

        #region Controls

        [Fact]
        public void TappingTheSliderSetsItsValueAndCompletesTheChange()
        {
            UINode root = TestScreen.Create();
            var changes = new List<double>();
            double completed = -1;
            // The track spans x 100 to 500, so a tap at x 200 lies (200 - 100) / 400 = 0.25 along
            // the 0 to 1 range. The start value is 0.5 and changes.Add records each change.
            UISlider slider = UISlider.Create(root, "slider", new Rect(100f, 100f, 400f, 40f), 0.5, 0.0, 1.0, UIStyle.none, UIStyle.none, changes.Add);
            slider.OnChangeCompleted = _Value => completed = _Value;

            // A quarter along the track; screen y runs up, UI y down (768 - 120 = 648).
            Engine.SetInputScript(new[] { "tap 200 648" });
            Engine.Run(20);

            // Precision 2 allows for rounding between the tapped pixel and the value.
            Assert.Equal(0.25, slider.Value, 2);
            Assert.Single(changes);
            // The completion callback receives the same value the slider ends at, after exactly
            // one change call.
            Assert.Equal(slider.Value, completed);

            // Set from code the value is clamped and calls nothing.
            slider.Value = 7.0;
            Assert.Equal(1.0, slider.Value);
            Assert.Single(changes);

            // With the slider disabled, a tap at x 450 (0.875 along) leaves the value at its
            // clamped 1.0.
            slider.SetState(false);
            Engine.SetInputScript(new[] { "tap 450 648" });
            Engine.Run(20);
            Assert.Equal(1.0, slider.Value);
        }

        #endregion

        #region News feed

        [Fact]
        public void NewsFeedTileHoldsIconTextsButtonAndReward()
        {
            UINode root = TestScreen.Create();
            int plays = 0;
            // The requested height is zero. The height check below shows the tile's final height
            // comes from its content and exceeds TILE_HEIGHT.
            UINode tile = UINewsFeedUtility.CreateNewsFeedView(root, new Rect(0f, 0f, 800f, 0f), UIStyle.none,
                _Content => UIText.Create(_Content, "text", new Rect(0f, 26f, _Content.RectInLCS.width, 28f), "LEVEL UP", UIStyle.none),
                "play", () => plays++, new RewardDescription { Chips = 1500, Properties = new[] { "crown" } });

            Assert.Contains("LEVEL UP", Texts(tile));
            // The button label is passed lower case and found upper case among the tile's texts.
            Assert.Contains("PLAY", Texts(tile));
            Assert.NotNull(Find<UIRewardNewsFeed>(tile, "reward"));
            Assert.True(tile.Rect.height > UINewsFeedUtility.TILE_HEIGHT);

            // The button sits 11 from the right edge, vertically centred in the 120 row.
            UIButton button = Find<UIButton>(tile, "button");
            Rect rect = button.RectInWCS;
            // The tap flips the button's world centre from UI y-down to screen y-up with the 768
            // screen height, and truncates both coordinates to whole pixels.
            Engine.SetInputScript(new[] { string.Format("tap {0} {1}", (int)rect.center.x, (int)(768f - rect.center.y)) });
            Engine.Run(20);
            // Exactly one call shows the tap reached the button's handler once.
            Assert.Equal(1, plays);
        }

        [Fact]
        public void LotteryWinLampsStayWithinTheRingOfTheirArea()
        {
            UINode root = TestScreen.Create();
            UILotteryWinLights lights = UILotteryWinLights.Create(root, "lamps", new Rect(0f, 0f, 160f, 160f));

            // The lamp area is the rect grown by half a lamp on each side: no lamp above its top row
            // or below its bottom row.
            foreach (UIImage lamp in lights.GetComponentsInChildren<UIImage>(true))
                Assert.InRange(lamp.Rect.y + Mathf.RoundToInt(0.5f * lamp.Rect.width), 0f, 160.01f);
        }

        [Fact]
        public void RewardRowListsOnlyWhatTheRewardHolds()
        {
            // Chips are left unset and give no row. Gold and weekly points each give a keyed row.
            // Of the two properties, only the non-empty one gives a row, with a null key and the
            // property as its value.
            var items = UIRewardNewsFeed.Describe(new RewardDescription { Gold = 3, WeeklyPoints = 20, Properties = new[] { "", "ring" } });

            Assert.Equal(new[] { "news_feed_reward_gold", "news_feed_reward_points", null }, items.ConvertAll(_Item => _Item.Key).ToArray());
            Assert.Equal("ring", items[2].Value);
            // A null reward gives an empty list instead of throwing.
            Assert.Empty(UIRewardNewsFeed.Describe(null));
        }

        [Fact]
        public void SmallTileShowsTimeForTodayAndDayForOlderEvents()
        {
            var now = new DateTime(2026, 3, 10, 18, 0, 0);
            // An event earlier on the same day as now is shown with the short time pattern. One on
            // the previous day, even late in the evening, is shown with the short date pattern.
            Assert.Equal(new DateTime(2026, 3, 10, 9, 5, 0).ToString(CultureManager.ShortTimePattern), UINewsFeedUtility.FormatDate(new DateTime(2026, 3, 10, 9, 5, 0), now));
            Assert.Equal(new DateTime(2026, 3, 9).ToString(CultureManager.ShortDatePattern), UINewsFeedUtility.FormatDate(new DateTime(2026, 3, 9, 23, 0, 0), now));
            // ConvertToString gives the same text for now and for five hours earlier on the same
            // day.
            Assert.Equal(UIDateTimeView.ConvertToString(now.AddHours(-5)), UIDateTimeView.ConvertToString(now));
        }

        #endregion

        #region Notifications

        [Fact]
        public void ModalNotificationsShowOneAtATimeAndEndTheirLives()
        {
            UINode root = TestScreen.Create();
            var ended = new List<string>();
            UINode group = UINode.Create(root, "notifications", new Rect(0f, 0f, 1024f, 200f));
            // The first modal takes a content builder that adds a title; the second is built
            // without one.
            var first = UINotificationModal.Create(group, new UISize(275f, 104f), new UISize(450f, 200f), NotificationStyle.Content, 0.5f,
                _Notification => UINotificationUtility.CreateTitle(_Notification, "FIRST"));
            var second = UINotificationModal.Create(group, new UISize(275f, 104f), new UISize(450f, 200f), NotificationStyle.Content, 0.5f);
            first.OnLifeTimeEnd += _Node => ended.Add("first");
            second.OnLifeTimeEnd += _Node => ended.Add("second");

            // A new modal starts inactive with its content already built, which Texts finds
            // because it searches inactive children.
            Assert.False(first.gameObject.activeSelf);
            Assert.Contains("FIRST", Texts(first));

            group.StartCoroutine(ShowBoth(first, second));
            Engine.Run(20);
            // After 20 frames the first modal is showing and no lifetime has ended. After 200
            // more, both have ended, in the order they were closed.
            Assert.Empty(ended);
            Assert.True(first.gameObject.activeSelf);

            Engine.Run(200);
            Assert.Equal(new[] { "first", "second" }, ended.ToArray());
        }

        [Fact]
        public void FriendOnlinePopupTakesTheBackgroundOfItsDefinition()
        {
            UINode root = TestScreen.Create();
            // The final null leaves an optional argument unset.
            UIFriendOnlineNotification popup = UIFriendOnlineNotification.Create(root, "popup", new Rect(10f, 0f, 148f, 42f), new PlayerInfo { ID = 7, Nick = "Ann" }, null);

            // The project's settings make this build HD.
            Assert.True(AppConfig.IS_HD);
            // The background style name carries the _hd suffix, which the assertion above ties to
            // IS_HD being true.
            Assert.Equal("friend_online_notification_back_hd", Find<UIImage>(popup, "background").ImageStyle.Name);
        }

        static System.Collections.IEnumerator ShowBoth(UINotificationModal _First, UINotificationModal _Second)
        {
            // Each yielded call makes the coroutine wait for it. SquashDownClose is not yielded,
            // so the second modal's Notify starts without waiting for the first to finish closing.
            yield return _First.Notify();
            _First.SquashDownClose();
            yield return _Second.Notify();
            yield return _Second.SlideUpClose();
        }

        #endregion

        #region Dialog contents

        [Fact]
        public void FriendInviteListKeepsToItsLimitAndHandsTheSelectionOn()
        {
            UINode root = TestScreen.Create();
            var friends = new List<SocialFriend> { new SocialFriend("1", "Ann", null, null), new SocialFriend("2", "Bob", null, null), new SocialFriend("3", "Cid", null, null) };
            List<SocialFriend> invited = null;
            // The last argument, 2, caps how many friends may be selected.
            UIFriendListInvite list = UIFriendListInvite.Create(root, "invite", new Rect(0f, 0f, 800f, 600f), friends, _Selected => invited = _Selected, 2);

            // Invite with nothing selected calls no handler, so invited stays null.
            list.Invite();
            Assert.Null(invited);

            // SelectAll stops at the cap and takes the first two in list order, so selecting a
            // third then returns false.
            list.SelectAll();
            Assert.Equal(new[] { "1", "2" }, list.Selected.ConvertAll(_Friend => _Friend.ID).ToArray());
            Assert.False(list.SetSelected(friends[2], true));

            // Deselecting the first frees a slot for the third, and Invite hands the handler ids 2
            // and 3.
            list.SetSelected(friends[0], false);
            Assert.True(list.SetSelected(friends[2], true));
            list.Invite();
            Assert.Equal(new[] { "2", "3" }, invited.ConvertAll(_Friend => _Friend.ID).ToArray());
        }

        [Fact]
        public void PersonalOfferShowsEachOfItsPacks()
        {
            UINode root = TestScreen.Create();
            // The store's answer with the personal offer on and two packs of chips and gold.
            var store = PaymentManager.StoreData.Parse(MiniJSON.Deserialize("{\"result\":{\"special_pack\":[" +
                "{\"id\":\"pack_1\",\"campain_id\":\"special_packs\",\"cost\":0.99,\"goods\":{\"chips\":10000,\"gold\":5}}," +
                "{\"id\":\"pack_2\",\"campain_id\":\"special_packs\",\"cost\":4.99,\"goods\":{\"chips\":60000,\"gold\":20}}]}," +
                "\"special_offers\":{\"special_packs\":{\"enabled\":true,\"time_limit\":3600}}}") as Dictionary<string, object>);

            UIPersonalOffer offer = UIPersonalOffer.Create(root, "offer", new Rect(0f, 0f, 1024f, 768f), 1f, store, () => { });
            Assert.NotNull(Find<UINode>(offer, "item_0"));
            Assert.NotNull(Find<UINode>(offer, "item_1"));
        }

        [Fact]
        public void ResetPasswordAsksSupportOnlyForAnAddress()
        {
            // The four cases show a valid address needs one @, a non-empty local part and a dot in
            // the domain.
            Assert.True(UIResetPassword.IsValidEmail("ann@mail.example"));
            Assert.False(UIResetPassword.IsValidEmail("ann@mail"));
            Assert.False(UIResetPassword.IsValidEmail("@mail.example"));
            Assert.False(UIResetPassword.IsValidEmail("a@b@c.example"));
            // The request is a mailto link to the support address with a subject. The user's
            // address is URL-encoded as the body, with @ becoming %40.
            Assert.StartsWith("mailto:help@casino.example?subject=", UIResetPassword.GetRequestUrl("help@casino.example", "ann@mail.example"));
            Assert.EndsWith("&body=ann%40mail.example", UIResetPassword.GetRequestUrl("help@casino.example", "ann@mail.example"));
        }

        [Fact]
        public void ClosedTableOkButtonLeavesTheTable()
        {
            UINode root = TestScreen.Create();
            int closed = 0;
            UITableClosed view = UITableClosed.Create(root, "closed", new Rect(0f, 0f, 700f, 400f), new TableInfo { IsParty = false }, () => closed++);

            // Falls back to the first button under the view when none is named button_0.
            UIButton ok = Find<UIButton>(view, "button_0") ?? view.GetComponentInChildren<UIButton>();
            Rect rect = ok.RectInWCS;
            Engine.SetInputScript(new[] { string.Format("tap {0} {1}", (int)rect.center.x, (int)(768f - rect.center.y)) });
            Engine.Run(20);
            Assert.Equal(1, closed);
        }

        [Fact]
        public void ScreenshotIsFittedIntoTheFrameAndSavedAsPng()
        {
            UINode root = TestScreen.Create();
            // A fresh temporary directory per run keeps the saved file from colliding with earlier
            // runs.
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "ui_screens_" + Guid.NewGuid().ToString("N"));
            // A 400 by 200 image fits a 200 by 140 frame at scale min(200/400, 140/200) = 0.5,
            // giving 200 by 100. That size is centred vertically at y 10 + (140 - 100) / 2 = 30.
            Assert.Equal(new Rect(10f, 30f, 200f, 100f), UIScreenshot.FitRect(new Vector2(400f, 200f), new Rect(10f, 10f, 200f, 140f)));

            int closed = 0;
            UIScreenshot view = UIScreenshot.Create(root, "shot", new Rect(0f, 0f, 600f, 400f), new Texture2D(4, 2), () => closed++);
            // Save both writes the file and calls the close callback once.
            view.Save();

            Assert.Equal(1, closed);
            byte[] png = File.ReadAllBytes(view.SavedPath);
            // The saved file begins with the PNG signature bytes 0x89 and P.
            Assert.Equal(0x89, png[0]);
            Assert.Equal((byte)'P', png[1]);
        }

        #endregion

        #region Rules

        [Fact]
        public void BlackjackBestHandCountsAcesSoftUntilTheyBust()
        {
            // Suit does not affect the value, so every card is a spade.
            CardInfo Card(CardValue _Value) { return new CardInfo(CardSuite.Spades, _Value); }

            // An ace counts 11 unless that busts. Ace and king give 21, and two aces give 11 + 1 =
            // 12. Ace, 5 and 5 give 21, while ace, 5 and 7 drop the ace to 1 for 13.
            Assert.Equal(21, UIPlayerProfileBlackjackBestHand.HandValue(new[] { Card(CardValue.Ace), Card(CardValue.King) }));
            Assert.Equal(12, UIPlayerProfileBlackjackBestHand.HandValue(new[] { Card(CardValue.Ace), Card(CardValue.Ace) }));
            Assert.Equal(21, UIPlayerProfileBlackjackBestHand.HandValue(new[] { Card(CardValue.Ace), Card(CardValue.Five), Card(CardValue.Five) }));
            Assert.Equal(13, UIPlayerProfileBlackjackBestHand.HandValue(new[] { Card(CardValue.Ace), Card(CardValue.Five), Card(CardValue.Seven) }));
        }

        /// <summary>
        /// A node that also reports itself as needing to be null once Gone is set, on top of the
        /// base rule.
        /// </summary>
        class PageGoneOnFlag : UINode
        {
            public bool Gone;

            public override bool IsNeedToBeNULL()
            {
                return base.IsNeedToBeNULL() || Gone;
            }
        }

        [Fact]
        public void NodeThatAsksToCountAsNullIsNullToItsCallbacks()
        {
            UINode root = TestScreen.Create();
            PageGoneOnFlag page = UITools.CreateObject<PageGoneOnFlag>(root, "page");

            // IsNULL follows IsNeedToBeNULL. IsEqual(null) then treats the node as null even
            // though its object still exists.
            Assert.False(page.IsNULL());
            page.Gone = true;
            Assert.True(page.IsNULL());
            Assert.True(page.IsEqual(null));
        }

        [Fact]
        public void MaskedImageCropsToTheNodeAspectAndInsetsHalfATexel()
        {
            // The width is cut from 0.5 to 0.25 and centred, x = (0.5 - 0.25) / 2 = 0.125, with
            // the height unchanged.
            Rect wide = UIImageMasked.SampleRect(new Rect(0f, 0f, 0.5f, 0.25f), new Vector2(200f, 100f), Vector2.zero, 1f, true, false);
            Assert.Equal(new Rect(0.125f, 0f, 0.25f, 0.25f), wide);

            // With a 64 texel texture and the inset on, the rect starts half a texel in, at
            // 0.5/64, and loses one texel of width, giving 1 - 1/64.
            Rect inset = UIImageMasked.SampleRect(new Rect(0f, 0f, 1f, 1f), new Vector2(64f, 64f), new Vector2(64f, 64f), 1f, false, true);
            Assert.Equal(0.5f / 64f, inset.x, 5);
            Assert.Equal(1f - 1f / 64f, inset.width, 5);
        }

        [Fact]
        public void BetsTabletRedrawnOnEnableStillHoldsItsBets()
        {
            TestScreen.Create();
            var board = new GameObject("board");
            board.AddComponent<MeshRenderer>();
            // Init gives the tablet bets of 10 and 500 before any frame has run.
            board.AddComponent<GUIDeskInfoTabletBets>().Init(new Bets(10, 500));
            Engine.Run(2);

            // Enabling again draws the tablet anew from its content.
            board.SetActive(false);
            board.SetActive(true);
            // The tablet is found by its object name, tablo, not through the board object.
            UINode bets = Find<UINode>(GameObject.Find("tablo").GetComponent<UINode>(), "bets_info");
            Assert.NotNull(bets);
            // Three texts under bets_info after re-enabling show that the redraw rebuilt the
            // content from the stored bets instead of losing it.
            Assert.Equal(3, Texts(bets).Count);
        }

        #endregion
    }
}
