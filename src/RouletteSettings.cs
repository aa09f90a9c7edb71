/*
 * Keeps the roulette lobby filter for the player who is logged in. Each property reads and writes
 * PlayerPrefsController directly under a key combined with PlayerID, so every player on the device
 * keeps their own values and nothing is cached in the object. The constructor publishes itself as
 * the static Instance.
 */
using static Network.Packets.Login;

/// <summary>
/// The roulette lobby's filter: single or shared tables, the wheel type and whether friends'
/// tables are listed, kept per player in PlayerPrefs.
/// </summary>
public sealed class RouletteSettings : GameSettings
{
    /// <summary>
    /// Each constructed settings object replaces the previous one here; it stays null until the
    /// first one is built, and RouletteTableLoader then falls back to the European wheel.
    /// </summary>
    public static RouletteSettings Instance { get; private set; }

    protected override string RATE_ME_MAX_USER_MONEY_KEY { get { return "ROULETTE_RATEME_MAX_USER_MONEY"; } }

    public RouletteSettings(ResponseArgs _Response)
        : base(GameID.ROULETTE, _Response)
    {
        Instance = this;
    }

    public RouletteGameMode GameMode
    {
        // A player with no stored value gets MultiPlay.
        get { return (RouletteGameMode)PlayerPrefsController.GetInt(Utility.CombineKey("ROULETTE_GAME_MODE", PlayerID.ToString()), (int)RouletteGameMode.MultiPlay); }
        set { PlayerPrefsController.SetInt(Utility.CombineKey("ROULETTE_GAME_MODE", PlayerID.ToString()), (int)value); }
    }

    public RouletteType TypeChoose
    {
        // Falls back to the European wheel until the player picks one.
        get { return (RouletteType)PlayerPrefsController.GetInt(Utility.CombineKey("ROULETTE_TYPE_CHOOSE", PlayerID.ToString()), (int)RouletteType.European); }
        set { PlayerPrefsController.SetInt(Utility.CombineKey("ROULETTE_TYPE_CHOOSE", PlayerID.ToString()), (int)value); }
    }

    public bool ShowFriends
    {
        get { return PlayerPrefsController.GetBool(Utility.CombineKey("ROULETTE_SHOW_FRIENDS", PlayerID.ToString()), false); }
        set { PlayerPrefsController.SetBool(Utility.CombineKey("ROULETTE_SHOW_FRIENDS", PlayerID.ToString()), value); }
    }
}
