/*
 * Shows Poker Pro buy-in categories as a horizontal draggable wheel. CreateLabels builds one
 * insert per category from the PokerPro group, placed side by side. Create then centres the wheel
 * on the group's default category. During each move update, the category ID of the insert closest
 * to centre is passed to the callback supplied at creation.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBuyInWheelProCategories : UIBuyInWheel
{
	private System.Action<string> m_UpdateCategory = null;

	public static UIBuyInWheelProCategories Create(UINode _Group,
												   string _ID,
												   Rect _Rect,
												   System.Action<string> _UpdateCategory,
												   bool _IsHD = false)
	{
		UIBuyInWheelProCategories _Node = UITools.CreateObject<UIBuyInWheelProCategories>(_Group, _ID);
		_Node.Create(_Rect, _UpdateCategory, _IsHD);
		return _Node;
	}

	public void Create(Rect _Rect,
					   System.Action<string> _UpdateCategory,
					   bool _IsHD)
	{
		// The callback is stored before the base Create, so it is already set for any move update
		// that runs while the wheel is built or recentred.
		m_UpdateCategory = _UpdateCategory;

		Create(_Rect, _IsHD);

		// With no PokerPro group no category is recentred, and CreateLabels also builds nothing.
		// Otherwise the loop stops at the first insert whose category ID equals the default's ID.
		if (DeskCategoriesGroup.PokerPro != null)
		{
			PokerCategory category = (PokerCategory)DeskCategoriesGroup.PokerPro.Default;
			if (category != null)
				foreach (UINode child in Draggable.Movable.GetChilds())
					if (child is UIBuyinViewInserts && (child as UIBuyinViewInserts).Category.ID == category.ID)
					{
						Draggable.Recenter(child, true);
						break;
					}
		}
	}

	protected override void CreateLabels()
	{
		if (DeskCategoriesGroup.PokerPro == null)
			return;

		float posX = 0.0f;

		// The foreach casts each returned Category to PokerCategory.
		List<Category> list = DeskCategoriesGroup.PokerPro.GetCategories();

		foreach (PokerCategory category in list)
		{
			UIBuyinViewInserts _Insert = UIBuyinViewInserts.Create(Draggable.Movable,
																	"value",
																	new Rect(posX, 0, 129f, Draggable.RectInLCS.height),
																	this,
																	category,
																	m_IsHD);
			// The next x comes from the width the insert actually ended up with, not from the
			// requested 129. At 129 each, inserts sit at x = 0, 129, 258 and so on.
			posX += _Insert.RectInLCS.width;
		}
	}

	protected override void OnMoveUpdate(bool _Instant, bool _Scrolled)
	{
		base.OnMoveUpdate(_Instant, _Scrolled);

		if (m_UpdateCategory != null)
		{
			// The children are scanned for the one equal to the closest child, and that child is
			// cast to UIBuyinViewInserts to read its category ID. If no child matches, the
			// callback is not called.
			UINode _Closest = Draggable.GetClosestChild();
			List<UINode> _Childs = Draggable.Movable.GetChilds();
			for (int i = 0; i < _Childs.Count; ++i)
				if (_Closest.IsEqual(_Childs[i]))
				{
					m_UpdateCategory(((UIBuyinViewInserts)_Childs[i]).Category.ID);
					break;
				}
		}
	}
}
