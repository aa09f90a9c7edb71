/// <summary>
/// Signature for handlers that receive a BaccaratStateBetsEventArgs when raised.
/// </summary>
public delegate void BaccaratStateBetsEventHandler(BaccaratStateBetsEventArgs _Args);
