using System;
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
///	TRANSITION
////////////////////////////////////////////////////////////////////////////////
public class FSMTransition {
	////////////////////////////////////////////////////////
	///	PROPERTIES
	private Enum	m_SrcState;
	/// <summary>
	/// Both states are expected non-null; IsState and IsBackward call Equals on them.
	/// </summary>
	private Enum	m_DstState;
	
	/// <summary>
	/// Переход из состояния в какое-либо его состояние может быть только один раз
	/// Иначе том надо будет делать такие состояния, чтобы совпадало как поведение
	/// так и ссылка на объект. А лучше создавать новые состояния.
	/// </summary>
	/// <param name="_SrcState"></param>
	/// <param name="_DstState"></param>
	public FSMTransition(Enum _SrcState, Enum _DstState)
	{
		this.m_SrcState		= _SrcState;
		this.m_DstState		= _DstState;
	}
	
	public Enum SrcState 	{ get { return this.m_SrcState; } }	// Начальное состояние
	public Enum DstState 	{ get { return this.m_DstState; } }	// Конечное состояние
	/// <summary>
	/// Fixed at 1, so the path search finds the route with the fewest hops.
	/// </summary>
	public Single Weight  { get { return 1.0F; } }
	
	/// <summary>
	/// True for a transition from a state to itself, which the graph needs to raise
	/// OnFinishChangeState.
	/// </summary>
	public Boolean IsState { get { return this.m_SrcState.Equals(this.m_DstState); } }

	
	////////////////////////////////////////////////////////
	///	METHODS
	
	/// <summary> Обработчики. Можно и реализовать вне этого Framework'a.
	/// Но ему нужно точно знать какое состояние с каким переходом </summary>
	public virtual void OnStart(Enum _Target) { }
	public virtual void OnFinish(Enum _Target) { }
	
	/// <summary> Обновить переход </summary>
	/// <returns>1: Обработка перехода близится к завершению</returns>
	public virtual Boolean OnUpdate(Enum _Target) { 
		return true;
		}
	
	/// <summary> Проверка текущего хода движения </summary>
	public Boolean IsBackward(Enum _Target) { return !_Target.Equals(this.m_DstState); }
}
