/*
 * A horizontally paged container. A UIDraggable scroll holds a movable node whose children are the
 * visible pages, placed one view width apart. m_Pages keeps every page, hidden ones included, in
 * creation order. StackPages rebuilds the movable's children from that list, resizes the movable,
 * locks dragging for one page or fewer, recenters instantly and raises OnPageChanged. While the
 * user drags, OnUpdateScroll reports the nearest page as current; when dragging ends,
 * OnFinishScroll also recenters on a newly reached page. Page indices count only visible pages,
 * because they come from the movable's children.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class UIPageView : UINode
{

    /// <summary>
    /// Index among the movable's children, so it counts visible pages only.
    /// </summary>
    private int                 m_CurrentPageIndex;

    /// <summary>
    /// Every page in creation order, including hidden pages; this order decides layout.
    /// </summary>
    private List<UINode>        m_Pages;
    private UIDraggable         m_Scroll;

    /// <summary>
    /// Indexes the movable's children, so hidden pages are skipped; an out-of-range index throws
    /// from the List indexer.
    /// </summary>
    public UINode this[int _Index]
    {
        get
        {
            if (IsNULL(m_Scroll) || IsNULL(m_Scroll.Movable))
            {
                return null;
            }

            List<UINode> pages = m_Scroll.Movable.GetChilds();
            return pages[_Index];
        }
    }

    public int CurrentPageIndex
    {
        get
        {
            return m_CurrentPageIndex;
        }
    }

    public int Count
    {
        get
        {
            return IsNotNULL(m_Scroll) && IsNotNULL(m_Scroll.Movable) ? m_Scroll.Movable.GetChilds().Count : 0;
        }
    }

    public UIDraggable Scroll
    {
        get
        { 
            return m_Scroll;
        }
    }

    public event Action<int> OnPageChanged;

    public static UIPageView Create(UINode _Group, string _ID, Rect _Rect, int _PageCount)
    {
        UIPageView ret = UITools.CreateObject<UIPageView>(_Group, _ID);
        ret.Create(_Rect, _PageCount);
        return ret;
    }

    /// <summary>
    /// The page is first parented to the scroll; StackPages then moves it into the movable because
    /// it is active.
    /// </summary>
    public UINode CreatePage()
    {
        if (m_Pages == null)
        {
            return null;
        }

        UINode node = UINode.Create(m_Scroll, "page_" + m_Pages.Count, m_Scroll.RectInLCS);
        m_Pages.Add(node);

        StackPages();

        return node;
    }

	public void SetPageVisible(UINode _Page, bool _Visible)
    {
        // Ignores pages that this view does not own and requests that would not change visibility,
        // avoiding a needless relayout.
        if (m_Pages == null || !m_Pages.Contains(_Page) || IsNULL(_Page) || _Page.gameObject.activeSelf == _Visible)
        {
            return;
        }

        _Page.gameObject.SetActive(_Visible);

        StackPages();
    }

    private void Create(Rect _Rect, int _PageCount)
    {
        base.Create(_Rect);

        m_Pages = new List<UINode>();

        // Drags only along the x axis.
        m_Scroll = UIDraggable.Create(this, "scroll", RectInLCS, Vector2.right, UIDraggable.DraggableBehavior.Auto);
        m_Scroll.OnUpdate += (bool _Instant, bool _Scrolled) => { OnUpdateScroll(); };
        m_Scroll.OnFinish += (bool _Instant) => { OnFinishScroll(); };

        for (int i = 0; i < _PageCount; ++i)
        {
            // Created without a parent; StackPages links them into the movable.
            UINode node = UINode.Create(null, "page_" + m_Pages.Count, m_Scroll.RectInLCS);
            m_Pages.Add(node);
        }

        StackPages();
    }

    private void OnUpdateScroll()
    {
        if (IsNULL(m_Scroll) || IsNULL(m_Scroll.Movable))
        {
            return;
        }

        int index = GetPageIndex();
        int qty   = m_Scroll.Movable.GetChilds().Count;
        // Ignores "no nearest page" (-1) and an unchanged index, so OnPageChanged fires only on a
        // real change.
        if (index == m_CurrentPageIndex || index < 0 || index >= qty)
        {
            return;
        }

        m_CurrentPageIndex = index;

        if (OnPageChanged != null)
        {
            OnPageChanged(index);
        }
    }

    private void OnFinishScroll()
    {
        if (IsNULL(m_Scroll) || IsNULL(m_Scroll.Movable))
        {
            return;
        }

        int index = GetPageIndex();
        int qty = m_Scroll.Movable.GetChilds().Count;
        if (index == m_CurrentPageIndex || index < 0 || index >= qty)
        {
            return;
        }

        m_CurrentPageIndex = index;
        // Snaps the scroll onto the page where the drag ended.
        m_Scroll.Recenter(m_CurrentPageIndex);

        if (OnPageChanged != null)
        {
            OnPageChanged(index);
        }
    }

    /// <summary>
    /// Position of the scroll's closest child among the movable's children, or -1 when none
    /// matches.
    /// </summary>
    private int GetPageIndex()
    {
        int index = -1;

        if (IsNULL(m_Scroll) || IsNULL(m_Scroll.Movable))
        {
            return index;
        }

        UINode closest = m_Scroll.GetClosestChild();
        List<UINode> childs = m_Scroll.Movable.GetChilds();
        for (int i = 0; i < childs.Count; i++)
        {
            if (IsEqual(closest, childs[i]))
            {
                index = i;
                break;
            }
        }

        return index;
    }

    private void StackPages()
    {
        if (IsNULL(m_Scroll) || IsNULL(m_Scroll.Movable) || m_Pages == null)
        {
            return;
        }
       
        // Moves every current page back under the scroll, detaching it from the movable, so hidden
        // pages drop out before the active ones are relinked in m_Pages order.
        List<UINode> childs = m_Scroll.Movable.GetChilds();
        foreach (UINode child in childs)
        {
            m_Scroll.LinkChild(child);
        }
        
        // Example: three visible pages in a 300-wide view get offsets 0, 300 and 600, and the
        // movable becomes 900 wide.
        float step          = RectInLCS.width;
        float offset        = 0.0f;
        foreach (UINode page in m_Pages)
        {
            if (IsNULL(page) || !page.gameObject.activeSelf)
            {
                continue;
            }

            page.Offset = new Vector2(offset, 0.0f);
            offset      += step;

            m_Scroll.Movable.LinkChild(page);
        }

        int count = m_Scroll.Movable.GetChilds().Count;

        Rect rect = m_Scroll.Movable.Rect;
        rect.width = count * step;
        m_Scroll.Movable.Rect = rect;

        // A single page, or none, cannot be dragged.
        m_Scroll.Lock = count <= 1;

        // Recomputed after relayout because indices shift when pages are shown or hidden.
        // OnPageChanged is raised even when the index is unchanged, and the index may be -1 with
        // no visible page.
        m_CurrentPageIndex = GetPageIndex();
        m_Scroll.Recenter(m_CurrentPageIndex, true);

        if (OnPageChanged != null)
        {
            OnPageChanged(m_CurrentPageIndex);
        }
    }

}
