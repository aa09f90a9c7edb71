/*
 * On entering the state, decrements the reel's FillCount by exactly one, whatever the configured
 * ItemsCount is.
 */
using UnityEngine;

public class SlotsFillStateBehaviour : SlotsReelStateBehaviour
{
    public override void OnStateEnter(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateEnter(_Animator, _StateInfo, _LayerIndex);
        
        if (Reel.IsNotNULL())
            Reel.FillCount--;
    }
}
