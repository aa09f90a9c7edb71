using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

#region Serialize classes.
[Serializable]
public class LanguagesInfo : ScriptableObject
{
    public bool UseSystemLanguagePerDefault = true;
    public string DefaultLangCode = "EN";
    public List<string> SheetTitles = new List<string>();
    public List<string> LanguageCodes = new List<string>();
    public List<string> LanguageNames = new List<string>();

    public Dictionary<string, string> CodeToName
    {
        get
        {
            // Pairs code i with name i, so both lists must be the same length; otherwise this
            // returns null.
            if (LanguageCodes.Count != LanguageNames.Count)
                return null;
            var map = new Dictionary<string, string>();
            for (int i = 0; i < LanguageCodes.Count; ++i)
                map[LanguageCodes[i]] = LanguageNames[i];
            return map;
        }
    }
};
#endregion // Serialize classes.

/// <summary>
/// Allow to translate the game in many languages.
/// </summary>
public class Language : MonoBehaviour
{
    private const string LOCALIZATION_KEY = "M2H_lastLanguage";
    private const string ASSET_INFO_NAME = "Languages/LanguagesInfo";

    static Language instance;

    static readonly List<string> RTL_LANGUAGE_CODES = new List<string> {"ar", "he"};


    #region static members.

    /// <summary>
    /// LanguageInfo descriptor.
    /// Represent informations about Languages.
    /// </summary>
    static LanguagesInfo m_Info;

    /// <summary>
    /// Key => SheetTitle
    /// Value => list of key value pair.
    /// Current Language managers.
    /// </summary>
    static Dictionary<string, Dictionary<string, object>> m_CurrentEntrySheets = null;
    static Dictionary<string, string> m_CodeToName = new Dictionary<string, string>();
    #endregion // vars.

    #region props.
    /// <summary>
    /// Default property determine the language on the first time boot.
    /// </summary>
    public static string Default
    {
        get
        {
            // Uses the device language only if it is available in this build and not disabled
            // remotely. Otherwise it uses the configured code, lowercased to match entries in All.
            if (m_Info.UseSystemLanguagePerDefault)
            {
                /// by default we use the System Language.
                string language = HWUtils.getCurrentLanguage().ToLower();
                if (All.Contains(language + string.Empty) && IsSupportLanguage(language))
                    return language;
            }
            return m_Info.DefaultLangCode.ToLowerInvariant();
        }
    }

    /// <summary>
    /// Current available langauge name mapped to tag.
    /// </summary>
    public static string Current { get; private set; }

    /// <summary>
    /// Current language internal descriptor.
    /// </summary>
    public static Languages.Descriptor CurrentDescriptor { get; private set; }

    /// <summary>
    /// Show language Keys instead of Values.
    /// </summary>
    public static bool ShowLanguageKeys { get; set; }

    /// <summary>
    /// Show how long key texts in demo level.
    /// </summary>
    public static bool ShowLongTexts { get; set; }

    /// <summary>
    /// State if current language should be read right to left. (Arabic, Hebrew Support).
    /// </summary>
    public static bool IsRTL { get; private set; }

    /// <summary>
    /// List available languages.
    /// </summary>
    public static List<string> All { get; private set; }

    #endregion
    void Start()
    {
        // Paired with the removal in OnDestroy so remote updates stop once this component is gone.
        RemoteConfig.OnUpdateConfig += UpdateRemoteConfig;
    }
    
    void OnDestroy()
    {
        RemoteConfig.OnUpdateConfig -= UpdateRemoteConfig;
    }
    /// <summary>
    /// Load language preferences when the game starts.
    /// </summary>
    static Language()
    {
        // Outside play mode nothing is loaded and All stays null. A saved language wins only while
        // it is still listed and supported. The fallback switch passes true, so it is not saved
        // over the player's choice.
        if (Application.isPlaying)
        {
            PluginUtility.CreateSinglton<Language>();
            m_Info = LoadInfoFile();
            m_CodeToName = m_Info.CodeToName;
            if (m_CodeToName == null)
                Print.LogError("Cant load languages file");
            LoadAvailableLanguages();
            // Lowercased because every entry in All is lowercase.
            var language = PlayerPrefsController.GetString(LOCALIZATION_KEY, string.Empty).ToLower();
            if (!string.IsNullOrEmpty(language) &&
                All.Contains(language) && IsSupportLanguage(language))
            {
                SwitchLanguage(language, false);
            }
            else
            {
                SwitchLanguage(Default, true);
            }
        }
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Parse language file and fill members otherwise.
    /// </summary>
    /// <param name="_Language">language file name.</param>
    public static Dictionary<string, object> LoadLanguageFile(string _Language, string _SheetTitle)
    {
        TextAsset textAsset = LoadAsset(_Language, _SheetTitle);
        if (textAsset == null)
            return null;

        try
        {
            // parse language asset
            return MiniJSON.Deserialize(textAsset.text) as Dictionary<string, object>;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        return null;
    }

    /// <summary>
    /// Verify language existence and switch it.
    /// It has no effect if current language is selected.
    /// </summary>
    /// <param name="_Language">language to switch on.</param>
    public static bool SwitchLanguage(string _Language, bool _SwitchToDefault = false)
    {
        // Returns false for any code not in All. Only when no language is loaded yet does it fall
        // back to the first available one, and it still returns false.
        if ((All.Contains(_Language + string.Empty)))
        {
            DoSwitch(_Language, _SwitchToDefault);
        }
        else
        {
            Print.LogError("Could not switch from language " + Current + " to " + _Language);
            if (string.IsNullOrEmpty(Current))
            {
                if (All.Count > 0)
                {
                    DoSwitch(All[0], _SwitchToDefault);
                    Print.LogError("Switched to " + Current + " instead");
                }
                else
                {
                    Print.LogError("Please verify that you have the file: Resources/Languages/" + _Language + string.Empty);
                }
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Get a language name by it's initials.
    /// </summary>
    /// <param name="_Code"></param>
    /// <returns></returns>
    public static string GetLocalizedName(string _Code)
    {
        return !m_CodeToName.ContainsKey(_Code) ? "UNKNOWN" : m_CodeToName[_Code];
    }

    /// <summary>
    /// Get translation by key in Default Sheet (first)
    /// </summary>
    /// <param name="_Key">key</param>
    /// <param name="_Verbose">show verbose</param>
    /// <param name="_Default">Fall back string</param>
    /// <returns></returns>
    public static string Get(string _Key, bool _Verbose = false, string _Default = null)
    {
        // SheetTitles must hold at least one title; the first one is the default sheet.
        return Get(_Key, m_Info.SheetTitles[0], _Verbose, _Default);
    }

    /// <summary>
    /// Get translation by key in Specefic Sheet.
    /// </summary>
    /// <param name="_Key">key</param>
    /// <param name="_SheetTitle">sheet title</param>
    /// <param name="_Verbose">show verbose</param>
    /// <param name="_Default">Fall back string</param>
    /// <returns></returns>
    public static string Get(string _Key, string _SheetTitle, bool _Verbose = false, string _Default = null)
    {
        // Debug switches are checked first, so ShowLongTexts overrides ShowLanguageKeys, and both
        // skip every lookup.
        if (ShowLongTexts)
            return "Ave Caesar Morituri te Salutant, by Jean-Léon Gérôme (1859), "
                +  "depicting gladiators greeting Vitellius. "
                +  "\"Ave, Imperator, morituri te salutant\" (\"Hail, Emperor, those who are "
                +  "about to die salute you\") is a well-known Latin phrase quoted in Suetonius, "
                +  "De Vita Caesarum (\"The Life of the Caesars\", or \"The Twelve Caesars\").";

        if (ShowLanguageKeys)
            return _Key;

        if (_Key == null)
        {
            // Setting _Verbose to true suppresses these error logs; a non-null _Default replaces
            // the marker string returned.
            if (!_Verbose)
                Print.LogError("The key is null!");
            return _Default ?? "KEY IS NULL";
        }
        if (_SheetTitle == null)
        {
            if (!_Verbose)
                Print.LogError("The sheetTitle is null!");
            return _Default ?? "SHEET IS NULL";
        }
        if (m_CurrentEntrySheets == null || !m_CurrentEntrySheets.ContainsKey(_SheetTitle))
        {
            if (!_Verbose)
            {
                if (m_CurrentEntrySheets == null)
                    Print.LogError("I don't have any sheets!");
                else
                    Print.LogError("The sheet with title \"" + _SheetTitle + "\" does not exist!");
            }
            return _Default ?? "MISSING SHEET:" + _SheetTitle;
        }
        if (m_CurrentEntrySheets[_SheetTitle] == null || !m_CurrentEntrySheets[_SheetTitle].ContainsKey(_Key))
        {
            if (!_Verbose)
                Print.LogError("MISSING LANG:" + _Key);
            return _Default ?? "MISSING LANG:" + _Key;
        }
        // The entry must be a JSON string; any other type fails this cast.
        return (string)m_CurrentEntrySheets[_SheetTitle][_Key];
    }

    /// <summary>
    /// Use .NET string.Format in Current language.
    /// </summary>
    /// <param name="_Key">key of token value pair.</param>
    /// <param name="_Args">arguments to use with string.Format</param>
    /// <returns></returns>
    public static string Format(string _Key, params object[] _Args)
    {
        return Utility.StringFormat(Get(_Key), _Args);
    }

    /// <summary>
    /// Use a numeric value to format a antry.
    /// </summary>
    /// <param name="_Key"></param>
    /// <param name="_Amount"></param>
    /// <returns></returns>
    public static string Numeric(string _Key, int _Amount)
    {
        // Picks a plural form. For key "coin" and category c, it looks up "coin_c" in the first
        // sheet, else plain "coin". The amount is passed to the format as argument 0.
        var category = CurrentDescriptor.IdentifyNumericCategory(_Amount);
        var extendedKeyName = string.Format("{0}_{1}", _Key, category);
        if (m_CurrentEntrySheets[m_Info.SheetTitles[0]] != null && m_CurrentEntrySheets[m_Info.SheetTitles[0]].ContainsKey(extendedKeyName))
            return Format(extendedKeyName, _Amount);
        return Format(_Key, _Amount);
    }
    #region Static methods.

    /// <summary>
    /// Load language info resource.
    /// </summary>
    static LanguagesInfo LoadInfoFile()
    {
        return ResourceManager.Load<LanguagesInfo>(ASSET_INFO_NAME, true);
    }

    /// <summary>
    /// After config update check support of current language.
    /// </summary>
    static void UpdateRemoteConfig()
    {
        // Does nothing until Awake has set the instance. A language newly disabled remotely is
        // replaced by Default without saving it, and the app restarts.
        if (instance == null) return;
        if (!IsSupportLanguage(Current))
        {
            SwitchLanguage(Default, true);
            GameManager.instance.RestartApp();
        }
    }

    /// <summary>
    /// Load languages that available for current build.
    /// </summary>
    static void LoadAvailableLanguages()
    {
        All = new List<string>();
        // With no codes or no sheets, All stays empty, and SwitchLanguage then logs the
        // missing-file error.
        if (m_Info.LanguageCodes == null || m_Info.LanguageCodes.Count <= 0 || m_Info.SheetTitles == null || m_Info.SheetTitles.Count <= 0)
        {
            Print.Log("No languages available");
            return;
        }
        foreach (Languages.Descriptor _Item in Languages.Descriptor.GetAll())
        {
            if (!IsSupportLanguage(_Item.Name))
                continue;
            // Keeps only descriptors that are both listed in the info asset and enabled; the order
            // follows Descriptor.GetAll.
            if (m_Info.LanguageCodes.Contains(_Item.Name))
            {
                All.Add((_Item.Name + string.Empty).ToLowerInvariant());
            }
        }

        Print.Log("Available languages: " + string.Join("\n", All.ToArray()));
    }

    static bool IsSupportLanguage(string _Code)
    {
        // With no remote list every language is allowed, and the Korean check below is skipped
        // too.
        if (RemoteConfig.UnsupportedLanguages == null)
            return true;
        // Korean is disabled on OS versions starting with "2.3".
        if (_Code == "ko" && HWUtils.getOSVersion().StartsWith("2.3"))
            return false;
        // Case-insensitive; supported only when no entry in the remote list matches.
        return RemoteConfig.UnsupportedLanguages.FirstOrDefault(_Language => string.Compare(_Code, _Language, StringComparison.OrdinalIgnoreCase) == 0) == null;
    }

    /// <summary>
    /// Switch language.
    /// </summary>
    /// <param name="_Language">language file.</param>
    static void DoSwitch(string _Language, bool _SwitchToDefault)
    {
        _Language = _Language.ToLower();

        // save.
        if (!_SwitchToDefault)        
        PlayerPrefsController.SetString(LOCALIZATION_KEY, _Language);

        // Set members.
        Current = _Language;
        // Exact match, so the code must already be lowercase, as ensured above.
        IsRTL = RTL_LANGUAGE_CODES.Contains(_Language);

        // Load text language files.
        m_CurrentEntrySheets = new Dictionary<string, Dictionary<string, object>>();
        // Every sheet gets an entry; a sheet whose asset is missing or fails to parse is stored as
        // null.
        foreach (var _SheetTitle in m_Info.SheetTitles)
            m_CurrentEntrySheets[_SheetTitle] = LoadLanguageFile(_Language, _SheetTitle);
        // Matched by exact name against the lowercased code; null when nothing matches.
        CurrentDescriptor = Languages.Descriptor.GetAll().FirstOrDefault(_Descriptor => _Descriptor.Name == _Language);
        Print.Log("Switch language: " + _Language);
    }

    /// <summary>
    /// Load Asset by languge and sheetTitle..
    /// </summary>
    /// <param name="_Language"></param>
    /// <param name="_SheetTitle"></param>
    /// <returns></returns>
    static TextAsset LoadAsset(string _Language, string _SheetTitle)
    {
        // Sheet "Main" with language "EN" loads "Languages/Main/en". The sheet title keeps its
        // case.
        return ResourceManager.Load<TextAsset>(string.Format("Languages/{0}/{1}", _SheetTitle, _Language.ToLower()), true);
    }

    #endregion // static methods.
}
