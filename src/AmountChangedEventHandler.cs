/// <summary>
/// Signature for handlers that receive an AmountChangedEventArgs when raised.
/// </summary>
public delegate void AmountChangedEventHandler(AmountChangedEventArgs _Args);
