/*
 * Builds a list entry the size of its style's sprite, holding one button that covers the whole
 * entry and is given the create-table text and the passed action; the HD setting picks the style.
 */
#region

using UnityEngine;

#endregion

/// <summary>
/// The roulette lobby's button that creates a private table, first in the table list.
/// </summary>
public class UIRoulettePrivateView : UIBasePrivateView {
    public override bool LinkToList {
        get { return true; }
    }

    private UIStyle Style {
        get { return AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_new_roulette_hd") : UIRender.GetStyle("lobby_table_new_roulette"); }
    }

    public static UIRoulettePrivateView Create(UINode _List, string _ID, System.Action _Action) {
        UIRoulettePrivateView view = UITools.CreateObject<UIRoulettePrivateView>(_List, _ID);
        view.Create(_Action);
        return view;
    }

    private void Create(System.Action _Action) {
        // The entry is sized from the style's sprite, so the button fills it exactly; the base
        // Create below must run before RectInLCS is read for that button.
        float buttonWidth = Style.SpriteSize.width;
        float buttonHeight = Style.SpriteSize.height;

        Create(new Rect(0, 0, buttonWidth, buttonHeight));

        UIButton.Create(this, "button", RectInLCS, Language.Get("ROULETTE_LOBBY_CREATE_PRIVATE_TABLE"), Style, _Action);
    }
}
