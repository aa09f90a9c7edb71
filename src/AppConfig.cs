/*
 * Exposes project-wide settings as static read-only properties, most of them forwarded from a
 * Project object that is parsed lazily from a text resource the first time any of them is read. A
 * few values come from elsewhere instead: HWUtils, RemoteConfig, or constants written here.
 * Nothing needs to be initialised first, but any property that goes through Instance depends on
 * the project file loading successfully. IS_HD and MULTIVIEW_MODE cache their first result in
 * nullable fields, while the other properties re-read the project on every access. CAPABILITIES
 * and LOGIN_PARAMS build the login strings, and LOGIN_PARAMS includes the CAPABILITIES list as its
 * first switch.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;

public static class AppConfig
{
    /// <summary>
    /// Holds the parsed project. It stays null until a parse succeeds, and it is never reset after
    /// that, so the file is read at most once per successful load.
    /// </summary>
    private static Project m_Instance;

    /// <summary>
    /// Null means "not yet computed". A nullable bool is used so that a cached false can be told
    /// apart from a value that has not been worked out.
    /// </summary>
    private static bool? m_IsHD = null;

    /// <summary>
    /// Caches the multiview mode the first time it is read. After that, MULTIVIEW_MODE returns this
    /// value without going back to the project.
    /// </summary>
    private static Project.MultiviewMode? m_MultivewMode = null;

    /// <summary>
    /// The project file is parsed once, on first access. If it fails to load or parse, the error is
    /// logged and null is returned, so every property that reads Instance will then throw. The next
    /// access tries again.
    /// </summary>
    private static Project Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // The as cast turns a resource that is missing or of the wrong type into null, and
                // both cases end up in the same error branch.
                var textAsset = ResourceManager.Load(Project.PROJECT_FILE_NAME) as TextAsset;
                // Casting to UnityEngine.Object makes the comparison use Unity's overloaded
                // equality, which also treats a destroyed asset as null.
                if ((UnityEngine.Object)textAsset != (UnityEngine.Object)null)
                {
                    try
                    {
                        XDocument xdocument = XDocument.Parse(textAsset.text);
                        // XML parse errors and any exception from the Project constructor are
                        // caught by the same handler, so a malformed file and bad content behave
                        // alike.
                        m_Instance = new Project(xdocument.SelectSingleElement("PROJECT"));
                    }
                    catch (Exception e)
                    {
                        // m_Instance is not assigned on this path. That leaves the cache empty,
                        // and the next read of Instance parses the file again.
                        Print.LogException(e);
                    }
                }
                else
                {
                    Print.LogError("Cant load project file");
                }
            }
            return m_Instance;
        }
    }

    public static GameID APP_ID
    {
        get
        {
            // Forwarding properties like this one keep no copy of their own. Once a retry in
            // Instance succeeds, later reads return real values.
            return Instance.APP_ID;
        }
    }

    public static GameID DEFAULT_GAME_ID
    {
        get
        {
            // Assumes the configured game list is not empty; the first entry is the default game.
            return GAMES_ID[0];
        }
    }

    public static List<GameID> GAMES_ID
    {
        get
        {
            // DEFAULT_GAME_ID and every Contains check in CAPABILITIES go through this property,
            // so each of those reads goes back to Instance.
            return Instance.GAMES_ID;
        }
    }

    public static string CM4_SERVER_HOST
    {
        get
        {
            return Instance.CM4_SERVER_HOST;
        }
    }

    public static string[] STATISTIC_HOSTS
    {
        get
        {
            return Instance.STATISTIC_HOSTS;
        }
    }

    public static string SCREENSHOT_URL
    {
        get
        {
            return Instance.SCREENSHOT_URL;
        }
    }

    public static string DOWNLOAD_APP_LINK
    {
        get
        {
            return Instance.DOWNLOAD_APP_LINK;
        }
    }

    public static string HELP_FAQ_TERMS_DOMAIN
    {
        get
        {
            return Instance.HELP_FAQ_TERMS_DOMAIN;
        }
    }

    public static string UPDATE_DOMAIN_NAME
    {
        get
        {
            return Instance.UPDATE_DOMAIN_NAME;
        }
    }

    public static string AUTOMATION_DOMAIN_NAME
    {
        get
        {
            return Instance.AUTOMATION_DOMAIN_NAME;
        }
    }

    public static string RESOURCE_DOMAIN_NAME
    {
        get
        {
            return Instance.RESOURCE_DOMAIN_NAME;
        }
    }

    public static string STORE_HOST
    {
        get
        {
            return Instance.STORE_HOST;
        }
    }

    public static string SUPPORT_DOMAIN_NAME
    {
        get
        {
            return Instance.SUPPORT_DOMAIN_NAME;
        }
    }

    public static string SUPPORT_EMAIL
    {
        get
        {
            return Instance.SUPPORT_EMAIL;
        }
    }

    public static string SUPPORT_URL
    {
        get
        {
            return Instance.SUPPORT_URL;
        }
    }

    public static string PREFIX_PRODUCT_ID
    {
        get
        {
            return Instance.PREFIX_PRODUCT_ID;
        }
    }

    public static string CLIPBOARD_GROUP
    {
        get
        {
            return Instance.CLIPBOARD_GROUP;
        }
    }

    public static string CLIPBOARD_KEY
    {
        get
        {
            return Instance.CLIPBOARD_KEY;
        }
    }

    public static bool SUPPORT_PROXY
    {
        get
        {
            return Instance.SUPPORT_PROXY;
        }
    }

    public static bool IS_HD
    {
        get
        {
            // The result is cached after the first read. In Both mode, devices with a diagonal of
            // 8 or more count as HD. Any other Definition value leaves the cache null, and reading
            // .Value then throws.
            if (m_IsHD == null)
            {
                // The switch reads the project's definition only while the cache is empty. The
                // device diagonal is therefore measured at most once for each process.
                switch (Instance.SUPPORT_DEFINITION)
                {
                    case Project.Definition.HD:
                        m_IsHD = true;
                        break;
                    case Project.Definition.SD:
                        m_IsHD = false;
                        break;
                    case Project.Definition.Both:
                        m_IsHD = (HWUtils.getDeviceDiagonal() >= 8f);
                        break;
                }
            }
            return m_IsHD.Value;
        }
    }

    public static string VERSION
    {
        get
        {
            return Instance.VERSION;
        }
    }

    public static string LOCALIZED_TITLE_NAME
    {
        get
        {
            // Uses the localized title when one is configured and falls back to the bundle display
            // name otherwise.
            return (!string.IsNullOrEmpty(Instance.TITLE_NAME)) ? Language.Get(Instance.TITLE_NAME, false, DISPLAY_NAME) : DISPLAY_NAME;
        }
    }

    public static string COMPANY_NAME
    {
        get
        {
            return Instance.COMPANY_NAME;
        }
    }

    public static string COPYRIGHTING
    {
        get
        {
            return Instance.COPYRIGHTING;
        }
    }

    public static string PROJECT_NAME
    {
        get
        {
            return Instance.PROJECT_NAME;
        }
    }

    public static Project.Platform PLATFORM
    {
        get
        {
            return Instance.TARGET;
        }
    }

    public static string BUNDLE_ID
    {
        get
        {
            // BUNDLE_ID and DISPLAY_NAME both come from the same bundle entry in the project, so
            // DISPLAY_NAME needs that entry to be present too.
            return Instance.BUNDLE_ID.ID;
        }
    }

    public static string DISPLAY_NAME
    {
        get
        {
            return Instance.BUNDLE_ID.DisplayName;
        }
    }

    public static DateTime BUILD_TIME
    {
        get
        {
            return Instance.BUILD_TIME;
        }
    }

    public static string TAPJOY_SDK_KEY
    {
        get
        {
            // Comes from HWUtils rather than from the project file, so reading it does not load
            // the project.
            return HWUtils.getTapjoyAppID();
        }
    }

    public static string STATISTIC_PPID
    {
        get
        {
            return Instance.STATISTIC_PPID;
        }
    }

    public static string STATISTIC_SECRET_ID
    {
        get
        {
            return Instance.STATISTIC_SECRET_ID;
        }
    }

    public static string MAT_ADVERT_ID
    {
        get
        {
            return Instance.MAT_ADVERT_ID;
        }
    }

    public static string MAT_APP_SECRET
    {
        get
        {
            return Instance.MAT_APP_SECRET;
        }
    }

    public static string APPSFLYER_DEV_KEY
    {
        get
        {
            return Instance.APPSFLYER_DEV_KEY;
        }
    }

    public static string FLURRY_ID
    {
        get
        {
            return Instance.FLURRY_ID;
        }
    }

    public static string TUTORIAL_NAME
    {
        get
        {
            return Instance.TUTORIAL_NAME;
        }
    }

    public static string CLUB_NAME
    {
        get
        {
            // Derived from the project name. For example, a project named "Poker" gives "Poker
            // Club".
            return PROJECT_NAME + " Club";
        }
    }

    public static string METRICS_URL
    {
        get
        {
            return Instance.METRICS_URL;
        }
    }

    public static string HOCKEY_APP_ID
    {
        get
        {
            // Like TAPJOY_SDK_KEY, this is supplied by HWUtils and does not depend on the project
            // file.
            return HWUtils.getHockeyAppID();
        }
    }

    public static string UNITY_ADS_GAME_ID
    {
        get
        {
            // Supplied by HWUtils, so it does not depend on the project file.
            return HWUtils.getUnityAdsGameID();
        }
    }

    public static string GOOGLE_PROJECT_NUMBER
    {
        get
        {
            return Instance.GOOGLE_PROJECT_NUMBER;
        }
    }

    public static string CLIENT_TYPE
    {
        get
        {
            return Instance.CLIENT_TYPE;
        }
    }

    public static int REMOTE_TYPE_ID
    {
        get
        {
            return Instance.REMOTE_TYPE_ID;
        }
    }

    public static string DEFAULT_HTTP_SCHEME
    {
        get
        {
            return Instance.DEFAULT_HTTP_SCHEME;
        }
    }

    public static Project.StartMenu START_MENU
    {
        get
        {
            return Instance.START_MENU;
        }
    }

    public static long NEEDED_TOTAL_MEMORY
    {
        get
        {
            // The project value is returned as it is. IS_MEMORY_TRIM_NEEDED decides whether
            // trimming is on by checking its sign.
            return Instance.NEEDED_TOTAL_MEMORY;
        }
    }

    public static string DOWNLOAD_OLD_VERSION_URL
    {
        get
        {
            return Instance.DOWNLOAD_OLD_VERSION_URL;
        }
    }

    public static bool IS_GPU_SUPPORTED
    {
        get
        {
            // Matches the text "adreno", then any non-digits, then "205". After that, the string
            // must either end there or go on with at least one non-digit. So "Adreno 205" and
            // "Adreno (TM) 205 x" are rejected, while "Adreno 2050" is not.
            var pattern = ".*adreno\\D*205(?(\\z)\\z|\\D+.*)";
            var graphicsDeviceName = SystemInfo.graphicsDeviceName;
            return !Regex.Match(graphicsDeviceName, pattern, RegexOptions.IgnoreCase).Success;
        }
    }

    public static bool IS_MEMORY_TRIM_NEEDED
    {
        get
        {
            // Any positive memory value turns on memory trimming; zero or a negative value
            // disables it.
            return NEEDED_TOTAL_MEMORY > 0L;
        }
    }

    /// <summary>
    /// A comma-separated list of features the client supports, sent at login. Each flag is added
    /// only when the matching game or feature is enabled, and the string is rebuilt on every read.
    /// </summary>
    public static string CAPABILITIES
    {
        get
        {
            // The base list is always sent. The checks below only append, each adding a leading
            // comma. For example, with only POKER configured and every remote and offer flag off,
            // the result ends in ",texaspoker,brawl:2,boost_tns,mt_tns,fullcombinations".
            string text = "messaging,crosslogin,externalgames,authtokens,change_server,sticky_gifts,giftlessevents," + "claim_bonuses,gift_offer,weekly_tns,new_profile,vip_status,check_ready,player_camps,pif,first_bonus,special_packs";
            
            if (OffersManager.IsSupport)
            {
                text += ",offers";
            }
            
            // The daily marathon and scratch lottery flags are added unless the remote config
            // marks them unavailable, whereas daily quests needs a positive flag. When the remote
            // config changes, so does the list on the next read.
            if (!RemoteConfig.DailyBonusUnavailable)
            {
                text += ",daily_marathon";
            }
            if (RemoteConfig.DailyQuestsAvaliable)
            {
                text += ",daily_quests";
            }
            if (OffersManager.IsSupportVideoOffers)
            {
                text += ",videooffers";
            }
            if (!RemoteConfig.LotteryUnavailable)
            {
                text += ",scratchlottery";
            }
            // Each game is checked with its own Contains call, so the order of the flags in the
            // result follows the order of these checks, not the order of the configured game list.
            if (GAMES_ID.Contains(GameID.POKER))
            {
                text += ",texaspoker,brawl:2,boost_tns,mt_tns";
            }
            if (GAMES_ID.Contains(GameID.ROULETTE))
            {
                text += ",roulette,earlyspin,roulette_repeat_bets,roulette_tournaments,roulette_scheduled_tns";
            }
            if (GAMES_ID.Contains(GameID.BLACKJACK))
            {
                text += ",blackjack";
            }
            if (GAMES_ID.Contains(GameID.BACCARAT))
            {
                text += ",baccarat";
                text += ",baccarat_places";
            }
            if (GAMES_ID.Contains(GameID.OMAHA))
            {
                text += ",omaha_hi";
            }
            // Added once even when both poker variants are present.
            if (GAMES_ID.Contains(GameID.POKER) || GAMES_ID.Contains(GameID.OMAHA))
            {
                text += ",fullcombinations";
            }
            if (GAMES_ID.Contains(GameID.TCPOKER))
            {
                text += ",set_poker";
            }
            if (GAMES_ID.Contains(GameID.SBPOKER))
            {
                text += ",split_bet_poker";
            }
            if (GAMES_ID.Contains(GameID.SLOTS))
            {
                text += ",slots:3";
            }

            // The professional tables flag comes from the project file rather than from the remote
            // config.
            if (SUPPORT_PRO_CATEGORY)
            {
                text += ",pro_desks";
            }
            return text;
        }
    }

    /// <summary>
    /// Space-separated login switches, each a single letter followed by its value. Free-form values
    /// are URL-escaped so that they contain no spaces that would split the string.
    /// </summary>
    public static string LOGIN_PARAMS
    {
        get
        {
            // Reading this builds CAPABILITIES again and calls several HWUtils getters each time.
            // The first switch is not escaped, which holds up only while the capability names
            // contain no spaces.
            return string.Join(" ", new string[]
            {
                "-V" + CAPABILITIES,
                string.Format("-A{0}", HWUtils.getBundleIdentifier()),
                string.Format("-Z{0}", WWW.EscapeURL(Account.instance.Magic)),
                string.Format("-v{0}", PROTOCOL_VERSION),
                string.Format("-q{0}", WWW.EscapeURL(HWUtils.getDeviceType())),
                string.Format("-U{0}", WWW.EscapeURL(HWUtils.getUDIDList(Account.instance.Magic))),
                string.Format("-m{0}", WWW.EscapeURL(Application.version)),
                string.Format("-l{0}_{1}", HWUtils.getLanguageCode(), HWUtils.getCountryCode()),
                string.Format("-L{0}", Language.Current),
                string.Format("-e{0}", HWUtils.getTimeZone()),
                string.Format("-Q{0}", WWW.EscapeURL(SystemInfo.deviceModel))
            });
        }
    }

    public static bool IS_TANGO
    {
        get
        {
            return Instance.IS_TANGO;
        }
    }

    public static bool IS_ODNOKLASSNIKI
    {
        get
        {
            return Instance.IS_ODNOKLASSNIKI;
        }
    }

    public static bool SUPPORT_FACEBOOK
    {
        get
        {
            // Support is worked out from the app ID alone: a null or empty ID means unsupported.
            return !string.IsNullOrEmpty(Instance.FACEBOOK_APP_ID);
        }
    }

    public static string FACEBOOK_APP_ID
    {
        get
        {
            return Instance.FACEBOOK_APP_ID;
        }
    }

    public static string FACEBOOK_APP_SUFFIX
    {
        get
        {
            return Instance.FACEBOOK_APP_SUFFIX;
        }
    }

    public static string FACEBOOK_APP_SECRET
    {
        get
        {
            return Instance.FACEBOOK_APP_SECRET;
        }
    }

    public static Project.UrlScheme[] URL_SCHEMES
    {
        get
        {
            return Instance.URL_SCHEMES;
        }
    }

    public static Type SPLASH_TYPE
    {
        get
        {
            return Instance.SPLASH_TYPE;
        }
    }

    public static string AVAIBLE_LOGIN_TYPES
    {
        get
        {
            return Instance.AVAIBLE_LOGIN_TYPES;
        }
    }

    public static bool SUPPORT_VIP
    {
        get
        {
            return Instance.SUPPORT_VIP;
        }
    }

    public static bool SUPPORT_MULTIVIEW
    {
        get
        {
            // Any mode other than Disable counts as supported, and the check goes through the
            // cached MULTIVIEW_MODE.
            return MULTIVIEW_MODE != Project.MultiviewMode.Disable;
        }
    }

    public static Project.MultiviewMode MULTIVIEW_MODE
    {
        get
        {
            // Only the first read goes to the project. Later reads return the cached mode, even if
            // the project is loaded again after an earlier failure.
            if (m_MultivewMode == null)
            {
                m_MultivewMode = Instance.MULTIVIEW_MODE;
            }
            return m_MultivewMode.Value;
        }
    }

    public static bool SUPPORT_LOTTERY
    {
        get
        {
            return Instance.SUPPORT_LOTTERY;
        }
    }

    public static Project.SendChipsMode SEND_CHIPS_MODE
    {
        get
        {
            return Instance.SEND_CHIPS_MODE;
        }
    }

    public static bool SUPPORT_SUPPORT
    {
        get
        {
            return Instance.SUPPORT_SUPPORT;
        }
    }

    public static bool SUPPORT_OFFERWALL
    {
        get
        {
            return Instance.SUPPORT_OFFERWALL;
        }
    }

    public static bool SUPPORT_VIDEOOFFERS
    {
        get
        {
            return Instance.SUPPORT_VIDEOOFFERS;
        }
    }

    public static bool SUPPORT_DAILY_BONUS
    {
        get
        {
            return Instance.SUPPORT_DAILY_BONUS;
        }
    }

    public static bool SUPPORT_DAILYQUESTS
    {
        get
        {
            return Instance.SUPPORT_DAILYQUESTS;
        }
    }

    public static bool SUPPORT_PRO_CATEGORY
    {
        get
        {
            return Instance.SUPPORT_PRO_CATEGORY;
        }
    }

    public static Project.WorkerMode SUPPORT_WORKER
    {
        get
        {
            return Instance.SUPPORT_WORKER;
        }
    }

    public static int WORKER_GOODS_ID
    {
        get
        {
            return Instance.WORKER_GOODS_ID;
        }
    }

    public static RegionSettings REGION_SETTINGS
    {
        get
        {
            return Instance.REGION_SETTINGS;
        }
    }

    public static List<Project.Bundle> BUNDLES
    {
        get
        {
            return Instance.BUNDLES;
        }
    }

    public static Project.ContentProvider CONTENT_PROVIDER
    {
        get
        {
            return Instance.CONTENT_PROVIDER;
        }
    }

    public static Project.ContentProvider[] AVAILABLE_CONTENT_PROVIDERS
    {
        get
        {
            return Instance.AVAILABLE_CONTENT_PROVIDERS;
        }
    }

    public static string GCM_SENDER_ID
    {
        get
        {
            return Instance.GCM_SENDER_ID;
        }
    }

    public static SharedPreferenceNames SHARED_PREFERENCE_NAMES
    {
        get
        {
            return Instance.SHARED_PREFERENCE_NAMES;
        }
    }

    public static string DEFAULT_URL_SCHEME
    {
        get
        {
            Project.UrlScheme[] url_SCHEMES = Instance.URL_SCHEMES;
            return (url_SCHEMES == null || url_SCHEMES.Length == 0) ? string.Empty : (url_SCHEMES[0].Scheme + "://");
        }
    }

    public static string PROTOCOL_VERSION
    {
        get
        {
            // A fixed value that does not come from the project file. LOGIN_PARAMS sends it as the
            // -v switch.
            return "30";
        }
    }

    public static int UPLOAD_AVATAR_SIZE
    {
        get
        {
            // Read from the remote config on every access, so it can change while the app is
            // running, unlike the values from the project file.
            return RemoteConfig.UploadAvatarSize;
        }
    }

    public static int NICK_MAX_LENGTH
    {
        get
        {
            // A fixed limit that does not come from the project file. Changing it changes the
            // maximum nickname length for every project.
            return 11;
        }
    }

    public static int MULTIVIEW_LEVEL_RESTRICTION
    {
        get
        {
            // Reads through Instance, so the project file is loaded on first access.
            return Instance.MULTIVIEW_LEVEL_RESTRICTION;
        }
    }

    public static bool MULTIVIEW_DEFAULT_STATE
    {
        get
        {
            // Unlike MULTIVIEW_MODE, this default state is not cached; it is read from the project
            // every time.
            return Instance.MULTIVIEW_DEFAULT_STATE;
        }
    }
}
