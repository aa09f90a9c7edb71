/*
 * Active MTT banner view that holds two stacked play buttons, a normal one for registered players
 * and a REGISTER one otherwise, and shows only one of them. Create subscribes to
 * TournamentManager's MTTStatusUpdated after the base build, and DoDestroy unsubscribes.
 * CreateButton applies the current MTTData status once, so the matching button shows before any
 * event arrives.
 */
using System;
using UnityEngine;

namespace NewsFeed
{
    public class UIMTTActiveTournamentBannerView : UIActiveTournamentBannerView
    {
        UINode m_RegisteredButtonContainer;
        UINode m_NotRegisteredButtonContainer;

        /// <summary>
        /// The static factory adds the component under _Parent and then runs the instance Create on
        /// it.
        /// </summary>
        public static UIMTTActiveTournamentBannerView Create(UINode _Parent, string _ID, Rect _Rect, string _Title
            , string _Description, Action<UINode, Rect> _Content, TournamentInfo _Tournament, Action _PlayAction)
        {
            UIMTTActiveTournamentBannerView l_Banner = UITools.CreateObject<UIMTTActiveTournamentBannerView>(_Parent, _ID);

            l_Banner.Create(_Rect, _Title, _Description, _Content, _Tournament, _PlayAction);

            return l_Banner;
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();
            // Unsubscribing keeps the manager's event from calling into a destroyed view.
            TournamentManager.Instance.MTTStatusUpdated -= UpdateMTTStatus;
        }

        protected override void Create(Rect _Rect, string _Title, string _Description, Action<UINode, Rect> _Content, TournamentInfo _Tournament, Action _PlayAction)
        {
            base.Create(_Rect, _Title, _Description, _Content, _Tournament, _PlayAction);
            TournamentManager.Instance.MTTStatusUpdated += UpdateMTTStatus;
        }

        protected override void CreateButton(UINode _Group, Rect _Rect, Action _PlayAction, string _Text)
        {
            // Both containers get the same rect, so the two buttons overlap exactly and visibility
            // decides which one the player sees.
            m_RegisteredButtonContainer = UINode.Create(_Group, "registered", _Rect);
            m_NotRegisteredButtonContainer = UINode.Create(_Group, "not_registered", _Rect);

            base.CreateButton(m_RegisteredButtonContainer, m_RegisteredButtonContainer.RectInLCS, _PlayAction, _Text);
            // Both buttons run the same play action; only the label differs.
            base.CreateButton(m_NotRegisteredButtonContainer, m_RegisteredButtonContainer.RectInLCS, _PlayAction, Language.Get("REGISTER"));

            MTTData l_Data = TournamentManager.Instance.MTTData;
            // When MTTData is null, no status is applied here and the buttons stay as created
            // until the first MTTStatusUpdated event.
            if (null != l_Data)
            {
                UpdateMTTStatus(l_Data.Status, l_Data.CategoryID);
            }
        }

        protected override string GetAboveTimerText()
        {
            return Language.Get("TOURNAMENTS_MTT_START_SOON");
        }

        void UpdateMTTStatus(MTTStatus _Status, string _CategoryID)
        {
            // Guards against the status event arriving before CreateButton has built the
            // containers or after they are gone.
            if (m_RegisteredButtonContainer.IsNotNULL() && m_NotRegisteredButtonContainer.IsNotNULL())
            {
                // Any status other than REGISTERED shows the REGISTER button, and _CategoryID is
                // not used.
                bool l_Registered = _Status == MTTStatus.REGISTERED;
                m_RegisteredButtonContainer.gameObject.SetActive(l_Registered);
                m_NotRegisteredButtonContainer.gameObject.SetActive(!l_Registered);
            }
        }
    }
}
