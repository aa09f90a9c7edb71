/*
 * Downloads a page over HTTP, parses it into a vertical list of UI nodes and shows it. The list
 * sits either inside a draggable clipped area with a scrollbar or directly in the view.
 * LoadContent runs as a coroutine started from Create: it shows a loader, waits for the request,
 * builds the content hidden while UIHtml.DOM parses it, then reveals it and raises OnSizeChanged.
 * A request or parse error replaces all children with a localized message.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIHtmlView : UINode
{
    public static float DEPTH_WIDTH
    {
        get
        {
            return 50f;
        }
    }

    public static int NUM_LINES_PER_ITEM
    {
        get
        {
            return 2;
        }
    }

    private UILinkedList m_Content;

    private UIDraggable m_Draggable;

    private bool m_DraggablePage;

    private bool m_IsLoaded;

    /// <summary>
    /// Kept so that DoEnable can restart a load that did not finish.
    /// </summary>
    private string m_Request = string.Empty;

    public event Action OnSizeChanged;

    public static UIHtmlView Create(UINode _Group, string _ID, Rect _Rect, string _Url,bool _DragablePage=true)
    {
        UIHtmlView uIHtmlView = UITools.CreateObject<UIHtmlView>(_Group, _ID);
        uIHtmlView.Create(_Rect, _Url, _DragablePage);
        return uIHtmlView;
    }

    public void Create(Rect _Rect, string _Request, bool _DrggablePage)
    {
        base.Create(_Rect);
        m_DraggablePage = _DrggablePage;
        m_Request = _Request;
        base.StartCoroutine(this.LoadContent(m_Request));
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        // Unity stops a node's coroutines when its object is deactivated, so an unfinished load is
        // discarded and started again from scratch on re-enable.
        if (!this.m_IsLoaded && !string.IsNullOrEmpty(m_Request))
        {
            this.RemoveAllNodes();
            base.StartCoroutine(this.LoadContent(m_Request));
        }
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        if (this.m_Draggable.IsNotNULL())
        {
            this.m_Draggable.ResetMoves();
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        base.StopAllCoroutines();
    }

    private IEnumerator LoadContent(string _Url)
    {
        UILoader loader = UILoader.Create(this, "loader", base.RectInLCS, string.Empty, null, null, 0f);
        HttpManager.Request request = null;
        yield return HttpManager.GETCoroutine("html", _Url, delegate(HttpManager.Request www)
        {
            request = www;
        }, false, true);

        // The view may have been removed while the request was pending; in that case stop without
        // touching it.
        if (this.IsNULL())
        {
            yield break;
        }
        if (!string.IsNullOrEmpty(request.Error))
        {
            this.OnError(request.Error);
        }
        else
        {
            float realtimeSinceStartup = Time.realtimeSinceStartup;
            if (!string.IsNullOrEmpty(request.Text))
            {
                if (this.m_DraggablePage)
                {
                    // The list becomes the draggable's movable content and the draggable clips it,
                    // so the page scrolls inside the view rect.
                    this.m_Draggable = UIDraggable.Create(this, "html_view", base.RectInLCS, new Vector2(0f, 1f), UIDraggable.DraggableBehavior.None);
                    this.m_Content = UILinkedList.Create(this.m_Draggable, "html_content", new Rect(0f, 0f, this.m_Draggable.Rect.width, this.m_Draggable.Rect.height), UILinkedList.Direction.Vertical);
                    this.m_Draggable.EnableAttribute(UIAttributeClipping.ID, true);
                    this.m_Draggable.Movable = this.m_Content;
                }
                else
                {
                    this.m_Content = UILinkedList.Create(this, "html_content", base.RectInLCS, UILinkedList.Direction.Vertical);
                }
                // Hidden while parsing so that partly built content is not shown; it is revealed
                // only after a successful parse.
                m_Content.gameObject.SetActive(false);
                if (this.m_Draggable.IsNotNULL())
                {
                    UIScrollView.Create(this, "scroll_view", base.RectInLCS, this.m_Draggable, new Vector2(10f, 0f), UIScrollView.Oreintation.Vertical);
                }
                UIHtml.DOM dom = UIHtml.DOM.Create(this.m_Content, request.Text, _Url);
                // Parsing may change the content size; OnPageChangeSize follows it by resizing
                // this view.
                dom.OnSizeChanged += new Action(this.OnPageChangeSize);
                yield return StartCoroutine(dom.ParseCoroutine(this));
                if (dom.Error != UIHtml.DOM.ERROR.NONE)
                {
                    this.OnError(Language.Get("ERROR_CANT_LOAD_DATA", false, null));
                }
                else
                {
                    // On success the loader goes away and the list commits its layout before
                    // listeners hear the new size.
                    loader.Remove(-1f);
                    this.m_Content.gameObject.SetActive(true);
                    this.m_Content.CommitChanges();
                    if (this.OnSizeChanged != null)
                    {
                        this.OnSizeChanged();
                    }
                    // Marks the load as finished, so a later re-enable does not reload.
                    this.m_IsLoaded = true;
                }
            }
            Print.Log("Parse time: " + (Time.realtimeSinceStartup - realtimeSinceStartup) + " sec");
        }
    }

    /// <summary>
    /// Matches the view's height to the content list's height and passes the change on; for
    /// example, a 900-high parsed page makes the view 900 high.
    /// </summary>
    private void OnPageChangeSize()
    {
        this.Rect = new Rect(this.Rect.x, this.Rect.y, this.Rect.width, this.m_Content.Rect.height);
        if (this.OnSizeChanged != null)
        {
            this.OnSizeChanged();
        }
    }

    private void OnError(string _Error)
    {
        // Clears everything, the loader included, before showing the error text.
        this.RemoveAllNodes();
        UIText.Create(this, "error", base.RectInLCS, Language.Get("HELP_CENTER_CANT_LOAD_PAGE", false, null), UIRender.GetStyle("menu_message_label"), false, null);
    }
}
