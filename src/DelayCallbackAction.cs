/*
 * Waits for a delay chosen at start. Start records the time and asks the callback for the delay in
 * seconds, and Update pops once that time has passed. With no callback the delay is zero.
 */
using UnityEngine;

public class DelayCallbackAction : GameActions.GameAction {
  private System.Func< float > m_OnStart;
  private float m_StartTime;
  private float m_Delay;

  public DelayCallbackAction( System.Func< float > _OnStart ) {
    m_OnStart = _OnStart;
  }

  public override void Start() {
    m_StartTime = Time.time;
    if( m_OnStart != null ) {
      m_Delay = m_OnStart();
    }
  }

  public override void Stop() {
  }

  public override void Update() {
    if( m_StartTime + m_Delay <= Time.time ) {
      Pop();
    }
  }

  public override void Abort() {
  }
}
