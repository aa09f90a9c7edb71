using System.Linq;
using UnityEngine;

/// <summary>
/// The slots lobby's bet wheel: one label per bet category (its bets per line); stopping the wheel
/// on a label makes that category the lobby's current one.
/// </summary>
public class UISlotsBuyInWheel : UIBuyInWheelLobby, IUISlotsTableFilter
{
	/// <summary>
	/// A label of the wheel: a slots bet category.
	/// </summary>
	public class UISlotsBuyinView : UIBuyinView
	{
		public static UISlotsBuyinView Create(UINode _Group, string _ID, Rect _Rect, UIBuyInWheel _Wheel, SlotsCategory _Category, bool _IsHD)
		{
			UISlotsBuyinView view = UITools.CreateObject<UISlotsBuyinView>(_Group, _ID);
			view.Category = _Category;
			view.Create(_Rect, _Wheel, _IsHD);
			return view;
		}

		public SlotsCategory Category { get; private set; }

		public override string CategoryName { get { return Category.BetsString(); } }

		protected override bool CategoryAvailable { get { return Category != null && Category.Available; } }
	}

	public static UISlotsBuyInWheel Create(UINode _Group, string _ID, Rect _Rect, UILobbyControllerSlots _Controller, bool _IsHD)
	{
		UISlotsBuyInWheel wheel = UITools.CreateObject<UISlotsBuyInWheel>(_Group, _ID);
		wheel.Create(_Rect, _Controller, _IsHD);
		return wheel;
	}

	protected override Categories Categories { get { return DeskCategoriesGroup.Slots; } }

	/// <summary>
	/// A slots table shows the machine and its bet; nothing is shown while friends' tables are.
	/// </summary>
	public override void SelectTable(TableInfo _Table, bool _Immediate)
	{
		if (Controller.ShowFriends)
			return;

		SlotsTableInfo table = _Table as SlotsTableInfo;
		if (m_TableInfo.IsNotNULL() && table != null)
			m_TableInfo.Text = table.Available ? SlotsUtils.GetSlotsNameByType(table.SlotsType) : Language.Get("LOBBY_TABLE_IS_NOT_AVAILABLE");
	}

	protected override void CreateLabels()
	{
		float position = 0f;
		foreach (SlotsCategory category in DeskCategoriesGroup.Slots.GetCategories().OfType<SlotsCategory>())
		{
			UISlotsBuyinView view = UISlotsBuyinView.Create(Draggable.Movable, "bets", new Rect(position, 0f, 129f, Draggable.RectInLCS.height), this, category, m_IsHD);
			position += view.RectInLCS.width;
		}

		var views = Draggable.Movable.GetChilds();
		if (views.Count > 0)
			Draggable.Recenter(views[0], true);
	}

	protected override void OnMoveFinished(bool _Instant)
	{
		base.OnMoveFinished(_Instant);

		UISlotsBuyinView view = Draggable.Target as UISlotsBuyinView;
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

		UISlotsBuyinView view = null;
		foreach (UISlotsBuyinView v in Draggable.Movable.GetChilds().OfType<UISlotsBuyinView>())
		{
			if (view.IsNULL() || v.Category.ID == _CategoryID)
				view = v;
			if (v.Category.ID == _CategoryID)
				break;
		}

		if (view.IsNotNULL())
			Draggable.Recenter(view, _Instant);
	}
}
