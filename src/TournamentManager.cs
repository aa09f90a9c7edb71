/*
 * Holds the client's tournament state: category lists for sit-n-go, party, boost and MTT games,
 * party data, shootout desk types, the player's MTT registration and five tournament schedules.
 * Init replaces this state from server data while carrying over each category list's current
 * selection, and Unitialize clears it. Update ticks every schedule each frame and raises a
 * one-shot notification before a registered MTT's finish time. Banner choice, unread counts and
 * read marking combine the schedules per game, and MTT registration sends GameClient packets whose
 * callbacks feed UpdateMTTStatus.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class TournamentManager : MonoBehaviour
{
    public delegate void MTTStatusUpdatedHandler(MTTStatus _Status, string _CategoryID);
    
    public event MTTStatusUpdatedHandler MTTStatusUpdated;
    
    public static TournamentManager Instance { get; private set; }
    
    /// <summary>
    /// With no MTT data, as before Init or after Unitialize, the player counts as not registered.
    /// </summary>
    public MTTStatus MTTStatus => MTTData == null ? MTTStatus.NOT_REGISTERED : MTTData.Status;
    private Dictionary<GameID, Categories> m_SitNGoCategories;
    private SortedDictionary<DeskType, ShootoutTournamentDeskType> m_ShootoutTypes;
    private Dictionary<PokerPartyType, PartyData> m_PartiesData;
    private Categories m_PartyCategories;
    private Categories m_BoostCategories;
    private Categories m_MTTCategories;
    /// <summary>
    /// Local time at which the MTT start-soon notification is due; null when none is pending.
    /// </summary>
    private DateTime? m_TimeToInvokeMTTStartSoon;
    
    public SortedDictionary<DeskType, ShootoutTournamentDeskType> ShootoutTypes => m_ShootoutTypes;
    public MTTData MTTData { get; private set; }
    
    public TournamentSchedule<BoostTournamentInfo> BoostSchedule => m_BoostSchedule;
    public TournamentSchedule<MTTTournamentInfo> MTTSchedule => m_MTTSchedule;
    public TournamentSchedule<WeeklyTournamentInfo> WeeklySchedule => m_WeeklySchedule;
    public TournamentSchedule<PartyInfo> PartySchedule => m_PartySchedule;
    public TournamentSchedule<RouletteSitNGoInfo> RouletteSitNGoSchedule => m_RouletteSitNGoSchedule;

    /// <summary>
    /// Each schedule is constructed with the Type of its own started-event args class.
    /// </summary>
    private readonly TournamentSchedule<MTTTournamentInfo> m_MTTSchedule = new TournamentSchedule<MTTTournamentInfo>(typeof(MTTTournamentStartedEventArgs));
    private readonly TournamentSchedule<BoostTournamentInfo> m_BoostSchedule = new TournamentSchedule<BoostTournamentInfo>(typeof(BoostTournamentStartedEventArgs));
    private readonly TournamentSchedule<WeeklyTournamentInfo> m_WeeklySchedule = new TournamentSchedule<WeeklyTournamentInfo>(typeof(WeeklyTournamentStartedEventArgs));
    private readonly TournamentSchedule<PartyInfo> m_PartySchedule = new TournamentSchedule<PartyInfo>(typeof(PartyStartedEventArgs));
    private readonly TournamentSchedule<RouletteSitNGoInfo> m_RouletteSitNGoSchedule = new TournamentSchedule<RouletteSitNGoInfo>(typeof(RouletteSitNGoStartedEventArgs));

    static TournamentManager()
    {
        // The static constructor runs before the type is first used, so Instance is already set on
        // first access.
        Instance = PluginUtility.CreateSinglton<TournamentManager>();
    }

    public static bool ShootoutEnabled
    {
        get
        {
            // Without multiview support shootouts are always enabled; otherwise the account level
            // must reach the remote minimum.
            if(!AppConfig.SUPPORT_MULTIVIEW)
                return true;
            return Account.instance.Info.Level >= RemoteConfig.MultiscreenLevelRestriction;
        }
    }

    public static bool ShootoutCanOpen
    {
        get
        {
            // Opening is allowed when multiview is unsupported or the account has multiview
            // enabled.
            return !AppConfig.SUPPORT_MULTIVIEW || Account.instance.EnableMultiview;
        }
    }

    public class TournamentsComparer : IComparer<TournamentInfo>
    {
        /// <summary>
        /// Orders null before non-null, active before inactive, active ones by sooner TimeToFinish
        /// and inactive ones by sooner TimeToStart. Example: an active tournament ending in two
        /// hours sorts ahead of an inactive one starting in five minutes.
        /// </summary>
        public int Compare(TournamentInfo _Info0, TournamentInfo _Info1)
        {
            if(_Info0 == null && _Info1 == null)
                return 0;
            if(_Info1 == null)
                return 1;
            if(_Info0 == null)
                return -1;

            if(_Info0.IsActive && _Info1.IsActive)
                return _Info0.TimeToFinish.CompareTo(_Info1.TimeToFinish);

            if(!_Info0.IsActive && !_Info1.IsActive)
                return _Info0.TimeToStart.CompareTo(_Info1.TimeToStart);
            
            return _Info0.IsActive ? -1 : 1;
        }
    }
    
    /// <summary>
    /// Unity calls this every frame, so the schedules advance here and the start-soon check is a
    /// per-frame poll.
    /// </summary>
    private void Update()
    {
        m_WeeklySchedule.Update();
        m_BoostSchedule.Update();
        m_MTTSchedule.Update();
        
        m_PartySchedule.Update();
        m_RouletteSitNGoSchedule.Update();

        if(m_TimeToInvokeMTTStartSoon != null && DateTime.Now > m_TimeToInvokeMTTStartSoon.Value)
        {
            // Cleared before the status check, so the notification fires at most once per
            // scheduled time, even if the player is no longer registered.
            m_TimeToInvokeMTTStartSoon = null;
            if(MTTSchedule.Current != null && MTTStatus == MTTStatus.REGISTERED)
                EventSink.InvokeMTTStartSoon(new MTTStartSoonEventArgs(MTTSchedule.Current.FinishTime.ToLocalTime()));        
        }
    }
    
    /// <summary>
    /// _MTTData must not be null, since its Status is read directly. Each category list is rebuilt,
    /// but the old list object is kept in a local that the new list's default callback reads, so
    /// the category selected before a reload is offered as the default afterwards.
    /// </summary>
    public void Init(Dictionary<GameID, List<Category>> _SitNGoCategories, SortedDictionary<DeskType, ShootoutTournamentDeskType> _ShootoutTypes, List<Category> _PartyCategories, List<Category> _BoostCategories, List<Category> _MTTCategories, PartyData[] _PartyData, WeeklyTournamentInfo[] _WeeklyTournaments, RouletteSitNGoInfo[] _RouletteSitNGoTournaments, PartyInfo[] _Parties, BoostTournamentInfo[] _BoostTournaments, MTTTournamentInfo[] _MTTTournaments, MTTData _MTTData)
    {
        var sitngoCategories = m_SitNGoCategories;
        m_SitNGoCategories = new Dictionary<GameID, Categories>();
        foreach(var args in _SitNGoCategories)
        {
            // Games with a null list get no entry, so GetSitnGoCategories returns null for them.
            if(args.Value == null)
                continue;
            Category defaultCategory = null;
            if(sitngoCategories != null && sitngoCategories.ContainsKey(args.Key))
                defaultCategory = sitngoCategories[args.Key].Current;
            // Poker uses a fixed name; other games use the enum name plus a suffix, e.g.
            // GameID.OMAHA gives "OMAHA_SITNGO".
            m_SitNGoCategories[args.Key] = new Categories(args.Key == GameID.POKER ? "TEXAS_POKER_SITNGO" : args.Key + "_SITNGO", 
                                                           args.Value, 
                                                          () => defaultCategory);
        }
        
        var boostCategories = m_BoostCategories;
        m_BoostCategories = new Categories("POKER_BOOST", _BoostCategories, () => boostCategories == null ? null : boostCategories.Current);

        var mttCategories = m_MTTCategories;
        m_MTTCategories = new Categories("POKER_MTT", _MTTCategories, () => mttCategories == null ? null : mttCategories.Current);
        // For a registered player, the registered category replaces the carried-over selection
        // when its ID exists in the new list.
        if(_MTTData.Status == MTTStatus.REGISTERED)
        {
            var curCategory = m_MTTCategories.GetCategoryByID(_MTTData.CategoryID);
            if(curCategory != null)
                m_MTTCategories.Current = curCategory;
        }
        
        var partyCategories = m_PartyCategories;
        m_PartyCategories = new Categories("POKER_PARTY", _PartyCategories, () => partyCategories == null ? null : partyCategories.Current);

        m_PartiesData = new Dictionary<PokerPartyType, PartyData>();
        if(_PartyData != null)
        {
            foreach(var data in _PartyData)
            {
                if(data == null)
                    continue;
                // Null entries are skipped; a later entry with the same Type replaces an earlier
                // one.
                m_PartiesData[data.Type] = data;
            }
        }

        m_ShootoutTypes = _ShootoutTypes;

        // Kept so that a status change against the previous data can be detected at the end of
        // Init.
        var oldMTTData = MTTData;
        MTTData = _MTTData;

        // Removing before adding keeps a single subscription when Init runs more than once.
        m_WeeklySchedule.OnFinished -= OnWeeklyTournamentFinished;
        m_WeeklySchedule.OnFinished += OnWeeklyTournamentFinished;
        
        m_BoostSchedule.OnFinished -= OnBoostTournamentFinished;
        m_BoostSchedule.OnFinished += OnBoostTournamentFinished;

        m_WeeklySchedule.Initialize(_WeeklyTournaments);
        m_BoostSchedule.Initialize(_BoostTournaments);
        m_MTTSchedule.Initialize(_MTTTournaments);
        m_PartySchedule.Initialize(_Parties);
        m_RouletteSitNGoSchedule.Initialize(_RouletteSitNGoTournaments);

        // With no active weekly or boost tournament, the finish handlers run now with null to drop
        // stale invite events.
        if(m_WeeklySchedule.Current == null || !m_WeeklySchedule.Current.IsActive)
            OnWeeklyTournamentFinished(null);

        if(m_BoostSchedule.Current == null || !m_BoostSchedule.Current.IsActive)
            OnBoostTournamentFinished(null);
        
        // Example: with a finish time of 20:00 local and a remote duration of 300 seconds, the
        // notification is due at 19:55.
        if(MTTStatus == MTTStatus.REGISTERED && MTTSchedule.Current != null)
            m_TimeToInvokeMTTStartSoon = MTTSchedule.Current.FinishTime.ToLocalTime().AddSeconds(-RemoteConfig.MTTStartSoonNotificationDuration);

        // Only a change into IN_TOURNAMENT between two Init calls starts the MTT table; the first
        // Init, which has no previous data, never does.
        if(oldMTTData != null && oldMTTData.Status != MTTData.Status && MTTData.Status == MTTStatus.IN_TOURNAMENT)
            TableManager.Instance.StartMTT();
    }

    /// <summary>
    /// Drops all data and handler subscriptions; a later Init sets everything up again.
    /// </summary>
    public void Unitialize()
    {
        m_SitNGoCategories = null;
        m_ShootoutTypes = null;
        m_PartiesData = null;
        m_PartyCategories = null;
        m_BoostCategories = null;
        m_MTTCategories = null;
        
        m_PartySchedule.Unitialize();
        m_WeeklySchedule.Unitialize();
        m_BoostSchedule.Unitialize();
        m_MTTSchedule.Unitialize();
        m_RouletteSitNGoSchedule.Unitialize();

        // After this, MTTStatus reports NOT_REGISTERED and UpdateMTTStatus does nothing.
        MTTData = null;
        
        m_WeeklySchedule.OnFinished -= OnWeeklyTournamentFinished;
        m_BoostSchedule.OnFinished -= OnBoostTournamentFinished;
    }

    public ShootoutTournamentDeskType GetShootoutTournamentDeskType(DeskType _DeskType)
    {
        // Returns null before Init, after Unitialize or for an unknown desk type.
        if(ShootoutTypes != null && ShootoutTypes.ContainsKey(_DeskType))
            return ShootoutTypes[_DeskType];
        return null;
    }
    
    public Categories GetSitnGoCategories(GameID _GameID)
    {
        if(m_SitNGoCategories!=null && m_SitNGoCategories.ContainsKey(_GameID))
            return m_SitNGoCategories[_GameID];

        return null;
    }

    public Categories GetPartyCategories()
    {
        return m_PartyCategories;
    }

    public PartyData GetPartyData(PokerPartyType _PartyType)
    {
        return m_PartiesData != null && m_PartiesData.ContainsKey(_PartyType) ? m_PartiesData[_PartyType] : null;
    }

    public UIStyle GetPartyLogo(PokerPartyType _PartyType, UIStyle _Default = null)
    {
        var data = GetPartyData(_PartyType);
        // Missing party data falls back to the given style, or to UIStyle.none when none is given.
        if(data == null)
            return _Default ?? UIStyle.none;
        return AtlasManager.instance.PrefetchPartyLogo(data.PicID);
    }

    public UIStyle GetPartyIcon(PokerPartyType _PartyType, bool _Small = false)
    {
        var data = GetPartyData(_PartyType);
        if(data == null)
            return UIStyle.none;
        return AtlasManager.instance.PrefetchPartyIcon(data.PicID, _Small);
    }

    public Categories GetBoostCategories()
    {
        return m_BoostCategories;
    }

    public Categories GetMTTCategories()
    {
        return m_MTTCategories;
    }
    
    /// <summary>
    /// Takes at most one candidate per schedule: the current tournament, else the upcoming one. A
    /// candidate is kept only if its banner is switched on remotely and it is either not upcoming
    /// or already announced. A null game ID considers both poker and roulette schedules, while
    /// other game IDs give no candidates and a null result. The comparer then puts the most
    /// pressing candidate first.
    /// </summary>
    public TournamentInfo GetPriorityTournamentInfo(GameID? _GameID = null)
    {
        var infos = new List<TournamentInfo>();

        if(_GameID == null || _GameID == GameID.POKER)
        {
            var partyInfo = m_PartySchedule.Current ?? m_PartySchedule.Upcoming;
            if(RemoteConfig.ShowPartyBanner && partyInfo != null && (!partyInfo.IsUpcoming || partyInfo.IsAnnounced))
                infos.Add(partyInfo);

            var weeklyInfo = m_WeeklySchedule.Current ?? m_WeeklySchedule.Upcoming;
            if(RemoteConfig.ShowWeeklyBanner && weeklyInfo != null && (!weeklyInfo.IsUpcoming || weeklyInfo.IsAnnounced))
                infos.Add(weeklyInfo);

            var boostInfo = m_BoostSchedule.Current ?? m_BoostSchedule.Upcoming;
            if(RemoteConfig.ShowBoostBanner && boostInfo != null && (!boostInfo.IsUpcoming || boostInfo.IsAnnounced))
                infos.Add(boostInfo);

            var mttInfo = m_MTTSchedule.Current ?? m_MTTSchedule.Upcoming;
            if(RemoteConfig.ShowMTTBanner && mttInfo != null && (!mttInfo.IsUpcoming || mttInfo.IsAnnounced))
                infos.Add(mttInfo);
        }

        if(_GameID == null || _GameID == GameID.ROULETTE)
        {
            var rouletteSitNGoInfo = m_RouletteSitNGoSchedule.Current ?? m_RouletteSitNGoSchedule.Upcoming;
            if(RemoteConfig.ShowRouletteSitNGoBanner && rouletteSitNGoInfo != null && (!rouletteSitNGoInfo.IsUpcoming || rouletteSitNGoInfo.IsAnnounced))
                infos.Add(rouletteSitNGoInfo);        
        }

        infos.Sort(new TournamentsComparer());
        return infos.FirstOrDefault();
    }
    
    public bool HasAnnouncedTournament(GameID _GameID)
    {
        return GetPriorityTournamentInfo(_GameID) != null;
    }

    /// <summary>
    /// Poker sums its four schedules; games without schedules report 0.
    /// </summary>
    public int GetUnreadCount(GameID _GameID)
    {
        switch(_GameID)
        {
            case GameID.POKER:
                return m_WeeklySchedule.GetUnreadCount() + 
                       m_MTTSchedule.GetUnreadCount() + 
                       m_BoostSchedule.GetUnreadCount() + 
                       m_PartySchedule.GetUnreadCount();
                       
            case GameID.ROULETTE:
                return m_RouletteSitNGoSchedule.GetUnreadCount();
                
            default:
                return 0;
        }
    }

    /// <summary>
    /// Marks as read the same schedules that GetUnreadCount sums for that game.
    /// </summary>
    public void Read(GameID _GameID)
    {
        switch(_GameID)
        {
            case GameID.POKER:
                m_WeeklySchedule.Read();
                m_PartySchedule.Read();
                m_BoostSchedule.Read();
                m_MTTSchedule.Read();
                break;
                
            case GameID.ROULETTE:
                m_RouletteSitNGoSchedule.Read();
                break;
        }
    }
    
    /// <summary>
    /// Does nothing before Init or after Unitialize. Listeners are notified only after the stored
    /// status and the selected category are updated.
    /// </summary>
    public void UpdateMTTStatus(MTTStatus _Status, string _CategoryID, TableInfo _Table = null)
    {
        if(MTTData == null)
            return;

        var oldStatus = MTTData.Status;
        MTTData.SetStatus(_Status, _CategoryID);
        if(_Status == MTTStatus.REGISTERED)
        {
            var curCategory = m_MTTCategories.GetCategoryByID(_CategoryID);
            if(curCategory != null)
                m_MTTCategories.Current = curCategory;
        }

        if(MTTStatusUpdated != null)
            MTTStatusUpdated.Invoke(_Status, _CategoryID);

        // Starts the MTT table only on a transition into IN_TOURNAMENT, not on a repeated
        // IN_TOURNAMENT update.
        if(oldStatus != _Status && _Status == MTTStatus.IN_TOURNAMENT)
            TableManager.Instance.StartMTT();
            
        // A given table that has no view yet raises an invite to that table.
        if(_Table != null && !TableManager.Instance.HasTableView(_Table))
            EventSink.InvokeMTTInviteToTable(new MTTInviteToTableEventArgs());
    }
    
    /// <summary>
    /// Returns silently when categories are not loaded or the ID does not name a PokerMTTCategory.
    /// The chip check covers buy-in plus fee. When it passes, a processing overlay is shown and
    /// each of the three packet callbacks removes it.
    /// </summary>
    public void RegisterInMTT(TournamentInfo _Tournament, string _CategoryID, Action _Close)
    {
        if(m_MTTCategories == null)
            return;

        var category = m_MTTCategories.GetCategoryByID(_CategoryID) as PokerMTTCategory;
        if(category == null)
            return;

        if(GameManager.instance.IsEnoughChips(category.TournamentBuyIn + category.TournamentFee, _Close, "NOT_ENOUGH_CHIPS_TITLE"))
        {
            UIProcessing.Instantiate();
            GameClient.instance.Send(new Network.Packets.RegisterInMTT(_Tournament.ID,
                                                                       _CategoryID, 
                                                                       () =>
                                                                       {
                                                                           UpdateMTTStatus(MTTStatus.REGISTERED, _CategoryID);
                                                                           // Schedules the start-soon notification from this
                                                                           // tournament's finish time, the same way Init does
                                                                           // for an existing registration.
                                                                           m_TimeToInvokeMTTStartSoon = _Tournament.FinishTime.ToLocalTime().AddSeconds(-RemoteConfig.MTTStartSoonNotificationDuration);
                                                                           UIProcessing.DestroyInstance();
                                                                       },
                                                                       _Error =>
                                                                       {
                                                                           var title = Language.Get("MESSAGES_EVENT_CROSSLOGIN_TITLE");
                                                                           // PLAYER_LIMIT_EXCEEDED gets its own message; any
                                                                           // other error code gets a generic one.
                                                                           var message = _Error.Code == "PLAYER_LIMIT_EXCEEDED" ? 
                                                                             Language.Get("MTT_PLAYERS_LIMIT_EXCEEDED") :
                                                                             Language.Get("CANT_REGISTER_MTT");                                                                           
                                                                           UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, title, message);
                                                                           UIProcessing.DestroyInstance();
                                                                       },
                                                                       UIProcessing.DestroyInstance));
        }
    }

    /// <summary>
    /// Makes no chip or category checks. Success resets the status to NOT_REGISTERED with an empty
    /// category ID, while failure only removes the overlay.
    /// </summary>
    public void UnregisterInMTT(TournamentInfo _Tournament, string _CategoryID)
    {
        UIProcessing.Instantiate();
        GameClient.instance.Send(new Network.Packets.UnregisterInMTT(_Tournament.ID, _CategoryID, 
                                                                    () => 
                                                                    {
                                                                        UpdateMTTStatus(MTTStatus.NOT_REGISTERED, string.Empty);
                                                                        UIProcessing.DestroyInstance();
                                                                    }, 
                                                                    _Msg =>  UIProcessing.DestroyInstance(), 
                                                                    UIProcessing.DestroyInstance)); 
    }
    
    private void OnWeeklyTournamentFinished(WeeklyTournamentInfo _Info)
    {
        // The predicates accept every event, so all pending weekly invite and lost-rank events are
        // read and removed.
        EventManager.Instance.ReadAndRemoveEvents<WeeklyTournamentInviteEventArgs>(ServerEventType.Tournaments, true, _Event => true);
        EventManager.Instance.ReadAndRemoveEvents<WeeklyTournamentLostRankEventArgs>(ServerEventType.Tournaments, true, _Event => true);
    }

    private void OnBoostTournamentFinished(BoostTournamentInfo _Info)
    {
        // Removes every pending boost invite event, whichever tournament finished.
        EventManager.Instance.ReadAndRemoveEvents<BoostTournamentInviteEventArgs>(ServerEventType.Tournaments, true, _Event => true);
    }
}
