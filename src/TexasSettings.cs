/// <summary>
/// Accessor for Texas hold'em settings. Difficulty and card hints are kept in the preferences
/// shared with the other apps of the device.
/// </summary>
public sealed class TexasSettings : PokerSettings
{
	/// <summary>
	/// Points at the most recently built instance; every construction replaces it.
	/// </summary>
	public static TexasSettings Instance { get; private set; }

	public TexasSettings(Network.Packets.Login.ResponseArgs _Response)
		: base(GameID.POKER, _Response)
	{
		Instance = this;
	}

	protected override string RATE_ME_MAX_USER_MONEY_KEY
	{
		get { return "POKER_RATEME_MAX_USER_MONEY"; }
	}

	protected override string TABLE_SCREEN_MODE_KEY
	{
		get { return Utility.CombineKey("POKER_TABLE_SCREEN_MODE_KEY", PlayerID.ToString()); }
	}

	protected override string NOVICE_KEY
	{
		get { return Utility.CombineKey("POKER_NOVICE_KEY", PlayerID.ToString()); }
	}

	public override PokerTableDifficulty TableDifficulty
	{
		get { return (PokerTableDifficulty)MutualPlayerPrefs.GetPokerTableDifficulty((int)PokerTableDifficulty.Easy); }
		set { MutualPlayerPrefs.SetPokerTableDifficulty((int)value); }
	}

	public override bool EnableCardHints
	{
		get { return MutualPlayerPrefs.GetEnableCardHints((int)ShowHideMode.Show) == (int)ShowHideMode.Show; }
		set { MutualPlayerPrefs.SetEnableCardHints(value ? (int)ShowHideMode.Show : (int)ShowHideMode.Hide); }
	}
}
