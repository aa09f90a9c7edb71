using System.Collections.Generic;
using System.Linq;
using Network;

/// <summary>
/// One recorded hand of a hold'em table: the desk as it was when the hand began, the blinds, and
/// the table's events of the hand in the order they came.
/// </summary>
public class Replay
{
	private readonly List<GameEventArgs> m_Events = new List<GameEventArgs>();

	public Replay(TableInfo _Table, PokerTableState _State, string _TableBlindString)
	{
		Table = _Table;
		State = _State;
		TableBlindString = _TableBlindString;
	}

	public TableInfo Table { get; private set; }

	public PokerTableState State { get; private set; }

	public string TableBlindString { get; private set; }

	public IList<GameEventArgs> Events
	{
		get { return m_Events.AsReadOnly(); }
	}

	/// <summary>
	/// Null until the hand has ended.
	/// </summary>
	public GameEndedEventArgs GameEndEvent
	{
		get { return m_Events.OfType<GameEndedEventArgs>().LastOrDefault(); }
	}

	public CardsReadyEventArgsPrivate CardsReadyPrivateEvent
	{
		get { return m_Events.OfType<CardsReadyEventArgsPrivate>().LastOrDefault(); }
	}

	public PokerStageEventArgs FlopEvent
	{
		get { return GetStage(PokerStage.Flop); }
	}

	public PokerStageEventArgs TurnEvent
	{
		get { return GetStage(PokerStage.Turn); }
	}

	public PokerStageEventArgs RiverEvent
	{
		get { return GetStage(PokerStage.River); }
	}

	public void Add(GameEventArgs _Args)
	{
		m_Events.Add(_Args);
	}

	private PokerStageEventArgs GetStage(PokerStage _Stage)
	{
		return m_Events.OfType<PokerStageEventArgs>().LastOrDefault(_Args => _Args.Stage == _Stage);
	}
}
