using UnityEngine;

/// <summary>
/// A category's stakes on a buy-in wheel (cash tables and the tournament kinds), orange while the
/// account cannot play them.
/// </summary>
public class UIBuyinViewInserts : UIBuyinView
{
	public static UIBuyinViewInserts Create(UINode _Group, string _ID, Rect _Rect, UIBuyInWheel _Wheel, Category _Category, bool _IsHD)
	{
		UIBuyinViewInserts view = UITools.CreateObject<UIBuyinViewInserts>(_Group, _ID);
		view.Create(_Rect, _Wheel, _Category, _IsHD);
		return view;
	}

	public Category Category { get; private set; }

	public override string CategoryName
	{
		get { return Category.BetsString(); }
	}

	protected override bool CategoryAvailable
	{
		get { return Category != null && Category.Available; }
	}

	protected override Color UnavailableCategoryColor
	{
		get { return Utility.CreateColor(255, 149, 0); }
	}

	private void Create(Rect _Rect, UIBuyInWheel _Wheel, Category _Category, bool _IsHD)
	{
		Category = _Category;
		Create(_Rect, _Wheel, _IsHD);
	}
}
