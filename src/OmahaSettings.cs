/// <summary>
/// Accessor for Omaha settings.
/// </summary>
public sealed class OmahaSettings : PokerSettings {
	/// <summary>
	/// Points at the most recently constructed instance and stays null until one is built.
	/// </summary>
	public static OmahaSettings Instance { get; private set; }

	public OmahaSettings(Network.Packets.Login.ResponseArgs _Response) 
		: base(GameID.OMAHA, _Response) {
		// VIP tables start out hidden for Omaha.
		TableVIP = PokerTableVIP.DoNotShowVIP;
		Instance = this;
	}

	/// <summary>
	/// A fixed key, while the screen-mode and novice keys below are combined with PlayerID and so
	/// are kept per player.
	/// </summary>
	protected override string RATE_ME_MAX_USER_MONEY_KEY {
		get {
			return "OMAHA_RATEME_MAX_USER_MONEY";
		}
	}

	protected override string TABLE_SCREEN_MODE_KEY {
		get {
			return Utility.CombineKey("OMAHA_TABLE_SCREEN_MODE_KEY", PlayerID.ToString());
		}
	}

	protected override string NOVICE_KEY {
		get {
			return Utility.CombineKey("OMAHA_NOVICE_KEY", PlayerID.ToString());
		}
	}

	public override PokerTableDifficulty TableDifficulty {
		// Stored under a device-wide key, not per player, with Easy as the default.
		get { return (PokerTableDifficulty)PlayerPrefsController.GetInt("OMAHA_TABLE_DIFFICULTY", (int)PokerTableDifficulty.Easy); }
		set { PlayerPrefsController.SetInt("OMAHA_TABLE_DIFFICULTY", (int)value); }
	}

	public override bool EnableCardHints {
		// Stored as ShowHideMode ints; a missing key reads 1 here and 0 for sorting, which counts
		// as true only when it equals (int)ShowHideMode.Show.
		get { return PlayerPrefsController.GetInt("OMAHA_ENABLE_CARD_HINTS", 1) == (int)ShowHideMode.Show; }
		set { PlayerPrefsController.SetInt("OMAHA_ENABLE_CARD_HINTS", value ? (int)ShowHideMode.Show : (int)ShowHideMode.Hide); }
	}

	public bool EnableCardSorting {
		get { return PlayerPrefsController.GetInt("OMAHA_ENABLE_CARD_SORTING", 0) == (int)ShowHideMode.Show; }
		set { PlayerPrefsController.SetInt("OMAHA_ENABLE_CARD_SORTING", value ? (int)ShowHideMode.Show : (int)ShowHideMode.Hide); }
	}
}
