/*
 * Base for menus that keep a list of ButtonConfig entries and refresh their buttons' enabled
 * states from those entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMenu : UINode
{
	public class ButtonConfig
	{
		public readonly string Text;

		public Action Action;

		public readonly Func<bool> Enabled;

		public readonly Func<bool> Toggled;

		public readonly string ToggledText;

		public readonly bool FlickerToggle;

		public ButtonConfig(string _Text, Action _Action, Func<bool> _Enabled = null, Func<bool> _Toggled = null, string _ToggledText = "", bool _FlickerToggle = false)
		{
			Text = _Text;
			Action = _Action;
			// A missing Enabled predicate defaults to always true, so UpdateMenuButtons can call
			// it without a null check.
			Enabled = _Enabled ?? ((Func<bool>)(() => true));
			Toggled = _Toggled;
			ToggledText = _ToggledText;
			FlickerToggle = _FlickerToggle;
		}
	}

	protected List<UIButton> m_Buttons;

	protected List<ButtonConfig> m_ButtonConfigs;

	protected void Create(Rect _Rect, List<ButtonConfig> _ButtonConfigs)
	{
		Create(_Rect);
		m_ButtonConfigs = _ButtonConfigs;
	}

	/// <summary>
	/// Buttons and configs are matched by index. Configs past the last button and destroyed buttons
	/// are skipped, and nothing happens while m_Buttons is null.
	/// </summary>
	protected void UpdateMenuButtons()
	{
		if (m_Buttons != null)
		{
			for (int i = 0; i < m_ButtonConfigs.Count; i++)
			{
				if (m_Buttons.Count > i && m_Buttons[i].IsNotNULL())
				{
					m_Buttons[i].SetState(m_ButtonConfigs[i].Enabled());
				}
			}
		}
	}
}
