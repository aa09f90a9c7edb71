/*
 * Server event shown only when ShowCondition holds, able to build its keep view inside a given
 * group and rect.
 */
using System;
using UnityEngine;



public interface IConditionalEvent
{
	ServerEventType Type { get; }
	bool ShowCondition();
	//---------------------------------------------------------------------------
	UINode CreateKeepView(UINode _Group, Rect _Rect);
}
