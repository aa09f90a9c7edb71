using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

using Network;
using Network.Packets;


public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public static bool IsClosing { get; private set; }
    public static bool IsFirstLaunch { get; private set; }

    private const float FORCE_RELOGIN_TIMEOUT = 15 * 60;
    private const float CLEAN_MEMORY_DURATION = 10 * 60;
    private bool m_Started = false;
    private DateTime m_FocusLoseTime = DateTime.UtcNow;

    private static string FirstLaunchKey
    {
        get { return string.Format("FIRST_APP_LAUNCH_{0}", SystemInfo.deviceUniqueIdentifier); }
    }

    private static string TrackSuccessKey
    {
        get { return string.Format("POKER_DOWNLOAD_TRACKED_KEY_{0}", SystemInfo.deviceUniqueIdentifier); }
    }

    private void Awake()
    {
        if (instance == this)
        {
            Print.Log("[GameManager] Awake: instance == this already.");
            return;
        }
        else if (instance != null)
        {
            Print.LogError("[GameManager] Creating GameManager for the second time!");
            DestroyImmediate(gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        HWUtils.MemoryWarning += HWUtils_MemoryWarning;

        if (!string.IsNullOrEmpty(AppConfig.HOCKEY_APP_ID))
        {
            HockeyAppWrapper.Init(AppConfig.HOCKEY_APP_ID, Account.LastUID.ToString(), HWUtils.getUDIDList(Account.instance.Magic));
        }

        // check device memory
        if (!string.IsNullOrEmpty(RemoteConfig.OldVersionUrl) && (AppConfig.IS_MEMORY_TRIM_NEEDED || !AppConfig.IS_GPU_SUPPORTED))
        {
            Print.LogError(string.Format("[GameManager] Device memory test: {0} needed: {1}, gpu: {2}", HWUtils.GetTotalRAM(), AppConfig.NEEDED_TOTAL_MEMORY, SystemInfo.graphicsDeviceName));

            if (HWUtils.GetTotalRAM() < AppConfig.NEEDED_TOTAL_MEMORY || !AppConfig.IS_GPU_SUPPORTED)
            {
                StopApp();
                HWUtils.ShowLinkifyDialog(
                    Language.Get("ERROR", false),
                    Language.Format("LOW_MEMORY_DIALOG_TEXT", AppConfig.LOCALIZED_TITLE_NAME, RemoteConfig.OldVersionUrl),
                    Language.Get("GENERAL_OK", false),
                    () =>
                    {
                        Print.LogError("[GameManager] App quit");
                        Application.Quit();
                    });

                return;
            }
        }
        
        CheckAndClearImageCache();

        GraphicSettings.Init();
        SystemSleepTimeout.Reset();

        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = true;
        CheckFirstRun();

        HWUtils.SetupApplicationMenu();

        if (!string.IsNullOrEmpty(AppConfig.TAPJOY_SDK_KEY))
        {
            TapjoyWrapper.instance.Init(AppConfig.TAPJOY_SDK_KEY);
        }

        if (!RemoteConfig.MATDisabled && !string.IsNullOrEmpty(AppConfig.MAT_ADVERT_ID) && !string.IsNullOrEmpty(AppConfig.MAT_APP_SECRET))
        {
            MobileAppTracker.init(AppConfig.MAT_ADVERT_ID, AppConfig.MAT_APP_SECRET, false);
            EventSink.ReturnedFromBackground += AppMeasuring.MeasureSession;
        }

        if (!RemoteConfig.AppsFlyerDisabled && !string.IsNullOrEmpty(AppConfig.APPSFLYER_DEV_KEY))
        {
            AppsFlyerBridge.Init(AppConfig.APPSFLYER_DEV_KEY, AppConfig.BUNDLE_ID, AppConfig.GOOGLE_PROJECT_NUMBER);
        }

        RequestPokerTracked();

        InvokeRepeating("CleanMemory", CLEAN_MEMORY_DURATION, CLEAN_MEMORY_DURATION);

        BundleManager.Init();

        Print.Log("[GameManager] Device model: " + SystemInfo.deviceModel);
        Print.Log("[GameManager] Device OS: " + HWUtils.getOSVersion());
        Print.Log("[GameManager] Device language: " + HWUtils.getCurrentLanguage());
        Print.Log("[GameManager] Version:" + string.Format("{0} ({1})", Application.version, AppConfig.BUILD_TIME));

        StartCoroutine(SendFrameCountCoroutine());
    }

    private void OnDestroy()
    {
        if (instance != this)
            return;

        instance = null;
        EventSink.ReturnedFromBackground -= AppMeasuring.MeasureSession;
        HWUtils.MemoryWarning -= HWUtils_MemoryWarning;
    }

    private void OnApplicationQuit()
    {
        IsClosing = true;

        if (!string.IsNullOrEmpty(AppConfig.HOCKEY_APP_ID))
        {
            HockeyAppWrapper.Uninit();
        }
    }

    public static void ApplicationQuit()
    {
        Application.Quit();
    }

    private void Init()
    {
        StatisticManager.LogApplicationLaunched();

        UICamera.instance.Init();
        UIRender.Instance.Init();

        AtlasManager.instance.Init();
        ResourceManager.instance.Init();
        if (MultiviewManager.Instance.IsNotNULL())
        {
            MultiviewManager.Instance.Init();
        }
        ScreenshotManager.Instance.Init();
        NotificationManager.instance.Init();
        FriendOnlineManager.Instance.Init();

        ProcessLauchURL();

        SocialManager.CreateInstance(WebPlatform.FACEBOOK);

        if (MultiviewManager.Instance.IsNotNULL())
        {
            if (AppConfig.START_MENU == Project.StartMenu.MenuUpdate)
            {
                MenuUpdate.Instantiate();
            }
            else
            {
                MenuLogin.Instantiate(true, false);
            }
        }

        HttpManager.InitUI();
    }

    private void Start()
    {
        Init();
        m_Started = true;
    }

    private void OnApplicationPause(bool _Pause)
    {
        Print.Log("[GameManager] OnApplicationPause " + _Pause + " " + m_Started);

        if (!m_Started)
            return;

        if (!_Pause)
        {
            OnUnpaused();
        }
        else
        {
            OnPaused();
        }
    }

    public void SwitchVipSkin(bool _ConfirmDialog = true)
    {
        if (!VipManager.instance.VipEnabled)
            return;

        if (!_ConfirmDialog)
        {
            VipManager.instance.VipSkinEnabled = !VipManager.instance.VipSkinEnabled;
            return;
        }

        UIDialogText.Instantiate("change_vip_skin_dialog", Language.Get("CONFIRM_VIP_SKIN_TITLE", false), VipManager.instance.VipSkinEnabled ? Language.Get("CONFIRM_VIP_SKIN_OFF_BODY", false) : Language.Get("CONFIRM_VIP_SKIN_ON_BODY", false),
            new UIContentButton[]
            {
                new UIContentButton()
                {
                    Text = Language.Get("DIALOG_QUIT_NO", false),
                },
                new UIContentButton()
                {
                    Text = Language.Get("DIALOG_QUIT_YES", false),
                    Delegate = () =>
                    {
                        VipManager.instance.VipSkinEnabled = !VipManager.instance.VipSkinEnabled;
                    },
                    Type = UIContentButton.ButtonType.Positive
                }
            });
    }

    public void RateMe(bool _OpenOutside)
    {
        // Native dialog
        if (RemoteConfig.RateUsType == RateUsType.Native || RemoteConfig.RateUsType == RateUsType.NativeWithPrompt)
        {
            if (HWUtils.canShowNativeReviewDialog())
            {
                StatisticManager.LogRateMe(1);
                HWUtils.showNativeReviewDialog();
                return;
            }
        }

        // Fallback to store
        if (PaymentManager.Instance != null && !string.IsNullOrEmpty(PaymentManager.Instance.RateMeLink) && PaymentManager.Instance.IsStoreInstalled)
        {
            StatisticManager.LogRateMe(1);
            SocialManager.Instance.OpenUrl(PaymentManager.Instance.RateMeLink, _OpenOutside);
        }
    }

    public void DrawRateMeDialog(System.Action _OK, System.Action _Cancel, System.Action _Later)
    {
        bool canShowFallbackDialog = ((PaymentManager.Instance != null) && !string.IsNullOrEmpty(PaymentManager.Instance.RateMeLink) && PaymentManager.Instance.IsStoreInstalled);
        bool showFallbackDialog = false;
        bool showNativeDialog = false;

        switch (RemoteConfig.RateUsType)
        {
            case RateUsType.Default:
                showFallbackDialog = canShowFallbackDialog;
                break;

            case RateUsType.Native:
                showNativeDialog = HWUtils.canShowNativeReviewDialog();
                showFallbackDialog = !showNativeDialog && canShowFallbackDialog;
                break;

            case RateUsType.NativeWithPrompt:
                showFallbackDialog = HWUtils.canShowNativeReviewDialog() || canShowFallbackDialog;
                break;
        }

        if (showNativeDialog)
        {
            RateMe(true);
            if (null != _OK)
                _OK();
        }
        else if (showFallbackDialog)
        {
            bool buttonPressed = false;
            const string popupId = "UIDialogRateMe";

            UIDialogModal dlgModal = UIDialogText.Instantiate(popupId,
                Language.Get("DIALOG_RATEME_TITLE", false),
                Language.Get("DIALOG_RATEME_MESSAGE", false),
                new UIContentButton[] {
                    new UIContentButton()
                    {
                        Text = Language.Get("DIALOG_RATEME_BUTTON_CANCEL", false),
                        Delegate = () =>
                        {
                            StatisticManager.LogRateMe(0);
                            buttonPressed = true;
                            if (null != _Cancel)
                            {
                                _Cancel();
                            }
                        },
                    },
                    new UIContentButton()
                    {
                        Text = Language.Get("DIALOG_RATEME_BUTTON_OK", false),
                        Delegate = () =>
                        {
                            buttonPressed = true;
                            RateMe(true);
                            if (null != _OK)
                                _OK();
                        }
                    }
                },
                true,
                UIPriority.Dialog,
                UIDialog.BehaviourType.HideIfInvisible,
                false);
            dlgModal.Return = dlgModal.Return + new System.Action(() =>
            {
                if (buttonPressed == false)
                {
                    StatisticManager.LogRateMe(2);
                    if (null != _Later)
                    {
                        _Later();
                    }
                }
            });
        }
    }

    public void CreateAvatarPhoto()
    {
        var contentButtons = new List<UIContentButton>()
        {
            new UIContentButton()
            {
                Text = Language.Get("PROFILE_DIALOG_SELECT_CATEGORY_BUTTON_DEFAULT", false),
                Delegate = UIDialogAvatar.Instantiate
            }
        };

        var promptTypes = new Dictionary<PhotoPicker.PromptType, string>()
        {
            { PhotoPicker.PromptType.Camera, Language.Get("PROFILE_DIALOG_SELECT_CATEGORY_BUTTON_TAKE_PHOTO", false) },
            { PhotoPicker.PromptType.Gallery, Language.Get("PROFILE_DIALOG_SELECT_CATEGORY_BUTTON_CHOOSE_PHOTO", false) },
        };

        foreach (var kvPair in promptTypes)
        {
            var promptType = kvPair.Key;

            if (PhotoPicker.supportPromtType(promptType) == false)
                continue;

            contentButtons.Add(new UIContentButton()
            {
                Text = kvPair.Value,
                Delegate = () =>
                {
                    UIProcessing.Instantiate();
                    PhotoPicker.promptPhoto(promptType, "avatar", AppConfig.UPLOAD_AVATAR_SIZE, AppConfig.UPLOAD_AVATAR_SIZE, true,
                    _Path =>
                    {
                        Print.Log("[GameManager] Photo choosed: " + _Path);
                        UIProcessing.DestroyInstance();

						UpdateAvatar(File.ReadAllBytes(_Path));
                    },
                    _Error =>
                    {
                        Print.LogError("[GameManager] Photo cancelled: " + _Error);
                        UIProcessing.DestroyInstance();

						if (!string.IsNullOrEmpty(_Error))
						{
							UIDialogText.Instantiate("ERROR", Language.Get("ERROR"), Language.Get("CANNOT_LOAD_FILE"));
							StatisticManager.LogErrorMessage("CANNOT_LOAD_FILE");
						}
					},
                    AppConfig.URL_SCHEMES != null && AppConfig.URL_SCHEMES.Any() ? AppConfig.URL_SCHEMES[0].Scheme : string.Empty);
                }
            });
        }

        UIDialogText.Instantiate("avatar_dialog", Language.Get("PROFILE_DIALOG_SELECT_CATEGORY_TITLE", false), string.Empty, contentButtons.ToArray());
    }

    public void CreateConnector()
    {
        Utility.CreateObject<Connector>(null, "Connector");
    }

    public void UpdateLocation()
    {
        UIProcessing.Instantiate(Language.Get("PROFILE_UPDATE_LOCATION_PROCESS",false));

        LocationManager.GetLocation(SendLocation, () =>
        {
            UIProcessing.DestroyInstance();
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_UNABLE_DETERMINE_DEVICE_LOCATION"));
            StatisticManager.LogErrorMessage("ERROR_UNABLE_DETERMINE_DEVICE_LOCATION");
        }
        );
    }

	public void UpdateAvatar(string _URL)
	{
		HttpManager.GET("update avatar from social network", _URL, (HttpManager.Request _Request) => 
		{
			if (string.IsNullOrEmpty(_Request.Error) && ImageUtility.IsValid(_Request.Bytes))
			{
				UpdateAvatar(_Request.Bytes);
			}
		}, true, false);
	}

	/// <summary>
	/// Обновляет аватар пользователя из байтового массива
	/// </summary>
	/// <param name="_Avatar"></param>
    public void UpdateAvatar(byte[] _Avatar)
    {
		if (_Avatar != null)
		{
            StartCoroutine(UploadAvatarToServer(_Avatar));
		}
    }

    /// <summary>
    ///     Check if player have enough coins for action
    /// </summary>
    /// <param name="_Value">Amount of coins in transaction</param>
    /// <param name="_Action">Action to check</param>
    /// <param name="_Title">Not enough coins dialog title</param>
    /// <param name="_Close">Additional on close action</param>
    /// <returns>Evaluation result</returns>
    public bool IsEnoughCoins(double _Value, System.Action _Action, string _Title = "NOT_ENOUGH_COINS_TITLE", System.Action _Close = null)
    {
        bool ok = Account.instance.Info.Gold >= _Value;

        if (!ok)
        {
            StatisticManager.LogNotEnoughDialog();

            UIDialogStoreItem.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get(_Title, false),
                                          new UIContentButton(){
                                                Text = Language.Get("BUY_MORE_COINS", false),
                                                Type = UIContentButton.ButtonType.Positive,
                                                Delegate = () => {
                                                    if (_Action != null)
                                                        _Action();
                                                }
                                          },
                                          new UIContentButton(){
                                                Text = Language.Get("STORE_MENU_TITLE", false),
                                                Delegate = () => {
                                                    if (_Action != null)
                                                        _Action();
                                                    StatisticManager.LogUIButtonClick("not_enough_dialog_store_button");

                                                    MenuStore.Instantiate(UIStore.PageType.Coins, StoreItem.SelectItemByAmount((long)(_Value - Account.instance.Info.Gold)));
                                                }
                                          },
                                          StoreItem.SelectItemByAmount((long)(_Value - Account.instance.Info.Gold)),
                                          StoreItem.ItemType.COINS,
                                          (long)_Value,
                                          true,
                                          _Close);
        }

        return ok;
    }

    /// <summary>
    ///     Check if player have enough chips for action
    /// </summary>
    /// <param name="_Value">Amount of chips in transaction</param>
    /// <param name="_Action">Action to check</param>
    /// <param name="_Title">Not enough chips dialog title</param>
    /// <param name="_Close">Additional on close action</param>
    /// <returns>Evaluation result</returns>
    public bool IsEnoughChips(double _Value, System.Action _Action, string _Title = "NOT_ENOUGH_CHIPS_TITLE", System.Action _Close = null)
    {
        bool ok = Account.instance.Info.RealAmount >= _Value;

        if (!ok)
        {
            StatisticManager.LogNotEnoughDialog();

            UIDialogStoreItem.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get(_Title, false),
                                          new UIContentButton(){
                                                Text = Language.Get("ERROR_NOT_ENOUGH_CHIPS_BUTTON", false),
                                                Type = UIContentButton.ButtonType.Positive,
                                                Delegate = () => {
                                                    if (_Action != null)
                                                        _Action();
                                                }
                                          },
                                          new UIContentButton(){
                                                Text = Language.Get("STORE_MENU_TITLE", false),
                                                Delegate = () => {
                                                    if (_Action != null)
                                                        _Action();
                                                    StatisticManager.LogUIButtonClick("not_enough_dialog_store_button");

                                                    MenuStore.Instantiate(UIStore.PageType.Chips, StoreItem.SelectItemByAmount((long)(_Value - Account.instance.Info.RealAmount)));
                                                }
                                          },
                                          StoreItem.SelectItemByAmount((long)(_Value - Account.instance.Info.RealAmount)),
                                          StoreItem.ItemType.CHIPS,
                                          (long)_Value,
                                          true,
                                          _Close);
        }

        return ok;
    }

    public static bool CheckMemoryAvailable(long _MemoryNeccessary, string _MemoryDialogTitle = "LOW_MEMORY_TITLE", string _MemoryDialogMessage = "LOW_MEMORY_MESSAGE", bool _ShowAlert = true)
    {
#if UNITY_ANDROID
        long availMemory = HWUtils.GetAvailableMemory();
        bool isLowMemoryDetected = HWUtils.GetLowMemoryFlag();

        // memory check
        if (isLowMemoryDetected && _MemoryNeccessary > availMemory)
        {
            // not enough memory
            Print.LogWarning("[GameManager] Not enough memory at:" + System.Environment.NewLine + Utility.StackTraceToString()
                + System.Environment.NewLine + "Requested size: " + Utility.FormatMemSizeString(_MemoryNeccessary / 1024) + " is more then free memory: " + availMemory);

            if (_ShowAlert)
            {
                UIDialogText.Instantiate("low_memory_error", Language.Get(_MemoryDialogTitle), Language.Get(_MemoryDialogMessage));
            }

            return false;
        }
#endif

        //  have enough memory
        // or we are on device w/o low memory notifications
        return true;
    }

    public void RestartApp()
    {
        UIRuntimeAtlas.DefragmentateAtlases();
        MenuLogin.Instantiate(true, false);
    }

    public void SendDeviceTrackInfo()
    {
        StartCoroutine(SendFirstLoginInfo());
    }

    private void HWUtils_MemoryWarning()
    {
        Print.Log("[GameManager] Memory warning detected");

        StartCoroutine(HWUtils_MemoryWarning_Coroutine());
    }

    private IEnumerator HWUtils_MemoryWarning_Coroutine()
    {
        yield return null;
        Print.Log("[GameManager] Start memory warning coroutine");
        UIRuntimeAtlas.DefragmentateAtlases(false);
        yield return StartCoroutine(CleanMemory());
    }

    private IEnumerator SendFrameCountCoroutine()
    {
        float waitTime = 60 * 5;
        yield return new WaitForSeconds(waitTime);

        string url = string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "ads.{0}/stub/poker_fps_counter.php?count={1}&{2}",
            AppConfig.AUTOMATION_DOMAIN_NAME,
            Time.frameCount,
            Utility.GetRequestParams(false)
        );

        HttpManager.GET("Frame count", url, null, false, true);
    }

    private void StopApp()
    {
        var utils = (MonoBehaviour[])FindObjectsOfType(typeof(MonoBehaviour));

        for (var i = utils.Length - 1; i >= 0; i--)
        {
            var o = utils[i];

            if (o != null && o.transform.parent == null && o != this)
                DestroyImmediate(o.gameObject);
        }
    }

    private IEnumerator CleanMemory()
    {
        yield return Resources.UnloadUnusedAssets();
        GC.Collect();
        Print.Log("[GameManager] Clean all memory");
    }

    private void OnReturnFocus()
    {
        ProcessLauchURL();
    }

    private void OnLostFocus()
    {

    }

    private void OnPaused()
    {
        Print.Log("[GameManager] Pause");

        m_FocusLoseTime = DateTime.UtcNow;

        StatisticManager.LogGamePaused();
        OnLostFocus();
    }

    private void OnUnpaused()
    {
        Print.Log(string.Format("[GameManager] Unpause: dt = {0}, account status = {1}, connected = {2}", (float)DateTime.UtcNow.Subtract(m_FocusLoseTime).TotalSeconds, Account.instance.Status, GameClient.instance.IsConnected));

        // force relogin after FORCE_RELOGIN_TIMEOUT seconds since focus lose is account is initialized
        if ((float)DateTime.UtcNow.Subtract(m_FocusLoseTime).TotalSeconds > FORCE_RELOGIN_TIMEOUT
            && Account.instance.Status != AccountStatus.Disconnect)
        {
            MenuLogin.Instantiate(true, false);
        }

        OnReturnFocus();

        EventSink.InvokeReturnedFromBackground();

        StatisticManager.LogGameUnpaused();
    }

    private void ProcessLauchURL()
    {
        var launchURL = HWUtils.getAppLaunchUrl();

		// Если нет ссылки, тогда и обрабатывать нечего
		if (string.IsNullOrEmpty(launchURL))
		{
			return;
		}

        HWUtils.clearAppLaunchUrl();

        UrlTools.HttpValueCollection nvc;
        try
        {
            nvc = new Uri(launchURL).GetValues();
        }
        catch (Exception)
        {
            nvc = new UrlTools.HttpValueCollection();
        }

        if (nvc["cmd"] == "server")
        {
            var currentServer = GameClient.instance.EndPoint;
            var newHost = nvc["host"];

            if (string.IsNullOrEmpty(newHost))
                newHost = currentServer.Host;

            int newPort;
            if (!int.TryParse(nvc["port"], out newPort))
                newPort = currentServer.Port;

            GameClient.instance.SetLaunchServerInfo(new DnsEndPoint(newHost, newPort), nvc["clean"] == "1");
            GameClient.instance.ChangeServer(string.Empty, true, false);
        }
        else if (nvc["cmd"] == "cm") // custom CM
        {
            var newHost = nvc["host"];
            var newPort = nvc["port"];

            if (!string.IsNullOrEmpty(newHost))
            {
                if (!string.IsNullOrEmpty(newPort)) {
                    newHost = newHost+":"+newPort;
                }

                GameClient.instance.ChangeCustomCM(newHost);
            }
        }
        else if (nvc["cmd"] == "playnow" || nvc["cmd"] == "sharelogin")
        {
            Account.instance.TryToUseSharedLoginData();
            StartCoroutine(DelayOneFrame(() =>
            {
                if (Account.instance != null && Account.instance.Status != AccountStatus.Disconnect && GameClient.instance.IsConnected)
                {
                    MenuLogin.Instantiate(true, false);
                }
            }));
        }

        {
            // Преобразуем схему ссылки в формат pil
            int indexOfSchemeDelimeter = launchURL.IndexOf("://", StringComparison.Ordinal);
            if (indexOfSchemeDelimeter > 0)
            {
                launchURL = "pil" + launchURL.Substring(indexOfSchemeDelimeter);
            }

            // добавляем DelayOneFrame так как обработка ссылки должна начнаться после логина
            // используем RemoteNotificationManager для сохранения обработки ссылки если лог в игру еще не произошел
            StartCoroutine(DelayOneFrame(() =>
            {
                var remoteDict = new Dictionary<string, object>();
                remoteDict["url"] = launchURL;
                RemoteNotificationManager.AddEvent(new RemoteNotificationManager.EventDescr
                {
                    eventData = remoteDict,
                    fromOnline = false,
                    ignoreOnline = false,
                });
            }));
        }        
    }

    private void RequestPokerTracked()
    {
        if (PlayerPrefsController.GetInt(TrackSuccessKey, 0) != 1)
        {
            var url = string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "ads.{0}/ad/?c=installed&format=json&{1}",
                AppConfig.AUTOMATION_DOMAIN_NAME,
                Utility.GetRequestParams()
            );

            HttpManager.GET("poker track system", url, (HttpManager.Request _Request) =>
            {
                if (_Request.IsDone && string.IsNullOrEmpty(_Request.Error))
                {
                    PlayerPrefsController.SetInt(TrackSuccessKey, 1);
                    Print.Log("[GameManager] Poker - sended");
                }
            }, false, true);
        }
    }

    private void CheckFirstRun()
    {
        IsFirstLaunch = PlayerPrefsController.GetInt(FirstLaunchKey, 1) == 1;
        HWUtils.SetupApplicationWindow(IsFirstLaunch);

        if (!IsFirstLaunch)
            return;

        SendDeviceTrackInfo();
        Print.Log("[GameManager] CheckFirstLoginData");
        PlayerPrefsController.SetInt(FirstLaunchKey, 0);
    }

    private IEnumerator SendFirstLoginInfo()
    {
        do
        {
            yield return null;
        }
        while (PaymentManager.Instance == null || !PaymentManager.Instance.IsSupported.HasValue);

        Print.LogError("[GameManager] Start gathering device info");

        var form = new Dictionary<string, string>();

        form.Add("system_app", HWUtils.isSystemApp() ? "1" : "0");

        using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
        {
            form.Add("system_codename", version.GetStatic<string>("CODENAME"));
            form.Add("system_name", version.GetStatic<string>("RELEASE"));
        }

        using (var build = new AndroidJavaClass("android.os.Build"))
        {
            form.Add("serial", build.GetStatic<string>("SERIAL"));
            form.Add("model", build.GetStatic<string>("MODEL"));
            form.Add("brand", build.GetStatic<string>("BRAND"));
            form.Add("device", build.GetStatic<string>("DEVICE"));
            form.Add("product", build.GetStatic<string>("PRODUCT"));
            form.Add("manufacture", build.GetStatic<string>("MANUFACTURER"));
        }

        form.Add("android_id", HWUtils.getAndroidId());
        form.Add("telephony_id", HWUtils.getTelephonyId());
        form.Add("open_udid", HWUtils.getOpenUDID());
        form.Add("gp_installed", HWUtils.isGooglePlayInstalled() ? "1" : "0");
        form.Add("gp_billing", PaymentManager.Instance.IsSupported.Value ? "1" : "0");
        form.Add("version", HWUtils.GetBundleVersionCode().ToString());

        var url = string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "ads.{0}/ad/?c=track&{1}&vendor=",
            AppConfig.AUTOMATION_DOMAIN_NAME,
            Utility.GetRequestParams()
        );

        foreach (var pair in form)
        {
            url += "&" + pair.Key + "=" + pair.Value;
        }

        Print.Log("[GameManager] Device info sending: \"" + url + "\"");

        HttpManager.GET("Device info", url, (HttpManager.Request www) =>
        {
            if (!www.IsDone || !string.IsNullOrEmpty(www.Error) || www.Text != "OK")
            {
                var deviceInfoUrl = string.Format("http://ads.{0}/ad/?c=track&{1}&vendor=",
                    AppConfig.AUTOMATION_DOMAIN_NAME,
                    Utility.GetRequestParams()
                );

                foreach (var pair in form)
                {
                    deviceInfoUrl += "&" + pair.Key + "=" + pair.Value;
                }

                Print.Log("[GameManager] Device info sending: \"" + deviceInfoUrl + "\"");

                HttpManager.GET("Device info", deviceInfoUrl, null, false, false);
            }
        }, false, true);
    }

    private void SendLocation(float _Latitude, float _Longitude)
    {
        Account.instance.Info.IsLocate = true;
        GameClient.instance.Send(new SetLocation(_Latitude, _Longitude,
            UIProcessing.DestroyInstance,
            (a) =>
            {
                UIProcessing.DestroyInstance();

                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_SET_LOCATION"));
                StatisticManager.LogErrorMessage("ERROR_PACKET_SET_LOCATION");
            },
            UIProcessing.DestroyInstance));
    }

    private IEnumerator UploadAvatarToServer(byte[] _Avatar)
    {
        UIProcessing.Instantiate(Language.Get("PROFILE_UPLOADING_AVATAR_PROCESS", false));

        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (!GameClient.instance.IsConnected);

        var path = new StringBuilder(string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/set_avatar.php", AppConfig.AUTOMATION_DOMAIN_NAME));
        path.Append("?");
        path.Append("loginType=" + ((int)Account.instance.LoginType));
        path.Append("&userId=" + Account.instance.ID);
        path.Append("&token=" + Account.instance.AuthToken);
        path.Append("&hd=" + 1);
        path.Append("&raw=" + 1);
        path.Append("&mac=" + HWUtils.getMacAddr());
        path.Append("&time=" + System.DateTime.Now.Ticks);

        HttpManager.POST("save avatar to server",
            path.ToString(),
            _Avatar,
            new Dictionary<string, string>()
            {
                { "Content-Type", "image/png" }
            },
            (HttpManager.Request _Request) =>
            {
                if (!string.IsNullOrEmpty(_Request.Error))
                {
                    UIProcessing.DestroyInstance();
                    NativeDialogController.ShowAlert("Error sending image", Language.Get("ERROR_PACKET_SAVE_AVATAR", false), "Ok");
                }
                else
                {
                    GameClient.instance.Send(new SaveAvatar(
                        () =>
                        {
                            Print.Log("[GameManager] Upload success");
                            UIProcessing.DestroyInstance();
                        },
                        (_Error) =>
                        {
                            Print.LogError("[GameManager] Upload failed: " + _Error);
                            NativeDialogController.ShowAlert("Error sending image", Language.Get("ERROR_PACKET_SAVE_AVATAR", false), "Ok");
                            UIProcessing.DestroyInstance();
                        },
                        UIProcessing.DestroyInstance));
                }
            },
            false,
            false);
    }

    void CheckAndClearImageCache()
    {
        string bundleVersion = Application.version;
        string cachedVersion = PlayerPrefsController.GetString("LAST_BUNDLE_VERSION", String.Empty);
        if (cachedVersion == bundleVersion)
            return;
        
        PlayerPrefsController.SetString("LAST_BUNDLE_VERSION", bundleVersion);
        ResourceManager.EraseCache();
    }

    private IEnumerator DelayOneFrame(System.Action _Action)
    {
        yield return null;

        if (_Action != null)
        {
            _Action();
        }
    }
}
