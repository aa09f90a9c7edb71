/// <summary>
/// Signature for handlers that receive a BaccaratPlayerJoinEventArgs when raised.
/// </summary>
public delegate void BaccaratPlayerJoinEventHandler(BaccaratPlayerJoinEventArgs _Args);
