/*
 * Shows one slots machine table in a lobby, built from a prefab chosen by narrow or regular layout
 * and by HD or SD. Its reels and jackpot are drawn into their own render textures, which
 * perspective renderers display. The static Create loads and parents the prefab, and the private
 * Create then scales it into the given rect, registers the two offscreen layouts and builds the
 * sub-views. UpdateView later refreshes the table for new data. Phase runs from 0 to 1: it moves,
 * rotates and scales a pivot toward the target and swaps the preview for the splash. Visibility
 * follows intersection with the target and controls reel spinning and the layout rendering done in
 * each LateUpdate.
 */
using System;
using System.Linq;

using UnityEngine;

//--------------------------------------------------
[ExecuteInEditMode]
public class UISlotsTable : UIPerspectiveNode
{
    /// <summary>
    /// Holds the transition progress: 0 is the resting pose and 1 is the pivot filling the target.
    /// Changes made through Phase run ProcessPhase.
    /// </summary>
    [SerializeField, Range(0.0f, 1.0f)]
    private float m_Phase = 0.0f;

    /// <summary>
    /// Holds the last world position seen. LateUpdate compares against it so that the target
    /// intersection is re-tested only after the table itself moves.
    /// </summary>
    private Vector3 m_Position = Vector3.zero;
    private bool m_Visible = false;
    private bool m_Narrow = false;

    private SlotsType m_SlotsType = SlotsType.INVALID;

    private UIText m_Jackpot = null;
    private UIText m_Header = null;
    private UISlotsSplash m_Splash = null;
    private UISlotsPreview m_Preview = null;
    private UISlotsLobbyReels m_Reels = null;
    private UIText m_Lines = null;

    private UINode m_NickNode = null;
    private UIText m_Nick = null;
    private UINode m_NickBackground = null;
    private UIPlayerAvatar m_Avatar = null;

    private UINode m_AmountNode = null;
    private UIText m_Amount = null;
    private UINode m_AmountBackground = null;

    private UINode m_JackpotNode = null;
    private UINode m_ReelsNode = null;

    /// <summary>
    /// These IDs come from UIRender.RegisterLayout. A value of 0 means no layout was registered,
    /// which lets DoDestroy skip unregistering.
    /// </summary>
    private int m_JackpotLayoutID = 0;
    private int m_ReelsLayoutID = 0;

    /// <summary>
    /// Used by Utility.FitRect to size the reels render texture from a 250x130 base rect.
    /// </summary>
    [SerializeField, Range(1.0f, 2.0f)]
    private float m_ReelsAspect = 0.0f;

    /// <summary>
    /// The pivot's X rotation in degrees at phase 0. ProcessRotation interpolates it linearly
    /// toward m_TargetAngle, which applies at phase 1.
    /// </summary>
    [SerializeField]
    private float m_SourceAngle = 0.0f;

    [SerializeField]
    private float m_TargetAngle = 0.0f;

    /// <summary>
    /// The node that phase moves, rotates and scales. Create relinks the header, player and lines
    /// nodes under it so they follow the transition.
    /// </summary>
    [SerializeField]
    private UINode m_Pivot = null;

    [SerializeField]
    private UINode m_PlayerNode = null;

    [SerializeField]
    private UINode m_HeaderNode = null;

    [SerializeField]
    private UINode m_LinesNode = null;

    [SerializeField]
    private PerspectiveRenderer m_JackpotRenderer = null;

    [SerializeField]
    private PerspectiveRenderer m_ReelsRenderer = null;

    [SerializeField]
    private PerspectiveRenderer m_ButtonRenderer = null;

    [SerializeField]
    private PerspectiveRenderer m_ReflectionRenderer = null;

    /// <summary>
    /// The node this table is tested against for visibility and zooms toward. Create falls back to
    /// the parent when none is given.
    /// </summary>
    [SerializeField]
    private UINode m_Target = null;

    /// <summary>
    /// The pivot offset captured in Create. It is the phase 0 position in ProcessPosition.
    /// </summary>
    private Vector2 m_SourcePosition = Vector2.zero;

    //--------------------------------------------------
    public static UISlotsTable Create(UINode _Group, Rect _Rect, SlotsType _SlotsType,
        bool _Narrow, long _Jackpot, string _Header, int _LinesCount, bool _Available, PlayerInfo _PlayerInfo = null, UINode _Target = null)
    {
        // For example, a narrow table in an HD build loads "Tables/slots_table_narrow_hd".
        string path = string.Format("Tables/slots_table_{0}_{1}", _Narrow ? "narrow" : "regular", AppConfig.IS_HD ? "hd" : "sd");

        UISlotsTable prefab = ResourceManager.Load<UISlotsTable>(path, true);

        // If the prefab fails to load, the method returns null, so callers must check the result.
        if (prefab.IsNULL() == true)
        {
            return null;
        }

        // A null group leaves the instance without a parent and unlinked.
        Transform parent = _Group.IsNotNULL() == true ? _Group.transform : null;

        UISlotsTable instance = Instantiate(prefab, parent);

        if (_Group.IsNotNULL() == true)
        {
            _Group.LinkChild(instance);
        }

        // Initialisation runs after Instantiate, so the serialized references copied from the
        // prefab (pivot, renderers, nodes) are already set.
        instance.Create(_Rect, _SlotsType, _Narrow, _Jackpot, _Header, _LinesCount, _Available, _PlayerInfo, _Target);


        return instance;
    }

    //--------------------------------------------------
    public static Vector2 SafeZone
    {
        // The share of the pivot's local unit area that ProcessScale stretches to cover the target
        // at phase 1. The editor gizmo draws the same area.
        get
        {
            return new Vector2(1.0f, 0.68f);
        }
    }

    public static Vector2 RegularUnsafeZone
    {
        get
        {
            return new Vector2(1.1f, 0.875f);
        }
    }

    public static Vector2 NarrowUnsafeZone
    {
        get
        {
            return new Vector2(1.1f, 0.75f);
        }
    }

    //--------------------------------------------------
    public bool Visible
    {
        get
        {
            return m_Visible;
        }
        // Returns early when the value is unchanged. Otherwise it toggles both offscreen layout
        // roots and always stops the reels, restarting them only when the table becomes visible.
        private set
        {
            if (value == m_Visible)
                return;

            m_Visible = value;

            if (m_ReelsNode.IsNotNULL() == true)
            {
                m_ReelsNode.gameObject.SetActive(m_Visible);
            }

            if (m_JackpotNode.IsNotNULL() == true)
            {
                m_JackpotNode.gameObject.SetActive(m_Visible);
            }

            if (m_Reels.IsNotNULL() == true)
            {
                m_Reels.StopSpin();

                if (m_Visible == true)
                {
                    m_Reels.StartSpin(2.0f, 6);
                }
            }
        }
    }

    public bool Narrow
    {
        get
        {
            return m_Narrow;
        }
    }

    public float Phase
    {
        get
        {
            return m_Phase;
        }
        set
        {
            // Near-equal values are ignored, so the rotation, position, scale and splash steps
            // rerun only on a real change.
            if (Mathf.Approximately(value, m_Phase) == true)
                return;

            m_Phase = value;

            ProcessPhase();
        }
    }

    public Color TableColor
    {
        set
        {
            SetColor(value);
        }
    }

    public SlotsType SlotsType
    {
        get
        {
            return m_SlotsType;
        }
    }

    //--------------------------------------------------
    protected override void DoDisable()
    {
        base.DoDisable();

        // The reels are stopped directly because the Visible setter does nothing when the table is
        // already hidden, and then it would not stop them.
        if (m_Reels.IsNotNULL() == true)
        {
            m_Reels.StopSpin();
        }

        Visible = false;
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        // The reels start before visibility is recomputed. If the table turns out not to intersect
        // the target, the setter stops them again.
        if (m_Reels.IsNotNULL() == true)
        {
            m_Reels.StartSpin(2.0f, 6);
        }

        Visible = Intersect(m_Target);
    }

    protected override void DoDestroy()
    {
        // The reels and jackpot nodes were created with no parent, so they are not destroyed with
        // the table. Their group and layout are unregistered from UIRender, and the nodes are
        // removed here explicitly.
        if (m_ReelsLayoutID != 0)
        {
            UIRender.UnregisterGroup(m_ReelsNode, m_ReelsLayoutID);
            UIRender.UnregisterLayout(m_ReelsLayoutID);
        }

        if (m_JackpotLayoutID != 0)
        {
            UIRender.UnregisterGroup(m_JackpotNode, m_JackpotLayoutID);
            UIRender.UnregisterLayout(m_JackpotLayoutID);
        }

        if (m_ReelsNode.IsNotNULL() == true)
        {
            m_ReelsNode.Remove();
        }

        if (m_JackpotNode.IsNotNULL() == true)
        {
            m_JackpotNode.Remove();
        }
    }

    //--------------------------------------------------
    private void LateUpdate()
    {
        // Only this table's own movement triggers a new intersection test; a moving target alone
        // does not.
        if (m_Position != transform.position)
        {
            m_Position = transform.position;

            Visible = Intersect(m_Target);
        }

        if (Visible == true)
        {
            // Each offscreen layout is rendered into its texture only while the table is visible
            // and its renderer is active. CreateJackpot deactivates the jackpot renderer when
            // there is no jackpot, which skips that work.
            if (m_ReelsNode.IsNotNULL() == true && m_ReelsRenderer != null && m_ReelsRenderer.gameObject.activeInHierarchy == true)
            {
                UIRender.RenderLayout(m_ReelsLayoutID);
            }

            if (m_JackpotNode.IsNotNULL() == true && m_JackpotRenderer != null && m_JackpotRenderer.gameObject.activeInHierarchy == true)
            {
                UIRender.RenderLayout(m_JackpotLayoutID);
            }
        }
    }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();

        if (m_Pivot.IsNULL() == true)
            return;

        // Half of SafeZone gives corners at ±(0.5, 0.34) in pivot space. These are turned into
        // world points at the pivot's z, and five points close the rectangle with four green
        // lines.
        Vector2 part = SafeZone / 2.0f;
        Vector2 corner0 = m_Pivot.transform.TransformPoint(-part);
        Vector2 corner1 = m_Pivot.transform.TransformPoint(part);
        float area_z = m_Pivot.transform.position.z;

        Vector3[] points = new Vector3[]
        {
            new Vector3(corner0.x, corner0.y, area_z),
            new Vector3(corner1.x, corner0.y, area_z),
            new Vector3(corner1.x, corner1.y, area_z),
            new Vector3(corner0.x, corner1.y, area_z),
            new Vector3(corner0.x, corner0.y, area_z),
        };

        //---
        Gizmos.color = Color.green;

        for (int i = 1; i < points.Length; i++)
        {
            Gizmos.DrawLine(points[i - 1], points[i]);
        }

        Gizmos.color = Color.white;
    }

    //--------------------------------------------------
    public void UpdateView(SlotsType _SlotsType, bool _Available, long _Jackpot, int _LinesCount, string _Header = null, PlayerInfo _PlayerInfo = null, UINode _Target = null)
    {
        // A new target is passed to the splash and preview and the renderers are re-initialised. A
        // new slots type rebuilds the splash, preview and reels. Jackpot, header, lines, button
        // and player are refreshed on every call because each one updates in place.
        if (m_Target.IsNotEqual(_Target) == true)
        {
            m_Target = _Target;

            if (m_Splash.IsNotNULL() == true)
            {
                m_Splash.Target = m_Target;
            }

            if (m_Preview.IsNotNULL() == true)
            {
                m_Preview.Target = m_Target;
            }

            InitializeRenderers(m_Target);
        }

        if (_SlotsType != m_SlotsType)
        {
            m_SlotsType = _SlotsType;

            CreateSplash();
            CreatePreview();
            CreateReels();

            InitializeRenderers(m_Target);
        }

        CreateJackpot(_Jackpot);
        CreateHeader(_Header);
        CreateLines(_LinesCount);
        CreateButton(_Available);
        CreatePlayer(_PlayerInfo);
    }

    private void Create(Rect _Rect, SlotsType _SlotsType, bool _Narrow, long _Jackpot,
        string _Header, int _LinesCount, bool _Available, PlayerInfo _PlayerInfo, UINode _Target)
    {
        OptimizeStrategy = UIOptimizeStrategy.None;

        if (m_Pivot.IsNotNULL() == true)
        {
            // Linking the pivot and moving the header, player and lines under it lets the phase
            // transform carry them along.
            LinkChild(m_Pivot);

            if (m_HeaderNode.IsNotNULL() == true)
            {
                m_Pivot.LinkChild(m_HeaderNode);
            }

            if (m_PlayerNode.IsNotNULL() == true)
            {
                m_Pivot.LinkChild(m_PlayerNode);
            }

            if (m_LinesNode.IsNotNULL() == true)
            {
                m_Pivot.LinkChild(m_LinesNode);
            }
        }

        // The prefab's local rect is fitted uniformly inside _Rect. For example, a 200x100 prefab
        // in a 300x300 rect gives sx 1.5 and sy 3, so scale is 1.5. The Z scale is fixed at 10.
        float sx = _Rect.width / RectInLCS.width;
        float sy = _Rect.height / RectInLCS.height;

        float scale = Mathf.Min(sx, sy);

        transform.localPosition = _Rect.center;
        transform.localScale = new Vector3(scale, scale, 10.0f);

        m_SlotsType = _SlotsType;
        m_Narrow = _Narrow;
        m_Target = _Target ?? Parent;

        // This runs before the offscreen nodes and reels exist, so the setter only records the
        // value. The nodes below are then activated from it explicitly.
        Visible = Intersect(m_Target);

        //--- pivot
        {
            if (m_Pivot.IsNotNULL() == true)
            {
                m_SourcePosition = m_Pivot.Offset;
            }
        }

        //--- reels
        {
            if (m_ReelsRenderer != null)
            {
                // FitRect adjusts the 250x130 base to m_ReelsAspect. The result, truncated to
                // whole pixels, sizes the render texture.
                Rect viewRect = Utility.FitRect(new Rect(0.0f, 0.0f, 250.0f, 130.0f), m_ReelsAspect);

                // The render texture has no depth buffer (depth 0).
                RenderTexture texture = new RenderTexture((int)viewRect.width, (int)viewRect.height, 0);

                // The node has no parent, so it lives outside the table's hierarchy. UIRender
                // draws this group into the texture through the layout ID, and m_ReelsRenderer
                // shows that texture on the table.
                m_ReelsNode = UINode.Create(null, "reels_node", viewRect, false);
                m_ReelsLayoutID = UIRender.RegisterLayout(texture);

                UIRender.RegisterGroup(m_ReelsNode, m_ReelsNode.RectInLCS, UIPriority.Normal, m_ReelsLayoutID);

                m_ReelsRenderer.SetTexture(texture);

                m_ReelsNode.gameObject.SetActive(Visible);
            }
        }

        //--- jackpot
        {
            if (m_JackpotRenderer != null)
            {
                // Unlike the reels, the jackpot view has a fixed 250x68 size.
                Rect viewRect = new Rect(0.0f, 0.0f, 250.0f, 68.0f);

                RenderTexture texture = new RenderTexture((int)viewRect.width, (int)viewRect.height, 0);

                m_JackpotNode = UINode.Create(null, "jackpot_node", viewRect, false);
                m_JackpotLayoutID = UIRender.RegisterLayout(texture);

                UIRender.RegisterGroup(m_JackpotNode, m_JackpotNode.RectInLCS, UIPriority.Normal, m_JackpotLayoutID);

                m_JackpotRenderer.SetTexture(texture);

                m_JackpotNode.gameObject.SetActive(Visible);
            }
        }

        //---
        CreateJackpot(_Jackpot);
        // The content builders run after the offscreen nodes exist, because CreateJackpot and
        // CreateReels attach to them. InitializeRenderers runs last, after the splash and preview
        // are built.
        CreateHeader(_Header);
        CreateLines(_LinesCount);
        CreateButton(_Available);
        CreatePlayer(_PlayerInfo);
        CreateSplash();
        CreatePreview();
        CreateReels();
        InitializeRenderers(m_Target);
    }

    private void CreateJackpot(long _Jackpot)
    {
        if (m_JackpotNode.IsNULL() == true)
            return;

        // A negative jackpot hides the renderer, while zero is still shown.
        bool visible = _Jackpot >= 0L;

        if (m_JackpotRenderer != null)
        {
            m_JackpotRenderer.gameObject.SetActive(visible);
        }

        // The text is formatted even when hidden, so an existing label stays current.
        string jackpot = Utility.ToDisplayCurrencyString(_Jackpot, false, false, true, true);

        if (m_Jackpot.IsNotNULL() == true)
        {
            m_Jackpot.Text = jackpot;
        }
        else
        {
            // The label and value are created once, on the first visible jackpot, and later calls
            // only update the value text. The label takes the top 42%; for example, a height of 68
            // gives a 28.56 label with a 39.44 value under it.
            if (visible == true)
            {
                float headerHeight = m_JackpotNode.RectInLCS.height * 0.42f;

                Rect headerRect = new Rect(m_JackpotNode.RectInLCS.x,
                    m_JackpotNode.RectInLCS.y, m_JackpotNode.RectInLCS.width, headerHeight);

                UIText.Create(m_JackpotNode, "jackpot_label", headerRect,
                    Language.Get("SLOTS_JACKPOT"), UIRender.GetStyle("slots_table_jackpot_label"), false);

                Rect valueRect = new Rect(m_JackpotNode.RectInLCS.x,
                    m_JackpotNode.RectInLCS.y + headerHeight, m_JackpotNode.RectInLCS.width,
                    m_JackpotNode.RectInLCS.height - headerHeight);

                m_Jackpot = UIText.Create(m_JackpotNode, "jackpot_value", valueRect,
                    jackpot, UIRender.GetStyle("slots_table_jackpot_value"), false);
            }
        }
    }

    private void CreateHeader(string _Header)
    {
        if (m_HeaderNode.IsNULL() == true)
            return;

        // A null or empty header hides the header node. The text node is created on the first
        // non-empty header and reused afterwards.
        bool visible = string.IsNullOrEmpty(_Header) == false;

        if (m_HeaderNode.IsNotNULL() == true)
        {
            m_HeaderNode.gameObject.SetActive(visible);
        }

        if (m_Header.IsNotNULL() == true)
        {
            m_Header.Text = _Header;
        }
        else
        {
            if (visible == true)
            {
                m_Header = UIText.Create(m_HeaderNode, "header", m_HeaderNode.RectInLCS,
                    _Header, UIRender.GetStyle("slots_table_category"), false);
            }
        }
    }

    private void CreateLines(int _LinesCount)
    {
        if (m_LinesNode.IsNULL() == true)
            return;

        // A positive count uses the numeric SLOTS_LINES text. Zero or a negative count shows the
        // all-lines text.
        string lines = _LinesCount > 0 ? Language.Numeric("SLOTS_LINES", _LinesCount) : Language.Get("SLOTS_ALL_LINES");

        if (m_Lines.IsNotNULL() == true)
        {
            m_Lines.Text = lines;
        }
        else
        {
            m_Lines = UIText.Create(m_LinesNode, "lines", m_LinesNode.RectInLCS,
                lines, UIRender.GetStyle("slots_table_lines_count"), false);
        }
    }

    private void CreateButton(bool _Available)
    {
        // The two renderers are handled independently. The button gets a texture and the
        // reflection gets a colour, both taken from the SlotsTextureManager instance according to
        // availability.
        if (m_ButtonRenderer != null)
        {
            m_ButtonRenderer.SetTexture(_Available == true ? SlotsTextureManager.Instance.SlotsTableButtonAvailable : SlotsTextureManager.Instance.SlotsTableButtonUnavailable);
        }

        if (m_ReflectionRenderer != null)
        {
            m_ReflectionRenderer.SetColor(_Available == true ? SlotsTextureManager.Instance.SlotsTableButtonAvailableColor : SlotsTextureManager.Instance.SlotsTableButtonUnavailableColor);
        }
    }

    private void CreatePlayer(PlayerInfo _PlayerInfo)
    {
        if (m_PlayerNode.IsNULL() == true)
            return;

        // A null player hides the whole player node. Any existing nick, avatar and amount nodes
        // keep their last contents while hidden.
        bool visible = _PlayerInfo != null;

        m_PlayerNode.gameObject.SetActive(visible);

        if (visible == true)
        {
            CreateNick(_PlayerInfo);
            CreateAvatar(_PlayerInfo);
            CreateAmount(_PlayerInfo);
        }
    }

    private void CreateNick(PlayerInfo _PlayerInfo)
    {
        if (m_PlayerNode.IsNULL() == true)
            return;

        // An empty nick returns before any layout, which leaves an earlier nick node as it was.
        // Longer nicks are cut to 16 characters.
        string nick = _PlayerInfo != null && _PlayerInfo.Nick != null ? _PlayerInfo.Nick : string.Empty;

        if (string.IsNullOrEmpty(nick) == true)
            return;

        if (nick.Length > 16)
        {
            nick = nick.Substring(0, 16);
        }

        UIStyle nickStyle = UIRender.GetStyle("slots_table_opponent_label");

        float nickWidth = nickStyle.CalcScreenWidth(nick);
        float nickHeight = m_PlayerNode.RectInLCS.height * 0.2f;
        float offset = m_PlayerNode.RectInLCS.height * 0.1f;

        // The nick is centred on the player node's x using its measured width, with a height of
        // 20% of the node. It sits a further 10% before the node's y. For example, a node at y 0
        // with height 100 gives a nick at y -30 with height 20.
        Rect nickRect = new Rect(m_PlayerNode.RectInLCS.center.x - nickWidth / 2.0f, m_PlayerNode.RectInLCS.y - nickHeight - offset, nickWidth, nickHeight);

        // The background is padded by 5 units on every side of the nick rect.
        RectOffset nickBackgroundOffset = new RectOffset(5, 5, 5, 5);

        bool nickVisible = string.IsNullOrEmpty(nick) == false;

        if (m_NickNode.IsNotNULL() == true)
        {
            m_NickNode.Rect = nickRect;

            if (m_Nick.IsNotNULL() == true)
            {
                m_Nick.Text = nick;
                m_Nick.Rect = m_NickNode.RectInLCS;
            }

            if (m_NickBackground.IsNotNULL() == true)
            {
                m_NickBackground.Rect = nickBackgroundOffset.Add(m_NickNode.RectInLCS);
            }
        }
        else
        {
            if (nickVisible == true)
            {
                m_NickNode = UINode.Create(m_PlayerNode, "nick_node", nickRect, false);

                m_NickBackground = UIImage.Create(m_NickNode, "nick_background", nickBackgroundOffset.Add(m_NickNode.RectInLCS), nickStyle, false);

                m_Nick = UIText.Create(m_NickNode, "nick", m_NickNode.RectInLCS, nick, nickStyle, false);

                // Optimize starts from the node's world z rounded up, passed by reference.
                int order = Mathf.CeilToInt(m_NickNode.transform.position.z);

                m_NickNode.Optimize(ref order);
            }
        }
    }

    private void CreateAvatar(PlayerInfo _PlayerInfo)
    {
        if (m_PlayerNode.IsNULL() == true)
            return;

        // The avatar is created once, for the first non-null player; later calls reassign its
        // player.
        if (m_Avatar.IsNotNULL() == true)
        {
            m_Avatar.Player = _PlayerInfo;
        }
        else
        {
            if (_PlayerInfo != null)
            {
                m_Avatar = UIPlayerAvatar.Create(m_PlayerNode, "avatar", m_PlayerNode.RectInLCS, _PlayerInfo, false);
            }
        }
    }

    private void CreateAmount(PlayerInfo _PlayerInfo)
    {
        if (m_PlayerNode.IsNULL() == true)
            return;

        double amount = _PlayerInfo != null ? _PlayerInfo.DAmount : 0.0;

        string amountText = Utility.ToDisplayCurrencyString(amount, true, false, false, true);

        UIStyle amountStyle = UIRender.GetStyle("slots_table_opponent_label");

        float amountWidth = amountStyle.CalcScreenWidth(amountText);
        float amountHeight = m_PlayerNode.RectInLCS.height * 0.2f;
        float offset = m_PlayerNode.RectInLCS.height * 0.1f;

        // The amount mirrors the nick on the other side of the player node. It starts 10% of the
        // node's height past yMax, with a height of 20%, and is centred using its measured text
        // width.
        Rect amountRect = new Rect(m_PlayerNode.RectInLCS.center.x - amountWidth / 2.0f, m_PlayerNode.RectInLCS.yMax + offset, amountWidth, amountHeight);

        RectOffset amountBackgroundOffset = new RectOffset(5, 5, 5, 5);

        bool amountVisible = _PlayerInfo != null;

        // An existing node is moved and its text and background resized in place. Nodes are built
        // only the first time a player is present.
        if (m_AmountNode.IsNotNULL() == true)
        {
            m_AmountNode.Rect = amountRect;

            if (m_Amount.IsNotNULL() == true)
            {
                m_Amount.Text = amountText;
                m_Amount.Rect = m_AmountNode.RectInLCS;
            }

            if (m_AmountBackground.IsNotNULL() == true)
            {
                m_AmountBackground.Rect = amountBackgroundOffset.Add(m_AmountNode.RectInLCS);
            }
        }
        else
        {
            if (amountVisible == true)
            {
                m_AmountNode = UINode.Create(m_PlayerNode, "nick_node", amountRect, false);

                m_AmountBackground = UIImage.Create(m_AmountNode, "nick_background", amountBackgroundOffset.Add(m_AmountNode.RectInLCS), amountStyle, false);

                m_Amount = UIText.Create(m_AmountNode, "nick", m_AmountNode.RectInLCS, amountText, amountStyle, false);

                int order = Mathf.CeilToInt(m_AmountNode.transform.position.z);

                m_AmountNode.Optimize(ref order);
            }
        }
    }

    private void CreateSplash()
    {
        // Any previous splash is removed first. A new one is built only when Phase is not near 0,
        // so a resting table has no splash.
        if (m_Splash.IsNotNULL() == true)
        {
            m_Splash.Remove();
        }

        if (Mathf.Approximately(0.0f, Phase) == true)
            return;

        m_Splash = UISlotsSplash.Create(m_Pivot, m_SlotsType, m_Narrow || AppConfig.IS_HD, m_Target);
    }

    private void CreatePreview()
    {
        if (m_Preview.IsNotNULL() == true)
        {
            m_Preview.Remove();
        }

        // This mirrors CreateSplash: the preview exists only while Phase is near 0.
        if (Mathf.Approximately(0.0f, Phase) == false)
            return;

        m_Preview = UISlotsPreview.Create(m_Pivot, m_SlotsType, m_Narrow || AppConfig.IS_HD, m_Target);
    }

    private void CreateReels()
    {
        if (m_ReelsNode.IsNotNULL() == true)
        {
            // Old reels content is cleared from the offscreen node before the reels for the
            // current type are instantiated. They start spinning only if the table is visible.
            m_ReelsNode.RemoveAllNodes();
        }

        m_Reels = UISlotsLobbyReels.Instantiate(m_ReelsNode, m_SlotsType);

        if (m_Reels.IsNotNULL() == true && Visible == true)
        {
            m_Reels.StartSpin(2.0f, 6);
        }
    }

    private void ProcessPhase()
    {
        // ProcessRotation, ProcessPosition and ProcessScale do nothing without a pivot;
        // ProcessSplash still runs.
        ProcessRotation();

        ProcessPosition();

        ProcessScale();

        ProcessSplash();
    }

    private void ProcessRotation()
    {
        if (m_Pivot.IsNULL() == true)
            return;

        float fromAngle = m_SourceAngle;
        float toAngle = m_TargetAngle;

        // For example, a source of 30, a target of 0 and phase 0.5 give 15 degrees about X.
        float angle = Mathf.Lerp(fromAngle, toAngle, Phase);

        m_Pivot.transform.localRotation = Quaternion.Euler(angle, 0.0f, 0.0f);
    }

    private void ProcessPosition()
    {
        if (m_Pivot.IsNULL() == true)
            return;

        Rect screenRect = m_Target.IsNotNULL() == true ? m_Target.RectInWCS : UICamera.ScreenRect;

        Vector2 sourcePosition = m_SourcePosition;
        // The target's world centre is brought into the table's local space, so at phase 1 the
        // pivot offset is centred on the target. Without a target, the camera's screen rect is
        // used.
        Vector2 targetPosition = transform.InverseTransformPoint(screenRect.center);

        m_Pivot.Offset = Vector2.Lerp(sourcePosition, targetPosition, Phase);
    }

    private void ProcessScale()
    {
        if (m_Pivot.IsNULL() == true)
            return;

        Rect screenRect = m_Target.IsNotNULL() == true ? m_Target.RectInLCS : UICamera.ScreenRect;

        Vector2 scale = transform.localScale;

        float screenWidth = screenRect.width;
        float screenHeight = screenRect.height;

        float safeWidth = Mathf.Max(0.001f, SafeZone.x);
        float safeHeight = Mathf.Max(0.001f, SafeZone.y);

        // At phase 1, the target size is divided by the table's own scale and by the safe
        // fraction. The larger axis is taken so the safe zone covers the target. For example,
        // 1000x600 at table scale 2 gives sx 500 and sy about 441.2, so toScale is 500, and phase
        // 0.5 gives 250.5.
        float sx = screenWidth / scale.x / safeWidth;
        float sy = screenHeight / scale.y / safeHeight;

        float fromScale = 1.0f;
        float toScale = Mathf.Max(sx, sy);

        float scaleFactor = Mathf.Lerp(fromScale, toScale, Phase);

        m_Pivot.transform.localScale = Vector3.one * scaleFactor;
    }

    private void ProcessSplash()
    {
        // Any positive phase lazily creates the splash, and a phase at or below epsilon lazily
        // creates the preview. Then the preview shows only when there is no splash or the phase is
        // near 0. The splash shows when there is no preview or the phase is not near 0, and it
        // receives the current phase.
        if (Phase > float.Epsilon)
        {
            if (m_Splash.IsNULL() == true)
            {
                m_Splash = UISlotsSplash.Create(m_Pivot, m_SlotsType, m_Narrow, m_Target);
            }
        }
        else
        {
            if (m_Preview.IsNULL() == true)
            {
                m_Preview = UISlotsPreview.Create(m_Pivot, m_SlotsType, m_Narrow, m_Target);
            }
        }

        if (m_Preview.IsNotNULL() == true)
        {
            m_Preview.gameObject.SetActive(m_Splash.IsNULL() || Mathf.Approximately(0.0f, Phase));
        }

        if (m_Splash.IsNotNULL() == true)
        {
            m_Splash.gameObject.SetActive(m_Preview.IsNULL() || !Mathf.Approximately(0.0f, Phase));

            m_Splash.Phase = Phase;
        }
    }
}
