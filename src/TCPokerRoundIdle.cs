
/// <summary>
/// Idle round that clears the table when started and does nothing when stopped.
/// </summary>
public class TCPokerRoundIdle : TCPokerRound
{
	private TCPoker m_Table;

	public TCPokerRoundIdle(TCPokerRoundIdleEventArgs _Args, TCPoker _Table) : base(_Args)
	{
		m_Table = _Table;
	}

	protected override void StopInternal()
	{
	}

	public override void Start()
	{
		m_Table.ClearTable(null);
	}
}
