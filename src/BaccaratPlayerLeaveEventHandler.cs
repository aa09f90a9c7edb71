/// <summary>
/// Signature for handlers that receive a BaccaratPlayerLeaveEventArgs when raised.
/// </summary>
public delegate void BaccaratPlayerLeaveEventHandler(BaccaratPlayerLeaveEventArgs _Args);
