/*
 * Builds a help center page with a title strip and a mail strip across the top fifth, a column of
 * tab buttons down the left, and a vertically scrolling HTML view in the rest. Create lays out
 * these areas, lets the subclass fill the tab column, then opens the default tab. OpenTab sets
 * each button's state and replaces the HTML view with one loaded from the subclass's link for that
 * tab. When the view changes size, the scrollable content is resized to the taller of the tab
 * column and the page.
 */
using UnityEngine;
using System;

/// <summary>
/// Help center page.
/// </summary>
public abstract class UIHelpCenterPage : UINode
{
    private UIDraggable m_Dragable;
    private UIHtmlView m_Page;
    private UINode m_TitleNode;
    private UINode m_MailNode;
    private UINode m_TabNode;
    private UINode m_HtmlNode;
    private bool m_IsDestroyed;
	/// <summary>
	/// Format string for tab links; GetUrl fills {0} with the help domain, {1} with the tab key and
	/// {2} with the current language.
	/// </summary>
	protected string m_Url;

    #region Override
    protected override void DoDisable ()
    {
        base.DoDisable();
        Remove(0f);
        // Once this flag is set, IsNeedToBeNULL reports true even if the base check does not.
        m_IsDestroyed = true;
    }

    /// <summary>
    /// Is it necessary change state to be NULL.
    /// </summary>
    /// <returns></returns>
	public override bool IsNeedToBeNULL() 
	{
		return base.IsNeedToBeNULL() || m_IsDestroyed;
	}
	#endregion

	#region Protected methods
	protected void Create(Rect _Rect, string _Url, Enum _Default)
	{
		m_Url = _Url;
		base.Create(_Rect);
		UIUtils.CreateInnerFrame(this, RectInLCS, delegate(Rect _Area)
		{
			// With an area 1000 wide and 500 high, the header is 100 high, the padding 20 and the
			// title 500 wide, so the mail strip takes the remaining 480 to its right.
			float headerHeight = 0.2f * _Area.height;
			float mailPadding = 0.02f * _Area.width;
			Rect titleRect = new Rect(mailPadding, 0, 0.5f * _Area.width, headerHeight);
			m_TitleNode = Create(this, "title", titleRect, false);

			Rect mailRect = new Rect(titleRect.xMax, 0, _Area.width - titleRect.xMax, headerHeight);
			m_MailNode = Create(this, "mail", mailRect, false);

			// The tab column starts under the header and is 30% of the width; the content area
			// takes the rest of the width beside it.
			Rect tabRect = new Rect(mailPadding, titleRect.yMax, 0.3f * _Area.width, _Area.height - headerHeight);
			m_TabNode = Create(this, "tab", tabRect, false);
			m_TabNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

			Rect contentRect = new Rect(tabRect.xMax, titleRect.yMax, _Area.width - tabRect.xMax, _Area.height - headerHeight);

			m_Dragable = UIDraggable.Create(this, "drag", contentRect, new Vector2(0, 1), UIDraggable.DraggableBehavior.None);
			// Clipping hides HTML that scrolls outside the content area.
			m_Dragable.EnableAttribute(UIAttributeClipping.ID);
			UIScrollView.Create(this, "scroll_view", contentRect, m_Dragable, new Vector2(15, 0), UIScrollView.Oreintation.Vertical);

			Rect htmlRect = new Rect(0, 0, contentRect.width, contentRect.height);
			// The HTML node is a child of the draggable's movable part, so resizing Movable in
			// OnChangeSizePage sets how far the content can scroll.
			m_HtmlNode = Create(m_Dragable.Movable, "html", htmlRect, false);
		});

        // Tab buttons must exist before OpenTab, which walks the tab node's children;
        // OnChangeSizePage needs the page that OpenTab creates.
        CreateTabButtons(m_TabNode);
        CreateMail(m_MailNode);
        CreateTitle(m_TitleNode);
        OpenTab(_Default);
        OnChangeSizePage();
	}

    protected void OpenTab(Enum _Tab)
    {
        // Every child of the tab node is treated as a help center button, and only the one whose
        // tab equals the requested value is activated.
        foreach (UINode node in m_TabNode.GetChilds())
        {
            UIHelpCenterButton button = node as UIHelpCenterButton;
            if (button.Tab.Equals(_Tab))
            {
                button.Activate();
            }
            else
            {
                button.Deactivate();
            }
        }
        CreateHtml(m_HtmlNode, _Tab);
    }
	#endregion

	#region Abstract
	protected abstract string GetTabLink(Enum _Tab);
    protected abstract void CreateTabButtons(UINode _Group);
    #endregion

	#region Private methods
    private void CreateHtml(UINode _Group, Enum _Tab)
    {
        // Removes the previous page so the group holds one HTML view; the new view resizes the
        // content whenever its own size changes.
        if (ExtensionUINode.IsNotNULL(m_Page)) m_Page.Remove();
        m_Page = UIHtmlView.Create(_Group, "htmlpage", _Group.RectInLCS, GetTabLink(_Tab), false);
        m_Page.OnSizeChanged += OnChangeSizePage;
        OnChangeSizePage();
        _Group.ApplyBoundChildRectToSelf();
    }

    private void CreateMail(UINode _Group)
    {
        UIStyle style = UIRender.GetStyle("menu_help_content_mailtext");
        // Text bounds are measured from the formatted mail string so the text area fits the
        // group's width.
        Rect bounds = UIText.ComputeBounding(new Rect(0, 0, _Group.Rect.width, _Group.Rect.height), Language.Format("HELP_CENTER_MAIL", RemoteConfig.SupportEmail), style);
        UINode textArea = Create(_Group, "html", bounds, false);
		Print.Log("Mail: "+String.Format(String.Format("<html><head></head><body><p>{0}</p></body></html>", Language.Get("HELP_CENTER_MAIL")), String.Format("<a href=\"mailto:{0}\">{0}</a>", RemoteConfig.SupportEmail)));
		// The localized text is wrapped in a paragraph, then that HTML is used as a format string,
		// so a {0} in the text becomes a mailto link to the support address; parsing runs as a
		// coroutine on this node.
		UIHtml.DOM page = UIHtml.DOM.Create(textArea, String.Format(String.Format("<html><head></head><body><p>{0}</p></body></html>", Language.Get("HELP_CENTER_MAIL")), String.Format("<a href=\"mailto:{0}\">{0}</a>", RemoteConfig.SupportEmail)));
		StartCoroutine(page.ParseCoroutine(this));
        _Group.ApplyBoundChildRectToSelf();
    }

    private void CreateTitle(UINode _Group)
    {
        UIText.Create(_Group, "titlelabel", new Rect(0, 0, _Group.Rect.width, _Group.Rect.height), Language.Get("HELP_CENTER_PAGE"), UIRender.GetStyle("menu_help_center_title"), false);
        _Group.ApplyBoundChildRectToSelf();
    }

    private void OnChangeSizePage()
    {
        // Height is the tab column's top plus the taller of the column and the page: a column at y
        // 100 that is 400 high, with a page 900 high, gives 1000.
        m_Dragable.Movable.Rect = new Rect(0, 0, m_Dragable.RectInLCS.width, m_TabNode.Rect.yMin + Mathf.Max(m_TabNode.Rect.height, m_Page.Rect.height));
    }
	#endregion
}

/// <summary>
/// Poker page.
/// </summary>
public class UIHelpCenterPokerPage : UIHelpCenterPage
{
    #region Enum
    private enum PokerHelpTab
    {
        HANDS,
        BETS,
        ACTIONS,
        ROUNDS,
    }
    #endregion

    #region General
    /// <summary>
    /// Create menu with specified parameters.
    /// </summary>
    /// <param name="_Group">Parent group.</param>
    /// <param name="_ID">Panel identification name.</param>
    /// <param name="_Rect">Panel area.</param>
    /// <returns></returns>
    public static UIHelpCenterPokerPage Create(UINode _Group, string _ID, Rect _Rect, string _Url)
    {
        UIHelpCenterPokerPage instance = UITools.CreateObject<UIHelpCenterPokerPage>(_Group, _ID);
        instance.Create(_Rect, _Url, PokerHelpTab.HANDS);
        return instance;
    }
	#endregion

	#region Override
    protected override void CreateTabButtons(UINode _Group)
    {
        // Buttons are 70 high and 2 apart, so they sit at y 0, 72, 144 and 216; each one calls
        // OpenTab with its own tab value.
        Rect buttonRect = new Rect(0, 0, _Group.RectInLCS.width, 70);
        UIHelpCenterButton.Create(_Group, "button_hands", buttonRect, Language.Get("HELP_CENTER_TAB_HANDS"), PokerHelpTab.HANDS, OpenTab);
        buttonRect.y += 72;
        UIHelpCenterButton.Create(_Group, "button_bets", buttonRect, Language.Get("HELP_CENTER_TAB_BETS"), PokerHelpTab.BETS, OpenTab);
        buttonRect.y += buttonRect.height +2;
        UIHelpCenterButton.Create(_Group, "button_actions", buttonRect, Language.Get("HELP_CENTER_TAB_ACTIONS"), PokerHelpTab.ACTIONS, OpenTab);
        buttonRect.y += buttonRect.height +2;
        UIHelpCenterButton.Create(_Group, "button_rounds", buttonRect, Language.Get("HELP_CENTER_TAB_ROUNDS"), PokerHelpTab.ROUNDS, OpenTab);

        _Group.ApplyBoundChildRectToSelf();
    }

    protected override string GetTabLink(Enum _Tab)
	{
        switch ((PokerHelpTab)_Tab)
		{
            case PokerHelpTab.HANDS:
                return GetUrl("hands");
            case PokerHelpTab.BETS:
                return GetUrl("bets");
            case PokerHelpTab.ACTIONS:
                return GetUrl("actions");
            case PokerHelpTab.ROUNDS:
                return GetUrl("rounds");
			// A value outside the four tabs yields an empty link.
			default:
				return String.Empty;
		}
    }
	#endregion
	private string GetUrl(String _TabRef)
	{
		return String.Format(m_Url, RemoteConfig.HelpFaqTermsDomain, _TabRef, Language.Current);
	}
}
