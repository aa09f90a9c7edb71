/*
 * Tracks whether VIP mode and the VIP skin are in effect for the player and raises events when
 * either effective value changes. Both flags are stored in player prefs. VIP also needs app
 * support and a current game in the allowed list, and the skin needs VIP. State changes go through
 * InvokeOnChanges, which compares the effective values before and after.
 */
using System;
using System.Collections.Generic;

public class VipManager
{
    private static VipManager m_instance;
    private const string IS_VIP_SKIN_ENABLED_KEY = "ENABLE_VIP_SKIN_KEY";
    private const string IS_VIP_ENABLED_KEY = "ENABLE_VIP_KEY";
    
    private ulong m_PlayerID;
    
    private bool m_VipSkinEnabled;
    private bool m_VipEnabled;
    private GameID m_CurrentGame;

    private readonly List<GameID> AVAILABLE_GAMES = new List<GameID>()
    {
        GameID.POKER,
        GameID.OMAHA,
    };

    public VipManager()
    {
        m_VipEnabled = VipEnabledPrefs;
        m_VipSkinEnabled = VipSkinEnabledPrefs;
    }

    public static VipManager instance
    {
        get { return m_instance ?? (m_instance = new VipManager()); }
    }

    public event Action OnVipEnable;
    public event Action OnVipSkinEnable;

    public bool VipAvailable
    {
        // Only POKER and OMAHA are eligible, so switching to another game turns VIP off in effect
        // while the stored flag is kept.
        get { return AppConfig.SUPPORT_VIP && AVAILABLE_GAMES.Contains(m_CurrentGame); }
    }

    public bool VipEnabled
    {
        get { return m_VipEnabled && VipAvailable; }
    }

    public bool VipSkinEnabled
    {
        get { return VipEnabled && m_VipSkinEnabled; }
        set
        {
            // Events and the sprite reload follow only when the effective skin value changes; with
            // VIP off the stored value changes but VipSkinEnabled stays false.
            InvokeOnChanges(() =>
            {
                VipSkinEnabledPrefs = value;
            });
        }
    }

    private bool VipEnabledPrefs
    {
        get { return PlayerPrefsController.GetInt(IS_VIP_ENABLED_KEY, 0) == 1; }
        set
        {
            m_VipEnabled = value;
            PlayerPrefsController.SetInt(IS_VIP_ENABLED_KEY, m_VipEnabled ? 1 : 0);
        }
    }

    private bool VipSkinEnabledPrefs
    {
        // Without a stored value the skin defaults to on, while VIP defaults to off.
        get { return PlayerPrefsController.GetInt(IS_VIP_SKIN_ENABLED_KEY, 1) == 1; }
        set
        {
            m_VipSkinEnabled = value;
            PlayerPrefsController.SetInt(IS_VIP_SKIN_ENABLED_KEY, m_VipSkinEnabled ? 1 : 0);
        }
    }
    
    public void Init(PlayerInfo _Info)
    {
        Account.instance.CurrentGameChanged += OnCurrentGameChanged;
        EventSink.ProfileUpdate += OnProfileUpdate;
        
        InvokeOnChanges(() =>
        {
            m_PlayerID = _Info.ID;
            m_CurrentGame = Account.instance.CurrentGame;
            // The server's VIP flag replaces the value loaded from prefs.
            m_VipEnabled = _Info.Vip;
        });
    }
    
    public void Uninitialize()
    {
        Account.instance.CurrentGameChanged -= OnCurrentGameChanged;
        EventSink.ProfileUpdate -= OnProfileUpdate;
    }

    private void OnCurrentGameChanged(GameID _GameID)
    {
        if (m_CurrentGame != _GameID)
        {
            InvokeOnChanges(() =>
            {
                m_CurrentGame = _GameID;
            });
        }
    }
    
    private void OnProfileUpdate(ProfileUpdateEventsArgs _Args)
    {
        // Updates for other players' profiles are ignored.
        if(_Args.Profile.ID == m_PlayerID)
        {
            InvokeOnChanges(() =>
            {
                m_VipEnabled = _Args.Profile.Vip;
            });
        }
    }

    /// <summary>
    /// Example: VIP and skin are on and the game switches from POKER to one outside the list. Both
    /// effective values go from true to false, so OnVipEnable fires, sprites reload and
    /// OnVipSkinEnable fires.
    /// </summary>
    private void InvokeOnChanges(Action _Func)
    {
        var oldVipEnable = VipEnabled;
        var oldSkinEnable = VipSkinEnabled;
        
        _Func();

        var curVipEnable = VipEnabled;
        var curSkinEnable = VipSkinEnabled;

        if (curVipEnable != oldVipEnable && OnVipEnable != null)
        {
            OnVipEnable();
        }

        if (curSkinEnable != oldSkinEnable)
        {
            AtlasManager.instance.ReloadSpritesSilently();
            if (OnVipSkinEnable != null)
            {
                OnVipSkinEnable();
            }
        }
    }
}
