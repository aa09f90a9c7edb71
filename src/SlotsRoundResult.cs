/*
 * Result round: checks the reels for acceleration, sets whether Slots may be stopped, then passes
 * the result to Slots.
 */
using UnityEngine;

public class SlotsRoundResult : SlotsRound
{	
	public SlotsRoundResult(Slots _Slots, SlotsResultRoundEventArgs _Args) : base(_Slots, _Args) { }

	private SlotsResultRoundEventArgs Args { get { return m_Args as SlotsResultRoundEventArgs; } }

	public override void Start() {
		Print.Log("Slots round: Result");
		base.Start();
		
		bool accelerated = false;
		SlotsReelInfo[] reelInfos = Args.SpinInfo != null ? Args.SpinInfo.ReelInfos : null;
		if (reelInfos != null) {
			foreach(SlotsReelInfo reelInfo in reelInfos) {
				// One accelerated non-null reel sets the flag.
				if (reelInfo != null) accelerated |= reelInfo.Accelerated;
			}
			Print.Log("Slots reel: " + SlotsUtils.ToStringReels(reelInfos));
		}
		
		if (m_Slots.IsNULL()) return;
		bool isAutoSpin = m_Slots.IsAutoSpin | m_Slots.AutoSpinEnabled;
		// E.g. auto-spin with no accelerated reel gives false; without auto-spin it is always
		// true.
		m_Slots.CanStop = !isAutoSpin || accelerated;

		if (m_Slots.IsNotNULL()) m_Slots.Setup(Args);
	}
	
	protected override void StopInternal() {
	}
}
