using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Network;
using Network.Packets;


/// <summary>
/// Every member except Open is private, so links reach these handlers only through Open, and each
/// handler relies on Open having already parsed the URI and switched the game.
/// </summary>
public static class UrlProcessor
{
    #region Constants

    /// <summary>
    /// This is checked before every other command and handled apart from them, because it forces
    /// the poker game instead of reading "gid".
    /// </summary>
    private const string MATCH_CMD_PRO = "lobby/pro";

    private const string MATCH_CMD_LOBBY = "lobby";

    private const string MATCH_CMD_PLAYNOW = "playnow";

    private const string MATCH_CMD_LOGIN = "login";

    private const string MATCH_CMD_REDEEM = "redeem";

    private const string MATCH_CMD_RATE_ME = "rateme";

    private const string MATCH_CMD_GIFT = "gift";

    private const string MATCH_CMD_PROPERTY = "property";

    private const string MATCH_CMD_CHIPS = "chips";

    private const string MATCH_CMD_GOLD = "gold";

    private const string MATCH_CMD_SHARE = "share";

    private const string MATCH_CMD_INVITE = "invite";

    private const string MATCH_CMD_FRIENDS = "friends";

    private const string MATCH_CMD_SHARE_CHIPS = "share/chips";

    private const string MATCH_CMD_INVITE_CHIPS = "invite/chips";

    private const string MATCH_CMD_SHARE_GOLD = "share/gold";

    private const string MATCH_CMD_INVITE_GOLD = "invite/gold";

    private const string MATCH_CMD_SHARE_VIP = "share/vip";

    private const string MATCH_CMD_INVITE_VIP = "invite/vip";

    private const string MATCH_CMD_SHARE_VOICE = "share/voice";

    private const string MATCH_CMD_INVITE_VOICE = "invite/voice";

    private const string MATCH_CMD_SUPPORT = "support";

    private const string MATCH_CMD_MESSAGES = "messages";

    /// <summary>
    /// This opens the feed with no filter. The news_feed/... commands below open it filtered to one
    /// server event type, and two of them, sale and special offers, wait for store data first.
    /// </summary>
    private const string MATCH_CMD_NEWS_FEED = "news_feed";

    private const string MATCH_CMD_NEWS_FEED_SALE = "news_feed/sale";

    private const string MATCH_CMD_NEWS_FEED_SPECIAL_OFFERS = "news_feed/special_offers";

    private const string MATCH_CMD_NEWS_FEED_TOURNAMENTS = "news_feed/tournaments";

    private const string MATCH_CMD_NEWS_FEED_DAILY_QUESTS = "news_feed/daily_quests";

    private const string MATCH_CMD_NEWS_FEED_FRIENDS = "news_feed/friends";

    private const string MATCH_CMD_NEWS_FEED_ACHIEVEMENTS = "news_feed/achievements";

    private const string MATCH_CMD_NEWS_FEED_COLLECTIONS = "news_feed/collections";

    private const string MATCH_CMD_NEWS_FEED_GIFTS = "news_feed/gifts";

    private const string MATCH_CMD_NEWS_FEED_LEVEL = "news_feed/level";

    private const string MATCH_CMD_NEWS_FEED_BONUSES = "news_feed/bonuses";

    private const string MATCH_CMD_NEWS_FEED_CUSTOM = "news_feed/custom";

    private const string MATCH_CMD_HELP = "help";

    private const string MATCH_CMD_SETTINGS = "settings";

    private const string MATCH_CMD_AVATAR = "avatar";

    private const string MATCH_CMD_MOREGAMES = "moregames";

    /// <summary>
    /// This opens the Info page; the profile/... variants below open the other profile pages.
    /// </summary>
    private const string MATCH_CMD_PROFILE = "profile";

    private const string MATCH_CMD_PROFILE_ACHIEVEMENTS = "profile/achievements";

    private const string MATCH_CMD_PROFILE_PROPERTY = "profile/property";

    private const string MATCH_CMD_PROFILE_COLLECTIONS = "profile/collections";

    private const string MATCH_CMD_PROFILE_CUPS = "profile/cups";

    /// <summary>
    /// This opens the same filtered news feed as news_feed/daily_quests.
    /// </summary>
    private const string MATCH_CMD_DAILY_QUESTS = "dailyquests";

    private const string MATCH_CMD_LOTTERY = "lottery";

    /// <summary>
    /// The string is matched exactly as written; incoming links must use this spelling.
    /// </summary>
    private const string MATCH_CMD_ACHIEVEMENTS = "achievemnts";

    /// <summary>
    /// This opens the lobby exactly as the lobby command does.
    /// </summary>
    private const string MATCH_CMD_DESKS = "desks";

    private const string MATCH_CMD_MENUMAIN = "menumain";

    private const string MATCH_CMD_OFFERWALL = "offerwall";

    private const string MATCH_CMD_TOURNAMENTS = "tournaments";

    private const string MATCH_CMD_SITNGO = "sitngo";

    private const string MATCH_CMD_WEEKLY_TOURNAMENT = "weeklytn";

    private const string MATCH_CMD_WEEKLY_TOURNAMENT_PREVIOUS = "weeklytnprev";

    private const string MATCH_CMD_PARTY = "party";

    private const string MATCH_CMD_BOOST = "boost";

    private const string MATCH_CMD_MTT = "mtt";

    /// <summary>
    /// This command and the next two are checked only when the app's game list includes poker;
    /// otherwise they do nothing.
    /// </summary>
    private const string MATCH_CMD_COLLECTIONS = "collections";

    private const string MATCH_CMD_SHOOTOUT = "shootout";

    private const string MATCH_CMD_CUPS = "cups";

    #endregion

    #region Methods

    /// <summary>
    /// Returns the first game in list order whose store ID equals the app ID, ignoring case. It
    /// returns null for a null list or when nothing matches. A null StoreID simply fails to match,
    /// because string.Compare orders null before any string.
    /// </summary>
    private static GameInfo GetGameByStoreID(List<GameInfo> _Games, string _AppID)
    {
        return _Games == null ? null : _Games.FirstOrDefault((GameInfo _Game) => (string.Compare(_Game.StoreID, _AppID, StringComparison.InvariantCultureIgnoreCase) == 0));
    }

    /// <summary>
    /// Opens a redirect target: a store link for another known game launches that app with the
    /// shared login, a store link otherwise goes to the store, and anything else opens as a plain
    /// URL.
    /// </summary>
    private static void ProcessFinalUrl(List<GameInfo> _Games, string _FinalUrl, bool _OpenOutside, string _LaunchAppQuery, string _AuthToken, Action _CallBack = null)
    {
        // Only a URL from which an app ID is extracted takes the store branches below. For any
        // other URL the app ID is null or empty, and the URL is opened unchanged at the end.
        string appID = Utility.GetAppIdFromUrl(_FinalUrl);
        if (!string.IsNullOrEmpty(appID))
        {
            GameInfo _Game = GetGameByStoreID(_Games, appID);
            // The running app is excluded so a link to this game's own store page opens the store
            // rather than relaunching itself.
            if (_Game != null
                && AppConfig.APP_ID != _Game.ID)
            {
                // If the matched game yields an empty launch URL, nothing is launched and control
                // falls through to the store handling below.
                string url = ExternalApp.GetLaunchUrlByGameInfo(_Game);
                if (!string.IsNullOrEmpty(url))
                {
                    Print.Log("Open gameid = " + _Game.ID + "; launch url = " + url);
                    // Login data is shared before the launch so the other app can sign in from it
                    // on start.
                    ExternalApp.ShareLoginData(_AuthToken);
                    Print.Log("Try to open external app: " + url + _LaunchAppQuery);
                    // The launch query is appended as given, with no separator added, and a null
                    // query appends nothing. The callback goes to OpenUrl here, so it is not also
                    // passed to the store.
                    SocialManager.Instance.OpenUrl(url + _LaunchAppQuery, _OpenOutside, _CallBack);
                    return;
                }
            }

            // If the store cannot handle the link, control falls through to opening the URL
            // directly.
            if (PaymentManager.Instance != null && PaymentManager.Instance.OpenAppInStore(_FinalUrl, _OpenOutside, _CallBack))
            {
                return;
            }
        }
        // This is reached for non-store URLs, and for store links when the payment manager is
        // missing or declines to open them.
        SocialManager.Instance.OpenUrl(_FinalUrl, _OpenOutside, _CallBack);
    }

    private static bool CheckUrlCmd(Uri _Uri, UrlTools.HttpValueCollection _Values, string _Command)
    {
        return _Uri.Host + _Uri.AbsolutePath == "cmd/" + _Command || _Values["cmd"] == _Command;
    }

    /// <summary>
    /// Puts the player at a table of the given game, using whatever table fields TableInfo.Parse
    /// reads from the link values.
    /// </summary>
    private static void PlayNow(UrlTools.HttpValueCollection _Values, GameID _GameID)
    {
        TableInfo tableInfo = null;
        // Parse failures are swallowed and fall back to a bare table for the game, so a malformed
        // link still starts quick play.
        try
        {
            tableInfo = TableInfo.Parse(_GameID, _Values);
        }
        catch (Exception) {}

        if (tableInfo == null) {
            // The fallback sets only the game ID, so every other table field keeps TableInfo's
            // defaults.
            tableInfo = new TableInfo { GameID = _GameID };
        }

        // A table ID of ulong.MaxValue means no table was named in the link, so the player is
        // seated by quick play instead of observing a specific table.
        if (tableInfo.ID != ulong.MaxValue) {
            // Fetching the table first lets an already-open view be reused instead of opening a
            // second observer on the same table.
            TableManager.Instance.RequestInfo(tableInfo, (TableInfo _Table) => {
                // This runs once the table info arrives. If the request fails, the error callback
                // only logs the error and no view opens.
                if (!TableManager.Instance.HasTableView(_Table)) {
                    TableManager.Instance.Observe(_Table, MenuMain.Instantiate, null);
                }
            }, Print.LogError);
        } else {
            // MenuMain.Instantiate is passed as a delegate here and to Observe above, for the
            // table manager to invoke; this method never calls it directly.
            TableManager.Instance.PlayNow(tableInfo, MenuMain.Instantiate);
        }
    }

    /// <summary>
    /// Shows an offer wall for the free item type named by "type", or a no-offers dialog when any
    /// step fails.
    /// </summary>
    private static void ShowOfferwall(UrlTools.HttpValueCollection _Values)
    {
        // The loading overlay stays up until an offer wall is shown or the failure dialog replaces
        // it; every exit path must close it.
        UIProcessing.Instantiate(Language.Get("TABLE_LOADING_TITLE"));

        // This is the shared failure path. It logs, closes the loading overlay and shows the
        // no-offers text with a come-back-later line. It is usually called with null, so the log
        // line then ends right after the colon.
        Action<string> failed = (string _Message) =>
        {
            Print.LogError("ShowOfferwall failed: " + _Message);
            UIProcessing.DestroyInstance();
            UIDialogText.Instantiate(
                UIDialogModal.DEFAULT_ID,
                null,
                string.Format("{0}\n{1}", Language.Get("NO_OFFERS_AVAILABLE_TEXT"), Language.Get("OFFER_COMEBACK_LATER")),
                true
            );
        };

        StoreItem.ItemType? type = null;
        try
        {
            string _Type = _Values["type"];
            // A missing or unknown "type" throws here and reports failure, so no store request is
            // made for it.
            type = (StoreItem.ItemType)Enum.Parse(typeof(StoreItem.ItemType), _Type, true);

        }
        catch (Exception e)
        {
            failed("Unknown free item type: " + e);
            return;
        }

        // Without offer wall support or a payment manager, failure is reported at once and no
        // store request is made.
        if (OffersManager.IsSupportOfferwall && PaymentManager.Instance != null)
        {
            // The store data callback runs after this method has returned, and the loading overlay
            // is still showing when it does.
            PaymentManager.Instance.Request((PaymentManager.StoreData _StoreData) =>
            {
                // Only a free item of the requested type with the offer wall enabled qualifies;
                // the first such item is used.
                FreeItem offerwallItem = _StoreData.FreeItems.FirstOrDefault((FreeItem _Item) => _Item.Type == type && _Item.OfferWallEnabled);
                if (offerwallItem != null)
                {
                    // On success the overlay is removed before the wall is shown. The second
                    // delegate sends a failed offer wall request to the shared failure dialog.
                    OffersManager.RequestOfferwall(offerwallItem, () => {
                        UIProcessing.DestroyInstance();
                        OffersManager.ShowOfferwall(offerwallItem, null, null);
                    }, () => {
                        failed(null);
                    });
                }
                else
                {
                    failed(null);
                }
            });
        }
        else
        {
            failed(null);
        }
    }

    /// <summary>
    /// Without "tier_id" the store page opens plainly; with it, "type" chooses a purchase dialog, a
    /// direct buy, or the store page with that tier selected.
    /// </summary>
    private static void OpenStoreURL(Uri _Uri, UIStore.PageType _PageType)
    {
        // The query is parsed again from the URI instead of reusing Open's collection; both come
        // from the same URI.
        UrlTools.HttpValueCollection _Values = _Uri.GetValues();

        string _TierID = _Values["tier_id"];
        if (!string.IsNullOrEmpty(_TierID))
        {
            // The selector is built once here and reused by every branch below, including the
            // dialog's store button and the buy callback, where it is applied to the store tiers.
            StoreItem.Select _SelectItem = StoreItem.SelectItemByID(_TierID);

            string _Type = _Values["type"];
            // Type values are compared case-sensitively. For example, "Dialog" or "BUY" match
            // neither branch and just open the store page with the tier selected.
            if (!string.IsNullOrEmpty(_Type) && _Type == "dialog")
            {
                string _RawTitle = _Values["title"];
                // The title arrives URL-escaped; an empty or missing one falls back to the store
                // menu title.
                string _Title = string.IsNullOrEmpty(_RawTitle) ? null : WWW.UnEscapeURL(_RawTitle);
                if (string.IsNullOrEmpty(_Title)) {
                    _Title = Language.Get("STORE_MENU_TITLE");
                }

                // The positive button gets no delegate here. The other button opens the full store
                // page on the same page type with the same tier selected. The page's store request
                // is passed so the dialog looks up the item in the same list the store page would
                // use.
                UIDialogStoreItem.Instantiate(
                    UIDialogModal.DEFAULT_ID,
                    _Title, new UIContentButton
                    {
                        Text = Language.Get("ERROR_NOT_ENOUGH_CHIPS_BUTTON"),
                        Type = UIContentButton.ButtonType.Positive
                    }, new UIContentButton
                    {
                        Text = Language.Get("STORE_MENU_TITLE"),
                        Delegate = () =>
                            {
                                MenuStore.Instantiate(_PageType, _SelectItem);
                            }
                    }, _SelectItem, UIStore.GetRequestByPage(_PageType), 0L, true
                );
            }
            else if (!string.IsNullOrEmpty(_Type) && _Type == "buy")
            {
                // With no payment manager, a buy link does nothing at all, not even opening the
                // store page.
                if (PaymentManager.Instance != null)
                {
                    // The overlay stays up until the store data callback runs, and closing it is
                    // the first thing that callback does.
                    UIProcessing.Instantiate(Language.Get("STORE_CONNECTING_TO_STORE"));

                    PaymentManager.Instance.Request((PaymentManager.StoreData _StoreData) =>
                    {
                        UIProcessing.DestroyInstance();

                        // The selector is applied to fresh store data, and the purchase starts
                        // only if the selected item is a store tier; otherwise nothing happens
                        // after the overlay closes.
                        StoreItem _Item = _SelectItem(_StoreData.GetStoreTiers<StoreItem>(UIStore.GetRequestByPage(_PageType)));
                        StoreTier _StoreTier = _Item as StoreTier;

                        if (_StoreTier != null)
                        {
                            PaymentManager.Instance.Purchase(_StoreTier);
                        }
                    });
                }
            }
            else
            {
                MenuStore.Instantiate(_PageType, _SelectItem);
            }
        }
        else
        {
            // When there is no tier, the page opens with no item preselected, whatever "type"
            // says.
            MenuStore.Instantiate(_PageType);
        }
    }

    #endregion

    /// <summary>
    /// Entry point for every link. _Games, _AuthToken, _LaunchAppQuery and _CallBack are used only
    /// for non-"pil" links, while _OpenOutside is also passed to the rate-me command. Nothing is
    /// returned and no error is raised for links that match no command.
    /// </summary>
    public static void Open(string _URL, bool _OpenOutside = true, string _LaunchAppQuery = null, List<GameInfo> _Games = null, string _AuthToken = null, Action _CallBack = null)
    {
        Uri uri;
        // A null, empty or relative string returns here with no feedback, because only absolute
        // URIs are accepted.
        if (!Uri.TryCreate(_URL, UriKind.Absolute, out uri))
        {
            return;
        }

        // Kept as a guard even though TryCreate succeeding yields a URI.
        if (uri == null)
        {
            return;
        }

        // Only the "pil" scheme is an in-game command; any other absolute URL is resolved through
        // redirects and opened as a link.
        if (uri.Scheme == "pil")
        {
            // The values are parsed once and shared by CheckUrlCmd and every handler below; only
            // the avatar branch parses them again.
            UrlTools.HttpValueCollection values = uri.GetValues();

            // The pro lobby always switches to poker regardless of any "gid" value, then selects
            // the first category flagged as pro; if none is, the current category stays as it was.
            if (CheckUrlCmd(uri, values, MATCH_CMD_PRO))
            {
                // The category choice and the lobby run in the callback passed to the game switch,
                // not straight after this call.
                Account.instance.TryChangeCurrentGame(GameID.POKER,
                    _GameID =>
                    {
                        // Cast<PokerCategory> expects every poker category to be a PokerCategory;
                        // any other type would throw partway through the loop.
                        foreach (PokerCategory category in DeskCategoriesGroup.Poker.GetCategories().Cast<PokerCategory>())
                        {
                            if (category.IsPro)
                            {
                                DeskCategoriesGroup.Poker.Current = category;
                                break;
                            }
                        }

                        MenuLobby.Instantiate();
                    });
            }
            else
            {
                // Every other command runs only after the current game has switched to the one
                // named by "gid", falling back to the current game, so handlers receive that game
                // ID.
                Account.instance.TryChangeCurrentGame(GetGameID(values),
                    _GameID =>
                    {
                        // Branches are tried in order and the first match wins, so a command
                        // sharing a prefix with another still needs its own exact string; matching
                        // is exact, never by prefix.
                        if (CheckUrlCmd(uri, values, MATCH_CMD_LOBBY))
                        {
                            MenuLobby.Instantiate();
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_PLAYNOW))
                        {
                            PlayNow(values, _GameID);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_LOGIN))
                        {
                            MenuLogin.Instantiate(false, false);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_REDEEM))
                        {
                            // A missing or empty code sends nothing. Otherwise the code is sent to
                            // the server as given, with no local checks.
                            string _Code = values["code"];
                            if (!string.IsNullOrEmpty(_Code))
                            {
                                GameClient.instance.Send(new Redeem(_Code));
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_RATE_ME))
                        {
                            // Only "dialog" equal to "1" draws the in-app rating dialog; any other
                            // value, or none, goes straight to RateMe.
                            if (values["dialog"] == "1")
                            {
                                GameManager.instance.DrawRateMeDialog(null, null, null);
                            }
                            else
                            {
                                GameManager.instance.RateMe(_OpenOutside);
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_GIFT))
                        {
                            // The gift and property dialogs are skipped silently while the account
                            // info is null.
                            if (Account.instance.Info != null)
                            {
                                UIDialogGiftsShop.Instantiate(null, new PlayerInfo[] { Account.instance.Info}, null);
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_PROPERTY))
                        {
                            if (Account.instance.Info != null)
                            {
                                UIDialogPlayerPropertyList.Instantiate(Account.instance.Info);
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_CHIPS))
                        {
                            OpenStoreURL(uri, UIStore.PageType.Chips);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_GOLD))
                        {
                            OpenStoreURL(uri, UIStore.PageType.Coins);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_SHARE) || CheckUrlCmd(uri, values, MATCH_CMD_INVITE))
                        {
                            if (InviteManager.IsSupport) {
                                MenuFriends.Instantiate(UIFriends.PageType.Invite);
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_FRIENDS))
                        {
                            MenuFriends.Instantiate();
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_SHARE_CHIPS) || CheckUrlCmd(uri, values, MATCH_CMD_INVITE_CHIPS))
                        {
                            if (InviteManager.IsSupport)
                            {
                                // The four share/invite pairs below differ only in the string
                                // passed to the invite dialog, and each of them is ignored when
                                // invites are unsupported.
                                UIDialogInvite.Instantiate("chips");
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_SHARE_GOLD) || CheckUrlCmd(uri, values, MATCH_CMD_INVITE_GOLD))
                        {
                            if (InviteManager.IsSupport)
                            {
                                UIDialogInvite.Instantiate("gold");
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_SHARE_VIP) || CheckUrlCmd(uri, values, MATCH_CMD_INVITE_VIP))
                        {
                            if (InviteManager.IsSupport) {
                                UIDialogInvite.Instantiate("vip");
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_SHARE_VOICE) || CheckUrlCmd(uri, values, MATCH_CMD_INVITE_VOICE))
                        {
                            if (InviteManager.IsSupport) {
                                UIDialogInvite.Instantiate("voice");
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_SUPPORT))
                        {
                            MenuSignals.Instantiate(UISignals.PageType.Support);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_MESSAGES))
                        {
                            // Only the ID is set on the PlayerInfo built here. For example,
                            // playerID=42 gives a PlayerInfo with ID 42, and a negative value
                            // fails TryParse like any other non-numeric text.
                            ulong _UserID;
                            // A missing or non-numeric "playerID" opens the messages page without
                            // a chat partner.
                            PlayerInfo _PlayerInfo = ulong.TryParse(values["playerID"], out _UserID) ? new PlayerInfo { ID = _UserID } : null;
                            MenuSignals.Instantiate(UISignals.PageType.Messages, _PlayerInfo);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED))
                        {
                            MenuSignals.Instantiate(UISignals.PageType.NewsFeed);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED_SALE))
                        {
                            // Sale and special offers wait for store data under a store-connecting
                            // overlay before opening the feed, and with no payment manager they
                            // open nothing.
                            if (PaymentManager.Instance != null)
                            {
                                UIProcessing.Instantiate(Language.Get("STORE_CONNECTING_TO_STORE"));

                                PaymentManager.Instance.Request((PaymentManager.StoreData _StoreData) =>
                                {
                                    UIProcessing.DestroyInstance();
                                    MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.Sale);
                                });
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED_SPECIAL_OFFERS))
                        {
                            if (PaymentManager.Instance != null)
                            {
                                UIProcessing.Instantiate(Language.Get("STORE_CONNECTING_TO_STORE"));

                                PaymentManager.Instance.Request((PaymentManager.StoreData _StoreData) =>
                                {
                                    UIProcessing.DestroyInstance();
                                    MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.SpecialOffers);
                                });
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED_TOURNAMENTS))
                        {
                            // The remaining feed filters open at once. Each passes the account
                            // info unchecked, so it may be null here.
                            MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.Tournaments);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED_DAILY_QUESTS))
                        {
                            MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.DailyQuests);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED_FRIENDS))
                        {
                            MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.Friends);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED_ACHIEVEMENTS))
                        {
                            MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.Achievements);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED_COLLECTIONS))
                        {
                            MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.Collections);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED_GIFTS))
                        {
                            MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.Gifts);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED_LEVEL))
                        {
                            MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.Level);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED_BONUSES))
                        {
                            MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.Bonuses);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_NEWS_FEED_CUSTOM))
                        {
                            MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.Custom);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_HELP))
                        {
                            // Help and settings use the game ID handed to the callback after the
                            // switch, instead of reading "gid" again.
                            MenuSettingsHelp.Instantiate(_GameID, MenuSettingsHelp.Type.HELP);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_SETTINGS))
                        {
                            MenuSettingsHelp.Instantiate(_GameID, MenuSettingsHelp.Type.SETTINGS);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_AVATAR))
                        {
                            // The "path" value is passed to the profile page unchanged, as
                            // whatever the collection returns for that key.
                            MenuProfile.Instantiate(UIProfile.PageType.Info, uri.GetValues()["path"]);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_MOREGAMES))
                        {
                            // More-games opens only when the dialog reports it can show; otherwise
                            // the link is ignored.
                            if (UIDialogMoreApps.CanShow)
                            {
                                UIDialogMoreApps.Instantiate();
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_PROFILE))
                        {
                            MenuProfile.Instantiate(UIProfile.PageType.Info);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_PROFILE_ACHIEVEMENTS))
                        {
                            MenuProfile.Instantiate(UIProfile.PageType.Achievements);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_PROFILE_PROPERTY))
                        {
                            MenuProfile.Instantiate(UIProfile.PageType.Property);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_PROFILE_COLLECTIONS))
                        {
                            MenuProfile.Instantiate(UIProfile.PageType.Collection);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_PROFILE_CUPS))
                        {
                            MenuProfile.Instantiate(UIProfile.PageType.Cups);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_DAILY_QUESTS))
                        {
                            MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.DailyQuests);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_DESKS))
                        {
                            MenuLobby.Instantiate();
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_LOTTERY))
                        {
                            UIDialogLottery.Instantiate(true);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_ACHIEVEMENTS))
                        {
                            // Unlike help and settings, this branch reads "gid" again through
                            // GetGameID instead of taking the callback's game ID, so a bad value
                            // is logged a second time.
                            if (Account.instance != null)
                            {
                                UIDialogAllAchievements.Instantiate(Account.instance.Info, GetGameID(values));
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_MENUMAIN))
                        {
                            MenuMain.Instantiate();
                            // The games list is opened only when "gameslist" is exactly "open".
                            bool _IsOpenGamesList = values["gameslist"] == "open";
                            if (_IsOpenGamesList)
                            {
                                UIGameSelector.Instance.Toggle(true, -1f);
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_OFFERWALL))
                        {
                            ShowOfferwall(values);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_TOURNAMENTS))
                        {
                            UITournamentsList.ButtonType? _SelectButton;

                            try {
                                // An absent or unknown "button" leaves no preselected button
                                // rather than failing.
                                _SelectButton = (UITournamentsList.ButtonType)Enum.Parse(typeof(UITournamentsList.ButtonType), values["button"], true);
                            } catch (Exception) {
                                _SelectButton = null;
                            }

                            // The same selection, which may be null, is passed to both the menu
                            // and the statistics log, tagged with "url_scheme" as its source.
                            MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.TOURNAMENT, null, _SelectButton);

                            StatisticManager.LogTournamentListOpen("url_scheme", _SelectButton);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_SITNGO))
                        {
                            // The buy-in open is logged with source "url_scheme" before the
                            // sit-and-go dialog opens for the switched game.
                            StatisticManager.LogTournamentBuyinOpen("url_scheme");
                            UIDialogSitnGo.Instantiate(_GameID);
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_WEEKLY_TOURNAMENT))
                        {
                            // The weekly, previous weekly, party and boost links open their
                            // dialogs only when the matching schedule has an entry; with none they
                            // do nothing.
                            if (TournamentManager.Instance.WeeklySchedule.Current != null)
                            {
                                UIDialogWeeklyTournamentRating.Instantiate(TournamentManager.Instance.WeeklySchedule.Current);
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_WEEKLY_TOURNAMENT_PREVIOUS))
                        {
                            if (TournamentManager.Instance.WeeklySchedule.Previous != null)
                            {
                                UIDialogWeeklyTournamentRating.Instantiate(TournamentManager.Instance.WeeklySchedule.Previous);
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_PARTY))
                        {
                            if (TournamentManager.Instance.PartySchedule.Current != null)
                            {
                                UIDialogParty.Instantiate();
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_BOOST))
                        {
                            if (TournamentManager.Instance.BoostSchedule.Current != null)
                            {
                                UIDialogBoostTournament.Instantiate();
                            }
                        }
                        else if (CheckUrlCmd(uri, values, MATCH_CMD_MTT))
                        {
                            // Players already in a multi-table tournament are sent straight back
                            // to their table instead of the entry dialog.
                            if (TournamentManager.Instance.MTTStatus == MTTStatus.IN_TOURNAMENT)
                            {
                                TableManager.Instance.PlayMTT(null, null);
                            }
                            else
                            {
                                UIDialogMTTTournament.Instantiate();
                            }
                        }
                        else if (AppConfig.GAMES_ID.Contains(GameID.POKER))
                        {
                            if (CheckUrlCmd(uri, values, MATCH_CMD_COLLECTIONS))
                            {
                                UIDialogCollection.Instantiate();
                            }
                            else if (CheckUrlCmd(uri, values, MATCH_CMD_SHOOTOUT))
                            {
                                // When shootout cannot open, the general tournaments dialog is
                                // shown instead.
                                if (TournamentManager.ShootoutCanOpen)
                                {
                                    UIDialogShootout.Instantiate();
                                }
                                else
                                {
                                    UIDialogTournaments.Instantiate();
                                }
                            }
                            else if (CheckUrlCmd(uri, values, MATCH_CMD_CUPS))
                            {
                                MenuProfile.Instantiate(UIProfile.PageType.Cups);
                            }
                        }
                    });
            }
        }
        else
        {
            // On this path the overlay and the callback below run asynchronously, so Open returns
            // before the final URL is opened.
            UIProcessing.Instantiate();
            // The overlay covers the redirect request and is removed before the final URL is
            // handled; games and auth token default to the account's own when not supplied.
            RequestLastRedirect(_URL, (string _FinalUrl) =>
            {
                UIProcessing.DestroyInstance();
                // Explicit games and token take priority. Null arguments are replaced from the
                // account when the redirect finishes, not when Open was called.
                ProcessFinalUrl(_Games ?? Account.instance.Games, _FinalUrl, _OpenOutside, _LaunchAppQuery, _AuthToken ?? Account.instance.AuthToken, _CallBack);
            });
        }
    }

    #region Request response

    /// <summary>
    /// A coroutine needs a MonoBehaviour to run on, so this borrows the game manager instance,
    /// which must exist when a non-"pil" link is opened.
    /// </summary>
    private static void RequestLastRedirect(string _URL, Action<string> _Callback)
    {
        GameManager.instance.StartCoroutine(RequestLastRedirectCoroutine(_URL, _Callback));
    }

    /// <summary>
    /// Store links need no network request and are passed on unchanged; other URLs are fetched so
    /// the URL after redirects can be reported.
    /// </summary>
    private static IEnumerator RequestLastRedirectCoroutine(string _Url, Action<string> _Callback)
    {
        string appID = Utility.GetAppIdFromUrl(_Url);
        if (!String.IsNullOrEmpty(appID))
        {
            if (_Callback != null) {
                _Callback(_Url);
            }

            yield break; ;
        }

        UnityWebRequest www = UnityWebRequest.Get(_Url);
        yield return www.SendWebRequest();

        Print.Log("finalUrl = " + www.url);

        if (_Callback != null) {
            // The URL after redirects is reported even when the request fails, in which case it
            // may still be the requested one.
            _Callback(www.url);
        }
    }

    /// <summary>
    /// Worked case: gid=poker becomes "POKER" and parses to GameID.POKER. A numeric string such as
    /// "2" also parses, because Enum.Parse accepts numbers even when no named member has that
    /// value.
    /// </summary>
    private static GameID GetGameID(UrlTools.HttpValueCollection _Values)
    {
        string gid = _Values["gid"];

        if (!string.IsNullOrEmpty(gid)) {
            try {
                // The name is upper-cased so "poker" and "POKER" both parse; a bad value is logged
                // and the current game is used.
                return (GameID) Enum.Parse(typeof(GameID), gid.ToUpperInvariant());
            } catch (Exception e) {
                Print.LogError("Parse error: " + e.Message);
            }
        }

        // This is also the result when "gid" is missing or empty, and nothing is logged in that
        // case.
        return Account.instance.CurrentGame;
    }

    #endregion
}
