using System;
using System.Xml.Linq;
using Network;

/// <summary>
/// A stage of a SB poker deal. The server sends it as an event of TYPE "round" and inside each
/// desk: a ROUND child with TYPE (idle, bets, decision1, decision2, result), DEAL_ID, TIMEOUT and
/// COUNTDOWN (milliseconds), with PLAYERS/PLAYER, DEALER/HAND, REWARDS/REWARD and
/// CARDS_PACK_COLOR@COLOR beside it.
/// </summary>
public abstract class SBPokerRoundEventArgs : RoundEventArgs
{
	public enum RoundType
	{
		Idle,
		Bets,
		Decision1,
		Decision2,
		Result
	}

	protected SBPokerRoundEventArgs(ulong _TableID, ulong _EventID, long _DealID, float _Timeout, float _Countdown, PlayerInfo[] _Players)
		: base(_TableID, _EventID, _DealID, _Timeout, _Countdown)
	{
		Players = _Players;
	}

	public abstract RoundType Type { get; }

	public PlayerInfo[] Players { get; private set; }

	/// <summary>
	/// Null when the node holds no ROUND or its TYPE is unknown.
	/// </summary>
	public static SBPokerRoundEventArgs Parse(ulong _TableID, XElement _Node)
	{
		XElement round = _Node.SelectSingleElement("ROUND");
		RoundType type;
		if (round == null || !Enum.TryParse(round.GetStrAttr("TYPE", string.Empty), true, out type) || !Enum.IsDefined(typeof(RoundType), type))
			return null;

		ulong id = _Node.GetULongAttr("ID", 0UL);
		long dealID = round.GetLongAttr("DEAL_ID", 0L);
		float timeout = round.GetLongAttr("TIMEOUT", 0L) / 1000.0f;
		float countdown = round.GetLongAttr("COUNTDOWN", 0L) / 1000.0f;
		PlayerInfo[] players = PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.SBPOKER, true);

		switch (type)
		{
			case RoundType.Idle:
				return new SBPokerRoundIdleEventArgs(_TableID, id, dealID, timeout, countdown, players);
			case RoundType.Bets:
				return new SBPokerRoundBetsEventArgs(_TableID, id, dealID, timeout, countdown, players);
			case RoundType.Decision1:
			case RoundType.Decision2:
				XElement pack = _Node.SelectSingleElement("CARDS_PACK_COLOR");
				return new SBPokerRoundDecisionEventArgs(type, _TableID, id, dealID, timeout, countdown, players,
					pack != null ? pack.GetIntAttr("COLOR", 0) : 0,
					TCPokerHandInfo.Parse(_Node.SelectSingleElement("DEALER/HAND")));
			default:
				return new SBPokerRoundResultEventArgs(_TableID, id, dealID, timeout, countdown, players,
					TCPokerHandInfo.Parse(_Node.SelectSingleElement("DEALER/HAND")),
					SBPokerRewardInfo.ParseAll(_Node.SelectElements("REWARDS/REWARD")));
		}
	}
}
