/*
 * Ties an item effect to a reel symbol. A state with m_Show set moves the named reel FX's effect
 * onto the item with that FX's symbol and hides the item's sprite on entry. A state without the
 * flag turns that sprite back on when the state is left. The reel resolves the FX by m_FXName and
 * the item by fx.ItemSymbol.
 */
using UnityEngine;

public class SlotsItemFXStateBehaviour : SlotsReelStateBehaviour
{
	[SerializeField] private bool   m_Show;
	[SerializeField] private string m_FXName;

	private UISlotsItem GetItem(char _Symbol)
	{
		UISlotsItem item = null;
		
		if (Reel.IsNotNULL())
			item = Reel.GetItem(_Symbol);
		
		return item;
	}

	private SlotsItemReelFX GetFX()
	{
		SlotsItemReelFX fx = null;
		
		if (Reel.IsNotNULL())
			fx = Reel.GetReelFX<SlotsItemReelFX>(m_FXName);
		
		return fx;
	}

    public override void OnStateEnter(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateEnter(_Animator, _StateInfo, _LayerIndex);
        
        // Show states act only on entry, and hide states act only on exit.
        if (!m_Show)
        	return;
        
        var fx = GetFX();
		
        if (fx == null || fx.ItemEffect == null)
        	return;
        
        var item = GetItem(fx.ItemSymbol);
        
        if (item.IsNULL())
        	return;

    	// Takes only x and y from the centre of the item's world-space rect, so the effect keeps
    	// its own z.
    	fx.ItemEffect.position = fx.ItemEffect.position.SetXY(item.RectInWCS.center);
		item.SpriteActive = false;
    }

    public override void OnStateExit(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
    {
        base.OnStateExit(_Animator, _StateInfo, _LayerIndex);
        
        if (m_Show)
        	return;
        
        var fx = GetFX();
		
        // Unlike entry, exit does not need ItemEffect, so only a missing FX stops it.
        if (fx == null)
        	return;
        
        var item = GetItem(fx.ItemSymbol);
        
        if (item.IsNotNULL())
        	item.SpriteActive = true;
    }
}
