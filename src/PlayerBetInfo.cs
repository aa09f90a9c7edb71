using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// One player's bet as the server reports it in a BETS/BET node: PLAYER_ID, and the game's own
/// attributes read by the subclass of that game.
/// </summary>
public class PlayerBetInfo
{
	#region Public members
	public ulong	PlayerID;
	#endregion

	#region Public methods
	public PlayerBetInfo()
	{
	}

	public PlayerBetInfo(XElement _Bet)
	{
		PlayerID = _Bet.GetULongAttr("PLAYER_ID");
	}

	/// <summary>
	/// A null sequence gives an empty array.
	/// </summary>
	public static PlayerBetInfo[] ParseAll(IEnumerable<XElement> _Bets, GameID _GameID)
	{
		var bets = new List<PlayerBetInfo>();
		if (_Bets != null)
		{
			foreach (var bet in _Bets)
			{
				bets.Add(Parse(bet, _GameID));
			}
		}
		return bets.ToArray();
	}

	public static PlayerBetInfo Parse(XElement _Bet, GameID _GameID)
	{
		switch (_GameID)
		{
		case GameID.ROULETTE: return new RouletteBetInfo(_Bet);
		default: return new PlayerBetInfo(_Bet);
		}
	}
	#endregion
}
