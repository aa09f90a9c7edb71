/*
 * Base row view for UIObjectsList that turns touches into selection. A touch down inside the row
 * takes the hot control and marks the row pressed. A touch up on that same hot control releases
 * the row and, if the touch is still inside it, calls the Selector action and then OnItemClick.
 * Enabled is the selection highlight set by the list's selector, and subclasses react to it
 * through OnUpdateItem; UIObjectsListItemSelective does this by switching its background state.
 */
using System;
using UnityEngine;

public abstract class UIObjectsListItem : UINode
{
    private Action<UIObjectsListItem> m_Selector;
    bool m_Pressed;
    private int m_QueryID;
    private int m_Index;
    private bool m_Enabled;

    protected UIObjectsListItem() { }

    public bool Enabled
    {
        get { return m_Enabled; }
        set
        {
            // OnUpdateItem runs only on a real change, so setting the same value twice does not
            // update the row again.
            if (m_Enabled == value) return;
            m_Enabled = value;
            OnUpdateItem();
        }
    }

    public Action<UIObjectsListItem> Selector { get { return m_Selector; } set { m_Selector = value; } }

    public bool Pressed
    {
        get { return m_Pressed; }
        private set
        {
            if (m_Pressed == value) return;
            m_Pressed = value;
            // SupportEvents depends on Pressed, so the supported events are refreshed whenever
            // Pressed flips.
            InvalidateSupportEvents();
        }
    }

    public int QueryID { get { return m_QueryID; } set { m_QueryID = value; } }

    public virtual int Index { get { return m_Index; } set { m_Index = value; } }

    protected virtual void OnUpdateItem() { }
    protected virtual void OnItemClick() { }

    protected override void DoDisable()
    {
        base.DoDisable();
        // Clearing Pressed here stops a disabled row from still asking for TouchUp.
        this.Pressed = false;
    }

    public override UIEventType SupportEvents
    {
        get
        {
            var support = base.SupportEvents | UIEventType.TouchDown;
            // TouchUp is requested only while pressed, so a release reaches only rows that saw the
            // matching touch down.
            if (Pressed) support |= UIEventType.TouchUp;
            return support;
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        // Rows without a Selector action handle no touches themselves; events only go on to the
        // base class.
        if (m_Selector != null)
        {
            if (_Event.ClearType == UIEventType.TouchDown)
            {
                if (RectInLCS.Contains(_Event.GetLocalPosition(transform)))
                {
                    UIRender.HotControl = UniqueID;
                    // Check events still claim the hot control and consume the event, but they do
                    // not mark the row pressed.
                    if (!_Event.IsCheck) Pressed = true;
                    UseEvent(_Event);
                }
            }

            if (_Event.Type == UIEventType.TouchUp && UIRender.HotControl == UniqueID)
            {
                UIRender.HotControl = 0;
                Pressed = false;

                // Releasing outside the row still clears the press but produces no selection and
                // no click.
                if (RectInLCS.Contains(_Event.GetLocalPosition(transform)))
                {
                    if (m_Selector != null) m_Selector(this);
                    OnItemClick();
                }
            }
        }

        base.OnProcessEvent(_Event);
    }
}

public abstract class UIObjectsListItemSelective : UIObjectsListItem
{
    UIImage m_Background;

    protected UIObjectsListItemSelective() : base() { }

    protected virtual void Create(Rect _Rect, string _Background)
    {
        base.Create(_Rect);
        m_Background = UIImage.Create(this, "background", RectInLCS, UIStyleStateType.Normal, UIRender.GetStyle(_Background));
    }

    protected override void OnUpdateItem()
    {
        base.OnUpdateItem();
        // A selected row shows its background in the Hovering state, and an unselected row in the
        // Normal state.
        if (m_Background.IsNotNULL()) m_Background.State = this.Enabled ? UIStyleStateType.Hovering : UIStyleStateType.Normal;
    }

}
