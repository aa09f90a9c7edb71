/*
 * Free-spin round: runs the shared start step, then hands its free-spin arguments to Slots.
 */
using UnityEngine;

public class SlotsRoundFreeSpin : SlotsRound {
	public SlotsRoundFreeSpin(Slots _Slots, SlotsFreeSpinRoundEventArgs _Args) : base(_Slots, _Args) { }

	/// <summary>
	/// Cast holds since the constructor takes only this type.
	/// </summary>
	private SlotsFreeSpinRoundEventArgs Args { get { return m_Args as SlotsFreeSpinRoundEventArgs; } }

	public override void Start() {
		Print.Log("Slots round: Free spin");
		base.Start();

		if (m_Slots.IsNotNULL()) m_Slots.SetFreeSpins(Args);
	}

	protected override void StopInternal() {
	}
}
