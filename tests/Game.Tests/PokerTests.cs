// The poker jobs' tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Network;
using Network.Packets;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test drives the network layer directly: it builds packets and reads their Data, feeds
	/// hand-written reply XML to their parsers, or runs the poker event parsers on crafted
	/// messages. Events parsed from a desk reach the static EventSink only through that desk's
	/// EventBuffer queue.
	/// </summary>
	public class PokerTests
	{
		/// <summary>
		/// Static, so the instance made once survives the fresh class instance xUnit creates for
		/// every test.
		/// </summary>
		static MetricsManager s_Metrics;

		/// <summary>
		/// The first scene's metrics manager, which the lobby's table requests log through.
		/// </summary>
		public PokerTests()
		{
			// The null check keeps later tests from adding another MetricsManager GameObject.
			if (s_Metrics == null)
				s_Metrics = new UnityEngine.GameObject("MetricsManager").AddComponent<MetricsManager>();
		}

		/// <summary>
		/// Builds a desk message with the desk ID on the inner R node and the message inside P/C.
		/// For example, Common(31, "&lt;M CODE=\"17\"/&gt;") gives &lt;R&gt;&lt;R
		/// DESKID="31"/&gt;&lt;P&gt;&lt;C&gt;&lt;M CODE="17"/&gt;&lt;/C&gt;&lt;/P&gt;&lt;/R&gt;.
		/// The message is pasted in as raw XML, so it must already be well formed.
		/// </summary>
		static XDocument Common(ulong _Desk, string _Message)
		{
			return XDocument.Parse("<R><R DESKID=\"" + _Desk + "\"/><P><C>" + _Message + "</C></P></R>");
		}

		/// <summary>
		/// Same shape as Common, but the message sits in P/P. ProcessCommonPokerEvents throws on
		/// this shape, as the missing-message test shows.
		/// </summary>
		static XDocument Private(ulong _Desk, string _Message)
		{
			return XDocument.Parse("<R><R DESKID=\"" + _Desk + "\"/><P><P>" + _Message + "</P></P></R>");
		}

		/// <summary>
		/// Gives each PLAYER node the attributes the player parser requires (as the server always
		/// sends them), keeping the ones the node already has.
		/// </summary>
		static string Players(string _Xml)
		{
			// Space-separated name="value" pairs, none with a space inside a value, so Split(' ')
			// yields whole pairs.
			const string DEFAULTS = "AVATAR=\"\" LEVEL=\"1\" TNL=\"0\" CITY=\"\" COUNTRY=\"\" STATUS=\"\" EMAIL=\"\" GOLD_AMOUNT=\"0\" " +
				"ONLINE=\"1\" INVITABLE=\"0\" REAL_LOGIN=\"\" VIP=\"0\" VIPEXPIRES=\"0\" LOTTERY_TICKETS=\"0\" OFFICIAL_SUPPORT=\"0\" " +
				"WEEKLY_POINTS_AMOUNT=\"0\" AUTOREBUY=\"0\" FREEAMOUNT=\"0\" VIP_LEVEL=\"0\" RESERVED=\"0\"";
			// The lazy group 1 stops before the optional slash, so a self-closing tag keeps its
			// "/" in group 2. The space after PLAYER keeps the PLAYERS container tag out of the
			// match.
			return System.Text.RegularExpressions.Regex.Replace(_Xml, "<PLAYER ([^>]*?)(/?)>", _Match =>
			{
				string own = _Match.Groups[1].Value;
				// A default is dropped when the node already has that attribute, either first or
				// after a space. For bob's RESERVED="1", " RESERVED=" is found, so the default
				// RESERVED="0" is not added and he stays reserved.
				var added = DEFAULTS.Split(' ').Where(_Attr => !own.Contains(" " + _Attr.Split('=')[0] + "=") && !own.StartsWith(_Attr.Split('=')[0] + "="));
				// The node's own attributes come before the defaults, and the slash from group 2
				// is put back before the closing bracket.
				return "<PLAYER " + own + " " + string.Join(" ", added) + _Match.Groups[2].Value + ">";
			});
		}

		/// <summary>
		/// Parses a server message as the socket dispatcher does and runs the queued event of the desk.
		/// </summary>
		static void Dispatch(ulong _Desk, Action _Action)
		{
			// Listening starts before the action runs, because events of a desk nobody listens to
			// are dropped (see EventsOfADeskNobodyListensToAreDropped).
			EventBuffer.CleanListenTable(_Desk);
			// A null action means the parser recognised nothing to queue.
			Assert.NotNull(_Action);
			_Action();
			// A single Update delivers only the first queued event to EventSink, and it must find
			// one. FinishListenTable then stops listening, so the desk's queue does not carry into
			// later tests.
			Assert.True(EventBuffer.Update(_Desk));
			EventBuffer.FinishListenTable(_Desk);
		}

		#region Packets

		/// <summary>
		/// The packet's parser, its Resolved flag and its handler are driven by hand, in that
		/// order, in place of the socket.
		/// </summary>
		[Fact]
		public void ObserveSendsReserveAndHandsOnTheParsedDeskState()
		{
			PokerTableState state = null;
			var packet = new ObservePokerTable(7, true, 2, _State => state = _State, null, null);
			// true becomes -r1 and the third argument becomes -p2. The -x value is not fixed, so
			// the pattern accepts any digits.
			Assert.Matches(@"^OBSERVE -d7 -r1 -p2 -x\d+$", packet.Data);

			packet.ResponseParser(XDocument.Parse(Players(
				"<R><R CODE=\"OK\"/><P><DESK PLACES=\"5\" INGAME=\"1\" POT=\"120\" TIME=\"20\" AUTOREBUY=\"1\"><PLAYERS>" +
				"<PLAYER ID=\"11\" NICK=\"ann\" D_PLACE=\"1\" D_AMOUNT=\"500\" FOLDED=\"1\"/>" +
				"<PLAYER ID=\"12\" NICK=\"bob\" D_PLACE=\"3\" RESERVED=\"1\"/></PLAYERS></DESK></P></R>")));
			packet.Resolved = true;
			packet.ResponseHandler();

			Assert.NotNull(state);
			Assert.Equal(7UL, state.DeskId);
			// PLACES="5" gives seat places 0 to 4.
			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, state.SeatPlaces);
			Assert.True(state.GameInProgress);
			Assert.Equal(120d, state.TableMoney);
			Assert.Equal(20f, state.Time);
			Assert.True(state.AutoRebuyEnabled);
			PokerPlayerInfo ann = Assert.Single(state.Players);
			// Server places start at 1: D_PLACE="1" is read as place 0.
			Assert.Equal(0, ann.Place);
			Assert.Equal(500d, ann.DAmount);
			Assert.True(ann.Folded);
			// bob, with RESERVED="1", is listed only among the reserved places, not among the
			// players.
			Assert.Equal(12UL, Assert.Single(state.ReservedPlaces).PlayerID);
			// The reply carries no private cards, so PrivateCards stays null.
			Assert.Null(state.PrivateCards);
		}

		[Fact]
		public void ErrorReplyRunsTheFailureWithTheServerMessage()
		{
			string error = null;
			bool joined = false;
			var packet = new JoinPokerTable(5, null, 200, true, () => joined = true, _Error => error = _Error, null);
			// The null second argument adds no flag. 200 becomes -m200 and true becomes -r1.
			Assert.Matches(@"^JOIN -d5 -m200 -r1 -x\d+$", packet.Data);

			// A CODE="ERROR" reply sends its MSG to the failure callback, and the success callback
			// never runs.
			packet.ResponseParser(XDocument.Parse("<R><R CODE=\"ERROR\" MSG=\"table is full\"/></R>"));
			packet.Resolved = true;
			packet.ResponseHandler();

			Assert.False(joined);
			Assert.Equal("table is full", error);
		}

		[Fact]
		public void TableFilterSendsStakeOnlyForInsertsAndDifficultyOnlyForDifficulty()
		{
			// The two constructors differ in their second argument: a number picks tables by
			// stake, and a PokerTableDifficulty picks them by difficulty.
			var byStake = new ShowPokerTables(GameID.POKER, 50, PokerTableSeats.Nine, PokerTableSpeed.Fast, true, false, PokerTableVIP.All, null, null);
			var byDifficulty = new ShowPokerTables(GameID.OMAHA, PokerTableDifficulty.Hard, PokerTableSeats.Any, PokerTableSpeed.Any, false, true, PokerTableVIP.OnlyVIP, null, null);

			Assert.Contains(" -b50 ", byStake.Data);
			Assert.DoesNotContain(" -a", byStake.Data);
			Assert.Contains(" -e1|2 ", byStake.Data);
			// Each filter writes only its own flag: -b for the stake, -a for the difficulty.
			Assert.DoesNotContain(" -b", byDifficulty.Data);
			Assert.Contains(" -a3 ", byDifficulty.Data);
			Assert.Contains(" -e0|2 ", byDifficulty.Data);
			Assert.StartsWith("DESKS -T" + (uint)GameID.OMAHA + " -c20 ", byDifficulty.Data);
		}

		[Fact]
		public void ThreeCardJoinHandsOnTheDeskOfTheReply()
		{
			TableInfo table = null;
			var packet = new JoinThreeCardPokerTable(9, 1, 300, false, _Table => table = _Table, null, null);
			// false becomes -r0, and the second argument becomes the -p flag after -r.
			Assert.Matches(@"^SP_JOIN -d9 -m300 -r0 -p1 -x\d+$", packet.Data);

			packet.ResponseParser(XDocument.Parse("<R><R CODE=\"OK\"/><P><TABLE ID=\"9\" GID=\"" + (uint)GameID.TCPOKER + "\" PLACES=\"5\" YOUR_BUYIN=\"300\"/></P></R>"));
			packet.Resolved = true;
			packet.ResponseHandler();

			// The reply's GID is TCPOKER, so the desk parses as ThreeCardPokerTableInfo. With no
			// round in the reply, RoundArgs stays null.
			var info = Assert.IsType<ThreeCardPokerTableInfo>(table);
			Assert.Equal(9UL, info.ID);
			Assert.Equal(5, info.Places);
			Assert.Null(info.RoundArgs);
		}

		#endregion

		#region Server events

		[Fact]
		public void RaiseMessageReachesTheSubscriberOfItsDesk()
		{
			RaiseEventArgs raised = null;
			// The handler is kept in a variable so the same delegate can be removed in finally.
			// EventSink is static, so a leftover subscriber would catch other tests' events.
			RaiseEventHandler handler = _Args => raised = _Args;
			EventSink.Raise += handler;
			try
			{
				Dispatch(31, PokerNetUtils.ProcessCommonPokerEvents(Common(31, "<M CODE=\"17\" WHO=\"3\" STATUS=\"2\" LASTBET=\"40\" TOTALBET=\"80\"/>")));
			}
			finally
			{
				EventSink.Raise -= handler;
			}

			Assert.NotNull(raised);
			Assert.Equal(31UL, raised.TableID);
			Assert.Equal(3, raised.Who);
			// STATUS="2" is read as a finished raise.
			Assert.True(raised.IsDone);
			Assert.Equal(40L, raised.LastBet);
			Assert.Equal(80L, raised.TotalBetAmount);
		}

		[Fact]
		public void PrivateTurnCarriesTheAllowedMoves()
		{
			PlayerStakeEventArgsPrivate turn = null;
			PlayerStakePrivateEventHandler handler = _Args => turn = _Args;
			EventSink.PlayerStakePrivate += handler;
			try
			{
				Dispatch(32, PokerNetUtils.ProcessPrivatePokerEvents(Private(32, "<M CODE=\"15\" CHECK=\"0\" CALL=\"20\" RAISE=\"40\" MAX=\"500\"/>")));
			}
			finally
			{
				EventSink.PlayerStakePrivate -= handler;
			}

			Assert.False(turn.Check);
			Assert.Equal(20L, turn.Call);
			// The message has no BET attribute, so Bet reads as 0. CHECK="0" reads as false.
			Assert.Equal(0L, turn.Bet);
			Assert.Equal(40L, turn.Raise);
			Assert.Equal(500L, turn.Max);
		}

		[Fact]
		public void StagesAndPotsAreTypedFromTheirCodes()
		{
			// Dispatch is not used here, since two messages are queued before any Update.
			// Listening starts first so neither is dropped.
			EventBuffer.CleanListenTable(33);
			// Code 8 in the common section is the turn stage, as asserted below.
			PokerNetUtils.ProcessCommonPokerEvents(Common(33, "<M CODE=\"8\"/>"))();
			// The stakes keep their document order, and VALUE is read as a double, so 12.5
			// survives.
			PokerNetUtils.ProcessCommonPokerEvents(Common(33, "<M CODE=\"171\"><STAKE PLACE=\"1\" POTID=\"0\" VALUE=\"30\"/><STAKE PLACE=\"4\" POTID=\"1\" VALUE=\"12.5\"/></M>"))();

			var stage = new List<PokerStageEventArgs>();
			var pots = new List<CollectPotEventArgs>();
			PokerStageEventHandler onStage = stage.Add;
			CollectPotEventHandler onPot = pots.Add;
			EventSink.PokerStage += onStage;
			EventSink.CollectPot += onPot;
			try
			{
				// Each Update delivers one queued event, so looping until it returns false drains
				// the desk.
				while (EventBuffer.Update(33)) { }
			}
			finally
			{
				EventSink.PokerStage -= onStage;
				EventSink.CollectPot -= onPot;
				EventBuffer.FinishListenTable(33);
			}

			Assert.Equal(PokerStage.Turn, Assert.Single(stage).Stage);
			Stake[] stakes = Assert.Single(pots).Pots;
			Assert.Equal(new[] { 1, 4 }, stakes.Select(_Stake => _Stake.Place));
			Assert.Equal(new[] { 0, 1 }, stakes.Select(_Stake => _Stake.PotId));
			Assert.Equal(12.5d, stakes[1].Value);
		}

		[Fact]
		public void UnknownAndReservationCodesQueueNothingAndAMissingMessageThrows()
		{
			// Unknown code 999 and code 160 both queue nothing and return null.
			Assert.Null(PokerNetUtils.ProcessCommonPokerEvents(Common(34, "<M CODE=\"999\"/>")));
			Assert.Null(PokerNetUtils.ProcessCommonPokerEvents(Common(34, "<M CODE=\"160\"/>")));
			// Code 17 is a raise in the common section, but gives no action in the private
			// section.
			Assert.Null(PokerNetUtils.ProcessPrivatePokerEvents(Private(34, "<M CODE=\"17\"/>")));
			// The private-shaped document has no C node for the common parser, so it throws.
			Assert.ThrowsAny<Exception>(() => PokerNetUtils.ProcessCommonPokerEvents(Private(34, "<M CODE=\"17\"/>")));
		}

		[Fact]
		public void EventsOfADeskNobodyListensToAreDropped()
		{
			// Desk 35 is unlistened first. The action still runs, but Update finds nothing to
			// deliver.
			EventBuffer.FinishListenTable(35);
			PokerNetUtils.ProcessCommonPokerEvents(Common(35, "<M CODE=\"20\" WHO=\"1\" STATUS=\"2\"/>"))();
			Assert.False(EventBuffer.Update(35));
		}

		[Fact]
		public void ThreeCardRoundIsParsedIntoItsStage()
		{
			TCPokerRoundDecisionEventArgs round = null;
			TCPokerRoundDecisionEventHandler handler = _Args => round = _Args;
			EventSink.TCPokerRoundDecision += handler;
			try
			{
				// The event's TYPE is upper case while the round's TYPE is lower case. Both are
				// accepted, as the asserted Decision type shows.
				Dispatch(36, TCPokerNetUtils.Parse(36, XElement.Parse(Players(
					"<EVENT TYPE=\"ROUND\" ID=\"5\"><ROUND TYPE=\"decision\" DEAL_ID=\"77\" TIMEOUT=\"15000\" COUNTDOWN=\"9000\"/>" +
					"<CARDS_PACK_COLOR COLOR=\"2\"/><PLAYERS><PLAYER ID=\"11\" NICK=\"ann\" D_PLACE=\"2\" CONFIRMED=\"1\" ACTIVE=\"1\"/></PLAYERS></EVENT>"))));
			}
			finally
			{
				EventSink.TCPokerRoundDecision -= handler;
			}

			Assert.Equal(TCPokerRoundEventArgs.RoundType.Decision, round.Type);
			Assert.Equal(5UL, round.Id);
			Assert.Equal(77L, round.DealID);
			// TIMEOUT is given in milliseconds: 15000 becomes 15 seconds.
			Assert.Equal(15f, round.Timeout);
			// COUNTDOWN="9000" is read as 9 seconds. The range allows up to a second to run off
			// between parsing and this check.
			Assert.InRange(round.Countdown, 8f, 9f);
			Assert.Equal(2, round.CardsPackColor);
			var player = Assert.IsType<ThreeCardPokerPlayerInfo>(Assert.Single(round.Players));
			// D_PLACE="2" becomes place 1, as for hold'em.
			Assert.Equal(1, player.Place);
		}

		[Fact]
		public void RoundOfAnUnknownStageGivesNoAction()
		{
			// A round of an unknown stage ("shuffle") gives a null action.
			Assert.Null(TCPokerNetUtils.Parse(37, XElement.Parse("<EVENT TYPE=\"round\" ID=\"1\"><ROUND TYPE=\"shuffle\"/></EVENT>")));
			// For SB poker, a round event without a stage and an unknown event type ("dance") both
			// give null.
			Assert.Null(SBPokerNetUtils.Parse(37, XElement.Parse("<EVENT TYPE=\"round\" ID=\"1\"/>")));
			Assert.Null(SBPokerNetUtils.Parse(37, XElement.Parse("<EVENT TYPE=\"dance\" ID=\"1\"/>")));
		}

		[Fact]
		public void SBDecisionCarriesBothHandsOfThePlayer()
		{
			SBPokerPlayerDecisionEventArgs decision = null;
			SBPokerPlayerDecisionEventHandler handler = _Args => decision = _Args;
			EventSink.SBPokerPlayerDecision += handler;
			try
			{
				// The DECISION nodes are read in document order: the first becomes FirstDecision
				// and the second SecondDecision.
				Dispatch(38, SBPokerNetUtils.Parse(38, XElement.Parse(Players(
					"<EVENT TYPE=\"player_decision\" ID=\"8\" DEAL_ID=\"41\"><PLAYER ID=\"12\" NICK=\"bob\" D_PLACE=\"1\">" +
					"<DECISIONS><DECISION TYPE=\"PLAY\"/><DECISION TYPE=\"FOLD\"/></DECISIONS></PLAYER></EVENT>"))));
			}
			finally
			{
				EventSink.SBPokerPlayerDecision -= handler;
			}

			Assert.Equal(41L, decision.DealID);
			Assert.Equal(12UL, decision.Player.ID);
			Assert.Equal(SBPokerPlayerInfo.DecisionType.PLAY, decision.Player.FirstDecision);
			Assert.Equal(SBPokerPlayerInfo.DecisionType.FOLD, decision.Player.SecondDecision);
		}

		#endregion

		#region Lobby models

		/// <summary>
		/// The pro tables' stake wheel: a label with the stakes of each pro category, in their
		/// order, and the ID of the category moved to the centre handed to the lobby.
		/// </summary>
		[Fact]
		public void ProStakeWheelLabelsEachCategoryAndReportsTheCentredOne()
		{
			// The camera, UI camera, text manager and renderer are set up before the root UI node
			// is created.
			UnityEngine.Engine.Reset();
			var camera = new UnityEngine.GameObject("UICamera");
			camera.AddComponent<UnityEngine.Camera>();
			camera.AddComponent<UICamera>().Init(true, 1024, 768, new RectOffs(0f, 0f, 0f, 0f));
			new UnityEngine.GameObject("TextManager").AddComponent<TextManager>();
			UIRender.Instance.Init();
			UINode root = UINode.Create(null, "root", new UnityEngine.Rect(0f, 0f, 1024f, 768f));

			// The pro categories arrive highest stake first. ParseAll sorts them by stake, so p1
			// comes before p2.
			List<Category> pro = Category.ParseAll<PokerCategory>(XElement.Parse(
				"<DESKTYPES><DESKTYPE ID=\"p2\" MINBET=\"100\" MAXBET=\"200\"/><DESKTYPE ID=\"p1\" MINBET=\"10\" MAXBET=\"20\"/></DESKTYPES>").Elements());
			var none = new List<Category>();
			// Only the fourth list holds categories; the pro wheel is built from it.
			DeskCategoriesGroup.Init(none, none, new List<Category>(), pro, none, none, none, none, none);

			string centred = null;
			UIBuyInWheelProCategories wheel = UIBuyInWheelProCategories.Create(root, "wheel", new UnityEngine.Rect(0f, 0f, 550f, 50f), _ID => centred = _ID);
			UIBuyinViewInserts[] labels = wheel.GetComponentsInChildren<UIBuyinViewInserts>(true);

			// Each label shows its category's BetsString, in the categories' sorted order.
			Assert.Equal(pro.Select(_Category => _Category.BetsString()), labels.Select(_Label => _Label.CategoryName));
			Assert.Equal(new[] { "p1", "p2" }, labels.Select(_Label => _Label.Category.ID));
			// Recentering on the second label reports that label's category ID to the callback.
			wheel.Draggable.Recenter(labels[1], true);
			Assert.Equal("p2", centred);
		}

		[Fact]
		public void CategoriesSortByStakeAndFallBackToTheFirst()
		{
			// Listed as b then a; parsing sorts them by MINBET, 5 before 50.
			List<Category> list = Category.ParseAll<PokerCategory>(XElement.Parse(
				"<DESKTYPES><DESKTYPE ID=\"b\" MINBET=\"50\" MAXBET=\"100\" MIN_BUYIN=\"1000\" MAX_BUYIN=\"5000\"/>" +
				"<DESKTYPE ID=\"a\" MINBET=\"5\" MAXBET=\"10\" BALANCE_MIN=\"20\"/></DESKTYPES>").Elements());

			Assert.Equal(new[] { "a", "b" }, list.Select(_Category => _Category.ID));
			Assert.Equal(20L, list[0].MinBalance);
			// b has no BALANCE_MIN, so its minimum balance is long.MaxValue. a gets its 20.
			Assert.Equal(long.MaxValue, list[1].MinBalance);
			Assert.Equal(1000L, list[1].Buyin.MinBuyin);
			Assert.Equal(5000L, list[1].Buyin.MaxBuyin);

			Category chosen = null;
			// Current asks the delegate first, and falls back to the first category while it
			// returns null.
			var categories = new Categories("TEST", list, () => chosen);
			Assert.Equal("a", categories.Current.ID);
			chosen = list[1];
			Assert.Equal("b", categories.Current.ID);
			categories.Current = categories.GetCategoryByID("a");
			chosen = null;
			Assert.Equal("a", categories.Current.ID);
			// An unknown ID gives null rather than throwing.
			Assert.Null(categories.GetCategoryByID("zz"));
		}

		[Fact]
		public void PokerDeskParsesAsTournamentOrCashByItsDeskType()
		{
			// DESKTYPE="2" makes the desk a tournament, read with its TN_POT.
			TableInfo tournament = TableInfo.Parse(XElement.Parse("<DESK ID=\"3\" GID=\"0\" DESKTYPE=\"2\" PLACES=\"9\" MINBET=\"10\" TN_POT=\"900\"/>"), false);
			// With no DESKTYPE, the desk parses as a cash PokerTableInfo. SPEED="1" is FAST, and
			// PARTYTYPE="2" is the Joker party, so IsParty holds.
			TableInfo cash = TableInfo.Parse(XElement.Parse("<DESK ID=\"4\" GID=\"0\" PLACES=\"5\" MINBET=\"10\" MAXBET=\"20\" SPEED=\"1\" PARTYTYPE=\"2\"/>"), false);

			Assert.Equal(900d, Assert.IsType<PokerTournamentTableInfo>(tournament).TournamentPot);
			var desk = Assert.IsType<PokerTableInfo>(cash);
			Assert.Equal(PokerSpeedType.FAST, desk.Speed);
			Assert.Equal(PokerPartyType.Joker, desk.PartyType);
			Assert.True(desk.IsParty);
			Assert.Equal(20L, desk.MaxBet);
		}

		#endregion
	}
}

namespace Game.Tests
{
	using System.Linq;
	using System.Xml.Linq;
	using Xunit;

	/// <summary>
	/// Parses tournament data from hand-written nodes: payout tables, registration categories,
	/// ratings and desk types.
	/// </summary>
	public class PokerTournamentTests
	{
		[Fact]
		public void MTTPayoutTablesFromLoginAreOrderedAndFoundByTheCategoryTableID()
		{
			// Table 7's payouts are given out of order, and the second has no PLACE_MAX. Table 8
			// has none at all.
			var login = XElement.Parse("<P><MTT_PAYOUT_TABLES>" +
				"<TABLE ID=\"7\"><PAYOUT PLACE_MIN=\"4\" PLACE_MAX=\"10\" PERCENT=\"0.05\"/><PAYOUT PLACE_MIN=\"1\" PERCENT=\"0.5\"/></TABLE>" +
				"<TABLE ID=\"8\"/></MTT_PAYOUT_TABLES></P>");
			var data = new MTTData();
			data.SetPayouts(MTTData.PayoutTable.ParseAll(login.SelectElements("MTT_PAYOUT_TABLES/TABLE")));
			var category = MTTRegistrationCategoryInfo.ParseAll(XElement.Parse(
				"<ACTIVE><MTT CATEGORY_ID=\"2\" ROOM=\"1\" REGISTERED=\"40\" CAPACITY=\"100\" PRIZE_POOL=\"5000\" PAYOUT_TABLE_ID=\"7\"/></ACTIVE>").Elements("MTT")).Single();

			var table = data.GetPayoutTable(category.PayoutTableID);
			// Payouts are ordered by PlaceMin. A missing PLACE_MAX equals PlaceMin, so the first
			// place's range is 1 to 1.
			Assert.Equal(new[] { 1, 4 }, table.OrderedPayouts.Select(_Payout => _Payout.PlaceMin));
			Assert.Equal(1, table.OrderedPayouts[0].PlaceMax);
			// RewardedPlaces is 10 here, the largest PlaceMax. An empty table gives 0, and an
			// unknown ID gives null.
			Assert.Equal(10, table.RewardedPlaces);
			Assert.Equal(0, data.GetPayoutTable(8).RewardedPlaces);
			Assert.Null(data.GetPayoutTable(9));
			Assert.Equal(MTTStatus.NOT_REGISTERED, data.Status);
		}

		[Fact]
		public void MTTRatingListsStandingsByPlaceAndKeepsItsClockRunningUntilFinished()
		{
			// Players come in place order 2, 1 and desks in ID order 2, 1. Both are sorted on
			// parsing.
			var running = MTTRatingInfo.Parse(XElement.Parse("<MTT_DESCRIPTION PRIZE_POOL=\"900\" DURATION=\"60\">" +
				"<PLAYERS><PLAYER PLACE=\"2\" ID=\"7\" NICK=\"b\" AMOUNT=\"50\" DESK=\"1\"/><PLAYER PLACE=\"1\" ID=\"8\" NICK=\"a\" AMOUNT=\"90\" DESK=\"2\"/></PLAYERS>" +
				"<DESKS><DESK ID=\"2\" PLAYERS=\"1\"/><DESK ID=\"1\" PLAYERS=\"1\"/></DESKS></MTT_DESCRIPTION>"));
			var finished = MTTRatingInfo.Parse(XElement.Parse("<MTT_DESCRIPTION FINISHED=\"1\" DURATION=\"60\"/>"));

			Assert.Equal(new[] { "a", "b" }, running.Places.Select(_Place => _Place.Nick));
			Assert.Equal(new[] { 1, 2 }, running.Desks.Select(_Desk => _Desk.ID));
			// Without FINISHED, Duration keeps growing from the parsed 60 seconds. A finished
			// rating stays at exactly 60.
			Assert.True(running.Duration >= System.TimeSpan.FromSeconds(60));
			Assert.Equal(System.TimeSpan.FromSeconds(60), finished.Duration);
			// Parsing a null node gives null.
			Assert.Null(MTTRatingInfo.Parse(null));
		}

		[Fact]
		public void DeskTypesTellTournamentsAndShootoutRoundsApart()
		{
			Assert.All(new[] { DeskType.SITNGO, DeskType.SHOOTOUT_ROUND_2, DeskType.BOOST, DeskType.MTT }, _Type => Assert.True(_Type.IsTournament()));
			Assert.All(new[] { DeskType.REGULAR, DeskType.PRIVATE, DeskType.NEWBIE }, _Type => Assert.False(_Type.IsTournament()));
			// Shootout rounds map to 1, 2 and 3, and any other desk type, such as SITNGO, maps to
			// 0.
			Assert.Equal(new[] { 1, 2, 3, 0 }, new[] { DeskType.SHOOTOUT_ROUND_1, DeskType.SHOOTOUT_ROUND_2, DeskType.SHOOTOUT_ROUND_3, DeskType.SITNGO }.Select(_Type => _Type.ToShootoutRound()));
		}
	}
}
