/*
 * Wraps one content node as a cell of a grouped list, with a background image, an optional frame,
 * an optional divider strip across the top and the item stacked beneath it. UpdateDivider lays out
 * the divider and the item, sets the cell height to their sum and then calls UpdateBackground.
 * UpdateBackground fits the background to that height and picks the body or last-element style.
 * The Last, NoDivider and Divider setters redo this layout only when their value actually changes,
 * and GroupId raises GroupChanged the same way.
 */
using System;
using UnityEngine;

public class UIGrouppedItem : UINode
{
    private UINode m_Item;

    private int m_GroupId;

    private UIStyle m_ElementBody;

    private UIStyle m_ElementBottom;

    private UIStyle m_Frame;

    private bool m_Last;

    /// <summary>
    /// Null gives a plain 2-unit line; any other value grows the divider node to 24 units and shows
    /// this text in it.
    /// </summary>
    private string m_Divider;

    private UIImage m_Background;

    private UINode m_DividerNode;

    private UIText m_DividerText;

    private bool m_NoDivider;

    private bool m_DividerIsOnLeftSide;

    public event Action GroupChanged;

    public int GroupId
    {
        get
        {
            return this.m_GroupId;
        }
        set
        {
            if (this.m_GroupId != value)
            {
                this.m_GroupId = value;
                if (this.GroupChanged != null)
                {
                    this.GroupChanged();
                }
            }
        }
    }

    public int Index
    {
        get;
        set;
    }

    public bool Last
    {
        get
        {
            return this.m_Last;
        }
        set
        {
            if (this.m_Last != value)
            {
                this.m_Last = value;
                this.UpdateBackground();
            }
        }
    }

    public bool NoDivider
    {
        get
        {
            return this.m_NoDivider;
        }
        set
        {
            if (this.m_NoDivider != value)
            {
                this.m_NoDivider = value;
                this.UpdateDivider();
            }
        }
    }

    public string Divider
    {
        get
        {
            return this.m_Divider;
        }
        set
        {
            if (this.m_Divider != value)
            {
                this.m_Divider = value;
                this.UpdateDivider();
            }
        }
    }

    /// <summary>
    /// _NoSeparator becomes NoDivider; when true no divider node is created until NoDivider is
    /// turned off.
    /// </summary>
    public static UIGrouppedItem Create(UINode _Parent, string _ID, Rect _Rect, UINode _Item, int _GroupId, int _Index, bool _Last, bool _NoSeparator, bool _DividerIsOnLeftSide, UIStyle _BodyBackground, UIStyle _LastElementBackground, UIStyle _FrameStyle)
    {
        UIGrouppedItem uIGrouppedItem = UITools.CreateObject<UIGrouppedItem>(_Parent, _ID);
        uIGrouppedItem.Create(_Rect, _Item, _GroupId, _Index, _Last, _NoSeparator, _DividerIsOnLeftSide, _BodyBackground, _LastElementBackground, _FrameStyle);
        return uIGrouppedItem;
    }

    private void Create(Rect _Rect, UINode _Item, int _GroupId, int _Index, bool _Last, bool _NoDivider, bool _DividerIsOnLeftSide, UIStyle _BodyBackground, UIStyle _LastElementBackground, UIStyle _FrameStyle)
    {
        base.Create(_Rect);
        this.m_Item = _Item;
        this.m_GroupId = _GroupId;
        this.Index = _Index;
        this.m_Last = _Last;
        // Goes through the property, so a true value runs UpdateDivider right here, before the
        // background exists and before the item is linked; the final UpdateDivider call below then
        // redoes the layout with everything in place.
        this.NoDivider = _NoDivider;
        this.m_ElementBody = _BodyBackground;
        this.m_ElementBottom = _LastElementBackground;
        this.m_Frame = _FrameStyle;
        this.m_DividerIsOnLeftSide = _DividerIsOnLeftSide;
        this.m_Background = UIImage.Create(this, "background", base.RectInLCS, null, false);
        if (this.m_Frame != null)
        {
            UIFrame.Create(this, "frame", base.RectInLCS, _FrameStyle);
        }
        // The divider node is created here, or later by UpdateDivider when NoDivider is turned off.
        if (!_NoDivider)
        {
            this.m_DividerNode = UIImage.Create(this, "separator", new Rect(0f, 0f, base.RectInLCS.width, 2f), UIRender.GetStyle("news_feed_background_line"), false);
        }
        if (this.m_Item.IsNotNULL())
        {
            base.LinkChild(this.m_Item);
        }
        this.UpdateDivider();
    }

    /// <summary>
    /// Fits the background to the cell, shrunk by the frame's normal-state padding when a frame
    /// style was given, so the background stays inside the frame.
    /// </summary>
    private void UpdateBackground()
    {
        Rect rect = base.RectInLCS;
        if (this.m_Frame != null)
        {
            rect = this.m_Frame.RemovePaddingFromRect(rect, UIStyleStateType.Normal);
        }
        if (this.Last)
        {
            // The last cell uses the bottom style and reaches 4 units below the cell; for example,
            // a padded rect 80 high gives an 84-high background.
            this.m_Background.Rect = new Rect(rect.x, rect.y, rect.width, rect.height + 4f);
            this.m_Background.ImageStyle = this.m_ElementBottom;
        }
        else
        {
            this.m_Background.Rect = rect;
            this.m_Background.ImageStyle = this.m_ElementBody;
        }
    }

    /// <summary>
    /// Lays out the cell from top to bottom. Unless NoDivider is set, it makes sure the divider
    /// node exists and sizes it to 2 units without text or 24 with text. It then puts the item
    /// under the divider and sets the cell height to their sum.
    /// </summary>
    private void UpdateDivider()
    {
        if (!this.NoDivider)
        {
            if (this.m_DividerNode.IsNULL())
            {
                this.m_DividerNode = UIImage.Create(this, "separator", new Rect(0f, 0f, base.RectInLCS.width, 2f), UIRender.GetStyle("news_feed_background_line"), false);
            }
            if (this.Divider == null)
            {
                this.SetHeight(this.m_DividerNode, 2f);
                if (this.m_DividerText.IsNotNULL())
                {
                    this.m_DividerText.Remove(-1f);
                }
            }
            else
            {
                // An existing text node only gets its text replaced; the 24-unit height and the
                // left or right style are set only when the text node is first made.
                if (this.m_DividerText.IsNULL())
                {
                    this.SetHeight(this.m_DividerNode, 24f);
                    UIStyle style;
                    if (this.m_DividerIsOnLeftSide)
                    {
                        style = UIRender.GetStyle("news_feed_block_divider_text_left");
                    }
                    else
                    {
                        style = UIRender.GetStyle("news_feed_block_divider_text_right");
                    }
                    this.m_DividerText = UIText.Create(this.m_DividerNode, "divider_text", this.m_DividerNode.RectInLCS, this.Divider, style, false, null);
                }
                else
                {
                    this.m_DividerText.Text = this.Divider;
                }
            }
        }
        // Height builds up from the top: with a text divider (24) and an item whose desired height
        // is 100, the item is placed at y 24 and the cell becomes 124 high; without a divider node
        // it starts at 0.
        float height = this.m_DividerNode.IsNotNULL() ? this.m_DividerNode.Rect.height : 0f;
        if (this.m_Item.IsNotNULL())
        {
            // Measures with the cell width and unlimited height, so the item reports its natural
            // height for that width.
            UIBaseLayoutControl.Measure(this.m_Item, new Vector2(base.Rect.width, float.PositiveInfinity));
            Vector2 desiredSize = UIBaseLayoutControl.GetDesiredSize(this.m_Item);
            // The item is inset 4 units on each side, so it is 8 narrower than the cell, though it
            // was measured at the full width.
            this.m_Item.Rect = new Rect(4f, height, base.Rect.width - 8f, desiredSize.y);
            height += desiredSize.y;
        }
        this.SetHeight(this, height);
        // This check is needed because the method can run from the NoDivider setter inside Create,
        // before the background image is created.
        if (this.m_Background.IsNotNULL())
        {
            this.UpdateBackground();
        }
    }

    private void SetHeight(UINode _Node, float _Height)
    {
        Rect rectInLCS = _Node.RectInLCS;
        rectInLCS.height = _Height;
        _Node.RectInLCS = rectInLCS;
    }
}
