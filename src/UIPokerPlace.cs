/*
 * Lays out one poker seat. A config object holds the seat's rects, orientation and indices, and
 * the seat node shows a chair plus a sit or invite button that depends on the session's spectate
 * mode. PlacePositionConfig.CreatePlace creates the node, swaps in itself as the node's config so
 * the node's properties read and write it, then creates the chair. Showing or hiding the chair
 * marks the seat free or taken, refreshes the button and, outside HD, starts a per-frame alpha
 * fade.
 */
using UnityEngine;

public class PlayerPositionConfig
{
    public Rect StakeRect { get; set; }
    public Rect ChipRect { get; set; }
    public Rect CardsRect { get; set; }
    public Rect StakeChipsRect { get; set; }
    /// <summary>
    /// Cards count as right-side only when x is strictly above zero; an x of zero is treated as
    /// left.
    /// </summary>
    public bool IsCardsRightSide { get { return CardsRect.x > 0; } }
    public Vector2 StickerOffset { get; set; }

    public PlayerPositionConfig() { }
}

public class PlacePositionConfig
{
    public Rect ChairRect { get; set; }
    public Rect ButtonRect { get; set; }
    public PlayerViewOrientation Orientation { get; set; }
    public PlayerViewCardsOrientation CardsOrientation { get; set; }
    public int PlaceIndex { get; set; }
    public PlayerPositionConfig PositionConfig { get; set; }
    public Vector2 Position { get; set; }
    public int LocalIndex { get; set; }
    private float PLACE_WIDTH = 120f;
    private float PLACE_HEIGHT = 200f;

    /// <summary>
    /// Offsets Position by half of PLACE_WIDTH and PLACE_HEIGHT (60 and 100), with size taken from
    /// the portrait view's constants; Position (10, 20) gives a rect at (70, 120).
    /// </summary>
    public Rect PlaceRect { get { return new Rect(Position.x + PLACE_WIDTH / 2, Position.y + PLACE_HEIGHT / 2, GUIPlayerViewPortraitPoker.PokerPlaceWidth, GUIPlayerViewPortraitPoker.PokerPlaceHeight); } }

    public PlacePositionConfig()
    {
        PositionConfig = new PlayerPositionConfig();
    }

    /// <summary>
    /// _SeatPlaces maps the local index to the seat number, so _Index must lie within the array.
    /// Config is assigned before CreateChair because the chair reads Config.ChairRect; chair styles
    /// are numbered from LocalIndex + 1.
    /// </summary>
    public UIPokerPlace CreatePlace(UINode _Root, int[] _SeatPlaces, int _Index, Table _Table, bool _ButtonDisabled = false)
    {
        PlaceIndex = _SeatPlaces[_Index];
        
        UIPokerPlace place = UIPokerPlace.Create(_Root, string.Format("poker_place_{0}", _Index), PlaceRect, _Table, _ButtonDisabled);
        place.Config = this;
        place.CreateChair(LocalIndex + 1);
        return place;
    }
}

public class UIPokerPlace : UINode
{
    #region UIPlace: Creators
    public static UIPokerPlace Create(UINode _Node, string _Id, Rect _Rect, Table _Table, bool _ButtonDisabled = false)
    {
        UIPokerPlace place = UITools.CreateObject<UIPokerPlace>(_Node, _Id);
        place.Create(_Rect);
        // A default config lets the properties work at once; CreatePlace later replaces it with
        // its own.
        place.Config = new PlacePositionConfig();
        place.Initialize(_Table, _ButtonDisabled);

        return place;
    }
    #endregion
    #region Members

    public PlacePositionConfig Config { get; set; }

    #endregion

    #region Properties

    public Rect ChairRect { get { return Config.ChairRect; } set { Config.ChairRect = value; } }
    public Rect ButtonRect { get { return Config.ButtonRect; } set { Config.ButtonRect = value; } }
    public PlayerViewOrientation Orientation { get { return Config.Orientation; } set { Config.Orientation = value; } }
    public PlayerViewCardsOrientation CardsOrientation { get { return Config.CardsOrientation; } set { Config.CardsOrientation = value; } }
    public int PlaceIndex { get { return Config.PlaceIndex; } set { Config.PlaceIndex = value; } }
    public PlayerPositionConfig PositionConfig { get { return Config.PositionConfig; } set { Config.PositionConfig = value; } }
    public int LocalIndex { get { return Config.LocalIndex; } set { Config.LocalIndex = value; } }

    #endregion

    #region Fields

    private UINode m_SitButton;
    private UINode m_InviteButton;
    private Table m_Table;
    private UIImage m_Chair;
    private bool m_Taken = false;
    private AnimState m_AnimState = AnimState.Stopped;
    private bool m_ButtonDisabled = false;
    private float ANIM_TIME = 0.5f;
    private float m_Alpha = 1f;
    #endregion
    /// <summary>
    /// Alpha moves by DeltaTime / ANIM_TIME each frame, so a full fade takes 0.5 seconds of table
    /// time, about 30 frames at a 1/60 s delta. The alpha applied is the value from before this
    /// frame's step, and the end value is clamped to exactly 0 or 1 before stopping.
    /// </summary>
    private void Update()
    {
        if (m_AnimState != AnimState.Stopped)
        {
            m_Chair.SetAlpha(m_Alpha);
            switch (m_AnimState)
            {
                case AnimState.Show:
                    m_Alpha += m_Table.TimeProvider.DeltaTime / ANIM_TIME;
                    if (m_Alpha >= 1f)
                    {
                        m_AnimState = AnimState.Stopped;
                        m_Chair.SetAlpha(1f);
                        m_Alpha = 1f;
                    }
                    break;
                case AnimState.Hide:
                    m_Alpha -= m_Table.TimeProvider.DeltaTime / ANIM_TIME;
                    if (m_Alpha <= 0f)
                    {
                        m_AnimState = AnimState.Stopped;
                        m_Chair.SetAlpha(0f);
                        m_Alpha = 0f;
                    }
                    break;
            }
        }
    }

    #region Chair Methods

    /// <summary>
    /// Builds the style name chair_&lt;index&gt;&lt;suffix&gt;. A final desk gives _final,
    /// otherwise a VIP or pro table gives _vip, otherwise there is no suffix, as also with null
    /// info. Example: chair 3 at a pro table uses chair_3_vip.
    /// </summary>
    public static UIStyle GetChairStyle(PokerTableInfo _TableInfo, int _ChairIndex)
    {
        string strValue = string.Empty;
        if (_TableInfo != null)
        {
            if ( _TableInfo.IsFinalDesk )
            {
                strValue = "_final";
            }
            else if ( _TableInfo.IsVip || _TableInfo.IsPro)
            {
                strValue = "_vip";
            }
        }
        return UIRender.GetStyle( string.Format("chair_{0}{1}", _ChairIndex, strValue) );
    }

    public void CreateChair(int _ChairIndex)
    {
        m_Chair = UIImage.Create(this, "Chair_" + _ChairIndex, Config.ChairRect, GetChairStyle(m_Table.Session.Table as PokerTableInfo, _ChairIndex), false);
    }

    public void ShowChair()
    {
        m_Taken = false;

        ShowButton();

        // On HD the fade is skipped and the chair's alpha is left unchanged.
        if (!AppConfig.IS_HD)
        {
            m_AnimState = AnimState.Show;
        }
    }

    public void HideChair()
    {
        m_Taken = true;

        HideButton();

        if (!AppConfig.IS_HD)
        {
            m_AnimState = AnimState.Hide;
        }
    }

    #endregion

    #region UINode

    protected override void DoDestroy()
    {
        base.DoDestroy();

        if (m_Table.IsNotNULL() && m_Table.Session != null)
        {
            m_Table.Session.SpectateChanged -= Session_SpectateChanged;
        }
    }

    #endregion

    #region Private Helpers

    private void Initialize(Table _Table, bool _ButtonDisabled)
    {
        m_Table = _Table;
        // Subscribing needs a non-null session; DoDestroy removes this handler when table and
        // session exist.
        m_Table.Session.SpectateChanged += Session_SpectateChanged;
        
        m_ButtonDisabled = _ButtonDisabled;
    }

    private bool IsTutorial()
    {
        return m_Table is PokerTutorial;
    }

    private void ShowButton()
    {
        // && binds tighter than ||, so a tournament blocks the button only when its game was in
        // process, while a taken seat or a disabled button blocks it in every case.
        if (m_Taken || m_Table.Session.IsTournament && m_Table.Session.GameWasInProcess || m_ButtonDisabled)
        {
            return;
        }

        // Hiding both buttons first leaves at most the one chosen below active.
        HideButton();

        if (m_Table.Session.Spectate)
        {
            // The sit button is built once and reactivated on later calls: an image at ButtonRect
            // plus an unstyled button covering the whole place as its click area.
            if (m_SitButton.IsNULL())
            {
                UIStyle buttonStyle = UIRender.GetStyle("player_sit_button");
                m_SitButton = UINode.Create(this, "sit_button_root", new Rect(0, 0, GUIPlayerViewPortraitPoker.PokerPlaceWidth, GUIPlayerViewPortraitPoker.PokerPlaceHeight), false);
                UIImage.Create(m_SitButton, "SitButton", Config.ButtonRect, buttonStyle, false);
                UIButton.Create(m_SitButton, "SitButton", new Rect(0, 0, GUIPlayerViewPortraitPoker.PokerPlaceWidth, GUIPlayerViewPortraitPoker.PokerPlaceHeight), string.Empty, UIStyle.none, () =>
                {
                    if (m_Table is PokerTutorial)
                    {
                        return;
                    }

                    // Config.PlaceIndex is read at click time, so it reflects the seat number set
                    // by CreatePlace.
                    Join(m_Table.Session.Table, Config.PlaceIndex);
                }, null);
                }
                else
                {
                    m_SitButton.gameObject.SetActive(true);
                }

                // In a tutorial the sit button is kept hidden, overriding the activation above.
                m_SitButton.gameObject.SetActive(!IsTutorial());
            }
            else if (m_Table.CanInvite)
            {
                if (m_InviteButton.IsNULL())
                {
                    UIStyle buttonStyle = UIRender.GetStyle("player_invite_button");
                    m_InviteButton = UINode.Create(this, "invite_button_root", new Rect(0, 0, GUIPlayerViewPortraitPoker.PokerPlaceWidth, GUIPlayerViewPortraitPoker.PokerPlaceHeight), false);
                    UIImage.Create(m_InviteButton, "InviteButton", Config.ButtonRect, buttonStyle, false);
                    UIButton.Create(m_InviteButton, "InviteButton", new Rect(0, 0, GUIPlayerViewPortraitPoker.PokerPlaceWidth, GUIPlayerViewPortraitPoker.PokerPlaceHeight), string.Empty, UIStyle.none, () =>
                    {
                        UIDialogTableInvite.Instantiate(m_Table);
                    }, null);
                }
                else
                {
                    m_InviteButton.gameObject.SetActive(true);
                }
            }
        }

        private void HideButton()
        {
            if (m_InviteButton.IsNotNULL())
            {
                m_InviteButton.gameObject.SetActive(false);
            }

            if (m_SitButton.IsNotNULL())
            {
                m_SitButton.gameObject.SetActive(false);
            }
        }

        private void Join(TableInfo _Join, int _PlaceId, bool _ChipsDialog = true)
        {
            TableManager.Instance.Play(_Join, _PlaceId, null, null, _ChipsDialog);
        }

        /// <summary>
        /// Reapplies the current taken state so the button matches the new spectate mode; a free
        /// seat also gets the show fade outside HD.
        /// </summary>
        private void Session_SpectateChanged(bool _Spectate)
        {
            if (!m_Taken)
            {
                ShowChair();
            }
            else
            {
                HideChair();
            }
        }
        #endregion

        private enum AnimState
        {
            Stopped,
            Hide,
            Show
        }
    }
