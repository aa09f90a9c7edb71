/*
 * Shows one chat message as a tappable bubble sized to its text, on the left for other players and
 * on the right for the local player, with an optional five-star rating. Create subscribes to the
 * message's Updated event and builds once; every update removes all children and rebuilds;
 * DoDestroy unsubscribes. Clan and coalition internal-link messages are split into a URL and
 * display text. The bubble's deferred action opens a popup offering open, copy and delete where
 * they apply.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class UIMessageView : UINode {
    private int? m_Rating;
    private UINode m_StarsContainer;
    private UIStyle m_smallstarFullSkin;
    private UIStyle m_smallstarEmptySkin;
    private int m_starSize;

    private Message m_Message;
    private string m_URL;
    private string m_ViewText;

    public UIMessageView() {
    }

    public static UIMessageView Create(UINode _Group, string _ID, Rect _Rect, Message _Message, int? _Rated = null) {
        var node = UITools.CreateObject<UIMessageView>(_Group, _ID);
        node.Create(_Rect, _Message, _Rated);
        return node;
    }

    public Rect MessageRect {
        get;
        private set;
    }

    public int? Rating {
        get { return m_Rating; }
        // Null is ignored, so once a rating is set it cannot be cleared through this setter.
        set {
            if (value.HasValue) {
                m_Rating = value;
                CreateRating();
            }
        }
    }

    protected override void DoDestroy() {
        base.DoDestroy();
        m_Message.Updated -= UpdateMessage;
    }

    private void Create(Rect _Rect, Message _Message, int? _Rated) {
        base.Create(_Rect);
        m_Message = _Message;

        m_smallstarFullSkin = UIRender.GetStyle("messages_rate_star_small_full");
        m_smallstarEmptySkin = UIRender.GetStyle("messages_rate_star_small_empty");
        // The horizontal padding of the full-star style is used as the side of each small star.
        m_starSize = m_smallstarFullSkin.Padding.horizontal;

        m_Message.Updated += UpdateMessage;
        UpdateMessage();
    }

    private void UpdateMessage() {
        // Clears every child, including the stars, which is why CreateRating runs again at the
        // end.
        RemoveAllNodes();

        var inMessage = m_Message.PlayerID != Account.instance.ID;

        // FitText and FontSize are later set on this new UIStyle instance rather than the one
        // returned by GetStyle.
        var style = new UIStyle(UIRender.GetStyle(inMessage ? "messages_in_back" : "messages_out_back"));
        var stylePadding = style.Padding;
        string[] urlSplit = null;

        m_ViewText = m_Message.Text.Trim();

        if(m_Message.PlayerID == (ulong)MessagePlayerID.Clan || m_Message.PlayerID == (ulong)MessagePlayerID.Coalition) {
            if(m_Message.IsInternalLink) {
                // The text splits into at most three parts, e.g. "tag target rest of text" gives
                // URL "target" and text "rest of text". With only two parts both come from
                // parts[1], and with one part the text is emptied.
                urlSplit = m_ViewText.Split(new []{' '}, 3);
                if(urlSplit.Length < 2) {
                    m_ViewText = string.Empty;
                } else {
                    m_URL = urlSplit[1];
                    m_ViewText = urlSplit[Mathf.Max(urlSplit.Length - 1, 1)];
                    style = new UIStyle(UIRender.GetStyle("messages_withlink_back"));
                }
            }
        }

        if(m_Message.Deleted) {
            m_ViewText = Language.Get("CHAT_MESSAGE_DELETED");
        }

        // Width is the text's natural width, capped so six star widths stay free, e.g. row 600,
        // padding 40 and star 20 cap it at 440.
        var messageWidth = Mathf.Min(style.CalcWidth(m_ViewText), RectInLCS.width - stylePadding.horizontal - (m_starSize * 6));
        var textBlockStyle = style.GetFitStyle(m_ViewText, messageWidth, float.PositiveInfinity);
        var textBlockSize = textBlockStyle.CalcSize(m_ViewText, messageWidth, false);
        var messageContentWidth = textBlockSize.x + stylePadding.horizontal;
        // Bubbles are at least 60 high, and the node's own height is set to match.
        var messageHeight = Mathf.Max(60f, textBlockSize.y + stylePadding.vertical);

        style.FitText = false;
        style.FontSize = textBlockStyle.FontSize;

        RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, messageHeight);

        // Incoming bubbles hug the left edge and outgoing ones the right.
        MessageRect = inMessage
            ? Rect.MinMaxRect(RectInLCS.xMin, RectInLCS.yMin, RectInLCS.xMin + messageContentWidth, RectInLCS.yMax)
            : Rect.MinMaxRect(RectInLCS.xMax - messageContentWidth, RectInLCS.yMin, RectInLCS.xMax, RectInLCS.yMax);
        var textButton = UIButton.Create(this, "text", MessageRect, m_ViewText, style, () => {
            if(!string.IsNullOrEmpty(m_URL)) {
                UrlProcessor.Open(m_URL);
            }
        }, UIButtonHoverModificator.AppearingEffect);
        textButton.Deferred = OpenPopupMenu;
        CreateRating();
    }

    private void OpenPopupMenu() {
        if (!m_Message.Deleted) {
            var buttons = GetPopupButton(m_URL);
            if (buttons.Count > 0) {
                // Anchored at the bubble's top centre, converted to world space by scaling local
                // offsets with lossyScale. Nothing opens for deleted messages or when no entries
                // apply.
                UIPopupBaloon.Instantiate(new Vector2(RectInWCS.x + MessageRect.center.x * transform.lossyScale.x, RectInWCS.y + MessageRect.y * transform.lossyScale.y), buttons);
            }
        }
    }

    private void CreateRating() {
        if(m_StarsContainer.IsNotNULL()) {
            m_StarsContainer.Remove();
        }
        if(m_Rating.HasValue) {
            m_StarsContainer = UINode.Create(this, "stars_container", RectInLCS);
            // Star i sits at xMax - (6 - i) * size, so the stars fill from xMax - 6s to xMax - s
            // and leave one star width free at the right. Rating 3 fills stars 0 to 2.
            for(int i = 0; i < 5; i++) {
                UIImage.Create(
                    m_StarsContainer, "star",
                    new Rect(RectInLCS.xMax - (6 - i) * m_starSize, RectInLCS.center.y - (m_starSize / 2f), m_starSize, m_starSize),
                    m_Rating > i ? m_smallstarFullSkin : m_smallstarEmptySkin
                );
            }
        }
    }

    private List<PopupButton> GetPopupButton(string _URL) {
        var result = new List<PopupButton>();
        // Open is offered only for parsed links, copy only when the clipboard is accessible, and
        // delete only for the local player's own messages, sent as a RemoveMessage packet with the
        // message ID.
        if (!string.IsNullOrEmpty(_URL)) {
            result.Add(
                new PopupButton {
                    Caption = Language.Get("POPUP_MENU_OPEN_URL"),
                    Action = () => {
                        UrlProcessor.Open(_URL);
                    }
                }
            );
        }
        if (HWUtils.IsClipboardAccessible) {
            result.Add(
                new PopupButton {
                    Caption = Language.Get("POPUP_MENU_COPY"),
                    Action = () => {
                        HWUtils.CopyToClipboard(m_ViewText);
                    }
                }
            );
        }
        if (m_Message.PlayerID == Account.instance.ID) {
            result.Add(
                new PopupButton {
                    Caption = Language.Get("POPUP_MENU_DELETE"),
                    Action = () => {
                        GameClient.instance.Send(new Network.Packets.RemoveMessage(m_Message.ID));
                    }
                }
            );
        }
        return result;
    }
}
