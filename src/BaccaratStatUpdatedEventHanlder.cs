/// <summary>
/// Signature for handlers that receive a BaccaratStatUpdatedEventArgs when raised.
/// </summary>
public delegate void BaccaratStatUpdatedEventHanlder(BaccaratStatUpdatedEventArgs _Args);
