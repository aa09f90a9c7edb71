/// <summary>
/// Signature for handlers that receive a BalanceUpdateEventsArgs when raised.
/// </summary>
public delegate void BalanceUpdateEventHandler(BalanceUpdateEventsArgs _Args);
