/// <summary>
/// Signature for handlers that receive a BaccaratDecisionEventArgs when raised.
/// </summary>
public delegate void BaccaratDescisionEventHandler(BaccaratDecisionEventArgs _Args);
