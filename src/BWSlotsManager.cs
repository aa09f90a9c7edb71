/// <summary>
/// Handler types for slots players joining, leaving or spectating, each given its event args.
/// </summary>
public delegate void SlotsPlayerJoinEventHandler(SlotsPlayerJoinEventArgs _Args);
public delegate void SlotsPlayerLeaveEventHandler(SlotsPlayerLeaveEventArgs _Args);
public delegate void SlotsPlayerSpectateEventHandler(SlotsPlayerSpectateEventArgs _Args);
