/*
 * Hands control to an exit callback once: Start gives it this action's Pop as the finish handler
 * along with the instant flag, so the action ends only when the callback calls Pop.
 */
using System;

public class BaccaratDealerSeed : GameActions.GameAction
{
  private Baccarat m_Bcc;
  private BaccaratDealerSeed.ReadyToExitDelegate m_ExitHandler;
  private bool m_Instant;
  private bool m_Inited;

  public BaccaratDealerSeed(Baccarat _Bcc, BaccaratDealerSeed.ReadyToExitDelegate _ExitHandler, bool _Instant)
  {
    this.m_Instant = _Instant;
    this.m_Bcc = _Bcc;
    this.m_ExitHandler = _ExitHandler;
  }

  public override void Start()
  {
    this.Init();
  }

  public override void Stop()
  {
  }

  public override void Update()
  {
  }

  public override void Abort()
  {
    this.m_Bcc.Dealer.Reset();
  }

  private void Init()
  {
    if (this.m_Inited)
      return;
    this.m_Inited = true;
    // Without a handler this action does not pop itself.
    if (this.m_ExitHandler == null)
      return;
    this.m_ExitHandler(new Action(this.Pop), this.m_Instant);
  }

  public delegate void ReadyToExitDelegate(Action _OnFinish, bool _Instant);
}
