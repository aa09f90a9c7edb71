/// <summary>
/// Hands control to an exit handler on the first Start, passing a callback that pops this action
/// and the instant flag, so the handler decides when the action ends. The m_Inited guard runs the
/// handler at most once. Abort resets the dealer.
/// </summary>
public class BlackjackDealerSeed : GameActions.GameAction {
  public delegate void ReadyToExitDelegate( System.Action _OnFinish, bool _Instant );

  private Blackjack m_BJ;
  private bool m_Instant;
  private bool m_Inited;

  private ReadyToExitDelegate m_ExitHandler;

  public BlackjackDealerSeed( Blackjack _BJ, ReadyToExitDelegate _ExitHandler, bool _Instant ) {
    m_Instant = _Instant;
    m_BJ = _BJ;
    m_ExitHandler = _ExitHandler;
  }

  public override void Start() {
  	Init();
  }

  public override void Stop() {
  }

  public override void Update() {
  }

  public override void Abort() {
  	m_BJ.Dealer.Reset();
  }

  private void Init() {
  	if( m_Inited ) {
  		return;
  	}
  	m_Inited = true;
  	if( m_ExitHandler != null ) {
		m_ExitHandler( () => { Pop(); }, m_Instant );
	}
  }
}
