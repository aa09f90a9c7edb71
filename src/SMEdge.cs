using System;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif


[Serializable]
public class SMEdge : ScriptableObject
{
	public SMState Src = null;
	public SMState Dst = null;
	public SMTransition Transition = null;
}
