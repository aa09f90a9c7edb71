/*
 * Bonus round: runs the shared start step, then hands its bonus arguments to Slots.
 */
using UnityEngine;

public class SlotsRoundBonus : SlotsRound
{	
	public SlotsRoundBonus(Slots _Slots, SlotsBonusRoundEventArgs _Args) : base(_Slots, _Args) { }
	
	/// <summary>
	/// Cast holds since the constructor takes only this type.
	/// </summary>
	private SlotsBonusRoundEventArgs Args { get { return m_Args as SlotsBonusRoundEventArgs; } }

	public override void Start() {
		Print.Log("Slots round: Bonus");
		base.Start();

		if (m_Slots.IsNotNULL()) m_Slots.SetBonus(Args);
	}

	protected override void StopInternal() {
	}
}
