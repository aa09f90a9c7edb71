/*
 * Builds a collapsible player-profile section: a title toggle button on top and a content group
 * below it. Create sets up both children and shrinks the section to title height; opening or
 * closing the toggle calls the subclass's UpdateSection to rebuild the content, and opening also
 * fires the LogProfileEvent hook. EnableSection and disabling the node both go through
 * UpdateVisibility, which closes the section and hides or shows it. MoveParentIterator scrolls the
 * nearest draggable ancestor to this section.
 */
using UnityEngine;

public abstract class UIPlayerSection : UINode
{
    protected const float TITLE_HEIGHT = 55f;

    protected PlayerInfo Player { get; private set; }
    protected UIToggle Toggle { get; set; }
    protected UINode Group { get; private set; }

    bool m_EnableSection = true;
    public bool EnableSection
    {
        get { return m_EnableSection; }
        set
        {
            // Only a real change collapses and re-lays out the section, so assigning the same
            // value again leaves an open section open.
            if ((m_EnableSection != value)) {
                m_EnableSection = value;
                UpdateVisibility(false);
            }
        }
    }

    protected abstract string SectionName { get; }

    public void OpenSection()
    {
        Toggle.Toggled = true;
        UpdateSection(false, true);
    }

    public void Create(Rect _Rect, PlayerInfo _Player)
    {
        Create(_Rect);

        Player = _Player;

        // The field starts as true, so this changes state only if the node was set to false
        // earlier; UpdateVisibility then acts only if Toggle and Group already exist.
        EnableSection = true;

        // The toggle spans the full width at 52 high inside the 55-high title band. Its callback
        // logs only on opening, but rebuilds the content on both opening and closing.
        Toggle = UIToggle.Create(this, "section_toggle", new Rect(0f, 0f, RectInLCS.width, 52f), false, SectionName, UIRender.GetStyle("menu_page_button"), _Value =>
        {
            if (_Value)
            {
                LogProfileEvent();
            }

            UpdateSection(false, true);
        }, UIButtonHoverModificator.DarkeningEffect);
        // The content group starts right under the title with zero height; UpdateSection gives it
        // its real height.
        Group = UINode.Create(this, "section_view", new Rect(0f, TITLE_HEIGHT, RectInLCS.width, 0f), false);
        
        Group.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Until the content is laid out, the section occupies only its title band.
        RectInLCS = new Rect(0f, 0f, RectInLCS.width, TITLE_HEIGHT);
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        // Disabling collapses the section instantly, with no scroll animation.
        UpdateVisibility(true);
    }

    protected virtual void LogProfileEvent() { }

    /// <summary>
    /// Walks up the parent chain and scrolls only the first UIDraggable it finds; with no such
    /// ancestor nothing happens.
    /// </summary>
    protected void MoveParentIterator(bool _Instant)
    {
        UINode parent = Parent;
        while (parent.IsNotNULL()) {
            UIDraggable scroll = parent as UIDraggable;
            if (scroll.IsNotNULL()) {
                scroll.MoveTo(this, _Instant);
                break;
            }
            parent = parent.Parent;
        }
    }

    protected abstract void UpdateSection(bool _Instant, bool _SendPackage = true);

    protected virtual void UpdateVisibility(bool _Instant)
    {
        if (Toggle.IsNotNULL() && Group.IsNotNULL()) {
            // The section is always closed first, so the rebuild below lays out a collapsed
            // section before it is shown or hidden.
            Toggle.Toggled = false;

            UpdateSection(_Instant, true);

            Toggle.gameObject.SetActive(EnableSection);
            Group.gameObject.SetActive(EnableSection);

            // A disabled section gets zero height and takes no space among its siblings; an
            // enabled one keeps the 55 title height.
            RectInLCS = new Rect(0f, 0f, RectInLCS.width, EnableSection ? TITLE_HEIGHT : 0f);
        }
    }
}
