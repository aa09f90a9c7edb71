/*
 * Per-game settings for TCPOKER. The constructor publishes the newest instance as Instance; camera
 * zoom (default true) and a per-player table screen mode (default -1) are kept in PlayerPrefs.
 */
using Network.Packets;

public class TCPokerSettings : GameSettings
{
    public TCPokerSettings(Login.ResponseArgs _Response)
        : base(GameID.TCPOKER, _Response)
    {
        Instance = this;
    }

    /// <summary>
    /// Each construction replaces the previous value.
    /// </summary>
    public static TCPokerSettings Instance { get; private set; }

    public bool ZoomCamera
    {
        get { return PlayerPrefsController.GetBool("TCPOKER_CAMERA_ZOOM", true); }
        set { PlayerPrefsController.SetBool("TCPOKER_CAMERA_ZOOM", value); }
    }

    public int TableScreenMode
    {
        get { return PlayerPrefsController.GetInt(TABLE_SCREEN_MODE_KEY, -1); }
        set { PlayerPrefsController.SetInt(TABLE_SCREEN_MODE_KEY, value); }
    }

    /// <summary>
    /// Joined with the player ID so each account keeps its own mode.
    /// </summary>
    private string TABLE_SCREEN_MODE_KEY
    {
        get { return Utility.CombineKey("TCPOKER_TABLE_SCREEN_MODE_KEY", PlayerID.ToString()); }
    }

    #region RateMeParameters

    protected override string RATE_ME_MAX_USER_MONEY_KEY
    {
        get { return "TCPOKER_RATEME_MAX_USER_MONEY"; }
    }

    #endregion
}
