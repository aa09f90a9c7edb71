/*
 * Persists blackjack preferences through PlayerPrefsController, each preference property reading
 * and writing one stored key with its own default. Constructing an instance registers it as the
 * static Instance, so Instance returns the most recently constructed object.
 */
using UnityEngine;
using static Network.Packets.Login;

public sealed class BlackjackSettings : GameSettings
{
    public static BlackjackSettings Instance { get; private set; }

    public BlackjackSettings(ResponseArgs _Response)
        : base(GameID.BLACKJACK, _Response)
    {
        Instance = this;
    }

    public bool ZoomCamera
    {
        set { PlayerPrefsController.SetBool("BLACKJACK_CAMERA_ZOOM", value); }
        get { return PlayerPrefsController.GetBool("BLACKJACK_CAMERA_ZOOM", true); }
    }

    public bool AutoInsurance
    {
        set { PlayerPrefsController.SetBool("BLACKJACK_AUTO_INSURANCE", value); }
        get { return PlayerPrefsController.GetBool("BLACKJACK_AUTO_INSURANCE", false); }
    }

    public bool AutoSplit
    {
        set { PlayerPrefsController.SetBool("BLACKJACK_AUTO_SPLIT", value); }
        get { return PlayerPrefsController.GetBool("BLACKJACK_AUTO_SPLIT", false); }
    }

    private string TABLE_SCREEN_MODE_KEY
    {
        // The key includes PlayerID, so each player keeps a separate table screen mode on the same
        // device.
        get { return Utility.CombineKey("BLACKJACK_TABLE_SCREEN_MODE_KEY", PlayerID.ToString()); }
    }

    public int TableScreenMode
    {
        set { PlayerPrefsController.SetInt(TABLE_SCREEN_MODE_KEY, value); }
        // Returns -1 when no mode has been stored for this player yet.
        get { return PlayerPrefsController.GetInt(TABLE_SCREEN_MODE_KEY, -1); }
    }

    protected override string RATE_ME_MAX_USER_MONEY_KEY
    {
        get
        {
            return "BLACKJACK_RATEME_MAX_USER_MONEY";
        }
    }    
}
