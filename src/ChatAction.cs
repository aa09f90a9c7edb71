using System;
using UnityEngine;

/// <summary>
/// A chat line that is a button: its label is a language key, and pressing it runs the action.
/// </summary>
public class ChatAction : UIChat.IEntity
{
	public ChatAction(string _Label, Action _Action)
	{
		Label = _Label;
		Action = _Action;
	}

	public string Label { get; private set; }

	public Action Action { get; private set; }

	public UIChatNode Create(UINode _Group, string _ID, Rect _Rect)
	{
		return UIChatButton.Create(_Group, _ID, _Rect, this);
	}
}
