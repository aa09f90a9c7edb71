/// <summary>
/// Handler types for reconnecting and returning from background, plus reel scale and region setting
/// modes.
/// </summary>
public delegate void ReconnectEventHandler(ReconnectEventArgs _Args);
public enum ReelsScaleMode
{
    FILL,
    FIT
}
public enum RegionSettingsType
{
    Default,
    Japan
}
public delegate void ReturnedFromBackgroundEventHandler();
