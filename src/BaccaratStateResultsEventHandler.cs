/// <summary>
/// Signature for handlers that receive a BaccaratStateResultsEventArgs when raised.
/// </summary>
public delegate void BaccaratStateResultsEventHandler(BaccaratStateResultsEventArgs _Args);
