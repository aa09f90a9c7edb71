using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button that steps through a list of options: it shows its caption over the current option,
/// and each press moves to the next option (after the last, back to the first) and reports the
/// new index. Setting CurrentState shows an option without reporting it.
/// </summary>
[UIPool.PoolType]
public class UISelectButtonHover : UIButton
{
	private string m_Caption;
	private List<string> m_States;
	private int m_CurrentState;
	private Action<int> m_OnChangeState;

	public static UISelectButtonHover Create(UINode _Group, string _ID, Rect _Rect, string _Caption, List<string> _States, int _CurrentState, UIStyle _Style, Action<int> _OnChangeState, UIButtonHoverModificator _HoverModificator = null)
	{
		UISelectButtonHover button = UITools.CreateObject<UISelectButtonHover>(_Group, _ID);
		button.Create(_Rect, _Caption, _States, _CurrentState, _Style, _OnChangeState, _HoverModificator);
		return button;
	}

	private void Create(Rect _Rect, string _Caption, List<string> _States, int _CurrentState, UIStyle _Style, Action<int> _OnChangeState, UIButtonHoverModificator _HoverModificator)
	{
		m_Caption = _Caption;
		m_States = _States ?? new List<string>();
		m_CurrentState = _CurrentState;
		m_OnChangeState = _OnChangeState;

		Create(_Rect, null, GetText(), null, UIStyleStateType.Normal, true, _Style, NextState, KeyCode.None, _HoverModificator);
	}

	public int CurrentState
	{
		get { return m_CurrentState; }
		set
		{
			m_CurrentState = value;
			Text = GetText();
		}
	}

	private void NextState()
	{
		if (m_States.Count == 0)
		{
			return;
		}

		CurrentState = (m_CurrentState + 1) % m_States.Count;

		if (m_OnChangeState != null)
		{
			m_OnChangeState(m_CurrentState);
		}
	}

	private string GetText()
	{
		string state = m_CurrentState >= 0 && m_CurrentState < m_States.Count ? m_States[m_CurrentState] : string.Empty;
		return string.IsNullOrEmpty(m_Caption) ? state : m_Caption + "\n" + state;
	}
}
