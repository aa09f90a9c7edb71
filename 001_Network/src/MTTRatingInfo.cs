using System;
using System.Xml.Linq;

/// <summary>
/// State of a running or finished multi-table tournament (MTT_DESCRIPTION): prize pool, players
/// still playing of those registered, tables in play of all tables, the average stack and how long
/// it has run.
/// </summary>
public class MTTRatingInfo
{
	public bool     Finished;
	public long     PrizePool;
	public int      ActivePlayersCount;
	public int      RegistredPlayersCount;
	public int      DesksCount;
	public int      DesksTotal;
	public long     BalanceAverage;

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
			ActivePlayersCount    = _Node.GetIntAttr("ACTIVE_PLAYERS"),
			RegistredPlayersCount = _Node.GetIntAttr("REGISTERED_PLAYERS"),
			DesksCount            = _Node.GetIntAttr("ACTIVE_DESKS"),
			DesksTotal            = _Node.GetIntAttr("DESKS"),
			BalanceAverage        = _Node.GetLongAttr("BALANCE_AVERAGE", 0L),
			m_Duration            = TimeSpan.FromSeconds(_Node.GetLongAttr("DURATION", 0L)),
			m_ReceivedAt          = DateTime.UtcNow
		};
	}
}
