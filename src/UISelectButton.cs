using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Filter button that steps through a list of options: each click moves to the next option
/// (after the last comes the first) and reports the new index through Changed. The label shows
/// the title over the current option.
/// </summary>
public class UISelectButton : UIButton
{
	private string m_Title;
	private List<string> m_Options;
	private int m_CurrentState;
	private Action<int> m_Changed;

	public static UISelectButton Create(UINode _Group, string _ID, Rect _Rect, string _Title, List<string> _Options, int _State,
		UIStyle _Style, Action<int> _Changed)
	{
		UISelectButton button = UITools.CreateObject<UISelectButton>(_Group, _ID);
		button.Create(_Rect, _Title, _Options, _State, _Style, _Changed, null);
		return button;
	}

	/// <summary>
	/// Setting the state only changes the label; Changed is not called.
	/// </summary>
	public int CurrentState
	{
		get { return m_CurrentState; }
		set
		{
			m_CurrentState = m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_Options.Count - 1);
			Text = GetLabel();
		}
	}

	public Action<int> Changed { get { return m_Changed; } set { m_Changed = value; } }

	protected void Create(Rect _Rect, string _Title, List<string> _Options, int _State, UIStyle _Style, Action<int> _Changed,
		UIButtonHoverModificator _HoverModificator)
	{
		m_Title = _Title;
		m_Options = _Options ?? new List<string>();
		m_CurrentState = m_Options.Count == 0 ? 0 : Mathf.Clamp(_State, 0, m_Options.Count - 1);
		m_Changed = _Changed;
		Create(_Rect, null, GetLabel(), null, UIStyleStateType.Normal, true, _Style, OnClick, KeyCode.None, _HoverModificator);
	}

	private string GetLabel()
	{
		string option = m_CurrentState < m_Options.Count ? m_Options[m_CurrentState] : string.Empty;
		return string.IsNullOrEmpty(m_Title) ? option : m_Title + "\n" + option;
	}

	private void OnClick()
	{
		if (m_Options.Count == 0)
			return;

		CurrentState = (m_CurrentState + 1) % m_Options.Count;
		if (m_Changed != null)
			m_Changed(m_CurrentState);
	}
}
