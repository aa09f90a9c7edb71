/*
 * Keeps the game client connected and logged in. Network events from EventSink drive it: a
 * successful connection sends a token login, and a successful login initializes the account and
 * game managers. Connection failures, login errors, cancellations and server disconnects all go to
 * CantConnectOrLogin. That method disconnects, clears pending requests and schedules one delayed
 * reconnect coroutine, and shows a disconnected dialog instead on the third consecutive failure.
 * m_Blocked records that the connection-lost overlay is shown, and only a successful login clears
 * it.
 */
using Network;
using Network.Packets;
using static Network.Packets.Login;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Connector : MonoBehaviour
{
	public static Connector Instance;

	public const int RECONNECT_TIMEOUT_AFTER_DISCONNECT = 2;

	public const int RECONNECT_ATTEMPTS = 1;

	private const float FORCE_RELOGIN_TIMEOUT_SECONDS = 1800f;

	/// <summary>
	/// When false, CantConnectOrLogin ignores further failures; Reconnect sets it back to true
	/// after its wait, so each reconnect cycle handles only one failure.
	/// </summary>
	private bool m_ConnectAfterDisconnet = true;

	/// <summary>
	/// Set when the server connection drops; while true the processing overlay is up and the
	/// inactivity relogin in Update is suppressed.
	/// </summary>
	private bool m_Blocked;

	/// <summary>
	/// Counts consecutive failed connects or logins; OnLoginSuccess resets it to zero.
	/// </summary>
	private int m_Attempts;

	private const int RECONNECT_TIMEOUT_REPEAT = 2;

	private const int DISCONNECT_BACKGROUND_TIMEOUT = 30;

	/// <summary>
	/// Real time of the last pause or resume callback, compared against a 30-second limit when
	/// returning from background.
	/// </summary>
	private float m_PauseTime;

	private Coroutine m_Invoke;

	private static Action s_UpdateFromBackgroundHandler;

	public bool Blocked
	{
		get
		{
			return this.m_Blocked;
		}
	}

	private void Awake()
	{
		Connector.Instance = this;
		UnityEngine.Object.DontDestroyOnLoad(this);
		EventSink.ConnectionSuccess += new ConnectionSuccessEventHandler(this.EventSink_ConnectionSuccess);
		EventSink.ConnectionFailed += new ConnectionFailedEventHandler(this.EventSink_ConnectionFailed);
		EventSink.DisconnectedFromServer += new DisconnectedFromServerEventHandler(this.EventSink_DisconnectedFromServer);
		EventSink.Reconnect += new ReconnectEventHandler(this.EventSink_Reconnect);
	}

	/// <summary>
	/// Unsubscribes everything Awake subscribed, and removes the connection overlay if it is still
	/// showing.
	/// </summary>
	private void OnDisable()
	{
		Print.Log("Connector: Connector destroy " + base.GetInstanceID());
		EventSink.ConnectionSuccess -= new ConnectionSuccessEventHandler(this.EventSink_ConnectionSuccess);
		EventSink.ConnectionFailed -= new ConnectionFailedEventHandler(this.EventSink_ConnectionFailed);
		EventSink.DisconnectedFromServer -= new DisconnectedFromServerEventHandler(this.EventSink_DisconnectedFromServer);
		EventSink.Reconnect -= new ReconnectEventHandler(this.EventSink_Reconnect);
		if (this.m_Blocked)
		{
			UIProcessing.DestroyInstance();
		}
	}

	/// <summary>
	/// Forces a relogin once the user has not interacted for more than 1800 seconds, but only while
	/// connected, not blocked and the account status is not Disconnect.
	/// </summary>
	private void Update()
	{
		if (Time.time - UIRender.Instance.LastInteractionTime > FORCE_RELOGIN_TIMEOUT_SECONDS && !this.Blocked && Account.instance.Status != AccountStatus.Disconnect && GameClient.instance.IsConnected)
		{
			MenuLogin.Relogin("RESTORE_AFTER_TIMEOUT", "TIMEOUT_REASON");
		}
	}

	private void OnDestroy()
	{
	}

	private void OnApplicationPause(bool _Pause)
	{
		// Runs on both pause and resume, because the parameter is not checked.
		this.m_PauseTime = Time.realtimeSinceStartup;
	}

	private void HWUtils_UpdateFromBackground()
	{
		// The this != null check uses Unity's overloaded equality, which is also true for a
		// destroyed component. Example: paused at 100 s and checked at 140 s gives 40 > 30, so the
		// client is disconnected.
		if (this != null && !(GameClient.instance == null) && Time.realtimeSinceStartup - this.m_PauseTime > 30f && GameClient.instance.IsConnected)
		{
			this.DisconnectWithFireEvent("TIMEOUT_REASON");
		}
	}

	private void EventSink_ConnectionSuccess()
	{
		if (this == null)
		{
			return;
		}
		Print.Log("Connector: EventSink_ConnectionSuccess");
		// Logs in with the stored auth token; success, error and cancel each get their own
		// callback.
		GameClient.instance.Send(new Network.Packets.LoginToken(Account.instance.AuthToken, new Action<Network.Packets.Login.ResponseArgs>(this.OnLoginSuccess), delegate(Network.Packets.Login.ErrorArgs _Error)
		{
			if (this == null)
			{
				return;
			}
			MetricsManager.LogMetric(MetricsEventType.LOGIN_ERROR, new Dictionary<string, object>
			{
				{
					"text",
					(_Error.Error.Text == null) ? string.Empty : _Error.Error.Text
				}
			});
			// Only when the error dialog helper returns false does the failure and reconnect path
			// run.
			if (!MenuUtils.ShowLoginErrorDialog(_Error, true))
			{
				this.CantConnectOrLogin();
			}
		}, new Action(this.OnLoginCancelled)));
	}

	private void EventSink_Reconnect(ReconnectEventArgs _Args)
	{
		if (this == null)
		{
			return;
		}
		GameClient.instance.ChangeServer(_Args.ServerID, true, false);
	}

	private void EventSink_ConnectionFailed(ConnectionFailedEventArgs _Args)
	{
		if (this == null)
		{
			return;
		}
		Print.LogError("Connector: EventSink_ConnectionFailed");
		this.CantConnectOrLogin();
	}

	private void EventSink_DisconnectedFromServer(DisconnectFromServerEventArgs _Args)
	{
		if (this == null)
		{
			return;
		}
		Print.LogError("Connector: EventSink_DisconnectedFromServer");
		this.ProcessDisconnectedFromServer(_Args);
	}

	private void OnLoginSuccess(Network.Packets.Login.ResponseArgs _Response)
	{
		if (this == null)
		{
			return;
		}
		// A value of 3 moves the client to the ServerID in the response and skips all
		// initialization below; the login is expected to repeat there.
		if (_Response.Value == 3)
		{
			GameClient.instance.ChangeServer(_Response.ServerID, false, true);
			return;
		}
		this.m_Attempts = 0;
		EventSink.InvokeProfileUpdate(new ProfileUpdateEventsArgs(_Response.Player));
		Account.instance.SetAuthData(_Response.AuthToken, Account.instance.LoginType);
		DailyQuestManager.Instance.Init(_Response.Quests, _Response.QuestsTimeout);
		ShopManager.instance.Init(_Response.ShopGroups, _Response.SellCoeff);
		CollectionManager.Instance.Init(_Response.Collections);
		AchievementManager.Instance.Init(_Response.AchievementGroups);
		CupManager.instance.Init(_Response.Cups, _Response.Pedestals);
		TournamentManager.Instance.Init(_Response.SitnGoTournamentCategories, _Response.ShootoutTournamentDeskTypes, _Response.PartyCategories, _Response.BoostCategories, _Response.MTTCategories, _Response.PartiesData, _Response.WeeklyTournaments, _Response.RouletteSitNGoTournaments, _Response.PartiesInfo, _Response.BoostTournaments, _Response.MTTTournaments, _Response.MTTData);
		if (PaymentManager.Instance != null)
		{
			PaymentManager.Instance.Reload();
			PaymentManager.Instance.SetupBonuses(_Response.PurchaseBonus, _Response.MarathonBonus);
		}
		Account.instance.Info.LotteryTicketsNum = _Response.Player.LotteryTicketsNum;
		Account.instance.MaxLotteryWin = _Response.MaxLotteryWin;
		Account.instance.ABTest = _Response.ABTest;
		// A login that follows a dropped connection also removes the overlay and reports the
		// connection as restored with the response's tables; in both branches queued requests are
		// resent.
		if (this.m_Blocked)
		{
			Print.Log("Connection state = TRUE");
			UIProcessing.DestroyInstance();
			GameClient.instance.ResendRequests();
			EventSink.InvokeConnectionState(new ConnectionStateEventArgs(true, _Response.Tables));
		}
		else
		{
			GameClient.instance.ResendRequests();
		}
		this.m_Blocked = false;
		EventManager.Instance.GetUserEvents(false);
		NewsFeed.NewsFeedCategoryManager.Instance.Init();
		MetricsManager.LogMetric(MetricsEventType.LOGIN, new Dictionary<string, object>
		{
			{
				"uid",
				Account.LastUID.ToString()
			}
		});
	}

	private void OnLoginCancelled()
	{
		if (this == null)
		{
			return;
		}
		Print.Log("[Connector] Login cancelled");
		this.CantConnectOrLogin();
	}

	/// <summary>
	/// All failure paths meet here; the flag guard makes repeated events during one cycle do
	/// nothing.
	/// </summary>
	private void CantConnectOrLogin()
	{
		if (!this.m_ConnectAfterDisconnet)
		{
			return;
		}
		this.m_ConnectAfterDisconnet = false;
		GameClient.instance.Disconnect(false, false);
		GameClient.instance.ClearRequests(false);
		// Post-increment: with 0 and then 1 the test is false and a reconnect runs, so only the
		// third failure (2 > 1) resets the count and shows the dialog, whose retry reconnects with
		// server resolution.
		if (this.m_Attempts++ > 1)
		{
			this.m_Attempts = 0;
			UIDialogDisconnected.Instantiate(delegate()
			{
				this.TryDisconnectAfterRepeat(true);
			}, new Action(GameManager.ApplicationQuit));
		}
		else
		{
			this.TryDisconnectAfterRepeat(false);
		}
	}

	private void TryDisconnectAfterRepeat(bool _ResolveServer)
	{
		Print.LogWarning("Connector: Invoke for reconnect. ResolveServer = " + _ResolveServer);
		// Only one reconnect can be pending; later requests are logged and dropped, so the first
		// _ResolveServer value wins.
		if (this.m_Invoke == null)
		{
			this.m_Invoke = base.StartCoroutine(this.Reconnect(_ResolveServer));
		}
	}

	private IEnumerator Reconnect(bool _ResolveServer)
	{
		// Two-second delay before failure handling is re-armed and the connection retried.
		yield return new WaitForSeconds(2f);
		Print.LogWarning("Connector: Reconnect");
		this.m_ConnectAfterDisconnet = true;
		// Cleared before Connect, so a reconnect requested from inside Connect is scheduled.
		this.m_Invoke = null;
		GameClient.instance.Connect(_ResolveServer);
		yield break;
	}

	private void DisconnectWithFireEvent(string _Reason = "")
	{
		if (TableManager.Instance == null)
		{
			return;
		}
		if (GameClient.instance == null)
		{
			return;
		}
		// Skips the disconnect while a table view is open.
		if (GameClient.instance.IsConnected && !TableManager.Instance.HasTableView())
		{
			GameClient.instance.DisconnectWithFireEvent(true, false, _Reason);
		}
	}

	private void ProcessDisconnectedFromServer(DisconnectFromServerEventArgs _Args)
	{
		if (this == null)
		{
			return;
		}
		Print.LogError("Connector: EventSink_DisconnectedFromServer");
		// Only the first disconnect of a blocked period shows the overlay and reports the lost
		// connection; later ones go straight to the retry logic.
		if (!this.m_Blocked)
		{
			Print.Log("Connector: Connection state = FALSE");
			UIProcessing.Instantiate(Language.Get("GENERAL_CONNECT_TO_SERVER", false, null));
			EventSink.InvokeConnectionState(new ConnectionStateEventArgs(false, null));
		}
		this.m_Blocked = true;
		this.CantConnectOrLogin();
	}
}
