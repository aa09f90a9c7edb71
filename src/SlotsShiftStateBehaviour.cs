/*
 * With a positive ItemsCount, sets the reel up again on entry from its reel indices at offsets 0
 * and -1, passing 0L.
 */
using UnityEngine;

public class SlotsShiftStateBehaviour : SlotsReelStateBehaviour
{
    public override void OnStateEnter(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateEnter(_Animator, _StateInfo, _LayerIndex);
			
        if (Reel.IsNotNULL() && ItemsCount > 0)
            Reel.Setup(Reel.GetReelIndex(0), Reel.GetReelIndex(-1), 0L);
    }
}
