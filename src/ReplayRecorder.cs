using System;
using System.Collections.Generic;
using Network;

/// <summary>
/// Records the hands played at a hold'em table so that they can be watched again: each hand
/// starts with the desk state (NewReplay), collects the table's events, and joins the list when
/// the winners have been shown (FinishCurrentRecord). The list keeps the last MAX_REPLAYS hands
/// and outlives the table, so open replays keep working after it closes.
/// </summary>
public class ReplayRecorder
{
	public const int MAX_REPLAYS = 20;

	private PokerEventBased m_Table;
	private ulong m_TableID;
	private string m_ID;
	private Replay m_Current;
	private bool m_Recording;
	private readonly List<Replay> m_Replays = new List<Replay>();

	public event Action OnListChanged;

	/// <summary>
	/// The recorded hands, oldest first.
	/// </summary>
	public IEnumerable<Replay> ReplayList
	{
		get { return m_Replays; }
	}

	/// <summary>
	/// The table that is recorded; null once it has closed.
	/// </summary>
	public PokerEventBased Table
	{
		get { return m_Recording ? m_Table : null; }
	}

	public static ReplayRecorder Create(PokerEventBased _Table, string _ID, PokerTableState _State)
	{
		ReplayRecorder recorder = new ReplayRecorder();
		recorder.m_Table = _Table;
		recorder.m_TableID = _Table.Session.Table.ID;
		recorder.m_ID = _ID;
		recorder.Subscribe();
		return recorder;
	}

	/// <summary>
	/// Starts recording a hand from the given desk state; an unfinished hand is dropped.
	/// </summary>
	public void NewReplay(PokerTableState _State, string _TableBlindString)
	{
		if (!m_Recording || _State == null)
			return;

		m_Current = new Replay(m_Table.Session.Table, _State, _TableBlindString);
	}

	/// <summary>
	/// A hand that reached its end joins the list.
	/// </summary>
	public void FinishCurrentRecord()
	{
		Replay finished = m_Current;
		m_Current = null;
		if (finished == null || finished.GameEndEvent == null)
			return;

		m_Replays.Add(finished);
		if (m_Replays.Count > MAX_REPLAYS)
			m_Replays.RemoveAt(0);

		if (OnListChanged != null)
			OnListChanged();
	}

	/// <summary>
	/// The recorded table has closed: recording stops, the list stays.
	/// </summary>
	public void ReplayTableClosed()
	{
		Unsubscribe();
		m_Current = null;
	}

	/// <summary>
	/// The hand before the given one, null for the first or an unknown hand.
	/// </summary>
	public Replay PreviousOf(Replay _Replay)
	{
		int index = m_Replays.IndexOf(_Replay);
		return index > 0 ? m_Replays[index - 1] : null;
	}

	/// <summary>
	/// The hand after the given one, null for the last or an unknown hand.
	/// </summary>
	public Replay NextOf(Replay _Replay)
	{
		int index = m_Replays.IndexOf(_Replay);
		return index >= 0 && index < m_Replays.Count - 1 ? m_Replays[index + 1] : null;
	}

	private void Subscribe()
	{
		m_Recording = true;
		EventSink.GameStarted += Record;
		EventSink.PlayerEnterGame += Record;
		EventSink.PlayerLeaveGame += Record;
		EventSink.PlayerStake += Record;
		EventSink.Call += Record;
		EventSink.Raise += Record;
		EventSink.Bet += Record;
		EventSink.Fold += Record;
		EventSink.Check += Record;
		EventSink.Ante += Record;
		EventSink.SmallBlind += Record;
		EventSink.BigBlind += Record;
		EventSink.CardsReady += Record;
		EventSink.CardsReadyPrivate += Record;
		EventSink.PokerStage += Record;
		EventSink.ChangeCard += Record;
		EventSink.FlipCardPrivate += Record;
		EventSink.PlayerCards += Record;
		EventSink.CollectPot += Record;
		EventSink.AmountChanged += Record;
		EventSink.GameEnded += Record;
	}

	private void Unsubscribe()
	{
		if (!m_Recording)
			return;

		m_Recording = false;
		EventSink.GameStarted -= Record;
		EventSink.PlayerEnterGame -= Record;
		EventSink.PlayerLeaveGame -= Record;
		EventSink.PlayerStake -= Record;
		EventSink.Call -= Record;
		EventSink.Raise -= Record;
		EventSink.Bet -= Record;
		EventSink.Fold -= Record;
		EventSink.Check -= Record;
		EventSink.Ante -= Record;
		EventSink.SmallBlind -= Record;
		EventSink.BigBlind -= Record;
		EventSink.CardsReady -= Record;
		EventSink.CardsReadyPrivate -= Record;
		EventSink.PokerStage -= Record;
		EventSink.ChangeCard -= Record;
		EventSink.FlipCardPrivate -= Record;
		EventSink.PlayerCards -= Record;
		EventSink.CollectPot -= Record;
		EventSink.AmountChanged -= Record;
		EventSink.GameEnded -= Record;
	}

	/// <summary>
	/// Keeps a copy of a live event of the recorded table while a hand is recorded; a game end
	/// gets the winners' nicks from the seats of the hand.
	/// </summary>
	private void Record(GameEventArgs _Args)
	{
		if (m_Current == null || _Args == null || _Args.Replay || _Args.TableID != m_TableID)
			return;

		GameEventArgs copy = _Args.Clone();
		if (copy == null)
			return;

		GameEndedEventArgs gameEnd = copy as GameEndedEventArgs;
		if (gameEnd != null)
		{
			foreach (PokerWinner winner in gameEnd.Winners)
			{
				PokerPlayerInfo seated = m_Current.State.Players.Find(_Player => _Player.Place == winner.Place);
				PlayerPoker player = m_Table.IsNotNULL() ? m_Table.GetPlayer(winner.Place) : null;
				winner.Nick = player != null ? player.Info.Nick : seated != null ? seated.Nick : string.Empty;
			}
		}

		m_Current.Add(copy);
	}

	public override string ToString()
	{
		return m_ID + " " + m_TableID;
	}
}
