/*
 * Idle round: logs, then only runs the shared start step assigning the player.
 */
using UnityEngine;

public class SlotsRoundIdle : SlotsRound
{	
	public SlotsRoundIdle(Slots _Slots, SlotsRoundEventArgs _Args) : base(_Slots, _Args) { }
	
	public override void Start() {
		Print.Log("Slots round: Idle");
		base.Start();
	}

	protected override void StopInternal() {
	}
}
