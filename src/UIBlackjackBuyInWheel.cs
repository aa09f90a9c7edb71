/*
 * Lobby wheel of blackjack buy-in categories. CreateLabels places one view per category side by
 * side and centres the first one. When dragging stops, the centred view's category is passed to
 * the controller, and UpdateCategory scrolls back to a given category. SelectTable shows a table's
 * buy-in text, except while the friends list is shown.
 */
#region

using System.Linq;
using UnityEngine;

#endregion

public class UIBlackjackBuyInWheel : UIBuyInWheelLobby, IUIBlackjackTableFilter {
    public static UIBlackjackBuyInWheel Create(UINode _Group, string _ID, Rect _Rect, UILobbyControllerBlackjack _Controller, bool _IsHD) {
        UIBlackjackBuyInWheel wheel = UITools.CreateObject<UIBlackjackBuyInWheel>(_Group, _ID);
        wheel.Create(_Rect, _Controller, _IsHD);
        return wheel;
    }

    protected override Categories Categories {
        get { return DeskCategoriesGroup.Blackjack; }
    }

    public override void SelectTable(TableInfo _Table, bool _Immediate) {
        if (Controller.ShowFriends) {
            return;
        }

        if (m_TableInfo.IsNotNULL() && _Table is BlackjackTableInfo) {
            m_TableInfo.Text = _Table.Available ? Language.Format("LOBBY_POKER_BUYIN", _Table.Buyin) : Language.Get("LOBBY_TABLE_IS_NOT_AVAILABLE");
        }
    }

    protected override void CreateLabels() {
        float position = 0.0f;

        foreach (BlackjackCategory c in DeskCategoriesGroup.Blackjack.GetCategories()) {
            // Each view starts at the running x position, which advances by the width of each
            // view: 129 each, so the third view starts at 258.
            UIBlackjackBuyinView view = UIBlackjackBuyinView.Create(Draggable.Movable, "bets", new Rect(position, 0, 129f, Draggable.RectInLCS.height), this, c, m_IsHD);
            position += view.RectInLCS.width;
        }

        var views = Draggable.Movable.GetChilds();

        if (views.Count > 0) {
            Draggable.Recenter(views[0], true);
        }
    }

    protected override void OnMoveFinished(bool _Instant) {
        base.OnMoveFinished(_Instant);

        UIBlackjackBuyinView view = Draggable.Target as UIBlackjackBuyinView;

        var children = Draggable.Movable.GetChilds();
        // The table text is cleared only when the centred view is one of this wheel's children and
        // belongs to a category other than the current one.
        if (view.IsNotNULL() && m_TableInfo.IsNotNULL() && Categories.Current.ID != view.Category.ID && children.Any(node => view.IsEqual(node))) {
            m_TableInfo.Text = string.Empty;
        }

        if (view.IsNotNULL() && Controller != null) {
            Controller.UpdateCategory(view.Category.ID, false);
        }
    }

    public void UpdateCategory(string _CategoryID, bool _Instant) {
        if (Draggable.IsNotNULL()) {
            UIBlackjackBuyinView view = null;
            // The first child is taken as a fallback and then replaced by any match. With several
            // matches the last one wins, and with no match the wheel recentres on the first child.
            foreach (UIBlackjackBuyinView v in Draggable.Movable.GetChilds()) {
                if (view.IsNULL() || v.Category.ID == _CategoryID) {
                    view = v;
                }
            }

            if (view.IsNotNULL()) {
                Draggable.Recenter(view, _Instant);
            }
        }
    }
}
