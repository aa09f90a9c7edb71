/*
 * On entering the state, after the base reel-state setup, lowers the reel's SyncCount by the
 * configured ItemsCount.
 */
using UnityEngine;

public class SlotsSyncStateBehaviour : SlotsReelStateBehaviour
{
    public override void OnStateEnter(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateEnter(_Animator, _StateInfo, _LayerIndex);
        
        if (Reel.IsNotNULL())
            Reel.SyncCount -= ItemsCount;
    }
}
