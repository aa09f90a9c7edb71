/// <summary>
/// Signature for handlers that receive an AcceptedAsBuddyEventArgs when raised.
/// </summary>
public delegate void AcceptedAsBuddyEventHandler(AcceptedAsBuddyEventArgs _Args);
