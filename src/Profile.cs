/// <summary>
/// Handler type for profile update events, given a ProfileUpdateEventsArgs.
/// </summary>
public delegate void ProfileUpdateEventHandler(ProfileUpdateEventsArgs _Args);
