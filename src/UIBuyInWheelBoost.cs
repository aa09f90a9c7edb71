/*
 * Horizontal slider of boost categories. It starts centred on the manager's current boost
 * category, and whenever it moves it reports the category nearest the centre to a callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[UIGenerator("ui/basic/buyin_wheel_slide")]
public class UIBuyInWheelBoost : UIBuyInWheel
{
	private Action<string> m_UpdateCategory;

	public static UIBuyInWheelBoost Create(UINode _Group, string _ID, Rect _Rect, Action<string> _UpdateCategory, bool _IsHD = false)
	{
		UIBuyInWheelBoost node = UITools.CreateObject<UIBuyInWheelBoost>(_Group, _ID);
		node.Create(_Rect, _UpdateCategory, _IsHD);
		return node;
	}

	public void Create(Rect _Rect, Action<string> _UpdateCategory, bool _IsHD = false)
	{
		m_UpdateCategory = _UpdateCategory;

		Create(_Rect, _IsHD);

		// Once the base wheel is built, jump instantly to the insert for the current boost
		// category.
		List<UINode> childs = Draggable.Movable.GetChilds();
		for (int i = 0; i < childs.Count; i++)
		{
			UINode child = childs[i];
			if (child is UIBuyinViewInserts == false)
				continue;

			UIBuyinViewInserts btn = child as UIBuyinViewInserts;

			if (btn.Category.ID != TournamentManager.Instance.GetBoostCategories().Current.ID)
				continue;

			Draggable.Recenter(child, true);
            break;
		}
	}
	
	// UIBuyInWheel
	protected override void CreateLabels()
	{
		float x = 0f;
		foreach (Category category in TournamentManager.Instance.GetBoostCategories().GetCategories()) 
		{
			const float WIDTH = 129f;
			// Each insert is 129 wide and is placed right after the previous one, using its world
			// width.
			UIBuyinViewInserts insert = UIBuyinViewInserts.Create(Draggable.Movable, "value", new Rect(x, 0f, WIDTH, Draggable.RectInLCS.height), this, category, m_IsHD);
			x += insert.RectInWCS.width;
		}
	}
	
	// IMovableController
	protected override void OnMoveUpdate(bool _Instant, bool _Scrolled)
	{
		base.OnMoveUpdate(_Instant, _Scrolled);

		// Without a callback, only the base movement runs.
		if (m_UpdateCategory == null)
			return;

		// The child closest to the centre is found among the children, and its category ID is
		// reported.
		UINode selected = Draggable.GetClosestChild();

		List<UINode> childs = Draggable.Movable.GetChilds();
		for (int i = 0; i < childs.Count; i++) 
		{
			UINode child = childs[i];

			// Check equal
			if (!selected.IsEqual(child))
				continue;

			m_UpdateCategory((child as UIBuyinViewInserts).Category.ID);
			break;
		}
	}
}
