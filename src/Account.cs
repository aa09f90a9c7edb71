/*
 * Holds the logged-in player's session and this device's preferences in one lazily created
 * singleton, and runs the login and logout sequences. The constructor subscribes to server events
 * and resolves the login type and auth token, using values shared by other apps through content
 * providers only when every check passes. DoLogin copies the server response into the account,
 * starts the managers, and then reloads the per-player preferences, whose storage keys contain the
 * player ID. Most setters write through to PlayerPrefsController or MutualPlayerPrefs, so the
 * backing fields mirror what is stored, and DoLogout releases the managers and clears Info.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Globalization;
using System.Text;
using System.Linq;
using static Network.Packets.Login;
using UnityEngine;

public class Account
{
    /// <summary>
    /// These keys have no player ID in them, so the counters and flags they store are shared by
    /// every account that logs in on this device.
    /// </summary>
    private const string LOGIN_COUNTER_KEY = "LoginCounter";
    private const string ENABLE_BLOCK_CHAT_KEY = "EnableBlockChat";
    private const string AUTOLOGIN_KEY = "Autologin";
    private const string LAST_UID_KEY = "LAST_UID";
    private const string LEVEL10_LOGIN_COUNT = "LEVEL10_LOGIN_COUNT";
    private const string RAISE_TUTORIAL_SEEN_KEY = "RAISE_TUTORIAL_SEEN";
    private const string PRO_LONG_ANIMATION_SEEN_KEY = "PRO_LONG_ANIMATION_SEEN";

    /// <summary>
    /// Created on first access to instance and never replaced, so the event subscriptions made in
    /// the constructor happen once.
    /// </summary>
    private static  Account         m_instance                      = null;

            AccountType             m_Type                          = AccountType.Guest;
            string                  m_Login                         = null;
            int                     m_LoginCounter                  = 0;
            int                     m_LoginCounterAfter10Lvl        = 0;
            string                  m_AuthToken                     = null;
            string                  m_Magic                         = null;
    /// <summary>
    /// Static cache of the last logged-in player ID; null means the stored value has not been read
    /// yet, and the LastUID getter fills it on first use.
    /// </summary>
    private static  ulong?          m_LastUID                       = null;
            bool                    m_UseBonus                      = false;
            bool                    m_EnableMultiview               = false;
            bool                    m_EnableBlockChat               = false;
            bool                    m_EnableSpeechKit               = true;
            bool                    m_EnableGifts                   = true;
            bool                    m_EnableVibration               = true;
            bool                    m_EnableFriendsOnlineStatuses   = true;

            bool                    m_RaiseTutorialSeen             = false;
            bool                    m_ProLongAnimationSeen          = false;


            PushTokenType           m_PushTokenType                 = PushTokenType.None;
    readonly EnableNotificaitonInfo m_EnableNotificationInfo        = new EnableNotificaitonInfo();
    readonly SocialLoginRewardInfo  m_SocialLoginRewardInfo         = new SocialLoginRewardInfo();

            /// <summary>
            /// Created lazily by DialogHolder; DoLogout destroys its GameObject, and the next
            /// access builds a new one.
            /// </summary>
            UINodeObserver          m_DialogHolder                  = null;
            AccountStatus           m_Status                        = AccountStatus.Disconnect;
            bool                    m_DeclineFriendsRequests        = false;

            ABTest                  m_ABTest                        = ABTest.Default;


            GameID                  m_CurrentGame                   = GameID.INVALID;
            bool                    m_CasinoGameSelectWatched       = false;
            bool                    m_OmahaAdvancedHelpWatched      = false;

    /// <summary>
    /// The first access runs the private constructor, which reads shared and stored login data, so
    /// early callers get the restored login type and token.
    /// </summary>
    public  static  Account                 instance
    {
        get { return m_instance ?? (m_instance = new Account()); }
    }

    /// <summary>
    /// Each of these keys ends with the player ID, so the values are kept per player. When Info is
    /// null the ID is ulong.MaxValue (18446744073709551615), so reads made before login use that
    /// one key.
    /// </summary>
    private string CASINO_GAME_SELECT_WATCHED_KEY   { get { return Utility.CombineKey("CASINO_GAME_SELECT_WATCHED_KEY_", ID.ToString()); } }
    private string OMAHA_ADVANCED_HELP_WATCHED_KEY  { get { return Utility.CombineKey("OMAHA_ADVANCED_HELP_WATCHED_KEY_", ID.ToString()); } }
    private string CURRENT_GAME_KEY                 { get { return Utility.CombineKey("CURRENT_GAME_KEY_"  , ID.ToString()); } }
    private string DECLINE_FRIENDS_REQUESTS         { get { return Utility.CombineKey("DECLINE_FRIENDS_REQUEST_", ID.ToString()); } }
    private string FIRST_LOGIN_KEY                  { get { return Utility.CombineKey("FirstLoginKey", ID.ToString()); } }
    private string STARUP_DATE_KEY                  { get { return Utility.CombineKey("STARUP_DATE_KEY", ID.ToString()); } }
    private string HAS_PURCHASES_KEY                { get { return Utility.CombineKey("HAS_PURCHASES_KEY", ID.ToString()); } }
    private string LAST_SIGNALS_PAGE_KEY            { get { return Utility.CombineKey("LAST_SIGNALS_PAGE_KEY", ID.ToString()); } }
    private string WELCOME_BONUS_BANNER_FIRST_SHOWED{ get { return Utility.CombineKey("WELCOME_BONUS_BANNER_FIRST_SHOWED", ID.ToString()); } }

    public event Action<GameID>
                            CurrentGameChanged              = null;
    /// <summary>
    /// Returns null until a time has been stored for this player. The setter ignores null, so once
    /// ticks are written this property cannot clear them.
    /// </summary>
    public long?            WelcomeBonusBannerFirstShowedTicks
    {
        get
        {
            if (PlayerPrefsController.HasKey(WELCOME_BONUS_BANNER_FIRST_SHOWED))
                return PlayerPrefsController.GetLong(WELCOME_BONUS_BANNER_FIRST_SHOWED, 0);
            else
                return null;
        } 
        private set
        {
            if (value.HasValue)
                PlayerPrefsController.SetLong(WELCOME_BONUS_BANNER_FIRST_SHOWED, value.Value);
        }
    }

    /// <summary>
    /// Before any page has been saved the stored int defaults to 2, which is cast to a PageType
    /// value.
    /// </summary>
    public UISignals.PageType LastSignalsPage
    {
        get
        {
            return (UISignals.PageType)PlayerPrefsController.GetInt(LAST_SIGNALS_PAGE_KEY, 2);
        }
        set
        {
            PlayerPrefsController.SetInt(LAST_SIGNALS_PAGE_KEY, (int)value);            
        }
    }


    public  static  WebPlatform             WebPlatform                     { get; set; }
    public  static  string                  WebToken                        { get; set; }

    /// <summary>
    /// Skips the storage write when the value is unchanged; DoLogin reloads the field from the
    /// per-player key, so setting it before login writes under the ulong.MaxValue ID key.
    /// </summary>
    public  bool                            CasinoGameSelectWatched
    {
        get { return m_CasinoGameSelectWatched; }
        set
        {
            if (value == m_CasinoGameSelectWatched)
                return;

            PlayerPrefsController.SetInt(CASINO_GAME_SELECT_WATCHED_KEY, value ? 1 : 0);
            m_CasinoGameSelectWatched = value;
        }
    }

    public  bool                            OmahaAdvancedHelpWatched
    {
        get { return m_OmahaAdvancedHelpWatched; }
        set
        {
            if (value == m_OmahaAdvancedHelpWatched)
                return;

            PlayerPrefsController.SetInt(OMAHA_ADVANCED_HELP_WATCHED_KEY, value ? 1 : 0);
            m_OmahaAdvancedHelpWatched = value;
        }
    }

    public  GameID                          CurrentGame                     { get { return m_CurrentGame; } }
    /// <summary>
    /// Uses an inverted encoding: true is stored as 0 and false as 1. The getter returns true only
    /// when the key exists and holds 0, so a player with no stored key reads as false.
    /// </summary>
    public  bool                            HasPurchases
    {
        get
        {
            return PlayerPrefsController.HasKey(HAS_PURCHASES_KEY) && PlayerPrefsController.GetInt(HAS_PURCHASES_KEY, 0) == 0;
        }
        set
        {
            PlayerPrefsController.SetInt(HAS_PURCHASES_KEY, value ? 0 : 1);
        }
    }
    /// <summary>
    /// The value is stored as an invariant-culture string. When the key is missing, the default is
    /// the current time as a string; if parsing throws, the catch returns DateTime.Now, so the
    /// getter never throws.
    /// </summary>
    public  DateTime                        StartUpDate
    {
        get
        {
            try
            {
                return DateTime.Parse(PlayerPrefsController.GetString(STARUP_DATE_KEY, DateTime.Now.ToString()), CultureInfo.InvariantCulture);
            }
            catch
            {
                return DateTime.Now;
            }

        }
        private set
        {
            PlayerPrefsController.SetString(STARUP_DATE_KEY, value.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Static and device-wide. The default of 1 makes it true until something stores 0.
    /// </summary>
    public  static  bool                    AutoLogin
    {
        get
        {
            return 1 == PlayerPrefsController.GetInt(AUTOLOGIN_KEY, 1);
        }
        set
        {
            PlayerPrefsController.SetInt(AUTOLOGIN_KEY, (value ? 1 : 0));
        }
    }
    public  PushTokenType                   PushTokenType                   { get { return m_PushTokenType; } set { m_PushTokenType = value; } }
    /// <summary>
    /// Writes to MutualPlayerPrefs only when the value changes, but always updates the field.
    /// </summary>
    public  bool                            UseBonus
    {
        get
        {
            return m_UseBonus;
        }
        set
        {
            if (m_UseBonus != value)
                MutualPlayerPrefs.SetUseBonus(value ? 1 : 0);
            m_UseBonus = value;
        }
    }
    /// <summary>
    /// Stores the enum name as text; the constructor parses that text back with Enum.Parse.
    /// </summary>
    public  AccountType                     LoginType
    {
        get { return m_Type; }
        private set
        {
            MutualPlayerPrefs.SetLoginType(value.ToString());
            m_Type = value;
        }
    }
    public  List<GameInfo>                  Games                           { get; private set; }
    public  PlayerInfo                      Info
    {
        get;
        set;
    }
    public  double                          MaxLotteryWin                   { get; set; }
    /// <summary>
    /// ulong.MaxValue is the value used when no player is logged in; the per-player keys and
    /// GetMaxQuestID build their names from this.
    /// </summary>
    public  ulong                           ID                              { get { return (Info != null) ? Info.ID : ulong.MaxValue; } }
    public  MarathonInfo                    MarathonInfo                    { get; set; }
    public  string                          Login
    {
        get
        {
            return m_Login;
        }
        set
        {
            MutualPlayerPrefs.SetLogin(value);
            m_Login = value;
        }
    }
    /// <summary>
    /// Read from MutualPlayerPrefs on every access and never cached; an empty string comes back
    /// when nothing is stored.
    /// </summary>
    public  string                          Password                        { get { return MutualPlayerPrefs.GetPassword(string.Empty); } }
    public  int                             LoginCounter
    {
        get { return m_LoginCounter; }
        private set
        {
            PlayerPrefsController.SetInt(LOGIN_COUNTER_KEY, value);
            m_LoginCounter = value;
        }
    }
    public  int                             LoginCounterAfter10Lvl
    {
        get { return m_LoginCounterAfter10Lvl; }
        private set
        {
            PlayerPrefsController.SetInt(LEVEL10_LOGIN_COUNT, value);
            m_LoginCounterAfter10Lvl = value;
        }
    }
    /// <summary>
    /// The private setter is reached only through SetAuthData and DoLogin. Any non-empty token also
    /// makes MutualPlayerPrefs drop its first-launch-with-old-prefs marker.
    /// </summary>
    public  string                          AuthToken
    {
        get
        {
            return m_AuthToken;
        }

        private set
        {
            MutualPlayerPrefs.SetAuthToken(value);
            m_AuthToken = value;
            if (!string.IsNullOrEmpty(value))
                MutualPlayerPrefs.DeleteFirstLaunchWithOldPrefs();
        }
    }
    /// <summary>
    /// The lookup runs in order: cached field, then the device-specific prefs key with the shared
    /// magic as its default, then a fresh GenerateMagic. The result is assigned through the setter,
    /// so it is stored and later calls return the cached field.
    /// </summary>
    public  string                          Magic
    {
        get
        {
            if (string.IsNullOrEmpty(m_Magic))
            {
                string sharedMagic = string.Empty;
                TryGetSharedMagic(ref sharedMagic);
                LL("shared magic found: " + !string.IsNullOrEmpty(sharedMagic));

                // The shared value only acts as the default, so a magic already stored locally
                // takes priority over one from another app.
                string magic = PlayerPrefsController.GetString(MagicNumberPrefsKey, sharedMagic);
                LL("prefs magic found: " + !string.IsNullOrEmpty(magic));

                if (string.IsNullOrEmpty(magic))
                {
                    magic = GenerateMagic();
                }
                Magic = magic;
            }
            return m_Magic;
        }
        private set
        {
            if (m_Magic != value)
                PlayerPrefsController.SetString(MagicNumberPrefsKey, value);

            m_Magic = value;
        }
    }
    /// <summary>
    /// A missing or unparsable stored string gives ulong.MaxValue, so the first DoLogin on a device
    /// sees a different ID and sends device tracking info.
    /// </summary>
    public  static  ulong                   LastUID
    {
        get
        {
            if (!m_LastUID.HasValue)
            {
                ulong  lastUID = 0;
                m_LastUID = (ulong.TryParse(PlayerPrefsController.GetString(LAST_UID_KEY, string.Empty), out lastUID)) ? lastUID : ulong.MaxValue;
            }
            return m_LastUID.Value;
        }
        private set
        {
            // The HasValue check forces a write the first time, even though the comparison already
            // treats null as different.
            if (m_LastUID != value || !m_LastUID.HasValue)
                PlayerPrefsController.SetString(LAST_UID_KEY, value.ToString());
            m_LastUID = value;
        }
    }
    /// <summary>
    /// The getter also requires an available SpeechManager, while the setter stores only the user's
    /// choice; the property can read false even after it was set to true.
    /// </summary>
    public  bool                            EnableSpeechKit
    {
        get { return (SpeechManager.instance != null && SpeechManager.instance.IsAvailable()) && m_EnableSpeechKit; }
        set
        {
            if (m_EnableSpeechKit != value)
                MutualPlayerPrefs.SetVREnabled(value ? 1 : 0);
            m_EnableSpeechKit = value;
        }
    }
    /// <summary>
    /// When multiview is unsupported, the setter neither stores nor logs anything. Whenever the
    /// resulting state is off, it still unlocks MultiviewManager if one exists.
    /// </summary>
    public  bool                            EnableMultiview
    {
        get { return AppConfig.SUPPORT_MULTIVIEW && m_EnableMultiview; }
        set
        {
            if (AppConfig.SUPPORT_MULTIVIEW)
            {
                m_EnableMultiview = value;
                MutualPlayerPrefs.SetEnableMultiview(value ? 1 : 0);
                StatisticManager.LogMultiViewStatus(m_EnableMultiview);
            }
            if (!m_EnableMultiview && MultiviewManager.Instance.IsNotNULL())
            {
                MultiviewManager.Instance.Locked = false;
            }
        }
    }
    public  bool                            EnableFriendsOnlineStatuses
    {
        get { return m_EnableFriendsOnlineStatuses; }
        set
        {
            MutualPlayerPrefs.SetEnableFriendsOnlineStatuses(value ? 1 : 0);
            m_EnableFriendsOnlineStatuses = value;
        }
    }
    /// <summary>
    /// This setter and the ones below write to storage on every assignment, even when the value
    /// does not change.
    /// </summary>
    public  bool                            EnableBlockChat
                                            {
        get { return m_EnableBlockChat; }
        set
        {
            PlayerPrefsController.SetInt(ENABLE_BLOCK_CHAT_KEY, value ? 1 : 0);
            m_EnableBlockChat = value;
        }
    }
    public  bool                            EnableVibration
    {
        // Reads false on devices without vibration support, whatever the stored preference is.
        get { return SystemInfo.supportsVibration && m_EnableVibration; }
        set
        {
            MutualPlayerPrefs.SetEnableVibration(value ? 1 : 0);
            m_EnableVibration = value;
        }
    }
    public  bool                            EnableGifts
    {
        get { return m_EnableGifts; }
        set
        {
            MutualPlayerPrefs.SetEnableGifts(value ? 1 : 0);
            m_EnableGifts = value;
        }
    }
    public  bool                            DeclineFriendsRequests
    {
        get { return m_DeclineFriendsRequests; }
        set
        {
            PlayerPrefsController.SetInt(DECLINE_FRIENDS_REQUESTS, value ? 1 : 0);
            m_DeclineFriendsRequests = value; 
        }
    }
    public  ABTest                          ABTest                          { get { return m_ABTest; }  set { m_ABTest = value; } }
    public  EnableNotificaitonInfo          EnableNotificaitonInfo          { get { return m_EnableNotificationInfo; } }
    public  SocialLoginRewardInfo           SocialLoginRewardInfo          { get { return m_SocialLoginRewardInfo; } }
    public  double                          LotteryPrize                    { get; set; }
    public  long                            FBBonus                         { get; private set; }
    public  bool                            HasFbRegBonus                   { get; private set; }
    public  ServerEventType                 LastOpenedNewsFeedCategory      { get; set; }

    /// <summary>
    /// Unity's overloaded null check treats a destroyed component as null, so after DoLogout
    /// destroys the holder this getter creates a new one. DontDestroyOnLoad keeps it across scene
    /// changes.
    /// </summary>
    public  UINodeObserver                  DialogHolder
    {
        get
        {
            if (m_DialogHolder == null)
            {
                GameObject i_go = new GameObject("DialogHolder");
                UnityEngine.Object.DontDestroyOnLoad(i_go);
                m_DialogHolder  = i_go.AddComponent<UINodeObserver>();
            }
            return m_DialogHolder;
        }
    }
    public  AccountStatus                   Status
    {
        get
        {
            return m_Status;
        }

        set
        {
            m_Status = value;
        }
    }

    /// <summary>
    /// Keyed by the device identifier rather than the player ID, so every account on this device
    /// shares one magic value.
    /// </summary>
    private string          MagicNumberPrefsKey     { get { return string.Format("MAGIC_NUMBER_FOR_LOGIN_{0}", SystemInfo.deviceUniqueIdentifier); } }
    public  bool            RaiseTutorialSeen       { get { return m_RaiseTutorialSeen; } set { PlayerPrefsController.SetInt(RAISE_TUTORIAL_SEEN_KEY, 1); m_RaiseTutorialSeen = value; } }
    public  bool            ProLongAnimationSeen       { get { return m_ProLongAnimationSeen; } set { PlayerPrefsController.SetInt(PRO_LONG_ANIMATION_SEEN_KEY, 1); m_ProLongAnimationSeen = value; } }

    /// <summary>
    /// Aggregator used by GenerateMagic. It appends one byte as two lower-case hex digits, for
    /// example 10 becomes "0a" and 255 becomes "ff".
    /// </summary>
    private static Func<string, byte, string> m_AppendHexByte = (_Current, _T) => _Current + Convert.ToString(_T, 16).PadLeft(2, '0');

    // Приватный конструктор
    private Account()
    {
        // The handlers below do nothing while Info is null, so events that arrive before DoLogin
        // or after DoLogout are ignored.
        EventSink.StatsUpdated          += new StatsUpdatedEventHandler(EventSink_StatsUpdated);
        EventSink.ProfileUpdate         += new ProfileUpdateEventHandler(EventSink_ProfileUpdate);
        EventSink.ExperienceUpdated     += new ExperienceUpdatedEventHandler(EventSink_ExperienceUpdated);
        EventSink.BalanceUpdate         += new BalanceUpdateEventHandler(EventSink_BalanceUpdate);
        EventSink.LevelEarned           += new LevelEarnedEventHandler(EventSink_LevelEarned);

        // Shared data is used only if all four checks pass. The &= operator still calls every Try
        // method even after an earlier check has failed, so both providers are always queried.
        bool useSharedData = true;
        AccountType type = m_Type;
        string token = string.Empty;

        useSharedData &= TryGetSharedLoginType(ref type);
        LL("useSharedData1: " + useSharedData);
        useSharedData &= RemoteConfig.AvaibleLoginTypes.Contains(type);
        LL("useSharedData2: " + useSharedData);
        useSharedData &= TryGetSharedAuthToken(ref token);
        LL("useSharedData3: " + useSharedData);
        useSharedData &= !string.IsNullOrEmpty(token);
        LL("useSharedData4: " + useSharedData);
        LL("useSharedData final: " + useSharedData);
        try
        {
            // The shared type, if valid, is passed as the fallback to the stored type, otherwise
            // Guest. Enum.Parse throws ArgumentException for a name that is not an AccountType
            // member, and that resets the type to Guest.
            m_Type = (AccountType)Enum.Parse(typeof(AccountType), MutualPlayerPrefs.GetLoginType((useSharedData ? type : m_Type).ToString()));
        }
        catch (ArgumentException e)
        {
            Print.Log(e);
            m_Type = AccountType.Guest;
            useSharedData = false;
        }
        // A type that RemoteConfig does not currently allow also falls back to Guest, and the
        // shared token is then dropped as well.
        if (!RemoteConfig.AvaibleLoginTypes.Contains(m_Type))
        {
            Print.LogError("Incompatible login type: " + m_Type);
            m_Type = AccountType.Guest;
            useSharedData = false;
        }
        LL("m_Type final: " + m_Type);
        LL("useSharedData for token: " + useSharedData);
        // SetAuthData runs both values back through their setters, so the resolved token and type
        // are persisted before any login request is made.
        m_AuthToken = MutualPlayerPrefs.GetAuthToken(useSharedData ? token : string.Empty);
        SetAuthData(m_AuthToken, m_Type);
        LL("m_AuthToken set: " + !string.IsNullOrEmpty(m_AuthToken));
        m_Login = MutualPlayerPrefs.GetLogin(string.Empty);
    }

    private  void                       EventSink_StatsUpdated          (StatsUpdatedEventArgs _Args)
    {
        if (Info != null)
            Info.UpdateStats(_Args.Stats);
    }
    private  void                       EventSink_BalanceUpdate         (BalanceUpdateEventsArgs _Args)
    {
        if (Info != null)
        {
            Info.Amount     = _Args.Amount;
            Info.RealAmount = _Args.FreeAmount;
        }
    }
    private  void                       EventSink_ExperienceUpdated     (ExperienceUpdatedEventArgs _Args)
    {
        if (Info != null)
            Info.Progress = _Args.Progress;
    }
    private  void                       EventSink_ProfileUpdate         (ProfileUpdateEventsArgs _Args)
    {
        // Applies only to the player's own profile. CopyFrom may overwrite IsLocate, so a true
        // flag is restored when the copied profile has an empty Location.
        if (Info != null && _Args.Profile.ID == Info.ID)
        {
            Print.Log("EventSink_ProfileUpdate");
            bool isLocate = Info.IsLocate;
            Info.CopyFrom(_Args.Profile);
            if (isLocate && string.IsNullOrEmpty(Info.Location))
                Info.IsLocate = true;
        }
    }
    private  void                       EventSink_LevelEarned           (LevelEarnedEventArgs _Args)
    {
        if (Info == null)
            return;
        
        Info.Level = _Args.Level;
        Quareno.AnalyticsManager.TrackLevelGained(_Args.Level);
    }

    /// <summary>
    /// Sums the free balance and the player's stake at every given non-null, non-tournament table.
    /// Example: RealAmount 1000, tables holding 200 and 50, plus a tournament table, gives 1250.
    /// Returns 0 before login.
    /// </summary>
    public  double                      GetAmount                       (params Table[] _Tables)
    {
        if (Info == null)
            return 0;
        double amount               = Info.RealAmount;
        if (_Tables != null)
        {
            foreach (Table i_table in _Tables)
            {
                if (i_table.IsNULL() || i_table.IsTournament)
                    continue;
                amount              += i_table.GetPlayerAmount(Info);
            }
        }
        return amount;
    }
    /// <summary>
    /// Switching to a game outside AppConfig.GAMES_ID calls _Failed at once. If the game is already
    /// current, only _Success runs. Otherwise, open tables of another game must be left first;
    /// after the user confirms, the method calls itself again, finds no tables, then stores the new
    /// game, raises CurrentGameChanged and calls _Success.
    /// </summary>
    public  void                        TryChangeCurrentGame            (GameID _GameID, Action<GameID> _Success = null, Action _Failed = null, LockCounter _Lock = null, bool _Confirm = true)
    {
        if (!AppConfig.GAMES_ID.Contains(_GameID))
        {
            if (_Failed != null)
                _Failed();
            return;
        }
        if (_GameID != m_CurrentGame)
        {
            List<Table> tables          = new List<Table>();
            foreach (MultiviewSlot i_slot in Enum.GetValues(typeof(MultiviewSlot)))
            {
                if (i_slot == MultiviewSlot.ALL)
                    continue;
                Table table             = MultiviewManager.Instance.GetViewInSlot(i_slot) as Table;
                // Temporal and tutorial tables never block a switch, and tables whose session has
                // no table are skipped.
                if (table.IsNULL() || table.IsTemporal || table.IsTutorial)
                    continue;
                if (table.Session.Table != null && table.Session.Table.GameID != _GameID)
                {
                    tables.Add(table);
                }
            }
            if (tables.Count > 0)
            {
                // The lock is held only while the leave dialog is open and is released before the
                // callback branches.
                if (_Lock != null)
                    _Lock.SetLock(true);
                Table tab               = tables[0];
                // Only the first table asks for confirmation, using the plural text key when
                // several tables will close. After a confirm, the others quit without a prompt and
                // the method retries; a decline calls _Failed.
                tab.QuitToMenu(false, _Confirm, null, (tables.Count > 1 ? tables[0].DialogLeaveTablesChangeGameTextKey : tables[0].DialogLeaveTableChangeGameTextKey), i_Confirmed =>
                {
                    if (_Lock != null)
                        _Lock.SetLock(false);
                    if (i_Confirmed)
                    {
                        for (int i = 1; i < tables.Count; ++i)
                            tables[i].QuitToMenu(false, false, null, null, null, null, true);
                        TryChangeCurrentGame(_GameID, _Success, _Failed, _Lock, _Confirm);
                    }
                    else
                    {
                        if (_Failed != null)
                            _Failed();
                    }
                }, (tables.Count > 1 ? MultiviewSlot.ALL : (MultiviewSlot?)null), true);
                return;
            }
            StatisticManager.LogGameSwitched(m_CurrentGame, _GameID);
            PlayerPrefsController.SetInt(CURRENT_GAME_KEY, (int)_GameID);
            m_CurrentGame               = _GameID;
            if (CurrentGameChanged != null)
                CurrentGameChanged(_GameID);
        }
        if (_Success != null)
            _Success(_GameID);
    }
    /// <summary>
    /// Runs the same four checks as the constructor, but changes nothing unless all pass; on
    /// success it turns AutoLogin on and persists the shared token and type.
    /// </summary>
    public  void                        TryToUseSharedLoginData         ()
    {
        bool    useSharedData       = true;
        AccountType type            = m_Type;
        string token                = string.Empty;

        useSharedData               &= TryGetSharedLoginType(ref type);
        LL("useSharedData1: " + useSharedData);
        useSharedData               &= RemoteConfig.AvaibleLoginTypes.Contains(type);
        LL("useSharedData2: " + useSharedData);
        useSharedData               &= TryGetSharedAuthToken(ref token);
        LL("useSharedData3: " + useSharedData);
        useSharedData               &= !string.IsNullOrEmpty(token);
        LL("useSharedData4: " + useSharedData);

        if (useSharedData)
        {
            AutoLogin               = true;
            SetAuthData(token, type);
        }
    }
    public  void                        SetAuthData                     (string _Token, AccountType _Type)
    {
        AuthToken                   = _Token;
        LoginType                   = _Type;
    }
    /// <summary>
    /// Order matters here. Info must be set before the per-player keys are read and before
    /// UpdatePersonalArguments, which dereferences Info.Level; the managers are initialized from
    /// the response before the remote notification, social and first-login steps run.
    /// </summary>
    public  void                        DoLogin                         (ResponseArgs _Response)
    {
        Print.Log(string.Format("Logged player with ID={0} to server ID={1}", _Response.Player.ID, _Response.ServerID));
        // Device tracking info is sent only when a different player logs in than last time,
        // including the first login, where LastUID is still ulong.MaxValue.
        if (LastUID != _Response.Player.ID)
        {
            GameManager.instance.SendDeviceTrackInfo();
        }
        LastUID                     = _Response.Player.ID;
        
        if (!string.IsNullOrEmpty(AppConfig.HOCKEY_APP_ID))
            HockeyAppWrapper.SetUserID(LastUID.ToString());

        Info                        = _Response.Player;
        LotteryPrize                = _Response.Lottery;
        FBBonus                     = _Response.FBBonus;
        HasFbRegBonus               = _Response.HasFbRegBonus;
        AuthToken                   = _Response.AuthToken;
        Games                       = _Response.Games;
        LastUID                     = _Response.Player.ID;
        MaxLotteryWin               = _Response.MaxLotteryWin;
        MarathonInfo                = _Response.MarathonInfo;

        ABTest                      = _Response.ABTest;
        LastOpenedNewsFeedCategory  = ServerEventType.None;
        // These reads use the per-player keys, which now use the new ID. A stored game that is no
        // longer in AppConfig.GAMES_ID is replaced by the default game.
        m_CurrentGame               = (GameID)PlayerPrefsController.GetInt(CURRENT_GAME_KEY, (int)AppConfig.DEFAULT_GAME_ID);
        m_CasinoGameSelectWatched   = PlayerPrefsController.GetInt(CASINO_GAME_SELECT_WATCHED_KEY, 0) == 1;
        m_OmahaAdvancedHelpWatched  = PlayerPrefsController.GetInt(OMAHA_ADVANCED_HELP_WATCHED_KEY, 0) == 1;
        if (!AppConfig.GAMES_ID.Contains(m_CurrentGame))
            m_CurrentGame           = AppConfig.DEFAULT_GAME_ID;
        GameSettings.Init(_Response);
        DeskCategoriesGroup.Init
        (
                _Response.RouletteCategories, 
                _Response.BlackjackCategories, 
                _Response.PokerCategories, 
                _Response.PokerProCategories, 
                _Response.BaccaratCategories,
                _Response.OmahaCategories,
                _Response.ThreeCardPokerCategories,                
                _Response.SBPokerCategories,
                _Response.SlotsCategories
        );
        EventManager.Instance.Initialize(true);
        VipManager.instance.Init(Info);

        AdvertisingManager.Instance.ClearAds();

        FriendListProviderSocialManager socialManager = SocialManager.Instance as FriendListProviderSocialManager;
        if (socialManager != null)
        {
            socialManager.LoadInvitedFriendsCache();
        }

        ShopManager.instance        .Init(_Response.ShopGroups, _Response.SellCoeff);
        CollectionManager.Instance  .Init(_Response.Collections);
        AchievementManager.Instance .Init(_Response.AchievementGroups);
        CupManager.instance         .Init(_Response.Cups, _Response.Pedestals);
        TournamentManager.Instance  .Init(_Response.SitnGoTournamentCategories, _Response.ShootoutTournamentDeskTypes, _Response.PartyCategories, _Response.BoostCategories, _Response.MTTCategories, _Response.PartiesData, _Response.WeeklyTournaments, _Response.RouletteSitNGoTournaments, _Response.PartiesInfo, _Response.BoostTournaments, _Response.MTTTournaments, _Response.MTTData);
        GameManager.instance        .CreateConnector();
        FriendManager.instance      .Initialize();
        PaymentManager.CreateInstance();
        PaymentManager.Instance     .SetupBonuses(_Response.PurchaseBonus, _Response.MarathonBonus);
        RemoteConfig.Load();

        if (m_EnableNotificationInfo.CanRequestTokenAfterLogin)
            RemoteNotificationManager.StartRemoteNotifications();

        if (_Response.SocialLinked)
            OnSocialLinked(_Response);
        if (_Response.FirstLogin)
            OnFirstLogin(_Response);

        ExternalApp.ShareLoginData(null);
        AutoLogin                   = true;
        // The key is per player and defaults to 1, so this block runs once per player on this
        // device. It records the start-up date and shows the play-now tutorial only for players at
        // level 3 or below.
        if (PlayerPrefsController.GetInt(FIRST_LOGIN_KEY, 1) == 1)
        {
            StartUpDate             = DateTime.Now;
            PlayerPrefsController.SetInt(FIRST_LOGIN_KEY, 0);
            UIPlayNowTutorial.NeedToShow    = (Info.Level <= 3);
        }

        if (!RemoteConfig.MATDisabled && Info != null)
            MobileAppTracker.login(Info.ID);

        StatisticManager.LogTimeDiff();
        StatisticManager.LogDiffData();
        StatisticManager.LogMultiViewStatus(EnableMultiview);
        StatisticManager.LogConnectionStart();
        OffersManager.SetUserID(ID);

        UpdatePersonalArguments();
        DailyQuestManager.Instance.Init(_Response.Quests, _Response.QuestsTimeout);
        UIMultiviewTutorial.Restore();
        // Until the pro animation has been seen, picks the first pro poker category, in
        // GetCategories order, whose minimum balance the player meets. Example: balance 5000 and
        // pro minimums 10000 then 2000 selects the 2000 category.
        if (!ProLongAnimationSeen)
        {
            var amount = Info != null ? (long)Info.RealAmount : 0;
            foreach (PokerCategory category in DeskCategoriesGroup.Poker.GetCategories().Cast<PokerCategory>())
            {
                if (category.IsPro && category.MinBalance <= amount)
                {
                    DeskCategoriesGroup.Poker.Current = category;
                    break;
                }
            }
        }

        StickersManager.Init(_Response.VipLevels);

        SocialLoginRewardInfo.Init();

        NewsFeed.NewsFeedCategoryManager.Instance.Init();

        MetricsManager.LogMetric(MetricsEventType.LOGIN, new Dictionary<string, object>
        {
            { "uid", LastUID.ToString() }
        });
        
        Quareno.AnalyticsManager.TrackLogin();
        if (GameManager.IsFirstLaunch)
        {
            Quareno.AnalyticsManager.TrackInstall();            
        }

        Print.Log("Account: " + Info);
    }
    /// <summary>
    /// Tears down the managers roughly in reverse of DoLogin and destroys the dialog holder and the
    /// connector. After this, Info is null, so ID goes back to ulong.MaxValue.
    /// </summary>
    public  void                        DoLogout                        (bool _Quit = false, string _Reason = null)
    {
        Print.Log("Logout player with ID=" + ID);
        StatisticManager.LogConnectionStop();
        EventManager.Instance.ClearEventQueue();
        if (m_DialogHolder != null)
            UnityEngine.Object.DestroyImmediate(m_DialogHolder.gameObject);

        RemoteNotificationManager.StopRemoteNotifications();
        if (FriendManager.instance != null)
            FriendManager.instance.Unitialize();
        PaymentManager.DestroyInstance();
        if (OffersManager.instance != null)
            OffersManager.instance.Uninitialize();
        if (ComplaintManager.instance != null)
            ComplaintManager.instance.Uninitialize();
        if (CollectionManager.Instance != null)
            CollectionManager.Instance.Uninitialize();
        VipManager.instance.Uninitialize();
        if (TournamentManager.Instance != null)
            TournamentManager.Instance.Unitialize();
        MultiviewManager.Instance.Locked = false;
        GameSettings.Unitialize();

        if (WorkerManager.Instance.WorkStartedOrStarting && _Reason != "TIMEOUT_REASON")
        {
        }
        // Roulette and Facebook accounts lose their pending FB bonus on logout; Guest keeps the
        // value.
        switch (LoginType)
        {
            case AccountType.Guest:
                break;
            case AccountType.Roulette:
            case AccountType.Facebook:
                {
                    FBBonus                     = 0;
                } break;
        }
        if (Connector.Instance != null)
            UnityEngine.Object.DestroyImmediate(Connector.Instance.gameObject);

        Info                                = null;
        ABTest                              = ABTest.Default;

        // Setting LastUID to 0 on quit means the next DoLogin, unless the player ID is 0, sees a
        // different player and sends device tracking info again.
        if (_Quit)
        {
            LastUID                         = 0;
        }
    }
    /// <summary>
    /// Returns null before login rather than an empty sequence. The result is lazy and sorted
    /// descending by _Order, so it reflects Games when it is enumerated.
    /// </summary>
    public  IEnumerable<GameInfo>       GetGames                        (Func<GameInfo, bool> _Select, Func<GameInfo, long> _Order)
    {
        if (Games == null)
            return null;
        IEnumerable<GameInfo> enumerable    = (_Select != null) ? Games.Where(_Select) : Games;
        return (_Order  != null) ? enumerable.OrderByDescending(_Order) : enumerable;
    }
    public  bool                        IsGameEnabled                   (GameID _ID, bool _AsApp)
    {
        // Returns the enabled state of the first game with a matching ID, or false when none
        // matches.
        foreach (GameInfo i_game in Games)
        {
            if (i_game.ID == _ID)
            {
                return i_game.IsEnabled(_AsApp);
            }
        }
        return false;
    }
    public  string                      GetTitleByGameID                (GameID _ID)
    {
        GameInfo game                       = GetInfoByGameID(_ID);
        return (game != null) ? game.Title : string.Empty;
    }
    public  string                      GetNameByGameID                 (GameID _ID)
    {
        GameInfo game                       = GetInfoByGameID(_ID);
        // Falls back to the enum's own name when the server sent no entry for this ID.
        return (game != null) ? game.Name : _ID.GetName();
    }
    public  GameInfo                    GetInfoByGameID                 (GameID _ID)
    {
        foreach (GameInfo i_game in Games)
        {
            if (i_game.ID == _ID)
                return i_game;
        }
        return null;
    }
    public  GameInfo                    GetInfoByGameName               (string _Name)
    {
        // The comparison ignores case through invariant lower-casing, so "Poker" and "poker" match
        // the same entry.
        foreach (GameInfo i_game in Games)
        {
            if (i_game.Name.ToLowerInvariant() == _Name.ToLowerInvariant())
                return i_game;
        }
        return null;
    }
    
    public  ulong                       GetMaxQuestID                   (GameID _GameID)
    {
        // The key combines the game name with the player ID, so each player keeps a separate
        // maximum per game, and 0 is returned when nothing is stored.
        return (ulong)PlayerPrefsController.GetLong(string.Format("CASINO_MAX_QUEST_ID_{0}_{1}", (_GameID.GetName()), ID), 0);
    }
    public  void                        SetMaxQuestID                   (GameID _GameID, ulong _QuestID)
    {
        PlayerPrefsController.SetLong(string.Format("CASINO_MAX_QUEST_ID_{0}_{1}", (_GameID.GetName()), ID), (long)_QuestID);
    }
    /// <summary>
    /// Only the first call stores a time, so the stored value keeps the moment the banner was first
    /// shown.
    /// </summary>
    public  void                        UpdateShowWelcomeBannerTimeIfNeeded()
    {
        if (!WelcomeBonusBannerFirstShowedTicks.HasValue)
            WelcomeBonusBannerFirstShowedTicks = DateTime.Now.Ticks;
    }

    #region Private
    /// <summary>
    /// Each counter stops at int.MaxValue instead of overflowing. The level-10 counter grows only
    /// once a logged-in player has reached level 10.
    /// </summary>
    public  void                        IncreaseLoginCounter()
    {
        if (m_LoginCounter < int.MaxValue)
            LoginCounter                = m_LoginCounter + 1;
        if (Info != null && Info.Level >= 10 && m_LoginCounterAfter10Lvl < int.MaxValue)
            LoginCounterAfter10Lvl      = m_LoginCounterAfter10Lvl + 1;

        m_SocialLoginRewardInfo.IncreaseLoginCounter();
    }
    private void                        LL(string _L)
    {
        Print.Log("[LL] " + _L);
    }
    /// <summary>
    /// Returns true whenever the provider call does not throw, even if the token is empty; callers
    /// check for an empty token separately.
    /// </summary>
    private bool                        TryGetSharedAuthToken(ref string _Token)
    {
        LL("TryGetSharedAuthToken");
        try
        {
            // Collects the URI of every configured content provider so the helper can search all
            // of them.
            string[] uriParts           = new string[AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length];
            for (int i = 0; i < AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length; ++i)
                uriParts[i]             = AppConfig.AVAILABLE_CONTENT_PROVIDERS[i].Uri;
            _Token                      = HWUtils.getLastLoginToken(uriParts);
            return true;
        }
        catch (Exception ex)
        {
            Print.Log("TryGetSharedAuthToken exception: " + ex.Message);
        }
        LL("try failed");
        return false;
    }
    private bool                        TryGetSharedLoginType(ref AccountType _AccountType)
    {
        LL("TryGetSharedLoginType");
        try
        {
            string[] uriParts           = new string[AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length];
            for (int i = 0; i < AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length; ++i)
                uriParts[i]             = AppConfig.AVAILABLE_CONTENT_PROVIDERS[i].Uri;
            // Lower-casing makes the match case-insensitive. "normal" maps to Roulette, and
            // "facebook" is accepted only when Facebook support is on; any other text, or Facebook
            // while unsupported, returns false.
            switch (HWUtils.getLastLoginType(uriParts).ToLowerInvariant())
            {
                case "facebook":
                {
                    if (AppConfig.SUPPORT_FACEBOOK)
                    {
                        _AccountType    = AccountType.Facebook;
                        return true;
                    }
                } break;
                case "guest":
                {
                    _AccountType        = AccountType.Guest;
                        return true;
                }
                case "normal":
                {
                    _AccountType        = AccountType.Roulette;
                    return true;
                }
                case "odnoklassniki":
                {
                    _AccountType        = AccountType.Odnoklassniki;
                    return true;
                }
            }
        } 
        catch (Exception ex)
        {
            Print.Log("GetSharedLoginType exception: " + ex.Message);
        }
        LL("try failed");
        return false;
    }
    /// <summary>
    /// On an exception _Magic keeps the value the caller passed in, which the Magic getter sets to
    /// an empty string.
    /// </summary>
    private void                        TryGetSharedMagic               (ref string _Magic)
    {
        LL("TryGetSharedMagic");

        try
        {
            string[] uriParts           = new string[AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length];
            for (int i                  = 0; i < AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length; ++i)
                uriParts[i]             = AppConfig.AVAILABLE_CONTENT_PROVIDERS[i].Uri;
            _Magic                      = HWUtils.getLastMagic(uriParts);

        }
        catch (Exception ex)
        {
            Print.Log("TryGetSharedAuthToken exception: " + ex.Message);
        }
        LL("try failed");
    }

    private void                        OnSocialLinked                  (ResponseArgs _Response)
    {
        // Forwards the response only when the active social manager handles the same account type
        // as this login.
        if (SocialManager.Instance.AccountType == LoginType)
            SocialManager.Instance.OnCreateAccount(_Response);
    }

    private void                        OnFirstLogin                    (ResponseArgs _Response)
    {
        Print.Log("First login for user.");
        Quareno.AnalyticsManager.TrackUserCreated();
    }

    /// <summary>
    /// Each preference is read with the current field as its default, so a key that was never
    /// stored keeps the in-memory value. It must run after Info is set, because several reads use
    /// Info.Level.
    /// </summary>
    void                                UpdatePersonalArguments         ()
    {
        // The raise tutorial counts as seen once its key exists or the player is above level 3.
        m_RaiseTutorialSeen = (PlayerPrefsController.HasKey(RAISE_TUTORIAL_SEEN_KEY) || Info.Level > 3);
        m_ProLongAnimationSeen = PlayerPrefsController.HasKey(PRO_LONG_ANIMATION_SEEN_KEY);
        m_LoginCounter      = PlayerPrefsController.GetInt(LOGIN_COUNTER_KEY,       m_LoginCounter);
        m_LoginCounterAfter10Lvl = PlayerPrefsController.GetInt(LEVEL10_LOGIN_COUNT,       m_LoginCounterAfter10Lvl);

        m_EnableSpeechKit   = MutualPlayerPrefs.GetVREnabled(m_EnableSpeechKit ? 1 : 0) == 1;
        // Multiview stays off below the level required by RemoteConfig, whatever the stored choice
        // is.
        m_EnableMultiview   = MutualPlayerPrefs.GetEnableMultiview(AppConfig.MULTIVIEW_DEFAULT_STATE ? 1 : 0) == 1 && Info != null && Info.Level >= RemoteConfig.MultiscreenLevelRestriction;
        m_EnableFriendsOnlineStatuses = MutualPlayerPrefs.GetEnableFriendsOnlineStatuses(m_EnableFriendsOnlineStatuses ? 1 : 0) == 1;
        m_EnableGifts       = MutualPlayerPrefs.GetEnableGifts(m_EnableGifts ? 1 : 0) == 1;
        m_EnableVibration   = MutualPlayerPrefs.GetEnableVibration(m_EnableVibration ? 1 : 0) == 1;
        m_EnableBlockChat   = PlayerPrefsController.GetInt(ENABLE_BLOCK_CHAT_KEY, (m_EnableBlockChat ? 1 : 0)) == 1;
        m_UseBonus          = MutualPlayerPrefs.GetUseBonus(m_UseBonus ? 1 : 0) == 1;
        // Unlike the flags above, this per-player flag always defaults to false rather than the
        // current field.
        m_DeclineFriendsRequests = PlayerPrefsController.GetInt(DECLINE_FRIENDS_REQUESTS,       0) == 1;

        m_EnableNotificationInfo    .Init();
    }
    /// <summary>
    /// Builds 16 random hex characters, appends them to the device identifier, hashes the result
    /// with SHA-1 and formats the 20 hash bytes as "U_" followed by 40 hex digits.
    /// </summary>
    private string                      GenerateMagic                   ()
    {
        StringBuilder stringBuilder = new StringBuilder();
        const string symbols        = "0123456789abcdef";
        byte[] randomBytes          = new byte[16];
        RandomNumberGenerator.Create().GetBytes(randomBytes);
        for (int i = 0; i < 16; ++i)
        {
            // Because 256 is a multiple of 16, the modulo maps every byte to a hex digit with
            // equal odds; for example byte 171 gives 171 % 16 = 11, which is 'b'.
            stringBuilder.Append(symbols[randomBytes[i] % symbols.Length]);
        }
        string rand                 = stringBuilder.ToString();
        var    seed                 = SystemInfo.deviceUniqueIdentifier + rand;
        SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
        byte[] hash                 = sha1.ComputeHash(Encoding.Default.GetBytes(seed));
        string magic                = hash.Aggregate("U_", m_AppendHexByte);


        Print.Log("Generated magic number");

        return magic;
    }
    #endregion

}
