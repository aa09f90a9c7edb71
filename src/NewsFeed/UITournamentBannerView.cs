using UnityEngine;

namespace NewsFeed
{
    /// <summary>
    /// The news-feed banner of a tournament schedule: a framed tile with the tournament's icon, an
    /// info button opening the item's tooltip, and the content the item builds for its state. The
    /// item's state is checked every frame and the banner is built again when the shown tournament
    /// or state changes.
    /// </summary>
    public class UITournamentBannerView<TInfo, TSelf> : UINode
        where TInfo : TournamentInfo
        where TSelf : UITournamentBannerView<TInfo, TSelf>
    {
        #region Constants
        protected const float ICON_SIZE = 96f;
        protected const float INFO_BUTTON_SIZE = 48f;
        protected const float PADDING = 16f;
        #endregion

        #region Fields
        private TournamentsBannerItem<TInfo, TSelf> m_Item;
        private TInfo m_ShownTournament;
        private TournamentBannerState m_ShownState;
        private UINode m_View;
        #endregion

        #region Properties
        public TournamentsBannerItem<TInfo, TSelf> Item
        {
            get { return m_Item; }
        }

        /// <summary>
        /// The node the item's content is built in.
        /// </summary>
        public UINode View
        {
            get { return m_View; }
        }
        #endregion

        #region Static methods
        public static TSelf Create(UINode _Group, string _ID, Rect _Rect, TournamentsBannerItem<TInfo, TSelf> _Item)
        {
            TSelf view = CreateObject<TSelf>(_Group, _ID);
            view.Create(_Rect, _Item);
            return view;
        }
        #endregion

        #region Protected methods
        protected virtual void Create(Rect _Rect, TournamentsBannerItem<TInfo, TSelf> _Item)
        {
            base.Create(_Rect);

            m_Item = _Item;
            Rebuild();
        }

        /// <summary>
        /// Builds the banner for the item's current tournament and state.
        /// </summary>
        protected virtual void Rebuild()
        {
            if (m_View.IsNotNULL())
            {
                m_View.Remove();
            }

            m_ShownTournament = m_Item.Tournament;
            m_ShownState = m_Item.State;

            m_View = UINode.Create(this, "view", RectInLCS);
            UIImage.Create(m_View, "background", m_View.RectInLCS, UIRender.GetStyle("news_feed_tournaments_banner_bg"));

            UINode content = UINode.Create(m_View, "content", m_View.RectInLCS);
            m_Item.CreateContentView(content);

            TInfo tournament = m_ShownTournament;
            if (tournament == null)
            {
                return;
            }

            UIStyle icon = m_Item.GetIconStyle(tournament);
            if (icon != null)
            {
                Rect iconRect = new Rect(PADDING, PADDING, ICON_SIZE, ICON_SIZE);
                // Icons fetched over the network go through the web image; atlas icons are plain.
                if (icon.StateNormal != null && icon.StateNormal.SpriteRequest != null)
                    UIWebImage.Create(m_View, "icon", iconRect, icon, false);
                else
                    UIImage.Create(m_View, "icon", iconRect, icon);
            }

            Rect infoRect = new Rect(m_View.RectInLCS.width - INFO_BUTTON_SIZE - PADDING, PADDING, INFO_BUTTON_SIZE, INFO_BUTTON_SIZE);
            UIButton.Create(m_View, "info_button", infoRect, string.Empty, UIRender.GetStyle("news_feed_tournaments_info_button"), () =>
            {
                if (m_Item.Tournament != null)
                {
                    m_Item.CreateTooltip(this, infoRect, m_Item.Tournament);
                }
            });
        }
        #endregion

        #region Private methods
        private void Update()
        {
            if (m_Item == null)
            {
                return;
            }

            m_Item.UpdateCurrentState();
            if (m_Item.Tournament != m_ShownTournament || m_Item.State != m_ShownState)
            {
                Rebuild();
            }
        }
        #endregion
    }
}
