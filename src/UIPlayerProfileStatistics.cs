/*
 * Shows a player's statistics: an optional row of app icons, then rows for games played, best win
 * and start date. Account owners can also get a location row with an edit button. Create stores
 * the player and table and builds the nodes. After that, Update polls the player each frame. It
 * rewrites a label only when its cached value differs and re-applies every icon's alpha. Until
 * Create has run, Update does nothing because the player is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPlayerProfileStatistics : UINode
{
	private const float PLAYING_APP_ALPHA = 1f;
	private const float NON_PLAYING_APP_ALPHA = 0.5f;
	private const int MAX_COUNT_APPS = 4;
	private const float STATS_UPDATE_REPEAT = 5f;
	private PlayerInfo m_Player;
	private Table m_Table;
	/// <summary>
	/// Each label/value pair caches the last displayed value, so Update only reassigns text when
	/// the player data changes.
	/// </summary>
	private UILabel m_LocationNode;
	private string m_Location;
	private UIText m_AppsNode;
	private long m_Apps;
	private UIText m_BestWinNode;
	private long m_BestWin;
	/// <summary>
	/// Icons are keyed by game, so Update can recompute each one's alpha.
	/// </summary>
	private Dictionary<GameID, UINode> m_AppIcons = new Dictionary<GameID, UINode>();

	public static UIPlayerProfileStatistics Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table, bool _ShowLocation, bool _ShowIcons, float _IconSize, float _HeaderWidth, float _TextHeight, float _TextOffset, float _UpperElementOffset)
	{
		UIPlayerProfileStatistics uIPlayerProfileStatistics = UITools.CreateObject<UIPlayerProfileStatistics>(_Group, _ID);
		uIPlayerProfileStatistics.Create(_Rect, _Player, _Table, _ShowLocation, _ShowIcons, _IconSize, _HeaderWidth, _TextHeight, _TextOffset, _UpperElementOffset);
		return uIPlayerProfileStatistics;
	}

	private void Update()
	{
		if (m_Player == null)
		{
			return;
		}
		// The location node exists only when the location row was built, so the null check skips
		// this row otherwise.
		if (this.m_LocationNode.IsNotNULL() && m_Player.Location != m_Location)
		{
			this.m_LocationNode.Text = GetLocationText(m_Location = m_Player.Location);
		}
		if (this.m_AppsNode.IsNotNULL() && m_Apps != m_Player.GamesPlayedInApp)
		{
			this.m_AppsNode.Text = GetGamesText(m_Apps = m_Player.GamesPlayedInApp);
		}
		if (this.m_BestWinNode.IsNotNULL())
		{
			long bestWinInApp = m_Player.BestWinInApp;
			if (m_BestWin != bestWinInApp)
			{
				this.m_BestWinNode.Text = GetBestWinText(m_BestWin = m_Player.BestWinInApp);
			}
		}
		// Alphas are recomputed every frame so that icons brighten as soon as the player's
		// launched apps change.
		using (Dictionary<GameID, UINode>.Enumerator enumerator = this.m_AppIcons.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<GameID, UINode> current = enumerator.Current;
				current.Value.Alpha = GetAlphaForGame(current.Key);
			}
		}
	}

	private void Create(Rect _Rect, PlayerInfo _Player, Table _Table, bool _ShowLocation, bool _ShowIcons, float _IconSize, float _HeaderWidth, float _TextHeight, float _TextOffset, float _UpperElementOffset)
	{
		base.Create(_Rect);
		this.m_Player = _Player;
		this.m_Table = _Table;
		if (_ShowIcons)
		{
			CreateAppIcons(_IconSize, _UpperElementOffset);
		}
		CreateGameStats(_ShowLocation, _ShowIcons, _HeaderWidth, _TextHeight, _TextOffset);
	}

	private float GetAlphaForGame(GameID _GameID)
	{
		// An icon is opaque if the player has launched that game, or if they are the account owner
		// and it is the current app. Otherwise it is half transparent.
		if ((m_Player.IsAccount && _GameID == AppConfig.APP_ID) || m_Player.LaunchedApps.Contains(_GameID))
		{
			return PLAYING_APP_ALPHA;
		}
		return NON_PLAYING_APP_ALPHA;
	}

	private void CreateAppIcons(float _IconSize, float _OffsetY)
	{
		IEnumerable<GameInfo> source = Account.instance.GetGames(GameInfo.EnabledAsApp, GameInfo.ByPriorityAndCurAppsOrder(true));
		// With fewer than two enabled games, no icon row is built.
		if (source.Count() < 2)
		{
			return;
		}
		Rect rect = new Rect(0f, _OffsetY, _IconSize, _IconSize);
		int iconCount = 0;
		using (IEnumerator<GameInfo> enumerator = source.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameInfo info = enumerator.Current;
				// The post-increment check lets counts 0 to 3 through and breaks on the fifth
				// item, so at most four icons are created.
				if (iconCount++ >= MAX_COUNT_APPS)
				{
					break;
				}
				// The handler is declared inside the loop, so each icon captures its own game.
				Action pressHandler = delegate
				{
					StatisticManager.LogUIProfileEvent(m_Player, this.m_Table, "goto_" + info.ID.ToString().ToLower());
					ExternalApp.OpenApp(info.ID, this.m_Table.IsNotNULL() ? ExternalApp.Location.TABLE_PROFILE_OUR_GAMES : ExternalApp.Location.PROFILE_OUR_GAMES);
				};
				// The current app's icon gets no press handler.
				UIWebButton uIWebButton = UIWebButton.Create(this, "game_icon", rect, AtlasManager.instance.PrefetchGameIcon(info.IconID), UIRender.GetStyle("gameid_button_hover"), true, (info.ID != AppConfig.APP_ID) ? pressHandler : null, UIButtonHoverModificator.DarkenColor);
				uIWebButton.Alpha = GetAlphaForGame(info.ID);
				this.m_AppIcons[info.ID] = uIWebButton;
				// A highlight overlay marks the game the player is online in, or the current app
				// for the account owner.
				if (info.ID == m_Player.OnlineAppID || (m_Player.IsAccount && info.ID == AppConfig.APP_ID))
				{
					UIImage.Create(this, "highlight", rect, UIRender.GetStyle("profile_active_app_icon"), false).IgnoreEvents = true;
				}
				// Icons run left to right with a 10-unit gap between them.
				rect.x += _IconSize + 10f;
			}
		}
	}

	private void CreateGameStats(bool _ShowLocation, bool _ShowIcons, float _HeaderWidth, float _TextHeight, float _TextOffset)
	{
		// For example, 3 rows with a text height of 20 and an offset of 5 give 3*20 + 2*5 = 70.
		int rowCount = (m_Player.IsAccount && _ShowLocation) ? 4 : 3;
		float statsHeight = (float)rowCount * _TextHeight + (float)(rowCount - 1) * _TextOffset;

		// With icons shown, the stat rows are bottom-aligned beneath them. Without icons, they
		// start at the top.
		Rect rect = new Rect(RectInLCS.x, _ShowIcons ? (RectInLCS.yMax - statsHeight) : RectInLCS.yMin, RectInLCS.width, _TextHeight);

		this.m_AppsNode = CreateStatValue(rect, _HeaderWidth, Language.Get("GAMES_PLAYED"), GetGamesText(m_Apps = m_Player.GamesPlayedInApp)); rect.y += rect.height;
		this.m_BestWinNode = CreateStatValue(rect, _HeaderWidth, Language.Get("BEST_AMOUNT"), GetBestWinText(m_BestWin = m_Player.BestWinInApp)); rect.y += rect.height;
		CreateStatValue(rect, _HeaderWidth, Language.Get("STARTED_PLAY"), GetRegistrationText(m_Player.Registration)); rect.y += rect.height;
		if (m_Player.IsAccount && _ShowLocation)
		{
			UIText.Create(this, "games_header", new Rect(rect.x, rect.y, _HeaderWidth, rect.height), Language.Get("PROFILE_LOCATION").ToUpperInvariant(), UIRender.GetStyle("profile_statistics"), false, null);
			// The location button is two rows tall and raised by one row plus 1 unit, so it spans
			// from the previous row down through this one.
			this.m_LocationNode = UIButton.Create(this, "button", new Rect(rect.x + _HeaderWidth, rect.y - rect.height - 1f, rect.width - _HeaderWidth, 2f * rect.height), GetLocationText(this.m_Location = m_Player.Location), UIRender.GetStyle("profile_location_edit_icon"), delegate
			{
				StatisticManager.LogUIButtonClick("update_location");
				GameManager.instance.UpdateLocation();
			}, UIButtonHoverModificator.DarkenColor);
		}
	}

	/// <summary>
	/// Creates a left header of the given width and returns the value label that fills the rest of
	/// the row.
	/// </summary>
	private UIText CreateStatValue(Rect _Rect, float _HeaderWidth, string _Header, string _Value)
	{
		UIText.Create(this, "games_header", new Rect(_Rect.x, _Rect.y, _HeaderWidth, _Rect.height), _Header.ToUpperInvariant(), UIRender.GetStyle("profile_statistics"), false, null);
		return UIText.Create(this, "games_value", new Rect(_Rect.x + _HeaderWidth, _Rect.y, _Rect.width - _HeaderWidth, _Rect.height), _Value, UIRender.GetStyle("profile_statistics"), false, null);
	}

	private string GetGamesText(long _Games)
	{
		return _Games.ToString();
	}

	private string GetBestWinText(long _BestWin)
	{
		return Utility.ToDisplayCurrencyString((double)_BestWin, true, false, true, true, false);
	}

	private string GetRegistrationText(DateTime _RegDate)
	{
		return _RegDate.ToString(CultureManager.ShortDatePattern);
	}

	private string GetLocationText(string _Location)
	{
		// A null or empty location falls back to the localized unknown-location text. Both are
		// upper-cased.
		string text = (_Location ?? string.Empty).ToUpperInvariant();
		if (string.IsNullOrEmpty(text))
		{
			text = Language.Get("PROFILE_LOCATION_UNKNOWN").ToUpperInvariant();
		}
		return text;
	}
}
