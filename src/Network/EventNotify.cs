/*
 * Turns a server notification message into a deferred action. ParseEvent reads the NOTIFY
 * attribute of the /R/R element and picks a branch by its lower-cased value. Each branch pulls its
 * payload element from under /R/P and parses it into event arguments right away, then returns a
 * closure that later raises the matching EventSink event or calls a helper. TryGetContentNode
 * throws when a required element is missing, and ParseEvent's catch turns that into a logged error
 * and a null result. Unknown notify types also yield null, so callers must treat null as "nothing
 * to run".
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Network
{
	public class EventNotify : NetEvent
	{
		public EventNotify() { }

		/// <summary>
		/// Parsing and validation happen now, but the event only fires when the caller invokes the
		/// returned Action, so a malformed message never raises a half-built event.
		/// </summary>
		public System.Action ParseEvent(long _Time, XContainer _Node)
		{
		    try
		    {
                // A message without a /R/R element or its NOTIFY attribute is not a notification,
                // so null is returned before any parsing.
                var responseNode = _Node.SelectSingleElement("/R/R");
                if (responseNode == null)
                    return null;

                var notifyAttr = responseNode.Attribute("NOTIFY");
                if (notifyAttr == null)
                    return null;
                
                // Lower-casing makes the match case-insensitive: a NOTIFY of "Balance" becomes
                // "balance" and hits that case; all case labels below are lower case to match.
                string notifyValue = notifyAttr.Value.ToLowerInvariant();

                switch (notifyValue)
                {
                    case "marathon_camp_updated":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/MARATHON_CAMP");
                            // The arguments are built outside the lambda, so a parse failure
                            // throws here, inside the try, instead of when the caller runs the
                            // action.
                            MarathonCampUpdatedEventArgs args = new MarathonCampUpdatedEventArgs(MarathonBonus.Parse(contentNode));
                            return () => EventSink.InvokeMarathonCampUpdated(args);
                        }
					case "apply_store":
						return () => EventSink.InvokeApplyStore();
					case "experience_updated":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/EXPERIENCE");
                            ExperienceUpdatedEventArgs args = new ExperienceUpdatedEventArgs(contentNode.GetFloatAttr("TNL", 0f));
                            return () => EventSink.InvokeExperienceUpdated(args);
                        }
					case "stats_updated":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/GAMESTATS");
                            StatsUpdatedEventArgs args = new StatsUpdatedEventArgs(PlayerStats.TryParseAll(contentNode));
                            return () => EventSink.InvokeStatsUpdated(args);
                        }
					case "balance":
						{
						    var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/BALANCE");
							double amount = contentNode.GetDoubleAttr("AMOUNT");
						    double freeAmount = contentNode.GetDoubleAttr("FREEAMOUNT");
							// Unlike most branches, the args object is created inside the closure,
							// so it is built only when the action runs; only the two amounts are
							// parsed now.
							return () => EventSink.InvokeBalanceUpdate(new BalanceUpdateEventsArgs(amount, freeAmount));
						}
					case "profile":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/PLAYER");
                            ProfileUpdateEventsArgs args = new ProfileUpdateEventsArgs(PlayerInfo.Parse(contentNode, GameID.INVALID));
                            return () => EventSink.InvokeProfileUpdate(args);
                        }
					case "reconnect":
					    {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/SERVER");
                            ReconnectEventArgs args = new ReconnectEventArgs(ParseServer(contentNode));
                            return () => EventSink.InvokeReconnect(args);
                        }
					case "event":
						// This branch does no presence check; the /R/P/EVENT lookup result goes
						// straight to NetUtils, which also supplies the returned action.
						return NetUtils.ParseEvent(false, _Node.SelectSingleElement("/R/P/EVENT"));
					case "desk":
						// The whole message is handed to NetUtils, which picks its own elements
						// and builds the action.
						return NetUtils.ProcessDesk(_Node);
                    case "weeklytninvitation":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/PLAYER");
                            WeeklyTournamentInviteEventArgs args = new WeeklyTournamentInviteEventArgs(PlayerInfo.Parse(contentNode, GameID.INVALID));
                            return () => EventSink.InvokeWeeklyTournamentInvite(args);
                        }
                    case "boosttninvitation":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/PLAYER");
                            BoostTournamentInviteEventArgs args = new BoostTournamentInviteEventArgs(PlayerInfo.Parse(contentNode, GameID.INVALID));
                            return () => EventSink.InvokeBoostTournamentInvite(args);
                        }
                    case "mttstatus":
                        {
                            // The silent lookup makes a missing status element a normal case, not
                            // an error. The optional DESK child under it is looked up separately.
                            // When present it becomes a TableInfo; otherwise null is passed.
                            var status = TryGetContentNode(_Node, notifyValue, "/R/P/MTT_PLAYER_STATUS", true);
                            var table = _Node.SelectElements("/R/P/MTT_PLAYER_STATUS/DESK").FirstOrDefault();
                            // STATUS is cast to MTTStatus with 0 as the default, and CATEGORY_ID
                            // defaults to empty. When the status element is missing, break leaves
                            // the switch and the method returns null.
                            if (status != null)
                                return () => TournamentManager.Instance.UpdateMTTStatus((MTTStatus)status.GetIntAttr("STATUS", 0), status.GetStrAttr("CATEGORY_ID", string.Empty),
                                                                                 table != null ? TableInfo.Parse(table, false) : null);
                            else break;
                        }
                    case "weeklytnlostrank":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/RANK");
                            WeeklyTournamentLostRankEventArgs args = new WeeklyTournamentLostRankEventArgs(new WeeklyTournamentRank(contentNode));
                            return () => EventSink.InvokeWeeklyTournamentLostRank(args);
                        }
                    case "buddystatus":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/ONLINE");
                            FriendStatusChangedEventArgs args = new FriendStatusChangedEventArgs(contentNode.GetULongAttr("PLAYER"), contentNode.GetBoolAttr("VALUE"), AppConfig.APP_ID);
                            return () => EventSink.InvokeFriendStatusChanged(args);
                        }
					case "crosslogin":
						return () => EventSink.InvokeCrosslogin();
					case "invitation":
						{
						    // The table may come as either TABLE or DESK. TABLE is tried first and
						    // DESK is the fallback, both silently. The PLAYER element on the next
						    // line is still required and throws if absent.
						    var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/TABLE", true) ?? TryGetContentNode(_Node, notifyValue, "/R/P/DESK", true);
						    var player = TryGetContentNode(_Node, notifyValue, "/R/P/PLAYER");
						    GameInviteEventArgs args = new GameInviteEventArgs(false, TableInfo.Parse(contentNode, true), PlayerInfo.Parse(player, GameID.INVALID));
						    // An invitation whose parsed table has an invalid GameID is dropped by
						    // returning null rather than raising an event.
						    if (args.TableInfo != null && args.TableInfo.GameID.IsInvalid())
						        return null;
					        return () => EventSink.InvokeGameInvite(args);
						}
					case "broadcast":
					    {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/MESSAGE");
						    BroadcastEventArgs args = new BroadcastEventArgs(false, contentNode.GetStrAttr("VALUE", string.Empty));
						    return () => EventSink.InvokeBroadcast(args);
                        }
					case "level":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/LEVEL");
						    LevelEarnedEventArgs args = new LevelEarnedEventArgs(false, contentNode.GetIntAttr("LEVEL", 0));
						    return () => EventSink.InvokeLevelEarned(args);
                        }
					case "gift":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/GIFT");
							GiftReceivedEventArgs args = new GiftReceivedEventArgs(false, contentNode.GetStrAttr("TYPEID"),contentNode.GetULongAttr("FROMID"),
                                                                        contentNode.GetStrAttr("FROM_NICK"), contentNode.GetStrAttr("FROM_AVATAR", string.Empty), contentNode.GetBoolAttr("BONUS", false));
							return () => EventSink.InvokeGiftReceived(args);
                        }
					case "gift_offer":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/GIFT_OFFER");
							GiftOfferEventArgs args = new GiftOfferEventArgs(false, contentNode.GetULongAttr("OFFER_ID"), contentNode.GetStrAttr("TYPE_ID"), contentNode.GetULongAttr("FROM_ID"),
															 contentNode.GetStrAttr("FROM_NICK"), contentNode.GetStrAttr("FROM_AVATAR"));
							return () => EventSink.InvokeGiftOffer(args);
                        }
					case "servermessage":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/MESSAGE");
							// WARNING is treated as a flag: only the value 1 marks the message as
							// a warning, and a missing attribute defaults to 0, meaning not a
							// warning.
							ServerMessageEventArgs args = new ServerMessageEventArgs(false, contentNode.GetStrAttr("TITLE", string.Empty), contentNode.GetStrAttr("VALUE", string.Empty), contentNode.GetIntAttr("WARNING", 0) == 1);
							return () => EventSink.InvokeServerMessage(args);
                        }
					case "quest_updated":
                        {
                            var contentNode = TryGetContentNode(_Node, notifyValue, "/R/P/QUEST");
							QuestUpdatedEventArgs args = new QuestUpdatedEventArgs(false, QuestInfo.Parse(contentNode));
							return () => EventSink.InvokeQuestUpdated(args);
                        }
					case "refill_camp_updated":
                        {
							// The REFILL_CAMP element goes straight to PurchaseBonus.Parse without
							// the TryGetContentNode check, so a missing element raises no format
							// error here.
							var bonus = PurchaseBonus.Parse(_Node.SelectSingleElement("/R/P/REFILL_CAMP"));
                            return () => EventSink.InvokePurchaseBonusUpdated(new PurchaseBonusUpdatedEventArgs(bonus));
                        }
				}
			}
			catch (Exception e)
			{
				// Any exception from lookup, attribute parsing or argument construction ends here.
				// It is logged with its message and full details, and the method falls through to
				// return null.
				Print.LogError(e.Message + "\n" + e);
			}
			// Reached after an exception, after the mttstatus break, or when no case matched the
			// notify value.
			return null;
		}

        /// <summary>
        /// Throws unless _Silent is set. The message names the notify type and path, so the log
        /// shows which element a notification lacked. With _Silent set, a missing element comes
        /// back as null for the caller to handle.
        /// </summary>
        XElement TryGetContentNode(XContainer _Node, string _NotifyType, string _Path, bool _Silent = false)
        {
            XElement contentNode = _Node.SelectSingleElement(_Path);
            if (contentNode == null && !_Silent)
                throw new Exception(string.Format("Error in {0} notification format: Cant find '{1}' node", _NotifyType, _Path));
            return contentNode;
        }

        /// <summary>
        /// Returns the server's ID attribute, or an empty string when absent. A missing SERVER
        /// element is a format error and throws, which ParseEvent logs.
        /// </summary>
        static string ParseServer(XElement _Node)
        {
            if (_Node == null)
                throw new Exception("Error in XML-response format: Server node is empty");
            return _Node.GetStrAttr("ID", string.Empty);
        }

	}
}
