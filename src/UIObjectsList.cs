/*
 * Runs a scrollable list whose items come from an asynchronous search callback and whose row views
 * are created on demand, only while they fit in the visible area. A search stamps a new query id,
 * clears the layout state and calls the FindItemsDelegate. The response is dropped unless its id
 * still matches; otherwise the view cache is reconciled, the selector is updated and rows are laid
 * out. Layout grows a movable rect inside a UIDraggable from two cursors, one walking back from
 * m_FirstID and one forward from m_LastID, and drag updates re-run that growth. Selection goes
 * through an ISelector, which rows reach via the Selector action they are given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UIObjectsList : UINode
{
    public const string DEFAULT_OBJECT_STYLE = "table_cell_toggle";

    public const string DEFAULT_BORDER_STYLE = "table_cell_empty";

    /// <summary>
    /// Called with true when a search starts and with false once its response has been applied;
    /// dropped responses never trigger the false call.
    /// </summary>
    public Action<bool> OnStartRequest;

    private UIDraggable m_ItemsView;

    private UIScrollView m_ScrollView;

    /// <summary>
    /// Holds the items of the last applied response. It is null from the start of a search until
    /// that search's response arrives, and layout does nothing while it is null.
    /// </summary>
    private ArrayList m_Items;

    /// <summary>
    /// The row laid out furthest back, paired with m_FirstID, the next index to lay out going
    /// backwards. An m_FirstID of -1 means nothing is left before it.
    /// </summary>
    private UIObjectsListItem m_FirstItem;

    private int m_FirstID;

    /// <summary>
    /// The row laid out furthest forward, paired with m_LastID, the next index to lay out going
    /// forwards.
    /// </summary>
    private UIObjectsListItem m_LastItem;

    private int m_LastID;

    private UIObjectsListBorder m_BorderTop;

    private UIObjectsListBorder m_BorderButtom;

    private bool m_Vertical;

    private ISelector m_Selector;

    private string m_Query = string.Empty;

    /// <summary>
    /// Incremented on each search. Responses carrying any other id are ignored, and rows stamped
    /// with this id count as current.
    /// </summary>
    private int m_LastQueryID;

    /// <summary>
    /// Row views keyed by item object, so an item equal to one from an earlier query reuses its
    /// view across non-reset searches.
    /// </summary>
    private Dictionary<object, UIObjectsListItem> m_Cache = new Dictionary<object, UIObjectsListItem>();

    private string m_ObjectStyle;

    private CreateViewDelegate m_CreateView;

    private FindItemsDelegate m_FindItems;

    public delegate UIObjectsListItem CreateViewDelegate(UINode _Group, string _ObjectStyle, object _Item, int _Index);
    public delegate void FindItemsDelegate(string _Query, int _QueryID, bool _Reset, ResponseDelegate _Response);
    public delegate void ResponseDelegate(ArrayList _Items, int _QueryID, bool _Reset);
    public delegate bool SelectItemDelegate(object _Item);

    public interface ISelector
    {
        void SelectItem(UIObjectsListItem _View, object _Item);
        void DisplayView(UIObjectsListItem _View, object _Item);
        void UpdateItems(ArrayList _Items, bool _Reset);
    }

    /// <summary>
    /// Keeps one selected item and its view, and marks that view with Enabled = true. The item can
    /// be known before its view exists; DisplayView attaches the view once that row is laid out.
    /// </summary>
    public sealed class SingleSelector : ISelector
    {
        private Action<object> m_Select;
        private bool m_AutoSelect;
        private UIObjectsListItem m_SelectedView;
        private object m_SelectedItem;

        public UIObjectsListItem SelectedView { get { return m_SelectedView; } }
        public object SelectedItem { get { return m_SelectedItem; } }

        public SingleSelector(bool _AutoSelect, Action<object> _Select)
        {
            m_AutoSelect = _AutoSelect;
            m_Select = _Select;
        }

        public void SelectItem(UIObjectsListItem _View, object _Item)
        {
            // The highlighted view is swapped even when the item is unchanged, so an item that was
            // selected without a view can gain one later.
            if (_View.IsNotEqual(m_SelectedView))
            {
                if (m_SelectedView.IsNotNULL()) m_SelectedView.Enabled = false;
                m_SelectedView = _View;
                if (m_SelectedView.IsNotNULL()) m_SelectedView.Enabled = true;
            }

            // The callback fires only when the item itself changes, not when only its view is
            // attached.
            if (_Item.Equals(m_SelectedItem)) return;

            m_SelectedItem = _Item;
            if (m_Select != null) m_Select(_Item);
        }

        public void DisplayView(UIObjectsListItem _View, object _Item)
        {
            if (_Item.Equals(m_SelectedItem)) SelectItem(_View, _Item);
        }

        public void UpdateItems(ArrayList _Items, bool _Reset)
        {
            if (m_SelectedView.IsNotNULL()) m_SelectedView.Enabled = false;
            m_SelectedView = null;

            // On a non-reset update the previous selection is kept only if an equal item is still
            // in the new list. If several items are equal to it, the last one found is kept.
            if (!_Reset)
            {
                object findselected = null;
                if (_Items != null)
                    foreach (object item in _Items)
                        if (item.Equals(m_SelectedItem)) findselected = item;
                m_SelectedItem = findselected;
            }
            else
            {
                m_SelectedItem = null;
            }

            // With auto-select on and nothing kept, the first item is selected with no view. Its
            // row gets highlighted later, when DisplayView reaches it.
            if (m_AutoSelect && m_SelectedItem == null && _Items != null && _Items.Count > 0)
                SelectItem(null, _Items[0]);
        }
    }

    public UIObjectsList() { }

    public static UIObjectsList Create(UINode _Group, string _ID, Rect _Rect,
        FindItemsDelegate _FindItems, CreateViewDelegate _CreateView, ISelector _Selector,
        string _ObjectStyle = DEFAULT_OBJECT_STYLE, string _BorderStyle = DEFAULT_BORDER_STYLE,
        bool _UseScrollView = true, UIDraggable.DraggableBehavior _Behavior = UIDraggable.DraggableBehavior.None, bool _Vertical = true)
    {
        var view = UITools.CreateObject<UIObjectsList>(_Group, _ID);
        view.Create(_Rect, _FindItems, _CreateView, _Selector, _ObjectStyle, _BorderStyle, _UseScrollView, _Behavior, _Vertical);
        return view;
    }

    public ArrayList Items { get { return m_Items; } }
    public UIDraggable Draggable { get { return m_ItemsView; } }

    protected override void DoDisable()
    {
        base.DoDisable();

        if (m_ItemsView.IsNotNULL()) m_ItemsView.ResetMoves();
    }

    public void UpdateOffset(Vector2 _DeltaOffset, bool _Immediate = false)
    {
        if (m_ItemsView.IsNULL()) return;
        m_ItemsView.UpdateOffsetWithSpringTarget(_DeltaOffset);
        DisplayObjectItems(_Immediate);
    }

    public void SearchAgainUsingLastQuery(bool _Reset = false)
    {
        SearchObjects(m_Query, _Reset);
    }

    public void SearchManual(string _Query, bool _Reset = true)
    {
        SearchObjects(_Query, _Reset);
    }

    /// <summary>
    /// Walks m_Items in order and selects the first item the predicate accepts, passing its cached
    /// view, or null when no row exists for it yet. Returns false when nothing matches, when there
    /// are no items, or when no selector is set.
    /// </summary>
    public bool SelectItem(SelectItemDelegate _SelectItem)
    {
        if (_SelectItem != null && m_Items != null)
            foreach (object item in m_Items)
                if (_SelectItem(item) && m_Selector != null)
                {
                    UIObjectsListItem view = null;
                    m_Cache.TryGetValue(item, out view);
                    m_Selector.SelectItem(view, item);
                    return true;
                }
        return false;
    }

    public bool SelectFirstOrDefault(SelectItemDelegate _SelectItem)
    {
        // When the predicate matched nothing and the list is not empty, the first item is selected
        // instead.
        if (SelectItem(_SelectItem)) return true;
        if (_SelectItem != null && m_Items != null && m_Items.Count > 0)
            return SelectItem((object _Item) => { return true; });
        return false;
    }

    protected virtual void Create(Rect _Rect,
        FindItemsDelegate _FindItems, CreateViewDelegate _CreateView, ISelector _Selector,
        string _ObjectStyle, string _BorderStyle, bool _UseScrollView, UIDraggable.DraggableBehavior _Behavior, bool _Vertical)
    {
        base.Create(_Rect);

        m_FindItems = _FindItems;
        m_CreateView = _CreateView;
        m_ObjectStyle = _ObjectStyle;
        m_Selector = _Selector;
        m_Vertical = _Vertical;

        // The draggable moves only along the list axis. Its movable rect starts empty at the
        // origin, with zero height in a vertical list or zero width in a horizontal one, and grows
        // as rows are added.
        m_ItemsView = UIDraggable.Create(this, "list", RectInLCS, m_Vertical ? Vector2.up : Vector2.right, _Behavior);
        m_ItemsView.Movable.RectInLCS = m_Vertical ? new Rect(0, 0, RectInLCS.width, 0) : new Rect(0, 0, 0, RectInLCS.height);
        // Dragging triggers DisplayObjectItems, so new rows are created as they scroll into view.
        m_ItemsView.OnUpdate += DisplayObjectItems;

        if (_UseScrollView) m_ScrollView = UIScrollView.Create(this, "scroll_view", RectInLCS, m_ItemsView, new Vector2(-10f, 0f), UIScrollView.Oreintation.Vertical);

        // Bord-Stuff
        if (!string.IsNullOrEmpty(_BorderStyle))
        {
            // The borders are children of the draggable, so they move with the rows; UpdateBorders
            // then keeps them just before and just after the laid-out rows.
            m_BorderTop = UIObjectsListBorder.Create(m_ItemsView, "border_top", new Rect(0f, -RectInLCS.height * 0.5f, RectInLCS.width, UICamera.height * 2f), _BorderStyle);
            m_BorderButtom = UIObjectsListBorder.Create(m_ItemsView, "border_buttom", new Rect(0f, RectInLCS.height * 0.5f, RectInLCS.width, UICamera.height * 3f), _BorderStyle);
        }
    }

    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        base.UpdateSizes(_Prev, _New);

        if (m_ItemsView.IsNotNULL()) m_ItemsView.Rect = RectInLCS;
        if (m_ScrollView.IsNotNULL()) m_ScrollView.Rect = RectInLCS;
        if (m_BorderTop.IsNotNULL()) m_BorderTop.Rect = new Rect(0, -RectInLCS.height * 0.5f, RectInLCS.width, UICamera.height * 2f);
        if (m_BorderButtom.IsNotNULL()) m_BorderButtom.Rect = new Rect(0, RectInLCS.height * 0.5f, RectInLCS.width, UICamera.height * 3f);

        // Layout runs again immediately so that rows fill a larger area after a resize.
        DisplayObjectItems(true);
    }

    private void SearchObjects(string _Query, bool _Reset)
    {
        // Clearing m_Items stops layout until the response arrives. The cursors are set so the
        // backward walk does nothing (index -1) and the forward walk starts at item 0.
        m_Items = null;

        m_Query = _Query;

        m_LastItem = null;
        m_FirstItem = null;

        m_FirstID = -1;
        m_LastID = 0;

        ++m_LastQueryID;

        if (OnStartRequest != null) OnStartRequest(true);
        if (m_FindItems != null) m_FindItems(_Query, m_LastQueryID, _Reset, FindItemsResponse);
    }

    private void FindItemsResponse(ArrayList _Items, int _QueryID, bool _Reset)
    {
        // The response can arrive after this node is gone; in that case nothing is touched.
        if (this.IsNULL()) return;

        // check the race condition. Drop queries that are arrived too late.
        if (m_LastQueryID != _QueryID) return;

        if (!_Reset)
        {
            bool foundvisible = false;

            // detect the visible view
            foreach (var view in m_Cache.Values)
            {
                if (view.IsNULL()) continue;

                // skip invisible items
                if (!view.gameObject.activeSelf) continue;

                // check the view visibility
                if (m_ItemsView.IsVisible(view))
                {
                    foundvisible = true;

                    // The visible row becomes the anchor: the forward walk starts at its index and
                    // the backward walk at the index before it. If its index was 5, row 5 is
                    // placed first at its old position and rows 4, 3 and so on are placed before
                    // it.
                    m_FirstID = view.Index - 1;
                    m_LastID = view.Index;
                    // The movable rect is collapsed to the top (left in a horizontal list) of the
                    // visible view, so items are laid out again around it.
                    m_ItemsView.Movable.RectInLCS = m_Vertical ? new Rect(0f, view.Rect.yMin, RectInLCS.width, 0f) : new Rect(view.Rect.xMin, 0f, 0f, RectInLCS.height);
                    break;
                }
            }

            if (!foundvisible)
            {
                m_ItemsView.Movable.RectInLCS = m_Vertical ? new Rect(0, 0, RectInLCS.width, 0) : new Rect(0, 0, 0, RectInLCS.height);
            }

            // Views of items still in the results are stamped with the current query id and
            // hidden. This lets them survive the cleanup below and be shown again when layout
            // reaches them.
            foreach (var item in _Items)
            {
                UIObjectsListItem view = null;
                m_Cache.TryGetValue(item, out view);

                if (view.IsNotNULL() && view.QueryID != m_LastQueryID)
                {
                    view.QueryID = m_LastQueryID;
                    view.gameObject.SetActive(false);
                }
            }

            // clear views can not be updated
            foreach (var view in m_Cache.Values)
            {
                if (view.IsNotNULL() && view.QueryID != m_LastQueryID)
                {
                    view.Remove(-1f);
                }
            }
        }
        else
        {
            // A reset drops every cached view reference and returns the draggable to its start, so
            // rows are rebuilt from item 0.
            m_Cache.Clear();

            // reset view position
            m_ItemsView.Reset();
            m_ItemsView.Movable.RectInLCS = m_Vertical ? new Rect(0, 0, RectInLCS.width, 0) : new Rect(0, 0, 0, RectInLCS.height);
        }

        m_Items = _Items;

        if (OnStartRequest != null) OnStartRequest(false);

        // The selector sees the new items before rows are laid out, so DisplayView can highlight a
        // kept or auto-selected item as soon as its row appears.
        if (m_Selector != null) m_Selector.UpdateItems(m_Items, _Reset);

        DisplayObjectItems(true);
    }

    private void DisplayObjectItems(bool _Immediate, bool _Scrolled = false)
    {
        if (m_Items == null) return;
        if (m_ItemsView.IsNULL()) return;

        // The backward walk runs first and the forward walk second. Each stops once its last row
        // reaches past the list's edge or its index runs out.
        DisplayObjectItems(ref m_FirstItem, ref m_FirstID, -1);
        DisplayObjectItems(ref m_LastItem, ref m_LastID, +1);

        UpdateBorders();
    }

    private void DisplayObjectItems(ref UIObjectsListItem _PrevItem, ref int _Index, int _Step)
    {
        // A null previous row forces at least one row per walk whenever an index is available.
        // After that, rows are added while the last one still ends inside the list's world rect.
        while ((_PrevItem.IsNULL() || ShouldGenerateMore(_PrevItem, _Step)) && _Index >= 0 && _Index < m_Items.Count)
        {
            int id = _Index;
            object item = m_Items[_Index];
            _Index += _Step;

            // Each view comes from the cache or, failing that, from the CreateViewDelegate. If the
            // delegate returns null, the item is skipped but the index has already advanced.
            _PrevItem = null;
            m_Cache.TryGetValue(item, out _PrevItem);

            if (_PrevItem.IsNULL())
            {
                m_Cache[item] = _PrevItem = m_CreateView(m_ItemsView.Movable, m_ObjectStyle, item, id);
            }

            if (_PrevItem.IsNULL()) continue;

            _PrevItem.gameObject.SetActive(true);

            _PrevItem.Index = id;
            _PrevItem.QueryID = m_LastQueryID;
            // Each shown row is stamped with the current query id and with its index, which
            // SelectView later uses to find the item again.
            _PrevItem.Selector = GetSelectViewAction();

            if (m_Selector != null) m_Selector.DisplayView(_PrevItem, item);

            var parentrect = m_ItemsView.Movable.RectInLCS;
            var itemrect = _PrevItem.Rect;

            // Going backwards, the row is placed just before the movable rect and the rect is
            // extended by the row's size; going forwards, the row is placed just after it.
            // Vertical example with 80-high rows, starting from an empty rect at 0: forward rows
            // land at 0 and 80 and the rect spans 0 to 160; a backward row then lands at -80 and
            // the rect spans -80 to 160.
            if (_Step < 0)
            {
                _PrevItem.Rect = m_Vertical ? new Rect(parentrect.xMin, parentrect.yMin - itemrect.height, itemrect.width, itemrect.height) 
                                            : new Rect(parentrect.xMin - itemrect.width, parentrect.yMin, itemrect.width, itemrect.height);

                m_ItemsView.Movable.RectInLCS = m_Vertical ? Rect.MinMaxRect(parentrect.xMin, parentrect.yMin - itemrect.height, parentrect.xMax, parentrect.yMax)
                                                           : Rect.MinMaxRect(parentrect.xMin - itemrect.width, parentrect.yMin, parentrect.xMax, parentrect.yMax);
            }
            else
            {
                _PrevItem.Rect = m_Vertical ? new Rect(parentrect.xMin, parentrect.yMax, itemrect.width, itemrect.height) 
                                            : new Rect(parentrect.xMax, parentrect.yMin, itemrect.width, itemrect.height);

                m_ItemsView.Movable.RectInLCS = m_Vertical ? Rect.MinMaxRect(parentrect.xMin, parentrect.yMin, parentrect.xMax, parentrect.yMax + itemrect.height)
                                                           : Rect.MinMaxRect(parentrect.xMin, parentrect.yMin, parentrect.xMax + itemrect.width, parentrect.yMax);
            }
        }
    }

    private bool ShouldGenerateMore(UINode _Node, int _Step)
    {
        // Backward walk: the row's leading edge is still past the list's leading edge in world
        // coordinates, so there is room before it. Forward walk: the row's trailing edge has not
        // yet reached the list's trailing edge.
        return m_Vertical ? (_Step < 0 ? _Node.RectInWCS.yMin > RectInWCS.yMin : _Node.RectInWCS.yMax < RectInWCS.yMax) 
                          : (_Step < 0 ? _Node.RectInWCS.xMin > RectInWCS.xMin : _Node.RectInWCS.xMax < RectInWCS.xMax);
    }

    private void UpdateBorders()
    {
        // The top border sits its own height before the movable rect and the bottom border at the
        // rect's end; both are shifted only on the y axis.
        if (m_BorderTop.IsNotNULL()) m_BorderTop.Offset = new Vector2(0, m_ItemsView.Movable.Rect.yMin - m_BorderTop.Rect.height);
        if (m_BorderButtom.IsNotNULL()) m_BorderButtom.Offset = new Vector2(0, m_ItemsView.Movable.Rect.yMax);
    }

    private Action<UIObjectsListItem> GetSelectViewAction()
    {
        // Without a selector, rows get no Selector action, and UIObjectsListItem then handles none
        // of their touches.
        if (m_Selector == null) return null;
        return new Action<UIObjectsListItem>(SelectView);
    }

    private void SelectView(UIObjectsListItem _View)
    {
        if (m_Items == null) return;
        if (_View.IsNULL()) return;
        if (m_Selector == null) return;
        // An index outside the current items is ignored.
        if (_View.Index >= 0 && _View.Index < m_Items.Count) m_Selector.SelectItem(_View, m_Items[_View.Index]);
    }
}
