using Network;

/// <summary>
/// The local player's phase at a poker desk changed; raised by the client, not the server.
/// </summary>
public class PlayerPhaseChangedEventArgs : GameEventArgs
{
	public PlayerPhaseChangedEventArgs(PokerPlayerPhase _PrevPhase, PokerPlayerPhase _NewPhase, ulong _TableID, bool _Replay) : base(_TableID)
	{
		PrevPhase = _PrevPhase;
		NewPhase = _NewPhase;
		Replay = _Replay;
	}

	public PlayerPhaseChangedEventArgs(PlayerPhaseChangedEventArgs _Original) : base(_Original)
	{
		PrevPhase = _Original.PrevPhase;
		NewPhase = _Original.NewPhase;
	}

	public PokerPlayerPhase PrevPhase { get; private set; }

	public PokerPlayerPhase NewPhase { get; private set; }

	public override GameEventArgs Clone()
	{
		return new PlayerPhaseChangedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerPhaseChanged(this);
	}
}
