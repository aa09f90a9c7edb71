/*
 * State asset: lookup name, loop flag, and editor-only position and ID.
 */
using System;
using UnityEngine;

[Serializable]
public class SMState : ScriptableObject
{
	public	bool	InfiniteLoop;
	public	string	Name;
	[HideInInspector]	public	Rect	RectInEditor;
	[HideInInspector]	public	int	ID;
}
