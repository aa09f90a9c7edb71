/*
 * Sends analytics events through AppsFlyerBridge, each tagged with the current account ID. Install
 * and tutorial-complete are reported once, guarded by a PlayerPrefsController flag that defaults
 * to 1 and is set to 0 after sending. Level-up adds a "level" value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quareno
{
    public static class AnalyticsManager
    {
        /// <summary>
        /// Member names are sent verbatim as event names through ToString, so renaming one changes
        /// what is reported.
        /// </summary>
        private enum AnalyticsEvent
        {
            af_createrole,
            af_levelup,
            af_login,
            af_tutorial_complete,
            af_install
        }

        /// <summary>
        /// Includes the account ID, so the tutorial event fires once per account; the install key
        /// is shared by all accounts.
        /// </summary>
        private static string TUTORIAL_COMPLETE_KEY    { get { return Utility.CombineKey("MELLEMEX_TUTORIAL_COMPLETE", Account.instance.ID.ToString()); } }
        private static string INSTALL_KEY              { get { return "MELLEMEX_INSTALL_TRACKED"; } }

        public static void TrackUserCreated()
        {
            Track(AnalyticsEvent.af_createrole);
        }

        public static void TrackLogin()
        {
            Track(AnalyticsEvent.af_login);
        }

        public static void TrackLevelGained(int _Level)
        {
            var eventValues = new Dictionary<string, string>
            {
                { "level", _Level.ToString() }
            };

            AppsFlyerBridge.TrackEvent(Account.instance.ID, AnalyticsEvent.af_levelup.ToString(), eventValues);
        }

        public static void TrackTutorialComplete()
        {
            if (PlayerPrefsController.GetInt(TUTORIAL_COMPLETE_KEY, 1) == 1)
            {
                Track(AnalyticsEvent.af_tutorial_complete);
                PlayerPrefsController.SetInt(TUTORIAL_COMPLETE_KEY, 0);
            }
        }

        public static void TrackInstall()
        {
            if (PlayerPrefsController.GetInt(INSTALL_KEY, 1) == 1)
            {
                Track(AnalyticsEvent.af_install);
                PlayerPrefsController.SetInt(INSTALL_KEY, 0);
            }
        }

        private static void Track(AnalyticsEvent type)
        {
            AppsFlyerBridge.TrackEvent(Account.instance.ID, type.ToString(), null);
        }
    }
}
