/*
 * Lays out a UIPropertyGroupIcon for each property group that is not hidden, in row-major order.
 * Horizontal spacing is widened so the columns span the full width. Afterwards the node grows to
 * fit its children plus 16 at the bottom.
 */
using System;
using UnityEngine;

public class UIShopClassGrid : UINode
{
    private PlayerInfo m_Player;
    private Property[] m_Property;
    private Action<ShopClass> m_Action;

    public UIShopClassGrid()
    {
    }
    public static UIShopClassGrid Create(UINode _Parent, string _ID, Rect _Rect, PlayerInfo _Player, Property[] _Property, Vector2 _Size,
                                            Vector2 _Spacing, Action<ShopClass> _Action)
    {
        UIShopClassGrid grid = UITools.CreateObject<UIShopClassGrid>(_Parent, _ID);
        grid.Create(_Rect, _Player, _Property, _Size, _Spacing, _Action);
        return grid;
    }

    private void Create(Rect _Rect, PlayerInfo _Player, Property[] _Property, Vector2 _Size, Vector2 _Spacing, Action<ShopClass> _Action)
    {
        Create(_Rect);
        m_Player = _Player;
        m_Property = _Property;
        m_Action = _Action;
        CreateGrid(_Size, _Spacing);
    }

    private void CreateGrid(Vector2 _Size, Vector2 _Spacing)
    {
        // Example: a width of 1000, a size of 200 and a spacing of 20 give 4 per row. The spacing
        // then becomes (1000 - 800) / 3 ≈ 66.7.
        int itemsPerRow = (int)(RectInLCS.width / (_Size.x + _Spacing.x));
        // When the node is too narrow for one tile, nothing is created.
        if (itemsPerRow == 0)
            return;

        if (itemsPerRow > 1)
            _Spacing.x = (RectInLCS.width - itemsPerRow * _Size.x) / (itemsPerRow - 1);

        int count = 0;
        var groups = ShopManager.instance.Groups;
        foreach (var group in groups)
        {
            if (group.IsHidden || !group.IsProperty)
                continue;

            // Position follows the count of placed groups. For example, count 5 with 4 per row is
            // column 1, row 1. Each tile requests a 128×128 icon.
            UIPropertyGroupIcon.Create(this, "group", new Rect(count % itemsPerRow * (_Size.x + _Spacing.x), count / itemsPerRow * (_Size.y + _Spacing.y), _Size.x, _Size.y),
                                group, m_Property, m_Player, new Vector2(128, 128), m_Action);
            count++;
        }
        ApplyBoundChildRectToSelf();
        // Adds 16 below the fitted children.
        RectInLCS = new RectOffset(0, 0, 0, 16).Add(RectInLCS);
    }
}
