using System;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// State of a running or finished multi-table tournament (MTT_DESCRIPTION): prize pool, players
/// still playing of those registered, tables in play of all tables, the average stack and how long
/// it has run.
/// </summary>
public class MTTRatingInfo
{
	/// <summary>
	/// A player's standing: place, chips and the desk played at.
	/// </summary>
	public class PlaceInfo
	{
		public int    Place;
		public ulong  PlayerID;
		public string Nick;
		public long   Amount;
		public int    Desk;
	}

	/// <summary>
	/// A desk in play: its players and their smallest and largest stacks.
	/// </summary>
	public class DeskInfo
	{
		public int  ID;
		public int  Players;
		public long MinAmount;
		public long MaxAmount;
	}

	public bool     Finished;
	public long     PrizePool;
	public int      ActivePlayersCount;
	public int      RegistredPlayersCount;
	public int      DesksCount;
	public int      DesksTotal;
	public long     BalanceAverage;
	public PlaceInfo[] Places = new PlaceInfo[0];
	public DeskInfo[]  Desks = new DeskInfo[0];

	private TimeSpan m_Duration;
	private DateTime m_ReceivedAt;

	/// <summary>
	/// The duration sent by the server, grown by the time since the reply while the tournament runs,
	/// so a timer reading it keeps counting.
	/// </summary>
	public TimeSpan Duration => Finished ? m_Duration : m_Duration + (DateTime.UtcNow - m_ReceivedAt);

	/// <summary>
	/// Null for a missing node.
	/// </summary>
	public static MTTRatingInfo Parse(XElement _Node)
	{
		if (_Node == null)
			return null;

		return new MTTRatingInfo
		{
			Finished              = _Node.GetBoolAttr("FINISHED", false),
			PrizePool             = _Node.GetLongAttr("PRIZE_POOL", 0L),
			ActivePlayersCount    = _Node.GetIntAttr("ACTIVE_PLAYERS", 0),
			RegistredPlayersCount = _Node.GetIntAttr("REGISTERED_PLAYERS", 0),
			DesksCount            = _Node.GetIntAttr("ACTIVE_DESKS", 0),
			DesksTotal            = _Node.GetIntAttr("DESKS", 0),
			BalanceAverage        = _Node.GetLongAttr("BALANCE_AVERAGE", 0L),
			m_Duration            = TimeSpan.FromSeconds(_Node.GetLongAttr("DURATION", 0L)),
			m_ReceivedAt          = DateTime.UtcNow,
			Places                = _Node.SelectElements("PLAYERS/PLAYER").Select(_Player => new PlaceInfo
			{
				Place    = _Player.GetIntAttr("PLACE", 0),
				PlayerID = _Player.GetULongAttr("ID", 0UL),
				Nick     = _Player.GetStrAttr("NICK", string.Empty),
				Amount   = _Player.GetLongAttr("AMOUNT", 0L),
				Desk     = _Player.GetIntAttr("DESK", 0)
			}).OrderBy(_Place => _Place.Place).ToArray(),
			Desks                 = _Node.SelectElements("DESKS/DESK").Select(_Desk => new DeskInfo
			{
				ID        = _Desk.GetIntAttr("ID", 0),
				Players   = _Desk.GetIntAttr("PLAYERS", 0),
				MinAmount = _Desk.GetLongAttr("MIN_AMOUNT", 0L),
				MaxAmount = _Desk.GetLongAttr("MAX_AMOUNT", 0L)
			}).OrderBy(_Desk => _Desk.ID).ToArray()
		};
	}
}
