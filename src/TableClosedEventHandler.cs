/// <summary>
/// Handler type for table closed events.
/// </summary>
public delegate void TableClosedEventHandler(TableClosedEventArgs _Args);
