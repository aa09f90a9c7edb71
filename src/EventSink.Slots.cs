/// <summary>
/// Slots table events.
/// </summary>
public static partial class EventSink
{
	#region Slots

	/// <summary>
	/// Join, Leave and Spectate are three separate events. InvokeSlotsPlayerSpectate reaches only
	/// SlotsPlayerSpectate handlers, never SlotsPlayerJoin ones.
	/// </summary>
	public static event SlotsPlayerJoinEventHandler SlotsPlayerJoin;
	public static void InvokeSlotsPlayerJoin(SlotsPlayerJoinEventArgs _Args) { SlotsPlayerJoin?.Invoke(_Args); }

	public static event SlotsPlayerLeaveEventHandler SlotsPlayerLeave;
	public static void InvokeSlotsPlayerLeave(SlotsPlayerLeaveEventArgs _Args) { SlotsPlayerLeave?.Invoke(_Args); }

	public static event SlotsPlayerSpectateEventHandler SlotsPlayerSpectate;
	public static void InvokeSlotsPlayerSpectate(SlotsPlayerSpectateEventArgs _Args) { SlotsPlayerSpectate?.Invoke(_Args); }

	public static event SlotsBetEventHandler SlotsBet;
	public static void InvokeSlotsBet(SlotsBetEventArgs _Args) { SlotsBet?.Invoke(_Args); }

	/// <summary>
	/// SlotsRound, SlotsResultRound, SlotsBonusRound, SlotsFreeSpinRound and SlotsSecondChanceRound
	/// are independent events, and none of them raises another. Any order of rounds that a listener
	/// sees comes only from the code calling these Invoke methods.
	/// </summary>
	public static event SlotsRoundEventHandler SlotsRound;
	public static void InvokeSlotsRound(SlotsRoundEventArgs _Args) { SlotsRound?.Invoke(_Args); }

	public static event SlotsResultRoundEventHandler SlotsResultRound;
	public static void InvokeSlotsResultRound(SlotsResultRoundEventArgs _Args) { SlotsResultRound?.Invoke(_Args); }

	public static event SlotsBonusRoundEventHandler SlotsBonusRound;
	public static void InvokeSlotsBonusRound(SlotsBonusRoundEventArgs _Args) { SlotsBonusRound?.Invoke(_Args); }

	public static event SlotsFreeSpinRoundEventHandler SlotsFreeSpinRound;
	public static void InvokeSlotsFreeSpinRound(SlotsFreeSpinRoundEventArgs _Args) { SlotsFreeSpinRound?.Invoke(_Args); }

	public static event SlotsSecondChanceRoundEventHandler SlotsSecondChanceRound;
	public static void InvokeSlotsSecondChanceRound(SlotsSecondChanceRoundEventArgs _Args) { SlotsSecondChanceRound?.Invoke(_Args); }

	/// <summary>
	/// SlotsJackpotWinners and SlotsJackpotGot use different args types and are raised separately.
	/// A handler that cares about both must subscribe to each one.
	/// </summary>
	public static event SlotsJackpotWinnersEventHandler SlotsJackpotWinners;
	public static void InvokeSlotsJackpotWinners(SlotsJackpotWinnersEventArgs _Args) { SlotsJackpotWinners?.Invoke(_Args); }

	public static event SlotsJackpotGotEventHandler SlotsJackpotGot;
	public static void InvokeSlotsJackpotGot(SlotsJackpotGotEventArgs _Args) { SlotsJackpotGot?.Invoke(_Args); }

	#endregion
}
