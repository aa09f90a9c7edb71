/*
 * Builds one app build's settings from an XML node: identity, target platform, version, service
 * hosts, feature switches and keys read from optional child nodes. The constructor reads
 * everything in one pass, and some reads rely on earlier ones: TARGET picks the occurrence rule
 * passed for several platform-specific values, while DISPLAY_NAME and AUTOMATION_DOMAIN_NAME seed
 * later defaults. Nested types parse the repeated child elements for asset bundles, URL schemes
 * and content providers. ToString and CompareTo give a sortable label, and a private helper
 * prefers a "_DEV" variant of a node when the running app is the tester build.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using UnityEngine;

public class Project : IComparable
{
    /// <summary>
    /// Fixed value that is not read from the parsed node.
    /// </summary>
    public static string PROJECT_FILE_NAME
    {
        get { return "ProjectSettings"; }
    }

    #region Properties

    /// <summary>
    /// Parsed first on purpose: IsDeveloperBuild reads BUNDLE_ID.ID, and the HOCKEY_APP lookup
    /// calls it later in the constructor.
    /// </summary>
    public BundleID BUNDLE_ID { get; private set; }

    public string VERSION { get; private set; }
    /// <summary>
    /// Zero when VERSION_CODE is absent; the constructor passes ONLY_ONE for it only when TARGET is
    /// Android, and null otherwise.
    /// </summary>
    public int VERSION_CODE { get; private set; }

    public Platform TARGET { get; private set; }

    public string DISPLAY_NAME { get; private set; }

    public string TITLE_NAME { get; private set; }

    public string COMPANY_NAME { get; private set; }

    public string COPYRIGHTING { get; private set; }

    public string PROJECT_NAME { get; private set; }

    public List<Bundle> BUNDLES { get; private set; }

    public GameID APP_ID { get; private set; }

    public List<GameID> GAMES_ID { get; private set; }

    public string CLIENT_TYPE { get; private set; }

    public int REMOTE_TYPE_ID { get; private set; }

    public string AVAIBLE_LOGIN_TYPES { get; private set; }

    public string TUTORIAL_NAME { get; private set; }

    public string TILE_DISPLAY_NAME { get; private set; }

    /// <summary>
    /// The only property here with a public setter, so callers can overwrite it after parsing; it
    /// is DateTime.MinValue when BUILD_TIME is absent.
    /// </summary>
    public DateTime BUILD_TIME { get; set; }

    public RegionSettings REGION_SETTINGS { get; private set; }

    public string CLIPBOARD_KEY { get; private set; }

    public string CLIPBOARD_GROUP { get; private set; }

    public string CM4_SERVER_HOST { get; private set; }

    public string[] STATISTIC_HOSTS { get; private set; }

    public string SCREENSHOT_URL { get; private set; }

    public string AUTOMATION_DOMAIN_NAME { get; private set; }

    public string RESOURCE_DOMAIN_NAME { get; private set; }

    public string STORE_HOST { get; private set; }

    public string SUPPORT_DOMAIN_NAME { get; private set; }

    public string HELP_FAQ_TERMS_DOMAIN { get; private set; }

    public string UPDATE_DOMAIN_NAME { get; private set; }

    public string SUPPORT_EMAIL { get; private set; }

    public string SUPPORT_URL { get; private set; }

    public string DOWNLOAD_APP_LINK { get; private set; }


    /// <summary>
    /// Null when Type.GetType cannot resolve the name, which must be assembly-qualified unless the
    /// type lives in the calling assembly or mscorlib.
    /// </summary>
    public Type SPLASH_TYPE { get; private set; }


    public UrlScheme[] URL_SCHEMES { get; private set; }

    public string FACEBOOK_APP_ID { get; private set; }

    public string FACEBOOK_APP_SUFFIX { get; private set; }

    public string FACEBOOK_APP_SECRET { get; private set; }

    public string ITUNES_APP_ID { get; private set; }

    public string STATISTIC_PPID { get; private set; }

    public string STATISTIC_SECRET_ID { get; private set; }

    public string TAPJOY_SDK_KEY { get; private set; }

    /// <summary>
    /// Constant false; no element of the parsed node affects it.
    /// </summary>
    public bool IS_TANGO
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Constant false as well, independent of the XML.
    /// </summary>
    public bool IS_ODNOKLASSNIKI
    {
        get
        {
            return false;
        }
    }

    public string UNITY_ADS_GAME_ID { get; private set; }

    public string PREFIX_PRODUCT_ID { get; private set; }

    public string MAT_ADVERT_ID { get; private set; }

    public string MAT_APP_SECRET { get; private set; }

    public string APPSFLYER_DEV_KEY { get; private set; }

    public string FLURRY_ID { get; private set; }

    public Definition SUPPORT_DEFINITION { get; private set; }

    public bool SUPPORT_VIP { get; private set; }

    public bool SUPPORT_LOTTERY { get; private set; }

    public bool SUPPORT_SUPPORT { get; private set; }

    public bool SUPPORT_OFFERWALL { get; private set; }

    public bool SUPPORT_VIDEOOFFERS { get; private set; }

    public bool SUPPORT_DAILY_BONUS { get; private set; }

    public bool SUPPORT_DAILYQUESTS { get; private set; }

    public bool SUPPORT_PRO_CATEGORY { get; private set; }


    public WorkerMode SUPPORT_WORKER { get; private set; }

    public int WORKER_GOODS_ID { get; private set; }

    public bool SUPPORT_PROXY { get; private set; }

    public SendChipsMode SEND_CHIPS_MODE { get; private set; }

    public MultiviewMode MULTIVIEW_MODE { get; private set; }

    /// <summary>
    /// 15 when MULTIVIEW exists but lacks LEVEL_RESTRICTION, yet 0 when the MULTIVIEW node is
    /// missing, because the constructor then never assigns it.
    /// </summary>
    public int MULTIVIEW_LEVEL_RESTRICTION { get; private set; }

    public bool MULTIVIEW_DEFAULT_STATE { get; private set; }

    public ContentProvider CONTENT_PROVIDER { get; private set; }

    /// <summary>
    /// Stays null rather than empty when SelectElements returns null for the provider list.
    /// </summary>
    public ContentProvider[] AVAILABLE_CONTENT_PROVIDERS { get; private set; }

    public string GCM_SENDER_ID { get; private set; }

    public long NEEDED_TOTAL_MEMORY { get; private set; }


    public string DOWNLOAD_OLD_VERSION_URL { get; private set; }

    public string METRICS_URL { get; private set; }

    /// <summary>
    /// Never null after construction, even without a SHARED_PREFERENCE_NAMES node.
    /// </summary>
    public SharedPreferenceNames SHARED_PREFERENCE_NAMES { get; private set; }

    public string HOCKEY_APP_ID { get; private set; }

    public string INVITE_IMAGE { get; private set; }

    public string DEFAULT_HTTP_SCHEME { get; private set; }

    public string GOOGLE_PROJECT_NUMBER { get; private set; }

    public StartMenu START_MENU { get; private set; }
    #endregion

    public enum Platform
    {
        iPhone,
        iPad,
        iPhoneAndiPad,
        Android,
        WindowsStore,
        Windows10,
        Windows,
        OSX,
        PSVita,
        WebGL
    }

    public enum Target
    {
        Unknown,
        iOS,
        Android,
        WSA,
        Windows,
        OSX,
        PSVita,
        WebGL
    }

    public enum Definition
    {
        SD,
        HD,
        Both
    }

    public enum WorkerMode
    {
        Disable,
        OnyControl,
        Enable
    }

    public enum SendChipsMode
    {
        None,
        Send,
        SendAndBuy
    }

    public enum MultiviewMode
    {
        Disable = 0,
        Mode1 = 1,
        Mode2 = 2
    }

    public enum StartMenu
    {
        MenuLogin = 0,
        MenuUpdate = 1
    }

    /// <summary>
    /// One provider entry; CLASS falls back to an empty string, while URI and READPERMISSIONS use
    /// the attribute read that has no default.
    /// </summary>
    public class ContentProvider
    {
        public string Uri;
        public string Class;
        public string ReadPermission;

        public static ContentProvider Parse(XElement _Node)
        {
            return new ContentProvider
            {
                Uri = _Node.GetStrAttr("URI"),
                Class = _Node.GetStrAttr("CLASS", string.Empty),
                ReadPermission = _Node.GetStrAttr("READPERMISSIONS")
            };
        }
    }

    [Serializable]
    public class Bundle
    {
        public string Name;
        public bool Preload;
        public bool Include;
        public Hash128 Hash;
        public long Size;

        public string File
        {
            // Name "ui" yields the file name "ui.unity3d".
            get { return Name + ".unity3d"; }
        }

        /// <summary>
        /// PRELOAD and INCLUDE default to false, SIZE to 0, and HASH is parsed from an empty string
        /// when the attribute is missing.
        /// </summary>
        public static Bundle Deserialize(XElement _Element)
        {
            return new Bundle
            {
                Name = _Element.GetStrAttr("NAME"),
                Preload = _Element.GetBoolAttr("PRELOAD", false),
                Include = _Element.GetBoolAttr("INCLUDE", false),
                Hash = Hash128.Parse(_Element.GetStrAttr("HASH", string.Empty)),
                Size = _Element.GetLongAttr("SIZE", 0L)
            };
        }

        /// <summary>
        /// Mirrors Deserialize: PRELOAD and INCLUDE are written as "1" only when true, and because
        /// Deserialize defaults both to false a round trip keeps them; HASH goes out through
        /// Hash.ToString so Hash128.Parse can read it back. It adds to and returns the given node,
        /// so calling it twice on one node throws, as XElement rejects a duplicate attribute name.
        /// </summary>
        public XElement Serialize(XElement _Node)
        {
            _Node.Add(new XAttribute("NAME", Name));
            if (Preload) _Node.Add(new XAttribute("PRELOAD", "1"));
            if (Include) _Node.Add(new XAttribute("INCLUDE", "1"));
            _Node.Add(new XAttribute("HASH", Hash.ToString()));
            _Node.Add(new XAttribute("SIZE", Size));
            return _Node;
        }
    }

    public class UrlScheme
    {
        /// <summary>
        /// Initialised to empty strings so a scheme built without Parse has no null fields.
        /// </summary>
        public string Name = string.Empty;
        public string Scheme = string.Empty;

        public static UrlScheme Parse(XElement _Node)
        {
            return new UrlScheme
            {
                Name = _Node.GetStrAttr("NAME", string.Empty),
                Scheme = _Node.GetStrAttr("SCHEME")
            };
        }
    }

    /// <summary>
    /// Reads each setting from _Node in a fixed order; the order matters wherever a later default
    /// or occurrence rule uses a value set above it.
    /// </summary>
    public Project(XElement _Node)
    {
        BUNDLE_ID = BundleID.Parse(_Node);

        // Read early because VERSION_CODE, REMOTE_TYPE_ID, GCM_SENDER_ID, NEEDED_TOTAL_MEMORY,
        // DOWNLOAD_OLD_VERSION_URL, CLIPBOARD and ITUNES all choose their occurrence rule from
        // TARGET.
        TARGET = _Node.GetEnumValue<Platform>("TARGET", Occurs.ONLY_ONE);

        VERSION = _Node.GetStrValue("VERSION", Occurs.ONLY_ONE);

        APP_ID = _Node.GetEnumValue<GameID>("APP_ID", Occurs.ONLY_ONE);

        // Splits the comma list, drops empty pieces and parses each piece as a GameID ignoring
        // case, so "A,,b" yields two entries; a piece that names no GameID member makes Enum.Parse
        // throw.
        GAMES_ID = _Node.GetStrValue("GAME_ID", null, Occurs.ONLY_ONE)
                        .Split(new []{ "," }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(g => (GameID) Enum.Parse(typeof (GameID), g, true))
                        .ToList();

        DISPLAY_NAME = _Node.GetStrValue("DISPLAY_NAME", string.Empty, Occurs.NO_MORE_THAN_ONE);

        // Defaults to DISPLAY_NAME, so DISPLAY_NAME must be read first; with neither element
        // present both end up as an empty string.
        TITLE_NAME = _Node.GetStrValue("TITLE_NAME", DISPLAY_NAME, Occurs.NO_MORE_THAN_ONE);

        COMPANY_NAME = _Node.GetStrValue("COMPANY_NAME", Occurs.ONLY_ONE);

        COPYRIGHTING = _Node.GetStrValue("COPYRIGHTING", Occurs.ONLY_ONE);

        PROJECT_NAME = _Node.GetStrValue("PROJECT_NAME", Occurs.ONLY_ONE);

        CLIENT_TYPE = _Node.GetStrValue("CLIENT_TYPE", Occurs.ONLY_ONE);

        BUILD_TIME = _Node.GetDateTimeValue("BUILD_TIME", DateTime.MinValue, Occurs.NO_MORE_THAN_ONE);

        VERSION_CODE = _Node.GetIntValue("VERSION_CODE", 0, TARGET == Platform.Android ? Occurs.ONLY_ONE : null);

        // The occurrence rule is ONLY_ONE only when ExtensionPlatform.IsMobile(TARGET) holds;
        // otherwise null is passed and 0 is the default.
        REMOTE_TYPE_ID = _Node.GetIntValue("REMOTE_TYPE_ID", 0, ExtensionPlatform.IsMobile(TARGET) ? Occurs.ONLY_ONE : null);

        METRICS_URL = _Node.GetStrValue("METRICS_URL", Occurs.ONLY_ONE);

        TILE_DISPLAY_NAME = _Node.GetStrValue("TILE_DISPLAY_NAME", string.Empty, Occurs.NO_MORE_THAN_ONE);

        PREFIX_PRODUCT_ID = _Node.GetStrValue("PREFIX_PRODUCT_ID", string.Empty, Occurs.NO_MORE_THAN_ONE);

        DEFAULT_HTTP_SCHEME = _Node.GetStrValue("DEFAULT_HTTP_SCHEME", "https://");

        GOOGLE_PROJECT_NUMBER = _Node.GetStrValue("GOOGLE_PROJECT_NUMBER", string.Empty);

        CM4_SERVER_HOST = _Node.GetStrValue("CM4_SERVER_HOST", Occurs.ONLY_ONE);

        SCREENSHOT_URL = _Node.GetStrValue("SCREENSHOT_WATERMARK_URL", string.Empty, Occurs.NO_MORE_THAN_ONE);

        AUTOMATION_DOMAIN_NAME = _Node.GetStrValue("AUTOMATION_DOMAIN_NAME", Occurs.ONLY_ONE);

        // Default is built from the value read two steps above: AUTOMATION_DOMAIN_NAME "a.b" gives
        // "resource.a.b/files/bundles".
        RESOURCE_DOMAIN_NAME = _Node.GetStrValue("RESOURCE_DOMAIN_NAME", "resource." + AUTOMATION_DOMAIN_NAME + "/files/bundles", Occurs.NO_MORE_THAN_ONE);

        // Null when absent, with no occurrence rule.
        STORE_HOST = _Node.GetStrValue("STORE_HOST", null, null);

        SUPPORT_DOMAIN_NAME = _Node.GetStrValue("SUPPORT_DOMAIN_NAME", Occurs.ONLY_ONE);

        DOWNLOAD_APP_LINK = _Node.GetStrValue("DOWNLOAD_APP_LINK", Occurs.ONLY_ONE);

        HELP_FAQ_TERMS_DOMAIN = _Node.GetStrValue("HELP_FAQ_TERMS_DOMAIN", Occurs.ONLY_ONE);

        // The host of the update check (MenuUpdate).
        UPDATE_DOMAIN_NAME = _Node.GetStrValue("UPDATE_DOMAIN_NAME", "updates.example", Occurs.NO_MORE_THAN_ONE);

        // SUPPORT is optional; without it SUPPORT_EMAIL and SUPPORT_URL stay null.
        var _SupportNode = _Node.SelectSingleElement("SUPPORT");

        if (_SupportNode != null)
        {
            SUPPORT_EMAIL = _SupportNode.GetStrAttr("EMAIL");
            SUPPORT_URL = _SupportNode.GetStrAttr("URL");
        }

        // One URL per STATS_HOSTS/HOST element, taken in document order.
        STATISTIC_HOSTS = _Node.SelectElements("STATS_HOSTS/HOST").Select(_Host => _Host.GetStrAttr("URL")).ToArray();

        AVAIBLE_LOGIN_TYPES = _Node.GetStrValue("AVAIBLE_LOGIN_TYPES", Occurs.ONLY_ONE);

        TUTORIAL_NAME = _Node.GetStrValue("TUTORIAL_NAME", string.Empty);

        GCM_SENDER_ID = _Node.GetStrValue("GCM_SENDER_ID", string.Empty, TARGET == Platform.Android ? Occurs.ONLY_ONE : null);

        SUPPORT_DEFINITION = _Node.GetEnumValue<Definition>("SUPPORT_DEFINITION", Occurs.ONLY_ONE);

        // Defaults differ per flag: VIP, VIDEOOFFERS, DAILYQUESTS and PRO_CATEGORY fall back to
        // false, while LOTTERY, SUPPORT, OFFERWALL, DAILY_BONUS and PROXY fall back to true.
        SUPPORT_VIP = _Node.GetBoolValue("SUPPORT_VIP", false, Occurs.NO_MORE_THAN_ONE);

        SUPPORT_LOTTERY = _Node.GetBoolValue("SUPPORT_LOTTERY", true, Occurs.NO_MORE_THAN_ONE);

        SUPPORT_SUPPORT = _Node.GetBoolValue("SUPPORT_SUPPORT", true, Occurs.NO_MORE_THAN_ONE);

        SUPPORT_OFFERWALL = _Node.GetBoolValue("SUPPORT_OFFERWALL", true, Occurs.NO_MORE_THAN_ONE);

        SUPPORT_VIDEOOFFERS = _Node.GetBoolValue("SUPPORT_VIDEOOFFERS", false, Occurs.NO_MORE_THAN_ONE);

        SUPPORT_DAILY_BONUS = _Node.GetBoolValue("SUPPORT_DAILY_BONUS", true, Occurs.NO_MORE_THAN_ONE);

        SUPPORT_DAILYQUESTS = _Node.GetBoolValue("SUPPORT_DAILYQUESTS", false, Occurs.NO_MORE_THAN_ONE);

        SUPPORT_PRO_CATEGORY = _Node.GetBoolValue("SUPPORT_PRO_CATEGORY", false, Occurs.NO_MORE_THAN_ONE);

        SUPPORT_WORKER = _Node.GetEnumValue<WorkerMode>("SUPPORT_WORKER", WorkerMode.Disable, Occurs.NO_MORE_THAN_ONE);

        WORKER_GOODS_ID = _Node.GetIntValue("WORKER_GOODS_ID", 1, Occurs.NO_MORE_THAN_ONE);

        SUPPORT_PROXY = _Node.GetBoolValue("SUPPORT_PROXY", true, Occurs.NO_MORE_THAN_ONE);

        // Requested with ONLY_ONE, yet the null check keeps the three multiview values at their
        // type defaults (Disable, 0, false) when the node is not returned.
        var _MultiviewNode = _Node.SelectSingleElement("MULTIVIEW", Occurs.ONLY_ONE);

        if (_MultiviewNode != null)
        {
            MULTIVIEW_MODE = _MultiviewNode.GetEnumAttr("MODE", MultiviewMode.Disable, false);

            MULTIVIEW_LEVEL_RESTRICTION = _MultiviewNode.GetIntAttr("LEVEL_RESTRICTION", 15);

            MULTIVIEW_DEFAULT_STATE = _MultiviewNode.GetBoolAttr("DEFAULT_STATE", false);
        }

        SEND_CHIPS_MODE = _Node.GetEnumValue<SendChipsMode>("SEND_CHIPS_MODE", SendChipsMode.SendAndBuy, Occurs.NO_MORE_THAN_ONE);

        // On Android the element may appear at most once; elsewhere no occurrence rule is passed,
        // and 0 is the default.
        NEEDED_TOTAL_MEMORY = _Node.GetLongValue("NEEDED_TOTAL_MEMORY", 0, TARGET == Platform.Android ? Occurs.NO_MORE_THAN_ONE : null);

        // ONLY_ONE is passed only for Android with NEEDED_TOTAL_MEMORY above zero, so this read
        // must follow that one; for example a value of 0 on Android leaves the URL optional with
        // an empty default.
        DOWNLOAD_OLD_VERSION_URL = _Node.GetStrValue("DOWNLOAD_OLD_VERSION_URL", String.Empty, TARGET == Platform.Android && NEEDED_TOTAL_MEMORY > 0 ? Occurs.ONLY_ONE : null);

        // CLIPBOARD gets ONLY_ONE when ExtensionPlatform.IsiOS(TARGET) holds; without the node
        // both clipboard values stay null.
        var _ClipBoardNode = _Node.SelectSingleElement("CLIPBOARD", ExtensionPlatform.IsiOS(TARGET) ? Occurs.ONLY_ONE : null);

        if (_ClipBoardNode != null)
        {
            CLIPBOARD_KEY = _ClipBoardNode.GetStrAttr("KEY");

            CLIPBOARD_GROUP = _ClipBoardNode.GetStrAttr("GROUP");
        }

        BUNDLES = _Node.SelectElements("ASSET_BUNDLES/ASSET_BUNDLE").Select(Bundle.Deserialize).ToList();

        SPLASH_TYPE = Type.GetType(_Node.GetStrValue("SPLASH_TYPE", Occurs.ONLY_ONE));

        REGION_SETTINGS = RegionSettings.Parse(_Node.SelectSingleElement("REGION_SETTINGS"));

        var _UrlSchemeNodes = _Node.SelectElements("URL_SCHEMES/URL_SCHEME");
        // A null result is only logged; the next line then substitutes an empty array so
        // URL_SCHEMES is never null.
        if (_UrlSchemeNodes == null) Print.LogWarning("Cant find URL_SCHEMES/URL_SCHEME nodes");
        URL_SCHEMES = _UrlSchemeNodes != null ? _UrlSchemeNodes.Select(UrlScheme.Parse).ToArray() : new UrlScheme[0];

        var _FacebookNode = _Node.SelectSingleElement("FACEBOOK", Occurs.NO_MORE_THAN_ONE);

        if (_FacebookNode != null)
        {
            FACEBOOK_APP_ID = _FacebookNode.GetStrAttr("APP_ID");

            FACEBOOK_APP_SUFFIX = _FacebookNode.GetStrAttr("APP_SUFFIX", string.Empty);

            FACEBOOK_APP_SECRET = _FacebookNode.GetStrAttr("APP_SECRET", string.Empty);
        }

        var _ItunesNode = _Node.SelectSingleElement("ITUNES", ExtensionPlatform.IsiOS(TARGET) ? Occurs.ONLY_ONE : null);

        if (_ItunesNode != null)
        {
            ITUNES_APP_ID = _ItunesNode.GetStrAttr("APP_ID");
        }

        // Goes through the private helper with the dev check on, so a tester build prefers
        // HOCKEY_APP_DEV and falls back to HOCKEY_APP when that node is absent.
        var _HockeyAppNode = SelectSingleElement(_Node, "HOCKEY_APP", true, Occurs.NO_MORE_THAN_ONE);

        if (_HockeyAppNode != null)
        {
            HOCKEY_APP_ID = _HockeyAppNode.GetStrAttr("APP_ID");
        }

        // This and the following optional nodes share one pattern: at most one occurrence, and
        // their values stay null when the node is absent.
        var _StatisticNode = _Node.SelectSingleElement("STATISTIC", Occurs.NO_MORE_THAN_ONE);

        if (_StatisticNode != null)
        {
            STATISTIC_PPID = _StatisticNode.GetStrAttr("PPID");

            STATISTIC_SECRET_ID = _StatisticNode.GetStrAttr("SECRET_ID");
        }

        var _TapJoyNode = _Node.SelectSingleElement("TAPJOY", Occurs.NO_MORE_THAN_ONE);

        if (_TapJoyNode != null)
        {
            // Unlike the other keys here, a missing SDK_KEY becomes an empty string, not the
            // no-default read.
            TAPJOY_SDK_KEY = _TapJoyNode.GetStrAttr("SDK_KEY", string.Empty);
        }

        var _UnityAdsNode = _Node.SelectSingleElement("UNITY_ADS", Occurs.NO_MORE_THAN_ONE);

        if (_UnityAdsNode != null)
        {
            UNITY_ADS_GAME_ID = _UnityAdsNode.GetStrAttr("GAME_ID", string.Empty);
        }

        var _MobileAppTrackerNode = _Node.SelectSingleElement("MOBILE_APP_TRACKER", Occurs.NO_MORE_THAN_ONE);

        if (_MobileAppTrackerNode != null)
        {
            MAT_ADVERT_ID = _MobileAppTrackerNode.GetStrAttr("ADVERT_ID");

            MAT_APP_SECRET = _MobileAppTrackerNode.GetStrAttr("APP_SECRET");
        }

        var _AppsFlyerNode = _Node.SelectSingleElement("APPSFLYER", Occurs.NO_MORE_THAN_ONE);

        if (_AppsFlyerNode != null)
        {
            APPSFLYER_DEV_KEY = _AppsFlyerNode.GetStrAttr("DEV_KEY");
        }

        var _FlurryNode = _Node.SelectSingleElement("FLURRY", Occurs.NO_MORE_THAN_ONE);

        if (_FlurryNode != null)
        {
            FLURRY_ID = _FlurryNode.GetStrAttr("APP_ID");
        }

        var _AvailableContentProvidersNode = _Node.SelectElements("AVAILABLE_CONTENT_PROVIDERS/CONTENT_PROVIDER");

        if (_AvailableContentProvidersNode != null)
        {
            AVAILABLE_CONTENT_PROVIDERS = _AvailableContentProvidersNode.Select(ContentProvider.Parse).ToArray();
        }

        // CONTENT_PROVIDER stays null when USED_CONTENT_PROVIDER is absent; it is parsed on its
        // own and need not match an entry in AVAILABLE_CONTENT_PROVIDERS.
        var _CurrentContentProviderNode = _Node.SelectSingleElement("USED_CONTENT_PROVIDER", Occurs.NO_MORE_THAN_ONE);

        if (_CurrentContentProviderNode != null)
        {
            CONTENT_PROVIDER = ContentProvider.Parse(_CurrentContentProviderNode);
        }

        INVITE_IMAGE = _Node.GetStrValue("INVITE_IMAGE", null, null);

        var _SharedPreferenceNamesNode = _Node.SelectSingleElement("SHARED_PREFERENCE_NAMES", Occurs.NO_MORE_THAN_ONE);

        // Created before the optional node is checked, so without the node its members keep
        // whatever SharedPreferenceNames sets by default.
        SHARED_PREFERENCE_NAMES = new SharedPreferenceNames();

        if (_SharedPreferenceNamesNode != null)
        {
            SHARED_PREFERENCE_NAMES.GARBETIA = _SharedPreferenceNamesNode.GetStrValue("GARBETIA", (Occurs) null);

            SHARED_PREFERENCE_NAMES.LOGIN = _SharedPreferenceNamesNode.GetStrValue("LOGIN", (Occurs) null);

            SHARED_PREFERENCE_NAMES.MULTIVIEW = _SharedPreferenceNamesNode.GetStrValue("MULTIVIEW", (Occurs) null);

            SHARED_PREFERENCE_NAMES.VIP = _SharedPreferenceNamesNode.GetStrValue("VIP", (Occurs) null);

            SHARED_PREFERENCE_NAMES.VIP_MULTIVIEW = _SharedPreferenceNamesNode.GetStrValue("VIP_MULTIVIEW", (Occurs) null);

            SHARED_PREFERENCE_NAMES.EMPTY = _SharedPreferenceNamesNode.GetStrValue("EMPTY", (Occurs) null);
        }

        // MenuLogin when START_MENU is absent.
        START_MENU = _Node.GetEnumValue<StartMenu>("START_MENU", StartMenu.MenuLogin, Occurs.NO_MORE_THAN_ONE);
    }

    /// <summary>
    /// Label such as "Title 1.2.0 [Android]", combining the bundle ID's title name, VERSION and
    /// TARGET.
    /// </summary>
    public override string ToString()
    {
        return BUNDLE_ID.TitleName + " " + VERSION + " [" + TARGET + "]";
    }

    /// <summary>
    /// Orders projects by an ordinal comparison of ToString, so "T 1.10 [Android]" sorts before "T
    /// 1.9 [Android]"; null sorts before any project (returns 1), and any non-Project argument
    /// returns -1.
    /// </summary>
    public int CompareTo(object _Obj)
    {
        if (_Obj == null) return 1;

        Project _OtherProject = _Obj as Project;
        if (_OtherProject != null)
            return string.Compare(ToString(), _OtherProject.ToString(), StringComparison.Ordinal);

        return -1;
    }

    #region Overrides

    /// <summary>
    /// True when the tester bundle ID derived from BUNDLE_ID.ID equals the running app's bundle
    /// identifier, ignoring case.
    /// </summary>
    private bool IsDeveloperBuild()
    {
        return String.Equals(BundleID.GetTesterBundleID(BUNDLE_ID.ID), HWUtils.getBundleIdentifier(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// With _CheckDevMode set and a tester build, looks for _Name + "_DEV" first and returns it if
    /// found; in every other case it returns the plain _Name element, passing _Occurs to both
    /// lookups.
    /// </summary>
    private XElement SelectSingleElement(XElement _Root, string _Name, bool _CheckDevMode, Occurs _Occurs = null)
    {
        if (_CheckDevMode && IsDeveloperBuild())
        {
            var _DevElement = _Root.SelectSingleElement(_Name + "_DEV", _Occurs);

            if (_DevElement != null)
            {
                return _DevElement;
            }
        }

        return _Root.SelectSingleElement(_Name, _Occurs);
    }

    #endregion
}
