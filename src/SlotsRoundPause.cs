/*
 * Pause round: logs, then only runs the shared start step assigning the player.
 */
using UnityEngine;

public class SlotsRoundPause : SlotsRound
{	
	public SlotsRoundPause(Slots _Slots, SlotsRoundEventArgs _Args) : base(_Slots, _Args) { }
	
	public override void Start() {
		Print.Log("Slots round: Pause");
		base.Start();
	}

	protected override void StopInternal() {
	}
}
