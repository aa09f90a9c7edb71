/// <summary>
/// Handler type for raise events, called with a RaiseEventArgs.
/// </summary>
public delegate void RaiseEventHandler(RaiseEventArgs _Args);
