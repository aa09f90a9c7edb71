/*
 * Holds the daily quest list and its refresh deadline, counts per game how many quests are newer
 * than the account's last seen quest ID, and turns a quest's jump destination into a table,
 * tournament dialog, window or URL. Init seeds the list and deadline, and then Update polls every
 * frame. Once the deadline passes while the account is logged in, GetQuests asks the server for a
 * fresh list, and m_IsWaitingForUpdate stops a second request while one is pending. Server
 * progress events and successful reward claims change the stored QuestInfo in place and re-raise
 * OnUpdateQuest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class DailyQuestManager : MonoBehaviour
{
    #region Const
    /// <summary>
    /// Five minutes in milliseconds (300000), used as the retry delay after a failed quest request.
    /// </summary>
    private const Int64 DEFAULT_TIMEOUT = 5 * 60 * 1000;
    #endregion

    #region Private members
    /// <summary>
    /// New-quest count per game, meaning quests whose ID is above the account's stored max ID;
    /// GameID.INVALID holds quests not tied to a listed game. Null until Init.
    /// </summary>
    private Dictionary<GameID, int> m_NewQuestCount;
    /// <summary>
    /// True from sending GetQuests until either callback runs, so Update does not send a request
    /// every frame while waiting.
    /// </summary>
    private bool m_IsWaitingForUpdate;

    #endregion

    #region Events
    public event Action<QuestUpdatedEventArgs> OnUpdateQuest;
    #endregion

    // Properties ---------------------------------------


    #region Properties
    public bool QuestsSupported
    {
        get
        {
            // False before Init or before the first server reply, because GetQuestsCount returns 0
            // while Quests is null.
            return RemoteConfig.DailyQuestsAvaliable && GetQuestsCount() > 0;
        }
    }

    public List<QuestInfo> Quests
    {
        get;
        private set;
    }

    /// <summary>
    /// Local time at which the list expires; it stays DateTime.MinValue until set, so Update
    /// requests quests as soon as the account is logged in.
    /// </summary>
    public DateTime Timeout
    {
        get;
        private set;
    }
    #endregion


    #region Singleton
    public static DailyQuestManager Instance
    {
        get;
        private set;
    }

    static DailyQuestManager()
    {
        Instance = PluginUtility.CreateSinglton<DailyQuestManager>();
    }
    #endregion

    #region Unity native functions

    void Awake()
    {
        // Routes server-pushed progress into the stored quests through EventSink_QuestUpdated.
        EventSink.QuestUpdated += EventSink_QuestUpdated;
    }

    void Update()
    {
        if (Timeout < DateTime.Now && !m_IsWaitingForUpdate && Account.instance.Status == AccountStatus.Logged)
            GetQuests();
    }
    #endregion

    #region API

    /// <summary>
    /// _Timeout is milliseconds from now. Quests must be assigned before CountGameQuests runs,
    /// because it iterates the list; the count dictionary is rebuilt, so earlier counts are
    /// dropped.
    /// </summary>
    public void Init(QuestInfo[] _Quests, long _Timeout)
    {
        Quests = new List<QuestInfo>(_Quests);

        Timeout = DateTime.Now.AddMilliseconds(_Timeout);

        m_NewQuestCount = new Dictionary<GameID, int>();
        foreach (GameID gameId in AppConfig.GAMES_ID)
        {
            CountGameQuests(gameId);
        }
        CountGameQuests(GameID.INVALID);

        // Runs after Quests is set so that history events can be matched against the new list.
        MarkStartedArgsAsClaimedIfNeeded();
    }

    /// <summary>
    /// Returns true only when no quest is done but unclaimed and no game, INVALID included, has new
    /// quests.
    /// </summary>
    public bool IsMinorBadge()
    {
        if (GetUnclaimedQuests() > 0)
            return false;
        if (AppConfig.GAMES_ID.Any(_GameID => GetNewQuestsCount(_GameID) > 0))
            return false;
        if (GetNewQuestsCount(GameID.INVALID) > 0)
            return false;

        return true;
    }

    public int GetBadgeCount()
    {
        var unclaimedQuests = GetUnclaimedQuests();
        // Unclaimed quests take priority: with 2 done-unclaimed and 5 incomplete it returns 2, and
        // with 0 unclaimed it returns 5.
        return unclaimedQuests > 0 ? unclaimedQuests : GetIncompleteQuests();
    }

    /// <summary>
    /// Coroutine that animates _Icon.Alpha from _Start to _End seconds over keyframes (seconds to
    /// alpha) spanning 0 to 3.75. _Start and _End must lie in that span, or Last/First find no key
    /// and throw InvalidOperationException.
    /// </summary>
    public IEnumerator BlinkButton(UINode _Icon, float _Start, float _End)
    {
        _Icon.gameObject.SetActive(true);

        Dictionary<float, float> animationTimer = new Dictionary<float, float>() { { 0f, 0f }, { 0.25f, 1f }, { 0.5f, 1f }, { 0.75f, 0f }, { 1f, 1f }, { 1.75f, 1f }, { 2f, 0f}, { 2.25f, 1f }, { 2.5f, 0f }, { 2.75f, 1f }, { 3.5f, 1f }, { 3.75f, 0f } };
        float time = _Start;
        while (time < _End)
        {
            yield return new WaitForEndOfFrame();
            // Stops quietly if the icon was destroyed during the animation.
            if (_Icon.IsNULL())
                yield break;
            // Clamping makes the last step land exactly on _End, which ends the loop.
            time = Mathf.Clamp(time + Time.deltaTime, _Start, _End);
            // Example: at time 0.6 the left key is 0.5 (alpha 1) and the right key is 0.75 (alpha
            // 0), so the fraction is 0.4 and alpha is 0.6. On an exact key both lookups match and
            // that value is used.
            float leftNearestKey = animationTimer.Keys.Last(k => k <= time);
            float rightNearestKey = animationTimer.Keys.First(k => k >= time);
            float alpha = leftNearestKey == rightNearestKey ? animationTimer[leftNearestKey] : Mathf.Lerp(animationTimer[leftNearestKey], animationTimer[rightNearestKey], ((time - leftNearestKey) / (rightNearestKey - leftNearestKey)));
            _Icon.Alpha = alpha;
        }
        // The end state follows the current data: fully visible if any reward is unclaimed, hidden
        // otherwise.
        _Icon.Alpha = (GetUnclaimedQuests() > 0 ? 1 : 0);
        _Icon.gameObject.SetActive((GetUnclaimedQuests() > 0));
    }
    #endregion

    #region Event Handlers
    void EventSink_QuestUpdated(QuestUpdatedEventArgs _Args)
    {
        // Updates for quests not in the current list are ignored; listeners receive the stored
        // instance, not the incoming one.
        var Quest = GetFullQuestInfo(_Args.Quest.ID);
        if (Quest == null)
            return;
        Quest.UpdateProgress(_Args.Quest);
        InvokeUpdateQuest(Quest);
    }
    #endregion

    #region Server
    private void GetQuests()
    {
        m_IsWaitingForUpdate = true;
        GameClient.instance.Send(new Network.Packets.GetQuests(
            (_Infos, _TimeTillUpdate) =>
            {
                // Success replaces the whole list; new-quest counts are recomputed only by Init.
                Quests = new List<QuestInfo>(_Infos);
                Timeout = DateTime.Now.AddMilliseconds(_TimeTillUpdate);
                foreach (var q in Quests)
                {
                    this.InvokeUpdateQuest(q);
                }
                // The predicate accepts every stored DailyQuests new-day event, so all of them are
                // dropped before a fresh one carrying the new Timeout is raised.
                EventManager.Instance.ReadAndRemoveEvents<QuestsNewDayStartedEventArgs>(ServerEventType.DailyQuests, true, _X => true);
                EventSink.InvokeQuestsNewDayStarted(new QuestsNewDayStartedEventArgs(Timeout));
                m_IsWaitingForUpdate = false;
            },
            () =>
            {
                // On failure Update retries after DEFAULT_TIMEOUT.
                Timeout = DateTime.Now.AddMilliseconds(DEFAULT_TIMEOUT);
                m_IsWaitingForUpdate = false;
            }
            ));
    }

    public void ClaimReward(ulong _QuestId)
    {
        GameClient.instance.Send(new Network.Packets.ClaimQuestReward(
            _QuestId,
            () => 
            {
                // The quest is looked up by ID when the reply arrives, so it is found in whatever
                // list is current then. If it is gone, nothing is raised. On failure the error is
                // only logged and Claimed stays false.
                var Quest = GetFullQuestInfo(_QuestId);
                if (Quest != null)
                {
                    Quest.Claimed = true;
                    InvokeUpdateQuest(Quest);
                }
            },
            _ErrorStr => Print.LogError("DailyQuestManager. Failed GetQuestReward. " + _ErrorStr)
            ));
    }

    /// <summary>
    /// Zeroes the game's new count and stores the highest quest ID of that game as the account's
    /// max. Example: IDs 7 and 12 store 12, so a later quest 15 counts as new at the next Init.
    /// With no quests for the game, 0 is stored.
    /// </summary>
    public void UpdateNewQuestsCount(GameID _GameId)
    {
        //Убираем бейдж только с выбранной игры
        if (m_NewQuestCount != null)
            m_NewQuestCount[_GameId] = 0;
        //Обновляем максимальный id новых квестов, но только для просмотренных квестов.
        if (Quests != null)
        {
            ulong maxId = 0;
            foreach (var quest in Quests)
            {
                if (quest.GameID == _GameId)
                    maxId = Math.Max(maxId, quest.ID);
            }
            Account.instance.SetMaxQuestID(_GameId, maxId);
        }
    }

    #endregion

    #region Getters
    public int GetNewQuestsCount(GameID _GameId)
    {
        // Returns 0 before Init and for games that were never counted.
        return m_NewQuestCount != null && m_NewQuestCount.ContainsKey(_GameId) ? m_NewQuestCount[_GameId] : 0;
    }

    public int GetIncompleteQuests(GameID _GameId)
    {
        return Quests == null ? 0 : Quests.Count(_Quest => _Quest.GameID == _GameId && !_Quest.Done);
    }

    public int GetIncompleteQuests()
    {
        return Quests == null ? 0 : Quests.Count(_Quest => !_Quest.Done);
    }

    public int GetUnclaimedQuests()
    {
        return Quests == null ? 0 : Quests.Count(_Quest => _Quest.Done && !_Quest.Claimed);
    }

    public int GetQuestsCount()
    {
        return Quests == null ? 0 : Quests.Count;
    }

    public QuestInfo GetFullQuestInfo(UInt64 _QuestId)
    {
        // First quest with that ID, or null when none matches or no list is loaded.
        return Quests != null ? Quests.FirstOrDefault(_Quest => _Quest.ID == _QuestId) : null;
    }
    #endregion

    #region Play in game and open action
    public void JumpToQuest(ulong _QuestId)
    {
        var quest = GetFullQuestInfo(_QuestId);
        if (quest == null)
            return;
        // The "_COMMON_DESK" check must come first because those strings also end in "_DESK". If
        // the game name is not found, "POKER_COMMON_DESK" falls through and "POKER_COMMON" is
        // tried as a name. The switch names also end in "_DESK", so they reach the switch only
        // when their prefix is not a known game.
        if (quest.JumpDestination.EndsWith("_COMMON_DESK"))
        {
            GameInfo dest = Account.instance.GetInfoByGameName(quest.JumpDestination.Substring(0, quest.JumpDestination.LastIndexOf("_COMMON_DESK", StringComparison.OrdinalIgnoreCase)));
            if (dest != null)
            {
                PlayRegularTable(dest.ID);
                return;
            }
        }

        if (quest.JumpDestination.EndsWith("_DESK"))
        {
            GameInfo dest = Account.instance.GetInfoByGameName(quest.JumpDestination.Substring(0, quest.JumpDestination.LastIndexOf("_DESK", StringComparison.OrdinalIgnoreCase)));
            if (dest != null)
            {
                PlayAnyTable(dest.ID);
                return;
            }
        }

        switch (quest.JumpDestination)
        {
            case "ACTIVE_DESK":
                PlayAnyTable(GameID.INVALID);
                break;
            case "POKER_SO_DESK":
                PlayTournamentTable(GameID.POKER, MenuTournaments.TableType.SHOOTOUT);
                break;
            case "OMAHA_SO_DESK":
                PlayTournamentTable(GameID.OMAHA, MenuTournaments.TableType.SHOOTOUT);
                break;
            case "POKER_SNG_DESK":
                // An active weekly tournament takes precedence over the sit-and-go list.
                var weekly = TournamentManager.Instance.WeeklySchedule.Current;
                if (weekly != null && weekly.IsActive)
                {
                    PlayWeeklyTable(weekly);
                    break;
                }
                PlayTournamentTable(GameID.POKER, MenuTournaments.TableType.SITNGO);
                break;
            case "OMAHA_SNG_DESK":
                PlayTournamentTable(GameID.OMAHA, MenuTournaments.TableType.SITNGO);
                break;
            case "ROULETTE_TN_DESK":
                PlayRouletteSitNGoTable();
                break;
            case "POKER_BRAWL_DESK":
                PlayPartyTable();
                break;
            case "POKER_BOOST_DESK":
                PlayBoostTable();
                break;
            case "PROFILE_WINDOW":
                OpenProfile();
                break;
            case "SCRATCH_WINDOW":
                OpenLottery();
                break;
            case "VIDEO_OFFERS_WINDOW":
                OpenVideoOffers();
                break;
            case "LOBBY_PRO_WINDOW":
                OpenProLobby();
                break;
            default:
                UrlProcessor.Open(quest.JumpDestination);
                break;
        }
    }

    /// <summary>
    /// Games in this app's GAMES_ID open the tournament menu here and log the list opening. Other
    /// games go to PlayInGame, which opens them in the external app. The four methods below follow
    /// the same pattern.
    /// </summary>
    private void PlayTournamentTable(GameID _GameID, MenuTournaments.TableType _Type)
    {
        if (AppConfig.GAMES_ID.Contains(_GameID))
        {
            StatisticManager.LogTournamentListOpen("daily_quest");
            MenuTournaments.InstantiateMenuOrDialog(_Type, _GameID);
            return;
        }
        else
            PlayInGame(_GameID);
    }

    private void PlayBoostTable()
    {
        if (AppConfig.GAMES_ID.Contains(GameID.POKER))
        {
            StatisticManager.LogTournamentListOpen("daily_quest");
            UIDialogBoostTournament.Instantiate();
        }
        else
            PlayInGame(GameID.POKER);
    }

    private void PlayPartyTable()
    {
        if (AppConfig.GAMES_ID.Contains(GameID.POKER))
        {
            StatisticManager.LogTournamentListOpen("daily_quest");
            UIDialogParty.Instantiate();
        }
        else
            PlayInGame(GameID.POKER);
    }

    private void PlayRouletteSitNGoTable()
    {
        if (AppConfig.GAMES_ID.Contains(GameID.ROULETTE))
        {
            StatisticManager.LogTournamentListOpen("daily_quest");
            UIDialogSitnGo.Instantiate(GameID.ROULETTE);
        }
        else
            PlayInGame(GameID.ROULETTE);
    }

    private void PlayWeeklyTable(WeeklyTournamentInfo _WeeklyTournamentInfo)
    {
        if (AppConfig.GAMES_ID.Contains(GameID.POKER))
        {
            StatisticManager.LogTournamentListOpen("daily_quest");
            UIDialogWeeklyTournamentRating.Instantiate(_WeeklyTournamentInfo, false);
        }
        else
            PlayInGame(GameID.POKER);
    }


    private static void OpenProfile()
    {
        MenuProfile.Instantiate(UIProfile.PageType.Info);
    }

    private static void OpenLottery()
    {
        UIDialogLottery.Instantiate(true);
    }

    private static void OpenProLobby()
    {
        // The type pattern also fails on null, so without playing tables (or on HD builds) the pro
        // lobby URL opens directly.
        if (!AppConfig.IS_HD && TableManager.Instance.GetPlayingTables() is IEnumerable<Table> tables)
        {
            // A table that is already pro is brought into view instead of opening the lobby.
            var table = tables.FirstOrDefault(_Table => _Table.IsPro);
            if (table.IsNotNULL())
            {
                MultiviewManager.Instance.SwitchToView(table.Slot);
                return;
            }
            else
            {
                Table spectateTable = null;
                // Picks a table to leave. With multiview off or several tables it prefers a
                // spectated table (multiview) or the first table, then a non-tournament table,
                // then a PokerBase. With a single table under multiview Mode1 only a
                // non-tournament table qualifies.
                if (!Account.instance.EnableMultiview || tables.Count() > 1)
                {
                    spectateTable = Account.instance.EnableMultiview ? tables.FirstOrDefault(t => t.Session.Spectate) : tables.FirstOrDefault();
                    if (spectateTable.IsNULL())
                        spectateTable = tables.FirstOrDefault(t => !t.IsTournament);
                    if (spectateTable.IsNULL())
                        spectateTable = tables.FirstOrDefault(t => t is PokerBase);
                }
                else if (Account.instance.EnableMultiview && AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1)
                {
                    spectateTable = tables.FirstOrDefault(t => !t.IsTournament);
                }

                if (spectateTable.IsNotNULL())
                {
                    // The lobby opens only when the quit callback reports success; on false
                    // nothing opens.
                    spectateTable.QuitToMenu(false, !spectateTable.Session.Spectate, spectateTable.DialogLeaveTableForQuestTitleKey, spectateTable.DialogLeaveTableForQuestTextKey, _bSuccess =>
                    {
                        if (_bSuccess)
                            UrlProcessor.Open("pil://cmd/lobby/pro");
                    }, null, true);
                    return;
                }
            }
        }
        UrlProcessor.Open("pil://cmd/lobby/pro");
    }

    private static void OpenVideoOffers()
    {
        // Chip offers take priority over coin offers; with neither, or with no PaymentManager,
        // nothing opens.
        if (PaymentManager.Instance != null)
        {
            if (PaymentManager.Instance.HasOffers(StoreItem.ItemType.CHIPS))
            {
                MenuStore.Instantiate(UIStore.PageType.Chips, StoreItem.SelectFreeItem(StoreItem.ItemType.CHIPS));
            }
            else
            {
                if (PaymentManager.Instance.HasOffers(StoreItem.ItemType.COINS))
                    MenuStore.Instantiate(UIStore.PageType.Coins, StoreItem.SelectFreeItem(StoreItem.ItemType.COINS));
            }
        }
    }

    private static void PlayRegularTable(GameID _GameID)
    {
        // Switches to an open regular table of that game if TableManager finds one; otherwise
        // starts play.
        if (TableManager.Instance.SwitchToTableViewIfAvaliable(_Table => _Table.IsRegularTable && _Table.Session != null && _Table.Session.Table != null && _Table.Session.Table.GameID == _GameID))
            return;
        PlayInGame(_GameID);
    }

    private static void PlayAnyTable(GameID _GameID)
    {
        // GameID.INVALID acts as a wildcard matching any table, and if none is open the account's
        // current game is started.
        if (TableManager.Instance.SwitchToTableViewIfAvaliable(_Table => _Table.Session != null && _Table.Session.Table != null && (_Table.Session.Table.GameID == _GameID || _GameID == GameID.INVALID)))
            return;
        PlayInGame(_GameID == GameID.INVALID ? Account.instance.CurrentGame : _GameID);
    }

    private static void PlayInGame(GameID _GameID)
    {
        Action playInGame = () =>
        {
            if (AppConfig.GAMES_ID.Contains(_GameID))
                TableManager.Instance.PlayNow(_GameID, MenuMain.Instantiate);
            else
                ExternalApp.OpenGame(_GameID, ExternalApp.Location.DAILY_QUESTS);
        };
        // With multiview off or more than one table open, one table is quit before the new game
        // starts.
        if (TableManager.Instance.GetPlayingTables() is IEnumerable<Table> tables)
        {
            if (!Account.instance.EnableMultiview || tables.Count() > 1)
            {
                // Scores are 4 for same game, 2 for seated (not spectating) and 1 for non-regular,
                // and ascending order picks the lowest. A spectated regular table of another game
                // scores 0 and is left first; a seated tournament table of the same game scores 7.
                Func<Table, int> orderByPredicate = _Table =>
                {
                    int score = 0;
                    if (_GameID == _Table.Session.Table.GameID)
                        score |= 1 << 2;
                    if (!_Table.Session.Spectate)
                        score |= 1 << 1;
                    if (!_Table.IsRegularTable)
                        score |= 1 << 0;
                    return score;
                };
                Table table = tables.OrderBy(orderByPredicate).FirstOrDefault();
                if (table.IsNotNULL())
                {
                    // The new game starts only if quitting succeeds.
                    table.QuitToMenu(false, !table.Session.Spectate, table.DialogLeaveTableForQuestTitleKey, table.DialogLeaveTableForQuestTextKey, _bSuccess =>
                    {
                        if (_bSuccess)
                            playInGame();
                    }, null, true);
                    return;
                }
            }
        }

        // Reached with no playing tables, or with multiview on and at most one table.
        playInGame();
    }

    #endregion

    #region Refresh data

    private void MarkStartedArgsAsClaimedIfNeeded()
    {
        // Syncs stored quest-update events with the new list. Events for listed quests take the
        // current QuestInfo and claimed state, and events for quests no longer listed are marked
        // claimed. Changed events are timestamped, and the list is marked dirty once.
        if (EventManager.Instance.History.TryGetValue(ServerEventType.DailyQuests, out EventManager.EventsList list))
        {
            bool needSetDirty = false;
            foreach (var en in list.List)
            {
                if (en is QuestUpdatedEventArgs args)
                {
                    var questInf = GetFullQuestInfo(args.Quest.ID);
                    var prevClaimState = args.Claimed;
                    if (questInf != null)
                    {
                        args.Quest = questInf;
                        args.Claimed = questInf.Claimed;
                    }
                    else
                    {
                        args.Claimed = true;
                    }
                    if (args.Claimed != prevClaimState)
                    {
                        args.DateOfLastChange = DateTime.Now;
                        needSetDirty = true;
                    }
                }
            }
            if (needSetDirty)
                list.SetDirty();
        }
    }


    private void CountGameQuests(GameID _Game)
    {
        // Example: with a stored max of 10 and quests 8, 11 and 14 for this game, the count is 2.
        // Needs Quests and m_NewQuestCount, which Init sets up first.
        ulong maxId = Account.instance.GetMaxQuestID(_Game);
        int count = 0;
        foreach (var quest in Quests)
        {
            if (quest.GameID == _Game && quest.ID > maxId)
                count++;
        }
        m_NewQuestCount[_Game] = count;
    }

    private void InvokeUpdateQuest(QuestInfo _Quest)
    {
        // Every local change is announced with a new args object whose first flag is false.
        OnUpdateQuest?.Invoke(new QuestUpdatedEventArgs(false, _Quest));
    }

    #endregion
}
