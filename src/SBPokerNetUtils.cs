/*
 * Turns one table-movement XML element into a deferred action that enqueues a typed SBPoker event
 * on EventBuffer, or into null when the TYPE is not handled. The ID attribute becomes the movement
 * ID carried by each event. Types that involve a player parse the PLAYER child through
 * PlayerInfo.Parse with the SBPOKER game ID. Nothing is enqueued while parsing; the caller decides
 * when to run the returned action.
 */
using System;
using System.Xml.Linq;

/// <summary>
/// Networking Parser.
/// </summary>
public static class SBPokerNetUtils
{
	/// <summary>
	/// Parse the event. Probably not wise to put here but this arrangement would save refactoring later.
	/// Maybe parser class would be eventually created.
	/// </summary>
	public static Action Parse(ulong _TableID, XElement _Node)
	{
		string type = _Node.GetStrAttr( "TYPE" );
		ulong movementID = _Node.GetULongAttr( "ID" );
		// The match ignores case, so "Join" and "JOIN" both reach the join branch.
		switch( type.ToLowerInvariant() )
		{
			case "join":
			{
				var player = PlayerInfo.Parse( _Node.SelectSingleElement( "PLAYER" ), GameID.SBPOKER );
				var args = new SBPokerPlayerJoinEventArgs( _TableID, player, movementID );
				return () => EventBuffer.Enqueue( args );
			}
			
			case "leave":
			{
				var player = PlayerInfo.Parse( _Node.SelectSingleElement( "PLAYER" ), GameID.SBPOKER );
				// Leave and standup build the same event type and pass only the player ID; the
				// boolean is true here and false for standup.
				var args = new SBPokerPlayerLeaveEventArgs( _TableID, player.ID, true, movementID );
				return () => EventBuffer.Enqueue( args );
			}

			case "standup":
			{
				var player = PlayerInfo.Parse( _Node.SelectSingleElement( "PLAYER" ), GameID.SBPOKER );
				var args = new SBPokerPlayerLeaveEventArgs( _TableID, player.ID, false, movementID );
				return () => EventBuffer.Enqueue( args );
			}

			case "round":
			{
				var args = SBPokerRoundEventArgs.Parse( _TableID, _Node );
				// When the round parser returns null, control falls through to break and the
				// method returns null instead of an action that would enqueue null.
				if( args != null ) return () => EventBuffer.Enqueue( args );
			}
			break;

			case "bet":
			{
				// A missing DEAL_ID gives 0.
				var dealID = _Node.GetLongAttr( "DEAL_ID", 0 );
				var player = PlayerInfo.Parse( _Node.SelectSingleElement( "PLAYER" ), GameID.SBPOKER );
				// The as-cast gives null when the parsed player is not an SBPokerPlayerInfo, and
				// the event is still built with that null player.
				var args = new SBPokerCreateBetEventArgs( _TableID, dealID, player as SBPokerPlayerInfo, movementID );
				return () => EventBuffer.Enqueue( args );
			}

			case "confirmed":
			{
				var dealID = _Node.GetLongAttr( "DEAL_ID", 0 );
				var player = PlayerInfo.Parse( _Node.SelectSingleElement( "PLAYER" ), GameID.SBPOKER );
				var args = new SBPokerBetsConfirmedEventArgs( _TableID, dealID, player as SBPokerPlayerInfo, movementID );
				return () => EventBuffer.Enqueue( args );
			}

			case "player_decision":
			{
				var dealID = _Node.GetLongAttr( "DEAL_ID", 0 );
				var player = PlayerInfo.Parse( _Node.SelectSingleElement( "PLAYER" ), GameID.SBPOKER ) as SBPokerPlayerInfo;
				var args = new SBPokerPlayerDecisionEventArgs( _TableID, dealID, player, movementID );
				return () => EventBuffer.Enqueue( args );
			}
		}
		// Unrecognised TYPE values end here.
		return null;
	}
}
