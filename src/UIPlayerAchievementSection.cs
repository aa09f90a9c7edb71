/*
 * Adds a collapsible profile section that lists a player's top achievements. When expanded,
 * UpdateSection clears the group and builds a UITopAchievements node with a callback, and shows a
 * loader until that callback reports its height. The callback removes the loader, sizes the group
 * to the reported height and moves the following sections through MoveParentIterator. While the
 * node is enabled it is subscribed to the achievement manager, so achievement updates for the
 * account's own player rebuild the section.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPlayerAchievementSection : UIPlayerSection {

    private Table m_Table;

    private bool m_Loading;

    private UILoader m_Loader;

    public static UIPlayerAchievementSection Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table, float _Size = 100f) {
        UIPlayerAchievementSection tResult = UITools.CreateObject<UIPlayerAchievementSection>(_Group, _ID);
        tResult.Create(_Rect, _Player, _Table);
        return tResult;
    }

    protected override string SectionName {
        get {
            return Language.Get("PROFILE_ACHIEVEMENTS");
        }
    }

    /// <summary>
    /// The subscription made here is removed in DoDisable, so a disabled section gets no updates.
    /// </summary>
    protected override void DoEnable() {
        base.DoEnable();
        if (AchievementManager.Instance != null) {
            AchievementManager.Instance.OnAchievementsUpdate += OnAchievementsUpdate;
        }
    }

    protected override void DoDisable() {
        base.DoDisable();
        if (AchievementManager.Instance != null) {
            AchievementManager.Instance.OnAchievementsUpdate -= OnAchievementsUpdate;
        }
    }

    private void Create(Rect _Rect, PlayerInfo _Player, Table _Table) {
        Create(_Rect, _Player);
        m_Table = _Table;
    }

    protected override void UpdateSection(bool _Instant, bool _SendPackage = true) {

        if (Group.IsNULL()) return;

        // m_Loading is reset on every rebuild, so the create branch below always runs when the
        // section is expanded.
        m_Loading = false;

        Group.RemoveAllNodes();

        float tYOffset = 0f;

        if (Toggle.Toggled) {
            if (!m_Loading) {
                m_Loading = true;
                UITopAchievements.Create(Group, "achievements", Group.RectInLCS, Player, delegate(Rect _Rect) {
                    // The callback can arrive after this node has been destroyed, so it returns
                    // early in that case.
                    if (this.IsNULL()) return;
                    if (m_Loader.IsNotNULL()) {
                        m_Loader.Remove();
                    }
                    m_Loading = false;
                    tYOffset = _Rect.height;
                    Group.Rect = new Rect(0f, 55f, RectInLCS.width, tYOffset);
                    ApplyBoundChildRectToSelf();
                    MoveParentIterator(_Instant);
                }, false);
            }
            // If the callback has already run and cleared m_Loading, no loader is added. Otherwise
            // the group is 57 tall: a 10-unit gap, the 40-unit loader and a 7-unit gap.
            if (m_Loading) {
                tYOffset += 10f;
                m_Loader = UILoader.Create(Group, "loader", new Rect(0f, tYOffset, RectInLCS.width, 40f), string.Empty);
                tYOffset += 47f;
            }
        }

        // A collapsed section gets a zero-height group, because tYOffset stays 0.
        Group.Rect = new Rect(0f, 55f, RectInLCS.width, tYOffset);

        ApplyBoundChildRectToSelf();
        MoveParentIterator(_Instant);
    }

    protected override void LogProfileEvent() {
        StatisticManager.LogUIProfilePageOpen(Player, m_Table, "achievements", true);
    }

    /// <summary>
    /// Only the local account's own profile reacts, and the redraw is animated because _Instant is
    /// false.
    /// </summary>
    private void OnAchievementsUpdate() {
        if (this.IsNULL()) return;
        if (!Player.IsAccount) return;

        UpdateSection(false);
    }

}
