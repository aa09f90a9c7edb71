/*
 * Tab button for a help center. Two overlapping backgrounds give the active and inactive looks,
 * and a button on top reports this button's Tab to the given action when pressed. Activate and
 * Deactivate swap which background is shown and set the button to full or half alpha.
 */
using System;
using UnityEngine;

public class UIHelpCenterButton : UINode {
	#region Internal variables

	private UIImage	m_BgActive;
	private UIImage	m_BgInactive;
	private UIButton	m_Button;

	#endregion
	#region Public interface

	public static UIHelpCenterButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, Enum _Tab, Action<Enum> _Action) {
		UIHelpCenterButton node = UITools.CreateObject<UIHelpCenterButton>(_Group, _ID);
		node.Create(_Rect, _Text, _Tab, _Action);
		return node;
	}

	public Enum Tab { get; private set; }

	public void Activate() {
		m_Button.SetAlpha(1f);
		m_BgActive.gameObject.SetActive(true);
		m_BgInactive.gameObject.SetActive(false);
	}

	public void Deactivate() {
		m_Button.SetAlpha(0.5f);
		m_BgActive.gameObject.SetActive(false);
		m_BgInactive.gameObject.SetActive(true);
	}

	private void Create(Rect _Rect, string _Text, Enum _Tab, Action<Enum> _Action) {
		// Tab is set before the base Create runs. The click lambda reads Tab when pressed, so it
		// passes whatever value Tab holds at that moment.
		Tab = _Tab;
		Create(_Rect);

		// State backgrounds
		m_BgActive = UIImage.Create(this, "bg", RectInLCS, ActiveBGStyle);
		m_BgInactive = UIImage.Create(this, "bg", RectInLCS, InactiveBGStyle);

		// Button
		m_Button = UIButton.Create(this, "button", RectInLCS, null, _Text, null, true, UIRender.GetStyle("menu_help_center_button"), () => _Action(Tab), UIButtonHoverModificator.AppearingEffect);
	}
	#endregion

	#region Private interface

	private UIStyle ActiveBGStyle { get { return UIRender.GetStyle("menu_help_center_tab_button_bg_active"); } }
	private UIStyle InactiveBGStyle { get { return UIRender.GetStyle("menu_help_center_tab_button_bg_inactive"); } }
	#endregion
}
