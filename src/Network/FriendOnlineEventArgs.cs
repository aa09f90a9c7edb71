/*
 * Payload holding a player and a game id; only the two-argument constructor passes false to the
 * ServerEventArgs base.
 */
namespace Network
{

	//----------------------------------------------------------------------------
	public class FriendOnlineEventArgs : ServerEventArgs
	{
		public FriendOnlineEventArgs()
		{}

		public FriendOnlineEventArgs( PlayerInfo _Player, GameID _GameID) : base(false)
		{
			Player = _Player;
			GameID = _GameID;
		}

		public PlayerInfo	Player	{ get; set; }
		public GameID		GameID	{ get; set; }
	}
}
