/*
 * Abstract slot-machine round holding the Slots target and its round arguments; Start copies the
 * arguments' player info onto Slots when both exist.
 */
using Network;
using UnityEngine;

public abstract class SlotsRound : Round {
	protected readonly Slots m_Slots;
	protected readonly SlotsRoundEventArgs m_Args;
	
	public SlotsRound(Slots _Slots, SlotsRoundEventArgs _Args) : base(_Args.DealID) {
		m_Slots = _Slots;
		m_Args = _Args;
	}
	
	public SlotsRoundType RoundType { get { return m_Args != null ? m_Args.RoundType : SlotsRoundType.IDLE; } }

	/// <summary>
	/// True only when both argument sets exist and share a TableID.
	/// </summary>
	protected bool CheckEvent(GameEventArgs _Args) {
		return m_Args != null && _Args != null && _Args.TableID == m_Args.TableID;
	}

	public override void Start() {
		if (m_Slots.IsNotNULL() && m_Args != null) {
			m_Slots.Player = m_Args.PlayerInfo;
		}
	}
}
