/*
 * Shows Sit & Go buy-in categories for one game as a horizontal draggable wheel. The categories
 * come from TournamentManager for the stored GameID, and each becomes an insert placed side by
 * side. Create centres the wheel on that list's current category. Each move update sends the
 * closest insert's category ID to the callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBuyInWheelSitnGo : UIBuyInWheel
{
	private System.Action<string> m_UpdateCategory = null;
	private GameID				  m_GameID = GameID.POKER;

	public static UIBuyInWheelSitnGo Create(UINode _Group,
											string _ID,
											Rect _Rect,
											System.Action<string> _UpdateCategory,
											GameID _GameID,
											bool _IsHD = false)
	{
		UIBuyInWheelSitnGo _Node = UITools.CreateObject<UIBuyInWheelSitnGo>(_Group, _ID);
		_Node.Create(_Rect, _UpdateCategory, _GameID, _IsHD);
		return _Node;
	}

	public void Create(Rect _Rect,
					   System.Action<string> _UpdateCategory,
					   GameID _GameID,
					   bool _IsHD)
	{
		// The game ID is assigned before the base Create. CreateLabels reads m_GameID to choose
		// the category list, so the field must already hold the requested game.
		m_GameID = _GameID;
		m_UpdateCategory = _UpdateCategory;

		Create(_Rect, _IsHD);

		// The current category is looked up again for every child tested. Only the first insert
		// with a matching ID is recentred.
		foreach (UINode child in Draggable.Movable.GetChilds())
			if (child is UIBuyinViewInserts && (child as UIBuyinViewInserts).Category.ID == TournamentManager.Instance.GetSitnGoCategories(m_GameID).Current.ID)
			{
				Draggable.Recenter(child, true);
				break;
			}
	}

	protected override void CreateLabels()
	{
		float posX = 0.0f;

		// Unlike the Pro wheel, there is no null check on the category group here.
		List<Category> list = TournamentManager.Instance.GetSitnGoCategories(m_GameID).GetCategories();

		foreach (Category category in list)
		{
			UIBuyinViewInserts _Insert = UIBuyinViewInserts.Create(Draggable.Movable,
																	"value",
																	new Rect(posX, 0, 129f, Draggable.RectInLCS.height),
																	this,
																	category,
																	m_IsHD);
			// Each x advances by the insert's real width. At 129 per insert, the inserts land at
			// 0, 129, 258.
			posX += _Insert.RectInLCS.width;
		}
	}

	protected override void OnMoveUpdate(bool _Instant, bool _Scrolled)
	{
		base.OnMoveUpdate(_Instant, _Scrolled);

		if (m_UpdateCategory != null)
		{
			// The child equal to the closest one is located among Movable's children, and its
			// category ID is reported. Without a match the callback is skipped.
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
