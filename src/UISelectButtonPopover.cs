using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button that opens a list of options under itself, drawn above everything as a popup group;
/// choosing one closes the list and reports the option's index, and a touch anywhere else closes
/// it. Setting CurrentState marks an option without reporting it.
/// </summary>
[UIPool.PoolType]
public class UISelectButtonPopover : UIButton
{
	private List<string> m_States;
	private UIStyle m_OptionStyle;
	private Action<int> m_OnSelect;
	private UINode m_Popover;

	public static UISelectButtonPopover Create(UINode _Group, string _ID, Rect _Rect, string _Caption, List<string> _States, UIStyle _Style, Action<int> _OnSelect, UIButtonHoverModificator _HoverModificator = null)
	{
		UISelectButtonPopover button = UITools.CreateObject<UISelectButtonPopover>(_Group, _ID);
		button.Create(_Rect, _Caption, _States, _Style, _OnSelect, _HoverModificator);
		return button;
	}

	private void Create(Rect _Rect, string _Caption, List<string> _States, UIStyle _Style, Action<int> _OnSelect, UIButtonHoverModificator _HoverModificator)
	{
		m_States = _States ?? new List<string>();
		m_OptionStyle = _Style;
		m_OnSelect = _OnSelect;

		Create(_Rect, null, _Caption, null, UIStyleStateType.Normal, true, _Style, TogglePopover, KeyCode.None, _HoverModificator);
	}

	public int CurrentState { get; set; }

	private bool IsOpened
	{
		get { return m_Popover.IsNotNULL(); }
	}

	private void TogglePopover()
	{
		if (IsOpened)
		{
			ClosePopover();
		}
		else
		{
			OpenPopover();
		}
	}

	/// <summary>
	/// The options stand one under another below the button, at its size; the chosen one shows
	/// its active state.
	/// </summary>
	private void OpenPopover()
	{
		Rect screen = UICamera.ScreenRect;
		m_Popover = UINode.Create(null, "popover_" + name, new Rect(0f, 0f, screen.width, screen.height));
		UIRender.RegisterGroup(m_Popover, screen, UIPriority.Popup);

		UIButton.Create(m_Popover, "outside", m_Popover.RectInLCS, string.Empty, UIStyle.none, ClosePopover);

		Rect button = RectInWCS;
		for (int i = 0; i < m_States.Count; i++)
		{
			int index = i;
			UIButton option = UIButton.Create(m_Popover, "option_" + i, new Rect(button.x, button.yMax + i * button.height, button.width, button.height), m_States[i], m_OptionStyle, () => Select(index));
			option.State = i == CurrentState ? UIStyleStateType.Active : UIStyleStateType.Normal;
		}
	}

	private void ClosePopover()
	{
		if (m_Popover.IsNULL())
		{
			return;
		}

		UIRender.UnregisterGroup(m_Popover);
		m_Popover.Remove();
		m_Popover = null;
	}

	private void Select(int _Index)
	{
		ClosePopover();
		CurrentState = _Index;

		if (m_OnSelect != null)
		{
			m_OnSelect(_Index);
		}
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		ClosePopover();
	}

	protected override void DoDestroy()
	{
		ClosePopover();
		base.DoDestroy();
	}
}
