/*
 * Creates a menu node and builds its main-menu vertical button set at the rect the table's screen
 * animator gives for MainMenu in the current mode. It then stores that button set in the
 * animator's Buttons under MainMenu.
 */
using System.Collections.Generic;

using UnityEngine;

public class GUIPokerMenuHD : UINode
{
    public static GUIPokerMenuHD Instantiate(UINode _Group, string _ID, Rect _Rect, PokerBase _Table, List<UIMenu.ButtonConfig> _ButtonConfigs)
    {
        GUIPokerMenuHD result = UITools.CreateObject<GUIPokerMenuHD>(_Group, _ID);
        result.Create(_Rect, _Table, _ButtonConfigs);

        return result;
    }

    public void Create(Rect _Rect, PokerBase _Table, List<UIMenu.ButtonConfig> _ButtonConfigs)
    {
        base.Create(_Rect);

        // Value is read from the animator's rect, so this needs a MainMenu rect to exist for the
        // current mode.
        _Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.MainMenu] = UIMenuVerticalButtonset.Instantiate(this, _Table.ScreenAnimator.ButtonCurrentModeRect(
            GUIPokerScreenAnimatorHD.ButtonType.MainMenu).Value, _ButtonConfigs, 38.0f, 8.0f);
    }
}
