/*
 * Keeps one settings object per game, built from the login response and looked up by GameID. Init
 * creates an instance of every type registered under the GameSettings subclass key, passing the
 * response to each constructor; Unitialize drops them all. Get returns null until Init has run.
 * Rate-me state lives in player prefs, and the maximum user money is cached after its first read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/*=========================================================================================================================*/
[Subclass("GameSettings")]
public abstract class GameSettings
{
    private static Dictionary<GameID, GameSettings> m_Settings = new Dictionary<GameID, GameSettings>();

    private double? m_RateMeMaxUserMoney;

    protected abstract string RATE_ME_MAX_USER_MONEY_KEY { get; }

    /// <summary>
    /// Folding the legacy per-game flags into RATEME_ENABLED writes 0 to prefs as soon as any
    /// legacy flag disables rate-me. The setting then stays off even if those legacy keys change
    /// later.
    /// </summary>
    protected GameSettings(GameID _GameID, Network.Packets.Login.ResponseArgs _Response)
    {
        GameID = _GameID;
        PlayerID = _Response.Player.ID;
        RateMeEnabled = RateMeEnabled && LegacyRateMeEnabled;
    }

    protected ulong PlayerID { get; set; }

    public bool ShowFullTables { get; set; }

    public GameID GameID { get; private set; }

    public double RateMeMaxUserMoney
    {
        get
        {
            // Read once, lazily; a missing or unparsable pref gives 0.
            if (!m_RateMeMaxUserMoney.HasValue)
            {
                double _Value;
                m_RateMeMaxUserMoney = double.TryParse(PlayerPrefsController.GetString(RATE_ME_MAX_USER_MONEY_KEY, 0d.ToString()), NumberStyles.Any, CultureInfo.InvariantCulture, out _Value) ? _Value : 0d;
            }
            return m_RateMeMaxUserMoney.Value;
        }
    }

    public bool RateMeEnabled
    {
        get { return PlayerPrefsController.GetInt("RATEME_ENABLED", 1) != 0; }
        set { PlayerPrefsController.SetInt("RATEME_ENABLED", value ? 1 : 0); }
    }

    private bool LegacyRateMeEnabled
    {
        get
        {
            return PlayerPrefsController.GetInt("POKER_RATEME_COUNT", 0) == 0
                && PlayerPrefsController.GetInt("OMAHA_RATEME_ENABLED", 1) != 0
                && PlayerPrefsController.GetInt("RATEME_AVAIBLE", 1) != 0
                && PlayerPrefsController.GetInt("BLACKJACK_RATEME_ENABLED", 1) != 0
                && PlayerPrefsController.GetInt("BACCARAT_RATEME_ENABLED", 1) != 0;
        }
    }

    /// <summary>
    /// Only ever raises the stored maximum: with 100 stored, 50 is ignored, while 200 is saved and
    /// cached.
    /// </summary>
    public void TrySetRateMeMaxUserMoney(double _Value)
    {
        if (RateMeMaxUserMoney < _Value)
        {
            PlayerPrefsController.SetString(RATE_ME_MAX_USER_MONEY_KEY, _Value.ToString(CultureInfo.InvariantCulture));
            m_RateMeMaxUserMoney = _Value;
        }
    }

    public static void Init(Network.Packets.Login.ResponseArgs _Response)
    {
        List<Type> _Types;
        if (SubclassesPrebuild.Subclasses.TryGetValue("GameSettings", out _Types))
        {
            foreach (Type _Type in _Types)
            {
                // Each registered subclass needs a constructor that takes only the response,
                // because that is the single argument passed here.
                GameSettings _Settings = Activator.CreateInstance(_Type, new object[] { _Response }) as GameSettings;
                if (_Settings == null)
                    continue;

                // On a duplicate GameID the first instance stays registered, and the later one is
                // logged and discarded.
                if (!m_Settings.ContainsKey(_Settings.GameID))
                    m_Settings.Add(_Settings.GameID, _Settings);
                else
                    Print.LogError(string.Format("Cant register GameSettings with GameID = {0}", _Settings.GameID));
            }
        }
    }

    public static void Unitialize()
    {
        m_Settings = new Dictionary<GameID, GameSettings>();
    }

    /// <summary>
    /// Returns null when no settings exist for the ID or when they are not of type T.
    /// </summary>
    public static T Get<T>(GameID _GameID) where T : GameSettings
    {
        GameSettings _Settings;
        m_Settings.TryGetValue(_GameID, out _Settings);
        return _Settings as T;
    }
}
