/*
 * Routes table requests to a loader component for each game: joining, creating, observing, quick
 * play and tournament formats. Awake adds one loader component for every type returned by
 * SupportedGamesPrebuild, keyed by GameID, and passes each the shared LockCounter. Most public
 * requests become closures in a FIFO queue. ProcessLoadingQueue drains that queue on every enqueue
 * and every Update, pausing while the counter is locked. The counter is also passed to
 * Account.TryChangeCurrentGame and locked during the MTT quit dialog, so a request's dialog or
 * loading holds back the following ones. Open tables are found among MultiviewManager's views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

using Object = UnityEngine.Object;

public class TableManager : MonoBehaviour
{
    #region Public Events

    /// <summary>
    /// Raised by ProcessLoadingQueue once the queue is empty and unlocked, and only if something
    /// was enqueued since the last time it was raised or since StopLoadingTables.
    /// </summary>
    public event Action OnProcessingTablesCompleted;

    #endregion

    #region Public Static Fields

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy. The static constructor calls
    /// PluginUtility.CreateSinglton on first use of the type.
    /// </summary>
    public static TableManager Instance;

    #endregion

    #region Private Fields

    /// <summary>
    /// One loader per GameID. Add throws if two types report the same key.
    /// </summary>
    private readonly Dictionary<GameID, ITableLoader> m_Loaders = new Dictionary<GameID, ITableLoader>();
    private readonly Queue<Action> m_RequestsQueue = new Queue<Action>();
    /// <summary>
    /// While Locked, ProcessLoadingQueue runs nothing. Loaders, TryChangeCurrentGame and
    /// QuitAllTables all use this same counter, and StopLoadingTables resets it.
    /// </summary>
    private readonly LockCounter m_LockObject = new LockCounter();

    /// <summary>
    /// Set by EnqueueRequest and cleared when the completion event fires or by StopLoadingTables,
    /// so the event marks the end of a batch of requests rather than every idle frame.
    /// </summary>
    private bool m_RequestsQueueChanged;

    #endregion

    #region Properties

    /// <summary>
    /// Both are reset to true in Awake and in StopLoadingTables. AllowDialogs is forwarded to
    /// TryChangeCurrentGame and to the first QuitToMenu in QuitAllTables.
    /// </summary>
    public static bool AllowDownload { get; set; }
    public static bool AllowDialogs { get; set; }

    #endregion

    #region Unity

    static TableManager()
    {
        PluginUtility.CreateSinglton<TableManager>();
    }

    private void Awake()
    {
        Instance = this;

        SetDefaultParams();

        var _Types = SupportedGamesPrebuild.GetInheritedTypes(typeof (TableLoader<>));

        if (_Types != null)
        {
            foreach (var _Pair in _Types)
            {
                // Each loader lives as a component on this same GameObject.
                var _Loader = (ITableLoader)gameObject.AddComponent(_Pair.Value);
                _Loader.Init(_Pair.Key, m_LockObject);
                m_Loaders.Add(_Pair.Key, _Loader);
            }
        }
    }

    /// <summary>
    /// Runs the queue every frame so that requests held back by the lock resume once it clears.
    /// </summary>
    private void Update()
    {
        ProcessLoadingQueue();
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The category is checked when called, before queueing. A GameID with no loader is dropped
    /// silently when the request runs.
    /// </summary>
    public void PlaySitnGo(GameID _GameID, ITournamentCategory _Category, Action _Close = null)
    {
        if (_Category == null)
        {
            Print.LogError("Category is empty");
            return;
        }

        EnqueueRequest(() =>
        {
            var _Loader = GetLoaderByGameID(_GameID);
            if (_Loader != null)
            {
                _Loader.PlaySitnGo(_Category, _Close);
            }
        });
    }

    public void PlayBoost(GameID _GameID, ITournamentCategory _Category, Action _Close = null)
    {
        if (_Category == null)
        {
            Print.LogError("Category is empty");
            return;
        }

        EnqueueRequest(() =>
        {
            var _Loader = GetLoaderByGameID(_GameID);
            if (_Loader != null)
            {
                _Loader.PlayBoost(_Category, _Close);
            }
        });
    }


    /// <summary>
    /// The tournament state is checked when the request runs, not when it is queued. If a view
    /// already shows an MTT table, that view is brought forward. Otherwise all playing tables are
    /// quit first, and only once none remain is the POKER loader asked to start. If the user
    /// declines to leave, the loader is never called.
    /// </summary>
    public void PlayMTT(Action _Close = null, IUISplashFactory _SplashFactory = null)
    {
        EnqueueRequest(() =>
        {
            if (TournamentManager.Instance.MTTStatus != MTTStatus.IN_TOURNAMENT)
            {
                return;
            }

            var _ViewWithMTT = GetTableView(_Table => _Table.IsMTT);
            if (_ViewWithMTT.IsNotNULL())
            {
                MultiviewManager.Instance.SwitchToView(_ViewWithMTT.Slot, true);
            }
            else
            {
                QuitAllTables(() =>
                {
                    var _Loader = GetLoaderByGameID(GameID.POKER);
                    if (_Loader != null)
                    {
                        _Loader.PlayMTT(_Close, _SplashFactory);
                    }
                });
            }
        });
    }

    public void PlayShootout(GameID _GameID, DeskType _Round, Action _Close = null)
    {
        EnqueueRequest(() =>
        {
            var _Loader = GetLoaderByGameID(_GameID);
            if (_Loader != null)
            {
                _Loader.PlayShootout(_Round, _Close);
            }
        });
    }

    public void PlayParty(GameID _GameID, PokerCategory _Category, bool _AutoRebuy, Action _Close = null)
    {
        if (_Category == null)
        {
            Print.LogError("Category is empty");
            return;
        }

        EnqueueRequest(() =>
        {
            var _Loader = GetLoaderByGameID(_GameID);
            if (_Loader != null)
            {
                _Loader.PlayParty(_Category, _AutoRebuy, _Close);
            }
        });
    }

    /// <summary>
    /// Games without a loader are opened through ExternalApp. Temporal tables keep the account's
    /// current game instead of switching to the table's game. The loader runs inside
    /// TryChangeCurrentGame's callback, which also receives the lock counter.
    /// </summary>
    public void Play(TableInfo _Table, int? _Place = null, Action _Return = null, ExternalApp.Location? _Location = null, bool _ChipsDialog = false, IUISplashFactory _SplashFactory = null)
    {
        EnqueueRequest(() =>
        {
            var _Loader = GetLoaderByGameID(_Table.GameID);
            if (_Loader != null)
            {
                Account.instance.TryChangeCurrentGame(_Table.IsTemporal ? Account.instance.CurrentGame : _Table.GameID,
                    _Game => _Loader.Play(_Table, _Place, _Return, _ChipsDialog, _SplashFactory), 
                    null, m_LockObject, AllowDialogs
                );
            }
            else
            {
                ExternalApp.OpenTable(_Table, _Location);
            }
        });
    }

    public void Create(TableInfo _Table, Action _Return, ExternalApp.Location? _Location = null, bool _ChipsDialog = false, IUISplashFactory _SplashFactory = null)
    {
        EnqueueRequest(() =>
        {
            var _Loader = GetLoaderByGameID(_Table.GameID);
            if (_Loader != null)
            {
                Account.instance.TryChangeCurrentGame(_Table.GameID,
                    _Game => _Loader.Create(_Table, _Return, _ChipsDialog, _SplashFactory),
                    null, m_LockObject, AllowDialogs
                );
            }
            else
            {
                ExternalApp.OpenTable(_Table, _Location);
            }
        });
    }

    public void Observe(TableInfo _Table, Action _Return, ExternalApp.Location? _Location = null, IUISplashFactory _SplashFactory = null)
    {
        EnqueueRequest(() =>
        {
            var _Loader = GetLoaderByGameID(_Table.GameID);
            if (_Loader != null)
            {
                Account.instance.TryChangeCurrentGame(_Table.IsTemporal ? Account.instance.CurrentGame : _Table.GameID,
                    _Game =>
                    {
                        // If a view already shows a table with the same ID, switch to it rather
                        // than open a second view.
                        if (SwitchToTableViewIfAvaliable(_Info => _Info.Session != null && _Info.Session.Table != null && _Info.Session.Table.ID == _Table.ID))
                        {
                            return;
                        }

                        _Loader.Observe(_Table, _Return, _SplashFactory);
                    },
                    null, m_LockObject, AllowDialogs);
            }
            else
            {
                ExternalApp.OpenTable(_Table, _Location);
            }
        });
    }

    public void PlayNow(GameID _GameID, Action _Return, bool _SwitchToTableIfAvaiale = true)
    {
        // Builds a TableInfo carrying only the GameID.
        PlayNow(new TableInfo { GameID = _GameID }, _Return, _SwitchToTableIfAvaiale);
    }

    public void PlayNow([NotNull] TableInfo _TableInfo, Action _Return, bool _SwitchToTableIfAvaiale = true)
    {
        EnqueueRequest(() =>
        {
            var _Loader = GetLoaderByGameID(_TableInfo.GameID);
            if (_Loader != null)
            {
                Account.instance.TryChangeCurrentGame(_TableInfo.GameID,
                    _GameID => _Loader.PlayNow(_TableInfo, _Return, _SwitchToTableIfAvaiale),
                    null, m_LockObject, AllowDialogs);
            }
            else
            {
                Print.LogError("Unsupported play now command for game " + _TableInfo.GameID);
            }
        });
    }

    /// <summary>
    /// Stops every loader and drops queued requests without running them. Clearing the changed flag
    /// means no completion event fires for the dropped batch. The lock counter and the defaults are
    /// reset as well.
    /// </summary>
    public void StopLoadingTables()
    {
        foreach (var _Pair in m_Loaders)
        {
            if (_Pair.Value != null)
            {
                _Pair.Value.StopLoading();
            }
        }

        m_RequestsQueue.Clear();
        m_RequestsQueueChanged = false;
        m_LockObject.Reset();

        SetDefaultParams();
    }

    /// <summary>
    /// Checks every slot except ALL. With the flag set, only a table where the account's ID is
    /// found among the players counts.
    /// </summary>
    public bool HasPlayingTables(bool _WherePlayerIsNotObserver = false)
    {
        foreach (MultiviewSlot _Slot in Enum.GetValues(typeof(MultiviewSlot)))
        {
            if (_Slot != MultiviewSlot.ALL && MenuUtils.IsTable(MultiviewManager.Instance.GetViewInSlot(_Slot)))
            {
                if (_WherePlayerIsNotObserver)
                {
                    var _Table = MultiviewManager.Instance.GetViewInSlot(_Slot) as Table;
                    if (_Table.GetPlayerByID(Account.instance.ID) != null)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        return false;
    }

    public IEnumerable<Table> GetPlayingTables()
    {
        // Excludes only tutorial tables that have a session. Tutorials without a session and all
        // other tables are included.
        return GetTableViews(_Table => !(_Table.IsTutorial && _Table.Session != null));
    }

    public bool HasTableView(TableInfo _Table = null)
    {
        // A null argument matches any table view.
        return HasTableView(_Info => _Table == null || (_Info.Session != null && _Info.Session.Table != null && _Info.Session.Table.ID == _Table.ID));
    }

    public bool HasTableView(Predicate<Table> _Predicate)
    {
        return GetTableView(_Predicate).IsNotNULL();
    }

    /// <summary>
    /// Not queued: this goes to the loader immediately, even while the queue is locked.
    /// </summary>
    public void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
    {
        var _Loader = GetLoaderByGameID(_Table.GameID);
        if (_Loader != null)
        {
            _Loader.RequestInfo(_Table, _Success, _Failed);
        }
        else
        {
            Print.LogError("Unsupported request info command for game " + _Table.GameID);
        }
    }

    public bool SwitchToTableViewIfAvaliable(TableInfo _Table)
    {
        return SwitchToTableViewIfAvaliable(_Info => _Table != null && (_Info.Session != null && _Info.Session.Table != null && _Info.Session.Table.ID == _Table.ID));
    }

    public bool SwitchToTableViewIfAvaliable(Predicate<Table> _Predicate)
    {
        var _Table = GetTableView(_Predicate);
        if (_Table.IsNotNULL())
        {
            MultiviewManager.Instance.SwitchToView(_Table.Slot, true);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Also bypasses the queue and the lock.
    /// </summary>
    public void Leave(TableInfo _Table, Action _Success)
    {
        var _Loader = GetLoaderByGameID(_Table.GameID);
        if (_Loader != null)
        {
            _Loader.Leave(_Table, _Success);
        }
        else
        {
            Print.LogError("Unsupported request info command for game " + _Table.GameID);
        }
    }

    public bool IsSupport(TableInfo _Table)
    {
        return IsSupport(_Table.GameID);
    }

    public IEnumerable<Table> GetTableViews(Predicate<Table> _Predicate)
    {
        // Views for which IsNULL is true are skipped. ToList fixes the result, so later changes to
        // the views do not alter it.
        return MultiviewManager.Instance.Views.OfType<Table>().Where(_Table => !_Table.IsNULL() && _Predicate(_Table)).ToList();
    }

    public Table GetTableView(Predicate<Table> _Predicate)
    {
        return MultiviewManager.Instance.Views.OfType<Table>().FirstOrDefault(_Table => !_Table.IsNULL() && _Predicate(_Table));
    }

    public Table GetTableView(TableInfo _Table)
    {
        return GetTableView(
            _Info => _Table != null && (_Info.Session != null && _Info.Session.Table != null && _Info.Session.Table.ID == _Table.ID)
        );
    }

    /// <summary>
    /// Decision order when the request runs: not in a tournament or an MTT view already open means
    /// nothing happens. No non-tutorial table with a session means PlayMTT queues a further
    /// request. Otherwise, in single-view mode, the first regular table is asked to switch to the
    /// MTT, and in either mode the MTT invite event is raised.
    /// </summary>
    public void StartMTT()
    {
        EnqueueRequest(() =>
        {
            if (TournamentManager.Instance.MTTStatus != MTTStatus.IN_TOURNAMENT)
            {
                return;
            }

            if (HasTableView(_Table => _Table.IsMTT))
            {
                return;
            }

            if (!HasTableView(_Table => _Table.Session != null && !_Table.IsTutorial))
            {
                PlayMTT();

                return;
            }


            if (!Account.instance.EnableMultiview)
            {
                var _Table = GetTableView(_T => _T.IsRegularTable);

                if (_Table.IsNotNULL())
                {
                    _Table.TrySwitchToMTT();
                }
            }

            EventSink.InvokeMTTInvite(new MTTInviteEventArgs());
        });
    }

    #endregion

    #region Private Methods

    private void SetDefaultParams()
    {
        AllowDownload = true;
        AllowDialogs = true;
    }

    /// <summary>
    /// Asks once through the first table's dialog, holding the lock so the queue waits. Example
    /// with three tables: the dialog uses the plural text key on slot ALL. On confirmation, tables
    /// two and three quit without dialogs, then the method calls itself. It re-reads the playing
    /// tables and runs _Complete once none remain. If not confirmed, the lock is released and
    /// _Complete never runs.
    /// </summary>
    private void QuitAllTables(Action _Complete)
    {
        var _Tables = GetPlayingTables().ToList();

        if (_Tables.Count == 0)
        {
            if (_Complete != null)
            {
                _Complete();
            }

            return;
        }

        if (m_LockObject != null)
        {
            m_LockObject.SetLock(true);
        }

        _Tables[0].QuitToMenu(false, AllowDialogs, null, _Tables.Count > 1 ? _Tables[0].DialogLeaveTablesForMTTTextKey : _Tables[0].DialogLeaveTableForMTTTextKey, _Confirmed =>
        {
            if (m_LockObject != null)
            {
                m_LockObject.SetLock(false);
            }

            if (_Confirmed)
            {
                for (var _I = 1; _I < _Tables.Count; _I++)
                {
                    _Tables[_I].QuitToMenu(false, false);
                }

                QuitAllTables(_Complete);
            }
        }, _Tables.Count > 1 ? MultiviewSlot.ALL : (MultiviewSlot?)null, true);
    }

    private void ProcessLoadingQueue()
    {
        // Each action is dequeued before it runs, and Locked is checked again after each one. An
        // action that takes the lock pauses the rest until a later Update.
        while (m_RequestsQueue.Any() && !m_LockObject.Locked)
        {
            m_RequestsQueue.Dequeue()();
        }

        // The changed flag limits the event to once per batch.
        if (!m_RequestsQueue.Any() && !m_LockObject.Locked && m_RequestsQueueChanged)
        {
            m_RequestsQueueChanged = false;

            if (OnProcessingTablesCompleted != null)
            {
                OnProcessingTablesCompleted();
            }
        }
    }

    /// <summary>
    /// True when a loader is registered for the game; ExternalApp fallbacks do not count.
    /// </summary>
    public bool IsSupport(GameID _GameID)
    {
        return GetLoaderByGameID(_GameID) != null;
    }

    private ITableLoader GetLoaderByGameID(GameID _ID)
    {
        ITableLoader _Result;
        m_Loaders.TryGetValue(_ID, out _Result);
        return _Result;
    }

    private void EnqueueRequest(Action _Request)
    {
        Print.Log(string.Format("Enqueued request. Amount {0}", m_RequestsQueue.Count));

        m_RequestsQueueChanged = true;
        m_RequestsQueue.Enqueue(_Request);
        // Processes right away when unlocked, so a request may finish before EnqueueRequest
        // returns.
        ProcessLoadingQueue();
    }

    #endregion
}
