/// <summary>
/// Signature for handlers that receive a BaccaratDealEventArgs when raised.
/// </summary>
public delegate void BaccaratDealEventHandler(BaccaratDealEventArgs _Args);
