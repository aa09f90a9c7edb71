/*
 * On entering the state, after the base reel-state setup, adds the configured ItemsCount to the
 * reel's ProcessCount.
 */
using UnityEngine;

public class SlotsProcessStateBehaviour : SlotsReelStateBehaviour
{
    public override void OnStateEnter(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateEnter(_Animator, _StateInfo, _LayerIndex);
        
        if (Reel.IsNotNULL())
            Reel.ProcessCount += ItemsCount;
    }
}
