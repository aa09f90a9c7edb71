/*
 * Turns one table event node into a deferred action. The TYPE attribute, compared
 * case-insensitively, picks the event args class, and that object is built from the node at once.
 * The returned closure only enqueues it on EventBuffer when the caller runs it. An unknown type
 * returns null, so callers must check before invoking.
 */
using System.Xml.Linq;
using System;

/// <summary>
/// All SLOTS Net Utils.
/// 
/// Warning: Do not use aliases in the namespaces, because this can damage xml-serializer.
/// </summary>
public static class SlotsNetUtils {

    public static Action Parse(ulong _TableID, XElement _Node) {
        string type = _Node.GetStrAttr("TYPE");
        
        ulong _EventID = _Node.GetULongAttr("ID");

        switch (type.ToLowerInvariant()) {
            case "join":
                PlayerInfo _PlayerInfo = PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.SLOTS);
                SlotsPlayerJoinEventArgs joinArgs = new SlotsPlayerJoinEventArgs(_TableID, _PlayerInfo, _EventID);
                return () => { EventBuffer.Enqueue(joinArgs); };
                
            case "leave":
                 // This reuses the variable declared in the join case, which C# allows because all
                 // switch sections share one scope; only the player's ID is passed on.
                 _PlayerInfo = PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.SLOTS);
                SlotsPlayerLeaveEventArgs leaveArgs = new SlotsPlayerLeaveEventArgs(_TableID, _PlayerInfo.ID, true, _EventID);
                return () => { EventBuffer.Enqueue(leaveArgs); };
            
            case "bet":
                SlotsBetEventArgs betArgts = new SlotsBetEventArgs(_TableID, _EventID, _Node);
                return () => { EventBuffer.Enqueue(betArgts); };

            case "round":
                SlotsRoundEventArgs roundArts = SlotsRoundEventArgs.Parse(_TableID, _EventID, _Node);
                return () => { EventBuffer.Enqueue(roundArts); };
            
            case "jackpot_completed":
                SlotsJackpotWinnersEventArgs jackpotArts = new SlotsJackpotWinnersEventArgs(_TableID, _EventID, _Node);
                return () => { EventBuffer.Enqueue(jackpotArts); };
            
            default:
                return null;
        }
    }
}
