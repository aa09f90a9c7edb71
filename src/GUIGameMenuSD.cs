/*
 * Builds a slide-down game menu near the table's top right from caller-supplied buttons, adding
 * Resume first and Settings last.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIGameMenuSD : UINode
{
    private const float MENU_BUTTON_WIDTH = 130f;
    private const float MENU_BUTTON_HEIGHT = 50f;

    private const float MENU_WIDTH = 280f;
    private const float MENU_OFFSET = 20f;

    private const float OFFSET_MULTIVIEW = 60f;
	
	
    public static GUIGameMenuSD Instantiate(UINode _Group, string _ID, Rect _Rect, Table _Table, UIStyle _ButtonStyle, List<UIMenu.ButtonConfig> _ButtonConfigs)	{
        GUIGameMenuSD Result = UITools.CreateObject<GUIGameMenuSD>(_Group, _ID);
        Result.Create(_Rect,_Table,_ButtonStyle,_ButtonConfigs);

        return Result;
    }

    private void Create(Rect _Rect, Table _Table, UIStyle _ButtonStyle, List<UIMenu.ButtonConfig> _ButtonConfigs) {
        base.Create(_Rect);
        
        // Declared before the Resume lambda so the lambda can capture it; the lambda reads the
        // variable when it runs, not when it is made.
        UIMenuSlidedown m_Menu = null;
        
        // Changes the caller's list in place.
        _ButtonConfigs.Insert(
            0, 
            new UIMenu.ButtonConfig("GAME_RESUME",()=>{ m_Menu.HideMenu();})
        );

        _ButtonConfigs.Add(new UIMenu.ButtonConfig("GAME_MENU_SETTINGS", () => {	MenuSettingsHelp.Instantiate(_Table.GameID, MenuSettingsHelp.Type.SETTINGS);}));

        // The anchor sits 20 units in from the table's right edge, plus 60 more when multiview is
        // on.
        float offsetMultiview = Account.instance.EnableMultiview ? OFFSET_MULTIVIEW : 0f;
        var menuRectPos = new Vector2(_Table.RectInLCS.width - MENU_OFFSET - offsetMultiview, 0);

        // The menu's right edge lands 4 units past that anchor, and the button rect is placed at
        // the menu's right end.
        var menuRect = new Rect(menuRectPos.x - MENU_WIDTH + 4, 0, MENU_WIDTH, RectInLCS.height);
        m_Menu = UIMenuSlidedown.Instantiate(this, "slidedown_menu", menuRect, new Rect(menuRect.width - MENU_BUTTON_WIDTH, 0, MENU_BUTTON_WIDTH, MENU_BUTTON_HEIGHT), _ButtonConfigs, _ButtonStyle);
    }
}
