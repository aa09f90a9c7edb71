/*
 * Slider of party categories. When created it centres on the current party category, and on every
 * move it reports the category closest to the centre through the callback.
 */
using System;
using UnityEngine;

[UIGenerator("ui/basic/buyin_wheel_slide")]
public class UIBuyInWheelParty: UIBuyInWheel
{
	private Action<string> m_UpdateCategory;

	public static UIBuyInWheelParty Create(UINode _Group, string _ID, Rect _Rect, bool _IsHD, Action<string> _UpdateCategory)
	{
		UIBuyInWheelParty node = UITools.CreateObject<UIBuyInWheelParty>(_Group, _ID);
		node.Create(_Rect, _IsHD, _UpdateCategory);
		return node;
	}

	// UIBuyInWheel
	protected override void CreateLabels()
	{
		// With no party categories, no labels are built.
		Categories allCategories = TournamentManager.Instance.GetPartyCategories();
		if (allCategories == null)
			return;

		float x = 0f;
		foreach (Category category in allCategories.GetCategories()) 
		{
			const float WIDTH = 129f;
			UIBuyinViewInserts insert = UIBuyinViewInserts.Create(Draggable.Movable, "insert", new Rect(x, 0f, WIDTH, Draggable.RectInLCS.height), this, category, m_IsHD);
			// Here the offset advances by the insert's local width rather than its world width.
			x += insert.RectInLCS.width;
		}
	}
	
	// IMovableController
	protected override void OnMoveUpdate(bool _Instant, bool _Scrolled)
	{
		base.OnMoveUpdate(_Instant, _Scrolled);
		
		// Without a callback, only the base movement runs.
		if (m_UpdateCategory == null)
			return;
		
		// The closest child is matched among the children, and its category ID is reported.
		UINode selected = Draggable.GetClosestChild();

		var childs = Draggable.Movable.GetChilds();
		foreach (var child in childs)
		{
			// Check equal
			if (!selected.IsEqual(child))
				continue;
			
			m_UpdateCategory((child as UIBuyinViewInserts).Category.ID);
			break;
		}
	}

	private void Create(Rect _Rect, bool _IsHD, Action<string> _UpdateCategory)
	{
		m_UpdateCategory = _UpdateCategory;
		
		Create(_Rect, _IsHD);

		Categories allCategories = TournamentManager.Instance.GetPartyCategories();
		
		foreach (UINode child in Draggable.Movable.GetChilds())
		{
			// Children that are not inserts are skipped, and the first insert matching the current
			// category is centred instantly.
			UIBuyinViewInserts insert = child as UIBuyinViewInserts;
			if (insert.IsNULL() || insert.Category.ID != allCategories.Current.ID)
				continue;
			
			Draggable.Recenter(child, true);
			break;
		}
	}
}
