/*
 * Lays out a subclass's items as a centred grid inside the section's content group each time the
 * section is rebuilt. When the section is open, it starts LoadContent if the subclass still needs
 * data. It then places the items row by row through CreateItem and appends either a loader or the
 * subclass's "load more" control. Finally it sets the group height to the total used. The Loading
 * flag keeps a second load from starting while one is pending. Subclasses supply the item count,
 * cell size and the three creation hooks.
 */
using UnityEngine;

public abstract class UIPlayerSectionTiled : UIPlayerSection
{
    protected bool Loading { get; set; }
    protected Vector2 ItemSize { get; private set; }

    protected virtual bool StretchRaw { get { return false; } }
    protected virtual int NumItemsPerLine
    {
        // Whole cells that fit across the section: width 300 with 90-wide cells gives 3. A section
        // narrower than one cell gives 0, which skips item layout entirely.
        get { return Mathf.FloorToInt(RectInLCS.width / ItemAreaSize.x); }
    }

    protected virtual float StartOffsetY { get { return 10f; } }
    protected virtual float DistanceBetweenRows { get { return 7f; } }

    protected abstract bool NeedLoad { get; }
    protected abstract int NumItems { get; }

    protected abstract Vector2 ItemAreaSize { get; }
    
    public void Create(Rect _Rect, PlayerInfo _Player, Vector2 _ItemSize)
    {
        Create(_Rect, _Player);

        // ItemSize is assigned only after the base Create has run.
        ItemSize = _ItemSize;
    }

    protected sealed override void UpdateSection(bool _Instant, bool _SendPackage = true)
    {
        if (Group.IsNULL()) {
            return;
        }

        // Content is rebuilt from scratch on every call; a closed section leaves yOffset at 0, so
        // its group collapses.
        Group.RemoveAllNodes();

        float yOffset = 0f;
        if (Toggle.Toggled) {
            // A load starts only if none is pending and the caller allows requests; passing false
            // for _SendPackage rebuilds without loading.
            if (NeedLoad && !Loading && _SendPackage) {
                Loading = true;
                LoadContent();
            }

            // Items are drawn only once nothing more needs loading.
            if (!NeedLoad && NumItems > 0 && NumItemsPerLine > 0) {
                yOffset += StartOffsetY;

                int it = 0;
                // Each pass lays out one row and adds a full cell height even for a partly filled
                // last row: 7 items at 3 per line make 3 rows.
                do {
                    float slotWidth = ItemAreaSize.x;
                    // Centres the row by splitting the leftover width between both sides: width
                    // 300, three 90-wide cells leaves 30, so cells start at 15, 105 and 195.
                    float xOffset = (RectInLCS.width - ItemAreaSize.x * NumItemsPerLine) * 0.5f;
                    // Stretch mode spreads the leftover across the slots instead: xOffset becomes
                    // 15/3 = 5 and each slot is 30/3 + 90 = 100 wide, giving 5, 105 and 205.
                    if (StretchRaw) {
                        xOffset /= NumItemsPerLine;
                        slotWidth = (RectInLCS.width - ItemAreaSize.x * NumItemsPerLine) / NumItemsPerLine + ItemAreaSize.x;
                    }

                    for (int i = 0; i < NumItemsPerLine; ++i) {
                        if (it >= NumItems) {
                            break;
                        }

                        CreateItem(it, xOffset, yOffset);

                        ++it;
                        xOffset += slotWidth;
                    }
                    
                    yOffset += ItemAreaSize.y;
                } while (it < NumItems);
                yOffset += DistanceBetweenRows;
            }
            // While loading, a 40-high loader sits 10 below the content, and 47 more is added for
            // the loader plus a 7 gap.
            if (Loading) {
                yOffset += 10f;

                UILoader.Create(Group, "loader", new Rect(0f, yOffset, RectInLCS.width, 40f));

                yOffset += ((0) + (40f + 7f));
            } else {
                CreateLoadMore(ref yOffset);
            }
        }
        
        // The group gets the accumulated height under the title. The section is then fitted to its
        // children, and the nearest scroll view moves to it.
        Group.Rect = new Rect(0f, TITLE_HEIGHT, RectInLCS.width, yOffset);

        ApplyBoundChildRectToSelf(Vector2.zero, new Vector2(RectInLCS.width, 0f));

        MoveParentIterator(_Instant);
    }
    protected abstract void LoadContent();
    protected abstract void CreateItem(int _Index, float _xOffset, float _yOffset);
    protected abstract void CreateLoadMore(ref float _yOffset);
}
