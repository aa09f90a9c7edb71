/*
 * Turns one table update XML node into a deferred action that adds a typed event to EventBuffer.
 * The node's TYPE attribute, compared case-insensitively, chooses the event, and its ID attribute
 * is carried into it. Parsing happens at once, while the event is only enqueued when the caller
 * runs the returned action. An unknown type returns null, and so does a round node that
 * TCPokerRoundEventArgs.Parse rejects.
 */
using System;
using System.Xml.Linq;

public static class TCPokerNetUtils
{
	public static Action Parse(ulong _TableID, XElement _Node)
	{
		string uType = _Node.GetStrAttr("TYPE");
		ulong id = _Node.GetULongAttr("ID");
		switch(uType.ToLowerInvariant())
		{
			case "join":
				{
					PlayerInfo player = PlayerInfo.Parse(
						_Node.SelectSingleElement("PLAYER"),
						GameID.TCPOKER);
					TCPokerPlayerJoinEventArgs args = new TCPokerPlayerJoinEventArgs(_TableID, player, id);
					return delegate
					{
						EventBuffer.Enqueue(args);
					};
				}
			case "leave":
				{
					PlayerInfo leaver = PlayerInfo.Parse(
						_Node.SelectSingleElement("PLAYER"),
						GameID.TCPOKER);
					// Leave and standup share one event type; the flag is true for leave and false
					// for standup.
					TCPokerPlayerLeaveEventArgs args = new TCPokerPlayerLeaveEventArgs(_TableID, leaver.ID, true, id);
					return delegate
					{
						EventBuffer.Enqueue(args);
					};
				}
			case "standup":
				{
					PlayerInfo leaver = PlayerInfo.Parse(
						_Node.SelectSingleElement("PLAYER"),
						GameID.TCPOKER);
					TCPokerPlayerLeaveEventArgs args = new TCPokerPlayerLeaveEventArgs(_TableID, leaver.ID, false, id);
					return delegate
					{
						EventBuffer.Enqueue(args);
					};
				}
			case "round":
				{
					TCPokerRoundEventArgs args = TCPokerRoundEventArgs.Parse(_TableID, _Node);
					if(args != null)
					{
						return delegate
						{
							EventBuffer.Enqueue(args);
						};
					}
					break;
				}
			case "bet":
				{
					// DEAL_ID defaults to 0 when absent. The player is cast with as, so a player
					// info of another type becomes null instead of throwing.
					TCPokerCreateBetEventArgs args = new TCPokerCreateBetEventArgs(
						_TableID,
						_Node.GetLongAttr("DEAL_ID", 0L),
						PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.TCPOKER) as ThreeCardPokerPlayerInfo,
						id);
					return delegate
					{
						EventBuffer.Enqueue(args);
					};
				}
			case "confirmed":
				{
					TCPokerBetsConfirmedEventArgs args = new TCPokerBetsConfirmedEventArgs(
						_TableID,
						_Node.GetLongAttr("DEAL_ID", 0L),
						PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.TCPOKER) as ThreeCardPokerPlayerInfo,
						id);
					return delegate
					{
						EventBuffer.Enqueue(args);
					};
				}
			case "player_decision":
				{
					TCPokerPlayerDecisionEventArgs args = new TCPokerPlayerDecisionEventArgs(
						_TableID,
						_Node.GetLongAttr("DEAL_ID", 0L),
						PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.TCPOKER) as ThreeCardPokerPlayerInfo,
						id);
					return delegate
					{
						EventBuffer.Enqueue(args);
					};
				}
		}
		// Reached for unknown types and for rejected round nodes.
		return null;
	}
}
