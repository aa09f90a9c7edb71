/*
 * Sends app launch, purchase and custom events to the AppsFlyer SDK. Init must run first: it
 * creates the callback singleton, passes the Android ID, the optional GCM project number, the app
 * ID and the key, tracks the launch, and then sets a static flag. Until that flag is set, Purchase
 * and TrackEvent return without sending anything. Both set the user ID as the customer ID just
 * before each event.
 */
using System.Collections.Generic;

public static class AppsFlyerBridge {
    public static void Init(string _AppsFlyerKey, string _AppID, string _GoogleProjectNumber) {
        // Later calls return here, so setup and the launch event run only once.
        if (m_Inited) return;

        PluginUtility.CreateSinglton<AppsFlyerTrackerCallbacks>();

        AppsFlyer.setAndroidIdData(HWUtils.getAndroidId());
        if (!string.IsNullOrEmpty(_GoogleProjectNumber))
            AppsFlyer.setGCMProjectNumber(_GoogleProjectNumber);
        AppsFlyer.setAppID(_AppID);
        AppsFlyer.setAppsFlyerKey(_AppsFlyerKey);
        AppsFlyer.trackAppLaunch();
        m_Inited = true;
    }

    public static void Purchase(ulong _UserID, string _TransactionProductID, double _RealAmount) {
        if (!m_Inited) return;

        Dictionary<string, string> values = new Dictionary<string, string>(){
            {AFInAppEvents.CONTENT_ID, _TransactionProductID},
            {AFInAppEvents.REVENUE, (_RealAmount * 0.7).ToString()}, //Only 70% of the revenue is counted.
            {AFInAppEvents.CURRENCY, "USD"},
            {"af_quantity", "1"}
        };

        AppsFlyer.setCustomerUserID(_UserID.ToString());
        AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, values);
    }

    public static void TrackEvent(ulong _UserID, string _EventName, Dictionary<string, string> _Values = null)
    {
        if (!m_Inited) return;

        _Values = _Values ?? new Dictionary<string, string>();
        AppsFlyer.setCustomerUserID(_UserID.ToString());
        AppsFlyer.trackRichEvent(_EventName, _Values);
    }

    public static void SetDeviceToken(byte[] _Token) {
    }

    static bool m_Inited = false;
}
