/*
 * Lays out the mini buttons as one horizontal row inside a UICircleList and registers each button
 * in m_Buttons under its ButtonType. Items are spaced by the button size plus twice the margin,
 * and the list is sized to hold them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISingleRowMiniButtons : UIMiniButtons
{
    public UISingleRowMiniButtons() {}

    public static UIMiniButtons Create(UINode _Group, string _ID, Rect _Rect, float _Size, int _Margin)
    {
        UISingleRowMiniButtons node = UITools.CreateObject<UISingleRowMiniButtons>(_Group, _ID);
        node.Create(_Rect, _Size, _Margin);
        return node;
    }

    protected override void CreateButtonConfig(List<UIMiniButtons.ButtonDesc> _Buttons)
    {
        // A fresh dictionary on every build. Dictionary.Add throws if two descriptions share a
        // ButtonType.
        m_Buttons = new Dictionary<MiniButtonType, UICasinoButton>();
        m_MiniButtons.Movable = UICircleList.Create(m_MiniButtons, "movable", m_MiniButtons.RectInLCS);

        // False when there is no A/B test object.
        var isTwoBtns = Account.instance.ABTest != null && Account.instance.ABTest.ShowTwoMinibuttons;
        for (int _i = 0; _i < _Buttons.Count; ++_i)
        {
            // Items step by 2 * margin + size. With size 60 and margin 5, item 2 starts at x =
            // 140, y = 5, and is 65 wide, or 130 when the two-button flag is set. Only the item
            // width doubles, not the step.
            Rect rectItem  = new Rect((m_Margin* 2 + m_ButtonSize)* _i, m_Margin, (m_ButtonSize  + m_Margin) * (isTwoBtns ?2 : 1), m_ButtonSize);
            Rect rectButton = new Rect(0, 0, m_ButtonSize, m_ButtonSize);

            UIMiniButtons.ButtonDesc buttonDesc = _Buttons[_i];
            UINode node = UINode.Create(m_MiniButtons.Movable, "scroll_button_node", rectItem);
            UICasinoButton button = null;
            button = UICasinoButton.Create(node, "scroll_button", rectButton,
                UICasinoButton.CreateDefaultViews(buttonDesc.Text, buttonDesc.Icon, buttonDesc.Style, buttonDesc.AdditionalStyle), UICasinoButton.SelectDefault, buttonDesc.Action);
            // A badge is added only for descriptions that supply an unread-count getter.
            if (buttonDesc.GetUnread != null)
            {
                UIBadge.Create(button, "unread_count", AppConfig.IS_HD ? new Vector2(rectButton.width, 8) : new Vector2(rectButton.width + 2, 6), buttonDesc.GetUnread, TextAnchor.MiddleRight, UINotificationUtility.GetBadgeStyle(false), null);
            }

            m_Buttons.Add(buttonDesc.ButtonType, button);
        }

        // With size 60, margin 5 and 4 buttons, the list is 280 wide and 70 high.
        m_MiniButtons.Movable.RectInLCS = new Rect(0, 0, (m_Margin * 2 + m_ButtonSize) * _Buttons.Count, m_Margin * 2 + m_ButtonSize);
    }
}
