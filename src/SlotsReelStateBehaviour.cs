/*
 * Base class for animator states bound to a reel; Initialize must be given the reel before any
 * callback does anything. On entry it sets the reel's State and, for a nonzero ItemsCount, records
 * the start and target item counts. Each update frame advances the reel animation. On exit, when
 * the counts differ, it updates once more and then clamps or completes the animation at the target
 * count. Subclasses call the base first.
 */
using UnityEngine;

public class SlotsReelStateBehaviour : StateMachineBehaviour
{	
    [SerializeField] private SlotsReelState m_ReelState;
    [SerializeField] private int            m_ItemsCount;
    [SerializeField] private bool           m_Clamp;

    private UISlotsReel m_Reel;
    private int         m_SourceCount;
    private int         m_TargetCount;

    protected UISlotsReel Reel      { get { return m_Reel; }}
    protected int         ItemsCount { get { return m_ItemsCount; }}

    public void Initialize(UISlotsReel _Reel)
    {
        m_Reel = _Reel;
    }
    
    public override void OnStateEnter(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        if (Reel.IsNotNULL())
        {
            Reel.State = m_ReelState;
			
            // Example: a reel ItemsCount of 10 and a configured 3 give a source of 10 and a target
            // of 13.
            if (m_ItemsCount != 0)
            {
                m_SourceCount = Reel.ItemsCount;
                m_TargetCount = Reel.ItemsCount + m_ItemsCount;
            }
        }
    }
    
    public override void OnStateExit(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        // With a configured ItemsCount of zero, both counts stay at 0, so exit does nothing.
        if (Reel.IsNotNULL() && m_TargetCount != m_SourceCount)
        {
            Reel.UpdateAnimation();
            
			// m_Clamp picks ClampAnimation instead of CompleteAnimation for the same target count.
			if (m_Clamp)
				Reel.ClampAnimation(m_TargetCount);
			else
				Reel.CompleteAnimation(m_TargetCount);
		}
    }
    
    public override void OnStateUpdate(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        if (Reel.IsNotNULL() && m_ItemsCount != 0)
            Reel.UpdateAnimation();
    }
}
