/// <summary>
/// Callback raised when an achievement is earned.
/// </summary>
public delegate void AchievementGotEventHandler(AchievementGotEventArgs _Args);
