/*
 * Holds the reel in this state until its SpinDelay has passed since entry, then calls
 * ContinueSpin. The deadline is checked on entry and again on every update frame.
 */
using UnityEngine;

public class SlotsDelayStateBehaviour : SlotsReelStateBehaviour
{
    /// <summary>
    /// The deadline is stored as an absolute Time.time value.
    /// </summary>
    private float m_SpinTime;
    
    public override void OnStateEnter(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateEnter(_Animator, _StateInfo, _LayerIndex);
        
        if (Reel.IsNotNULL())
        	m_SpinTime = Time.time + Reel.SpinDelay;
        
        // With a SpinDelay of zero, ContinueSpin fires right away on entry.
        NextState();
    }
    
    public override void OnStateUpdate(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateEnter(_Animator, _StateInfo, _LayerIndex);
        
        NextState();
    }
    
    private void NextState()
    {
    	if (Reel.IsNotNULL() && Time.time >= m_SpinTime)
    		Reel.ContinueSpin();
    }
}
