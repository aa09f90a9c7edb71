/// <summary>
/// Handler type for stats update events.
/// </summary>
public delegate void StatsUpdatedEventHandler(StatsUpdatedEventArgs _Args);
