/*
 * Keeps a key-value configuration that is cached locally, refreshed from a server and read through
 * typed static properties, each with a built-in default. The static constructor seeds the shared
 * dictionary from the cached JSON. Load starts a coroutine that fetches fresh JSON and hands it to
 * ParseConfig, which passes it to Update. Update merges it into the dictionary, writes the merged
 * result back to the cache and raises OnUpdateConfig. Properties read through the private Get
 * overloads on every access. These fall back to the caller's default when the dictionary is
 * missing, the key is absent or null, or the stored text does not parse as the requested type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class RemoteConfig
{
    /// <summary>
    /// VERSION is part of the cache key, so changing it makes the client ignore the previously
    /// cached config and start from "{}".
    /// </summary>
    private const int VERSION = 1;
    /// <summary>
    /// Seconds to wait before retrying a failed fetch; passed to WaitForSeconds.
    /// </summary>
    private const float RESEND_TIME = 60f;
    /// <summary>
    /// Upper bound for m_RequestAttempts; once it is reached, failed fetches are no longer retried.
    /// </summary>
    private const int MAX_REQUEST_ATTEMPTS = 3;

    /// <summary>
    /// Incremented each time a fetch coroutine starts; a coroutine only applies its result if no
    /// newer fetch has started since, so stale responses are dropped.
    /// </summary>
    private static int m_Counter;
    /// <summary>
    /// Set by ParseConfig as soon as a successful response arrives, even if its body then fails to
    /// parse.
    /// </summary>
    private static bool m_Complete = false;
    /// <summary>
    /// Merged config; null only if reading the cache threw in the static constructor, and then
    /// every getter returns its default until Update creates it.
    /// </summary>
    private static Dictionary<string, object> m_Dict;
    /// <summary>
    /// Counts retries scheduled across all fetches and is never reset, so at most three retries
    /// happen per run.
    /// </summary>
    private static int m_RequestAttempts;

    /// <summary>
    /// Cache key for the merged config JSON, e.g. "REMOTE_CONFIG_1" while VERSION is 1.
    /// </summary>
    private static string REMOTE_CONFIG_KEY
    {
        get
        {
            return "REMOTE_CONFIG_" + VERSION;
        }
    }

    public static bool RouletteBetsLogEnabled
    {
        get
        {
            return Get("rc_roulette_bets_log_enabled", false);
        }
    }

    public static event Action OnUpdateConfig;

    /// <summary>
    /// Runs before any member is first used, so getters already return the last cached values
    /// before Load finishes; the "{}" default gives a fresh install an empty dictionary.
    /// </summary>
    static RemoteConfig()
    {
        try
        {
            m_Dict = MiniJSON.Deserialize(PlayerPrefsController.GetString(REMOTE_CONFIG_KEY, "{}")) as Dictionary<string, object>;
        }
        catch (Exception ex)
        {
            m_Dict = null;
            Print.LogError(ex.ToString());
        }
    }

    /// <summary>
    /// The fetch runs on GameManager's coroutine runner, so Load returns at once and new values
    /// arrive later through Update and OnUpdateConfig.
    /// </summary>
    public static void Load()
    {
        var _request = string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/automation/rc_settings.php?clientType={1}&{2}",
            AppConfig.AUTOMATION_DOMAIN_NAME, AppConfig.CLIENT_TYPE, Utility.GetRequestParams(true));
        GameManager.instance.StartCoroutine(LoadRemoteConfig(_request));
    }

    /// <summary>
    /// Merges rather than replaces: keys absent from _Values keep their old values, and a key
    /// present in both takes the new value. The whole merged dictionary is re-serialized to the
    /// cache before listeners are notified, so OnUpdateConfig handlers see the persisted state.
    /// _Values must not be null, since enumerating null throws.
    /// </summary>
    public static void Update(Dictionary<string, object> _Values)
    {
        if (m_Dict == null)
        {
            m_Dict = new Dictionary<string, object>();
        }
        foreach (var _value in _Values)
        {
            m_Dict[_value.Key] = _value.Value;
        }
        Print.Log(string.Format("[RemoteConfig] Update {0} keys", _Values.Count));
        PlayerPrefsController.SetString(REMOTE_CONFIG_KEY, MiniJSON.Serialize(m_Dict));
        if (OnUpdateConfig != null)
        {
            OnUpdateConfig();
        }
    }

    /// <summary>
    /// True after the first successful response reached ParseConfig; it does not by itself mean new
    /// values were applied.
    /// </summary>
    public static bool Complete { get { return m_Complete; } }

    public static float MinibuttonsMoveTimeout { get { return Get("rc_minibuttons_move_timeout", 3f); } }

    public static bool LogHttpScheme { get { return Get("rc_log_http_scheme", false); } }

    public static string HelpFaqTermsDomain { get { return Get("rc_help_faq_terms_domain", AppConfig.HELP_FAQ_TERMS_DOMAIN); } }

    /// <summary>
    /// The default URL is built from HelpFaqTermsDomain, which may itself be overridden remotely,
    /// plus the current language.
    /// </summary>
    public static string PrivacyPolicyUrl { get { return Get("rc_privacy_policy_url", string.Format("{0}/common/privacy/?lang={1}", HelpFaqTermsDomain, Language.Current)); } }

    public static string PrivacyPolicySite { get { return Get("rc_privacy_policy_site", string.Format("https://www.company.example/privacy?lang={0}", Language.Current)); } }

    public static string ScreenshotUrl { get { return Get("rc_screenshot_url", AppConfig.SCREENSHOT_URL); } }

    public static int UploadAvatarSize { get { return Get("rc_upload_avatar_size", 120); } }

    public static string SupportEmail { get { return Get("rc_support_mail", AppConfig.SUPPORT_EMAIL); } }

    /// <summary>
    /// An empty string means no alternative address is configured.
    /// </summary>
    public static string ServerAltAddress { get { return Get("rc_cm_alt_address", string.Empty); } }

    public static string ResourceUrl { get { return Get("rc_resource_url", AppConfig.RESOURCE_DOMAIN_NAME); } }
    public static bool ServerAltForce { get { return Get("rc_cm_force_alt", false); } }

    public static float AdsReturnTime { get { return Get("rc_ads_return_time", 10f); } }

    /// <summary>
    /// Splitting an empty string yields a one-element array holding "", so with no remote value
    /// these return [""] rather than an empty array.
    /// </summary>
    public static string[] FBReadPermissionList { get { return Get("rc_fb_read_permission_list", string.Empty).Split(','); } }
    public static string[] FBWritePermissionList { get { return Get("rc_fb_write_permission_list", string.Empty).Split(','); } }

    public static bool DownloadVoiceBundles { get { return Get("rc_download_voice_bundles", true); } }

    public static string RouletteStoreUrl { get { return Get("web_roulette_store_url", string.Empty); } }

    /// <summary>
    /// The default link keeps a {0} placeholder for callers to fill with an app ID.
    /// </summary>
    public static string AppStoreReviewLink { get { return Get("rc_appstore_review_link_ios7", "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id={0}"); } }
    public static string MacStoreReviewLink { get { return Get("rc_macstore_review_link", "macappstore://itunes.apple.com/app/id{0}"); } }

    public static string OldVersionUrl { get { return Get("rc_old_version_url", AppConfig.DOWNLOAD_OLD_VERSION_URL); } }

    public static int MultiscreenLevelRestriction { get { return Get("rc_multiscreen_level", AppConfig.MULTIVIEW_LEVEL_RESTRICTION); } }

    /// <summary>
    /// Unlike the two lists above, empty entries are stripped here, so an unset key gives no blank
    /// permission.
    /// </summary>
    public static string[] FBDeprecatedPermissionList { get { return Utility.RemoveEmptyStrings(Get("rc_fb_deprecated_permission_list", string.Empty).Split(',')); } }

    public static bool SupportStoreOther { get { return Get("rc_support_store_other", false); } }

    /// <summary>
    /// Defaults invert the AppConfig support flags: a feature the build does not support is
    /// reported unavailable unless the server says otherwise.
    /// </summary>
    public static bool DailyBonusUnavailable { get { return Get("rc_daily_bonus_unavailable", !AppConfig.SUPPORT_DAILY_BONUS); } }
    public static bool LotteryUnavailable { get { return Get("rc_lottery_unavailable", !AppConfig.SUPPORT_LOTTERY); } }
    public static bool OffwerwallUnavailable { get { return Get("rc_offwerwall_unavailable", !AppConfig.SUPPORT_OFFERWALL); } }
    public static bool VideoOffersUnavailable { get { return Get("rc_videooffers_unavailable", !AppConfig.SUPPORT_VIDEOOFFERS); } }
    public static bool WorkUnavailable { get { return Get("rc_work_unavailable", false); } }

    /// <summary>
    /// Default is one day in seconds: 60 * 60 * 24 = 86400.
    /// </summary>
    public static int SocialInviteTimeout { get { return Get("rc_socialinvite_timeout", 60 * 60 * 24); } }
    public static bool CheckNovicePlayers { get { return Get("rc_check_novice_players", true); } }

    public static bool MATDisabled { get { return Get("rc_mat_disabled", false); } }
    public static bool AppsFlyerDisabled { get { return Get("rc_appsflyer_disabled", false); } }
    public static bool FBAddsTrackingDisabled { get { return Get("rc_fb_appadds_tracking_disabled", false); } }

    public static bool OpenAppStoreLinkInsideApp { get { return Get("rc_open_app_store_link_inside", true); } }

    public static bool DailyQuestsAvaliable { get { return Get("rc_dailyquests_available", AppConfig.SUPPORT_DAILYQUESTS); } }

    public static string ProxyURL { get { return Get("rc_proxy_url", "http://203.0.113.10/proxyroute/"); } }

    public static bool HttpPredictionDisabled { get { return Get("rc_http_bypass_prediction_disabled", false); } }
    public static bool IgnoreProxy { get { return Get("rc_ignore_proxy", false); } }

    public static bool SocialLoginRewardEnabled { get { return Get("rc_social_login_reward_available", false); } }
    public static bool PrivateProTablesEnabled { get { return Get("rc_private_pro_tables_enabled", false); } }

    public static int StoreReloadDuration { get { return Get("rc_store_reload_duration", 60); } }
    public static int StoreReloadDurationFail { get { return Get("rc_store_reload_duration_fail", 600); } }

    public static int SendAdvertisingStatsTimeout { get { return Get("rc_send_advertising_stats_timeout", 8); } }

    public static bool ProtocolLog { get { return Get("rc_protocol_log", false); } }

    /// <summary>
    /// Empty entries are removed first; if none remain (key unset, "" or ",,"), the built-in
    /// AppConfig.STATISTIC_HOSTS list is used instead.
    /// </summary>
    public static string[] StatisticUrls
    {
        get
        {
            var urls = Utility.RemoveEmptyStrings(Get("rc_statistic_urls", string.Empty).Split(','));
            return ((urls == null) || (urls.Length <= 0)) ?
                AppConfig.STATISTIC_HOSTS :
                urls;
        }
    }

    /// <summary>
    /// With the key unset this returns [""], not an empty array, because Get returns string.Empty.
    /// </summary>
    public static string[] UnsupportedLanguages
    {
        get
        {
            string val = Get("rc_unsupported_languages", string.Empty);
            return val == null ? new string[0] : val.Split(',');
        }
    }

    /// <summary>
    /// Names match case-insensitively, and Enum.Parse also accepts numeric values; entries that
    /// fail to parse are skipped silently, so one valid name plus one typo yields a one-element
    /// set.
    /// </summary>
    public static HashSet<GameID> NewGameIDs
    {
        get
        {
            var str = Get("rc_new_game_ids", string.Empty);
            if (string.IsNullOrEmpty(str))
            {
                return new HashSet<GameID>();
            }
            var set = new HashSet<GameID>();
            foreach (var s in str.Split(new[] { ',' }))
            {
                try
                {
                    set.Add((GameID)Enum.Parse(typeof(GameID), s, true));
                }
                catch (Exception) { }
            }
            return set;
        }
    }

    /// <summary>
    /// Entries are integer values of AccountType, e.g. "1,3" gives [(AccountType)1,
    /// (AccountType)3]; a non-numeric entry makes int.Parse throw out of this getter, since nothing
    /// here catches it.
    /// </summary>
    public static List<AccountType> AvaibleLoginTypes
    {
        get
        {
            string currAvaibleTypes = AppConfig.AVAIBLE_LOGIN_TYPES;
            string rcAvaibleLoginTypes = Get("rc_avaible_login_types", currAvaibleTypes);
            System.String[] aTypes = rcAvaibleLoginTypes.Split(',');
            AccountType[] accountTypes = new AccountType[aTypes.Length];
            for (int i = 0; i < aTypes.Length; i++)
            {
                accountTypes[i] = (AccountType)int.Parse(aTypes[i]);
            }
            return new List<AccountType>(accountTypes);
        }
    }

    /// <summary>
    /// Names match case-insensitively; if any single entry fails to parse, the whole list falls
    /// back to just CHIPS instead of keeping the valid entries.
    /// </summary>
    public static List<StoreItem.ItemType> StoreOffersTypes
    {
        get
        {
            try
            {
                return Get("rc_store_offer_type", "chips,coins").Split(new[] { ',' }).Select(_Type => (StoreItem.ItemType)Enum.Parse(typeof(StoreItem.ItemType), _Type, true)).ToList();
            }
            catch (Exception)
            {
                return new List<StoreItem.ItemType> { StoreItem.ItemType.CHIPS };
            }
        }
    }

    /// <summary>
    /// Unlike GetEnum, this parse is case-sensitive, and it logs the bad value before falling back
    /// to SendAndBuy rather than to the AppConfig default.
    /// </summary>
    public static Project.SendChipsMode SendChipsMode
    {
        get
        {
            string val = Get("rc_send_chips_mode", AppConfig.SEND_CHIPS_MODE.ToString());
            try
            {
                return (Project.SendChipsMode)Enum.Parse(typeof(Project.SendChipsMode), val);
            }
            catch (Exception _ex)
            {
                Print.LogError("Parse SendChipsMode exception: " + _ex.Message + ", data: " + val);
                return Project.SendChipsMode.SendAndBuy;
            }
        }
    }

    /// <summary>
    /// Builds the list in layers: weights from the remote JSON object first, then built-in defaults
    /// for every type the server did not mention, then removal of Tournaments on HD builds and of
    /// Bonus always. A remote {"store": 5} therefore yields Store 5 with the other defaults
    /// unchanged.
    /// </summary>
    public static List<MiniButtonDesc> MinibuttonBaseWeights
    {
        get
        {
            var defaultWeights = new Dictionary<MiniButtonType, int>
            {
                { MiniButtonType.SignIn, 400 },
                { MiniButtonType.Tournaments, 80 },
                { MiniButtonType.MoreGames, 60 },
                { MiniButtonType.Bonus, 50 },
                { MiniButtonType.Store, 40 },
                { MiniButtonType.Offerwall, 30 },
                { MiniButtonType.DailyBonus, 20 },
                { MiniButtonType.Lottery, 10 },
                { MiniButtonType.Tutorial, 0 }
            };

            // Below level 10, when the ABTest sets HideSigninMinibutton, the SignIn default drops
            // to 0; a remote SignIn weight still overrides it.
            if (Account.instance.ABTest != null &&
                Account.instance.ABTest.HideSigninMinibutton &&
                Account.instance.Info.Level < 10)
            {
                defaultWeights[MiniButtonType.SignIn] = 0;
            }

            // This goes through the object overload, so the nested JSON object comes back as-is
            // instead of being stringified.
            var jsonWights = Get("rc_minibutton_base_weights", new Dictionary<string, object>()) as Dictionary<string, object>;
            var weights = new Dictionary<MiniButtonType, int>();
            foreach (var weightPair in jsonWights)
            {
                try
                {
                    var type = (MiniButtonType)Enum.Parse(typeof(MiniButtonType), weightPair.Key, true);
                    // Two keys differing only in case parse to the same type, so the second Add
                    // throws and is logged, and the first one wins.
                    weights.Add(type, Int32.Parse(weightPair.Value.ToString()));
                }
                catch (Exception _ex)
                {
                    Print.LogError(string.Format("Parse rc_minibutton_base_weights exception. Key: {0}, Message: {1}", weightPair.Key, _ex.Message));
                }
            }
            foreach (var weight in defaultWeights)
            {
                if (!weights.ContainsKey(weight.Key))
                {
                    weights.Add(weight.Key, weight.Value);
                }
            }
            if (AppConfig.IS_HD)
            {
                weights.Remove(MiniButtonType.Tournaments);
            }
            // Bonus is removed even when the server supplied a weight for it.
            weights.Remove(MiniButtonType.Bonus);
            return weights.Select(_KeyValue => new MiniButtonDesc(_KeyValue.Key, _KeyValue.Value)).ToList();
        }
    }

    public static Dictionary<ServerEventType, NewsFeedCategoryDesc> NewsFeedCategories
    {
        get
        {
            var result = new Dictionary<ServerEventType, NewsFeedCategoryDesc>();
            // With a null default, an unset key produces an empty result dictionary.
            var data = Get("rc_news_feed_categories", (Dictionary<string, object>)null) as Dictionary<string, object>;
            if (data != null)
            {
                foreach (var pair in data)
                {
                    try
                    {
                        var category = (ServerEventType)Enum.Parse(typeof(ServerEventType), pair.Key, true);
                        // Entries whose value is not a JSON object are skipped without logging.
                        var dict = pair.Value as Dictionary<string, object>;
                        if (dict != null)
                        {
                            var info = new NewsFeedCategoryDesc();
                            if (dict.ContainsKey("weight"))
                            {
                                info.Weight = dict.GetJson<int>("weight", 0);
                            }
                            if (dict.ContainsKey("big"))
                            {
                                // "big" is read as text and counts as true only when it parses to
                                // exactly 1; any other number gives false, and non-numeric text
                                // leaves IsBig unchanged.
                                var strVal = dict.GetJson<string>("big", "0");
                                int intVal;
                                if (Int32.TryParse(strVal, out intVal))
                                {
                                    info.IsBig = intVal == 1;
                                }
                            }
                            // A second key that maps to the same category, e.g. differing only in
                            // case, makes Add throw; the error is caught and logged below.
                            result.Add(category, info);
                        }
                    }
                    catch (Exception _ex)
                    {
                        Print.LogError("Parse news feed category weight error: " + pair.Key + " " + _ex.Message);
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// This uses the int overload, so a fractional remote value such as "6000.5" fails to parse and
    /// yields 6000.
    /// </summary>
    public static double RateMinAmount { get { return Get("rc_irate_minamount", 6000); } }
    public static float RateWinCoeff { get { return Get("rc_irate_koeff", 0.2f); } }
    public static int RateMaxDays { get { return Get("rc_irate_maxdays", 5); } }
    public static RateUsType RateUsType
    {
        get
        {
            return GetEnum("rc_irate_type", global::RateUsType.Default);
        }
    }

    /// <summary>
    /// The key is lowercased after formatting: BundleVersion("Voice", 2) reads
    /// "rc_bundle_version_voice" and returns 2 if it is unset.
    /// </summary>
    public static int BundleVersion(string _BundleName, int _Default)
    {
        return Get(string.Format("rc_bundle_version_{0}", _BundleName).ToLowerInvariant(), _Default);
    }

    public static bool ForcePotrraitAspectItunesView { get { return Get("rc_force_portrait_itunes", true); } }

    public static bool ModerateAvatarsEnabled { get { return Get("rc_moderate_avatars", false); } }

    public static bool LogMinibuttonsWeights { get { return Get("rc_log_minibutton_weights", false); } }

    public static bool ShowMoreGamesDescription { get { return Get("rc_more_games_descriprion", true); } }

    public static float TournamentRatingOverallSkipScreens
    {
        get
        {
            return Get("rc_tournament_rating_overall_skip_screens", 1.5f);
        }
    }

    public static int WeeklyBannerBeforeStartMaxHours
    {
        get
        {
            return Get("rc_tournament_banner_soon", 48);
        }
    }

    public static int PartyBannerBeforeStartMaxHours
    {
        get
        {
            return Get("rc_party_banner_soon", 48);
        }
    }

    public static int BoostBannerBeforeStartMaxHours
    {
        get
        {
            return Get("rc_boost_banner_soon", 48);
        }
    }

    public static int MTTBannerBeforeStartMaxHours
    {
        get
        {
            return Get("rc_mtt_banner_soon", 48);
        }
    }

    public static int RouletteSitNGoBannerBeforeStartMaxHours
    {
        get
        {
            return Get("rc_roulette_sitngo_banner_soon", 48);
        }
    }

    public static int WeeklyBannerBeforeFinishMaxHours
    {
        get
        {
            return Get("rc_tournament_banner_finish_soon", 72);
        }
    }

    public static int PartyBannerBeforeFinishMaxHours
    {
        get
        {
            return Get("rc_party_banner_finish_soon", 72);
        }
    }

    public static int BoostBannerBeforeFinishMaxHours
    {
        get
        {
            return Get("rc_boost_banner_finish_soon", 72);
        }
    }

    public static int MTTBannerBeforeFinishMaxHours
    {
        get
        {
            return Get("rc_mtt_banner_finish_soon", 72);
        }
    }

    public static int RouletteSitNGoBannerBeforeFinishMaxHours
    {
        get
        {
            return Get("rc_roulette_sitngo_banner_finish_soon", 72);
        }
    }

    public static int HideTimeoutWeeklyNotification
    {
        get
        {
            return Get("rc_hide_timeout_tournament_notification", 6);
        }
    }

    public static int HideTimeoutPartyNotification
    {
        get
        {
            return Get("rc_hide_timeout_party_notification", 6);
        }
    }

    public static int HideTimeoutBoostNotification
    {
        get
        {
            return Get("rc_hide_timeout_boost_notification", 6);
        }
    }

    public static int HideTimeoutMTTNotification
    {
        get
        {
            return Get("rc_hide_timeout_mtt_notification", 0);
        }
    }

    public static int HideTimeoutRouletteSitNGoNotification
    {
        get
        {
            return Get("rc_hide_timeout_roulette_sitngo_notification", 6);
        }
    }

    public static int PopupButtonPromoteEventTimeout { get { return Get("rc_popup_button_promote_event_timeout", 70); } }

    public static int PopupButtonInClosedMenuTimeout { get { return Get("rc_popup_button_in_closed_menu_timeout", 3); } }

    public static int PopupButtonCollectionUpdateTimeout { get { return Get("rc_popup_button_collection_update_timeout", 5); } }

    public static int PopupButtonQuestUpdateTimeout { get { return Get("rc_popup_button_quest_update_timeout", 5); } }

    public static int PopupButtonWithoutNotificationTimeout { get { return Get("rc_popup_button_without_notification_timeout", 5); } }

    public static int GameInviteInNewsFeedTimeout { get { return Get("rc_game_invite_in_news_feed_timeout", 90); } }

    public static int MTTStartSoonNotificationDuration { get { return Get("rc_mtt_start_soon_notification_duration", 180); } }

    public static bool ShowWeeklyBanner
    {
        get
        {
            return Get("rc_show_tournament_button", true);
        }
    }

    public static bool ShowPartyBanner
    {
        get
        {
            return Get("rc_show_party_button", true);
        }
    }

    public static bool ShowBoostBanner
    {
        get
        {
            return Get("rc_show_boost_button", true);
        }
    }

    public static bool ShowMTTBanner
    {
        get
        {
            return Get("rc_show_mtt_button", true);
        }
    }

    public static bool ShowRouletteSitNGoBanner
    {
        get
        {
            return Get("rc_show_roulette_sitngo_button", true);
        }
    }

    /// <summary>
    /// Same merge as MinibuttonBaseWeights: remote priorities win, and the four built-in types are
    /// filled in only where the server left them out. Other event types appear only if the server
    /// lists them.
    /// </summary>
    public static Dictionary<ServerEventType, int> PopupButtonPriorities
    {
        get
        {
            var defaultPriorities = new Dictionary<ServerEventType, int>
            {
                { ServerEventType.Message, 4 },
                { ServerEventType.NewsFeed, 3 },
                { ServerEventType.MyFriends, 2 },
                { ServerEventType.DailyQuests, 1 },
            };

            var jsonPriorities = Get("rc_popup_button_priorities", new Dictionary<string, object>()) as Dictionary<string, object>;
            var priorities = new Dictionary<ServerEventType, int>();
            foreach (var priorityPair in jsonPriorities)
            {
                try
                {
                    var eventType = (ServerEventType)Enum.Parse(typeof(ServerEventType), priorityPair.Key, true);
                    priorities.Add(eventType, Int32.Parse(priorityPair.Value.ToString()));
                }
                catch (Exception _ex)
                {
                    Print.LogError(string.Format("Parse rc_popup_button_priorities exception. Key: {0}, Message: {1}", priorityPair.Key, _ex.Message));
                }
            }
            foreach (var priority in defaultPriorities)
            {
                if (!priorities.ContainsKey(priority.Key))
                {
                    priorities.Add(priority.Key, priority.Value);
                }
            }
            return priorities;
        }
    }

    public static bool LogPokerTableButton { get { return Get("rc_log_poker_table_buttons", false); } }

    public static List<string> LogPressButtonDisabled
    {
        get
        {
           var data = Get("rc_log_press_button_disabled", string.Empty);
            // With the key unset this returns a one-element list containing "".
            return data.Split(new[] { ',' }).ToList();
        }
    }

    public static bool DisableStoreiOS
    {
        get { return Get("rc_disable_store_ios", false); }
    }

    public static bool DisableStoreForGP
    {
        get { return Get("rc_disable_store_gp", false); }
    }

    public static bool DisableStoreForOSX
    {
        get { return Get("rc_disable_store_osx", false); }
    }

    public static bool DisableStoreForAmazon
    {
        get { return Get("rc_disable_store_amazon", false); }
    }

    public static bool DisableStoreForWSA
    {
        get { return Get("rc_disable_store_wsa", false); }
    }

    public static PaymentManager.ErrorHandler StoreErrorHandleriOS
    {
        get { return GetEnum("rc_store_error_handler_ios", PaymentManager.ErrorHandler.Error); }
    }

    public static PaymentManager.ErrorHandler StoreErrorHandlerGP
    {
        get { return GetEnum("rc_store_error_handler_gp", PaymentManager.ErrorHandler.Error); }
    }

    public static PaymentManager.ErrorHandler StoreErrorHandlerOSX
    {
        get { return GetEnum("rc_store_error_handler_osx", PaymentManager.ErrorHandler.Error); }
    }

    public static PaymentManager.ErrorHandler StoreErrorHandlerAmazon
    {
        get { return GetEnum("rc_store_error_handler_amazon", PaymentManager.ErrorHandler.Error); }
    }

    public static PaymentManager.ErrorHandler StoreErrorHandlerWSA
    {
        get { return GetEnum("rc_store_error_handler_wsa", PaymentManager.ErrorHandler.Error); }
    }

    /// <summary>
    /// Installer names compare case-insensitively; with the key unset, the set holds only "".
    /// </summary>
    public static HashSet<string> DisableStoreFromInstallers
    {
        get
        {
            var str = Get("rc_disable_store_from_installers", string.Empty);
            return str != null ? new HashSet<string>(str.Split(new[] { ',' }), StringComparer.OrdinalIgnoreCase) : new HashSet<string>();
        }
    }

    /// <summary>
    /// Fetches the config once and may schedule itself again after RESEND_TIME. _Initial only
    /// suppresses retries, and Load always leaves it false.
    /// </summary>
    private static IEnumerator LoadRemoteConfig(string _Request, bool _Initial = false)
    {
        m_Counter++;
        // This snapshot identifies the fetch; if another fetch starts while this one waits,
        // m_Counter moves on and this result is discarded.
        int resultCounter = m_Counter;
        HttpManager.Request www = null;
        yield return HttpManager.GETCoroutine("remote config", _Request, (_Result) =>
        {
            www = _Result;
        }, false, true);

        // Retries only happen while no usable config exists; with a cached or earlier fetched
        // config, an error is simply ignored.
        bool configIsInvalid = m_Dict == null || m_Dict.Count == 0;

        if (!string.IsNullOrEmpty(www.Error) && !_Initial && configIsInvalid)
        {
            if (m_RequestAttempts < MAX_REQUEST_ATTEMPTS)
            {
                // After waiting, a new coroutine starts and takes a new counter value.
                yield return new WaitForSeconds(RESEND_TIME);
                GameManager.instance.StartCoroutine(LoadRemoteConfig(_Request));
                m_RequestAttempts++;
            }
        }
        else if (resultCounter == m_Counter && string.IsNullOrEmpty(www.Error))
        {
            // Only the most recently started fetch has its successful body parsed.
            ParseConfig(www.Text);
        }
    }

    /// <summary>
    /// Complete is set before parsing, so it turns true even for a malformed body. If the body is
    /// not a JSON object, the cast yields null and Update throws while enumerating it. The catch
    /// then re-applies the cached copy, which still raises OnUpdateConfig.
    /// </summary>
    private static void ParseConfig(string _Value)
    {
        m_Complete = true;
        try
        {
            var data = MiniJSON.Deserialize(_Value) as Dictionary<string, object>;
            Update(data);
        }
        catch (Exception _ex)
        {
            Print.LogError(_ex.ToString());
            var data = MiniJSON.Deserialize(PlayerPrefsController.GetString(REMOTE_CONFIG_KEY, "{}")) as Dictionary<string, object>;
            Update(data);
        }
    }

    /// <summary>
    /// Base lookup behind the typed overloads: non-null values are converted with the invariant
    /// culture, so a stored 1.5 becomes "1.5" whatever the device locale.
    /// </summary>
    private static string Get(string _Key, string _Default)
    {
        if ((m_Dict == null) || (!m_Dict.ContainsKey(_Key)) || (m_Dict[_Key] == null))
        {
            return _Default;
        }
        return Convert.ToString(m_Dict[_Key], CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// NumberStyles.Any with the invariant culture accepts "1.5" or "1e3"; the default is also
    /// formatted invariantly, so it parses back unchanged when the key is unset.
    /// </summary>
    private static float Get(string _Key, float _Default)
    {
        float resVal;
        return float.TryParse(Get(_Key, _Default.ToString(CultureInfo.InvariantCulture)), NumberStyles.Any, CultureInfo.InvariantCulture, out resVal) ? resVal : _Default;
    }

    /// <summary>
    /// Only an integer equal to 1 counts as true: "1" gives true, "0" or "2" give false, and text
    /// such as "True" fails int.TryParse and returns the default.
    /// </summary>
    private static bool Get(string _Key, bool _Default)
    {
        int val;
        string v = Get(_Key, _Default ? "1" : "0");
        if (!int.TryParse(v, out val))
        {
            return _Default;
        }
        return val == 1;
    }

    /// <summary>
    /// Non-integer text, including "3.5", returns the default.
    /// </summary>
    private static int Get(string _Key, int _Default)
    {
        int val;
        return int.TryParse(Get(_Key, _Default.ToString()), out val) ? val : _Default;
    }

    /// <summary>
    /// Parses case-insensitively against the enum's names or numeric values; when the key is unset,
    /// the default's own name parses back to itself, and any failure returns _Default.
    /// </summary>
    private static T GetEnum<T>(string _Key, T _Default)
    {
        try
        {
            return (T)Enum.Parse(typeof(T), Get(_Key, _Default.ToString()), true);
        }
        catch
        {
            return _Default;
        }
    }

    /// <summary>
    /// Returns the raw stored object without conversion, for nested JSON objects; callers cast it
    /// with as and get null when the type differs.
    /// </summary>
    private static object Get(string _Key, object _Default)
    {
        if ((m_Dict == null) || (!m_Dict.ContainsKey(_Key)) || (m_Dict[_Key] == null))
        {
            return _Default;
        }
        return m_Dict[_Key];
    }
}
