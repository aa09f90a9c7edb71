/*
 * Builds a shop item detail panel with the item image on the left, the title, description and
 * balance on the right, and a button row along the bottom unless the panel is read-only. Create
 * stores its arguments, sizes the node, splits a '|'-separated description into key/value rows,
 * fills the inner frame through a callback, then lays out the sell, remove and buy or gift
 * buttons. BuyAction sends a BuyGift packet and RemoveAction sends a RemoveGift packet. Both show
 * a processing overlay and report back only through the stored m_Success and m_Failed callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIItemProperty : UINode
{
    private const int INNER_FRAME_OFFSET_LEFT = 4;
    private const int INNER_FRAME_OFFSET_RIGHT = 4;
    private const int INNER_FRAME_OFFSET_TOP = 4;
    /// <summary>
    /// The bottom margin holds the name area under the frame; when buttons are shown,
    /// BUTTONS_RECT_HEIGHT is added to it in Create.
    /// </summary>
    private const int INNER_FRAME_OFFSET_BOTTOM = 30;

    private const float IMAGE_OFFSET = 20.0f;
    /// <summary>
    /// Evaluates to 48, the gap between the image and the details column.
    /// </summary>
    private const float DETAILS_OFFSET_X = IMAGE_OFFSET + 28;
    private const float DETAILS_OFFSET_Y = 26.0f;

    private const float DESCRIPTION_OFFSET_TOP = 40.0f;

    private const float TITLE_HEIGHT = 45.0f;
    private const float AMOUNT_TEXT_HEIGHT = 34.0f;

    private const float DEFAULT_DETAILS_RECT_WIDTH = 350.0f;

    private const float DEFAULT_DESCRIPTION_TITLE_WIDTH = 210;
    private const float BUTTONS_RECT_HEIGHT = 70;
    private const float BUTTONS_RECT_OFFSET_X = 46;

    /// <summary>
    /// A null target makes the panel read-only: no buttons and no balance line.
    /// </summary>
    private PlayerInfo m_Target = null;
    private Property m_Property = null;
    private ShopItem m_Item = null;
    private string m_Description = string.Empty;
    /// <summary>
    /// Null means the description is drawn as plain text; otherwise each entry becomes one table
    /// row.
    /// </summary>
    private KeyValuePair<string, string>[] m_DescriptionParams = null;
    private Action m_Success = null;
    /// <summary>
    /// Receives true only from the callback handed to IsEnoughMoney; every packet failure path
    /// passes false.
    /// </summary>
    private Action<bool> m_Failed = null;

    public static UIItemProperty Create(UINode _Group, string _ID, Rect _Rect, ShopItem _Item,
        Property _Property, PlayerInfo _Target, Action _Success, Action<bool> _Failed)
    {
        UIItemProperty group = UITools.CreateObject<UIItemProperty>(_Group, _ID);
        group.Create(_Rect, _Item, _Property, _Target, _Success, _Failed);
        return group;
    }

    private float ImageSize
    {
        get
        {
            return 384 * UIDialogModal.DEFAULT_SCALE;
        }
    }

    private bool HasDescription
    {
        get
        {
            return !string.IsNullOrEmpty(m_Description);
        }
    }

    private bool IsReadOnly
    {
        get
        {
            // Read-only removes the button strip from the height and the frame, hides the balance
            // line and returns from Create before any button is built.
            return m_Target == null || m_Item == null || m_Item.IsPlatinum;
        }
    }

    private void Create(Rect _Rect, ShopItem _Item, Property _Property, PlayerInfo _Target, Action _Success, Action<bool> _Failed)
    {
        m_Property = _Property;
        m_Item = _Item;
        // _Item is dereferenced here, so it must be non-null. Uppercasing happens before parsing,
        // so table keys and values come out uppercase too.
        m_Description = _Item.Descr.ToUpperInvariant();
        m_Target = _Target;
        m_Success = _Success;
        m_Failed = _Failed;

        // Width is the content width (2*20 + 4 + ImageSize + 2*48 + 350 = 490 + ImageSize), capped
        // at screen width minus 70. Height is 4 + ImageSize + 40 + 30 = 74 + ImageSize, plus 70
        // when buttons are shown.
        Create(new Rect(_Rect.x, _Rect.y, Mathf.Min(UICamera.width - BUTTONS_RECT_HEIGHT, IMAGE_OFFSET * 2 + INNER_FRAME_OFFSET_LEFT + ImageSize + DETAILS_OFFSET_X * 2 + DEFAULT_DETAILS_RECT_WIDTH),
            INNER_FRAME_OFFSET_TOP + ImageSize + DESCRIPTION_OFFSET_TOP + INNER_FRAME_OFFSET_BOTTOM + (IsReadOnly ? 0 : BUTTONS_RECT_HEIGHT)));

        // Runs before the frame is built, so m_DescriptionParams is already set when the frame
        // callback calls CreateDetails.
        ParseToTableIfNeeded(m_Description);

        UIUtils.CreateInnerFrame(this, new RectOffset(INNER_FRAME_OFFSET_LEFT, INNER_FRAME_OFFSET_RIGHT, INNER_FRAME_OFFSET_TOP, INNER_FRAME_OFFSET_BOTTOM + (int)(IsReadOnly ? 0 : BUTTONS_RECT_HEIGHT)).Remove(RectInLCS),
            delegate(Rect _Area)
            {
                // The image sits 20 units in from the left and is vertically centred in the frame
                // area.
                CreateImage(new Rect(_Area.x + IMAGE_OFFSET, _Area.y + (_Area.height - ImageSize) / 2, ImageSize, ImageSize));

                CreateDetails(new Rect(_Area.x + ImageSize + IMAGE_OFFSET + DETAILS_OFFSET_X,
                    _Area.y + DETAILS_OFFSET_Y, _Area.width - ImageSize - IMAGE_OFFSET - DETAILS_OFFSET_X, _Area.height - DETAILS_OFFSET_Y * 2));
            });

        if (IsReadOnly) return;
        List<ButtonInfo> buttons = new List<ButtonInfo>();

        // Sell and remove buttons exist only when the target is the account itself; a gift target
        // gets the single gift button.
        if (m_Target.IsAccount)
        { 
            if (m_Property.BoughtCount > 0)
            {
                buttons.Add(new ButtonInfo
                {
                    ButtonAction = delegate() { RemoveAction(true); },
                    ButtonText = Language.Format("PROPERTY_SELL_BUTTON", m_Item.GetSellCost()),
                    ButtonCondition = true,
                    ButtonStyle = UIContentButton.ButtonType.Attention.ToStyle()
                });
            }

            // When nothing was bought and nothing was given, this button still appears, but with
            // Condition false and the disabled style.
            if (m_Property.GivenCount > 0 || m_Property.BoughtCount == 0)
            {
                buttons.Add(new ButtonInfo
                {
                    ButtonAction = delegate() { RemoveAction(false); },
                    ButtonText = Language.Get("SHOP_REMOVE_BUTTON"),
                    ButtonCondition = m_Property.GivenCount > 0,
                    ButtonStyle = m_Property.GivenCount > 0 ? UIContentButton.ButtonType.Attention.ToStyle() : UIContentButton.ButtonType.Disabled.ToStyle()
                });
            }
        }

        // Always added last, so it sits at the right end of the row. The label is the buy or gift
        // text followed by the cost of one unit.
        buttons.Add(new ButtonInfo
        {
            ButtonAction = BuyAction,
            ButtonText = Utility.StringFormat("{0} {1}", Language.Get(m_Target.IsAccount ? "SHOP_BUY_BUTTON" : "PROPERTY_GIFT_BUTTON"), m_Item.GetCost(1)),
            ButtonCondition = true,
            ButtonStyle = m_Item.IsVIP ? UIContentButton.ButtonType.Golden.ToStyle() : UIContentButton.ButtonType.Positive.ToStyle()
        });

        // With one or two buttons each is a fixed 242x52 with a 40 gap. With three, the row width
        // is shared: for a 700-wide panel the row is 608 and each button gets floor((608 - 48) /
        // 3) = 186.
        float spacex = (buttons.Count < 3) ? 40 : 24;
        Rect buttonsRect = new Rect(BUTTONS_RECT_OFFSET_X, RectInLCS.height - BUTTONS_RECT_HEIGHT, RectInLCS.width - BUTTONS_RECT_OFFSET_X * 2, BUTTONS_RECT_HEIGHT);
        Vector2 buttonSize = buttons.Count < 3 ? new Vector2(240 + 2, 52) : new Vector2(Mathf.FloorToInt((buttonsRect.width - spacex * (buttons.Count - 1)) / buttons.Count), 52);
        // Centres the row inside buttonsRect. In the example above, 46 + 0.5 * (608 - 558 - 48) =
        // 47.
        float start = buttonsRect.x + 0.5f * (buttonsRect.width - buttonSize.x * buttons.Count - spacex * (buttons.Count - 1));

        for (int i = 0; i < buttons.Count; ++i)
        {
            Rect buttonRect = new Rect(start, buttonsRect.y, buttonSize.x, buttonSize.y);

            UIButton button = UIButton.Create(this, "button_buy", buttonRect, true, false, false, buttons[i].ButtonText.ToUpperInvariant(),
                        buttons[i].ButtonStyle, buttons[i].ButtonAction, UIButtonHoverModificator.AppearingEffect, null);
            // False only for the disabled remove button.
            button.Condition = buttons[i].ButtonCondition;

            start += buttonSize.x + spacex;
        }
    }

    private void BuyAction()
    {
        // If money is short, m_Failed(false) is reported at once.
        if (m_Item.IsEnoughMoney(delegate()
                {
                    if (m_Failed != null) m_Failed(true);
                }))
        {
            // Buy Payment
            UIProcessing.Instantiate(Language.Get("SHOP_DIALOG_PROPERTY_PROCESS"));
            // Only m_Target receives the gift. The first callback reports success, the second
            // shows an error dialog and the third only closes the overlay; both failure paths pass
            // false.
            GameClient.instance.Send(new Network.Packets.BuyGift(m_Item.TypeID, new PlayerInfo[] { m_Target }, delegate(Gift _Gift)
            {
                UIProcessing.DestroyInstance();
                if (m_Success != null) m_Success();
            }, delegate(string _Error)
            {
                UIProcessing.DestroyInstance();
                StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_PROPERTY");
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_BUY_PROPERTY"), true, UIDialog.BehaviourType.HideIfHidden);
                if (m_Failed != null) m_Failed(false);
            }, delegate()
            {
                UIProcessing.DestroyInstance();
                if (m_Failed != null) m_Failed(false);
            }));
        }
        else
        {
            if (m_Failed != null) m_Failed(false);
        }
    }

    /// <summary>
    /// _IsSell is true for the sell button and false for the remove button. The result handling
    /// mirrors BuyAction, with an overlay that has no text.
    /// </summary>
    private void RemoveAction(bool _IsSell)
    {
        UIProcessing.Instantiate();
        GameClient.instance.Send(new Network.Packets.RemoveGift(m_Item.TypeID, _IsSell, delegate()
        {
            UIProcessing.DestroyInstance();
            if (m_Success != null) m_Success();
        }, delegate(string _Error)
        {
            UIProcessing.DestroyInstance();
            StatisticManager.LogErrorMessage("ERROR_PACKET_SELL_PROPERTY");
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_SELL_PROPERTY"), true, UIDialog.BehaviourType.HideIfHidden);
            if (m_Failed != null) m_Failed(false);
        }, delegate()
        {
            UIProcessing.DestroyInstance();
            if (m_Failed != null) m_Failed(false);
        }));
    }

    /// <summary>
    /// Example: "ATK: 5|DEF: 3" gives ("ATK:", " 5") and ("DEF:", " 3"). The key keeps its colon
    /// and the value gets a leading space. A row with no colon, or one starting with a colon,
    /// becomes an untrimmed key with an empty value. Empty rows from "||" or a trailing '|' become
    /// empty entries.
    /// </summary>
    private void ParseToTableIfNeeded(string _Desc)
    {
        bool containsParams = _Desc.Contains('|'.ToString());

        if (!containsParams)
        {
            m_DescriptionParams = null;
            return;
        }

        string[] rows = _Desc.Split('|');
        List<KeyValuePair<string, string>> resultList = new List<KeyValuePair<string, string>>(rows.Length);

        for (int i = 0; i < rows.Length; i++)
        {
            int index = rows[i].IndexOf(':');

            if (index > 0)
            {
                string title = rows[i].Substring(0, index + 1).Trim();
                string body = rows[i].Substring(index + 1, rows[i].Length - index - 1).Trim();

                resultList.Add(new KeyValuePair<string, string>(title, Utility.StringFormat(" {0}", body)));
            }
            else
            {
                //no separator found
                resultList.Add(new KeyValuePair<string, string>(rows[i], string.Empty));
            }
        }

        m_DescriptionParams = resultList.ToArray();
    }

    private void CreateImage(Rect _Rect)
    {
        // The first flag holds only for an account target with a non-platinum item; the second is
        // the platinum flag itself.
        UIPropertyIcon.Create(this, "icon", _Rect, m_Property, m_Target != null && m_Target.IsAccount && !m_Item.IsPlatinum, m_Item.IsPlatinum, true);
    }

    private void CreateDetails(Rect _Rect)
    {
        UIText.Create(this, "title", new Rect(_Rect.x, _Rect.y, _Rect.width, TITLE_HEIGHT), m_Item.Name.ToUpperInvariant(),
            UIRender.GetStyle("show_buy_window_property_title"));

        if (HasDescription)
        {
            // The description starts 45 + 40 below the title's top. Its height gives up 34 at the
            // bottom when the balance line is shown.
            Rect descrRect = new Rect(_Rect.x, _Rect.y + TITLE_HEIGHT + DESCRIPTION_OFFSET_TOP, _Rect.width,
                _Rect.height - TITLE_HEIGHT - (IsReadOnly ? 0 : AMOUNT_TEXT_HEIGHT));

            if (m_DescriptionParams == null)
            {
                CreateItemDescr(descrRect);
            }
            else
            {
                CreateItemTable(descrRect);
            }
        }

        if (!IsReadOnly)
        {
            // The balance always comes from the current account, whoever the target is, and is
            // drawn at the bottom of the details rect.
            string amountText = Language.Format("PROPERTY_DIALOG_BALANCE", Utility.ToDisplayCurrencyString(Account.instance.Info.RealAmount, true, false, false, true),
                    Utility.CashToCompactString(Account.instance.Info.Gold)).ToUpperInvariant();

            UIText.Create(this, "amount", new Rect(_Rect.x, _Rect.yMax - AMOUNT_TEXT_HEIGHT, _Rect.width, AMOUNT_TEXT_HEIGHT), amountText,
                UIRender.GetStyle("show_buy_window_property_balance_label"));
        }
    }

    private void CreateItemDescr(Rect _Rect)
    {
        UIText.Create(this, "descr", _Rect, m_Description, UIRender.GetStyle("show_buy_window_property_label"));
    }

    /// <summary>
    /// Two columns share the rect width minus 20. If the widest key plus the widest value overflow
    /// it, both are scaled in proportion: 150 + 300 against 400 gives 133.3 and 266.7. Otherwise a
    /// key column narrower than 210 is widened to at most 210 without squeezing the values: 100 +
    /// 150 in 400 gives 210.
    /// </summary>
    private void CreateItemTable(Rect _Rect)
    {
        UIStyle labelTitleStyle = UIRender.GetStyle("show_buy_window_property_label_title");
        UIStyle labelValueStyle = UIRender.GetStyle("show_buy_window_property_label_value");
        float widthTitle = 0;
        float widthValue = 0;
        //Measure param names
        foreach (KeyValuePair<string, string> pair in m_DescriptionParams)
        {
            Vector2 sizeTitle = labelTitleStyle.CalcSize(pair.Key, 0, true);
            Vector2 sizeValue = labelValueStyle.CalcSize(pair.Value, 0, true);

            widthTitle = Mathf.Max(widthTitle, sizeTitle.x);
            widthValue = Mathf.Max(widthValue, sizeValue.x);
        }

        float labelWidth = _Rect.width - IMAGE_OFFSET;

        float wholeWidth = widthTitle + widthValue;

        if (wholeWidth > labelWidth)
        {
            float coeff = widthTitle / wholeWidth;

            widthTitle = labelWidth * coeff;
            widthValue = labelWidth * (1 - coeff);
        }
        else
        {
            if (widthTitle < DEFAULT_DESCRIPTION_TITLE_WIDTH)
            {
                widthTitle = Mathf.Min(labelWidth - widthValue, DEFAULT_DESCRIPTION_TITLE_WIDTH);
            }
        }

        //Get min row height for enforce to table
        //Measure
        float labelHeight = float.MaxValue;
        // Every row takes the smallest measured height plus the larger vertical padding, so all
        // rows are equal and a wrapped entry is not given extra height.
        foreach (KeyValuePair<string, string> pair in m_DescriptionParams)
        {
            float heightTitle = labelTitleStyle.CalcHeight(pair.Key, widthTitle, true);
            float heightValue = labelValueStyle.CalcHeight(pair.Value, widthValue, true);

            labelHeight = Mathf.Min(new float[3] { heightTitle, heightValue, labelHeight });
        }

        labelHeight += Mathf.Max(labelTitleStyle.Padding.vertical, labelValueStyle.Padding.vertical);

        //create UI elements
        float x = _Rect.x;
        float y = _Rect.y;

        int index = 0;
        // Rows are stacked downward from the top of the rect, with ids numbered by row.
        foreach (KeyValuePair<string, string> pair in m_DescriptionParams)
        {
            UIText.Create(this, string.Format(".title_{0}", index), new Rect(x, y, widthTitle, labelHeight), pair.Key, labelTitleStyle);
            UIText.Create(this, string.Format(".label_{0}", index), new Rect(x + widthTitle, y, widthValue, labelHeight), pair.Value, labelValueStyle); 
            y += labelHeight;
            index++;
        }
    }

    /// <summary>
    /// ButtonCondition is copied to UIButton.Condition; ButtonText is uppercased when the button is
    /// created.
    /// </summary>
    private class ButtonInfo
    {
        public Action ButtonAction;
        public bool ButtonCondition;
        public UIStyle ButtonStyle;
        public string ButtonText = string.Empty;
    }
}
