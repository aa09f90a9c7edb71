/*
 * Lays out and updates player views and per-seat chair buttons on a table scene. A subclass calls
 * Create with its table, then Init, which runs the subclass hook and builds one sit button and one
 * invite button per place, except in single sessions. Subclasses add and remove player views by
 * place index. Each LateUpdate after Init re-centres every in-game player view at the position the
 * subclass gives and refreshes chair visibility. In multiview, when the table is not the current
 * slot, views crossing the horizontal edges are pulled inside and faded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Subclasses supply place count, button styles, view and button positions, seating and per-place
/// button visibility rules.
/// </summary>
public abstract class GUIPlayersAnimatorBase<TTable> : UINode
    where TTable : SceneTable
{
    private readonly Vector2 PLAYER_VIEW_RECT_SIZE_SD = new Vector2(120, 168);
    private readonly Vector2 PLAYER_VIEW_RECT_SIZE_HD = new Vector2(100, 140);

    /// <summary>
    /// m_ChairsSit and m_ChairsInv are parallel lists indexed by place. Both stay empty in single
    /// sessions, so the chair loop and UpdateButtonsColor then do nothing.
    /// </summary>
    private readonly List<GUIPlayerView> m_PlayersView = new List<GUIPlayerView>();
    private readonly List<UINode> m_ChairsSit = new List<UINode>(); // кнопки-стулья для сесть
    private readonly List<UINode> m_ChairsInv = new List<UINode>(); // кнопки-стулья для приглашения

    private TTable m_Table;
    /// <summary>
    /// Set by Init and gates LateUpdate, so no layout runs before the buttons exist.
    /// </summary>
    private bool m_Initialized;

    private UINode m_ViewRoot;
    private UINode m_OverViewRoot;

    /// <summary>
    /// Side of each square chair button, taken from the invite style sprite width in CreateButtons.
    /// It stays zero if no buttons were built.
    /// </summary>
    private float m_ChairButtonSize;

    protected TTable Table { get { return m_Table; } }

    protected Vector2 PlayerViewRectSize { get { return AppConfig.IS_HD ? PLAYER_VIEW_RECT_SIZE_HD : PLAYER_VIEW_RECT_SIZE_SD; } }

    protected abstract int PlayerPlacesCount { get; }

    protected abstract UIStyle InviteButtonStyle { get; }
    protected abstract UIStyle SitButtonStyle { get; }

    protected abstract void OnInit();

    protected abstract Vector2 GetPlayerViewPosition(PlayerBase _Player);

    protected abstract Vector2 GetButtonPosition(int _PlaceIndex);
    protected abstract void    SitToTable(int _Place);
    protected abstract bool    IsInviteButtonVisible(int _PlaceIndex);
    protected abstract bool    IsSitButtonVisible(int _PlaceIndex);

    /// <summary>
    /// OnInit runs first because CreateButtons reads the abstract styles, positions and visibility
    /// rules. Create must already have run, since CreateButtons uses Table and the view root.
    /// </summary>
    public void Init()
    {
        OnInit();

        CreateButtons();

        m_Initialized = true;
    }
    
    public GUIPlayerView GetPlayerView(int _PlaceIndex)
    {
        // Leaving players are ignored here, unlike GetPlayerViewInternal, which still matches
        // them.
        return m_PlayersView.FirstOrDefault(_View => _View.Player != null && _View.Player.PlaceIndex == _PlaceIndex && !_View.Player.Leave);
    }

    public UINode GetGiftView(ulong _PlayerID)
    { 
        var view = GetPlayerViewByID(_PlayerID);
        return view.IsNULL() ? null : view.GiftView;
    }

    // Get rect for player (Rect need in WCS)
    public bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
    {
        if (_Player == null || _Player.Leave)
            return false;

        // Matched by account ID rather than place, and only among valid views.
        var view = m_PlayersView.FirstOrDefault(_V => _V.IsNotNULL() && _V.IsValid && _V.Player.Info.ID == _Player.Info.ID);

        if (view.IsNotNULL())
        {
            _Rect = view.RectInWCS;
            return true;
        }

        return false;
    }

    private void LateUpdate()
    {
        if (!m_Initialized)
            return;

        // Player views are positioned first, then chairs, then the subclass hook runs last.
        UpdatePlayerViewPositions();

        UpdateChairsView();

        OnLateUpdate();
    }

    protected virtual void OnLateUpdate()
    {}

    protected void UpdateButtonsColor(int _PlaceIndex, Color _Color)
    {
        // The range check uses the invite list alone and relies on both lists having equal length.
        if (_PlaceIndex < 0 || _PlaceIndex >= m_ChairsInv.Count)
            return;

        m_ChairsInv[_PlaceIndex].Color = _Color;
        m_ChairsSit[_PlaceIndex].Color = _Color;

        // A fully transparent button stops receiving input, so hidden-by-colour chairs cannot be
        // clicked.
        m_ChairsInv[_PlaceIndex].IgnoreEvents = Mathf.Approximately(_Color.a, 0f);
        m_ChairsSit[_PlaceIndex].IgnoreEvents = Mathf.Approximately(_Color.a, 0f);
    }

    protected void Create(TTable _Table)
    {
        // фиксируем геймплейный размер
        base.Create(_Table.RectInLCS);

        m_Table = _Table;

        // Other players' views and the chair buttons go under "root". The account's own view goes
        // under the separate "root_up" node.
        m_ViewRoot = UINode.Create(this, "root", RectInLCS, false);
        m_ViewRoot.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        
        m_OverViewRoot = UINode.Create(this, "root_up", RectInLCS, false);
    }

    protected void AddPlayerView(GUIPlayerView _PlayerView)
    {
        if (_PlayerView.IsNULL())
            return;

        // The account's view also observes the fast actions panel, when the table has one.
        if (_PlayerView.Player != null && _PlayerView.Player.Info != null && _PlayerView.Player.Info.IsAccount)
        {
            m_OverViewRoot.LinkChild(_PlayerView);

            if (Table.FastActionsPanel.IsNotNULL())
                _PlayerView.Observe(Table.FastActionsPanel);
        }
        else
            m_ViewRoot.LinkChild(_PlayerView);
        
        m_PlayersView.Add(_PlayerView);        
    }

    protected void RemovePlayerView(int _PlaceIndex)
    {
        var view = GetPlayerViewInternal(_PlaceIndex);

        if (view.IsNULL())
            return;

        // The view leaves the list before Remove(false), so later lookups no longer find it.
        m_PlayersView.Remove(view);

        // remove view, but child poll
        view.Remove(false);
    }

    protected bool IsPlaceFree(int _Index)
    {
        foreach (GUIPlayerView playerView in m_PlayersView)
        {
            // A place held by a leaving player counts as free.
            if (playerView.Player != null && playerView.Player.PlaceIndex == _Index && !playerView.Player.Leave)
                return false;
        }

        return true;
    }
    
    private void InviteToTable()
    {
        UIDialogTableInvite.Instantiate((SceneTable)m_Table);
    }

    private void ClampViewRect(UINode _View, Rect _Rect)
    {
        // Worked example with border 5: rect x = -20, width 100 gives alpha 1 + (5 - 20) / 100 =
        // 0.85 and x becomes 5. On a table 800 wide, xMax 820 gives alpha 1 - |795 - 820| / 100 =
        // 0.75 and x becomes 695. A rect inside the bounds keeps alpha 1.
        const float border = 5f;
        float newAlpha = 1f;

        if (IsOutOfBounds(_Rect, border))
        {
            if (_Rect.x < border)
                newAlpha = 1f + (Mathf.Min(0, border + _Rect.x)) / _Rect.width;
            else
                newAlpha = 1f - Mathf.Abs(m_Table.RectInLCS.width - border - _Rect.xMax) / _Rect.width;

            _Rect.x = Mathf.Clamp(_Rect.x, border, m_Table.RectInLCS.width - _Rect.width - border);
        }
        
        _View.Alpha = newAlpha;
        _View.Rect = _Rect;
    }

    protected GUIPlayerView GetPlayerViewInternal(int _PlaceIndex)
    {
        return m_PlayersView.FirstOrDefault(_View => _View.Player != null && _View.Player.PlaceIndex == _PlaceIndex);
    }

    protected GUIPlayerView GetPlayerViewByID(ulong _PlayerID)
    {
        return m_PlayersView.FirstOrDefault(_View => _View.Player != null && _View.Player.Info != null && _View.Player.Info.ID == _PlayerID);
    }

    private void CreateButtons()
    {
        // Single sessions get no chair buttons at all.
        if (!Table.Session.IsSingle)
        {
            for (int i = 0; i < PlayerPlacesCount; i++)
            {
                var sitStyle = SitButtonStyle;
                var invStyle = InviteButtonStyle;

                // Overwritten on every pass, so the last place's invite sprite width sets the size
                // for all buttons.
                m_ChairButtonSize = invStyle.SpriteSize.width;
                var rect = GetButtonRect(i);

                // Copying the loop counter gives each sit callback its own place. Capturing i
                // directly would make every button use the final value.
                var pickedPlace = i;

                var sitButton    = UIButton.Create(m_ViewRoot, "sit_button", rect, string.Empty, sitStyle, () => { SitToTable(pickedPlace); }, UIButtonHoverModificator.DarkeningEffect);
                var inviteButton = UIButton.Create(m_ViewRoot, "invite_button", rect, string.Empty, invStyle, InviteToTable, UIButtonHoverModificator.DarkeningEffect);

                m_ChairsSit.Add(sitButton);
                m_ChairsInv.Add(inviteButton);
            }
        }
        
        UpdateChairsView();
    }

    private bool IsOutOfBounds(Rect _Rect, float _Border = 0f)
    {
       // Clamping and fading apply only to a table that is not the current multiview slot while
       // multiview is enabled.
       if (MultiviewManager.Instance.CurrentSlot == m_Table.Slot)
            return false;

        if (!Account.instance.EnableMultiview)
            return false;

        // Inside means strictly clear of the border on both sides.
        if (_Rect.xMin > _Border && _Rect.xMax < m_Table.RectInLCS.width - _Border)
            return false;
        
        return true;
    }

    private void UpdatePlayerViewPositions()
    {
        // make a player view rects with clamping
        foreach (var playerView in m_PlayersView)
        {
            // Views without a player, or whose player is not in game, keep their last rect.
            if (playerView.IsNULL() || playerView.Player == null || !playerView.Player.InGame())
                continue;

            SetPlayerViewRect(playerView);
        }
    }

    private void UpdateChairsView()
    {
        if (m_ChairsSit == null || m_ChairsInv == null)
            return;

        for (int i = 0; i < m_ChairsSit.Count; i++)
        {
            var isFreePlace = IsPlaceFree(i);
            var isInviteButtonVisible = isFreePlace && IsInviteButtonVisible(i);
            var isSitButtonVisible = isFreePlace && IsSitButtonVisible(i);

            var buttonRect = GetButtonRect(i);

            // Buttons are touched only if they should show or are still active. A button that just
            // became hidden is deactivated once and then skipped on later frames.
            if (isInviteButtonVisible || m_ChairsInv[i].gameObject.activeSelf)
            {
                // set active appear rect
                m_ChairsInv[i].gameObject.SetActive(isInviteButtonVisible);
                ClampViewRect(m_ChairsInv[i], buttonRect);
            }

            if (isSitButtonVisible || m_ChairsSit[i].gameObject.activeSelf)
            {
                // set active appear rect
                m_ChairsSit[i].gameObject.SetActive(isSitButtonVisible);
                ClampViewRect(m_ChairsSit[i], buttonRect);
            }
        }
    }

    private void SetPlayerViewRect(GUIPlayerView _PlayerView)
    {
        if (_PlayerView.IsNULL() || _PlayerView.Player == null)
            return;

        var center         = GetPlayerViewPosition(_PlayerView.Player);
        var playerViewSize = PlayerViewRectSize;
        
        var rectWidth  = playerViewSize.x;
        var rectHeight = playerViewSize.y;
        // The rect is centred on the subclass position, with its size chosen by the HD flag.
        var rect       = new Rect(center.x - 0.5f * rectWidth, center.y - rectHeight * 0.5f, rectWidth, rectHeight);
        
        ClampViewRect(_PlayerView, rect);
    }

    private Rect GetButtonRect(int _Place)
    {
        var width  = m_ChairButtonSize;
        var height = m_ChairButtonSize;
        var center = GetButtonPosition(_Place);

        // A square of m_ChairButtonSize centred on the subclass button position.
        return new Rect(center.x - 0.5f * width, center.y - 0.5f * height, width, height);
    }
}
