/// <summary>
/// Handler types for timeout and tournament win events.
/// </summary>
public delegate void TimeOutEventHandler(TimeOutEventArgs _Args);
public delegate void TournamentWinEventHandler(TournamentWinEventArgs _Args);
