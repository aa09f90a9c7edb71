/*
 * Announces that a table category has become available for a game, as a table popup. SearchTable,
 * the popup action, selects that category, switches to the game and opens the lobby, first asking
 * to leave a non-temporal playing table if one exists. The category is resolved by ID on every
 * use, so the event is valid only while the lookup succeeds.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class NewTableCategoryAvailableEventArgs : ServerEventArgs
{
	public NewTableCategoryAvailableEventArgs()
	{
		// The parameterless constructor defaults GameID to the app's default game.
		this.GameID = AppConfig.DEFAULT_GAME_ID;
	}

	public NewTableCategoryAvailableEventArgs(Category _Category, GameID _GameID) : base(false)
	{
		this.CategoryID = _Category.ID;
		this.GameID = _GameID;
	}

	public string CategoryID { get; set; }

	public GameID GameID { get; set; }

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.TableCategory;
		}
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		// Ignores the style; CreateView itself restricts output to the Table style.
		return this.HasCategory();
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		if (_Style != UIContentStyle.Table)
		{
			return null;
		}
		PopupNotificationConfig notification = new PopupNotificationConfig
		{
			EventType = this.Type,
			Action = new Action(this.SearchTable),
			BackgroundStyle = PopupNotificationConfig.DefaultStyle,
			ImageType = PopupNotificationConfig.IconType.ROUNDED_ICON,
			Icon = UIRender.GetStyle("new_category"),
			NameText = Language.Get("NOTIFICATION_MESSAGE_NEW_CATEGORY_AVAILABLE", false, null),
			SecondaryText = this.GetText(this.GetCategory()),
			NameTextStyle = PopupNotificationConfig.NameTextStyleLeft,
			SecondaryTextStyle = PopupNotificationConfig.SecondaryTextStyleLeftOrange
		};
		return UIPopupNotification.Create(_Group, "new_table_category_notification", _Rect, notification);
	}

	public void SearchTable()
	{
		Categories categories = DeskCategoriesGroup.GetCategories(this.GameID);
		if (categories == null)
		{
			return;
		}
		// The category is made current before the game switch, so the lobby opens on it.
		categories.Current = categories.GetCategoryByID(this.CategoryID);
		System.Collections.Generic.IEnumerable<Table> playingTables = TableManager.Instance.GetPlayingTables();
		// Only a non-temporal table counts; it is captured for the game-change callback.
		Table currentTable = playingTables.FirstOrDefault((Table _Table) => !_Table.IsTemporal);
		Account.instance.TryChangeCurrentGame(this.GameID, delegate(GameID _GameID)
		{
			if (currentTable.IsNULL())
			{
				MenuLobby.Instantiate();
			}
			else
			{
				// The lobby opens only when the quit callback reports that the player confirmed.
				currentTable.QuitToMenu(true, true, null, null, delegate(bool _Confirmed)
				{
					if (_Confirmed)
					{
						MenuLobby.Instantiate();
					}
				}, null, true);
			}
		}, null, null, true);
	}

	private Category GetCategory()
	{
		Categories categories = DeskCategoriesGroup.GetCategories(this.GameID);
		if (categories != null)
		{
			return categories.GetCategoryByID(this.CategoryID);
		}
		return null;
	}

	private bool HasCategory()
	{
		return this.GetCategory() != null;
	}

	private string GetText(Category _Category)
	{
		if (_Category == null)
		{
			return null;
		}
		// Pro poker categories show a fixed label instead of their bets string.
		string text = (!(_Category is PokerCategory) || !((PokerCategory)_Category).IsPro) ? _Category.BetsString() : Language.Get("NOTIFICATION_MESSAGE_INVITE_PLAYER_TABLE_PRO", false, null);
		// The game title is prefixed only when the app has more than one game, giving "title
		// bets".
		if (AppConfig.GAMES_ID.Count > 1)
		{
			return Account.instance.GetTitleByGameID(this.GameID) + " " + text;
		}
		return text;
	}
}
