/*
 * Adds a collapsible profile section that shows the player's bronze, silver and gold collection
 * decks in one row. When expanded, UpdateSection builds the row between two 10-unit gaps and sizes
 * the group to fit. It then moves the sections below through MoveParentIterator.
 */
using UnityEngine;
using System;

public class UIPlayerCollectionSection : UIPlayerSection {

    private Table m_Table;

    public static UIPlayerCollectionSection Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table) {
        UIPlayerCollectionSection tResult = UITools.CreateObject<UIPlayerCollectionSection>(_Group, _ID);
        tResult.Create(_Rect, _Player, _Table);
        return tResult;
    }

    protected override string SectionName {
        get {
            return Language.Get("COLLECTION");
        }
    }

    private void Create(Rect _Rect, PlayerInfo _Player, Table _Table) {
        Create(_Rect, _Player);
        m_Table = _Table;
    }

    protected override void UpdateSection(bool _Instant, bool _SendPackage = true) {

        if (Group.IsNULL()) return;

        Group.RemoveAllNodes();

        float tYOffset = 0f;

        // When expanded the height is 10 + the scaled row height + 10; when collapsed the group is
        // zero height.
        if (Toggle.Toggled) {

            tYOffset += 10f;

            tYOffset += CreateView();

            tYOffset += 10f;
        }

        Group.Rect = new Rect(0f, 55f, RectInLCS.width, tYOffset);

        ApplyBoundChildRectToSelf();
        MoveParentIterator(_Instant);
    }

    protected override void LogProfileEvent() {
        StatisticManager.LogUIProfilePageOpen(Player, m_Table, "collection", true);
    }

    /// <summary>
    /// The three 240-unit decks are laid out for a 720-unit base width and scaled down on narrower
    /// nodes. The view is made width / scale wide so that after scaling it fills the node. For
    /// example, a width of 540 gives a scale of 0.75, a view 720 wide, a zero margin and a returned
    /// height of 180. A width of 900 gives a scale of 1 and a margin of (900 - 720) / 4 = 45
    /// between and around the decks.
    /// </summary>
    private float CreateView() {
        const float tBaseWidth = 720f;
        float tWidth = RectInLCS.width;
        float tScaleFactor = Mathf.Clamp01(tWidth / tBaseWidth);
        UINode tView = UINode.Create(Group, "root", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width / tScaleFactor, 240f), false);
        CollectionInfo tCollectionInfo = CollectionManager.Instance.GetCollectionInfo(Player.TopCollectionTypeID);
        UISize cSize = new UISize(240f, 240f);
        float margin = (tView.RectInLCS.width - cSize.width * 3f) / 4f;
        Rect rect = new Rect(tView.RectInLCS.x + margin, tView.RectInLCS.y + (tView.RectInLCS.height - cSize.height) / 2f, cSize.width, cSize.height);
        CollectionType[] tTypes = { CollectionType.BRONZE, CollectionType.SILVER, CollectionType.GOLD };
        for (int i = 0; i < tTypes.Length; ++i) {
            // Only the deck matching the top collection's type shows its card value, and the
            // others show Ace. A deck is drawn as reached when the top collection type is the same
            // or higher in enum order, so a silver top marks bronze and silver.
            UICollectionDeck.Create(tView, "collection", rect, tTypes[i], tCollectionInfo != null && tCollectionInfo.Type == tTypes[i] ? tCollectionInfo.Value : CardValue.Ace, tCollectionInfo != null && tCollectionInfo.Type >= tTypes[i]);
            rect.x += cSize.width + margin;
        }
        // Scaling happens after layout, so the positions above are in unscaled units, and the
        // returned height is scaled to match.
        tView.transform.localScale = new Vector3(tScaleFactor, tScaleFactor, 1f);
        return tView.RectInLCS.height * tScaleFactor;
    }

}
