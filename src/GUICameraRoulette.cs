using UnityEngine;

/// <summary>
/// Class definine camera for RouletteScene
/// </summary>
public class GUICameraRoulette : GUICamera
{
    /// <summary>
    /// Reference to RoulettScene
    /// </summary>
    Roulette m_Roulette;

    /// <summary>
    /// False until a roulette is attached; otherwise the table animator reports whether the view is
    /// moving.
    /// </summary>
    public override bool IsStartedMove
    {
        get { return ExtensionUINode.IsNotNULL(m_Roulette) && m_Roulette.TableAnimator.IsStartedMove; }
    }

    /// <summary>
    /// Initialization in base class
    /// </summary>
    /// <param name="_SlotNode">Slot node</param>
    public override void Init(MultiviewNode _SlotNode)
    {
        // The roulette is set before base.Init, since the base may read IsStartedMove. A slot node
        // that is not a Roulette throws on the subscriptions below.
        m_Roulette = _SlotNode as Roulette;
        base.Init(_SlotNode);
        m_Roulette.TableAnimator.StartChangeView += OnStartChangeView;
        m_Roulette.TableAnimator.FinishChangeView += OnFinishChangeView;
    }

	/// <summary>
	/// Ignored until Init has attached a roulette.
	/// </summary>
	public void SwitchToView(ViewModeRoulette _Mode)
	{
		if( ExtensionUINode.IsNotNULL(m_Roulette) )
			m_Roulette.TableAnimator.SwitchToView(_Mode);
	}
}
