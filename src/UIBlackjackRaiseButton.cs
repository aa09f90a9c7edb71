/*
 * Raise button whose enabled flag maps onto the Normal and Pressed visual states, with a matching
 * text color. Changing Enabled switches state and color and, while the object is active, sets
 * HWUtils' custom bottom-edge preference. DoEnable and DoDisable toggle that preference when an
 * enabled button is activated or deactivated.
 */
using UnityEngine;
using System;

	public class UIBlackjackRaiseButton : UIButton
	{
		private Color m_TextColor = Color.white;

		public UIBlackjackRaiseButton()
		{}

		public static UIBlackjackRaiseButton Create(
			UINode _Group,
			string _ID,
			Rect _Rect,
			string _Text,
			UIStyle _Style,
			Action _Action,
			UIButtonHoverModificator _HoverModificator)
		{
			UIBlackjackRaiseButton button = UITools.CreateObject<UIBlackjackRaiseButton>(_Group, _ID);
			button.Create(_Rect, null, _Text, null, UIStyleStateType.Normal, true, _Style, _Action, KeyCode.None, _HoverModificator);
			return button;
		}

		public bool Enabled
		{
			get { return State == UIStyleStateType.Normal; }
			set
			{
				// Acts only on a real change, so the preference call is not repeated.
				if (Enabled != value)
				{
					State = value ? UIStyleStateType.Normal : UIStyleStateType.Pressed;
					m_TextColor = value ? Color.white : UIRender.GetStyle("blackjack_control_button_2_inactive").FontColor;
					if (gameObject.activeSelf)
						HWUtils.PreferCustomBottomEdges(value);
				}
			}
		}

		private void LateUpdate()
		{
			// Applied after each frame's updates, so the chosen color is reasserted every frame.
			if (TextColor != m_TextColor)
				TextColor = m_TextColor;
		}

		protected override void DoEnable()
		{
			base.DoEnable();
			if (Enabled)
				HWUtils.PreferCustomBottomEdges(true);
		}

		protected override void DoDisable()
		{
			base.DoDisable();
			if (Enabled)
				HWUtils.PreferCustomBottomEdges(false);
		}
	}
