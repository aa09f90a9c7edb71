/*
 * Start sets the table round to None, clears every player's actions and resets the dealer
 * animator. Stopping does nothing.
 */
using Network;

public class BlackjackRoundIdle : Round
{
    private Blackjack m_Blackjack;
    
    public BlackjackRoundIdle(Blackjack _Blackjack, BlackjackStateIdleEventArgs _Args)
        : base(_Args.DealID)
    {
        m_Blackjack = _Blackjack;        
    }

    public override void Start()
    {
        (m_Blackjack.Session.Table as BlackjackTableInfo).Round = BlackjackTableInfo.RoundType.None;
        m_Blackjack.ResetActionsForAllPlayers();
        m_Blackjack.DealerAnimator.Reset(null);
    }

    protected override void StopInternal()
    {
    }
}
