/*
 * On entering the state, after the base reel-state setup, lowers the reel's AccelerateCount by the
 * configured ItemsCount.
 */
using UnityEngine;

public class SlotsAccelerateStateBehaviour : SlotsReelStateBehaviour
{
    public override void OnStateEnter(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateEnter(_Animator, _StateInfo, _LayerIndex);
        
        if (Reel.IsNotNULL())
            Reel.AccelerateCount -= ItemsCount;
    }
}
