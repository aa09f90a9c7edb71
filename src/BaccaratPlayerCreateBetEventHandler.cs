/// <summary>
/// Signature for handlers that receive a BaccaratPlayerCreateBetEventArgs when raised.
/// </summary>
public delegate void BaccaratPlayerCreateBetEventHandler(BaccaratPlayerCreateBetEventArgs _Args);
