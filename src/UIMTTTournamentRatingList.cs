/*
 * Abstract base for a scrollable rating list: a tinted background, a header row of labels and a
 * UIObjectsList whose search and item creation come from subclasses. Subclasses also decide
 * whether a pinned "my view" item exists and where the player's own row lies in the list. Update
 * and DoEnable call MoveMyView, which shows the pinned item only while the scroll position is past
 * a configured skip distance and the own row is still below the visible area.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UIMTTTournamentRatingList : UINode
{
    protected const    int                    HEADER_HEIGHT  = 24;

    protected const    float                  ITEM_HEIGHT    = 68;

    protected const    float                  SHADOW_OFFSET  = 12;

    protected const    float                  SEP_HEIGHT     = 52;


    protected MTTRatingInfo                   m_Tournament;
    private UINode                            m_Header;
    private UIImage                           m_Background;
    /// <summary>
    /// Stays null when the subclass has no own row or the row lies before the skip distance;
    /// MoveMyView then does nothing.
    /// </summary>
    private UINode                            m_MyView;
    private UIDraggable                       m_ListDraggable;
    /// <summary>
    /// Scroll distance that must be passed before the pinned item can appear; m_MyViewPos is the
    /// own row's position from ComputeMyViewPosition.
    /// </summary>
    private float                             m_MyViewOffset;
    private float                             m_MyViewPos;

    /// <summary>
    /// Needs one more entry than HeaderTexts, because each label spans from its position to the
    /// next one.
    /// </summary>
    protected abstract float[]                HeaderPositions  { get; } 

    protected abstract string[]               HeaderTexts      { get; }


    Color32                                   BackgroundColor  => this.HasVipSuffix() ? new Color32(133, 17, 17, 255) : new Color32(14, 87, 140, 255);


    void Update()
    {
        MoveMyView();
    }


    protected override void DoEnable()
    {
        MoveMyView();
    }


    protected void Create(Rect _Rect, MTTRatingInfo _Tournament)
    {
        Create(_Rect);
        m_Tournament = _Tournament;
        m_Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("white_pattern"));
        m_Background.Color = BackgroundColor;
        // The list comes first so m_ListDraggable is set before the pinned item, which MoveMyView
        // positions from it, is created.
        CreateList();
        CreateHeader();
        CreateMyView();
    }


    void CreateHeader()
    {
        m_Header = Create(this, "header", new Rect(0, 0, RectInLCS.width, HEADER_HEIGHT));
        
        // The header background is 36 tall, taller than the 24-high header node.
        UIImage.Create(m_Header, "background",  new Rect(0, 0, m_Header.RectInLCS.width, 36), UIRender.GetStyle("tournaments_rating_separator_ver_full"));

        // Texts
        for (var i = 0; i < HeaderTexts.Length; ++i)
        {
            // Example: positions {0, 100, 300} with two texts give labels spanning 0 to 100 and
            // 100 to 300.
            UIText.Create(m_Header, "place",   new Rect(HeaderPositions[i], 0f, HeaderPositions[i + 1] - HeaderPositions[i], HEADER_HEIGHT), HeaderTexts[i], GetHeaderTextStyle(i));
        }
    }


    void CreateList()
    {
        // The list fills the node below the header strip.
        var list = UIObjectsList.Create(this, "rating_list", new RectOffset(0, 0, HEADER_HEIGHT, 0).Remove(RectInLCS),
            FindItems, CreateItem, null, null, "tournaments_rating_background_player", false);
        list.SearchAgainUsingLastQuery(true);
        m_ListDraggable = list.Draggable;
    }


    protected virtual UIStyle         GetHeaderTextStyle(int _HeaderIndex)
    {
        return UIRender.GetStyle("tournaments_rating_separator_text");
    }


    void CreateMyView()
    {
        if (!HasMyView())
        {
            return;
        }

        m_MyViewPos = ComputeMyViewPosition();
        // Skip distance is the node height times the configured screen count, e.g. 500 * 2 = 1000;
        // an own row before that gets no pinned item.
        m_MyViewOffset = Rect.height * RemoteConfig.TournamentRatingOverallSkipScreens;
        if (m_MyViewOffset > m_MyViewPos)
        {
            return;
        }

        m_MyView = CreateMyViewItem();
        // Hidden until MoveMyView decides it should show.
        m_MyView.gameObject.SetActive(false);
    }


    void MoveMyView()
    {
        if (m_MyView.IsNULL())
        {
            return;
        }

        // Scroll position is the negated vertical offset of the list's draggable content.
        var pos = -m_ListDraggable.Movable.Offset.y;
        // Hidden before the skip distance, and once the bottom of the visible range reaches the
        // own row, which is then visible in the list.
        if (pos < m_MyViewOffset || pos + RectInLCS.height >= m_MyViewPos)
        {
            m_MyView.gameObject.SetActive(false);
            return;
        }

        m_MyView.gameObject.SetActive(true);

        // Slides up over the first ITEM_HEIGHT pixels past the skip distance, then stays put.
        // Example: 30 pixels past gives y = height - 30; 100 past gives height - 68.
        m_MyView.Offset = new Vector2(0, Rect.height - Mathf.Min(pos - m_MyViewOffset, ITEM_HEIGHT));
    }  


    protected abstract void         FindItems(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response);
    protected abstract UIObjectsListItem CreateItem(UINode _Group, string _ObjectStyle, object _Item, int _Index);
    protected abstract UINode            CreateMyViewItem();
    protected abstract float             ComputeMyViewPosition();
    protected abstract bool              HasMyView();

    public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
    {
        base.AttachAttribute(_TypeID, _Attribute);
        // Reapplies the background tint, which depends on the VIP suffix, once the background
        // exists.
        if (_Attribute is UIAttributeForceSuffix && m_Background.IsNotNULL())
        {
            m_Background.Color = BackgroundColor;
        }
    }
}
