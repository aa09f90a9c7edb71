using Network;

/// <summary>
/// The static event hub: server connection and application state events.
/// Each event has an InvokeX method that raises it; the event-args classes and the parsers of
/// server messages call those, and every subscriber is called in the order it subscribed.
/// </summary>
public static partial class EventSink
{
	#region Connection

	public static event ConnectionSuccessEventHandler ConnectionSuccess;
	public static void InvokeConnectionSuccess() { ConnectionSuccess?.Invoke(); }

	public static event ConnectionFailedEventHandler ConnectionFailed;
	public static void InvokeConnectionFailed(ConnectionFailedEventArgs _Args) { ConnectionFailed?.Invoke(_Args); }

	public static event ConnectionStateEventHandler ConnectionState;
	public static void InvokeConnectionState(ConnectionStateEventArgs _Args) { ConnectionState?.Invoke(_Args); }

	public static event DisconnectedFromServerEventHandler DisconnectedFromServer;
	public static void InvokeDisconnectedFromServer(DisconnectFromServerEventArgs _Args) { DisconnectedFromServer?.Invoke(_Args); }

	public static event ReconnectEventHandler Reconnect;
	public static void InvokeReconnect(ReconnectEventArgs _Args) { Reconnect?.Invoke(_Args); }

	public static event CrossloginEventHandler Crosslogin;
	public static void InvokeCrosslogin() { Crosslogin?.Invoke(); }

	public static event ReturnedFromBackgroundEventHandler ReturnedFromBackground;
	public static void InvokeReturnedFromBackground() { ReturnedFromBackground?.Invoke(); }

	public static event MultiviewAnimatedEventHandler MultiviewAnimated;
	public static void InvokeMultiviewAnimated() { MultiviewAnimated?.Invoke(); }

	#endregion
}
