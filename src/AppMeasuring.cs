/*
 * Sends analytics events, session starts and purchases to up to three tracking back ends, each
 * switched off by its own RemoteConfig flag. The account ID is attached wherever the tracker call
 * takes one. LogAchievement only passes on achieved achievements whose ID has a name in a fixed
 * table. It stores a per-account flag through PlayerPrefsController, so a later call for the same
 * achievement and account sends nothing, and then routes the name through LogEvent like any other
 * event. The third tracker is reached only when SocialManager.Instance implements
 * ISocialMobileTracker.
 */
using System.Collections.Generic;

using UnityEngine;

public static class AppMeasuring
{
    /// <summary>
    /// Maps achievement IDs to the event names sent for them. An unlisted ID produces no event at
    /// all: ID 44 sends "hand_1", while ID 46 sends nothing.
    /// </summary>
    private static readonly Dictionary<ulong, string> LOG_ACHIEVEMENTS = new Dictionary<ulong, string>
    {
        { 1, "achievement_1"},
        { 2, "achievement_2"},
        { 5, "achievement_5"},
        { 44, "hand_1"},
        { 45, "hand_3"},
        { 47, "hand_2"},
        { 177, "Spin_1"},
        { 178, "Spin_200"},
        { 278, "Round_1"},
        { 279, "Round_200"},
        { 283, "Round_5"},
        { 329, "omaha_hand_1"},
        { 330, "omaha_hand_10"},
        { 331, "omaha_hand_20"},
        // all others don't have specific naming
    };

    public static void LogAchievement(Achievement _Achievement)
    {
        // Only achieved achievements can produce an event, so calls made while progress is still
        // partial do nothing.
        if(!_Achievement.Achieved)
            return;

        // Achievements
        string achievementFlurry;
        // TryGetValue leaves the name null for unlisted IDs, and the empty check below turns that
        // into a no-op.
        LOG_ACHIEVEMENTS.TryGetValue(_Achievement.ID, out achievementFlurry);
        if(!string.IsNullOrEmpty(achievementFlurry))
        {
            // The key combines achievement and account IDs, so achievement 44 for account 1001
            // gives "LOG_ACHIEVEMENT_44_1001", and another account on the same device still gets
            // its own event.
            string flagKey = string.Format("LOG_ACHIEVEMENT_{0}_{1}", _Achievement.ID, Account.instance.ID);
            if(!PlayerPrefsController.GetBool(flagKey))
            {
                // The flag is set before LogEvent runs, so a failure inside LogEvent does not lead
                // to a resend on a later call.
                PlayerPrefsController.SetBool(flagKey, true);
                LogEvent(achievementFlurry);
            }
        }
    }

    public static void LogEvent(string _EventName)
    {
        // This is logged before any flag check, so the line appears even when all three trackers
        // are disabled.
        Print.Log(string.Format("[AppMeasuring] LogEvent {0}", _EventName));

        if(!RemoteConfig.MATDisabled)
            MobileAppTracker.action(Account.instance.ID, _EventName);

        if(!RemoteConfig.AppsFlyerDisabled)
            AppsFlyerBridge.TrackEvent(Account.instance.ID, _EventName);

        if(!RemoteConfig.FBAddsTrackingDisabled)
        {
            // The cast yields null when the social manager does not implement
            // ISocialMobileTracker, and this tracker is then skipped without any message.
            ISocialMobileTracker socialMobileTracker = SocialManager.Instance as ISocialMobileTracker;
            if(socialMobileTracker != null)
                socialMobileTracker.LogEvent(_EventName, new Dictionary<string, object>());
        }
    }

    public static void MeasureSession()
    {
        // Only MobileAppTracker is told about session activation; the other two back ends get
        // nothing here.
        if(!RemoteConfig.MATDisabled)
            MobileAppTracker.didBecomeActive();
    }

    /// <summary>
    /// Each back end gets different data. MobileAppTracker receives the whole Purchase,
    /// AppsFlyerBridge gets only its productId, and neither is given _Currency.
    /// </summary>
    public static void Purchase(Purchase _Purchase, double _RealAmount, string _Currency)
    {
        if(!RemoteConfig.MATDisabled)
            MobileAppTracker.purchase(Account.instance.ID, _Purchase, _RealAmount);

        if(!RemoteConfig.AppsFlyerDisabled)
            AppsFlyerBridge.Purchase(Account.instance.ID, _Purchase.productId, _RealAmount);

        if(!RemoteConfig.FBAddsTrackingDisabled)
        {
            ISocialMobileTracker socialMobileTracker = SocialManager.Instance as ISocialMobileTracker;
            // This tracker is the only one given the currency, and it receives no product
            // information.
            if(socialMobileTracker != null)
                socialMobileTracker.LogPurchase(_RealAmount, _Currency);
        }
    }
}
