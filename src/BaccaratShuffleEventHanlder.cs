/// <summary>
/// Signature for handlers that receive a BaccaratShuffleEventArgs when raised.
/// </summary>
public delegate void BaccaratShuffleEventHanlder(BaccaratShuffleEventArgs _Args);
