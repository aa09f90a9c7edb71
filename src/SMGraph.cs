/*
 * Holds a state machine as a ScriptableObject asset: states and edges are serialized lists, and
 * OnEnable indexes the edges into a source-to-destination map used by the shortest-path search.
 * Init or Goto sets the destination, and TryStartTransition starts the first hop of the route.
 * DoUpdate polls that transition; once OnUpdate returns true it finishes it, moves CurState to its
 * destination and starts the next hop. Only one transition runs at a time, so a Goto issued
 * meanwhile takes effect after the current one ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SMGraph : ScriptableObject, ISMGraph {
	[SerializeField]
	private	List<SMEdge>	m_Edges	= new List<SMEdge>();
	[SerializeField]
	private	List<SMState>	m_States	= new List<SMState>();
	[SerializeField]
	private int	m_NextID;
	public Vector2 ScrollsInEditor = new Vector2(300, 300);
	private class PathLine
	{
		public	float	Cost;
		public	SMState	From;
		
		public PathLine(float _Cost, SMState _From)
		{
			this.Cost	= _Cost;
			this.From	= _From;
		}
	}

	public event Action<SMState> OnDestStateChanged;
	public event Action<SMTransition> OnTransitionStart;
	public event Action<SMTransition> OnTransitionFinish;

	/// <summary> Граф переходов между состояниями </summary>
	private	Dictionary<SMState, Dictionary<SMState, SMTransition>>	m_Transitions	= new Dictionary<SMState, Dictionary<SMState, SMTransition>>();
	public	List<SMEdge>	Edges	{ get { return this.m_Edges; } }
	public	List<SMState>	States	{ get { return this.m_States; } }
	/// <summary>
	/// Stays at the source state while a transition plays and changes only in DoUpdate when it
	/// finishes.
	/// </summary>
	public	SMState	CurState	{ get; private set; }
	public	SMState	DestState	{ get; private set; }
	public	SMTransition CurTransition { get; private set; }
	public virtual Type BaseTransitionType { get { return typeof(SMTransition); } }
	
	public	void Init(SMState _State)
	{
		if (_State == null) return;
		// Start and destination match, so a transition starts only if FindPath finds a route from
		// the state back to itself, such as a self-loop edge.
		this.DestState	= this.CurState	= _State;
		
		this.CurTransition	= null;
		this.TryStartTransition();
	}
	public void Init(string _State)
	{
		// An unknown name yields null, which the overload above ignores.
		this.Init(this.GetStateByName(_State));
	}

	public virtual void Goto(SMState _State)
	{
		// Ignored before Init and when the destination is unchanged, so the event fires only on
		// real changes.
		if (this.CurState == null || this.DestState == _State) return;
		this.DestState	= _State;
		if(OnDestStateChanged	!= null) this.OnDestStateChanged(this.DestState);
		// Does nothing while a transition runs; DoUpdate picks up the new destination when that
		// one finishes.
		this.TryStartTransition();
	}
	public void Goto(string _State)
	{
		this.Goto(this.GetStateByName(_State));
	}

	public SMState GetStateByName(string _StateName)
	{
		return this.m_States.FirstOrDefault(x => x.Name == _StateName);
	}
	public SMEdge GetEdgeByStates(SMState _Src, SMState _Dst)
	{
		if (_Src == null || _Dst == null) return null;
		return this.m_Edges.FirstOrDefault(x => x.Src == _Src && x.Dst == _Dst);
	}
	public SMEdge GetEdgeByNames(string _SrcName, string _DstName)
	{
		return this.GetEdgeByStates(this.GetStateByName(_SrcName), this.GetStateByName(_DstName));
	}

	public	void DoUpdate()
	{
		if (this.CurTransition != null && this.CurTransition.OnUpdate())
		{
			var _Cached = this.CurTransition;
			
			_Cached.OnFinish();
			// Dst was recorded by OnStart when TryStartTransition began this transition.
			this.CurState	= _Cached.Dst;
			this.CurTransition	= null;
			
			this.InvokeOnTransitionFinish(_Cached);
			
			// With InfiniteLoop set, a reached destination searches a route back to itself again,
			// so the loop repeats.
			if (this.CurState != this.DestState || this.CurState.InfiniteLoop) this.TryStartTransition();
		}
	}
	private void OnEnable()
	{
		foreach (var edge in this.m_Edges)
		{
			Dictionary<SMState, SMTransition> curr_dict	= null;
			if (!this.m_Transitions.TryGetValue(edge.Src, out curr_dict))
			{
				curr_dict	= new Dictionary<SMState, SMTransition>();
				this.m_Transitions[edge.Src]	= curr_dict;
			}
			// A later edge for the same state pair overwrites the earlier entry.
			curr_dict[edge.Dst]	= edge.Transition;
		}
	}
	private void InvokeOnTransitionStart(SMTransition _Transition) { if(_Transition != null && this.OnTransitionStart!= null) this.OnTransitionStart(_Transition); }
	private void InvokeOnTransitionFinish(SMTransition _Transition) { if(_Transition != null && this.OnTransitionFinish != null) this.OnTransitionFinish(_Transition); }
	
	protected void TryStartTransition()
	{
		if (this.CurTransition != null) return;
		var path	= this.FindPath(this.CurState, this.DestState);
		if (path.Count > 0)
		{
			var src	= path.Pop();
			var dst	= path.Pop();
			// The transition comes from the first serialized edge matching the hop, found by a
			// linear search of m_Edges.
			var select	= this.GetEdgeByStates(src, dst).Transition;
			
			this.CurTransition	= select;
			this.CurTransition.OnStart(src, dst);
			
			this.InvokeOnTransitionStart(this.CurTransition);
		}else
		{
			// No path found: a non-null target is set directly as the state with no transition or events.
			if (this.DestState != null) this.CurState	= this.DestState;
		}
	}

	/// <summary> Путь нахождения по Dijkstra </summary>
	protected Stack<SMState> FindPath(SMState _From, SMState _To)
	{
		Dictionary<SMState, SMTransition>	curr_level;
		if (!this.m_Transitions.TryGetValue(_From, out curr_level)) return new Stack<SMState>();
		var back_lines	= new Dictionary<SMState, PathLine>();
		var open_lines	= new Dictionary<SMState, PathLine>();		
		// Dijkstra search with a linear minimum scan; each SMTransition's Weight is the edge cost.
		foreach (var pair in curr_level) open_lines[pair.Key] = new PathLine(pair.Value.Weight, _From);
		while (open_lines.Count > 0) {
			var curr	= new KeyValuePair<SMState, PathLine>(null, new PathLine(float.MaxValue, null));
			foreach (var line in open_lines) if (line.Value.Cost < curr.Value.Cost) curr = line;
			if (curr.Key.Equals(_To)) {
				var path	= new Stack<SMState>();
				path.Push(curr.Key);
				path.Push(curr.Value.From);
				while(!path.Peek().Equals(_From)) path.Push(back_lines[path.Peek()].From);
				return path;
			}
			// Settled states can reappear through relaxation and are discarded.
			if (back_lines.ContainsKey(curr.Key)) {
				open_lines.Remove(curr.Key);
				continue;
			}
			if (this.m_Transitions.TryGetValue(curr.Key, out curr_level))
			{
				foreach(var neigbor in curr_level)
				{
					var cost	= curr.Value.Cost + neigbor.Value.Weight;
					// Ties overwrite the earlier predecessor.
					if (open_lines.ContainsKey(neigbor.Key) && open_lines[neigbor.Key].Cost < cost) continue;
					open_lines[neigbor.Key]	= new PathLine(cost, curr.Key);
				}
			}
			back_lines[curr.Key]	= curr.Value;
			open_lines.Remove(curr.Key);
		}
		return new Stack<SMState>();
	}
}
