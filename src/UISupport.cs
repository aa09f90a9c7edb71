/*
 * Shows a support screen that fetches categories of help articles over HTTP, lists them in a left
 * column and shows the selected category's page to the right. Create builds an inner frame whose
 * callback records the frame rect and adds a loader, then LoadContent requests a URL built from
 * labels for the game, payment, enabled features, worker mode and login type. A successful,
 * non-empty parse replaces the loader with the category list and a welcome text. A failure or an
 * empty result shows an error text with a retry button, which brings back the loader and repeats
 * the request. Category pages are built on first selection and cached.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UISupport : UINode
{
    /// <summary>
    /// Built pages keyed by category object; SupportCategory does not override equality, so keys
    /// match by reference.
    /// </summary>
    private readonly Dictionary<SupportCategory, UINode> m_SupportPages = new Dictionary<SupportCategory, UINode>();

    private UINode m_Loader;
    private UINode m_ErrorNode;
    private UINode m_Content;
    private UIObjectsList m_CategoriesList;
    private UINode m_Welcome;

    private List<SupportCategory> m_SupportCategories;
    private Rect m_InnerFrameRect;

    /// <summary>
    /// DoDisable sets this so that IsNeedToBeNULL reports the node as null, and the IsNULL checks
    /// on the HTTP callback path then return early.
    /// </summary>
    private bool m_IsDestroyed = false;

    public UISupport()
    {
    }

    public static UISupport Create(UINode _Parent, string _ID, Rect _Rect, bool _Fullscreen = false)
    {
        UISupport node = UITools.CreateObject<UISupport>(_Parent, _ID);
        node.Create(_Rect, _Fullscreen);
        return node;
    }

    /// <summary>
    /// Builds the labels in order: the OS label, at most one game label, a fixed label, one payment
    /// label, a fixed feature list, optional feature labels, worker labels and at most one login
    /// label. Game or login types not listed add nothing.
    /// </summary>
    public static List<string> GetRequestLabels()
    {
        var labels = new List<string>();

        labels.Add("os_android");

        switch (Account.instance.CurrentGame)
        {
            case GameID.OMAHA:
                labels.Add("g_omaha");
                break;
            case GameID.ROULETTE:
                labels.Add("g_roullette");
                break;
            case GameID.BLACKJACK:
                labels.Add("g_bj");
                break;
            case GameID.BACCARAT:
                labels.Add("g_baccarat");
                break;
            case GameID.CRAPS:
                labels.Add("g_set");
                break;
            case GameID.SBPOKER:
                labels.Add("g_sb");
                break;
            case GameID.SLOTS:
                labels.Add("g_slots");
                break;
            case GameID.POKER:
                labels.Add("g_poker");
                break;
        }

        labels.Add("p_mellemex");

        // Exactly one of the two payment labels is added, chosen by whether the store is
        // installed.
        if (!PaymentManager.Instance.IsStoreInstalled)
        {
            labels.Add("pay_xsolla");
        } else
        {
            labels.Add("pay_play"); 
        }

        labels.AddRange(new[] {"gs_messages", "gs_invites", "gs_shop", "gs_lobby", "gs_feed", "gs_achievements", 
                               "gs_collections", "gs_property", "gs_register", "gs_buysend", "gs_sng", "gs_shootout", 
                               "gs_weekly", "gs_tournament", "gs_cups", "gs_party", "gs_boost", "gs_mtt"});

        if (!RemoteConfig.DailyBonusUnavailable)
        {
            labels.Add("gs_dailyb");
        }

        if (RemoteConfig.DailyQuestsAvaliable)
        {
            labels.Add("gs_dailyq");
        }

        if (OffersManager.IsSupportVideoOffers)
        {
            labels.Add("gs_video");
        }

        if (OffersManager.IsSupportOfferwall)
        {
            labels.Add("gs_tapjoy");
        }

        if (!RemoteConfig.LotteryUnavailable)
        {
            labels.Add("gs_lottery");
        }

        if (VipManager.instance.VipEnabled)
        {
            labels.Add("gs_vip");
        }

        if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
        {
            labels.Add("gs_pro");
        }

        // Enable adds both worker labels, OnyControl adds only the control label, and Disable adds
        // none.
        switch (AppConfig.SUPPORT_WORKER)
        {
            case Project.WorkerMode.Enable:
                labels.Add("gs_worker_enabled");
                labels.Add("gs_worker_control");
                break;
            case Project.WorkerMode.OnyControl:
                labels.Add("gs_worker_control");
                break;
            case Project.WorkerMode.Disable:
                break;
        }

        switch (Account.instance.LoginType)
        {
            case AccountType.Facebook:
                labels.Add("l_fb");
                break;
            case AccountType.Guest:
                labels.Add("l_guest");
                break;
            case AccountType.Odnoklassniki:
                labels.Add("l_ok");
                break;
            case AccountType.PSN:
                labels.Add("l_psn");
                break;
            case AccountType.Roulette:
                labels.Add("l_garbetia");
                break;
            case AccountType.Tango:
                labels.Add("l_tango");
                break;
        }

        return labels;
    }

    public override bool IsNeedToBeNULL()
    {
        return base.IsNeedToBeNULL() || this.m_IsDestroyed;
    }

    /// <summary>
    /// Disabling removes the node at once and marks it destroyed, so a request still in flight
    /// finds the node null when its reply arrives.
    /// </summary>
    protected override void DoDisable()
    {
        base.DoDisable();

        Remove(0f);
        m_IsDestroyed = true;
    }

    private void Create(Rect _Rect, bool _Fullscreen)
    {
        base.Create(_Rect);

        // In fullscreen an offset of 28 units is removed from the frame area.
        UIUtils.CreateInnerFrame(this, new RectOffset(0, 0, 0, _Fullscreen ? 28 : 0).Remove(RectInLCS),
            delegate(Rect _Area)
            {
                // CreateLoader and CreateContent lay out inside this rect.
                m_InnerFrameRect = _Area;
                CreateLoader();
            }, _Fullscreen, null, UIRender.GetStyle("support_back_pattern"));

        LoadContent();
    }

    private void LoadContent()
    {
        HttpManager.GET("get support questions",
        GetRequestURL(),
        delegate(HttpManager.Request _Response)
        {
            if (_Response.IsSuccess)
            {
                m_SupportCategories = ParseResponse(_Response);

                // An unparsable or empty reply is treated the same as a failed request.
                if (m_SupportCategories == null || !m_SupportCategories.Any())
                {
                    CreateError();
                    return;
                }
                CreateContent();
            } else
            {
                CreateError();
            }
        });
    }

    private void CreateError()
    {
        if (ExtensionUINode.IsNULL(this))
        {
            return;
        }

        // The loader is removed before the error view takes its place.
        m_Loader.Remove();

        m_ErrorNode = UINode.Create(this, "error_node", RectInLCS);

        string errorText = Language.Format("SUPPORT_LOADING_ERROR_TEXT", AppConfig.SUPPORT_URL, AppConfig.SUPPORT_EMAIL);

        var textStyle = UIRender.GetStyle("support_welcome");
        float textHeight = textStyle.CalcHeight(errorText, RectInLCS.width);

        // The text is centred vertically together with the 51-high button and the 20-unit gap
        // below it. For example, height 400 and text 100 give an offset of 0.5*(400-100-71) =
        // 114.5.
        var welcomeText = UIText.Create(m_ErrorNode, "text", new Rect(RectInLCS.x, RectInLCS.y + 0.5f*(RectInLCS.height - textHeight - 51f - 20f), RectInLCS.width, textHeight), errorText, textStyle);

        // The 244-wide button is centred horizontally, 20 units below the text; retry swaps the
        // error view for a loader and repeats the request.
        UIButton.Create(m_ErrorNode, "button", new Rect(RectInLCS.x + 0.5f*(RectInLCS.width - 244), welcomeText.Rect.yMax + 20, 244, 51), true, false, false,
            Language.Get("SUPPORT_LOADING_BUTTON_RETRY"), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.NeutralRadial), delegate()
            {
                CreateLoader();
                LoadContent();
            });
    }

    private void CreateLoader()
    {
        if (ExtensionUINode.IsNULL(this))
        {
            return;
        }

        // On retry the old error node is removed before the new loader is added.
        if (ExtensionUINode.IsNotNULL(m_ErrorNode))
        {
            m_ErrorNode.Remove();
        }

        m_Loader = UILoader.Create(this, "support_loader", m_InnerFrameRect, string.Empty);
    }

    private void CreateContent()
    {
        if (ExtensionUINode.IsNULL(this))
        {
            return;
        }

        // Content is built only once; a call made when the list already exists changes nothing
        // here.
        if (m_SupportCategories != null && m_SupportCategories.Count > 0 && ExtensionUINode.IsNULL(m_CategoriesList))
        {
            // remove needless nodes
            if (ExtensionUINode.IsNotNULL(m_Loader))
            {
                m_Loader.Remove();
            }

            if (ExtensionUINode.IsNotNULL(m_ErrorNode))
            {
                m_ErrorNode.Remove();
            }

            // The category column is 335 wide at a width of 1060 or more, otherwise 305 + (width -
            // 884) / 3.4. For example, width 972 gives 305 + 88 / 3.4 ≈ 330.9.
            float categoriesViewWidth = RectInLCS.width >= 1060 ? 335 : 305 + (RectInLCS.width - 884) / 3.4f;
            m_Content = UINode.Create(this, "support_page", new Rect(m_InnerFrameRect.x + categoriesViewWidth, m_InnerFrameRect.y, m_InnerFrameRect.width - categoriesViewWidth, m_InnerFrameRect.height));

            m_Content.EnableAttribute(UIAttributeClipping.ID, true);
            // The welcome text fills the content area until a category is selected, which hides
            // it.
            m_Welcome = UISupportTextCategory.Create(m_Content, "simple_category", m_Content.RectInLCS, Language.Get("WELCOME_TO_SUPPORT"), UIRender.GetStyle("support_welcome"));

            m_CategoriesList = UIObjectsList.Create(this, "support_types_view", new Rect(m_InnerFrameRect.x, m_InnerFrameRect.y, categoriesViewWidth, m_InnerFrameRect.height), 
                delegate(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
                {
                    // Every query returns the full category list, whatever the query text is.
                    if (_Response != null)
                    {
                        _Response(new ArrayList(m_SupportCategories), _QueryID, _Reset);
                    }
                }, 
                delegate (UINode _Group, string _Background, object _Item, int _Index)
                {
                    // Each row is 96 units high and as wide as the list.
                    return UISupportCategoryView.Create(_Group, "support_category", new Rect(0, 0, _Group.RectInLCS.width, 96), (SupportCategory)_Item, "support_separator_category");
                },
                new UIObjectsList.SingleSelector(false, OnSelectSupportCategory), null, "support_separator_category", false, UIDraggable.DraggableBehavior.Constraint);
            m_CategoriesList.EnableAttribute(UIAttributeClipping.ID, true);

            // Runs the first query so the list fills straight away.
            m_CategoriesList.SearchAgainUsingLastQuery(true);
        }
    }

    /// <summary>
    /// A simple category shows its single article body as plain text, a valid category gets a full
    /// page view, and an invalid one gets no page. Each built page is cached, and all other cached
    /// pages are hidden. For an invalid category all cached pages and the welcome text are hidden,
    /// which leaves the content area empty.
    /// </summary>
    private void OnSelectSupportCategory(object _Category)
    {
        var category = (SupportCategory)_Category;

        UINode CurrentPage = null;

        if (!m_SupportPages.ContainsKey(category))
        {
            if (category.IsSimple)
            {
                CurrentPage = UISupportTextCategory.Create(m_Content, "simple_category", m_Content.RectInLCS, category.Questions[0].Body, UIRender.GetStyle("support_complain_text"));

                m_SupportPages.Add(category, CurrentPage);
            }
            else if (category.IsValid)
            {
                CurrentPage = UISupportPageView.Create(m_Content, "support_page", m_Content.RectInLCS, category);

                m_SupportPages.Add(category, CurrentPage);
            }

        } else
        {
            CurrentPage = m_SupportPages[category];
        }

        foreach (UINode node in m_SupportPages.Values)
        {
            node.gameObject.SetActive(node.Equals(CurrentPage));
        }

        if (ExtensionUINode.IsNotNULL(m_Welcome))
        {
            m_Welcome.gameObject.SetActive(false);
        }
    }

    private string GetRequestURL()
    {
       // The URL is scheme plus domain, then /client/appeal, then the labels joined by commas,
       // then the shared request parameters. For example, labels a and b give labels=a,b& followed
       // by those parameters.
       return string.Format("{0}/client/appeal?labels={1}&{2}", AppConfig.DEFAULT_HTTP_SCHEME + AppConfig.SUPPORT_DOMAIN_NAME, string.Join(",", GetRequestLabels().ToArray()), Utility.GetRequestParams(false));
    }

    private List<SupportCategory> ParseResponse(HttpManager.Request _Response)
    {
        if (ExtensionUINode.IsNULL(this))
        {
            return null;
        }

        var supportCategories = new List<SupportCategory>();

        // The reply must be a JSON array of category objects; any other shape returns null here,
        // outside the per-item try blocks.
        var response = MiniJSON.Deserialize(_Response.Text) as List<object>;
        if (response == null)
        {
            return null;
        }

        // Each category is parsed in its own try block; a category that throws is logged and
        // skipped, and the others are kept.
        foreach (Dictionary<string, object> catDict in response)
        {
            try
            {
                var categoryParams = (Dictionary<string, object>) (catDict["params"]);
                var category = new SupportCategory(catDict["title"].ToString(), categoryParams["imgId"].ToString(), new List<SupportItem>());

                var items = (List<object>)catDict["articles"];

                foreach (Dictionary<string, object> articleDict in items)
                {
                    try
                    {
                        // A null body stays null and is not turned into text.
                        var body = articleDict["body"] != null ? articleDict["body"].ToString() : null;

                        // The flags are cast directly, so a missing key or a non-boolean value
                        // throws and drops only this article.
                        category.Questions.Add(new SupportItem(articleDict["id"].ToString(), articleDict["title"].ToString(), body, (bool)articleDict["allow_send"], 
                            (bool)articleDict["allow_message"], (bool)articleDict["allow_screenshot"]));
                    } catch (System.Exception _E)
                    {
                        Print.LogError(string.Format("Invalid data in article {0} from : {1}. {2}", articleDict["title"], category.Title, _E.Message));
                    }
                }

                // A category is kept even when all of its articles failed; it then has no
                // questions and counts as invalid.
                supportCategories.Add(category);

            }catch (System.Exception _E)
            {
                Print.LogError(string.Format("Invalid data in category {0}. {1}", catDict["title"], _E.Message));
            }
        }

        return supportCategories;
    }
}
