/*
 * Turns one server XML event node for a table into a deferred action. The node's TYPE attribute,
 * matched case-insensitively, picks which Baccarat event-args object is built from the node's
 * attributes and child elements. All of that parsing happens inside Parse, before the delegate is
 * returned. The returned delegate only enqueues the prebuilt args on EventBuffer, and an
 * unrecognised type yields null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

public class BaccaratNetUtils
{
    private static Dictionary<string, int> bto;   

    public static System.Action Parse(ulong _TableID, XElement _Node)
    {
        var type = _Node.GetStrAttr("TYPE");
        // The node's ID attribute is passed as the last argument of every event args built below.
        var id = _Node.GetULongAttr("ID");
        
        switch(type.ToLowerInvariant())
        {
            case "join":
                {
                    var player = PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.BACCARAT);
                    var args = new BaccaratPlayerJoinEventArgs(_TableID, player, id);
                    // The lambda captures the args object built here, so invoking the action twice
                    // enqueues the same instance twice.
                    return () => EventBuffer.Enqueue(args);
                }
            case "leave":
                {
                    var player = PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.BACCARAT);
                    // Leave and standup build the same args type with only the player's ID: the
                    // flag is true for "leave" and false for "standup".
                    var args = new BaccaratPlayerLeaveEventArgs(_TableID, player.ID, true, id);
                    return () => EventBuffer.Enqueue(args);
                }
            case "standup":
                {
                    var player = PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.BACCARAT);
                    var args = new BaccaratPlayerLeaveEventArgs(_TableID, player.ID, false, id);
                    return () => EventBuffer.Enqueue(args);
                }
            // Both type names share one branch, so the resulting args don't record which of the
            // two arrived; the "as" cast gives null rather than throwing when the parsed player is
            // not a BaccaratPlayerInfo.
            case "createbet":
            case "betconfirm":
                {
                    var args = new BaccaratPlayerCreateBetEventArgs(_TableID, _Node.GetLongAttr("DEAL_ID"), PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.BACCARAT) as BaccaratPlayerInfo, id);

                    return () => EventBuffer.Enqueue(args);
                }
            case "bets":
                {
                    // TIMEOUT and COUNTDOWN are divided by 1000f, so 15000 becomes 15.0f and a
                    // missing attribute falls back to 0L and gives 0.
                    var args = new BaccaratStateBetsEventArgs(_TableID, _Node.GetLongAttr("DEAL_ID"), PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BACCARAT, _ExceptReserved:true),
                                                                    _Node.GetLongAttr("TIMEOUT", 0L) / 1000f, _Node.GetLongAttr("COUNTDOWN", 0L) / 1000f, ShoeInfo.ParseShoe(_Node.SelectSingleElement("SHOE")), id);
                    
                    return () => EventBuffer.Enqueue(args);
                }
            case "shuffle":
                {
                    var args = new BaccaratShuffleEventArgs(_TableID, _Node.GetLongAttr("DEAL_ID"), ShoeInfo.ParseShoe(_Node.SelectSingleElement("SHOE")), PlayerStats.TryParseAll(_Node.SelectSingleElement("/R/P/PLAYERS/GAMESTATS")), id);

                    return () => EventBuffer.Enqueue(args);
                }
            case "deal":
                {
                    var result = _Node.SelectSingleElement("RESULT");
                    var winner = result.GetEnumAttr("WINNER", BccCellType.UNKNOWN);
                    // A pair flag is true only when the attribute equals exactly 1; any other
                    // value, such as 2, gives false.
                    var playerPair = result.GetIntAttr("PLAYER_PAIR") == 1;
                    var bankerPair = result.GetIntAttr("BANKER_PAIR") == 1;
                    var dealPlaces = BaccaratCardPlaceInfo.ParseAll(_Node.SelectElements("CARD_DEAL"));

                    // The constructor receives bankerPair before playerPair, the reverse of the
                    // order they were read in.
                    var args = new BaccaratDealEventArgs(_TableID, _Node.GetLongAttr("DEAL_ID"), PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BACCARAT, _ExceptReserved:true), dealPlaces, winner, bankerPair, playerPair,
                                                               ShoeInfo.ParseShoe(_Node.SelectSingleElement("SHOE")), id);

                    return () => EventBuffer.Enqueue(args);


                }
            case "decision":
                {
                    var decision = _Node.SelectSingleElement("DECISION");
                    var args = new BaccaratDecisionEventArgs(_TableID, _Node.GetLongAttr("DEAL_ID"), PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BACCARAT, _ExceptReserved:true), decision.GetULongAttr("PLAYER_ID"),
                                                             BaccaratCardPlaceInfo.ParseAll(decision.SelectElements("CARD_PLACE")),
                                                             _Node.GetLongAttr("TIMEOUT", 0L) / 1000f, _Node.GetLongAttr("COUNTDOWN", 0L) / 1000f, ShoeInfo.ParseShoe(_Node.SelectSingleElement("SHOE")), id);

                    return () => EventBuffer.Enqueue(args);
                }
            case "results":
                {
                    var resultItem = _Node.SelectSingleElement("RESULT");
                    // A WINNER that cannot be read falls back to BccCellType.UNKNOWN, as in the
                    // deal branch.
                    var winner = resultItem.GetEnumAttr("WINNER", BccCellType.UNKNOWN, true);
                    var playerPair = resultItem.GetIntAttr("PLAYER_PAIR") == 1;
                    var bankerPair = resultItem.GetIntAttr("BANKER_PAIR") == 1;
                    var args = new BaccaratStateResultsEventArgs(_TableID, _Node.GetLongAttr("DEAL_ID"), PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BACCARAT, _ExceptReserved:true), bankerPair, playerPair,
                        winner, ShoeInfo.ParseShoe(_Node.SelectSingleElement("SHOE")), id);

                    return () => EventBuffer.Enqueue(args);
                }
            case "flipcard":
                {                    
                    var args = new BaccaratPlayerFlipCardEventArgs(_TableID, 
                        _Node.GetLongAttr("DEAL_ID"), CardInfo.Parse(_Node.SelectSingleElement("CARD")), 
                        id);

                    return () => EventBuffer.Enqueue(args);
                }                
            default:
                // Callers must null-check the result, because invoking it for an unrecognised TYPE
                // would throw.
                return null;
        }
    }
}
