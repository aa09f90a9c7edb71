/*
 * Two inspector flags set whether entering the state shows the reel's FX and whether leaving it
 * hides them. The flags are independent, so a single state can do both or neither.
 */
using UnityEngine;

public class SlotsFXStateBehaviour : SlotsReelStateBehaviour
{
    [SerializeField] private bool m_ShowFX;
   	[SerializeField] private bool m_HideFX;
    
    public override void OnStateEnter(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateEnter(_Animator, _StateInfo, _LayerIndex);

		if (Reel.IsNotNULL() && m_ShowFX)
			Reel.ShowFX();
    }

    public override void OnStateExit(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateExit(_Animator, _StateInfo, _LayerIndex);

		if (Reel.IsNotNULL() && m_HideFX)
			Reel.HideFX();
    }
}
