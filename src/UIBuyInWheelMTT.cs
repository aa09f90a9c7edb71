/*
 * Slider of MTT categories. Creation centres it instantly on the current MTT category,
 * UpdateCategory lets other code centre any category by ID, and each move reports the category
 * nearest the centre through the callback. When there is no MTT category set, no labels are built
 * and no initial centring happens.
 */
using UnityEngine;
using System;

[UIGenerator("ui/basic/buyin_wheel_slide")]
public class UIBuyInWheelMTT : UIBuyInWheel
{
	private Action<string> m_UpdateCategory;
	
	public static UIBuyInWheelMTT Create(UINode _Group, string _ID, Rect _Rect, Action<string> _UpdateCategory, bool _IsHD = false)
	{
		UIBuyInWheelMTT node = UITools.CreateObject<UIBuyInWheelMTT>(_Group, _ID);
		node.Create(_Rect, _UpdateCategory, _IsHD);
		return node;
	}

	public void UpdateCategory(string _CategoryID, bool _Instant)
	{
		// Does nothing before the draggable exists; an unknown ID leaves the position unchanged.
		if (Draggable.IsNotNULL())
		{
			foreach (UINode child in Draggable.Movable.GetChilds())
			{
				if (child is UIBuyinViewInserts == false)
					continue;
				UIBuyinViewInserts btn = child as UIBuyinViewInserts;
				if (btn.Category.ID != _CategoryID)
					continue;

				Draggable.Recenter(child, _Instant);
				break;
			}
		}
	}
	
	// UIBuyInWheel
	protected override void CreateLabels()
	{
		Categories allCategories = TournamentManager.Instance.GetMTTCategories();
		if (allCategories == null)
			return;

		float x = 0f;
		foreach (Category category in allCategories.GetCategories()) 
		{
			const float WIDTH = 129f;
			// Inserts are 129 wide and placed in order, each after the previous one's world width.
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
		
		// The insert nearest the centre is matched among the children, and its category ID is
		// reported.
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

	/// <summary>
	/// Reached through the static Create; it centres instantly on the current category once the
	/// base Create returns.
	/// </summary>
	private void Create(Rect _Rect, Action<string> _UpdateCategory, bool _IsHD = false)
	{
		m_UpdateCategory = _UpdateCategory;
		
		Create(_Rect, _IsHD);

		Categories allCategories = TournamentManager.Instance.GetMTTCategories();
		if (allCategories != null)
			UpdateCategory(allCategories.Current.ID, true);
	}

}
