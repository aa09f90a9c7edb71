/*
 * Sends the player from this app to another app's store page, or to a page inside that app,
 * through UrlProcessor. Each public entry point picks a GameInfo and an optional command query,
 * then hands both to Open. A GameInfo is found either by game ID through the account's ordered app
 * list or directly by the app's own ID. Open rejects apps that are not enabled as apps or have no
 * store URL, adds campaign and placement parameters to the store URL, and hands the launch to
 * ShowAlertDialog. That dialog asks for confirmation only while a table is in play; otherwise the
 * launch runs at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/*=========================================================================================================================*/
public static class ExternalApp
{
    public enum Location
    {
        ACHIEVEMENTS = 0,
        WINDOW_ACHIEVEMENTS = 1,
        FRIEND_INVITE = 2,
        FRIEND_STARTS_PLAY = 3,
        MORE_GAMES = 4,
        DAILY_QUESTS = 5,
        FRIENDS_PLAYING = 6,
        TABLES = 7,
        PROFILE_WINDOW = 8,
        PROFILE_OUR_GAMES = 9,
        PROFILE_CUPS = 10,
        PROFILE_COLLECTIONS = 11,
        TABLE_PROFILE_OUR_GAMES = 12,
        TABLE_PROFILE_CUPS = 13,
        TABLE_PROFILE_COLLECTIONS = 14,
        MENU_LOGIN = 15,
    }

    /// <summary>
    /// Resolves the app through FindAppWithGameID, so the game opens in whichever enabled app lists
    /// it, not only in the app whose ID matches.
    /// </summary>
    public static bool OpenGame(GameID _GameID, Location? _Location = null)
    {
        return Open(FindAppWithGameID(_GameID), null, null, null, _Location);
    }

    /// <summary>
    /// Unlike OpenGame, this looks the app up by its own ID. Open still returns false if that app
    /// is missing, disabled as an app or has no store URL.
    /// </summary>
    public static bool OpenApp(GameID _GameID, Location? _Location = null)
    {
        return Open(Account.instance.GetInfoByGameID(_GameID), null, null, null, _Location);
    }

    /// <summary>
    /// Passes the sharelogin command, a one-item game list and the token, which UrlProcessor.Open
    /// receives along with the URL.
    /// </summary>
    public static bool LoginToApp(GameInfo _Game, string _AuthToken, Location? _Location = null)
    {
        return Open(_Game, "?cmd=sharelogin", new List<GameInfo> { _Game }, _AuthToken, _Location);
    }

    /// <summary>
    /// Both profile shortcuts open whichever app is found for POKER; the query chooses the cups or
    /// the collections page.
    /// </summary>
    public static bool OpenProfileCups(Location? _Location = null)
    {
        return Open(FindAppWithGameID(GameID.POKER), "?cmd=cups", null, null, _Location);
    }

    public static bool OpenProfileCollections(Location? _Location = null)
    {
        return Open(FindAppWithGameID(GameID.POKER), "?cmd=collections", null, null, _Location);
    }

    /// <summary>
    /// A table whose ID is ulong.MaxValue gets an empty query, so the app just opens. Otherwise,
    /// server 3, desk 42 and game ID 2 give ?cmd=playnow&amp;server_id=3&amp;desk_id=42&amp;gid=2.
    /// </summary>
    public static bool OpenTable(TableInfo _Info, Location? _Location = null)
    {
        string _Query = _Info.ID != ulong.MaxValue
            ? string.Format("?cmd=playnow&server_id={0}&desk_id={1}&gid={2}", _Info.ServerID + string.Empty, _Info.ID, (int)_Info.GameID)
            : string.Empty;

        return Open(FindAppWithGameID(_Info.GameID), _Query, null, null, _Location);
    }

    public static string GetLaunchUrlByGameInfo(GameInfo _GameInfo)
    {
        string _Result = string.Empty;

        if (_GameInfo != null && !string.IsNullOrEmpty(_GameInfo.LaunchURL))
        {
            foreach (string _Scheme in _GameInfo.LaunchURL.Split(new[] { ',' }))
            {
                string _Url = _Scheme + "://";
                if (HWUtils.canOpenUrl(_Url))
                {
                    _Result = _Url;
                    break;
                }
            }
        }

        return _Result;
    }

    /// <summary>
    /// Does nothing unless a content provider is configured, yet always returns true. Account types
    /// other than the three listed store an empty login type, and a null token falls back to the
    /// account's own token.
    /// </summary>
    public static bool ShareLoginData(string _AuthToken = null)
    {
        if (AppConfig.CONTENT_PROVIDER != null)
        {
            string _LoginType = string.Empty;
            switch (Account.instance.LoginType)
            {
                case AccountType.Facebook:
                    _LoginType = "facebook";
                    break;

                case AccountType.Guest:
                    _LoginType = "guest";
                    break;

                case AccountType.Roulette:
                    _LoginType = "normal";
                    break;
            }

            HWUtils.setLastLoginInfo(_AuthToken ?? Account.instance.AuthToken, _LoginType, Account.instance.Magic);
        }

        return true;
    }

    /// <summary>
    /// Walks the account's games in the order keyed by ByPriorityAndCurAppsOrder(true), which gives
    /// the current app the extreme key. Returns the first app that is enabled as an app, has a
    /// store URL and lists the game, or null if none does.
    /// </summary>
    private static GameInfo FindAppWithGameID(GameID _ID)
    {
        foreach (GameInfo _App in Account.instance.GetGames(null, GameInfo.ByPriorityAndCurAppsOrder(true)))
        {
            if (_App.IsEnabled(true) && !string.IsNullOrEmpty(_App.AppURL) && _App.Games.Contains(_ID))
                return _App;
        }

        return null;
    }

    /// <summary>
    /// Returns true once the launch is handed on, even if the player later declines the dialog. It
    /// returns false only when the app cannot be opened at all.
    /// </summary>
    private static bool Open(GameInfo _AppInfo, string _Query, List<GameInfo> _Games, string _AuthToken, Location? _Location = null)
    {
        if (_AppInfo == null || !_AppInfo.IsEnabled(true) || string.IsNullOrEmpty(_AppInfo.AppURL))
            return false;

        Print.Log("Open app in store: " + _AppInfo.AppURL);

        var _Builder = new UriBuilder(_AppInfo.AppURL);
        var _Params = new UrlTools.HttpValueCollection();
        // The store URL keeps its existing query parameters; only my_campaign and my_placement are
        // added or overwritten. For example, Location.PROFILE_CUPS becomes
        // my_campaign=profile_cups, and no location gives an empty my_campaign.
        UrlTools.HttpUtility.ParseQueryString(_Builder.Query, Encoding.UTF8, _Params);
        _Params["my_campaign"] = _Location.HasValue ? _Location.Value.ToString().ToLowerInvariant() : string.Empty;
        _Params["my_placement"] = HWUtils.getBundleIdentifier();
        _Builder.Query = _Params.ToString();

        string _Path = _Builder.Uri.ToString();
        Print.Log("open app url = " + _Path);

        // The launch is wrapped in a closure so that it can run either now or from the dialog's
        // confirm button.
        ShowAlertDialog(_AppInfo, () => UrlProcessor.Open(_Path, true, _Query, _Games, _AuthToken, null));
        return true;
    }

    private static void ShowAlertDialog(GameInfo _GameInfo, Action _Action)
    {
        // With a table in play, the launch runs only if the player presses the positive button or
        // Return. The negative button has no delegate and only closes the dialog.
        if (TableManager.Instance.HasPlayingTables(true))
        {
            UIDialogText.Instantiate(
                "LEAVE_TABLE_DIALOG",
                Language.Format("EXTERNAL_APP_OPEN_WARNING_TITLE", _GameInfo.Title),
                Language.Get("EXTERNAL_APP_OPEN_WARNING_DESC", false, null),
                new[]
                {
                    new UIContentButton { Text = Language.Get("DIALOG_QUIT_NO", false, null) },
                    new UIContentButton
                    {
                        Text = Language.Get("DIALOG_QUIT_YES", false, null),
                        Type = UIContentButton.ButtonType.Positive,
                        Delegate = _Action,
                        HotKey = KeyCode.Return
                    }
                },
                true, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, false);
        }
        else if (_Action != null)
        {
            _Action();
        }
    }
}
