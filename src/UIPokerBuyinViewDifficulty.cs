/*
 * A buy-in wheel view that stands for one table difficulty: it keeps that difficulty, shows its
 * localized name as the category name, and always reports itself as available.
 */
using UnityEngine;
[AddComponentMenu("Scripts/Client/UI/Garbetia/UIPokerBuyinViewDifficulty")]
public class UIPokerBuyinViewDifficulty : UIBuyinView
{
    public PokerTableDifficulty Difficulty { get; private set; }
    public override string CategoryName
    {
        get
        {
            return Language.Get(this.Difficulty.ToLocalization(), false, null);
        }
    }
    protected override bool CategoryAvailable
    {
        get
        {
            return true;
        }
    }
    public static UIPokerBuyinViewDifficulty Create(UINode _Group, string _ID, Rect _Rect, UIBuyInWheel _Wheel, PokerTableDifficulty _Difficulty, bool _IsHD)
    {
        UIPokerBuyinViewDifficulty buyinView = UITools.CreateObject<UIPokerBuyinViewDifficulty>(_Group, _ID);
        buyinView.Create(_Rect, _Wheel, _Difficulty, _IsHD);
        return buyinView;
    }
    private void Create(Rect _Rect, UIBuyInWheel _Wheel, PokerTableDifficulty _Difficulty, bool _IsHD)
    {
        // The difficulty is assigned before base.Create so CategoryName resolves to this view's
        // difficulty from its first read.
        this.Difficulty = _Difficulty;
        base.Create(_Rect, _Wheel, _IsHD);
    }
}
