/*
 * Second-chance round: runs the shared start step, then hands its second-chance arguments to
 * Slots.
 */
using UnityEngine;

public class SlotsRoundSecondChance : SlotsRound
{	
	public SlotsRoundSecondChance(Slots _Slots, SlotsSecondChanceRoundEventArgs _Args) : base(_Slots, _Args) { }
	
	/// <summary>
	/// Cast holds since the constructor takes only this type.
	/// </summary>
	private SlotsSecondChanceRoundEventArgs Args { get { return m_Args as SlotsSecondChanceRoundEventArgs; } }

	public override void Start() {
		Print.Log("Slots round: Second chance.");
		base.Start();

		if (m_Slots.IsNotNULL()) m_Slots.SetSecondChance(Args);
	}
	
	protected override void StopInternal() {
	}
}
