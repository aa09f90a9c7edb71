/*
 * Checks the blackjack and baccarat paths from wire XML to desk events, from packets to their
 * replies, from chip collection to the tray, and from road statistics to the layout of the road's
 * cells. Each event test subscribes to EventSink and opens the table with
 * EventBuffer.BeginListenTable. It then invokes the action that Parse returned and drains the
 * buffer with EventBuffer.Update. A finally block unsubscribes the handler and closes the table,
 * so no handler or open table leaks into later tests of the shared Engine collection. Packet tests
 * drive a reply by calling ResponseParser, setting Resolved and calling ResponseHandler, in that
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Blackjack and baccarat jobs through the shared classes: packets and their replies, desk
    /// events reaching EventSink, and the road layout on the UI nodes.
    /// </summary>
    [Collection("Engine")]
    public class BlackjackBaccaratSessionTests
    {
        #region Desk events

        [Fact]
        public void BlackjackHitEventReachesItsSubscriberWithTheCard()
        {
            const ulong TABLE = 5;
            var received = new List<BlackjackPlayerHitEventArgs>();
            BlackjackPlayerHitEventHandler handler = received.Add;
            EventSink.BlackjackPlayerHit += handler;
            EventBuffer.BeginListenTable(TABLE);
            try
            {
                var action = BlackjackNetUtils.Parse(TABLE, XElement.Parse(
                    "<EVENT TYPE='HIT' ID='31' PLAYER_ID='77' PLACE_ID='2'>" +
                    "<HAND NUMBER='1' BET='100' VALUE_SOFT='15' STATE='PLAYING'><CARDS><CARD SUITE='Hearts' VALUE='Five'/></CARDS></HAND>" +
                    "<CARD SUITE='Clubs' VALUE='King'/></EVENT>"));
                // Parse returns a deferred action instead of raising the event, so nothing reaches
                // the handler until the action is invoked and the table's buffer is drained with
                // Update.
                action();
                Assert.True(EventBuffer.Update(TABLE));
            }
            finally
            {
                EventSink.BlackjackPlayerHit -= handler;
                EventBuffer.FinishListenTable(TABLE);
            }

            // Assert.Single also fails if the event were delivered twice, for example by a second
            // Update.
            var args = Assert.Single(received);
            // PLACE_ID is 1-based on the wire.
            Assert.Equal(1, args.PlaceID);
            Assert.Equal(77UL, args.PlayerID);
            // The hit card is the top-level CARD (King of Clubs), not the Five of Hearts inside
            // HAND.
            Assert.Equal(CardValue.King, args.Card.Value);
            // Hand.Value comes from the HAND's VALUE_SOFT of 15, not from its cards; the Five
            // alone would give 5.
            Assert.Equal(15, args.Hand.Value);
        }

        [Fact]
        public void UnknownDeskEventsGiveNoAction()
        {
            // Event types that neither parser knows give null instead of an action, so any caller
            // that invokes the result needs a null check.
            Assert.Null(BlackjackNetUtils.Parse(5, XElement.Parse("<EVENT TYPE='surrender' ID='1'/>")));
            Assert.Null(BaccaratNetUtils.Parse(5, XElement.Parse("<EVENT TYPE='squeeze' ID='1'/>")));
        }

        [Fact]
        public void BaccaratDealEventCarriesCardsWinnerAndPairs()
        {
            const ulong TABLE = 6;
            var received = new List<BaccaratDealEventArgs>();
            BaccaratDealEventHandler handler = received.Add;
            EventSink.BaccaratDeal += handler;
            EventBuffer.BeginListenTable(TABLE);
            try
            {
                // The trailing () invokes the parsed action at once; it would throw if the deal
                // type were not recognised.
                BaccaratNetUtils.Parse(TABLE, XElement.Parse(
                    "<EVENT TYPE='deal' ID='8' DEAL_ID='12'><RESULT WINNER='BANK' BANKER_PAIR='1' PLAYER_PAIR='0'/>" +
                    "<CARD_DEAL PLACE='0' PARTIAL_SUM='4'><CARD SUITE='Spades' VALUE='Four'/></CARD_DEAL>" +
                    "<CARD_DEAL PLACE='5' FLIPPED='0' PARTIAL_SUM='7'><CARD SUITE='Hearts' VALUE='Seven'/></CARD_DEAL>" +
                    "<SHOE PACKS='8' CARDS='300' THRESHOLD='60'/></EVENT>"))();
                EventBuffer.Update(TABLE);
            }
            finally
            {
                EventSink.BaccaratDeal -= handler;
                EventBuffer.FinishListenTable(TABLE);
            }

            var args = Assert.Single(received);
            // DealID is read from DEAL_ID (12), not from the event's ID (8).
            Assert.Equal(12L, args.DealID);
            Assert.Equal(BccCellType.BANK, args.Winner);
            Assert.True(args.BankerPair);
            Assert.False(args.PlayerPair);
            // CardPlaces[1] is the second CARD_DEAL, the one with PLACE='5'.
            Assert.Equal(BaccaratCardPlaceInfo.CardOwner.BANK, args.CardPlaces[1].PlaceType);
            // Place 5 is the banker's third card.
            Assert.True(args.CardPlaces[1].IsThirdCard());
            // The expected 240 equals CARDS minus THRESHOLD (300 − 60) of the SHOE element.
            Assert.Equal(240, args.Shoe.ThresholdInverse);
        }

        #endregion

        #region Packets

        [Fact]
        public void DecisionPacketsCarryPlaceHandAndDeal()
        {
            // The server reads the place (1-based) from -p and the hand from -h.
            Assert.Equal("BLACKJACK_HIT -d7 -p2 -h1 -D40", new Network.Packets.BlackjackHit(7, 1, 2, 40).Data);
            // Argument order differs between packets: BlackjackHit(7, 1, 2, 40) above gives -p2
            // -h1, so its second argument is the hand and its third the place, while here 3 goes
            // straight to -p; false is sent as -i0.
            Assert.Equal("BLACKJACK_INSURE -d7 -p3 -D40 -i0", new Network.Packets.BlackjackInsure(7, 3, 40, false).Data);
        }

        [Fact]
        public void StatsReplyReachesTheSuccessHandler()
        {
            BaccaratStatInfo received = null;
            string failure = null;
            var packet = new Network.Packets.BaccaratStat(7, _Stat => received = _Stat, _Error => failure = _Error);
            // Only the prefix is pinned; the rest of the -x part is not checked.
            Assert.StartsWith("BACCARAT_STATS -d7 -x", packet.Data);

            // The reply nests a result R carrying CODE inside the outer R, with the payload under
            // P; GAMES='2' and TIE='1' give a TieWonRatio of 1 / 2 × 100 = 50.
            packet.ResponseParser(XDocument.Parse("<R><R CODE='OK'/><P><STATS GAMES='2' TIE='1'/></P></R>"));
            // The test sets Resolved itself, between parsing and handling, before ResponseHandler
            // dispatches the parsed result.
            packet.Resolved = true;
            packet.ResponseHandler();

            Assert.Null(failure);
            Assert.Equal(2, received.GamesCount);
            Assert.Equal(50f, received.TieWonRatio);
        }

        [Fact]
        public void StatsErrorReplyReachesTheFailureHandler()
        {
            string failure = null;
            // The success callback fails the test if it is called, so an ERROR reply must reach
            // only the failure handler.
            var packet = new Network.Packets.BaccaratStat(7, _Stat => Assert.Fail("no stats expected"), _Error => failure = _Error);

            packet.ResponseParser(XDocument.Parse("<R><R CODE='ERROR' MSG='no such desk'/></R>"));
            packet.Resolved = true;
            packet.ResponseHandler();

            // The failure handler receives the MSG attribute's text.
            Assert.Equal("no such desk", failure);
        }

        #endregion

        #region Chips

        /// <summary>A player's tray that counts the chips landing in it.</summary>
        class CountingTray : IChipTray, IChipTo
        {
            /// <summary>
            /// Records chip types in the order AddChipInTheEnd is called, which the test compares
            /// against the stack order.
            /// </summary>
            public readonly List<ChipType> Added = new List<ChipType>();
            public Vector3 GetNextPos() { return Vector3.zero; }
            public void AddChipInTheEnd(PlayerBase _Player, ChipType _ChipType, bool _SequencedAnimation, bool _Refresh) { Added.Add(_ChipType); }
            public void RemoveChip(PlayerBase _Player, ChipType _Type, bool _SequencedAnimation = true) { }
            /// <summary>
            /// A fixed target point; where the chips fly does not matter because the collection is
            /// instant.
            /// </summary>
            public Vector3 GetChipToTarget(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown) { return Vector3.one; }
            public Quaternion GetChipToRot() { return Quaternion.identity; }
        }

        [Fact]
        public void InstantCollectionPutsEveryChipOfTheCellInTheTray()
        {
            var store = new GameObject("ChipStore").AddComponent<ChipStoreBaccarat>();
            var stack = new TableChipStack();
            // Chips are pushed Red, Green, Blue, so Blue ends on top of the stack.
            foreach (ChipType type in new[] { ChipType.Red, ChipType.Green, ChipType.Blue })
            {
                var chip = new GameObject("chip").AddComponent<Chip>();
                // Each chip gets a MeshRenderer and its store before it goes on the stack.
                chip.gameObject.AddComponent<MeshRenderer>();
                chip.ChipStore = store;
                chip.Type = type;
                stack.Add(chip);
            }
            var tray = new CountingTray();

            // The same tray serves as both the IChipTray and the IChipTo argument, and the final
            // true asks for the instant collection this test is named for.
            var collect = new BaccaratPlayerCollectChipsAction(null, stack, tray, tray, null, null, true);
            collect.Start();
            // The action reports finished right after Start, with no frames run, because nothing
            // is animated.
            Assert.True(collect.IsFinished);
            collect.Stop();

            // The top chip goes first.
            Assert.Equal(new[] { ChipType.Blue, ChipType.Green, ChipType.Red }, tray.Added);
            // Collection moves every chip out of the cell's stack, leaving it empty.
            Assert.Equal(0, stack.Count);
        }

        #endregion

        #region Roads layout

        [Fact]
        public void DerivedRoadRunsGoDownThenStartANewColumn()
        {
            var root = UINode.Create(null, "root", new Rect(0, 0, 400, 200), false);
            var stat = new BaccaratStatInfo(XElement.Parse(
                "<STATS><BIG_EYE_BOY><VALUE><CELL TYPES='BANK'/><CELL TYPES='BANK'/><CELL TYPES='PLAYER'/><CELL TYPES='PLAYER,TIE'/><CELL TYPES='PLAYER'/></VALUE></BIG_EYE_BOY></STATS>"));
            var style = UIRender.GetStyle("bccstat_bwin_v2_small");

            var road = UIBccStat.Create(root, "road", new Rect(0, 0, 400, 200), stat.BigEyeBoy, BaccaratStatInfo.StatType.BigEyeBoy, style, style, style, style);

            // Only images named "column_row" are road cells; every other image under the road is
            // filtered out.
            var items = road.GetComponentsInChildren<UIImage>().Select(_Image => _Image.name).Where(_Name => System.Text.RegularExpressions.Regex.IsMatch(_Name, @"^\d+_\d+$")).ToList();
            // The BANK run fills column 0, rows 0 and 1; the change to PLAYER starts column 1, and
            // its three cells take rows 0 to 2.
            Assert.Equal(new[] { "0_0", "0_1", "1_0", "1_1", "1_2" }, items);
        }

        #endregion
    }
}
