/*
 * Describes one app or game from the server catalog and parses it from XML. In ParseAll, Parse
 * first reads the core attributes. The store fields (AppURL, LaunchURL, AuthURL, StoreID) are then
 * filled from the DEVICE child whose TYPE is android. IsEnabled depends on AppURL, so an entry
 * with no matching DEVICE node is enabled as an app only if it is the current app. The ByPriority
 * key builders put the current app or games at one end of the order and fall back to Priority for
 * all other entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using GameInfoList = System.Collections.Generic.List<GameInfo>;

/*=========================================================================================================================*/
public class GameInfo
{
    //ExternalApp Id
    public GameID ID = GameID.INVALID;

    //Short name of app
    public string Name;

    //Full title
    public string Title;

    //IconId for loading
    public ulong IconID;

    //Flag that show what application enabled
    public bool Enabled;

    //Store App URL
    public string AppURL;

    //Store ID
    public string StoreID;

    //URL for launch
    public string LaunchURL;

    //Auth URL
    public string AuthURL;

    //Value for sorting
    public long Priority;

    //Is Game New
    public bool New;

    //Games
    public HashSet<GameID> Games = new HashSet<GameID>();

    /// <summary>
    /// Every ID in AppConfig.GAMES_ID is favoured, in list order.
    /// </summary>
    public static Func<GameInfo, long> ByPriorityAndCurGamesOrder(bool _CurGameFirst)
    {
        return ByPriorityAndOrder(_CurGameFirst, AppConfig.GAMES_ID.ToArray());
    }

    public static Func<GameInfo, long> ByPriorityAndCurAppsOrder(bool _CurAppFirst)
    {
        return ByPriorityAndOrder(_CurAppFirst, new GameID[] { AppConfig.APP_ID });
    }

    /// <summary>
    /// Builds a sort key. An info whose ID is in _Games gets long.MaxValue - index when
    /// _CurGameFirst is true, else long.MinValue + index, so listed IDs sit at one end in listed
    /// order; all others use Priority. For example, _Games {A, B} with true gives A -&gt;
    /// long.MaxValue, B -&gt; long.MaxValue - 1, and C -&gt; C.Priority.
    /// </summary>
    public static Func<GameInfo, long> ByPriorityAndOrder(bool _CurGameFirst, params GameID[] _Games)
    {
        return _Info =>
        {
            int index = -1;
            for (int i = 0; i < _Games.Length; i++)
            {
                if (_Info.ID == _Games[i])
                {
                    index = i;
                    break;
                }
            }
            
            return index >= 0 ? _CurGameFirst ? long.MaxValue - index : long.MinValue + index : _Info.Priority;
        };
    }

    public static Func<GameInfo, bool> EnabledAsGame = _Info => _Info.IsEnabled(false);
    
    public static Func<GameInfo, bool> EnabledAsApp = _Info => _Info.IsEnabled(true);

    /// <summary>
    /// As an app, the current app is always enabled; any other app needs the Enabled flag and a
    /// non-empty AppURL. As a game, only membership in AppConfig.GAMES_ID counts, and Enabled is
    /// ignored.
    /// </summary>
    public bool IsEnabled(bool _AsApp)
    {
        if (_AsApp)
        {
            return AppConfig.APP_ID == ID || (Enabled && !string.IsNullOrEmpty(AppURL));
        }

        return AppConfig.GAMES_ID.Contains(ID);
    }

    public static GameInfo Parse(XElement _GameInfo)
    {
        var _GameInfoInst = new GameInfo
        {
            ID = (GameID)_GameInfo.GetULongAttr("ID"),
            Name = _GameInfo.GetStrAttr("NAME"),
            Title = _GameInfo.GetStrAttr("TITLE"),
            Enabled = _GameInfo.GetBoolAttr("ENABLED"),
            IconID = _GameInfo.GetULongAttr("ICON_ID", 0),
            Priority = _GameInfo.GetLongAttr("PRIORITY", 0),
            New = _GameInfo.GetBoolAttr("NEW", false),
            Games = GetGames(_GameInfo.GetStrAttr("GAMES", string.Empty))
        };

        // Each entry lists its own ID among its games. The current app also claims every
        // configured game, which lets FindAppWithGameID resolve any of those games to it.
        _GameInfoInst.Games.Add(_GameInfoInst.ID);
        if (AppConfig.APP_ID == _GameInfoInst.ID)
        {
            AppConfig.GAMES_ID.ForEach(_GameID => _GameInfoInst.Games.Add(_GameID));
        }

        return _GameInfoInst;
    }

    public static GameInfoList ParseAll(IEnumerable<XElement> _Games)
    {
        GameInfoList _GameInfos = new GameInfoList();

        // A null input yields an empty list. An element that throws while parsing is dropped
        // without notice, and the remaining elements still load.
        if (_Games != null)
        {
            foreach (XElement _GameInfo in _Games)
            {

                try
                {
                    var _Next = Parse(_GameInfo);

                    var _GameInfoStores = _GameInfo.SelectElements("DEVICE");
                    if (_GameInfoStores != null)
                    {
                        string deviceString = string.Empty;
                        string fallbackDeviceString = string.Empty;

                        deviceString = "android";

                        // The DEVICE TYPE is compared with android regardless of case. If no node
                        // matches, the four store fields stay null.
                        var node = _GameInfoStores.FirstOrDefault(dev => string.Compare(dev.GetStrAttr("TYPE", string.Empty), deviceString, StringComparison.OrdinalIgnoreCase) == 0);

                        if (node == null && !string.IsNullOrEmpty(fallbackDeviceString))
                        {
                            node = _GameInfoStores.FirstOrDefault(dev => string.Compare(dev.GetStrAttr("TYPE", string.Empty), fallbackDeviceString, StringComparison.OrdinalIgnoreCase) == 0);
                        }

                        if (node != null)
                        {
                            _Next.AppURL = node.GetStrAttr("APP_URL", string.Empty);
                            _Next.LaunchURL = node.GetStrAttr("LAUNCH_URL", string.Empty);
                            _Next.AuthURL = node.GetStrAttr("AUTH_URL", string.Empty);
                            _Next.StoreID = node.GetStrAttr("STORE_ID", string.Empty);
                        }
                    }

                    _GameInfos.Add(_Next);

                }
                catch (Exception)
                {
                }
            }
        }

        return _GameInfos;
    }

    //Parse comma-separated game ids
    private static HashSet<GameID> GetGames(string _Games)
    {
        // Splits on commas, skips blank pieces, and keeps each piece that parses as an unsigned
        // number other than uint.MaxValue. For example, "3, 5,,x" gives {3, 5}: the split removes
        // the empty piece and x fails to parse.
        HashSet<GameID> _Ids = new HashSet<GameID>();
        foreach (string _GameStr in _Games.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (_GameStr != null && !string.IsNullOrEmpty(_GameStr.Trim()))
            {
                ulong _GameId = uint.MaxValue;
                if (ulong.TryParse(_GameStr, out _GameId) && _GameId != uint.MaxValue)
                {
                    _Ids.Add((GameID)(uint)_GameId);
                }
            }
        }
        return _Ids;
    }
}
