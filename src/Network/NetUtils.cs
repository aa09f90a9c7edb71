using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Network
{
    /// <summary>
    /// Dispatches server notifications to their parsers: "event" (a player's event, pushed or read
    /// back by GETUSEREVENTS) by the EVENT node's TYPE, and "desk" (what happens at a table) by the
    /// table's game. Each parser returns the action to run later on the main thread, or null.
    /// <code>
    /// &lt;R&gt;&lt;R NOTIFY="event"/&gt;&lt;P&gt;&lt;EVENT TYPE="level" ID="7" LEVEL="5"/&gt;&lt;/P&gt;&lt;/R&gt;
    /// &lt;R&gt;&lt;R NOTIFY="desk" DESKID="12"/&gt;&lt;P&gt;&lt;DESK ID="12" GID="2147483649"&gt;&lt;EVENT TYPE="join" ID="3"&gt;...&lt;/EVENT&gt;&lt;/DESK&gt;&lt;/P&gt;&lt;/R&gt;
    /// &lt;R&gt;&lt;R NOTIFY="desk" DESKID="12"/&gt;&lt;P&gt;&lt;C&gt;&lt;M CODE="3" .../&gt;&lt;/C&gt;&lt;/P&gt;&lt;/R&gt;   (poker: table-wide C, or private P)
    /// &lt;R&gt;&lt;R NOTIFY="desk" DESKID="12"/&gt;&lt;P&gt;&lt;CHAT PLAYER="7" NICK="ann" TEXT="hi"/&gt;&lt;/P&gt;&lt;/R&gt;   (any table: CHAT, STICKER ID="2", or GIFT TYPEID FROMID PLAYERID, one a receiver)
    /// </code>
    /// The code shows no wire names for the player events, nor for the table's chat, sticker and
    /// gift pushes; these are chosen plainly. A player event's TYPE is the lower-case name of its
    /// args (message, friendship_request, friendship_accepted, achievement, collection, bought_chips,
    /// bought_gold, bought_lottery_tickets, bought_vip, earned_chips, chips_gifted, everyday_lottery,
    /// invite_bonus, lossbonus, player_help, camp_reward, slots_jackpot, tournament_win,
    /// weekly_tournament_finished), or the notification's own name for those pushed as
    /// notifications too (level, gift, gift_offer, invitation, broadcast, servermessage,
    /// quest_updated), with the same attributes on the EVENT node. Every EVENT has ID and DATE (unix
    /// milliseconds); attributes are named as the args' members (AMOUNT, COMMENT, REASON as a
    /// TranscationReason name, ACHIEVEMENT as the achievement's ID, FROMID, FROM_NICK, FROM_AVATAR,
    /// PLACE, DESKTYPE, GID...), and what the code reads elsewhere comes as the child it reads: MSG
    /// (a message), PLAYER, QUEST, TABLE or DESK, RANK, and COLLECTION (TYPE, STATE, LASTUPDATE,
    /// DURATION).
    /// </summary>
    public static class NetUtils
    {
        /// <summary>
        /// Parsers of a table's events by game: the table ID and one EVENT node in, an action out.
        /// </summary>
        static readonly Dictionary<GameID, Func<ulong, XElement, Action>> m_DeskParsers = new Dictionary<GameID, Func<ulong, XElement, Action>>
        {
            { GameID.ROULETTE, RouletteNetUtils.Parse },
            { GameID.SLOTS, SlotsNetUtils.Parse },
            { GameID.BLACKJACK, BlackjackNetUtils.Parse },
            { GameID.BACCARAT, BaccaratNetUtils.Parse },
            { GameID.TCPOKER, TCPokerNetUtils.Parse },
            { GameID.SBPOKER, SBPokerNetUtils.Parse },
        };

        /// <summary>
        /// Parsers of table messages that carry no DESK node (poker's, and any table's chat,
        /// stickers and gifts), by the path of the message: the whole notification in, an action
        /// out.
        /// </summary>
        static readonly List<KeyValuePair<string, Func<XContainer, Action>>> m_MessageParsers = new List<KeyValuePair<string, Func<XContainer, Action>>>
        {
            new KeyValuePair<string, Func<XContainer, Action>>(PokerEventArgs.COMMON_MESSAGE_PATH, PokerNetUtils.ProcessCommonPokerEvents),
            new KeyValuePair<string, Func<XContainer, Action>>(PrivatePokerEventArgs.PRIVATE_MESSAGE_PATH, PokerNetUtils.ProcessPrivatePokerEvents),
            new KeyValuePair<string, Func<XContainer, Action>>("/R/P/CHAT", ParseChat),
            new KeyValuePair<string, Func<XContainer, Action>>("/R/P/STICKER", ParseChat),
            new KeyValuePair<string, Func<XContainer, Action>>("/R/P/GIFT", ParseTableGifts),
        };

        /// <summary>
        /// Parsers of a player's events by their lower-case TYPE: offline (read back rather than
        /// pushed) and the EVENT node in, an action out.
        /// </summary>
        static readonly Dictionary<string, Func<bool, XElement, Action>> m_EventParsers = new Dictionary<string, Func<bool, XElement, Action>>
        {
            { "message", (_Offline, _Event) =>
                {
                    var args = new MessageReceiveEventArgs(_Offline, EventID(_Event), Message.Parse(Child(_Event, "MSG")));
                    return () => EventSink.InvokeMessageReceive(args);
                } },
            { "friendship_request", (_Offline, _Event) =>
                {
                    var args = new FriendshipRequestEventArgs(_Offline, EventDate(_Event), EventID(_Event), PlayerInfo.Parse(Child(_Event, "PLAYER"), GameID.INVALID));
                    return () => EventSink.InvokeFriendshipRequest(args);
                } },
            { "friendship_accepted", (_Offline, _Event) =>
                {
                    var args = new AcceptedAsBuddyEventArgs(_Offline, EventDate(_Event), EventID(_Event), PlayerInfo.Parse(Child(_Event, "PLAYER"), GameID.INVALID));
                    return () => EventSink.InvokeAcceptedAsBuddy(args);
                } },
            { "achievement", (_Offline, _Event) =>
                {
                    var args = new AchievementGotEventArgs(_Offline, EventDate(_Event), EventID(_Event),
                        new Achievement(_Event.GetULongAttr("ACHIEVEMENT"), true, _Event.GetBoolAttr("CLAIMED", false)));
                    return () => EventSink.InvokeAchievementGot(args);
                } },
            { "collection", (_Offline, _Event) =>
                {
                    XElement collection = Child(_Event, "COLLECTION");
                    var args = Stamp(new CollectionStateUpdatedEventArgs(collection.GetEnumAttr<CollectionType>("TYPE", CollectionType.INVALID, true),
                        collection.GetEnumAttr<CollectionState>("STATE", CollectionState.Built, true), collection.GetLongAttr("LASTUPDATE", 0), collection.GetLongAttr("DURATION", 0)), _Event);
                    return () => EventSink.InvokeCollectionStateUpdated(args);
                } },
            { "quest_updated", (_Offline, _Event) =>
                {
                    var args = Stamp(new QuestUpdatedEventArgs(_Offline, QuestInfo.Parse(Child(_Event, "QUEST"))), _Event);
                    return () => EventSink.InvokeQuestUpdated(args);
                } },
            { "level", (_Offline, _Event) =>
                {
                    var args = Stamp(new LevelEarnedEventArgs(_Offline, _Event.GetIntAttr("LEVEL", 0)), _Event);
                    return () => EventSink.InvokeLevelEarned(args);
                } },
            { "gift", (_Offline, _Event) =>
                {
                    var args = Stamp(new GiftReceivedEventArgs(_Offline, _Event.GetStrAttr("TYPEID"), _Event.GetULongAttr("FROMID"), _Event.GetStrAttr("FROM_NICK"),
                        _Event.GetStrAttr("FROM_AVATAR", string.Empty), _Event.GetBoolAttr("BONUS", false)), _Event);
                    return () => EventSink.InvokeGiftReceived(args);
                } },
            { "gift_offer", (_Offline, _Event) =>
                {
                    var args = Stamp(new GiftOfferEventArgs(_Offline, _Event.GetULongAttr("OFFER_ID"), _Event.GetStrAttr("TYPE_ID"), _Event.GetULongAttr("FROM_ID"),
                        _Event.GetStrAttr("FROM_NICK"), _Event.GetStrAttr("FROM_AVATAR", string.Empty)), _Event);
                    return () => EventSink.InvokeGiftOffer(args);
                } },
            { "invitation", (_Offline, _Event) =>
                {
                    var args = Stamp(new GameInviteEventArgs(_Offline, TableInfo.Parse(_Event.Element("TABLE") ?? _Event.Element("DESK"), true), PlayerInfo.Parse(Child(_Event, "PLAYER"), GameID.INVALID)), _Event);
                    if (args.TableInfo != null && args.TableInfo.GameID.IsInvalid())
                        return null;
                    return () => EventSink.InvokeGameInvite(args);
                } },
            { "broadcast", (_Offline, _Event) =>
                {
                    var args = Stamp(new BroadcastEventArgs(_Offline, _Event.GetStrAttr("VALUE", string.Empty)), _Event);
                    return () => EventSink.InvokeBroadcast(args);
                } },
            { "servermessage", (_Offline, _Event) =>
                {
                    var args = Stamp(new ServerMessageEventArgs(_Offline, _Event.GetStrAttr("TITLE", string.Empty), _Event.GetStrAttr("VALUE", string.Empty), _Event.GetIntAttr("WARNING", 0) == 1), _Event);
                    return () => EventSink.InvokeServerMessage(args);
                } },
            { "bought_chips", (_Offline, _Event) =>
                {
                    var args = new BoughtChipsEventArgs(_Offline, EventDate(_Event), EventID(_Event), Amount(_Event), Comment(_Event), Reason(_Event));
                    return () => EventSink.InvokeBoughtChips(args);
                } },
            { "bought_gold", (_Offline, _Event) =>
                {
                    var args = new BoughtGoldEventArgs(_Offline, EventDate(_Event), EventID(_Event), Amount(_Event), Comment(_Event), Reason(_Event));
                    return () => EventSink.InvokeBoughtGold(args);
                } },
            { "bought_lottery_tickets", (_Offline, _Event) =>
                {
                    var args = new BoughtLotteryTicketsEventArgs(_Offline, EventDate(_Event), EventID(_Event), Amount(_Event), Comment(_Event), Reason(_Event));
                    return () => EventSink.InvokeBoughtLotteryTickets(args);
                } },
            { "bought_vip", (_Offline, _Event) =>
                {
                    var args = new BoughtVipEventArgs(_Offline, EventDate(_Event), EventID(_Event), Amount(_Event), Comment(_Event), Reason(_Event));
                    return () => EventSink.InvokeBoughtVip(args);
                } },
            { "earned_chips", (_Offline, _Event) =>
                {
                    var args = new EarnedChipsEventArgs(_Offline, EventDate(_Event), EventID(_Event), Amount(_Event), Comment(_Event), Reason(_Event));
                    return () => EventSink.InvokeEarnedChips(args);
                } },
            { "chips_gifted", (_Offline, _Event) =>
                {
                    var args = new ChipsGiftedEventArgs(_Offline, EventDate(_Event), EventID(_Event), _Event.GetStrAttr("FROM_NICK", string.Empty), _Event.GetULongAttr("FROMID"),
                        Amount(_Event), Comment(_Event), _Event.GetStrAttr("FROM_AVATAR", string.Empty), _Event.GetIntAttr("FROM_LEVEL", 0), _Event.GetLongAttr("FROM_AMOUNT", 0));
                    return () => EventSink.InvokeChipsGifted(args);
                } },
            { "everyday_lottery", (_Offline, _Event) =>
                {
                    var args = new EverydayLotteryEventArgs(_Offline, EventDate(_Event), EventID(_Event), Amount(_Event), Comment(_Event));
                    return () => EventSink.InvokeEverydayLottery(args);
                } },
            { "invite_bonus", (_Offline, _Event) =>
                {
                    var args = new InviteBonusEventArgs(_Offline, EventDate(_Event), EventID(_Event), Amount(_Event), Comment(_Event));
                    return () => EventSink.InvokeInviteBonus(args);
                } },
            { "lossbonus", (_Offline, _Event) =>
                {
                    var args = new LossbonusEventArgs(_Offline, EventDate(_Event), EventID(_Event), Amount(_Event), Comment(_Event));
                    return () => EventSink.InvokeLossbonus(args);
                } },
            { "player_help", (_Offline, _Event) =>
                {
                    var args = new PlayerHelpEventArgs(_Offline, EventDate(_Event), EventID(_Event), _Event.GetIntAttr("COUNT", 0), _Event.GetIntAttr("MAX_COUNT", 0),
                        Comment(_Event), _Event.GetDoubleAttr("AMOUNT", 0));
                    return () => EventSink.InvokePlayerHelp(args);
                } },
            { "camp_reward", (_Offline, _Event) =>
                {
                    var args = new CampRewardEventArgs(_Offline, EventDate(_Event), EventID(_Event));
                    return () => EventSink.InvokeCampReward(args);
                } },
            { "slots_jackpot", (_Offline, _Event) =>
                {
                    var args = new SlotsJackpotGotEventArgs(_Offline, EventDate(_Event), EventID(_Event), Amount(_Event),
                        (SlotsType)_Event.GetIntAttr("SLOTS_TYPE", (int)SlotsType.INVALID), _Event.GetStrAttr("CATEGORY_ID", string.Empty));
                    return () => EventSink.InvokeSlotsJackpotGot(args);
                } },
            { "tournament_win", (_Offline, _Event) =>
                {
                    var args = new TournamentWinEventArgs(_Offline, EventDate(_Event), EventID(_Event), (GameID)_Event.GetULongAttr("GID", uint.MaxValue), _Event.GetIntAttr("PLACE", 0),
                        (DeskType)_Event.GetIntAttr("DESKTYPE", 0), _Event.GetULongAttr("DESKID", 0), Amount(_Event), Comment(_Event),
                        _Event.GetBoolAttr("WEEKLY", false), _Event.GetLongAttr("WEEKLY_POINTS", 0), _Event.GetIntAttr("WEEKLY_RANK", 0), _Event.GetIntAttr("WEEKLY_PLACE", 0),
                        _Event.GetULongAttr("TOTAL_WEEKLY_POINTS", 0), _Event.GetIntAttr("TOURNAMENT_ID", 0), _Event.GetStrAttr("CATEGORY_ID", null), _Event.GetIntAttr("MTT_ROOM", 0),
                        _Event.GetDateTimeAttr("MTT_EXPIRES", default(DateTime)));
                    return () => EventSink.InvokeTournamentWin(args);
                } },
            { "weekly_tournament_finished", (_Offline, _Event) =>
                {
                    XElement rank = _Event.Element("RANK");
                    var args = new WeeklyTournamentFinishedEventArgs(_Offline, EventDate(_Event), EventID(_Event), _Event.GetIntAttr("TOURNAMENT_ID", 0), _Event.GetULongAttr("POINTS", 0),
                        _Event.GetIntAttr("PLACE", 0), rank != null ? new WeeklyTournamentRank(rank) : null);
                    return () => EventSink.InvokeWeeklyTournamentFinished(args);
                } },
        };

        /// <summary>
        /// Returns null for a missing node or an unknown TYPE; a malformed node throws to the
        /// caller.
        /// </summary>
        public static Action ParseEvent(bool _Offline, XElement _Event)
        {
            if (_Event == null)
                return null;

            string type = _Event.GetStrAttr("TYPE", string.Empty).ToLowerInvariant();
            Func<bool, XElement, Action> parser;
            if (m_EventParsers.TryGetValue(type, out parser))
                return parser(_Offline, _Event);

            Print.LogWarning("[NetUtils] Unknown event type: " + type);
            return null;
        }

        /// <summary>
        /// Runs an event read back from the server at once; a failing one is logged and skipped so
        /// the others still run.
        /// </summary>
        public static void ProcessEvent(bool _Offline, XElement _Event)
        {
            try
            {
                Action action = ParseEvent(_Offline, _Event);
                if (action != null)
                    action();
            }
            catch (Exception e)
            {
                Print.LogError("[NetUtils] Event processing error: " + e);
            }
        }

        /// <summary>
        /// Poker messages (/R/P/C/M for the table, /R/P/P/M for this player) go to PokerNetUtils;
        /// the other games' /R/P/DESK events go one by one to their game's parser, and the actions
        /// run in the order the events came.
        /// </summary>
        public static Action ProcessDesk(XContainer _Node)
        {
            XElement desk = _Node.SelectSingleElement("/R/P/DESK");
            if (desk == null)
                return ProcessPokerDesk(_Node);

            XElement response = _Node.SelectSingleElement("/R/R");
            ulong tableID = desk.GetULongAttr("ID", response != null ? response.GetULongAttr("DESKID", 0) : 0);
            GameID gameID = (GameID)(uint)desk.GetULongAttr("GID", uint.MaxValue);

            Func<ulong, XElement, Action> parser;
            if (!m_DeskParsers.TryGetValue(gameID, out parser))
            {
                Print.LogWarning("[NetUtils] No desk event parser for game " + gameID);
                return null;
            }

            Action[] actions = desk.Elements("EVENT").Select(_Event => parser(tableID, _Event)).Where(_Action => _Action != null).ToArray();
            if (actions.Length == 0)
                return null;
            return () => { foreach (Action action in actions) action(); };
        }

        /// <summary>
        /// Runs the parser of the first message path the notification holds.
        /// </summary>
        static Action ProcessPokerDesk(XContainer _Node)
        {
            foreach (KeyValuePair<string, Func<XContainer, Action>> parser in m_MessageParsers)
                if (_Node.SelectSingleElement(parser.Key) != null)
                    return parser.Value(_Node);

            Print.LogWarning("[NetUtils] Desk notification without DESK or a known message");
            return null;
        }

        /// <summary>
        /// A line or a sticker said at a table: one CHAT or STICKER node, queued for the table as
        /// a chat message.
        /// </summary>
        static Action ParseChat(XContainer _Node)
        {
            XElement line = _Node.SelectSingleElement("/R/P/CHAT") ?? _Node.SelectSingleElement("/R/P/STICKER");
            ChatText text = new ChatText
            {
                PlayerID = line.GetULongAttr("PLAYER", 0),
                Nick = line.GetStrAttr("NICK", string.Empty),
                Date = line.GetDateTimeAttr("DATE", DateTime.Now),
            };
            if (line.Name == "STICKER")
                text.StickerID = line.GetIntAttr("ID");
            else
                text.Text = line.GetStrAttr("TEXT", null) ?? line.Value;

            var args = new ChatMessageEventArgs(DeskID(_Node), text);
            return () => EventBuffer.Enqueue(args);
        }

        /// <summary>
        /// Gifts bought at a table: one GIFT node for each player who receives one.
        /// </summary>
        static Action ParseTableGifts(XContainer _Node)
        {
            ulong tableID = DeskID(_Node);
            GameGiftReceivedEventArgs[] gifts = _Node.SelectElements("/R/P/GIFT")
                .Select(_Gift => new GameGiftReceivedEventArgs(tableID, _Gift.GetStrAttr("TYPEID"), _Gift.GetULongAttr("FROMID"), _Gift.GetULongAttr("PLAYERID")))
                .ToArray();
            return () => { foreach (GameGiftReceivedEventArgs gift in gifts) EventBuffer.Enqueue(gift); };
        }

        static ulong DeskID(XContainer _Node)
        {
            return _Node.SelectSingleElement("/R/R").GetULongAttr("DESKID");
        }

        #region Player events

        static XElement Child(XElement _Event, string _Name)
        {
            XElement child = _Event.Element(_Name);
            if (child == null)
                throw new Exception(string.Format("Error in {0} event format: Cant find '{1}' node", _Event.GetStrAttr("TYPE", string.Empty), _Name));
            return child;
        }

        static ulong EventID(XElement _Event)
        {
            return _Event.GetULongAttr("ID", ServerEventArgs.INVALID_ID);
        }

        static DateTime EventDate(XElement _Event)
        {
            return _Event.GetDateTimeAttr("DATE", DateTime.Now);
        }

        static long Amount(XElement _Event)
        {
            return _Event.GetLongAttr("AMOUNT", 0);
        }

        static string Comment(XElement _Event)
        {
            return _Event.GetStrAttr("COMMENT", string.Empty);
        }

        static TranscationReason Reason(XElement _Event)
        {
            return _Event.GetEnumAttr<TranscationReason>("REASON", TranscationReason.PURCHASE, true);
        }

        /// <summary>
        /// Gives an event whose args take no date or ID (those the notifications build too) the
        /// EVENT node's, so that a read-back event can be marked read on the server.
        /// </summary>
        static T Stamp<T>(T _Args, XElement _Event) where T : ServerEventArgs
        {
            _Args.Date = EventDate(_Event);
            _Args.ID = EventID(_Event);
            _Args.Deleted = _Args.ID == ServerEventArgs.INVALID_ID;
            return _Args;
        }

        #endregion

        /// <summary>
        /// A blackjack hand's state from its STATE attribute (any case); a missing hand has none,
        /// and a hand without a state is still being played.
        /// </summary>
        public static BlackjackHandState ParseHandState(XElement _Hand)
        {
            if (_Hand == null)
                return BlackjackHandState.NONE;
            return _Hand.GetEnumAttr<BlackjackHandState>("STATE", BlackjackHandState.PLAYING, true);
        }
    }
}
