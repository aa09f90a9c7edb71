/*
 * Start sets the table round to Decisions and records this round's deal ID. Stopping does nothing.
 */
using Network;
public class BlackjackRoundDecisions : Round
{
    private Blackjack m_Blackjack;
    private BlackjackPlayerDecisionEventArgs m_Args;

    public BlackjackRoundDecisions(Blackjack _Blackjack, BlackjackPlayerDecisionEventArgs _Args)
        : base(_Args.DealID)
    {
        m_Blackjack = _Blackjack;        
        m_Args = _Args;
    }

    public override void Start()
    {
        (m_Blackjack.Session.Table as BlackjackTableInfo).Round  = BlackjackTableInfo.RoundType.Decisions;
        (m_Blackjack.Session.Table as BlackjackTableInfo).DealID = m_Args.DealID;
    }

    /// <summary>
    /// Nothing to undo, since Start only writes table fields.
    /// </summary>
    protected override void StopInternal()
    {
    }
}
