/// <summary>
/// Handler signatures for ante events, one public and one private args variant.
/// </summary>
public delegate void AnteEventHandler(AnteEventArgs _Args);

public delegate void AntePrivateEventHandler(AnteEventArgsPrivate _Args);
