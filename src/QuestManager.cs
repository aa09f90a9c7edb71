/// <summary>
/// Handler types for quest updates and for a new quest day starting.
/// </summary>
public delegate void QuestUpdatedEventHandler(QuestUpdatedEventArgs _Args);
public delegate void QuestsNewDayStartedEventHandler(QuestsNewDayStartedEventArgs _Args);
