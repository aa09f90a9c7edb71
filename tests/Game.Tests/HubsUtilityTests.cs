/*
 * Checks the helpers the screens print and read through: amount formatting, a tolerant format
 * call, plural rules, the shipped project settings, stake categories opened by the balance,
 * language-sheet lookups and saved event history. Each test compares exact strings or values, so a
 * change in rounding, grouping or fallback text fails here.
 */
using Languages;
using Xunit;

namespace Game.Tests
{
    public class HubsUtilityTests
    {
        [Fact]
        public void AmountsPrintAsTheScreensShowThem()
        {
            // Chip labels and stakes: compact, no sign.
            Assert.Equal("999", Utility.CashToCompactString(999));
            Assert.Equal("1.5K", Utility.CashToCompactString(1500));
            Assert.Equal("25K", Utility.CashToCompactString(25000));
            // 999960 would round to 1000K; the expected 1M shows that rounding carries into the
            // next unit.
            Assert.Equal("1M", Utility.CashToCompactString(999960));
            Assert.Equal("1.25M", Utility.CashToCompact2String(1250000));
            Assert.Equal("$1K/$2K", Utility.TwoBetsString(1000, 2000));
            // Balances and pots: dollar sign, thousands grouped or compact.
            Assert.Equal("$1,234,567", Utility.ToDisplayCurrencyString(1234567, false, false, true, true, false));
            Assert.Equal("$1.5K", Utility.ToDisplayCurrencyString(1500, true, false, false, true));
            Assert.Equal("-$2,500", Utility.ToDisplayCurrencyString(-2500, false, false, true, true, false));
            // This combination of flags leaves the sign off and keeps the fraction.
            Assert.Equal("2.5", Utility.ToDisplayCurrencyString(2.5, false, false, false));
            // The standard C format prints no decimals with this format info, so its currency
            // decimal digits are zero and it agrees with the grouped helper.
            Assert.Equal("$1,234,567", 1234567.0.ToString("C", Utility.CurrencyFormatInfo));
            Assert.Equal("∞", Utility.ToDisplayCurrencyString(double.PositiveInfinity));
        }

        [Fact]
        public void FormatKeepsABadFormatInsteadOfThrowing()
        {
            Assert.Equal("You win $5!", "You win ${0}!".StringFormat(5));
            // string.Format would throw a FormatException for an index past the arguments; here
            // the format text comes back unchanged.
            Assert.Equal("You win {1}!", "You win {1}!".StringFormat(5));
            // The prefix may be passed with or without its trailing underscore, and both give the
            // same key.
            Assert.Equal("KEY_42", Utility.CombineKey("KEY_", "42"));
            Assert.Equal("KEY_42", Utility.CombineKey("KEY", "42"));
        }

        [Fact]
        public void PluralRuleOfADescriptorPicksTheForm()
        {
            var russian = new Ru();
            // Russian rules: 21 ends in 1 and is ONE, 23 ends in 3 and is FEW, and 12 is a teen
            // and is MANY although it ends in 2.
            Assert.Equal(Descriptor.NumericCategory.ONE, russian.IdentifyNumericCategory(21));
            Assert.Equal(Descriptor.NumericCategory.FEW, russian.IdentifyNumericCategory(23));
            Assert.Equal(Descriptor.NumericCategory.MANY, russian.IdentifyNumericCategory(12));
            var english = new En();
            Assert.Equal(Descriptor.NumericCategory.ONE, english.IdentifyNumericCategory(1));
            Assert.Equal(Descriptor.NumericCategory.OTHER, english.IdentifyNumericCategory(0));
            Assert.True(Descriptor.IsPresent("EN"));
            // Android reports Hebrew with the old code iw, which this table maps to he.
            Assert.Equal("he", Descriptor.GetNativeToCode(UnityEngine.RuntimePlatform.Android)["iw"]);
        }

        [Fact]
        public void ShippedProjectSettingsPointEveryHostAtThisMachine()
        {
            // The settings ship as a text resource; its PROJECT element is handed to the Project
            // constructor, which reads the fields from it.
            var asset = UnityEngine.Resources.Load(Project.PROJECT_FILE_NAME) as UnityEngine.TextAsset;
            Assert.NotNull(asset);
            var project = new Project(System.Xml.Linq.XDocument.Parse(asset.text).SelectSingleElement("PROJECT"));
            Assert.Equal("127.0.0.1", project.CM4_SERVER_HOST);
            Assert.Equal("127.0.0.1", project.AUTOMATION_DOMAIN_NAME);
            Assert.Equal(new[] { "http://127.0.0.1/stats" }, project.STATISTIC_HOSTS);
            Assert.Equal(GameID.POKER, project.APP_ID);
            Assert.Contains(GameID.SLOTS, project.GAMES_ID);
            // A required element that is missing stops the parse.
            Assert.ThrowsAny<System.Exception>(() => new Project(System.Xml.Linq.XElement.Parse("<PROJECT><VERSION>1.0</VERSION></PROJECT>")));
        }

        [Fact]
        public void AHigherStakeOpenedByTheBalanceIsAnnouncedOnce()
        {
            // Three categories open at balances 0, 1000 and 100000, and only the high one has a
            // buy-in range.
            var nodes = System.Xml.Linq.XElement.Parse(
                "<C>" +
                "<CATEGORY ID='low' BALANCE_MIN='0'><BETS><BET NUMBERS='1' MIN_AMOUNT='10' MAX_AMOUNT='100'/></BETS></CATEGORY>" +
                "<CATEGORY ID='mid' BALANCE_MIN='1000'><BETS><BET NUMBERS='1' MIN_AMOUNT='100' MAX_AMOUNT='1000'/></BETS></CATEGORY>" +
                "<CATEGORY ID='high' BALANCE_MIN='100000'><BUYIN MIN_BUYIN='5000' MAX_BUYIN='50000'/><BETS><BET NUMBERS='1' MIN_AMOUNT='1000' MAX_AMOUNT='9000'/></BETS></CATEGORY>" +
                "</C>").Elements("CATEGORY");
            var categories = new Categories("ROULETTE", Category.ParseAll<RouletteCategory>(nodes), null);

            // The first balance only sets what the player has reached.
            Assert.Null(categories.TryChangeMaximum(500.0));
            // 2000 passes mid's BALANCE_MIN of 1000, so mid is returned; 3000 stays within mid and
            // returns nothing, so each category is announced once.
            Assert.Equal("mid", categories.TryChangeMaximum(2000.0).ID);
            Assert.Null(categories.TryChangeMaximum(3000.0));
            // Sitting at a table of the high stake: it is not announced when the balance opens it.
            categories.TryChangeMaximum(new Buyin(5000, 50000));
            // 200000 passes high's threshold, but the buy-in matching high's range has already
            // raised the maximum, so nothing is returned.
            Assert.Null(categories.TryChangeMaximum(200000.0));
        }

        [Fact]
        public void TextsComeFromTheLanguageSheetWithTheirArguments()
        {
            Assert.Equal("OK", Language.Get("GENERAL_OK"));
            Assert.Equal("Balance: $1,500", Language.Format("GAME_BALANCE", "$1,500"));
            // A key the sheet lacks: the caller's fallback, else a marker naming the key.
            Assert.Equal("none", Language.Get("NO_SUCH_KEY", true, "none"));
            Assert.Equal("MISSING LANG:NO_SUCH_KEY", Language.Get("NO_SUCH_KEY", true));
        }

        [Fact]
        public void ReadEventsAreSavedAndReadBack()
        {
            // A fresh temp folder for each run, named by a GUID without hyphens, keeps history
            // files from earlier runs from being read back.
            UnityEngine.Engine.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "events_" + System.Guid.NewGuid().ToString("N"));
            var list = new EventManager.EventsList(ServerEventType.Tournaments, "events_test.xml");
            // A local invite has no server ID, so it counts as read and is kept in the history.
            Assert.True(list.PushEvent(new BoostTournamentInviteEventArgs(new PlayerInfo { ID = 7, Nick = "Ann" })));
            list.SaveHistory();

            // A second list with the same type and file name loads what SaveHistory wrote, and
            // Single also fails if more than one event came back.
            var reloaded = new EventManager.EventsList(ServerEventType.Tournaments, "events_test.xml");
            var invite = Assert.IsType<BoostTournamentInviteEventArgs>(Assert.Single(reloaded.List));
            Assert.Equal("Ann", invite.PlayerInfo.Nick);
        }

    }
}
