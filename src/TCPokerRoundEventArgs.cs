using System;
using System.Xml.Linq;
using Network;

/// <summary>
/// A stage of a three-card poker deal. The server sends it as an event of TYPE "round" and inside each
/// desk: a ROUND child with TYPE (idle, bets, decision, result), DEAL_ID, TIMEOUT and
/// COUNTDOWN (milliseconds), with PLAYERS/PLAYER, DEALER (with HAND), REWARDS/REWARD and
/// CARDS_PACK_COLOR@COLOR beside it.
/// </summary>
public abstract class TCPokerRoundEventArgs : RoundEventArgs
{
	public enum RoundType
	{
		Idle,
		Bets,
		Decision,
		Result
	}

	protected TCPokerRoundEventArgs(ulong _TableID, ulong _EventID, long _DealID, float _Timeout, float _Countdown, PlayerInfo[] _Players)
		: base(_TableID, _EventID, _DealID, _Timeout, _Countdown)
	{
		Players = _Players;
	}

	public abstract RoundType Type { get; }

	public PlayerInfo[] Players { get; private set; }

	/// <summary>
	/// Null when the node holds no ROUND or its TYPE is unknown.
	/// </summary>
	public static TCPokerRoundEventArgs Parse(ulong _TableID, XElement _Node)
	{
		XElement round = _Node.SelectSingleElement("ROUND");
		RoundType type;
		if (round == null || !Enum.TryParse(round.GetStrAttr("TYPE", string.Empty), true, out type) || !Enum.IsDefined(typeof(RoundType), type))
			return null;

		ulong id = _Node.GetULongAttr("ID", 0UL);
		long dealID = round.GetLongAttr("DEAL_ID", 0L);
		float timeout = round.GetLongAttr("TIMEOUT", 0L) / 1000.0f;
		float countdown = round.GetLongAttr("COUNTDOWN", 0L) / 1000.0f;
		PlayerInfo[] players = PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.TCPOKER, true);

		switch (type)
		{
			case RoundType.Idle:
				return new TCPokerRoundIdleEventArgs(_TableID, id, dealID, timeout, countdown, players);
			case RoundType.Bets:
				return new TCPokerRoundBetsEventArgs(_TableID, id, dealID, timeout, countdown, players);
			case RoundType.Decision:
				XElement pack = _Node.SelectSingleElement("CARDS_PACK_COLOR");
				return new TCPokerRoundDecisionEventArgs(_TableID, id, dealID, timeout, countdown, players, pack != null ? pack.GetIntAttr("COLOR", 0) : 0);
			default:
				return new TCPokerRoundResultEventArgs(_TableID, id, dealID, timeout, countdown, players,
					TCPokerDealerInfo.Parse(_Node.SelectSingleElement("DEALER")),
					TCPokerRewardInfo.ParseAll(_Node.SelectElements("REWARDS/REWARD")));
		}
	}
}
