/*
 * Buy-in wheel entry for one blackjack category. Create stores the category and then runs the base
 * creation. Its name comes from the category's bets string, it counts as available only when the
 * category exists and is available, and an unavailable category is drawn in a fixed colour.
 */
#region

using UnityEngine;

#endregion

public class UIBlackjackBuyinView : UIBuyinView {
    public static UIBlackjackBuyinView Create(UINode _Group, string _ID, Rect _Rect, UIBuyInWheel _Wheel, BlackjackCategory _Category,
                                              bool _IsHD) {
        UIBlackjackBuyinView view = UITools.CreateObject<UIBlackjackBuyinView>(_Group, _ID);
        view.Create(_Rect, _Wheel, _Category, _IsHD);
        return view;
    }

    public BlackjackCategory Category {
        get; private set;
    }

    public override string CategoryName {
        get { return Category.BetsString(); }
    }

    protected override bool CategoryAvailable {
        get { return Category != null && Category.Available; }
    }

    protected override Color UnavailableCategoryColor {
        get { return Utility.CreateColor(255, 149, 0); }
    }

    private void Create(Rect _Rect, UIBuyInWheel _Wheel, BlackjackCategory _Category, bool _IsHD) {
        Category = _Category;
        Create(_Rect, _Wheel, _IsHD);
    }
}
