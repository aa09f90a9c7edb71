/*
 * Signs the player in to the game server and then restores their tables before showing the main
 * menu. Guest, credential and auth-token logins all go through LoginConnect with a callback that
 * sends their login packet; social login waits for SocialManager instead. LoginConnect starts
 * WaitForConnect, which waits for a connection, retrying through a dialog. WaitForConnect then
 * starts WaitForLogin, which sends the packet, handles disconnects and server switches, and
 * resolves the shared static m_GameLoginCommon. Starting a new login cancels an unresolved
 * previous one, and cancel handlers on that deferred stop its connect and login waits. Given the
 * server's table list, OnLoginSuccess rejoins tables within multiview limits, and OnTablesLoaded
 * and InstantiateDefaultViews finish the move to the main menu.
 */
using Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Promises;
using UnityEngine;

using Network.Packets;
using Packets = Network.Packets;

public class LoginManager : MonoBehaviour {

    public enum LoginWorkflow
    {
        Manual,
        OnlyAuto,
        Auto
    }

    static private LoginManager m_Instance;
    /// <summary>
    /// Static and resolved once by CheckSocialManager, so SocialLogin calls made earlier wait for
    /// it and later ones proceed at once.
    /// </summary>
    private static readonly Deferred m_SocialReady = new Deferred();

    public static LoginManager Instance {
        get {
            if (m_Instance == null) {
                m_Instance = Utility.CreateObject<LoginManager>(null, "LoginManager");
            }
            return m_Instance;
        }
    }

    private void Start() {
        StartCoroutine(CheckSocialManager());
    }

    /// <summary>
    /// Checks once per frame, at the end of the frame, until SocialManager.Instance exists.
    /// </summary>
    private IEnumerator CheckSocialManager()
    {
        while (SocialManager.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }
        Print.Log("LoginManager got social manager ready");
        m_SocialReady.Success();
    }

    /// <summary>
    /// The one login attempt in progress, replaced on each LoginConnect. WaitForConnect and
    /// WaitForLogin resolve it or hang cancel handlers on it.
    /// </summary>
    static private Deferred<Packets.Login.ResponseArgs> m_GameLoginCommon;

    /// <summary>
    /// Can be set from outside but read only inside this class.
    /// </summary>
    public string WebToken {
        private get;
        set;
    }


    Deferred<WebPlatform> m_GetWebPlatform = null;

    public LoginWorkflow Workflow
    {
        get
        {
            return (Account.AutoLogin ? LoginWorkflow.Auto : LoginWorkflow.Manual);
        }
    }

    /// <summary>
    /// The social login starts only after m_SocialReady has resolved.
    /// </summary>
    public Promise<Packets.Login.ResponseArgs> SocialLogin(bool _RecieveEmails)
    {
        return m_SocialReady.Then(()=>
        {
            return SocialManager.Instance.GameLogin(_RecieveEmails);
        });
    }

    /// <summary>
    /// Clears any stored auth token and marks the account as guest before connecting. The callback
    /// runs only once connected and wraps the packet's success, error and cancel callbacks in a
    /// Deferred.
    /// </summary>
    public Promise<Packets.Login.ResponseArgs> GuestLogin(bool _RecieveEmails) {

        Account.instance.SetAuthData(string.Empty, AccountType.Guest);
        return
            LoginConnect(() =>
                {
                    Deferred<Packets.Login.ResponseArgs> sendLoginPacket = new Deferred<Packets.Login.ResponseArgs>();
                    GameClient.instance.Send(new LoginGuest(PlayerNick.Default, _RecieveEmails,
                    (args) =>
                    {
                        sendLoginPacket.Success(args);
                    },
                    (_Error) =>
                    {
                        // The deferred fails with the server's error text, and the login error
                        // dialog is shown at the same point.
                        sendLoginPacket.Fail(_Error.Error.Text);
                        MenuUtils.ShowLoginErrorDialog(_Error, false);
                    },
                    () =>
                    {
                        sendLoginPacket.Cancel();
                    }));

                    return sendLoginPacket;
                }
            );
    }

    /// <summary>
    /// Same flow as GuestLogin but with credentials. The login name is stored only after the whole
    /// chain, including Account.DoLogin, has succeeded.
    /// </summary>
    public Promise<Packets.Login.ResponseArgs> PokerLogin(string _Login, string _Password, bool _RecieveEmails) {
        Account.instance.SetAuthData(string.Empty, AccountType.Roulette);
        var pokerLogin =
            LoginConnect(() =>
                {
                    Deferred<Packets.Login.ResponseArgs> sendLoginPacket = new Deferred<Packets.Login.ResponseArgs>();
                    GameClient.instance.Send(new Packets.Login(_Login, _Password, _RecieveEmails,
                    (args) =>
                    {
                        sendLoginPacket.Success(args);
                    },
                    (_Error) =>
                    {
                        sendLoginPacket.Fail(_Error.Error.Text);
                        MenuUtils.ShowLoginErrorDialog(_Error, false);
                    },
                    () =>
                    {
                        sendLoginPacket.Cancel();
                    }));

                    return sendLoginPacket;
                }
            );
        pokerLogin.OnSuccess(() =>
            {
                Account.instance.Login = _Login;
            });
        return pokerLogin;
    }

    // Try to login with auth token if we have it or as guest.
    public Promise<Packets.Login.ResponseArgs> AutoLogin()
    {
        Print.Log("LoginManager.AutoLogin");
        // A non-empty token means token login; AuthTokenLogin clears the token on failure, so the
        // next AutoLogin falls back to guest.
        if (!string.IsNullOrEmpty(Account.instance.AuthToken))
        {
            Print.Log("LoginManager uses AuthToken");
            return AuthTokenLogin();
        }

        Print.Log("LoginManager uses guest login");
        return GuestLogin(true);
    }

    /// <summary>
    /// Marks the account as processing and turns off table downloads and dialogs until
    /// InstantiateDefaultViews turns them back on.
    /// </summary>
    public void OnLoginSuccess(TableInfo[] _Tables) {
        Account.instance.Status = AccountStatus.Processing;
        Print.Log("Complete login process: " + (_Tables != null ? _Tables.Length : 0));
        MultiviewManager.Instance.DetachAllViews();

        TableManager.AllowDownload = false;
        TableManager.AllowDialogs = false;
        TableManager.Instance.OnProcessingTablesCompleted += OnTablesLoaded;

        int spawnedSingleTables = 0, spawnedCommonTables = 0;

        int maxSingleTables, maxCommonTables, maxTables;

        // With multiview in Mode2, up to 2 temporal and 2 common tables are allowed, 2 in total.
        // Other multiview modes allow 1 of each, 2 in total, and without multiview only 1 table is
        // allowed. For example, in Mode2 with three temporal tables, the first two are joined and
        // the third is left.
        if (Account.instance.EnableMultiview)
        {
            if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
            {
                maxSingleTables = 2;    maxCommonTables = 2;
            }
            else
            {
                maxSingleTables = 1;    maxCommonTables = 1;
            }
            maxTables = 2;
        }
        else
        {
            maxSingleTables = maxCommonTables = maxTables = 1;
        }

        // Copying to a list lets the sort run without reordering the caller's array.
        List<TableInfo> tables = (_Tables != null && _Tables.Length > 0) ? _Tables.ToList() : new List<TableInfo>();
        if (tables.Count > 0) {
            // Sort tables by priority
            tables.Sort(new TablesLoadingPriorityComparer());

            // Load tables with priority (tournaments -> cash/parties)
            foreach (var tableInfo in tables) {
                // MTT tables are neither joined nor left here; OnTablesLoaded and
                // InstantiateDefaultViews deal with them.
                if(tableInfo.IsMTT){ // skip MTT, create later
                    continue;
                }
                bool isEnteredTable = false;
                if (tableInfo.IsTemporal) {
                    if (spawnedSingleTables < maxSingleTables && spawnedSingleTables + spawnedCommonTables < maxTables) {
                        isEnteredTable = TryJoinTable(tableInfo);
                    }
                    spawnedSingleTables += isEnteredTable ? 1 : 0;
                } else {
                    if (spawnedCommonTables < maxCommonTables && spawnedSingleTables + spawnedCommonTables < maxTables) {
                        isEnteredTable = TryJoinTable(tableInfo);
                    }
                    spawnedCommonTables += isEnteredTable ? 1 : 0;
                }
                // Any table not joined, whether over the limits or unsupported, is left.
                if (!isEnteredTable) {
                    TableManager.Instance.Leave(tableInfo, null);
                }
            }
        }

        // If nothing was joined, OnTablesLoaded is called directly instead of waiting for
        // OnProcessingTablesCompleted.
        if (spawnedSingleTables + spawnedCommonTables == 0) {
            OnTablesLoaded();
        }
    }

    /// <summary>
    /// Unsubscribes first so that it runs once per login. If the player is in a tournament with a
    /// free slot, it asks for the MTT table. It plays that table when it is on the same server or
    /// no non-tutorial table with a session is open, and waits for processing before showing the
    /// default views. Every other outcome goes straight to InstantiateDefaultViews.
    /// </summary>
    void OnTablesLoaded() {

        TableManager.Instance.OnProcessingTablesCompleted -= OnTablesLoaded;

        if ( (TournamentManager.Instance.MTTStatus == MTTStatus.IN_TOURNAMENT) && MenuTournaments.HasFreeSlotForMTT() ) {
            GameClient.instance.Send(new PlayNowPokerMTT(
                    (_TableInfo) => {
                        if ( (_TableInfo != null) && (_TableInfo.IsSameServerID || !TableManager.Instance.HasTableView(_Table => (_Table.Session != null) && !_Table.IsTutorial))) {
                            TableManager.Instance.OnProcessingTablesCompleted += InstantiateDefaultViews;
                            TableManager.Instance.Play(_TableInfo);
                        } else {
                            InstantiateDefaultViews();
                        }
                    },
                    (_Error) => {
                        InstantiateDefaultViews();
                    },
                    () => {
                        InstantiateDefaultViews();
                    }
                ));
        } else {
            InstantiateDefaultViews();
        }
    }

    /// <summary>
    /// Removing this handler matters when OnTablesLoaded subscribed it before playing an MTT table.
    /// </summary>
    void InstantiateDefaultViews()
    {
        StatisticManager.LogApplicationLoaded("main_menu");
        
        Account.instance.Status = AccountStatus.Logged;

        TableManager.AllowDownload = true;
        TableManager.AllowDialogs = true;
        TableManager.Instance.OnProcessingTablesCompleted -= InstantiateDefaultViews;

        MultiviewManager.Instance.InstantiateDefaultViews();

        // Second attempt to create MTT tables
        if (TournamentManager.Instance.MTTStatus == MTTStatus.IN_TOURNAMENT)
        {
            // Starts the MTT when the player is still in a tournament but no MTT view exists, for
            // example after the PlayNowPokerMTT request failed or was cancelled.
            if (!TableManager.Instance.HasTableView(_Table => _Table.IsMTT))
            {
                TableManager.Instance.StartMTT();
            }
        }

        Print.Log("Remove login splash");
        UISplash.DestroyInstance();

        // The lottery prize is shown only when no non-tutorial table with a session is open and no
        // tutorial is running. It is reset to 0 so that it is shown once.
        if (!TableManager.Instance.HasTableView(_Table => (_Table.Session != null) && !_Table.IsTutorial) &&
            !UIMultiviewTutorial.TutorialInProgress())
        {
            if(RemoteConfig.DailyBonusUnavailable || Account.instance.MarathonInfo == null)
            {
                if (Account.instance.LotteryPrize > 0)
                {
                    EventSink.InvokeEverydayLottery(
                        new EverydayLotteryEventArgs(false, DateTime.Now, (ulong)UnityEngine.Random.Range(0, 5000), (long)Account.instance.LotteryPrize, Language.Get("MESSAGES_EVENT_EVERY_DAY_LOTTERY_TEXT"))
                        );
                    Account.instance.LotteryPrize = 0;
                }
            }
        }
    }

    /// <summary>
    /// Returns false only for unsupported tables. It plays when the player is seated or the table
    /// is single, otherwise it observes, and returns true once either call is made.
    /// </summary>
    bool TryJoinTable(TableInfo _Table)
    {
        if (!TableManager.Instance.IsSupport(_Table))
        {
            return false;
        }
        
        if(_Table.HasPlayer(Account.instance.ID) || _Table.IsSingle)
            TableManager.Instance.Play(_Table);
        else 
            TableManager.Instance.Observe(_Table, MenuMain.Instantiate);

        return true;
    }

    Promise<Packets.Login.ResponseArgs> AuthTokenLogin()
    {
        var authTokenLogin = LoginConnect(() =>
        {
            Print.Log("LoginManager.AuthTokenLogin");
            Deferred<Packets.Login.ResponseArgs> sendLoginPacket = new Deferred<Packets.Login.ResponseArgs>();
            GameClient.instance.Send(new Packets.LoginToken(Account.instance.AuthToken,
            (args) =>
            {
                sendLoginPacket.Success(args);
            },
            (errorArgs) =>
            {
                sendLoginPacket.Fail(errorArgs.Error.Text);
                MenuUtils.ShowLoginErrorDialog(errorArgs, false);
            },
            () =>
            {
                sendLoginPacket.Cancel();
            }));

            // Clearing the token while keeping the login type makes the next AutoLogin use guest
            // login.
            sendLoginPacket.OnFail(()=>
            {
                Account.instance.SetAuthData(string.Empty, Account.instance.LoginType);
            });

            sendLoginPacket.OnSuccess(() =>{Print.Log("Auth token login success");});
            sendLoginPacket.OnFail(()=>{Print.Log("Auth token login failed");});
            sendLoginPacket.OnCancel(()=>{Print.Log("Auth token login cancelled");});

            return sendLoginPacket;
        });

        authTokenLogin.OnSuccess(() => { Print.Log("AuthTokenLogin success!"); });

        return authTokenLogin;
    }

    /// <summary>
    /// Cancels an unresolved previous attempt, then registers WaitForConnect before calling Connect
    /// so the connection events are not missed. On failure it disconnects, clears pending requests
    /// and events, logs a metric and turns off auto-login. On success it runs DoLogin and
    /// increments the login counter, then returns a new deferred resolved with the same args.
    /// </summary>
    public static Promise<Packets.Login.ResponseArgs> LoginConnect(Func<Deferred<Packets.Login.ResponseArgs>> _SendLoginPacket) {
        if (m_GameLoginCommon != null && !m_GameLoginCommon.IsResolved)
            m_GameLoginCommon.Cancel();
        m_GameLoginCommon = new Deferred<Packets.Login.ResponseArgs>();

        WaitForConnect(_SendLoginPacket);
        GameClient.instance.Connect(true);

        Action<string> logFail = (_Error) => {
            GameClient.instance.Disconnect(false);
            GameClient.instance.ClearRequests(true);
            GameClient.instance.ClearEvents();

            MetricsManager.LogMetric(
                MetricsEventType.LOGIN_ERROR,
                new Dictionary<string, object> {
                    { "text", _Error ?? string.Empty }
                }
            );

            Account.AutoLogin = false;
       };

        m_GameLoginCommon.OnFail(logFail);
        m_GameLoginCommon.OnSuccess(()=>{Print.Log("gameLoginCommon success!");});

        // The Then callback takes no argument, so the response is captured by the preceding
        // OnSuccess and read inside Then.
        Packets.Login.ResponseArgs args = null;
        return m_GameLoginCommon.OnSuccess((_Args) => { args = _Args; }).Then(() => {
            Account.instance.DoLogin(args);

            Account.instance.IncreaseLoginCounter();

            var promise = new Deferred<Packets.Login.ResponseArgs>();
            promise.Success(args);

            return promise;
        });
    }

    /// <summary>
    /// Runs after WaitForConnect sees a connection, and calls the supplied factory to send the
    /// packet.
    /// </summary>
    private static void WaitForLogin(Func<Deferred<Packets.Login.ResponseArgs>> _SendLoginPacket) {
        Print.Log("LoginManager.WaitForLogin");
        Deferred<Packets.Login.ResponseArgs> gameClientLoginAttempt = _SendLoginPacket();

        bool isLoginCancelled = false;
        m_GameLoginCommon.OnCancel(() => {
            isLoginCancelled = true;
            gameClientLoginAttempt.Cancel();
        });

        bool isDisconnected = false;
        DisconnectedFromServerEventHandler dcHandler = null;
        // A disconnect during login marks the attempt, drops pending requests and shows the retry
        // dialog. Retrying removes this handler and starts a new connect-then-login cycle on the
        // same m_GameLoginCommon.
        dcHandler = (DisconnectFromServerEventArgs a) => {
            isDisconnected = true;
            GameClient.instance.ClearRequests(false);
            ShowErrorRetryDialog(() => {
                EventSink.DisconnectedFromServer -= dcHandler;
                WaitForConnect(_SendLoginPacket);
                GameClient.instance.Connect(true);
            });
        };

        EventSink.DisconnectedFromServer += dcHandler;
        gameClientLoginAttempt.OnResolved(() => {
                EventSink.DisconnectedFromServer -= dcHandler;
        });

        gameClientLoginAttempt.OnSuccess((_Response) => {
                // A response Value of 3 does not finish the login: it sets up a new connection
                // wait and switches to _Response.ServerID, so the packet is sent again there. Any
                // other value succeeds the shared deferred and stores the returned token.
                if(_Response.Value == 3) {
                    WaitForConnect(_SendLoginPacket);
                    GameClient.instance.ChangeServer(_Response.ServerID, false, true);
                } else {
                    m_GameLoginCommon.Success(_Response);
                    Account.instance.SetAuthData(_Response.AuthToken, Account.instance.LoginType);
                }
            }
        );

        gameClientLoginAttempt.OnFail((_Error) => {
                // After a disconnect, failures are ignored because the retry dialog now controls
                // the flow.
                if (!isDisconnected)
                    m_GameLoginCommon.Fail(_Error);
           }
        );

        gameClientLoginAttempt.OnCancel((_Error) => {
                // A cancel that is neither from a disconnect nor from cancelling the whole login
                // is handled like a disconnect: the client disconnects and dcHandler shows the
                // retry dialog.
                if(!isDisconnected && !isLoginCancelled) {
                    GameClient.instance.Disconnect(false);
                    dcHandler(new DisconnectFromServerEventArgs(false, "cancelled"));
                }
            }
        );
    }

    /// <summary>
    /// connectToServer resolves on ConnectionSuccess. A failure or disconnect shows the retry
    /// dialog, and retrying resets the counter and reconnects. Cancelling the shared login cancels
    /// this wait too.
    /// </summary>
    private static void WaitForConnect(Func<Deferred<Packets.Login.ResponseArgs>> _SendLoginPacket) {
        Print.Log("LoginManager.WaitForConnect");
        Deferred<string> connectToServer = new Deferred<string>();

        m_GameLoginCommon.OnCancel(() => {
            connectToServer.Cancel();
        });

        int connectionAttempts = 0;
        ConnectionFailedEventHandler failHandler = null;
        DisconnectedFromServerEventHandler dcHandler = null;

        {
            failHandler = (ConnectionFailedEventArgs a) => {
                connectionAttempts++;
                if(connectionAttempts >= 1) {
                    ShowErrorRetryDialog(() => {
                        connectionAttempts = 0;
                        GameClient.instance.Connect(true);
                    });
                }
                else {
                    GameClient.instance.Connect(true);
                }
            };

            // A disconnect while connecting is treated as a connection failure with the same
            // reason.
            dcHandler = (a) => {
                failHandler(new ConnectionFailedEventArgs(a.Reason));
            };
        }

        EventSink.ConnectionSuccess += connectToServer.Success;
        EventSink.ConnectionFailed += failHandler;
        EventSink.DisconnectedFromServer += dcHandler;

        // Handlers are removed once this deferred resolves, so later connection events do not
        // reach this attempt.
        connectToServer.OnResolved(() => { // restore after success and fail
                EventSink.ConnectionSuccess -= connectToServer.Success;
                EventSink.ConnectionFailed -= failHandler;
                EventSink.DisconnectedFromServer -= dcHandler;
        });

        connectToServer.OnSuccess(() => {
            MetricsManager.LogMetric(
                MetricsEventType.CONNECTED,
                new Dictionary<string, object> {
                    { "desired_uid", Account.LastUID.ToString() }
                }
            );
        });

        connectToServer.OnSuccess(() => { WaitForLogin(_SendLoginPacket); });
    }

    /// <summary>
    /// The dialog either retries or quits the application.
    /// </summary>
    private static void ShowErrorRetryDialog(Action _Retry) {
        UIDialogDisconnected.Instantiate(_Retry, GameManager.ApplicationQuit);
    }

    /// <summary>
    /// Non-null entries come before null ones, and tournaments before other tables. Among
    /// tournaments, non-MTT comes before MTT, because false sorts before true. Among other tables,
    /// parties come first. For example, cash, MTT, party and a non-MTT tournament sort to non-MTT
    /// tournament, MTT, party, cash.
    /// </summary>
    private class TablesLoadingPriorityComparer : IComparer<TableInfo> {
        public int Compare(TableInfo _Info0, TableInfo _Info1) {
            if (_Info0 == null && _Info1 == null) {
                return 0;
            } else if (_Info1 == null) {
                return -1;
            } else if (_Info0 == null) {
                return 1;
            }

            if (_Info0.IsTournament == _Info1.IsTournament) {
                return _Info0.IsTournament ? _Info0.IsMTT.CompareTo(_Info1.IsMTT) : _Info1.IsParty.CompareTo(_Info0.IsParty);
            } else {
                return _Info1.IsTournament.CompareTo(_Info0.IsTournament);
            }
        }
    }
}
