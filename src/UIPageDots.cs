/*
 * Draws one dot per page of a UIDraggable's movable content and marks the dot of the page nearest
 * the view as Selected. Update polls the page count every frame. When the count changes, all dots
 * are hidden, and then, for two or more pages, dots are reactivated or created, laid out in a
 * centered row and reselected. After that, selection follows the draggable's OnUpdate event, which
 * is subscribed in Create and unsubscribed in DoDestroy. Dot images are hidden and reused rather
 * than destroyed.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIPageDots : UINode
{

    /// <summary>
    /// Supplies the sprite size used for layout and the style of newly created dots.
    /// </summary>
    private UIStyle m_Style;
    /// <summary>
    /// Horizontal space on each side of a dot, so adjacent dots are twice this apart.
    /// </summary>
    private float   m_Padding;


    private UIDraggable     m_Draggable;
    /// <summary>
    /// Last seen page count; it starts at 0, so zero pages never trigger a rebuild.
    /// </summary>
    private int             m_PagesQty;
    /// <summary>
    /// Page last marked selected, cached so repeated draggable updates with the same nearest page
    /// change nothing.
    /// </summary>
    private UINode          m_Closest;
    /// <summary>
    /// May hold more dots than there are pages; the extra ones stay inactive.
    /// </summary>
    private List<UIImage>   m_Dots;

    
    public static UIPageDots Create(UINode _Group, string _ID, Rect _Rect, UIDraggable _Draggable)
    {
        return Create(_Group, _ID, _Rect, UIRender.GetStyle("page_dot"), 4.0f, _Draggable);
    }

    public static UIPageDots Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, float _Padding, UIDraggable _Draggable)
    {
        UIPageDots ret = UITools.CreateObject<UIPageDots>(_Group, _ID);
        ret.Create(_Rect, _Style, _Padding, _Draggable);
        return ret;
    }

    private void Update()
    {
        UpdatePagesQuantity();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        if (IsNotNULL(m_Draggable))
        {
            // Removes the handler added in Create so the draggable no longer calls into this node.
            m_Draggable.OnUpdate -= OnDraggableOffsetUpdated;
        }
    }

    private void Create(Rect _Rect, UIStyle _Style, float _Padding, UIDraggable _Draggable)
    {
        base.Create(_Rect);

        m_Style         = _Style;
        m_Padding       = _Padding;
        m_Draggable     = _Draggable;
        // The list must exist before UpdatePagesQuantity, because CreateDots returns early while
        // it is null.
        m_Dots          = new List<UIImage>();
        
        UpdatePagesQuantity();

        if (IsNotNULL(m_Draggable))
        {
            m_Draggable.OnUpdate += OnDraggableOffsetUpdated;
        }
    }

    private void UpdatePagesQuantity()
    {
        if (IsNULL(m_Draggable))
        {
            return;
        }

        // Pages are the children of the draggable's movable node, so a count change there drives
        // the rebuild.
        int pagesQty = m_Draggable.Movable.GetChilds().Count;
        if (pagesQty == m_PagesQty)
        {
            return;
        }

        m_PagesQty  = pagesQty;
        // Cleared so that UpdatePageSelected cannot skip on a stale match and will restyle the
        // rebuilt dots.
        m_Closest   = null;

        DisableDots();

        // With zero or one page, every dot stays hidden.
        if (m_PagesQty > 1)
        {
            CreateDots();
            StackDots();
            UpdatePageSelected();
        }
    }
    
    private void OnDraggableOffsetUpdated(bool _Instant, bool _Scrolled)
    {
        UpdatePageSelected();
    }

    private void UpdatePageSelected()
    {
        // Reached only when m_Draggable is set, either from UpdatePagesQuantity after its null
        // check or from the event subscribed in Create.
        UINode closest = m_Draggable.GetClosestChild();
        if (IsEqual(closest, m_Closest))
        {
            return;
        }

        m_Closest = closest;

        // Stays -1 when there is no nearest page, which leaves every dot Normal.
        int closestIndex = -1;
        if (IsNotNULL(m_Closest))
        {
            List<UINode> childs = m_Draggable.Movable.GetChilds();
            for (int i = 0; i < childs.Count; ++i)
            {
                if (IsEqual(childs[i], closest))
                {
                    closestIndex = i;
                    break;
                }
            }
        }


        for (int i = 0; i < m_Dots.Count; ++i)
        {
            if (IsNotNULL(m_Dots[i]))
            {
                m_Dots[i].State = (i == closestIndex) ? UIStyleStateType.Selected : UIStyleStateType.Normal;
            }
        }
    }

    private void DisableDots()
    {
        if (m_Dots == null || m_Dots.Count == 0)
        {
            return;
        }

        foreach (UIImage dot in m_Dots)
        {
            if (IsNotNULL(dot))
            {
                dot.gameObject.SetActive(false);
            }
        }
    }

    private void CreateDots()
    {
        if (m_Dots == null)
        {
            return;
        }
        
        UISize size = m_Style.SpriteSize;
        for (int i = 0; i < m_PagesQty; ++i)
        {
            // Existing dots are reused by position and reset to Normal; missing ones are appended
            // as new images.
            if (i < m_Dots.Count && IsNotNULL(m_Dots[i]))
            {
                m_Dots[i].gameObject.SetActive(true);
                m_Dots[i].State = UIStyleStateType.Normal;
            }
            else
            {
                UIImage dot = UIImage.Create(this, "dot_" + i, new Rect(0.0f, 0.0f, size.width, size.height), m_Style);
                m_Dots.Add(dot);
            }
        }
    }

    private void StackDots()
    {
        if (m_Dots == null || m_Dots.Count == 0)
        {
            return;
        }
        
        UISize size = m_Style.SpriteSize;
        // One slot is the sprite width plus padding on both sides.
        float width = size.width + m_Padding * 2.0f;
        
        // The row of m_PagesQty slots is centered. Example: 3 pages, sprite width 10, padding 4
        // gives slot 18, row 54, first x = center - 27 + 4 = center - 23, dots at -23, -5, 13, the
        // last ending at +23.
        Vector2 pos = new Vector2(
            RectInLCS.center.x - m_PagesQty * width / 2.0f + m_Padding,
            RectInLCS.center.y - size.height / 2.0f);

        foreach (UIImage dot in m_Dots)
        {
            // Only active dots take a slot, so the leftover hidden dots do not widen the row.
            if (IsNotNULL(dot) && dot.gameObject.activeSelf)
            {
                dot.Offset = pos;
                pos.x += width;
            }
        }
    }

}
