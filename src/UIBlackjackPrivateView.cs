/*
 * Lobby button that creates a private blackjack table. The view takes the size of the HD or
 * standard style's sprite, and a single button filling the view runs the given action.
 */
#region

using UnityEngine;

#endregion

public class UIBlackjackPrivateView : UIBasePrivateView {
    public override bool LinkToList {
        get { return true; }
    }

    private UIStyle Style {
        get { return AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_new_blackjack_hd") : UIRender.GetStyle("lobby_table_new_blackjack"); }
    }

    public static UIBlackjackPrivateView Create(UINode _List, string _ID, System.Action _Action) {
        UIBlackjackPrivateView view = UITools.CreateObject<UIBlackjackPrivateView>(_List, _ID);
        view.Create(_Action);
        return view;
    }

    private void Create(System.Action _Action) {
        float buttonWidth = Style.SpriteSize.width;
        float buttonHeight = Style.SpriteSize.height;

        Create(new Rect(0, 0, buttonWidth, buttonHeight));

        UIButton.Create(this, "button", RectInLCS, Language.Get("BLACKJACK_LOBBY_CREATE_PRIVATE_TABLE"), Style, _Action);
    }
}
