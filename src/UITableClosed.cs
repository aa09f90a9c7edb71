using System;
using UnityEngine;

/// <summary>
/// What a party, boost or roulette sit'n'go table shows when the server closes it: the kind of
/// game that ended, a line saying the table is closed and a button that leaves to the menu.
/// </summary>
public class UITableClosed : UINode
{
	#region Fields
	private UITextPage m_Page;
	#endregion

	#region Properties
	public UITextPage Page
	{
		get { return m_Page; }
	}
	#endregion

	#region Static methods
	public static UITableClosed Create(UINode _Group, string _ID, Rect _Rect, TableInfo _Table, Action _Close)
	{
		var view = CreateObject<UITableClosed>(_Group, _ID);
		view.Create(_Rect, _Table, _Close);
		return view;
	}

	/// <summary>
	/// The title for the kind of the closed table.
	/// </summary>
	public static string GetTitle(TableInfo _Table)
	{
		if (_Table.IsBoost)
			return Language.Get("TOURNAMENTS_BOOST_TITLE");
		if (_Table.IsParty)
			return Language.Get("PARTY_SPECIAL_MODE");
		if (_Table.IsSitngo)
			return Language.Get("TOURNAMENTS_SITNGO_TITLE", false, "Sit'n'Go");
		return Language.Get("TABLE_CLOSED_TITLE", false, "Table closed");
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, TableInfo _Table, Action _Close)
	{
		base.Create(_Rect);

		var buttons = new UIContentButton[]
		{
			new UIContentButton() { Text = Language.Get("GENERAL_OK").ToUpperInvariant(), Type = UIContentButton.ButtonType.Positive }
		};

		m_Page = UITextPage.Create(this, "text_page", RectInLCS, UIContentStyle.Modal, GetTitle(_Table).ToUpperInvariant(),
			Language.Get("TABLE_CLOSED_TEXT", false, "The tournament is over and this table is closed."), buttons, _Close);
		Rect = new Rect(_Rect.x, _Rect.y, _Rect.width, m_Page.Rect.height);
	}
	#endregion
}
