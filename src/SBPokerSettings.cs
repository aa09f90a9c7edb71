/*
 * Poker game settings backed by player prefs; each construction sets the static Instance to the
 * newest object. Camera zoom defaults to true, and the table screen mode defaults to -1 under a
 * key scoped to PlayerID.
 */
using Network.Packets;

public class SBPokerSettings : GameSettings
{
	public static SBPokerSettings Instance { get; private set; }

	public bool ZoomCamera
	{
		get
		{
			return PlayerPrefsController.GetBool("SBPOKER_CAMERA_ZOOM", true);
		}
		set
		{
			PlayerPrefsController.SetBool("SBPOKER_CAMERA_ZOOM", value);
		}
	}

	protected override string RATE_ME_MAX_USER_MONEY_KEY
	{
		get
		{
			return "SBPOKER_RATEME_MAX_USER_MONEY";
		}
	}

	private string TABLE_SCREEN_MODE_KEY
	{
		get
		{
			return Utility.CombineKey("SBPOKER_TABLE_SCREEN_MODE_KEY", PlayerID.ToString());
		}
	}

	public int TableScreenMode
	{
		get
		{
			return PlayerPrefsController.GetInt(TABLE_SCREEN_MODE_KEY, -1);
		}
		set
		{
			PlayerPrefsController.SetInt(TABLE_SCREEN_MODE_KEY, value);
		}
	}

	public SBPokerSettings(Login.ResponseArgs _Response)
		: base(GameID.SBPOKER, _Response)
	{
		Instance = this;
	}
}
