using UnityEngine;

/// <summary>
/// One seat at a table: the player's data, money and place, and the chat balloon shown beside the
/// seat. Each game's seat (manual, host or tutorial) derives from it; the table creates the seat,
/// calls Initialize when the player sits down and Unitialize when the seat goes.
/// </summary>
public abstract class PlayerBase : UINodeObserver
{
	#region Values

	private Table m_SeatTable;

	#endregion

	#region Properties

	public abstract PlayerInfo Info { get; }

	public abstract double Money { get; set; }

	public abstract double LastWin { get; set; }

	public abstract int PlaceIndex { get; set; }

	/// <summary>
	/// Set once the player has left the seat; animations still running then skip the seat.
	/// </summary>
	public abstract bool Leave { get; set; }

	public abstract Gift Gift { get; set; }

	public abstract PlayerType Type { get; }

	public GUIChatView ChatView { get; protected set; }

	/// <summary>
	/// The table keeps who is muted, by player ID, so the mark outlives the seat.
	/// </summary>
	public bool Muted
	{
		get { return m_SeatTable != null && Info != null && m_SeatTable.IsPlayerMuted(Info.ID); }
		set
		{
			if (m_SeatTable != null && Info != null)
				m_SeatTable.SetPlayerMute(Info.ID, value);
		}
	}

	#endregion

	#region Operations

	public virtual void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
	{
		m_SeatTable = _Table;
	}

	/// <summary>
	/// The chat balloon goes with the seat.
	/// </summary>
	public virtual void Unitialize()
	{
		if (ChatView.IsNotNULL())
			Destroy(ChatView.gameObject);

		ChatView = null;
	}

	protected virtual void Update()
	{
	}

	#endregion
}
