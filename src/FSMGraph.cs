/*
 * Keeps a state machine over enum values as a weighted directed graph whose edges carry
 * FSMTransition objects, and walks it one edge at a time toward a requested state. Goto records
 * the destination and raises the start event. Each Update then lets the running transition report
 * completion through OnUpdate, and SwitchToNewState takes the next hop from a fresh FindPath
 * search, finishing the old transition and starting the new one. Paths are searched from the
 * current state, so Init must set it before Goto.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
///	GRAPH
////////////////////////////////////////////////////////////////////////////////
public class FSMGraph {
	///	SOURCE GRAPH DATA
	private	Dictionary<Enum, Dictionary<Enum, FSMTransition>>	m_Graph	= new Dictionary<Enum, Dictionary<Enum, FSMTransition>>();
	///////////////////////////////////////////////////
	///	SERVICE DATA
	private Enum 			m_DestState;
	/// <summary>
	/// Moves to the far end of a hop as soon as that hop's transition starts, so while a transition
	/// plays it already names the state being entered.
	/// </summary>
	private Enum 			m_CurrState;
	/// <summary>
	/// Transition currently playing, null when idle; its OnUpdate result decides when Update moves
	/// on.
	/// </summary>
	private FSMTransition	m_CurrTrans;
	private bool			m_IsFired;	// Изменяет состояние
	///////////////////////////////////////////////////
	///	EVENTS
	public event Action<Enum> OnStartChangeState;
	public event Action<Enum> OnFinishChangeState;

	///////////////////////////////////////////////////
	///	PROPERTIES
	public Enum DestState 	{ get { return this.m_DestState; } }
	public bool IsChanging	{ get { return this.m_IsFired; } }
	
	////////////////////////////////////////////////////////
	///	METHODS
	
	/// <summary>
	/// Начальное состояние
	/// </summary>
	public void Init(Enum _State) { this.m_CurrState = _State; }
	
	/// <summary>	CreateLine RIGHT	: _Transit.SrcState->_Transit.DstState	: _Backward	= FALSE
	/// 			CreateLine LEFT		: _Transit.DstState->_Transit.SrcState	: _Backward	= TRUE
	/// </summary>
	public void CreateSingleLine(FSMTransition _Transition, Boolean _Backward = false)
	{
		// Backward swaps the endpoints but stores the same transition object under the reversed
		// key.
		var src	= _Backward ? _Transition.DstState : _Transition.SrcState;
		var dst	= _Backward ? _Transition.SrcState : _Transition.DstState;
		
		// Ищем линию перехода
		Dictionary<Enum, FSMTransition> Trans = null;	if (!this.m_Graph.TryGetValue(src, out Trans)) this.m_Graph.Add(src, Trans = new Dictionary<Enum, FSMTransition>());
		// Переход еще не был записан
		if (Trans != null && !Trans.ContainsKey(dst)) Trans[dst] = _Transition;
	}
	
	/// <summary> Две двухсторонние линии перехода </summary>
	/// <param name="_Transition"></param>
	public void CreateDoubleLine(FSMTransition _Transition)
	{
		// Both directions share one transition object, which lets Goto and SwitchToNewState treat
		// a reversal as the same running transition.
		this.CreateSingleLine(_Transition, false);
		this.CreateSingleLine(_Transition, true);
	}
	public FSMTransition GetTransition(Enum _From, Enum _To)
	{
		if (!this.m_Graph.ContainsKey(_From)) return null;
		var Trans	= this.m_Graph[_From];
		if (!Trans.ContainsKey(_To)) return null;
		return Trans[_To];
	}
	
	public void Goto(Enum _State)
	{
		this.m_DestState	= _State;
		// Путь для перехода
		var StatePath	= this.FindPath(this.m_CurrState, this.m_DestState);
		if (StatePath.Count > 0)
		{
			// The stack has the current state on top, so two pops give the first hop.
			var src		= StatePath.Pop();
			var dst		= StatePath.Pop();
			var tr		= this.GetTransition(src, dst);
			// Reversal example: while running A to B, m_CurrState is already B; Goto(A) finds hop
			// B to A whose shared transition is the running one, so the state flips back to A
			// without restarting it.
			if(tr == this.m_CurrTrans && this.m_CurrState != dst) this.m_CurrState = dst;
		}
		// Several Goto calls during one change raise the start event only once.
		if (!this.m_IsFired && this.OnStartChangeState != null) this.OnStartChangeState(this.m_CurrState);
		this.m_IsFired		= true;
	}
	public void Update()
	{
		if (this.m_DestState == null) return;
		if (this.UpdateTransaction(this.m_DestState))
			this.SwitchToNewState(this.m_DestState);
	}
	/// <summary>
	/// Обновить процесс перехода
	/// </summary>
	/// <returns>TRUE: переход закончен</returns>
	private Boolean UpdateTransaction(Enum _Target)
	{
		// With no running transition the step counts as finished, so an idle graph moves on in the
		// same Update.
		return this.m_CurrTrans == null ? true : this.m_CurrTrans.OnUpdate(this.m_CurrState);
	}
	private void SwitchToNewState(Enum _NewState)
	{
		// Ищем путь
		var Path	= this.FindPath(this.m_CurrState, _NewState);
		// Остались в том же состоянии
		if (Path.Count == 0)
		{
			// An empty path means no route or no outgoing edges, and the state jumps straight to
			// the target.
			if (this.m_CurrTrans != null) this.m_CurrTrans.OnFinish(this.m_CurrState);	// Если транзакции нет, ничего не происходит
			this.m_CurrTrans	= null;
			this.m_CurrState	= _NewState;
		}else
		{
			// src -> dst -> ... _NewState
			var src		= Path.Pop();
			var dst		= Path.Pop();
			var trans	= this.GetTransition(src, dst);
			// A hop using the transition already running, such as after a reversal, is neither
			// finished nor restarted.
			Boolean is_diff	= this.m_CurrTrans != trans;
			if (is_diff && this.m_CurrTrans != null) this.m_CurrTrans.OnFinish(this.m_CurrState);
			this.m_CurrTrans	= trans;
			this.m_CurrState	= dst;
			if (is_diff && this.m_CurrTrans != null) this.m_CurrTrans.OnStart(this.m_CurrState);
		}
		// Needs the active transition to be a self-loop (IsState) on the destination; a
		// destination without one never raises the event and IsChanging stays true.
		if (this.m_IsFired && this.OnFinishChangeState != null && this.m_CurrTrans != null && this.m_CurrTrans.IsState && this.m_DestState.Equals(this.m_CurrState))
		{
			this.OnFinishChangeState(this.m_CurrState); this.m_IsFired = false;
		}
	}
	
	/// <summary>
	/// Класс элемента списка
	/// </summary>
	private class PathLine
	{
		public	float	Cost;
		public	Enum	From;
		
		public PathLine(float _Cost, Enum _From) { this.Cost = _Cost; this.From = _From; }
	}
	
	/// <summary>
	/// Находит путь для следующего состояния объекта
	/// </summary>
	private Stack<Enum> FindPath(Enum _From, Enum _To)
	{
		Dictionary<Enum, FSMTransition>	curr_level;
		if (!this.m_Graph.TryGetValue(_From, out curr_level)) return new Stack<Enum>();
		var back_lines	= new Dictionary<Enum, PathLine>();
		var open_lines	= new Dictionary<Enum, PathLine>();		
		foreach (var trans in curr_level) open_lines[trans.Key] = new PathLine(trans.Value.Weight, _From);
		while (open_lines.Count > 0) {
			var curr	= new KeyValuePair<Enum, PathLine>(null, new PathLine(float.MaxValue, null));
			foreach (var line in open_lines) if (line.Value.Cost < curr.Value.Cost) curr = line;
			// Example A to B to C, weight 1 each: B settles at cost 1, C opens at 2 from B and is
			// picked; the stack is rebuilt as C, B, A, so A pops first.
			if (curr.Key.Equals(_To)) {
				var path	= new Stack<Enum>();
				path.Push(curr.Key);
				path.Push(curr.Value.From);
				while(!path.Peek().Equals(_From)) path.Push(back_lines[path.Peek()].From);
				return path;
			}
			// Relaxation below can reopen a settled state; such stale entries are dropped here.
			if (back_lines.ContainsKey(curr.Key)) {
				open_lines.Remove(curr.Key);
				continue;
			}
			if (this.m_Graph.TryGetValue(curr.Key, out curr_level))
			{
				foreach(var neigbor in curr_level)
				{
					var cost	= curr.Value.Cost + neigbor.Value.Weight;
					// An existing open entry survives only if strictly cheaper; ties take the
					// later predecessor.
					if (open_lines.ContainsKey(neigbor.Key) && open_lines[neigbor.Key].Cost < cost) continue;
					open_lines[neigbor.Key]	= new PathLine(cost, curr.Key);
				}
			}
			back_lines[curr.Key]	= curr.Value;
			open_lines.Remove(curr.Key);
		}
		return new Stack<Enum>();
	}
}
