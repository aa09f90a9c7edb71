using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// States Machine Transition to Actions 
/// </summary>
[Serializable]
public class SMTransition : ScriptableObject
{
	/// <summary>
	/// Edges can share one transition asset, which is why Src and Dst are set on each start rather
	/// than stored.
	/// </summary>
	[HideInInspector]	public	SMGraph	Graph;
	protected SMState	m_Src;
	protected SMState	m_Dst;
	[HideInInspector]	public	List<SMEdge>	Edges	= new List<SMEdge>();
	/// <summary> Вес перехода. Используется для нахождения кратчайшего пути </summary>
	public	float	Weight	= 1;
	public	SMState	Src { get { return this.m_Src; } }
	public	SMState	Dst { get { return this.m_Dst; } }
	
	public virtual void OnStart(SMState _Src, SMState _Dst) { this.m_Src = _Src; this.m_Dst = _Dst; }
	/// <summary>
	/// Returning true on the first update makes a transition with no override complete instantly.
	/// </summary>
	public virtual bool OnUpdate() { return true; }
	public virtual void OnFinish() { }
}
