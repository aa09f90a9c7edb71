// The slots jobs' tests: the login's bet categories and a machine's payout table, read from the
// server's XML through the project's own classes; then the table session's packets, a machine's
// definition and jackpot ranks, and the desk events parsed into a machine's rounds.
using System;
using Network;
using Network.Packets;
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

		#region Packets

		[Fact]
		public void SpinAndNextCarryTableBetAutoFlagAndDeal()
		{
			Assert.Matches(@"^SLOTS_BET -d5 -b40 -a1 -D77 -x\d+$", new SlotsBet(5, 40, true, 77).Data);
			Assert.Matches(@"^SLOTS_BET -d5 -b40 -a0 -D78 -x\d+$", new SlotsBet(5, 40, false, 78).Data);
			Assert.Matches(@"^SLOTS_NEXT -d5 -D77 -x\d+$", new SlotsNext(5, 77).Data);
		}

		/// <summary>
		/// Observing reserves a place only on request, and a place is sent only with the reserve;
		/// joining sends the amount, the auto-rebuy flag and the place when there is one.
		/// </summary>
		[Fact]
		public void ObserveAndJoinSendThePlaceOnlyWhenItIsWanted()
		{
			Assert.Matches(@"^SLOTS_OBSERVE -d9 -r1 -p0 -x\d+$", new ObserveSlotsTable(9, true, 0, null, null, null).Data);
			Assert.Matches(@"^SLOTS_OBSERVE -d9 -x\d+$", new ObserveSlotsTable(9, false, 0, null, null, null).Data);
			Assert.Matches(@"^SLOTS_JOIN -d9 -m500 -r0 -p0 -x\d+$", new JoinSlotsTable(9, 0, 500, false, null, null, null).Data);
			Assert.Matches(@"^SLOTS_JOIN -d9 -m500 -r1 -x\d+$", new JoinSlotsTable(9, null, 500, true, null, null, null).Data);
		}

		/// <summary>
		/// The lobby's machines are numbered by their place in the reply and each has one seat.
		/// </summary>
		[Fact]
		public void LobbyListNumbersMachinesInOrderWithOneSeatEach()
		{
			TableInfo[] tables = null;
			var packet = new ShowSlotsTables("low", _Tables => tables = _Tables, null);
			Assert.Matches(@"^SLOTS_LOBBY -clow -x\d+$", packet.Data);

			packet.ResponseParser(XDocument.Parse(
				"<R><R CODE=\"OK\"/><P><LOBBY>" +
				"<DESK ID=\"3001\" GID=\"" + (uint)GameID.SLOTS + "\" SLOTS_TYPE=\"2\" PLACES=\"6\" CATEGORY=\"low\"/>" +
				"<DESK ID=\"3002\" GID=\"" + (uint)GameID.SLOTS + "\" SLOTS_TYPE=\"6\" CATEGORY=\"low\"/>" +
				"</LOBBY></P></R>"));
			packet.Resolved = true;
			packet.ResponseHandler();

			Assert.Equal(new ulong[] { 0, 1 }, tables.Select(_Table => _Table.ID).ToArray());
			Assert.All(tables, _Table => Assert.Equal(1, _Table.Places));
			Assert.Equal(new[] { SlotsType.CLEOPATRA, SlotsType.DIAMOND_RUSH }, tables.Cast<SlotsTableInfo>().Select(_Table => _Table.SlotsType).ToArray());
		}

		[Fact]
		public void LobbyErrorReachesTheFailureHandler()
		{
			string error = null;
			var packet = new ShowSlotsTables("low", null, _Error => error = _Error);

			packet.ResponseParser(XDocument.Parse("<R><R CODE=\"ERROR\" MSG=\"no such category\"/></R>"));
			packet.Resolved = true;
			packet.ResponseHandler();

			Assert.Equal("no such category", error);
		}

		#endregion

		#region Machine definition

		/// <summary>
		/// A machine's definition from the server: its type, reels that wrap round, its lines and
		/// the win thresholds of its effects.
		/// </summary>
		[Fact]
		public void MachineDefinitionReadsReelsLinesAndThresholds()
		{
			SlotsTypeInfo info = new SlotsTypeInfo(XElement.Parse(
				"<TYPE_INFO ID=\"3\"><REELS><REEL SYMBOLS=\"AB*\"/><REEL SYMBOLS=\"ab\"/></REELS>" +
				"<LINES><LINE OFFSETS=\"11111\"/><LINE OFFSETS=\"01210\"/></LINES>" +
				"<ANIMATION_THRESHOLDS BIG_WIN=\"10\" HUGE_WIN=\"25\" SUPER_WIN=\"50\"/></TYPE_INFO>"));

			Assert.Equal(SlotsType.BUFFALO, info.SlotsType);
			Assert.Equal(2, info.RegularReelDatas.Length);
			Assert.Equal('*', info.RegularReelDatas[0][2].ItemSymbol);
			// Spinning runs past the end of a reel and starts it again.
			Assert.Equal('A', info.RegularReelDatas[0][3].ItemSymbol);
			Assert.Equal(2, info.LinesCount);
			Assert.Equal(new[] { 0, 1, 2, 1, 0 }, info.LineDatas[1].Offsets);
			Assert.Equal(new[] { 10, 25, 50 }, new[] { info.ThresholdInfo.BigWin, info.ThresholdInfo.HugeWin, info.ThresholdInfo.SuperWin });
		}

		/// <summary>
		/// Lines with the same steps between reels, also mirrored, share a colour group; two lines
		/// cross when they hold the same row on some reel.
		/// </summary>
		[Fact]
		public void LinesGroupByTheirStepsAndCrossOnSharedRows()
		{
			LineData arch = new LineData(XElement.Parse("<LINE OFFSETS=\"01210\"/>"));
			LineData valley = new LineData(XElement.Parse("<LINE OFFSETS=\"21012\"/>"));
			LineData top = new LineData(XElement.Parse("<LINE OFFSETS=\"00000\"/>"));
			LineData bottom = new LineData(XElement.Parse("<LINE OFFSETS=\"22222\"/>"));

			Assert.True(LineData.Similar(arch, valley));
			Assert.False(LineData.Similar(arch, top));
			Assert.True(LineData.Similar(top, bottom));
			Assert.True(LineData.Intersects(arch, top));
			Assert.False(LineData.Intersects(top, bottom));
			Assert.False(LineData.Intersects(arch, null));
		}

		#endregion

		#region Jackpot

		/// <summary>
		/// The jackpot column asks for the machine's stats and shows a gap after each prize rank
		/// that is followed by hidden places: ranks 1, 2 and 5 of 10 places hide two places after
		/// rank 2 and four after rank 5.
		/// </summary>
		[Fact]
		public void JackpotRanksMarkTheHiddenPlaces()
		{
			Assert.Matches(@"^SLOTS_JACKPOT_STATS -clow -t3 -l20 -x\d+$", new SlotsJackpotStats("low", SlotsType.BUFFALO, null).Data);

			SlotsJackpotRankInfo[] ranks =
			{
				new SlotsJackpotRankInfo((PlayerInfo)null, 40, 5000, 1),
				new SlotsJackpotRankInfo((PlayerInfo)null, 30, 2000, 2),
				new SlotsJackpotRankInfo((PlayerInfo)null, 12, 500, 5),
			};

			Dictionary<int, int> gaps = SlotsJackpotRankInfo.GetRankGaps(ranks, 10);
			Assert.Equal(new Dictionary<int, int> { { 1, 2 }, { 2, 4 } }, gaps);
			Assert.Empty(SlotsJackpotRankInfo.GetRankGaps(ranks.Take(2).ToArray()));
		}

		#endregion

		#region Desk events

		/// <summary>
		/// A server's desk notification for a slots table holding one event.
		/// </summary>
		static XDocument Desk(ulong _Desk, string _Event)
		{
			return XDocument.Parse("<R><R NOTIFY=\"desk\" DESKID=\"" + _Desk + "\"/><P><DESK ID=\"" + _Desk + "\" GID=\"" + (uint)GameID.SLOTS + "\">" + _Event + "</DESK></P></R>");
		}

		/// <summary>
		/// Parses a desk notification as the connection's dispatcher does and runs the table's queue
		/// as the machine's update does.
		/// </summary>
		static void Dispatch(ulong _Desk, string _Event)
		{
			EventBuffer.CleanListenTable(_Desk);
			Action action = NetUtils.ProcessDesk(Desk(_Desk, _Event));
			Assert.NotNull(action);
			action();
			Assert.True(EventBuffer.Update(_Desk));
			EventBuffer.FinishListenTable(_Desk);
		}

		[Fact]
		public void ResultRoundReachesTheMachineWithItsSpin()
		{
			SlotsResultRoundEventArgs result = null;
			SlotsResultRoundEventHandler handler = _Args => result = _Args;
			EventSink.SlotsResultRound += handler;
			try
			{
				Dispatch(41,
					"<EVENT TYPE=\"round\" ID=\"5\"><ROUND TYPE=\"RESULT\" DEAL_ID=\"900\"/>" +
					"<SPIN BET=\"40\" PAYOUT=\"120\" FREE_SPIN=\"1\" EXTRA_FREE_SPINS=\"2\">" +
					"<REELS><REEL FALL=\"3\" HOLD=\"1\"/><REEL FALL=\"7\"/></REELS>" +
					"<LINES><LINE OFFSETS=\"01210\" SYMBOL=\"A\" LENGTH=\"3\" MULTIPLIER=\"3\" PAYOUT=\"120\"/></LINES>" +
					"</SPIN></EVENT>");
			}
			finally
			{
				EventSink.SlotsResultRound -= handler;
			}

			Assert.NotNull(result);
			Assert.Equal(41UL, result.TableID);
			Assert.Equal(900L, result.DealID);
			Assert.Equal(SlotsRoundType.RESULT, result.RoundType);
			Assert.Equal(120L, result.SpinInfo.Payout);
			Assert.True(result.SpinInfo.FreeSpin);
			Assert.Equal(2, result.SpinInfo.ExtraFreeSpins);
			Assert.Equal(new[] { true, false }, result.SpinInfo.ReelInfos.Select(_Reel => _Reel.Holded).ToArray());
			Assert.Equal(new[] { 0, 1, 2, 1, 0 }, result.SpinInfo.LineInfos[0].Offsets);
		}

		/// <summary>
		/// A unicorn bonus is parsed in two stages: each stage's reveals are its leading paying
		/// units plus one.
		/// </summary>
		[Fact]
		public void BonusRoundTakesTheShapeOfItsBonusType()
		{
			SlotsBonusRoundEventArgs bonus = null;
			SlotsBonusRoundEventHandler handler = _Args => bonus = _Args;
			EventSink.SlotsBonusRound += handler;
			try
			{
				Dispatch(42,
					"<EVENT TYPE=\"round\" ID=\"6\"><ROUND TYPE=\"BONUS\" DEAL_ID=\"901\"/>" +
					"<BONUS BONUS_TYPE=\"UNICORN_BONUS\" SEED=\"17\" PAYOUT=\"300\">" +
					"<STAGE><UNIT VALUE=\"5\"/><UNIT VALUE=\"10\"/><UNIT VALUE=\"0\"/><UNIT VALUE=\"7\"/></STAGE>" +
					"<STAGE><UNIT VALUE=\"0\"/><UNIT VALUE=\"50\"/></STAGE>" +
					"</BONUS></EVENT>");
			}
			finally
			{
				EventSink.SlotsBonusRound -= handler;
			}

			SlotsUnicornBonusRoundEventArgs unicorn = Assert.IsType<SlotsUnicornBonusRoundEventArgs>(bonus);
			Assert.Equal(SlotsBonusType.UNICORN_BONUS, unicorn.BonusType);
			Assert.Equal(17, unicorn.Seed);
			Assert.Equal(3, unicorn.FirstStageReveals);
			Assert.Equal(new[] { 2, 1, 0, -1 }, unicorn.FirstStageRewardInfos.Select(_Reward => _Reward.Reveals).ToArray());
			Assert.Equal(1, unicorn.SecondStageReveals);
		}

		/// <summary>
		/// Idle, spin and pause rounds carry no payload of their own; events of other types are not
		/// the machine's and give nothing to run.
		/// </summary>
		[Fact]
		public void PlainRoundsReachTheMachineAndOtherEventsAreIgnored()
		{
			Assert.Null(NetUtils.ProcessDesk(Desk(43, "<EVENT TYPE=\"chat\" ID=\"1\"/>")));

			SlotsRoundEventArgs round = null;
			SlotsRoundEventHandler handler = _Args => round = _Args;
			EventSink.SlotsRound += handler;
			try
			{
				Dispatch(43, "<EVENT TYPE=\"round\" ID=\"7\"><ROUND TYPE=\"PAUSE\" DEAL_ID=\"12\"/></EVENT>");
			}
			finally
			{
				EventSink.SlotsRound -= handler;
			}

			Assert.IsType<SlotsRoundEventArgs>(round);
			Assert.Equal(SlotsRoundType.PAUSE, round.RoundType);
			Assert.Equal(12L, round.DealID);
			Assert.Null(round.PlayerInfo);
		}

		#endregion
	}
}
