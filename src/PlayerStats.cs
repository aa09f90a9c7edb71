/*
 * Holds one game's counters for a player and builds a GameID-keyed dictionary of them from a
 * GAMESTATS element. TryParseAll walks the STAT children, and TryParse picks a subclass by the GID
 * attribute. Errors are logged and turned into null rather than thrown.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using System.Xml.Serialization;

[XmlInclude(typeof(BaccaratPlayerStats))]
[XmlInclude(typeof(BlackjackPlayerStats))]
[XmlInclude(typeof(PokerPlayerStats))]
[XmlInclude(typeof(RoulettePlayerStats))]
[Subclass("EventManager")]
public class PlayerStats
{
	public GameID GameID;
	public int Games;
	public int GamesWon;
	public long BestWin;

	public PlayerStats(XElement _PlayerStats)
	{
		GameID = (GameID)_PlayerStats.GetULongAttr("GID");
		Games = _PlayerStats.GetIntAttr("GAMES");
		GamesWon = _PlayerStats.GetIntAttr("GAMESWON");
		BestWin = _PlayerStats.GetLongAttr("MAXAMOUNTWON");
	}

	public PlayerStats() { }

	/// <summary>
	/// Returns null when the node is null, when it yields no STAT sequence, or when parsing throws.
	/// When two STAT entries share a GID, the first one is kept.
	/// </summary>
	public static Dictionary<GameID, PlayerStats> TryParseAll(XElement _GameStats)
	{
		if (_GameStats == null)
			return null;
		try
		{
			IEnumerable<XElement> XStats = _GameStats.SelectElements("STAT");
			if (XStats != null)
			{
				Dictionary<GameID, PlayerStats> stats = new Dictionary<GameID, PlayerStats>();
				foreach (XElement s in XStats)
				{
					PlayerStats st = TryParse(s);
					if (st != null && !stats.ContainsKey(st.GameID))
						stats.Add(st.GameID, st);
				}
				return stats;
			}
		}
		catch (Exception e)
		{
			Print.LogError(e.Message);
		}
		return null;
	}

	/// <summary>
	/// A STAT that throws is logged and yields null, and TryParseAll then skips it, so one bad
	/// entry does not drop the others.
	/// </summary>
	private static PlayerStats TryParse(XElement _PlayerStats)
	{
		if (_PlayerStats != null)
		{
			try
			{
				GameID gameID = (GameID)_PlayerStats.GetULongAttr("GID", uint.MaxValue);
				switch (gameID)
				{
				case GameID.POKER: return new PokerPlayerStats(_PlayerStats);
				case GameID.ROULETTE: return new RoulettePlayerStats(_PlayerStats);
				case GameID.BLACKJACK: return new BlackjackPlayerStats(_PlayerStats);
				case GameID.BACCARAT: return new BaccaratPlayerStats(_PlayerStats);
				default: return new PlayerStats(_PlayerStats);
				}
			}
			catch (Exception e)
			{
				Print.LogError(e.Message);
			}
		}
		return null;
	}
}
