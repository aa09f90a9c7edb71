using System.Xml.Serialization;

public delegate void BoostTournamentInviteEventHandler(BoostTournamentInviteEventArgs _Args);

/// <summary>
/// Invitation to a boost tournament: buy-in and fee as separate longs, plus the player and rebuy
/// counts; a friend's invite (the inviting player) shows with the boost tournament's text, icon and
/// schedule.
/// </summary>
public class BoostTournamentInviteEventArgs : TournamentInviteEventArgs<BoostTournamentInfo>
{
	[XmlIgnore] protected override string InviteText { get { return Language.Get("NOTIFICATION_MESSAGE_INVITE_BOOST_TOURNAMENT"); } }
	[XmlIgnore] protected override string TableInviteText { get { return Language.Get("TABLE_MESSAGE_INVITE_BOOST_TOURNAMENT"); } }
	[XmlIgnore] protected override UIStyle Icon { get { return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_boost", true); } }
	[XmlIgnore] protected override TournamentSchedule<BoostTournamentInfo> Schedule { get { return TournamentManager.Instance.BoostSchedule; } }
	[XmlIgnore] public override string LogStatID { get { return "boost_tournament_invite_notification"; } }

	public BoostTournamentInviteEventArgs()
	{
	}

	public BoostTournamentInviteEventArgs(PlayerInfo _PlayerInfo) : base(_PlayerInfo) {}

	/// <summary>
	/// Playing the invite opens the boost tournament dialog.
	/// </summary>
	protected override void DoPlay()
	{
		UIDialogBoostTournament.Instantiate();
	}

	public int Category
	{
		get;
		set;
	}

	public long BuyIn
	{
		get;
		set;
	}
	
	public long Fee
	{
		get;
		set;
	}

	public int Players
	{
		get;
		set;
	}

	public int Rebuys
	{
		get;
		set;
	}

	public BoostTournamentInviteEventArgs(int _Category, long _BuyIn, long _Fee, int _Players, int _Rebuys)
	{
		Category = _Category;
		BuyIn = _BuyIn;
		Fee = _Fee;
		Players = _Players;
		Rebuys = _Rebuys;
	}
}
