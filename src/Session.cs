/*
 * Holds the state of one table session: the table, whether the player only watches, a return
 * callback, and play-now and auto-rebuy flags. Table type queries go through the table and read as
 * false or a default when there is none. Changing Spectate raises SpectateChanged with the new
 * value.
 */
using System;

public class Session
{
	private bool m_Spectate;

	private bool m_GameInProcess;

	public bool? AutoRebuyEnabled
	{
		get;
		set;
	}

	public TableInfo Table
	{
		get;
		set;
	}

	public Action Return
	{
		get;
		private set;
	}

	public bool IsPlayNow
	{
		get;
		private set;
	}

	/// <summary>
	/// Latches true the first time GameInProcess is set to true and is not reset here, so it still
	/// reports a past game after GameInProcess goes back to false.
	/// </summary>
	public bool GameWasInProcess
	{
		get;
		private set;
	}

	public bool GameInProcess
	{
		get
		{
			return m_GameInProcess;
		}
		set
		{
			m_GameInProcess = value;
			if (value)
			{
				GameWasInProcess = true;
			}
		}
	}

	public bool IsSingle
	{
		get
		{
			// A session with no table, as built by CreateSingle, counts as single.
			return Table == null || Table.Places == 1;
		}
	}

	public bool Spectate
	{
		get
		{
			return m_Spectate;
		}
		// The event fires on every assignment, even when the value does not change.
		set
		{
			m_Spectate = value;
			OnSpectateChanged();
		}
	}

	public bool IsTournament
	{
		get
		{
			return Table != null && Table.IsTournament;
		}
	}

	public bool IsTemporal
	{
		get
		{
			return Table != null && Table.IsTemporal;
		}
	}

	public bool IsParty
	{
		get
		{
			return Table != null && Table.IsParty;
		}
	}

	public bool IsBoost
	{
		get
		{
			return Table != null && Table.IsBoost;
		}
	}

	public bool IsMTT
	{
		get
		{
			return Table != null && Table.IsMTT;
		}
	}

	public PokerPartyType PartyType
	{
		get
		{
			PokerTableInfo pokerTableInfo = Table as PokerTableInfo;
			return (pokerTableInfo != null) ? pokerTableInfo.PartyType : PokerPartyType.None;
		}
	}

	public DeskType DeskType
	{
		get
		{
			return (Table != null) ? Table.DeskType : DeskType.REGULAR;
		}
	}

	public event Action<bool> SpectateChanged;

	/// <summary>
	/// Builds a table-less session with spectate on, no return callback, play-now off and
	/// auto-rebuy unset.
	/// </summary>
	public static Session CreateSingle()
	{
		return new Session(null, true, null, false, null);
	}

	public Session(TableInfo _Table, bool _Spectate, Action _Return, bool _IsPlayNow, bool? _AutoRebuyEnabled)
	{
		m_Spectate = _Spectate;
		Table = _Table;
		Return = _Return;
		IsPlayNow = _IsPlayNow;
		AutoRebuyEnabled = _AutoRebuyEnabled;
	}

	private void OnSpectateChanged()
	{
		if (this.SpectateChanged != null)
		{
			this.SpectateChanged(Spectate);
		}
	}
}
