using System.Linq;
using UnityEngine;

/// <summary>
/// The roulette lobby's stake wheel: one label per table category (its straight-up limits);
/// stopping the wheel on a label makes that category the lobby's current one.
/// </summary>
public class UIRouletteBuyInWheel : UIBuyInWheelLobby, IUIRouletteTableFilter
{
	/// <summary>
	/// A label of the wheel: a roulette category.
	/// </summary>
	public class UIRouletteBuyinView : UIBuyinView
	{
		public static UIRouletteBuyinView Create(UINode _Group, string _ID, Rect _Rect, UIBuyInWheel _Wheel, RouletteCategory _Category, bool _IsHD)
		{
			UIRouletteBuyinView view = UITools.CreateObject<UIRouletteBuyinView>(_Group, _ID);
			view.Category = _Category;
			view.Create(_Rect, _Wheel, _IsHD);
			return view;
		}

		public RouletteCategory Category { get; private set; }

		public override string CategoryName { get { return Category.BetsString(); } }

		protected override bool CategoryAvailable { get { return Category != null && Category.Available; } }
	}

	public static UIRouletteBuyInWheel Create(UINode _Group, string _ID, Rect _Rect, UILobbyControllerRoulettist _Controller, bool _IsHD)
	{
		UIRouletteBuyInWheel wheel = UITools.CreateObject<UIRouletteBuyInWheel>(_Group, _ID);
		wheel.Create(_Rect, _Controller, _IsHD);
		return wheel;
	}

	protected override Categories Categories { get { return DeskCategoriesGroup.Roulette; } }

	/// <summary>
	/// A shared table shows its wheel type and limits; nothing is shown while friends' tables are.
	/// </summary>
	public override void SelectTable(TableInfo _Table, bool _Immediate)
	{
		if (Controller.ShowFriends)
			return;

		RouletteTableInfo table = _Table as RouletteTableInfo;
		if (m_TableInfo.IsNotNULL() && table != null)
			m_TableInfo.Text = table.Available ? Language.Format("LOBBY_POKER_BUYIN", table.BlindsToString()) : Language.Get("LOBBY_TABLE_IS_NOT_AVAILABLE");
	}

	protected override void CreateLabels()
	{
		float position = 0f;
		foreach (RouletteCategory category in DeskCategoriesGroup.Roulette.GetCategories().OfType<RouletteCategory>())
		{
			UIRouletteBuyinView view = UIRouletteBuyinView.Create(Draggable.Movable, "bets", new Rect(position, 0f, 129f, Draggable.RectInLCS.height), this, category, m_IsHD);
			position += view.RectInLCS.width;
		}

		var views = Draggable.Movable.GetChilds();
		if (views.Count > 0)
			Draggable.Recenter(views[0], true);
	}

	protected override void OnMoveFinished(bool _Instant)
	{
		base.OnMoveFinished(_Instant);

		UIRouletteBuyinView view = Draggable.Target as UIRouletteBuyinView;
		if (view.IsNotNULL() && m_TableInfo.IsNotNULL() && Categories.Current.ID != view.Category.ID)
			m_TableInfo.Text = string.Empty;

		if (view.IsNotNULL() && Controller != null)
			Controller.UpdateCategory(view.Category.ID, false);
	}

	/// <summary>
	/// Turns the wheel to the category's label, or to the first label when none matches.
	/// </summary>
	public void UpdateCategory(string _CategoryID, bool _Instant)
	{
		if (Draggable.IsNULL())
			return;

		UIRouletteBuyinView view = null;
		foreach (UIRouletteBuyinView v in Draggable.Movable.GetChilds().OfType<UIRouletteBuyinView>())
		{
			if (view.IsNULL() || v.Category.ID == _CategoryID)
				view = v;
			if (v.Category.ID == _CategoryID)
				break;
		}

		if (view.IsNotNULL())
			Draggable.Recenter(view, _Instant);
	}

	/// <summary>
	/// Another wheel type lists other tables, so the shown table's text no longer applies.
	/// </summary>
	public void UpdateType(RouletteType _RouletteType)
	{
		if (m_TableInfo.IsNotNULL())
			m_TableInfo.Text = string.Empty;
	}

	/// <summary>
	/// Single play has no tables to describe.
	/// </summary>
	public void UpdateGameType(RouletteGameMode _GameType)
	{
		if (m_TableInfo.IsNotNULL() && _GameType == RouletteGameMode.SinglePlay)
			m_TableInfo.Text = string.Empty;
	}
}
