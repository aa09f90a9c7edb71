/*
 * On entry, applies a reel index offset of ItemsCount minus the reel's Count; for example, 2 and 5
 * give -3.
 */
using UnityEngine;

public class SlotsStopStateBehaviour : SlotsReelStateBehaviour
{
    public override void OnStateEnter(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateEnter(_Animator, _StateInfo, _LayerIndex);
        
        if (Reel.IsNotNULL())
			Reel.ApplyReelIndex(ItemsCount - Reel.Count);
    }
}
