/// <summary>
/// Signature for handlers that receive a BaccaratPlayerFlipCardEventArgs when raised.
/// </summary>
public delegate void BaccaratPlayerFlipCardEventHandler(BaccaratPlayerFlipCardEventArgs _Args);
