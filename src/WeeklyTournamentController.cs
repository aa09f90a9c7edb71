/// <summary>
/// Handler types for weekly tournament events: finished, invite and lost rank.
/// </summary>
public delegate void WeeklyTournamentFinishedEventHandler(WeeklyTournamentFinishedEventArgs _Args);
public delegate void WeeklyTournamentInviteEventHandler(WeeklyTournamentInviteEventArgs _Args);
public delegate void WeeklyTournamentLostRankEventHandler(WeeklyTournamentLostRankEventArgs _Args);
