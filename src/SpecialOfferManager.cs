/// <summary>
/// Handler type for special offer start events.
/// </summary>
public delegate void SpecialOfferStartedEventHandler(SpecialOfferStartedEventArgs _Args);
