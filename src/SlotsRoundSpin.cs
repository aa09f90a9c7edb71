/*
 * Spin round: while active, listens for bet events and copies a matching bet's player info onto
 * Slots; StopInternal unsubscribes the handler.
 */
using UnityEngine;

public class SlotsRoundSpin : SlotsRound
{	
	public SlotsRoundSpin(Slots _Slots, SlotsRoundEventArgs _Args) : base(_Slots, _Args) { }

	public override void Start() {
		Print.Log("Slots round: Spin");
		base.Start();

		EventSink.SlotsBet += EventSink_SlotsBet;
	}
	
	protected override void StopInternal() {
		EventSink.SlotsBet -= EventSink_SlotsBet;
	}

	private void EventSink_SlotsBet(SlotsBetEventArgs _Args) {
		// Ignores bets from other tables or deals.
		if (!CheckEvent(_Args) || _Args.DealID != m_Args.DealID) return;
		if (m_Slots.IsNotNULL()) m_Slots.Player = _Args.PlayerInfo;
	}
}
