/// <summary>
/// Baccarat game settings. The constructor makes the newest instance the static Instance.
/// TableScreenMode is stored per player through PlayerPrefsController and reads -1 when unset.
/// </summary>
public class BaccaratSettings : GameSettings
{
    // 台の画面モード
    private string TABLE_SCREEN_MODE_KEY { get { return Utility.CombineKey("BACCARAT_TABLE_SCREEN_MODE_KEY", PlayerID.ToString()); } }
    protected override string RATE_ME_MAX_USER_MONEY_KEY { get { return "BACCARAT_RATEME_MAX_USER_MONEY"; } }

    public BaccaratSettings(Network.Packets.Login.ResponseArgs _Response) : base(GameID.BACCARAT, _Response)
    {
        Instance = this;
    }
    public static BaccaratSettings Instance { get; private set; }

    public bool AutoShowStatEnabled { get; set; }

    public int TableScreenMode
    {
        get { return PlayerPrefsController.GetInt(TABLE_SCREEN_MODE_KEY, -1); }
        set { PlayerPrefsController.SetInt(TABLE_SCREEN_MODE_KEY, value); }
    }
}
