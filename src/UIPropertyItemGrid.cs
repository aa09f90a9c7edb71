/*
 * Lays out every item of a shop class as a grid of fixed-size cells. Each cell shows the item's
 * icon with counts; when the player owns none, it also gets a dimmed overlay and an add or send
 * marker. An invisible button covering the cell opens the purchase dialog. The column count comes
 * from the available width, and the node then shrinks to fit its children and gains extra top and
 * bottom margin.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using System;
using System.Collections.Generic;

public class UIPropertyItemGrid : UINode
{
    public static UIPropertyItemGrid Create(UINode _Parent, string _ID, Rect _Rect, PlayerInfo _Player, ShopClass _Group, Property[] _Property, Vector2 _Size, Vector2 _Spacing, Action<ShopItem> _Success, Action<bool> _Failed)
    {
        var _node = UITools.CreateObject<UIPropertyItemGrid>(_Parent, _ID);
        _node.Create(_Rect, _Player, _Group, _Property, _Size, _Spacing, _Success, _Failed);
        return _node;
    }

    private void Create(Rect _Rect, PlayerInfo _Player, ShopClass _Group, Property[] _Property, Vector2 _Size, Vector2 _Spacing, Action<ShopItem> _Success, Action<bool> _Failed)
    {
        Create(_Rect);

        OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Column count is how many size-plus-spacing steps fit the width; spacing is then widened
        // so the row spans it exactly. Example: width 500, cell 100, spacing 20 gives 4 columns
        // and spacing (500 - 400) / 3 ≈ 33.3.
        var columns = (int)(RectInLCS.width / (_Size.x + _Spacing.x));
        _Spacing.x = (RectInLCS.width - columns * _Size.x) / (columns - 1);

        // Every item of the class gets a cell, owned or not; each cell's property is looked up
        // from the player's array by type ID.
        List<ShopItem> items = new List<ShopItem>(_Group.Items);
        for (int i = 0; i < items.Count; i++)
        {
            ShopItem item = items[i];
            // Cells fill row by row: with 4 columns, index 5 lands in column 1 of row 1.
            CreateShopItem(new Rect(i % columns * (_Size.x + _Spacing.x), i / columns * (_Size.y + _Spacing.y), _Size.x, _Size.y),
                    _Player, item, Property.GetPropertyByTypeID(_Property, item.TypeID), _Success, _Failed);
        }

        ApplyBoundChildRectToSelf();
        // Adds 5 units above and 16 below the children's bounding rectangle.
        RectInLCS = new RectOffset(0, 0, 5, 16).Add(RectInLCS);  // Give it some air
    }

    private void CreateShopItem(Rect _Rect, PlayerInfo _Player, ShopItem _Item, Property _Property, Action<ShopItem> _Success, Action<bool> _Failed)
    {
        var _node = UINode.Create(this, "property", _Rect, false);

        UIPropertyIcon.Create(_node, "icon", _node.RectInLCS, _Property, true, _Item.IsPlatinum);

        // filler for unowned items
        if (_Property.Count == 0)
        {
            UIStyle _styleShadow = UIRender.GetStyle("white_pattern");
            var _shadowImage = UIImage.Create(_node, "shadow", _node.RectInLCS, _styleShadow);
            // Semi-transparent near-black tint over the icon marks an item the player does not
            // own.
            _shadowImage.Color = new Color32(16, 16, 16, 128);

            // The add marker is used for the player's own account, the send marker otherwise.
            UIStyle _styleLock = _Player.IsAccount ? UIRender.GetStyle("property_add_button") : UIRender.GetStyle("property_send_button");
            var _lockImage = UIImage.Create(_node, "lock", _node.RectInLCS, _styleLock);
        }

        // occlude whole cell
        UIButton.Create(_node, "buy_button", _node.RectInLCS, string.Empty, UIRender.GetStyle("invisible_rect_button"), () =>
        {
            // The success callback is wrapped so it receives the item and may be null; the failure
            // callback goes straight to the dialog.
            UIDialogProperty.Instantiate(_Item, _Property, _Player, () => { if (_Success != null) _Success(_Item); }, _Failed);
        }, UIButtonHoverModificator.AppearingEffect);
    }
}
