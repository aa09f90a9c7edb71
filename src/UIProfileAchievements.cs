/*
 * Shows the account's top achievements inside a clipped, draggable area within an inner frame. The
 * content is rebuilt on every enable and on each achievement update. BuildContent clears the
 * content, puts up a loader and creates UITopAchievements with a callback. That callback removes
 * the loader and sets the content height to the reported inner height, so the drag bounds match
 * what was built. The draggable and content nodes are made in the frame callback, and BuildContent
 * does nothing until they exist.
 */
using UnityEngine;

public class UIProfileAchievements : UINode
{
    private UINode m_Content;
    private UIDraggable m_Draggable;
    private UILoader m_Loader;
    public UIProfileAchievements()
    {
    }
    public static UIProfileAchievements Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIProfileAchievements achievementsNode = UITools.CreateObject<UIProfileAchievements>(_Group, _ID);
        achievementsNode.Create(_Rect);
        return achievementsNode;
    }

    private void Create(Rect _Rect)
    {
        base.Create(_Rect);
        UIUtils.CreateInnerFrame(this, RectInLCS, delegate (Rect _FrameRect) {
            m_Draggable = UIDraggable.Create(this, "draggablle", _FrameRect, new Vector2(0, 1), UIDraggable.DraggableBehavior.None);
            m_Draggable.EnableAttribute(UIAttributeClipping.ID, true);
            // create content
            m_Content = UINode.Create(m_Draggable.Movable, "root", m_Draggable.RectInLCS);
            BuildContent();
        });
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        // Subscribes only when the manager exists. DoDisable checks the same way before removing
        // the handler.
        if (AchievementManager.Instance != null)
            AchievementManager.Instance.OnAchievementsUpdate += OnAchievementsUpdate;

        // This can run before the frame callback has created m_Content, which BuildContent's null
        // guard covers.
        BuildContent();
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        if (AchievementManager.Instance != null)
            AchievementManager.Instance.OnAchievementsUpdate -= OnAchievementsUpdate;
    }

    private void BuildContent()
    {
        if (m_Content.IsNULL())
            return;
        m_Content.RemoveAllNodes();

        // Show Loader
        if (m_Loader.IsNULL())
            m_Loader = UILoader.Create(m_Draggable, "loader", m_Draggable.RectInLCS);

        // The loader sits on the draggable rather than the cleared content, so RemoveAllNodes does
        // not remove it. A loader that still exists is reused.
        UITopAchievements.Create(m_Content, "achievements", m_Content.RectInLCS, Account.instance.Info, delegate(Rect _InnerRect) {
            // The callback can arrive after this node was destroyed.
            if (this.IsNULL())
                return;

            // Remove Loader
            if (m_Loader.IsNotNULL())
                m_Loader.Remove();

            // Keeps x, y and width and takes only the height from the built achievements, then
            // refits the movable node to its children.
            m_Content.RectInLCS = new Rect(m_Content.RectInLCS.x, m_Content.RectInLCS.y, m_Content.RectInLCS.width, _InnerRect.height);
            m_Draggable.Movable.ApplyBoundChildRectToSelf();
        }, true);
    }

    private void OnAchievementsUpdate ()
    {
        BuildContent();
    }
}
