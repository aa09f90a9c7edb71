// The slots jobs' tests: the login's bet categories and a machine's payout table, read from the
// server's XML through the project's own classes.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Game.Tests
{
	public class SlotsTests
	{
		#region Bet categories

		/// <summary>
		/// The login's slots categories: each one's bets in amount order, its smallest and largest
		/// bet, the categories in order of their smallest bet.
		/// </summary>
		[Fact]
		public void LoginCategoriesSortBetsAndCategories()
		{
			XDocument login = XDocument.Parse(
				"<R><P><SLOTS_LOBBY><TABLE_CATEGORIES>" +
				"<CATEGORY ID=\"high\" BALANCE_MIN=\"50000\"><BETS><BET AMOUNT=\"5000\" STARS=\"3\"/><BET AMOUNT=\"1000\" STARS=\"1\"/></BETS></CATEGORY>" +
				"<CATEGORY ID=\"low\"><BETS><BET AMOUNT=\"50\"/><BET AMOUNT=\"10\"/><BET AMOUNT=\"20\" STARS=\"2\"/></BETS></CATEGORY>" +
				"</TABLE_CATEGORIES></SLOTS_LOBBY></P></R>");

			List<Category> categories = Category.ParseAll<SlotsCategory>(login.Root.Element("P").Element("SLOTS_LOBBY").Element("TABLE_CATEGORIES").Elements("CATEGORY"));

			Assert.Equal(new[] { "low", "high" }, categories.Select(_Category => _Category.ID).ToArray());
			SlotsCategory low = (SlotsCategory)categories[0];
			Assert.Equal(new[] { 10L, 20L, 50L }, low.Bets.Select(_Bet => _Bet.Amount).ToArray());
			Assert.Equal(2L, low.Bets[1].Stars);
			Assert.Equal(10L, low.MinBet);
			Assert.Equal(50L, low.MaxBet);
			// No BALANCE_MIN: no balance is enough.
			Assert.Equal(long.MaxValue, low.MinBalance);
			Assert.Equal(50000L, categories[1].MinBalance);
			Assert.Equal(Utility.TwoBetsString(1000, 5000), categories[1].BetsString());
		}

		[Fact]
		public void CategoryWithoutBetsHasNoBetRange()
		{
			SlotsCategory category = new SlotsCategory(XElement.Parse("<CATEGORY ID=\"empty\"/>"));

			Assert.Empty(category.Bets);
			Assert.Equal(0L, category.MinBet);
			Assert.Equal(0L, category.MaxBet);
		}

		[Fact]
		public void MissingCategoryOrBetNodeIsAFormatError()
		{
			Assert.Throws<System.Exception>(() => new SlotsCategory((XElement)null));
			Assert.Throws<System.Exception>(() => new SlotsBetInfo(null));
		}

		#endregion

		#region Payout table

		/// <summary>
		/// A machine's MATCHES: per symbol, rows of {length, multiplier}, the longest first; matches
		/// without a symbol, a length or a multiplier pay nothing and are left out.
		/// </summary>
		[Fact]
		public void PayoutTableListsLongestMatchFirst()
		{
			SlotsPayoutInfo payouts = new SlotsPayoutInfo(XElement.Parse(
				"<MATCHES>" +
				"<MATCH SYMBOL=\"A\" LENGTH=\"3\" MULTIPLIER=\"5\"/>" +
				"<MATCH SYMBOL=\"A\" LENGTH=\"5\" MULTIPLIER=\"100\"/>" +
				"<MATCH SYMBOL=\"A\" LENGTH=\"4\" MULTIPLIER=\"20\"/>" +
				"<MATCH SYMBOL=\"W\" LENGTH=\"5\" MULTIPLIER=\"500\"/>" +
				"<MATCH SYMBOL=\"B\" LENGTH=\"0\" MULTIPLIER=\"7\"/>" +
				"<MATCH SYMBOL=\"C\" LENGTH=\"3\" MULTIPLIER=\"0\"/>" +
				"<MATCH LENGTH=\"3\" MULTIPLIER=\"2\"/>" +
				"</MATCHES>"));

			Assert.Equal(new[] { 'A', 'W' }, payouts.Info.Keys.OrderBy(_Symbol => _Symbol).ToArray());
			int[,] a = payouts.Info['A'];
			Assert.Equal(3, a.GetLength(0));
			Assert.Equal(new[] { 5, 100, 4, 20, 3, 5 }, new[] { a[0, 0], a[0, 1], a[1, 0], a[1, 1], a[2, 0], a[2, 1] });
			Assert.Equal(500, payouts.Info['W'][0, 1]);
		}

		[Fact]
		public void MissingPayoutTableIsEmpty()
		{
			Assert.Empty(new SlotsPayoutInfo(null).Info);
		}

		#endregion
	}
}
