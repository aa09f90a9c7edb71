/*
 * Draws a compact player card: a square avatar on the left and a stack of text rows on the right,
 * one row for each entry in a flag-to-style map. CreateWithProps turns a flag set into that map
 * plus an online flag and hands them to a caller-supplied CrtDelegate. Create stores the player,
 * map, padding and date getter, builds the avatar through the overridable CrtUIPlayerAvatar, and
 * then builds the rows. Each frame, Update asks Changed whether any shown value differs from its
 * cached copy and, if so, rebuilds every row. The cached fields are written only while rows are
 * built, so Changed and CreatePlayerProperty must cover the same properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerProfileLiteBase : UINode
{
    /// <summary>
    /// These constants equal the non-HD style names that CreateWithProps passes to
    /// UIRender.GetStyle as literals. The HD names add an "_hd" suffix.
    /// </summary>
    public const string DEFAULT_NAME_STYLE = "lite_profile_name";
    public const string DEFAULT_MONEY_STYLE = "lite_profile_money";
    public const string DEFAULT_COIN_STYLE = "lite_profile_coins";
    public const string DEFAULT_LEVEL_STYLE = "lite_profile_level";
    public const string DEFAULT_STATUS_STYLE = "lite_profile_status";
    public const string DEFAULT_ID_STYLE = "lite_profile_id";
    public const string DEFAULT_LOCATION_STYLE = "lite_profile_location";
    public const string DEFAULT_LAST_THREAD_MESSAGE_STYLE = "lite_profile_last_message";
    /// <summary>
    /// May be null. Changed then reports no change, and a rebuild only clears the old rows.
    /// </summary>
    private PlayerInfo m_Player;
    /// <summary>
    /// Rows are drawn in the enumeration order of this map, and each key yields at most one row.
    /// </summary>
    private Dictionary<PlayerInfo.PropertyFlag, UIStyle> m_Props;
    /// <summary>
    /// Union of the map's keys. CreatePlayerProperty only ever ORs into it and never clears it. It
    /// starts as None, so Changed compares nothing before the first build.
    /// </summary>
    private PlayerInfo.PropertyFlag m_PropsFlag;
    /// <summary>
    /// From here down to m_LastLogin, these fields hold the values last drawn. Changed compares
    /// them with the player's live values.
    /// </summary>
    private string m_Nick;
    private double m_Amount;
    private double m_Gold;
    private int m_Level;
    private PlayerInfo.State m_State;
    private ulong m_Id;
    private string m_Location;
    /// <summary>
    /// Left inset inside every row. Each label starts at this x, and its width is reduced by the
    /// same amount.
    /// </summary>
    private float m_Padding;
    private DateTime m_LastLogin;
    /// <summary>
    /// Starts at ulong.MaxValue so it differs from any table ID until the status row is first
    /// built.
    /// </summary>
    private ulong m_TableID = ulong.MaxValue;
    /// <summary>
    /// Last value returned by m_GetLastMessageDate. It stays default when no getter is given.
    /// </summary>
    private DateTime m_LastMessageDate;
    /// <summary>
    /// Container for all rows. It is removed and recreated on every rebuild, so row nodes are never
    /// reused.
    /// </summary>
    private UINode m_Property;
    protected UINode m_AvatarNode;
    /// <summary>
    /// Optional. When it is null, the last-message row is drawn empty and never causes a rebuild.
    /// </summary>
    protected Func<DateTime> m_GetLastMessageDate;

    public PlayerInfo Player => m_Player;

    /// <summary>
    /// True when any shown property differs from the cached value, so Update rebuilds the rows only
    /// then. Properties that are not shown are never compared.
    /// </summary>
    private bool Changed
    {
        get
        {
            if (m_Player == null)
            {
                return false;
            }
            if ((m_PropsFlag & PlayerInfo.PropertyFlag.Nick) != PlayerInfo.PropertyFlag.None && m_Nick != m_Player.Nick)
            {
                return true;
            }
            if ((m_PropsFlag & PlayerInfo.PropertyFlag.Amount) != PlayerInfo.PropertyFlag.None && m_Amount != m_Player.Amount)
            {
                return true;
            }
            if ((m_PropsFlag & PlayerInfo.PropertyFlag.Coins) != PlayerInfo.PropertyFlag.None && m_Gold != m_Player.Gold)
            {
                return true;
            }
            if ((m_PropsFlag & PlayerInfo.PropertyFlag.Level) != PlayerInfo.PropertyFlag.None && m_Level != m_Player.Level)
            {
                return true;
            }
            if ((m_PropsFlag & PlayerInfo.PropertyFlag.Id) != PlayerInfo.PropertyFlag.None && m_Id != m_Player.ID)
            {
                return true;
            }
            if ((m_PropsFlag & PlayerInfo.PropertyFlag.Location) != PlayerInfo.PropertyFlag.None && m_Location != m_Player.Location)
            {
                return true;
            }
            // The status text and colour depend on the state, the table and the last login, so a
            // change in any of the three redraws the row.
            if ((m_PropsFlag & PlayerInfo.PropertyFlag.Status) != PlayerInfo.PropertyFlag.None && (m_LastLogin != m_Player.LastLogin || m_State != m_Player.GetState() || m_TableID != m_Player.InGameTableID))
            {
                return true;
            }
            // Calls the getter every frame; the row is compared only when a getter was given.
            if ((m_PropsFlag & PlayerInfo.PropertyFlag.LastMessageDate) != PlayerInfo.PropertyFlag.None && m_GetLastMessageDate != null && m_LastMessageDate != m_GetLastMessageDate())
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Maps each set flag to its style, picking the HD variant when AppConfig.IS_HD. Online is not
    /// a row; it only goes to the avatar.
    /// </summary>
    protected static UIPlayerProfileLiteBase CreateWithProps(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, PlayerInfo.PropertyFlag _PropFlags, CrtDelegate _Crt, float _Padding = 0, Func<DateTime> _GetLastMessageDate = default(Func<DateTime>))
    {
        // Flags missing from this map get no row and no change tracking. Each flag is checked
        // separately, so a mask with several bits set yields several entries.
        Dictionary<PlayerInfo.PropertyFlag, UIStyle> propertyStyles = new Dictionary<PlayerInfo.PropertyFlag, UIStyle>();
        if ((_PropFlags & PlayerInfo.PropertyFlag.Nick) != PlayerInfo.PropertyFlag.None)
        {
            propertyStyles.Add(PlayerInfo.PropertyFlag.Nick, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_name_hd") : UIRender.GetStyle("lite_profile_name"));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Amount) != PlayerInfo.PropertyFlag.None)
        {
            propertyStyles.Add(PlayerInfo.PropertyFlag.Amount, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_money_hd") : UIRender.GetStyle("lite_profile_money"));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Coins) != PlayerInfo.PropertyFlag.None)
        {
            propertyStyles.Add(PlayerInfo.PropertyFlag.Coins, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_coins_hd") : UIRender.GetStyle("lite_profile_coins"));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Level) != PlayerInfo.PropertyFlag.None)
        {
            propertyStyles.Add(PlayerInfo.PropertyFlag.Level, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_level_hd") : UIRender.GetStyle("lite_profile_level"));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Id) != PlayerInfo.PropertyFlag.None)
        {
            propertyStyles.Add(PlayerInfo.PropertyFlag.Id, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_id_hd") : UIRender.GetStyle("lite_profile_id"));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Location) != PlayerInfo.PropertyFlag.None)
        {
            propertyStyles.Add(PlayerInfo.PropertyFlag.Location, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_location_hd") : UIRender.GetStyle("lite_profile_location"));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Status) != PlayerInfo.PropertyFlag.None)
        {
            propertyStyles.Add(PlayerInfo.PropertyFlag.Status, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_status_hd") : UIRender.GetStyle("lite_profile_status"));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.LastMessageDate) != PlayerInfo.PropertyFlag.None)
        {
            propertyStyles.Add(PlayerInfo.PropertyFlag.LastMessageDate, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_last_message_hd") : UIRender.GetStyle("lite_profile_last_message"));
        }
        // Online is passed on as a bool for the avatar and never becomes a map key.
        bool _Online = (_PropFlags & PlayerInfo.PropertyFlag.Online) != PlayerInfo.PropertyFlag.None;
        // The delegate receives the finished map, so the row order is the order of the Add calls
        // above.
        return _Crt(_Group, _ID, _Rect, _Profile, propertyStyles, _Online, _Padding, _GetLastMessageDate);
    }

    /// <summary>
    /// Unity calls this each frame; rows are rebuilt only on change.
    /// </summary>
    private void Update()
    {
        if (Changed)
        {
            CreatePlayerProperty();
        }
    }

    /// <summary>
    /// Order matters here. The base Create sets the rect that later layout reads from RectInLCS.
    /// The fields must be set before CreatePlayerProperty reads them. m_AvatarNode must exist
    /// before CrtUIPlayerAvatar parents the avatar under it.
    /// </summary>
    public void Create(Rect _Rect, PlayerInfo _Profile, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online, float _Padding, Func<DateTime> _GetLastMessageDate)
    {
        Create(_Rect);
        m_Player = _Profile;
        m_Props = _Props;
        m_Padding = _Padding;
        m_GetLastMessageDate = _GetLastMessageDate;
        // The avatar node sits at the centre of the left square of side height, so the avatar is
        // placed at minus half its size.
        m_AvatarNode = Create(this, "avatar_node", new Rect(_Rect.height / 2f, _Rect.height / 2f, 0f, 0f));
        CrtUIPlayerAvatar(_Rect, _Profile, _Online);
        CreatePlayerProperty();
    }

    /// <summary>
    /// The default avatar is a square whose side equals the card height, centred on m_AvatarNode.
    /// Subclasses may override this to draw something else under that node.
    /// </summary>
    protected virtual void CrtUIPlayerAvatar(Rect _Rect, PlayerInfo _Profile, bool _Online)
    {
        UIPlayerAvatar.Create(this.m_AvatarNode, "avatar", new Rect(-_Rect.height / 2f, -_Rect.height / 2f, _Rect.height, _Rect.height), _Profile, _Online);
    }

    /// <summary>
    /// Stacks one label under the previous: its height comes from the style for this text and
    /// width, and the offset grows by that height.
    /// </summary>
    private void CreatePropertyLabel(UINode _Node, string _ID, ref float _Offset, float _Width, string _Text, UIStyle _Style)
    {
        // The style measures the text wrapped to the full row width and converts the result to
        // screen units. Only the height is used.
        Vector2 vector = _Style.CalcScreenSize(_Style.CalcSize(_Text, _Width));
        // The label is given the full width minus padding, while its height was measured at the
        // full width.
        UIText.Create(_Node, _ID, new Rect(m_Padding, _Offset, _Width - m_Padding, vector.y), _Text, _Style, false, null);
        _Offset += vector.y;
    }

    private void CreatePlayerProperty()
    {
        // Rows use the width left of the square avatar area.
        float width = RectInLCS.width - RectInLCS.height;
        float rowsHeight = 0f;
        // The previous rows are removed before they are rebuilt, so repeated rebuilds do not pile
        // up.
        if (m_Property.IsNotNULL())
        {
            m_Property.Remove(-1f);
        }
        // The flag mask is rebuilt from the style keys, so Changed checks exactly the shown
        // properties.
        foreach (KeyValuePair<PlayerInfo.PropertyFlag, UIStyle> current in m_Props)
        {
            m_PropsFlag |= current.Key;
        }
        // With no player the old rows are still cleared, but nothing new is drawn.
        if (m_Player == null)
        {
            return;
        }
        // The container starts with an empty rect and is sized at the end, once the total row
        // height is known.
        m_Property = Create(this, "data", new Rect(0f, 0f, 0f, 0f));
        foreach (KeyValuePair<PlayerInfo.PropertyFlag, UIStyle> property in m_Props)
        {
            switch (property.Key)
            {
                case PlayerInfo.PropertyFlag.Nick:
                {
                    this.m_Nick = this.m_Player.Nick;
                    CreatePropertyLabel(this.m_Property, "name", ref rowsHeight, width, this.m_Nick, property.Value);
                    break;
                }
                case PlayerInfo.PropertyFlag.Amount:
                {
                    // The amount is cached and formatted in one step, so the drawn text and the
                    // value Changed compares are the same number.
                    double amount = this.m_Amount = this.m_Player.Amount;
                    CreatePropertyLabel(this.m_Property, "amount", ref rowsHeight, width, Utility.ToDisplayCurrencyString(amount, true, false, false, true, false), property.Value);
                    break;
                }
                case PlayerInfo.PropertyFlag.Coins:
                {
                    double gold = this.m_Gold = this.m_Player.Gold;
                    // Gold is shown in compact form inside the localized PROFILE_COINS_OF_PLAYER
                    // text.
                    CreatePropertyLabel(this.m_Property, "coins", ref rowsHeight, width, Language.Format("PROFILE_COINS_OF_PLAYER", Utility.CashToCompactString(gold)), property.Value);
                    break;
                }
                case PlayerInfo.PropertyFlag.Level:
                {
                    int playerLevel = this.m_Level = this.m_Player.Level;
                    // The level is formatted with "N" and Utility.CurrencyFormatInfo, so its group
                    // separators and decimal digits follow that format info.
                    CreatePropertyLabel(this.m_Property, "level", ref rowsHeight, width, Language.Format("PROFILE_LEVEL_OF_PLAYER", playerLevel.ToString("N", Utility.CurrencyFormatInfo)), property.Value);
                    break;
                }
                case PlayerInfo.PropertyFlag.LastMessageDate:
                {
                    string dateText = string.Empty;
                    if (m_GetLastMessageDate != null)
                    {
                        // The cached date is what Changed compares against on later frames.
                        m_LastMessageDate = m_GetLastMessageDate();
                        // A default date means no message, so the label stays empty. The age is
                        // server time minus the last message date in UTC.
                        if (m_GetLastMessageDate() != default(DateTime))
                        {
                            dateText = ExtensionTImeSpan.ToWords(Utility.DateTimeFromUnixMilliseconds(GameClient.instance.ServerTime) - this.m_LastMessageDate.ToUniversalTime());
                        }
                    }
                    CreatePropertyLabel(m_Property, "last_message_date", ref rowsHeight, width, dateText, property.Value);
                    break;
                }
                case PlayerInfo.PropertyFlag.Status:
                {
                    this.m_State = this.m_Player.GetState();
                    this.m_TableID = this.m_Player.InGameTableID;
                    this.m_LastLogin = this.m_Player.LastLogin;
                    // The colour is set on a new UIStyle built from the row style, rather than on
                    // the style held in m_Props.
                    UIStyle uIStyle = new UIStyle(property.Value);
                    // A support account always uses the Offline colour and an official support
                    // label, whatever its state.
                    uIStyle.FontColor = PlayerInfo.StateToColor(this.m_Player.UseSupportStatus ? PlayerInfo.State.Offline : this.m_State);
                    string stateText;
                    if (this.m_Player.UseSupportStatus)
                    {
                        stateText = Language.Get("OFFICIAL_SUPPORT");
                    }
                    else if (this.m_State == PlayerInfo.State.InGame && this.m_Player.InGameTable != null)
                    {
                        stateText = Account.instance.GetTitleByGameID(this.m_Player.InGameTable.GameID);
                    }
                    else if (this.m_State == PlayerInfo.State.Offline)
                    {
                        stateText = PlayerInfo.LastLoginToString(this.m_LastLogin);
                    }
                    else
                    {
                        stateText = PlayerInfo.StateToString(this.m_State);
                    }
                    CreatePropertyLabel(this.m_Property, "state", ref rowsHeight, width, stateText, uIStyle);
                    break;
                }
                case PlayerInfo.PropertyFlag.Id:
                {
                    this.m_Id = this.m_Player.ID;
                    // The cached ID and the drawn text both come from m_Player.ID, which gives
                    // text such as "ID:42".
                    CreatePropertyLabel(m_Property, "id", ref rowsHeight, width, "ID:" + m_Player.ID, property.Value);
                    break;
                }
                case PlayerInfo.PropertyFlag.Location:
                {
                    m_Location = m_Player.Location;
                    // The localized label and the location are joined by one space. An empty
                    // location leaves only the label and the space.
                    CreatePropertyLabel(m_Property, "location", ref rowsHeight, width, Language.Get("PROFILE_LOCATION") + " " + m_Player.Location, property.Value);
                    break;
                }
                default:
                {
                    // An unknown key gets no row and does not add to the row height, but it stays
                    // in m_PropsFlag.
                    Print.LogWarning("Unknown PlayerInfo.PropertyFlag value: " + property.Key.ToString());
                    break;
                }
            }
        }
        // The rows are centred vertically to the right of the avatar; e.g. height 60 with rows 40
        // gives y = 10.
        m_Property.Rect = new Rect(RectInLCS.height, (RectInLCS.height - rowsHeight) * 0.5f, width, rowsHeight);
    }

    /// <summary>
    /// The delegate matches Create's parameters plus the parent node and ID, so an implementation
    /// can create the node and then call Create.
    /// </summary>
    protected delegate UIPlayerProfileLiteBase CrtDelegate(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online, float _Padding, Func<DateTime> _GetLastMessageDate);
}
