/// <summary>
/// Idle round that only clears the table when it starts and does nothing when it stops.
/// </summary>
public class SBPokerRoundIdle : SBPokerRound
{
    private SBPoker m_Table = null;

    public SBPokerRoundIdle(SBPokerRoundIdleEventArgs _Args, SBPoker _Table) : base(_Args)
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
