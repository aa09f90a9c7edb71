using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UISelectButton that animates on hover with the given modificator.
/// </summary>
public class UISelectButtonHover : UISelectButton
{
	public static UISelectButtonHover Create(UINode _Group, string _ID, Rect _Rect, string _Title, List<string> _Options, int _State,
		UIStyle _Style, Action<int> _Changed, UIButtonHoverModificator _HoverModificator)
	{
		UISelectButtonHover button = UITools.CreateObject<UISelectButtonHover>(_Group, _ID);
		button.Create(_Rect, _Title, _Options, _State, _Style, _Changed, _HoverModificator);
		return button;
	}
}
