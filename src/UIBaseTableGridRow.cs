/*
 * Represents one selectable row of a table grid that displays a TableInfo. Create sizes the label
 * array to the grid's column count, adds a hidden selection background and, when a select action
 * is given, a full-row button that passes the row to that action. Subclasses fill cells through
 * SetLabel, which replaces a column's text node placed between that column's grid offsets.
 * PlayerAmount and FriendsPlaying format the table's data for those cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIBaseTableGridRow : UITableItem
{
	public const float STANDARD_HEIGHT = 30f;

	private UIImage m_SelectionBackground;
	private bool m_Selected;

	private UITableGrid m_TableGrid;
	private UIText[] m_Labels;

	public UIBaseTableGridRow() { }

	public override TableInfo TableInfo { get; set; }

	public bool Selected
	{
		get
		{
			return m_Selected;
		}
		set
		{
			m_Selected = value;
			// Needs Create to have run first, since the selection background is only built there.
			m_SelectionBackground.gameObject.SetActive(value);
		}
	}

	protected string PlayerAmount
	{
		get
		{
			// Four players at a six-place table give "4/6"; zero places give an empty string.
			return TableInfo.Places != 0 ? Utility.StringFormat("{0}/{1}", TableInfo.Players.Length, TableInfo.Places) : string.Empty;
		}
	}

	protected string FriendsPlaying
	{
		get
		{
			List<PlayerInfo> friendsPlaying = GetPlayingFriends(TableInfo);
			// Joins the friends' nicks with ", "; with no friends at the table the result is
			// empty.
			return string.Join(", ", friendsPlaying.Select(_Player => _Player.Nick).ToArray());
		}
	}

	public virtual void Create(Rect _Rect, TableInfo _Table, Action<UIBaseTableGridRow> _SelectAction, UITableGrid _TableGrid)
	{
		Create(_Rect);

		m_TableGrid = _TableGrid;
		m_Labels = new UIText[m_TableGrid.Columns.Length];

		m_SelectionBackground = UIImage.Create(this, "selection_background", RectInLCS, UIRender.GetStyle("table_grid_rows_selected"));

		TableInfo = _Table;

		// Must come after the background is created, because the setter activates or deactivates
		// it.
		Selected = false;

		if (_SelectAction != null)
			UIButton.Create(this, "select_button", RectInLCS, "", null, () => _SelectAction(this));
	}

	protected Rect ColumnRect(int _Column)
	{
		// A column spans from its own offset to the next column's offset over the full row height,
		// so the last column asks for the offset at index Columns.Length.
		return Rect.MinMaxRect(m_TableGrid.ColumnOffset(_Column), 0, m_TableGrid.ColumnOffset(_Column + 1), RectInLCS.height);
	}

	protected void SetLabel(int _Index, string _Text)
	{
		// An out-of-range index is logged and ignored.
		if (_Index >= m_Labels.Length || _Index < 0)
		{
			Print.LogError("Invalid index: " + _Index);
			return;
		}

		// The old label is removed first so that each column keeps a single text node.
		if (m_Labels[_Index].IsNotNULL())
			m_Labels[_Index].Remove();

		m_Labels[_Index] = UIText.Create(this, "column_" + _Index, ColumnRect(_Index), _Text, UIRender.GetStyle("table_grid_column_content"));
	}

	protected void ResetLabels()
	{
		// Replaces every column's label with empty text.
		for (int i = 0; i < m_Labels.Length; i++)
			SetLabel(i, "");
	}

	protected virtual List<PlayerInfo> GetPlayingFriends(TableInfo _TableInfo)
	{
		List<PlayerInfo> playingFriends = new List<PlayerInfo>(_TableInfo.Players);
		// Intersect keeps the table's player order and drops duplicates, matching friends through
		// the given comparer.
		playingFriends = playingFriends.Intersect(FriendManager.instance.Friends, new PlayerInfoEqualityComparer()).ToList();
		return playingFriends;
	}
}
