/// <summary>
/// Handler types for small blind events, one public and one private.
/// </summary>
public delegate void SmallBlindEventHandler(SmallBlindEventArgs _Args);
public delegate void SmallBlindPrivateEventHandler(SmallBlindEventArgsPrivate _Args);
