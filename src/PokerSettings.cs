/// <summary>
/// Settings shared by hold'em and omaha: the lobby filters (kept for the session), the table
/// difficulty, card hints, the table screen mode and whether the player called himself a novice
/// (both stored per player).
/// </summary>
public abstract class PokerSettings : GameSettings
{
	protected PokerSettings(GameID _GameID, Network.Packets.Login.ResponseArgs _Response)
		: base(_GameID, _Response)
	{
		TableSeats = PokerTableSeats.Any;
		TableSpeed = PokerTableSpeed.Any;
		TableVIP = PokerTableVIP.All;
		ShowEmptyTables = true;
	}

	protected abstract string TABLE_SCREEN_MODE_KEY { get; }

	protected abstract string NOVICE_KEY { get; }

	public abstract PokerTableDifficulty TableDifficulty { get; set; }

	public abstract bool EnableCardHints { get; set; }

	public PokerTableSeats TableSeats { get; set; }

	public PokerTableSpeed TableSpeed { get; set; }

	public bool ShowEmptyTables { get; set; }

	/// <summary>
	/// Changed through TrySetTableVIP, which keeps VIP-only tables to VIP players.
	/// </summary>
	public PokerTableVIP TableVIP { get; protected set; }

	/// <summary>
	/// Only a VIP player may list VIP tables alone; the choice is refused (false) otherwise.
	/// </summary>
	public bool TrySetTableVIP(PokerTableVIP _Value)
	{
		if (_Value == PokerTableVIP.OnlyVIP && !VipManager.instance.VipEnabled)
			return false;

		TableVIP = _Value;
		return true;
	}

	/// <summary>
	/// -1 while no mode was saved.
	/// </summary>
	public int TableScreenMode
	{
		get { return PlayerPrefsController.GetInt(TABLE_SCREEN_MODE_KEY, -1); }
		set { PlayerPrefsController.SetInt(TABLE_SCREEN_MODE_KEY, value); }
	}

	/// <summary>
	/// Null until the player answered the novice question.
	/// </summary>
	public bool? IsNovice
	{
		get
		{
			int value = PlayerPrefsController.GetInt(NOVICE_KEY, -1);
			return value < 0 ? (bool?)null : value != 0;
		}
		set { PlayerPrefsController.SetInt(NOVICE_KEY, value.HasValue ? (value.Value ? 1 : 0) : -1); }
	}
}
