/*
 * Builds one store-offer panel: a title with an optional "current balance / required amount"
 * readout, a 270-high framed content area and up to two buttons, then sets the node's height to
 * their stacked total. Setup starts an asynchronous store request. While it runs, a loader covers
 * the content area and the buy button stays disabled. On the response the caller's selector picks
 * one tier, which is either drawn into the content area with the buy button enabled and priced, or
 * replaced by an error text. The panel repeats this cycle on every payment-manager reload until
 * DoDestroy unsubscribes it.
 */
using System;
using UnityEngine;

public class UIStoreItem : UINode
{
    /// <summary>
    /// Horizontal inset applied to the content frame on both sides and to the balance text from the
    /// right edge.
    /// </summary>
    private const float FRAME_X_PADDING = 10f;

    /// <summary>
    /// Receives the tier list for m_ItemType; a result that is null or not a StoreTier ends in the
    /// error text.
    /// </summary>
    private StoreItem.Select m_Select;

    private UINode m_Loader;
    private UINode m_Content;
    private UIButton m_BuyButton;

    private UIStoreSkin m_Skin;

    /// <summary>
    /// Stays null until a load succeeds; BuyItem hands it to Purchase unchanged.
    /// </summary>
    private StoreTier m_CurrentItem;
    private WelcomeBonus m_WelcomeBonus;
    private StoreItem.ItemType m_ItemType;

    # region creating methods

    /// <summary>
    /// Factory: creates the node under the group with the given ID, then runs the private setup,
    /// which lays out the parts and starts loading.
    /// </summary>
    public static UIStoreItem Create(UINode _Group, string _ID, Rect _Rect,
        UIContentButton? _BuyButton, UIContentButton? _SecondButton, string _Title,
        Action _ClickAction, StoreItem.Select _Select, StoreItem.ItemType _ItemType, long _Amount)
    {
        UIStoreItem instance = UITools.CreateObject<UIStoreItem>(_Group, _ID);
        instance.Create(_Rect, _BuyButton, _SecondButton, _Title, _ClickAction, _Select, _ItemType, _Amount);
        return instance;
    }

    private void Create(Rect _Rect, UIContentButton? _BuyButton, UIContentButton? _SecondButton, string _Title,
        Action _ClickAction, StoreItem.Select _Select, StoreItem.ItemType _ItemType, long _Amount)
    {
        Create(_Rect);

        m_Select = _Select;

        m_ItemType = _ItemType;
        m_Skin = UIStoreSkin.Create(_ItemType);

        // Running vertical cursor: each Create* part places itself at the offset and advances it,
        // so the call order fixes the top-to-bottom layout.
        float offset = 0.0f;
        
        CreateTitle(ref offset, _Title, _Amount);
        CreateContent(ref offset);
        CreateButtons(ref offset, _BuyButton, _SecondButton, _ClickAction);
        offset += 15;

        // Width is kept and height becomes the accumulated offset. Example: title 40 plus padding,
        // content 270, buttons 20 + 72, then 15 more.
        RectInLCS = new Rect(0.0f, 0.0f, RectInLCS.width, offset);

        // Runs after CreateContent because CreateLoader and the error path dereference m_Content.
        OnLoadingStore();

        if (PaymentManager.Instance != null)
        {
            // Each store reload reruns the load cycle; DoDestroy removes the handler.
            PaymentManager.Instance.OnReloaded += OnLoadingStore;
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        if (PaymentManager.Instance != null)
        {
            PaymentManager.Instance.OnReloaded -= OnLoadingStore;
        }
    }

    #endregion

    #region loading

    private void OnLoadingStore()
    {
        // The event may still reach a node that is already destroyed, so it returns early.
        if (ExtensionUINode.IsNULL(this)) return;

        if (ExtensionUINode.IsNotNULL(m_Content))
        {
            m_Content.RemoveAllNodes();
        }

        // Removing before creating leaves at most one loader when reloads overlap.
        RemoveLoader();
        CreateLoader();

        if (ExtensionUINode.IsNotNULL(m_BuyButton))
        {
            m_BuyButton.SetState(false);
        }

        if (PaymentManager.Instance != null)
        {
            PaymentManager.Instance.Request(_StoreData => OnLoadingItemsSuccess(_StoreData));
        }
    }

    private void OnLoadingItemsSuccess(PaymentManager.StoreData _StoreData)
    {
        if (ExtensionUINode.IsNULL(this)) return;

        // With no selector the loader stays up and the buy button stays disabled.
        if (m_Select == null) return;

        m_WelcomeBonus = _StoreData.WelcomeBonus;

        m_CurrentItem = m_Select(_StoreData.GetStoreTiers<StoreItem>(m_ItemType)) as StoreTier;

        if (m_CurrentItem == null)
        {
            OnLoadingFailed(Language.Get("ERROR_CANT_ACCESS_TO_STORE"));
            return;
        }

        UpdateCurrentItem();
    }

    /// <summary>
    /// Swaps the loader and old content for a tier view sized to the content area, then enables the
    /// buy button with the tier price formatted into its label.
    /// </summary>
    private void UpdateCurrentItem()
    {
        RemoveLoader();

        m_Content.RemoveAllNodes();

        UIStoreTierViewPopup.Create(m_Content, "store_item", m_Content.RectInLCS, m_CurrentItem, m_WelcomeBonus, m_Skin);

        if (ExtensionUINode.IsNotNULL(m_BuyButton))
        {
            m_BuyButton.SetState(true);
            m_BuyButton.Text = Language.Format("STORE_BUTTON_BUY", m_CurrentItem.Price);
        }
    }

    /// <summary>
    /// The error text fills the whole content area; the buy button stays disabled from
    /// OnLoadingStore.
    /// </summary>
    private void OnLoadingFailed(string _Msg)
    {
        if (ExtensionUINode.IsNULL(this)) return;

        RemoveLoader();

        m_Content.RemoveAllNodes();

        UIText.Create(m_Content, "error", new Rect(0.0f, 0.0f, m_Content.RectInLCS.width, m_Content.RectInLCS.height), 
            _Msg, UIRender.GetStyle(@"menu_message_label"));
    }

    #endregion

    #region processing methods

    private void RemoveLoader()
    {
        if (ExtensionUINode.IsNotNULL(m_Loader))
        {
            m_Loader.Remove();
            m_Loader = null;
        }
    }

    private void CreateLoader()
    {
        // Parented to this node rather than m_Content, so clearing the content does not remove it;
        // RemoveLoader does that.
        m_Loader = UILoader.Create(this, "loader", m_Content.Rect, Language.Get("STORE_CONNECTING_TO_STORE"));
    }

    #endregion

    #region creation parts

    /// <summary>
    /// An empty title adds nothing and leaves the offset unchanged. A positive _Amount adds the
    /// balance readout at the top right and narrows the title on both sides so it stays centred.
    /// </summary>
    private void CreateTitle(ref float _Offset, string _Title, long _Amount)
    {
        if (string.IsNullOrEmpty(_Title)) return;

        UIStyle style = UIRender.GetStyle("dialog_title");
        // Title height is the text wrapped to the inner width plus vertical padding.
        float titleHeight = style.CalcHeight(_Title, RectInLCS.width - style.Padding.horizontal, false) + style.Padding.vertical;
        float offsetBalanceLack = 0f;
        if (_Amount > 0)
        {
            UIStyle styleBalance = UIRender.GetStyle("store_balance_lack_title");
            string balanceTitle = Language.Format("DIALOG_CHIPS_BALANCE", string.Empty);
            float balanceWidth = styleBalance.CalcWidth(balanceTitle);
            // Right-aligned FRAME_X_PADDING from the edge and half the title height tall.
            Rect rectBalance = new Rect(RectInLCS.xMax - balanceWidth - FRAME_X_PADDING, 5, balanceWidth, titleHeight / 2);
            UIText.Create(this, "balance", rectBalance, balanceTitle, styleBalance);

            // Chips compare against the real amount, any other type against gold.
            long currentValue = m_ItemType == StoreItem.ItemType.CHIPS ? (long)Account.instance.Info.RealAmount : (long)Account.instance.Info.Gold;

            string currentValueColorHex = VipManager.instance.VipSkinEnabled ? "#FFAA00B2" : "#FFFFFF59";
            string lacksValueString = string.Format("<font color=\"{0}\">{1}</font>/{2} ", currentValueColorHex,
                Utility.CashToCompact2String(currentValue), Utility.CashToCompact2String(_Amount));
            UIStyle styleLack = UIRender.GetStyle("store_balance_lack_value");
            Vector2 sizeLack = styleLack.CalcSize(lacksValueString);

            UIText.Create(this, "lack", 
                new Rect(rectBalance.xMax - sizeLack.x, rectBalance.y + rectBalance.height - 5f, sizeLack.x, sizeLack.y), 
                lacksValueString, styleLack);

            // The title is inset by the wider of the two balance texts on both sides. Example: 80
            // wide gives x 80 and a width reduced by 160.
            offsetBalanceLack = Mathf.Max(rectBalance.width, sizeLack.x);
        }

        UIText.Create(this, "title", new Rect(offsetBalanceLack, _Offset, 
            RectInLCS.width - offsetBalanceLack * 2f, titleHeight), _Title, style);
        _Offset += titleHeight + UIWindowFrame.STANDARD_PADDING.top;
    }

    private void CreateContent(ref float _Offset)
    {
        Rect rectContent = new Rect(FRAME_X_PADDING, _Offset, RectInLCS.width - FRAME_X_PADDING * 2, 270.0f);
        // m_Content is assigned only inside this callback, and later steps dereference it.
        UIUtils.CreateInnerFrame(this, rectContent, _Area => { m_Content = Create(this, "content", _Area); });
        _Offset += rectContent.height;
    }

    /// <summary>
    /// Adds nothing when neither button is given. Each button is 214x51 in a 244-wide slot; the
    /// second button takes the left slot and the buy button the next one.
    /// </summary>
    private void CreateButtons(ref float _Offset, UIContentButton? _BuyButton, UIContentButton? _SecondButton, Action _ClickAction)
    {
        int count = (_BuyButton.HasValue ? 1 : 0) + (_SecondButton.HasValue ? 1 : 0);
        if (count == 0) return;

        _Offset += 20;

        // Left margin that centres count slots of 214 + 30. Example: width 600 with two buttons
        // gives (600 − 488) / 2 = 56, so the buttons start at 71 and 315.
        float padding = (RectInLCS.width - (214 + 30) * count) * 0.5f;

        if (_SecondButton.HasValue)
        {
            UIContentButton button = _SecondButton.Value;
            UIButton.Create(this, "button_second", new Rect(padding + 15, _Offset + 8, 214, 51), true, false, false, button.Text,
                ExtensionButtonType.ToStyle(button.Type), () =>
            {
                if (button.Delegate != null)
                {
                    button.Delegate();
                }

                if (_ClickAction != null)
                {
                    _ClickAction();
                }
            });
            // Shifts the margin one slot so the buy button sits to the right of the second button.
            padding += 214 + 30;
        }

        if (_BuyButton.HasValue)
        {
            UIContentButton button = _BuyButton.Value;
            m_BuyButton = UIButton.Create(this, "button_buy", new Rect(padding + 15, _Offset + 8, 214, 51), true, false, false, button.Text,
                ExtensionButtonType.ToStyle(button.Type), () =>
            {
                // Purchase is requested first, then the button's own delegate, then the shared
                // click action.
                BuyItem();

                if (button.Delegate != null)
                {
                    button.Delegate();
                }

                if (_ClickAction != null)
                {
                    _ClickAction();
                }
            });

            // Disabled until a tier loads; UpdateCurrentItem enables it.
            m_BuyButton.SetState(false);
        }

        // Reserves 72 for the button row, on top of the 20 gap added above.
        _Offset += 72;
    }

    #endregion

    #region callbacks

    /// <summary>
    /// Does nothing when no payment manager exists.
    /// </summary>
    private void BuyItem()
    {
        if (PaymentManager.Instance != null)
        {
            PaymentManager.Instance.Purchase(m_CurrentItem);
        }
    }
    #endregion
}
