/*
 * Keeps one game-server connection alive from a Unity component and drives all of it from Update.
 * The server address comes from launch parameters or an HTTP lookup against a CM host. Resolve
 * callbacks and timeouts report back only through m_ServerResolved and m_WaitForReconnect, and the
 * next Update turns them into a socket connect or a retry. While the TCP net state runs, Update
 * delivers resolved request replies and buffered server events, pings for server time and drops a
 * silent link. Requests stay in m_Requests by ID until ProcessPacket marks them resolved, a
 * timeout or clear cancels them, or ResendRequests sends them again.
 */
global using Core;
using Network;
namespace Core
{
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DnsEndPoint = global::DnsEndPoint;

public class GameClient : MonoBehaviour
    /*================================================*/
    #region Constants
    /*================================================*/

{
    /// <summary>
    /// Seconds before ResolveServerTimeout gives up on a pending CM lookup and flags a retry for
    /// Update.
    /// </summary>
    private const float RESOLVE_SERVER_TIMEOUT = 5f;
	/// <summary>
	/// Update retries a lookup while m_ResolveAttemptCounter is below this. GetCMUrl raises the
	/// counter once per lookup, so after the fourth lookup fails the round ends: either the server
	/// ID is dropped and a new round starts, or the failure is reported.
	/// </summary>
	private const int RESOLVING_TRY_NUM = 4;
    /// <summary>
    /// Compared against m_NetState.Time minus packet.SendTime in CheckPackagesTimeout, so it is in
    /// the net state's time units.
    /// </summary>
    private const float PACKET_TIMEOUT = 30f;
    /// <summary>
    /// Delay for the Invoke of NotifyFailedConnectionTimeout after a new net state is created; the
    /// first Running frame cancels it.
    /// </summary>
    private const float CONNECTION_TIMEOUT = 15f;
    private const string CONNECTION_SECRET = "CONNECTION_SECRET_PLACEHOLDER";
    /// <summary>
    /// Seconds without any received data, measured from m_NetState.LastReceivedTime, before Update
    /// drops the link with TIMEOUT_REASON.
    /// </summary>
    private const double TIMEOUT_RECV_DISCONNECT = 15.0;
    /// <summary>
    /// Minimum seconds of realtimeSinceStartup between two GetTime pings.
    /// </summary>
    private const double SEND_PING_RATE = 5.0;

    #endregion

    /*================================================*/
    #region Public members variables
    /*================================================*/

    public static GameClient instance = null;
    
    /// <summary>
    /// Reason passed with the disconnect event when the receive timeout fires, so handlers can tell
    /// it apart from other drops.
    /// </summary>
    public const string TIMEOUT_REASON = "TIMEOUT_REASON";

    #endregion

    /*================================================*/
    #region Private members
    /*================================================*/

    private readonly Dictionary<Int32, Network.Packet> m_Requests = new Dictionary<Int32, Network.Packet>();

    /// <summary>
    /// Indices 1 to 3 of generated cmN hosts already tried in the current round. GetCMUrl clears it
    /// once all three are used, and a successful resolve clears it too.
    /// </summary>
    private readonly List<Int32> m_CMResolveFailMap = new List<Int32>();

    /// <summary>
    /// Default endpoint until a lookup or a launch endpoint replaces it; Connect opens the socket
    /// to whatever this holds.
    /// </summary>
    private DnsEndPoint m_EndPoint = new DnsEndPoint(AppConfig.CM4_SERVER_HOST, 2043);

    /// <summary>
    /// Null while disconnected; each socket Connect replaces it. Update checks it for null again
    /// after each call that can disconnect.
    /// </summary>
    private volatile Network.NetState m_NetState = null;

    /// <summary>
    /// True once m_EndPoint holds the result of the current lookup; Connect opens a socket only in
    /// that case and otherwise starts a lookup.
    /// </summary>
    private Boolean m_ServerResolved = false;
    /// <summary>
    /// Set by lookup results and timeouts and consumed once by Update. Disconnect clears it, so a
    /// pending retry is dropped.
    /// </summary>
    private Boolean m_WaitForReconnect = false;
    /// <summary>
    /// Generation counter for CM lookups. Each ResolveServer captures a new value, and Disconnect
    /// and ResolveServerTimeout bump it, so callbacks from older lookups return without effect.
    /// </summary>
    private Int32 m_CMResolveID = 0;
    /// <summary>
    /// When non-empty, GetCMUrl returns it before any other choice. The attempt counter is then not
    /// raised, so Update keeps retrying lookups without ending a round.
    /// </summary>
    private String m_CMUrlCustom = null;

    /// <summary>
    /// Sent as the server query parameter of the lookup; set by ChangeServer and cleared by Update
    /// when a round of attempts fails.
    /// </summary>
    private String m_ServerID = String.Empty;
    /// <summary>
    /// Server ID of the last successful resolve; ChangeServer with a check refuses to switch to it
    /// again.
    /// </summary>
    private String m_LastConnectedServerID = String.Empty;

    private Int32 m_ResolveAttemptCounter;
    /// <summary>
    /// Server clock minus local clock in milliseconds, refreshed by every ping reply and added in
    /// ServerTime.
    /// </summary>
    private Int64 m_ClientServerTimeDiff;

    // Ping
    private Single m_PingSendTime = 0f; // Timer
    /// <summary>
    /// True while a GetTime ping is outstanding. Every one of its three callbacks clears it, so at
    /// most one ping is in flight.
    /// </summary>
    private Boolean m_SendingPing; // Flag for sending

    /// <summary>
    /// Shared by all instances and read or written only through ConnectedServerID under
    /// m_ConnectedServerLock.
    /// </summary>
    private static String m_ConnectedServerID = null;
    private static readonly System.Object m_ConnectedServerLock = new UnityEngine.Object();

    /// <summary>
    /// Receives the round-trip value of every successful GetTime ping.
    /// </summary>
    private readonly Integral m_PingTime = new Integral(2);

    #endregion

    /*================================================*/
    #region Launch params
    /*================================================*/

    private DnsEndPoint m_LaunchServerInfo = null;
    /// <summary>
    /// When true, the launch endpoint is used for one resolve and then dropped, so later resolves
    /// go through the HTTP lookup.
    /// </summary>
    private Boolean m_CleanServerInfo;

    #endregion

    /*================================================*/
    #region Public members
    /*================================================*/

    public DnsEndPoint EndPoint { get { return this.m_EndPoint; } }

    /// <summary>
    /// True only while a net state exists and reports Running; a Connecting state still counts as
    /// not connected.
    /// </summary>
    public Boolean IsConnected
    {
        get { return this.m_NetState != null && this.m_NetState.State == Network.NetState.Status.Running; }
    }

    public Integral PingTime { get { return this.m_PingTime; } }

    public static String ConnectedServerID
    {
        get { lock (GameClient.m_ConnectedServerLock) return GameClient.m_ConnectedServerID; } 
        set { lock (GameClient.m_ConnectedServerLock) GameClient.m_ConnectedServerID = value; }
    }

    /// <summary>
    /// Local Unix milliseconds shifted by the last measured offset. For example, if the local clock
    /// read 1,000,000 when the server replied 1,000,250, the offset is 250 and ServerTime runs 250
    /// ms ahead of ClientTime.
    /// </summary>
    public Int64 ServerTime { get { return (Int64)Utility.GetUnixMilliTimeStamp() + m_ClientServerTimeDiff; } }

    public Int64 ClientTime { get { return (Int64)Utility.GetUnixMilliTimeStamp(); } }

    private String ServerRequestCommandHttp
    {
        // The path ends with '&' so that Utility.GetRequestParams can be appended. Each read draws
        // a new random value, so the path logged in OnResolveServerSuccess differs from the one
        // that was sent.
        get { return String.Format("/{0}?server={1}&rand={2}&json=1&", ExtensionGameID.GetName(AppConfig.APP_ID), m_ServerID, Utility.LongRandom(0, Int64.MaxValue, new System.Random())); }
    }

    #endregion

    /*================================================*/
    #region MonoBehaviour overrides
    /*================================================*/

    private void Awake()
    {
        // The last GameClient to wake becomes the static instance.
        GameClient.instance = this;
    }
    
    private void OnApplicationQuit()
    {
        Print.Log("[GameClient] Application quit");
        // Passing false disposes the net state without sending a Quit packet.
        this.Disconnect(false);
    }

    private void Update()
    {
        // A lookup has finished with an endpoint. Because m_ServerResolved is true, Connect(false)
        // goes straight to opening the socket instead of starting another lookup.
        if (this.m_ServerResolved && this.m_WaitForReconnect)
        {
            Print.Log(String.Format("m_resolved: {0}, waitForReconnect: {1}", this.m_ServerResolved, this.m_WaitForReconnect));
            Print.Log("GameClient connect 2");
            m_ResolveAttemptCounter = 0;
            this.Connect(false);
            this.m_WaitForReconnect = false;
        }

        // The lookup failed or timed out. This branch cannot run in the same frame as the one
        // above, because that branch clears the flag.
        if (!this.m_ServerResolved && this.m_WaitForReconnect)
        {
            Print.Log(String.Format("m_resolved: {0}, waitForReconnect: {1}", this.m_ServerResolved, this.m_WaitForReconnect));
			this.m_WaitForReconnect = false;
			// Worked example: the counter goes 1, 2, 3 and 4 across four failed lookups. On the
			// fourth failure 4 < 4 is false, so the else branch ends the round.
			if(m_ResolveAttemptCounter < RESOLVING_TRY_NUM) this.ResolveServerHostHttp();
			else
			{
                m_ResolveAttemptCounter = 0;
                // After a failed round for a specific server, the ID is dropped and a new round
                // starts without one. Failure is reported only when no server ID was set.
                if (!string.IsNullOrEmpty(m_ServerID))
                {
                    m_ServerID = string.Empty;
                    m_LastConnectedServerID = string.Empty;
                    this.ResolveServerHostHttp();
                }
                else
                {
		        	this.NotifyFailedConnection("Stop trying connect to CM");
                }
			}
        }

        if (this.m_NetState != null)
        {
            this.m_NetState.Update();

            if (this.m_NetState.State == Network.NetState.Status.Running)
            {
                // A still-pending timeout invoke marks the first Running frame.
                // NotifySuccessConnection cancels it, so success is reported once per connection.
                if (this.IsInvoking("NotifyFailedConnectionTimeout")) // One time notification
                {
                    // Cancel of the invokation of NotifyFailedConnectionTimeout
                    this.NotifySuccessConnection();
                }

                // Checked again because success handlers and reply handlers run above can
                // disconnect and null m_NetState.
                if (this.m_NetState != null && this.m_NetState.State == Network.NetState.Status.Running)
                    this.ProcessNetState();

                if (this.m_NetState != null && this.m_NetState.State == Network.NetState.Status.Running)
                {
                    // Ping processing
                    if (UnityEngine.Time.realtimeSinceStartup - this.m_PingSendTime > SEND_PING_RATE && this.m_SendingPing == false)
                    {
                        this.m_PingSendTime = UnityEngine.Time.realtimeSinceStartup;
                        this.m_SendingPing = true;
                        this.Send(new Network.Packets.GetTime((_ServerTime, _PingTime) =>
                        {
                            m_PingTime.Add(_PingTime);
                            // The offset is taken against the local clock at the moment the reply
                            // arrives.
                            m_ClientServerTimeDiff = _ServerTime - (Int64)Utility.GetUnixMilliTimeStamp();
                            m_SendingPing = false;
                        }, () =>
                        {
                            // The other two callbacks only release the flag, so the next ping can
                            // go out after the rate interval.
                            this.m_SendingPing = false;
                        }, () =>
                        {
                            this.m_SendingPing = false;
                        }));
                    }

                    // Timeout recv processing
                    if (new TimeSpan(DateTime.Now.Ticks - this.m_NetState.LastReceivedTime).TotalSeconds > TIMEOUT_RECV_DISCONNECT)
                    {
                        this.DisconnectWithFireEvent(false, false, TIMEOUT_REASON);
                    }
                }
            }
            else
            {
                // Tracks whether a branch below already raised an event, so that the teardown at
                // the end does not raise a second one.
                Boolean eventHandled = false;

                if (this.m_NetState.State == Network.NetState.Status.Disconnect)
                {
                    // The event arguments are built first to capture the state reason.
                    // ProcessNetState then still delivers replies and events that arrived before
                    // the drop, and the disconnect event is raised after them.
                    DisconnectFromServerEventArgs eventArgs = new DisconnectFromServerEventArgs(false, this.m_NetState.StateReason);
                    this.ProcessNetState();
                    eventHandled = true;

                    EventSink.InvokeDisconnectedFromServer(eventArgs);
                }
                else if (this.m_NetState.State == Network.NetState.Status.CantConnect)
                {
                    // A failed connect raises only ConnectionFailed; the teardown below then runs
                    // without a disconnect event.
                    ConnectionFailedEventArgs eventArgs = new ConnectionFailedEventArgs(this.m_NetState.StateReason);
                    eventHandled = true;

                    EventSink.InvokeConnectionFailed(eventArgs);
                }

                // Any state other than Connecting ends here with the net state disposed. A
                // disconnect event is raised only for states not handled above.
                if (this.m_NetState != null && this.m_NetState.State != Network.NetState.Status.Connecting)
                {
                    DisconnectFromServerEventArgs eventArgs = new DisconnectFromServerEventArgs(false, this.m_NetState.StateReason);
                    this.Disconnect(false);
                    
                    if (!eventHandled)
                        EventSink.InvokeDisconnectedFromServer(eventArgs);
                }
            }
        }

        // Runs every frame, even while not Running; it does nothing when no net state exists.
        this.CheckPackagesTimeout();
    }

    private void OnDestroy()
    {
        // Disposes without sending a Quit packet and leaves pending requests untouched.
        if (this.m_NetState != null) this.m_NetState.Dispose("Close application");
    }

    #endregion

    /*================================================*/
    #region Connect, Disconnect & ChangeServer
    /*================================================*/

    public void DisconnectWithFireEvent(Boolean _Quit, Boolean _Temporary, String _Reason = "")
    {
        // With _Temporary set, Disconnect sends Quit(true) before disposing, and the event carries
        // the temporary flag.
        Disconnect(_Quit, _Temporary);
        EventSink.InvokeDisconnectedFromServer(new DisconnectFromServerEventArgs(_Temporary, _Reason));
    }

	public void ChangeServer(String _ServerID, Boolean _ResendPackets, Boolean _CheckPreviousConnection)
    {
        Print.Log(String.Format("ChangeServer from '{0}' to '{1}', ResendPackets: {2}",
                GameClient.ConnectedServerID, _ServerID, _ResendPackets));

        if (_CheckPreviousConnection)
        {
            // Compared against the last successfully resolved ID. The refusal is reported without
            // disconnecting, and the current link stays up.
            if (_ServerID == m_LastConnectedServerID)
            {
                NotifyFailedConnection(String.Format("You're connected to {0} server already!", _ServerID), false);
                return;
            }
        }

        // Marking the server unresolved makes the next Connect run a lookup that carries the new
        // server ID.
        m_ServerID = _ServerID;
        m_ServerResolved = false;
        // With resend, the temporary disconnect keeps m_Requests so ResendRequests can replay
        // them. Otherwise every pending request is cancelled.
        if (_ResendPackets)
			DisconnectWithFireEvent(false, true);
        else
        {
            Disconnect(false);
            ClearRequests(true);
        }
    }

    public void ChangeCustomCM(String _CMUrlCustom)
    {
        Print.Log(String.Format("[GameClient] CM changed to '{0}'", _CMUrlCustom));
        // The lookup state is reset so the next lookup uses the custom URL, and every pending
        // request is cancelled.
        this.m_CMUrlCustom = _CMUrlCustom;
        this.m_ServerResolved = false;
        this.m_ResolveAttemptCounter = 0;
        DisconnectWithFireEvent(false, false);
        ClearRequests();
    }

    public void Connect(Boolean _ResolveServerForced)
    {
        Print.Log(String.Format("Connect, forced resolve: {0}", _ResolveServerForced));
        if (_ResolveServerForced)
            this.m_ServerResolved = false;

        // Disconnect first disposes any old net state, cancels pending timers and bumps
        // m_CMResolveID, so nothing from a previous attempt can act on this one.
        this.Disconnect(false);
        // While unresolved, only a lookup starts here; its result sets the flags and Update calls
        // Connect again to open the socket.
        if(!m_ServerResolved) ResolveServerHostHttp();
        else
        {
            this.m_NetState = new Network.NetStateTCPSocket(m_EndPoint, CONNECTION_SECRET);
            this.Invoke("NotifyFailedConnectionTimeout", CONNECTION_TIMEOUT);
        }
    }

    public void Disconnect(Boolean _Quit, Boolean _Temporary = false)
    {
        Print.Log("[GameClient] Disconnect, Quit: " + _Quit + "; Temporary: " + _Temporary);
        // Works when there is no net state. The timers, the reconnect flag and the lookup
        // generation are reset either way, which invalidates any in-flight lookup callback.
        if (this.m_NetState != null)
        {
            if (_Quit || _Temporary)
                this.m_NetState.Send(new Network.Packets.Quit(_Temporary));
            this.m_NetState.Dispose("External call");
        }

        this.m_NetState = null;
        this.CancelInvoke("NotifyFailedConnectionTimeout");
        this.CancelInvoke("ResolveServerTimeout");
        this.m_WaitForReconnect = false;
        this.m_CMResolveID++;
    }

    #endregion

    /*================================================*/
    #region Packages handle
    /*================================================*/

    public Int32 Send(Network.Packet _Packet)
    {
        // A request is registered before the send and even when the link is down, so it stays
        // tracked for ResendRequests, ClearRequests or a reply. A repeated ID replaces the earlier
        // entry.
        if (_Packet.IsRequest)
            lock (this.m_Requests) this.m_Requests[_Packet.ID] = _Packet;

        if (this.m_NetState != null && this.m_NetState.State == Network.NetState.Status.Running)
        {
            // OnSendPacket is called only when the net state accepts the packet.
            if (this.m_NetState.Send(_Packet)) _Packet.OnSendPacket();
        }
        else
        {
            string errorStr = "m_NetState == null";
            if (this.m_NetState != null)
                errorStr = "m_NetState.State == " + this.m_NetState.State;

            Print.LogError("Send fail: " + errorStr + "Packet: " + _Packet.Data);
        }
        return _Packet.ID;
    }

    public void ResendRequests()
    {
        lock (this.m_Requests)
        {
            // The dictionary is copied and cleared first because Send adds each packet back into
            // m_Requests. The lock is re-entrant, so this works from inside it.
            Dictionary<Int32, Network.Packet> requests = new Dictionary<Int32, Network.Packet>(this.m_Requests);
            this.m_Requests.Clear();

            foreach (Network.Packet packet in requests.Values)
            {
                if (packet.Resend)
                {
                    // A resendable packet that already has a reply gets its handler run instead of
                    // a new send. A non-resendable packet is cancelled.
                    if (packet.Resolved) packet.ResponseHandler();
                    else this.Send(packet);
                }
                else
                {
                    // invoke packet handler for on cancel event
                    packet.InvokeCancel();
                }
            }
        }
    }

    public void ClearRequests(Boolean _IncludeResended = true)
    {
        lock (this.m_Requests)
        {
        // Iterates over a copy because removing from the dictionary while enumerating it would
        // throw.
        Dictionary<Int32, Network.Packet> requests = new Dictionary<Int32, Network.Packet>(this.m_Requests);

        foreach (Network.Packet packet in requests.Values)
        {
            // With _IncludeResended false, packets flagged for resend stay pending and
            // uncancelled.
            if (!_IncludeResended && packet.Resend) continue;
            this.m_Requests.Remove(packet.ID);
            packet.InvokeCancel();
            // invoke packet handler for on cancel event
        }
        }
    }

    #endregion

    /*================================================*/
    #region Events handle
    /*================================================*/
    private readonly Network.NetEvent[] m_Events = new Network.NetEvent[]
        {
            new Network.EventNotify(),
            new Network.EventServer(),
        };

    /// <summary>
    /// Actions produced by ProcessEvent, possibly from another thread, which is why it is locked;
    /// they are run in order by ProcessNetState.
    /// </summary>
    private readonly Queue<Action> m_EventBuffer = new Queue<Action>();

    public void ClearEvents()
    {
        lock (m_EventBuffer) m_EventBuffer.Clear();
    }
    #endregion

    /*================================================*/
    #region Launch Params
    /*================================================*/

    public void SetLaunchServerInfo(DnsEndPoint _LaunchServerInfo, Boolean _CleanServerInfo)
    {
        // Consumed by ResolveServerHostHttp, which uses this endpoint instead of the HTTP lookup.
        this.m_LaunchServerInfo = _LaunchServerInfo;
        this.m_CleanServerInfo = _CleanServerInfo;
    }

    #endregion

    /*================================================*/
    #region Private methods
    /*================================================*/
    private void NotifySuccessConnection()
    {
        // Cancelling the invoke also tells Update that success has already been reported.
        this.CancelInvoke("NotifyFailedConnectionTimeout");
        EventSink.InvokeConnectionSuccess();
    }

    private void NotifyFailedConnection(String _Reason, Boolean _Disconnect = true)
    {
        Print.LogError("[GameClient] Failed connection: " + _Reason);
        // ChangeServer passes false to report a refusal while keeping the current link.
        if (_Disconnect)
        {
            this.CancelInvoke("NotifyFailedConnectionTimeout");
            this.Disconnect(false);
        }
        EventSink.InvokeConnectionFailed(new ConnectionFailedEventArgs(_Reason));
    }

    private void NotifyFailedConnectionTimeout()
    {
        this.NotifyFailedConnection("Cancel connection by timeout");
    }

    private void ProcessNetState()
    {
		// Nothing is delivered while a scene table loads. The check is repeated after each
		// handler, which can start loading, and anything not yet delivered waits for a later
		// frame.
		if (SceneTableLoader.IsLoading) return;
        lock (this.m_Requests)
        {
            // The keys are copied because entries are removed inside the loop.
            List<Int32> ids = this.m_Requests.Keys.ToList();

            foreach (Int32 id in ids)
            {
                Network.Packet packet;
                if (this.m_Requests.TryGetValue(id, out packet) && packet.Resolved)
                {
                    this.m_Requests.Remove(id);
                    packet.ResponseHandler();
					if (SceneTableLoader.IsLoading) return;
                }
            }
        }

        // Server events run only while the account is logged in or registering; otherwise they
        // stay queued.
        if (Account.instance.Status == AccountStatus.Logged || Account.instance.Status == AccountStatus.Registration)
        {
            lock (this.m_EventBuffer)
            {
                while (this.m_EventBuffer.Count != 0)
                {
                    Action handler = this.m_EventBuffer.Dequeue();
                    if (handler != null)
                    {
                        // A throwing handler is logged so the events behind it still run.
                        try
                        {
                            handler();
                        }
                        catch (Exception ex)
                        {
                            Print.LogError("Error on event invokation: " + ex);
                        }
                    }
                    if (SceneTableLoader.IsLoading) return;
                }
            }
        }
    }

    /// <summary>
    /// Handlers are tried in m_Events order, and the first one that returns an action claims the
    /// packet. It returns false when none does, and nothing is queued.
    /// </summary>
    public Boolean ProcessEvent(XContainer _Packet, long _Tick)
    {
        foreach (Network.NetEvent eventHandler in this.m_Events)
        {
            Action response = eventHandler.ParseEvent(_Tick, _Packet);
            if (response != null)
            {
                lock (this.m_EventBuffer)
                    this.m_EventBuffer.Enqueue(response);
                return true;
            }
        }
        return false;
    }

    public Boolean ProcessPacket(XContainer _Packet)
    {
        // Replies are matched by the ID attribute of the /R/R element. Int32.Parse throws on a
        // non-numeric ID.
        XElement rpcInfo = _Packet.SelectSingleElement("/R/R");

        if (rpcInfo != null)
        {
            XAttribute id = rpcInfo.Attribute("ID");

            if (id != null)
            {
                Int32 packetId = Int32.Parse(id.Value);

                lock (this.m_Requests)
                {
                Network.Packet request;
                // The reply is parsed here, but its handler runs later in ProcessNetState on the
                // Update thread. It returns false for an unknown ID, such as a request that
                // already timed out.
                if (this.m_Requests.TryGetValue(packetId, out request))
                {
                    request.ResponseParser(_Packet);
                    request.Resolved = true;
                    return true;
                }
                }
            }
        }

        return false;
    }

    private void OnResolveServerSuccess(String _Response)
    {
        try
        {
            Print.Log(String.Format("CM request: {0}", ServerRequestCommandHttp));
            Print.Log(String.Format("CM response: {0}", _Response));
            // Expects a JSON object such as {"host":"h","port":2043} with an optional config
            // object. Any missing key or wrong type throws into the catch below, which schedules a
            // retry.
            Dictionary<String, System.Object> dict = MiniJSON.Deserialize(_Response) as Dictionary<String, System.Object>;
            if (dict == null) throw new Exception("Object reference not set to an instance of an object");

            String server;
            if (dict.ContainsKey("host")) server = dict["host"] as String;
            else throw new Exception("Cant find host key");

            Int32 port;
            // MiniJSON gives integers as Int64, so the value is unboxed as Int64 and then narrowed
            // to Int32.
            if (dict.ContainsKey("port")) port = (Int32)(Int64)dict["port"];
            else throw new Exception("Cant find port key");

            this.m_EndPoint = new DnsEndPoint(server, port);

            // A failing config update is ignored so that a valid host and port still count as a
            // successful resolve.
            try
            {
                if (dict.ContainsKey("config") && dict["config"] is Dictionary<String, System.Object>)
                    RemoteConfig.Update((Dictionary<String, System.Object>)dict["config"]);
            }
            catch (Exception) { }

            Print.Log("Obtained server adress: " + this.m_EndPoint);

            MetricsManager.LogMetric(MetricsEventType.CM_RECEIVED,
                new Dictionary<String, System.Object>() { { "url", m_EndPoint.Host } });

            // Update sees these flags next frame and opens the socket. The attempt counter and the
            // tried-host set restart, and this server ID becomes the last connected one.
            this.m_ServerResolved = true;
            this.m_WaitForReconnect = true;
            this.m_ResolveAttemptCounter = 0;
            m_LastConnectedServerID = m_ServerID;
            m_CMResolveFailMap.Clear();
        }
        catch (Exception ex)
        {
            Print.LogError("Obtain server host response error: " + ex.Message);
            MetricsManager.LogMetric(MetricsEventType.CM_ERROR);
            // A malformed response counts as a failed attempt; Update decides whether to retry.
            this.m_ServerResolved = false;
            this.m_WaitForReconnect = true;
        }
		Print.Log("End server host resolve");
    }

    private void OnResolveServerFailed(String _Error)
    {
        Print.Log("Obtain server host error: " + _Error);
        MetricsManager.LogMetric(MetricsEventType.CM_ERROR);
        // Same outcome as a malformed response: Update retries or ends the round.
        this.m_ServerResolved = false;
        this.m_WaitForReconnect = true;
    }

    /// <summary>
    /// Applies the same success bookkeeping as OnResolveServerSuccess, but with a ready endpoint
    /// and no config update.
    /// </summary>
    private void OnLaunchServerResolve(DnsEndPoint _ServerInfo)
    {
        try
        {
            Print.Log(String.Format("OnLaunchServerResolve: {0}", _ServerInfo));
            m_EndPoint = _ServerInfo;

            MetricsManager.LogMetric(MetricsEventType.CM_RECEIVED,
                new Dictionary<String, System.Object>() { { "url", m_EndPoint.Host } });

            this.m_ServerResolved = true;
            this.m_WaitForReconnect = true;
            this.m_ResolveAttemptCounter = 0;
            m_LastConnectedServerID = m_ServerID;
            m_CMResolveFailMap.Clear();
        }
        catch (Exception ex)
        {
            Print.LogError("Obtain server host response error: " + ex.Message);
            MetricsManager.LogMetric(MetricsEventType.CM_ERROR);
            this.m_ServerResolved = false;
            this.m_WaitForReconnect = true;
        }
        Print.Log("End server host resolve");
    }

    private void ResolveServerHostHttp()
    {
        if (m_LaunchServerInfo != null)
        {
            DnsEndPoint launchServerInfo = m_LaunchServerInfo;
            // The local copy keeps the endpoint for this call even when the field is cleared for
            // single use.
            if (m_CleanServerInfo) m_LaunchServerInfo = null;

            OnLaunchServerResolve(launchServerInfo);
			return;
        }

        ResolveServer();
    }

    private void ResolveServer()
    {
        // The timeout is armed before the request and cancelled by the callback of the matching
        // lookup only.
        Invoke("ResolveServerTimeout", RESOLVE_SERVER_TIMEOUT);

        String cmUrl = GetCMUrl();
        Print.Log(String.Format("[GameClient] Current CM Host is '{0}'", cmUrl));

        // A captured generation that no longer matches means Disconnect or a timeout superseded
        // this lookup, and its callback returns early.
        Int32 resolveID = ++this.m_CMResolveID;
        IPAddress ip;
        // An IP literal is queried with the raw HttpClient on port 20011. A host name is queried
        // with HttpManager over https.
        if (IPAddress.TryParse(cmUrl, out ip))
        {
            HttpClient.GET("resolve CM", cmUrl, 20011,
                   this.ServerRequestCommandHttp + Utility.GetRequestParams(false), _Request =>
                   {
                       if (resolveID != m_CMResolveID) return;

                       this.CancelInvoke("ResolveServerTimeout");
                       if (String.IsNullOrEmpty(_Request.Error) &&
                           !String.IsNullOrEmpty(_Request.Text))
                       {
                           this.OnResolveServerSuccess(_Request.Text);
                       }
                       else
                       {
                           this.OnResolveServerFailed(_Request.Error);
                       }
                   });
        }
        else
        {
            HttpManager.GET("resolve CM",
                            String.Format("https://{0}{1}{2}",
                                          cmUrl,
                                          this.ServerRequestCommandHttp,
                                          Utility.GetRequestParams(false)),
                            _Request =>
                            {
                                if (resolveID != m_CMResolveID) return;

                                this.CancelInvoke("ResolveServerTimeout");
                                if (String.IsNullOrEmpty(_Request.Error) &&
                                    !String.IsNullOrEmpty(_Request.Text))
                                {
                                    this.OnResolveServerSuccess(_Request.Text);
                                }
                                else
                                {
                                    this.OnResolveServerFailed(_Request.Error);
                                }
                            },
                            false, true);
        }

        MetricsManager.LogMetric(MetricsEventType.CM_REQUEST,
            new Dictionary<String, System.Object>() { { "url", cmUrl } });
    }

    /// <summary>
    /// Bumping the generation makes a late reply from this lookup return early, and the flags have
    /// Update retry.
    /// </summary>
    private void ResolveServerTimeout()
    {
        CancelInvoke("ResolveServerTimeout");
        ++this.m_CMResolveID;

        m_ServerResolved = false;
        m_WaitForReconnect = true;
    }

    /// <summary>
    /// The order of choice is: the custom URL; on the first attempt of a round, or when forced, the
    /// remote alternative address and then the default host; otherwise an untried generated cm1,
    /// cm2 or cm3 host.
    /// </summary>
    private String GetCMUrl()
    {
        if (!string.IsNullOrEmpty(m_CMUrlCustom))
            return m_CMUrlCustom;
                
        // After all three generated hosts are tried, the set restarts so that the search loop
        // below always finds a free index.
        if (this.m_CMResolveFailMap.Count >= 3) this.m_CMResolveFailMap.Clear();

        ++this.m_ResolveAttemptCounter;
        if (this.m_ResolveAttemptCounter == 1 || RemoteConfig.ServerAltForce)
        {
            if (!String.IsNullOrEmpty(RemoteConfig.ServerAltAddress))
                return RemoteConfig.ServerAltAddress;
            else if (!String.IsNullOrEmpty(AppConfig.CM4_SERVER_HOST))
                return AppConfig.CM4_SERVER_HOST;
        }

        // Range with int arguments excludes 4, so the start is 1, 2 or 3. The loop steps 1 to 2 to
        // 3 to 1 until it finds an untried index; for example, with {2,3} tried and a start of 2,
        // it visits 3 and then picks 1.
        Int32 ind = UnityEngine.Random.Range(1, 4);
        for (; this.m_CMResolveFailMap.Contains(ind); ind = ind % 3 + 1) { }

        this.m_CMResolveFailMap.Add(ind);
        return String.Format("cm{0}.{1}", ind, AppConfig.AUTOMATION_DOMAIN_NAME);
    }

    private void CheckPackagesTimeout()
    {
        // With no net state nothing times out, so requests queued while disconnected wait for
        // ResendRequests or ClearRequests.
        if (this.m_NetState == null) return;
        double timeNow = this.m_NetState.Time;

        lock (this.m_Requests)
        {
            List<Int32> ids = this.m_Requests.Keys.ToList();

            foreach (Int32 id in ids)
            {
                Network.Packet packet;
                // Only packets with a non-negative SendTime are timed.
                if (this.m_Requests.TryGetValue(id, out packet) && packet.SendTime >= 0.0)
                {
                    // For example, a packet sent at 100 is cancelled at 131, because 31 exceeds
                    // 30.
                    if (timeNow - packet.SendTime > GameClient.PACKET_TIMEOUT)
                    {
                        this.m_Requests.Remove(id);
                        packet.InvokeCancel();
                    }
                }
            }
        }
    }

    #endregion
}
}
