/*
 * Builds a tabbed dialog: a strip of tab headers above a framed content area, where each page's
 * content is built through a creation callback the first time that page is shown, or all at once
 * when preloading. Create gives each page two header nodes, an inactive one with a button that
 * calls SwitchToPage and an active one without a button, plus a badge fed by the page's callbacks.
 * SwitchToPage keeps the outgoing page in m_Inactive, swaps the headers, and then either finishes
 * at once or starts a coroutine that cross-fades the two content roots. StopProcess ends any fade,
 * sets the active alpha to 1, hides the outgoing root and clears m_Inactive.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class UITabbedWindow : UINode
{
    /// <summary>
    /// Describes one tab. Type is matched with Equals to find the page, and Root holds its content,
    /// built on first use. Create fills in Active and Inactive. A null GetCount gives a badge count
    /// of 0, and a null IsMinorBadge gives a MAJOR badge.
    /// </summary>
    public class DialogPage
    {
        public System.Func<int> GetCount;
        public System.Func<bool> IsMinorBadge;
        public System.Enum Type;
        public string Title;
        public UINode Root;
        public UINode Active;
        public UINode Inactive;
    }

    public enum ViewMode
    {
        WINDOW,
        FULL_SCREEN,
        HD_FULL_SCREEN,
        MULTIVIEW_NODE
    }

    /// <summary>
    /// Length of the cross-fade in seconds.
    /// </summary>
    private const float TAB_CHANGE_TIME = 0.3f;
    /// <summary>
    /// Horizontal inset of page content, also reused as the content root's touch offset.
    /// </summary>
    public const int PADDING_X = 16;

    /// <summary>
    /// Starts with an empty delegate, so SwitchToPage can raise the event without a null check.
    /// </summary>
    public event Action<DialogPage, DialogPage> OnPageChanged = delegate { };

    private DialogPage m_Active;
    private DialogPage[] m_Pages;
    private ViewMode m_ViewMode;

    private Func<UINode, Rect, Enum, UINode> m_Creation;
    /// <summary>
    /// The page being faded out. StopProcess hides its root and sets this back to null.
    /// </summary>
    private DialogPage m_Inactive;
    /// <summary>
    /// The running fade coroutine, or null when no fade is running.
    /// </summary>
    private IEnumerator m_Process;

    public UIButton CloseButton { get; private set; }

    public DialogPage ActivePage { get { return m_Active; } }

    private UINode m_Root;

    public static UITabbedWindow Create(UINode _Group, string _ID, Rect _Rect, Enum _Active, DialogPage[] _Pages, Func<UINode, Rect, Enum, UINode> _Creation, ViewMode _ViewMode, bool _Preload, Action _CloseAction = null)
    {
        UITabbedWindow instance = UITools.CreateObject<UITabbedWindow>(_Group, _ID);
        instance.Create(_Rect, _Active, _Pages, _Creation, _ViewMode, _Preload, _CloseAction);

        return instance;
    }

    /// <summary>
    /// The window rect with its top 49 units removed. The header strip takes the space from y 0 up
    /// to this rect's yMin.
    /// </summary>
    Rect BackWindowRect { get { return new RectOffset(0, 0, 49, 0).Remove(RectInLCS); } }

    //---------------------------------------------------------
    protected override void DoDisable()
    {
        base.DoDisable();
        // Ending the fade here keeps an interrupted switch from leaving roots half transparent or
        // the old page visible.
        StopProcess();
    } // DoDisable

    #region Creation and control
    //---------------------------------------------------------
    private void Create(Rect _Rect, Enum _Active, DialogPage[] _Pages, Func<UINode, Rect, Enum, UINode> _Creation, ViewMode _ViewMode, bool _Preload, Action _CloseAction)
    {
        base.Create(_Rect);
        m_Creation = _Creation;
        m_Pages = _Pages;
        m_ViewMode = _ViewMode;

        UIStyle dialog_back = (m_ViewMode == ViewMode.FULL_SCREEN || m_ViewMode == ViewMode.HD_FULL_SCREEN) ? UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_multiview_hd" : "dialog_window_multiview") :
            (m_ViewMode == ViewMode.MULTIVIEW_NODE) ? UIRender.GetStyle("dialog_window_no_close") : UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_hd" : "dialog_window");
        UIStyle button = UIRender.GetStyle(AppConfig.IS_HD ? "dialog_page_button_hd" : "dialog_page_button");
        UIStyle button_text = UIRender.GetStyle(AppConfig.IS_HD ? "dialog_page_button_text_hd" : "dialog_page_button_text");
        UIStyle back = UIRender.GetStyle("dialog_background");

        // Example: FULL_SCREEN mode, 800 wide, 3 pages gives padx 90 and column width (800 - 180)
        // / 3 ≈ 206.7. The first header spans x 95 to about 291.7, keeping 5 units of gap on each
        // side of the column.
        float padx = (m_ViewMode == ViewMode.FULL_SCREEN || m_ViewMode == ViewMode.MULTIVIEW_NODE) ? 90 : 15;
        float width = (RectInLCS.width - 2 * padx) / _Pages.Length;
        Rect rect = Rect.MinMaxRect(padx + 5, 0, padx + width - 5, BackWindowRect.yMin);
        Rect r = rect;
        for (int i = 0; i < m_Pages.Length; i++)
        {
            DialogPage page = _Pages[i];

            // The page variable is declared inside the loop, so each button's lambda switches to
            // its own page.
            page.Inactive = UIResizableNode.Create(this, "ResizableNode", button.Padding.Remove(r), _Node =>
            {
                UIImage.Create(_Node, "page_back", _Node.RectInLCS, UIStyleStateType.Active, back);
                UIText.Create(_Node, "text", _Node.RectInLCS, page.Title, button_text);
                UIButton.Create(_Node, "page_button", button.AddPaddingToRect(_Node.RectInLCS, UIStyleStateType.Normal), string.Empty, button,
                    () => SwitchToPage(page.Type));
            });
            
            r.x += width;
        }
        // Only FULL_SCREEN stretches the background across the whole camera width.
        UIImage.Create(this, "background", (m_ViewMode == ViewMode.FULL_SCREEN) ? new Rect(0, BackWindowRect.yMin, UICamera.width, BackWindowRect.height) : BackWindowRect,
            UIStyleStateType.Normal, back);
        UIUtils.CreateDialogFrame(this, "frame", BackWindowRect, dialog_back);

        // The second pass reuses the same column positions, so each active header lies exactly
        // over its inactive one.
        r = rect;
        for (int i = 0; i < m_Pages.Length; i++)
        {
            DialogPage page = m_Pages[i];

            page.Active = UIResizableNode.Create(this, "ResizableNode", button.Padding.Remove(r), _Node =>
            {
                UIImage.Create(_Node, "page_back", _Node.RectInLCS, UIStyleStateType.Normal, back);
                UIText.Create(_Node, "text", _Node.RectInLCS, page.Title, button_text);
                UIImage.Create(_Node, "page_label", button.AddPaddingToRect(_Node.RectInLCS, UIStyleStateType.Normal), UIStyleStateType.Normal, button);
            });

            // The badge sits near the top-right of the column, and its name carries the index to
            // tell the badges apart.
            UIBadge.Create(this, "page_count" + i, new Vector2(r.xMax - 2, r.yMin + 8), () => (page.GetCount != null) ? page.GetCount() : 0,
                () => (page.IsMinorBadge != null && page.IsMinorBadge()) ? UIBadge.StateType.MINOR : UIBadge.StateType.MAJOR, 
                TextAnchor.MiddleRight, UINotificationUtility.GetBadgeStyle());

            r.x += width;
        }

        // Every page's content root is created under this node, not directly under the window.
        m_Root = UINode.Create(this, "root_for_content", RectInLCS);

        // Every other page is built first with immediate switches, each of which hides the
        // previous page. The requested page is then shown last, so it ends up as the visible one.
        if (_Preload)
            for (int i = 0; i < _Pages.Length; i++)
                if (!_Pages[i].Type.Equals(_Active))
                    SwitchToPage(_Pages[i].Type, true);
        SwitchToPage(_Active, true);
        if (_CloseAction != null)
        {
            CloseButton = UIUtils.CreateDialogFrameButtonClose(this, BackWindowRect, dialog_back, _CloseAction);
            // Widens the parent's touch offset so it also covers this window's.
            if (ExtensionUINode.IsNotNULL(Parent))
                Parent.TouchOffset = Parent.TouchOffset.EnlargeAround(TouchOffset);
        }
    } // Create

    /// <summary>
    /// The method invokes OnPageChanged method!
    /// </summary>
    /// <param name="_Page">_Page.</param>
    public void SwitchToPage(Enum _Page, bool _Immediate = false)
    {
        // Any running fade is finished before the page references change.
        StopProcess();
        // The outgoing page is remembered only if its content exists. An unknown _Page leaves
        // m_Active null, and the header loop then shows every header as inactive.
        if (m_Active != null && m_Active.Root.IsNotNULL())
            m_Inactive = m_Active;
        m_Active = m_Pages.FirstOrDefault(_Pg => _Pg.Type.Equals(_Page));

        if (m_Active != null && m_Creation != null)
        {
            if (m_Active.Root.IsNULL())
            {
                // In window mode the content rect is BackWindowRect inset by 16 on the left and
                // right, 12 at the top and 8 at the bottom.
                RectOffset padding = (m_ViewMode == ViewMode.FULL_SCREEN || m_ViewMode == ViewMode.HD_FULL_SCREEN) ? new RectOffset(0, 0, 18, 2) : new RectOffset(PADDING_X, PADDING_X, 12, 8);
                m_Active.Root = m_Creation(m_Root, padding.Remove(BackWindowRect), m_Active.Type);
                if (m_Active.Root.IsNotNULL())
                {
                    m_Active.Root.TouchOffset = new RectOffs(-UITabbedWindow.PADDING_X, UITabbedWindow.PADDING_X);
                    m_Active.Root.EnableAttribute(UIAttributeColor.ID, true);
                }
                else
                {
                    // If the callback built nothing, the switch is undone: the previous page
                    // becomes active again and no event is raised.
                    m_Active = m_Inactive;
                    m_Inactive = null;
                    return;
                }
            }
            else
                m_Active.Root.gameObject.SetActive(true);
        }
        // Reselecting the current page makes both references equal, so header toggling and fading
        // are skipped, but the event is still raised.
        if (m_Active != m_Inactive)
        {
            foreach (DialogPage page in m_Pages)
            {
                if (page.Active.IsNotNULL())
                    page.Active.gameObject.SetActive(page.Type.Equals(_Page));
                if (page.Inactive.IsNotNULL())
                    page.Inactive.gameObject.SetActive(!page.Type.Equals(_Page));
            }

            // StopProcess hides the old root at once. Because it also clears m_Inactive, the event
            // below then gets null as its first argument.
            if (_Immediate)
                StopProcess();
            else 
                StartCoroutine(m_Process = SwitchToPageCoroutine());
        }
        OnPageChanged(m_Inactive, m_Active);
    } // SwitchToPage

    //---------------------------------------------------------
    private IEnumerator SwitchToPageCoroutine()
    {
        Print.Log("Switch page animation");
        // Only content roots carrying a color attribute take part in the fade. A page without one
        // simply appears or disappears.
        UIAttributeColor  prevClr = (m_Inactive != null && m_Inactive.Root.IsNotNULL()) ? m_Inactive.Root.GetAttribute(UIAttributeColor.ID) as UIAttributeColor : null;
        UIAttributeColor currClr = (( m_Active != null) &&   m_Active.Root.IsNotNULL()) ?   m_Active.Root.GetAttribute(UIAttributeColor.ID) as UIAttributeColor : null;

        float time = 0;
        if (prevClr != null) prevClr.Alpha = 1;
        if (currClr != null) currClr.Alpha = 0;
        do
        {
            yield return null;
            // Stops the fade if the window has been destroyed between frames.
            if (ExtensionUINode.IsNULL(this))
                yield break;

            // Example: with deltaTime 0.1, time rises by 1/3 per frame and reaches exactly 1 on
            // the third frame. Clamp01 is what lets the loop's exact comparison end.
            time = Mathf.Clamp01(time + Time.deltaTime / TAB_CHANGE_TIME);
            if (prevClr != null) prevClr.Alpha = 1 - time;
            if (currClr != null) currClr.Alpha = time;
        }
        while (time != 1.0f);
        StopProcess();
    } // SwitchToPageCoroutine

    //---------------------------------------------------------
    private void StopProcess()
    {
        if (m_Process != null)
            StopCoroutine(m_Process);
        // The incoming page gets full alpha even if its fade was cut short.
        if (m_Active != null && m_Active.Root.IsNotNULL())
        {
            UIAttributeColor clr = m_Active.Root.GetAttribute(UIAttributeColor.ID) as UIAttributeColor;
            if (clr != null) clr.Alpha = 1;
        }
        if (m_Inactive != null && m_Inactive.Root.IsNotNULL())
            m_Inactive.Root.gameObject.SetActive(false);
        m_Process = null;
        m_Inactive = null;
    } // StopProcess
    #endregion
} // UITabbedWindow
