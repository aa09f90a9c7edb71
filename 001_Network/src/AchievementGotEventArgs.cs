/// <summary>
/// Callback raised when an achievement is earned.
/// </summary>
public delegate void AchievementGotEventHandler(AchievementGotEventArgs _Args);

/// <summary>
/// The player earned an achievement. The history keeps its ID and whether its reward was
/// claimed; Achievement rebuilds the earned achievement from them.
/// </summary>
public class AchievementGotEventArgs : ServerEventArgs
{
	public AchievementGotEventArgs()
	{
	}

	public AchievementGotEventArgs(bool _Offline, System.DateTime _Date, ulong _ID, Achievement _Achievement) : base(_Offline, _Date, _ID)
	{
		AchievementID = _Achievement.ID;
		Claimed = _Achievement.Claimed;
	}

	public ulong AchievementID { get; set; }

	public bool Claimed { get; set; }

	[System.Xml.Serialization.XmlIgnore]
	public Achievement Achievement
	{
		get { return new Achievement(AchievementID, true, Claimed); }
	}

	[System.Xml.Serialization.XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.Achievements; }
	}
}
