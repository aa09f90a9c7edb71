/*
 * Builds one tile for a shop group. It shows the icon of the player's highest-ranked owned item in
 * the group, or the group's top item when nothing matches. With no owned items the icon gets a
 * dark overlay and an add or send badge; otherwise a flag shows the owned count out of the group's
 * item count. Owning the group's platinum item switches to gold or platinum styles and adds a
 * crown. A frame, a title and an invisible button over the icon are added last, and the button
 * passes the group to the action.
 */
using System;
using UnityEngine;

public class UIPropertyGroupIcon : UINode
{
    private PlayerInfo m_Player;
    private Vector2 m_IconSize;

    public UIPropertyGroupIcon()
    {
    }

    public static UIPropertyGroupIcon Create(UINode _Parent, string _ID, Rect _Rect, ShopClass _Group, Property[] _Property, PlayerInfo _Player,
                                                Vector2 _IconSize, Action<ShopClass> _Action)
    {
        UIPropertyGroupIcon groupIcon = UITools.CreateObject<UIPropertyGroupIcon>(_Parent, _ID);
        groupIcon.Create(_Rect, _Group, _Property, _Player, _IconSize, _Action);
        return groupIcon;
    }

    /// <summary>
    /// The icon is centered horizontally and placed 34 below the top.
    /// </summary>
    private Rect IconRect
    {
        get
        {
            return new Rect((RectInLCS.width - m_IconSize.x) / 2, 34, m_IconSize.x, m_IconSize.y);
        }
    }

    private void Create(Rect _Rect, ShopClass _Group, Property[] _Properties, PlayerInfo _Player, Vector2 _IconSize, Action<ShopClass> _Action)
    {
        Create(_Rect);
        m_Player = _Player;
        m_IconSize = _IconSize;

        Property[] properties = Property.GetPropertyByGroup(_Properties, _Group);
        int count = properties.Length;
        // Can still be null when no owned property maps to a shop item, which falls back to the
        // group's top item.
        Property topProperty = count > 0 ? FindTopProperty(properties) : null;
        ShopItem item = topProperty != null ? ShopManager.instance.GetItemByTypeID(topProperty.TypeID) : _Group.TopItem;

        UIStyle iconStyle = UIStyle.none;
        if (item != null)
            iconStyle = AtlasManager.instance.PrefetchStoreItemIcon(item.Icon);
        UIWebImage.Create(this, "platinum_property_image",
                      IconRect, iconStyle,
                      true, false);

        // True only when the group has a platinum item and the properties include one of its type.
        bool isPlatinum = _Group.PlatinumItem != null ? Property.GetPropertyByTypeID(_Properties, _Group.PlatinumItem.TypeID).Count > 0 : false;

        if (count < 1) // no properties
        {
            var shadow = UIImage.Create(this, "shadow", IconRect, UIRender.GetStyle("white_pattern"));
            shadow.Color = new Color32(0x10, 0x10, 0x10, 0x80);
            // Chooses the add style when the player is the account, and the send style otherwise.
            UIImage.Create(this, "locked", IconRect, _Player.IsAccount ? UIRender.GetStyle("property_add_button") : UIRender.GetStyle("property_send_button"));
        }
        else
        {
            UIStyle flagStyle = isPlatinum ? UIRender.GetStyle("property_top_flag_gold") : UIRender.GetStyle("property_top_flag");
            UIStyle labelStyle = isPlatinum ? UIRender.GetStyle("property_top_flag_label_platinum") : UIRender.GetStyle("property_top_flag_label");

            Rect flagRect = new Rect(IconRect.x, IconRect.y + 10, 102, flagStyle.SpriteSize.height);
            UIImage flag = UIImage.Create(this, "buy_count_flag_image", flagRect, flagStyle);
            UILabel label = UILabel.Create(this, "buy_count_flag_text", flagRect,
                                Language.Format("DAILY_QUESTS_DIALOG_PROGRESS_SHORT", count, _Group.ItemsCount), labelStyle);
            // Resizes the flag to end 12 past the label's drawn extent, keeping the label's
            // position and height.
            flag.RectInLCS = new Rect(label.RectInLCS.x, label.RectInLCS.y, label.Bounding.xMax + 12, label.RectInLCS.height);

            if (isPlatinum)
            {
                var crown = UIRender.GetStyle("property_crown");
                // The crown spans the full width just above the icon.
                UIImage.Create(this, "crown", new Rect(0, IconRect.y - crown.SpriteSize.height, RectInLCS.width, crown.SpriteSize.height), crown);
            }
        }

        var frameStyle = isPlatinum ? UIRender.GetStyle("property_image_frame_platinum") : UIRender.GetStyle("property_image_frame");
        // complete processing of property group icon: add frame with platinum or gold image
        UIFrame.Create(this, "frame", frameStyle.AddPaddingToRect(IconRect, UIStyleStateType.Normal), frameStyle);

        // add title
        var titleStyle = isPlatinum ? UIRender.GetStyle("property_group_top_title_gold") : UIRender.GetStyle("property_group_top_title");
        // The title is a 31-high line directly under the icon.
        UIText.Create(this, "title", new Rect(0, IconRect.yMax, RectInLCS.width, 31), _Group.Name.ToUpperInvariant(), titleStyle);

        // everything is under the button - should be made last to be handled correctly
        UIButton.Create(this, "button", IconRect, string.Empty, UIRender.GetStyle("invisible_rect_button"),
                        delegate {
                            // A null action makes the button do nothing.
                            if (_Action != null)
                                _Action(_Group);
                        }, UIButtonHoverModificator.AppearingEffect);
    }

    /// <summary>
    /// Picks the property whose shop item has the highest Index. Ties keep the earlier one, and
    /// properties with no shop item are skipped.
    /// </summary>
    private Property FindTopProperty(Property[] _Properties)
    {
        // sorting & finding top item
        Property top = null;
        ShopItem topItem = null;
        for (int i=0; i<_Properties.Length; i++)
        {
            ShopItem item = ShopManager.instance.GetItemByTypeID(_Properties[i].TypeID);
            if (item == null)
                continue;
            if (topItem == null || item.Index > topItem.Index)
            {
                topItem = item;
                top = _Properties[i];
            }
        }
        return top;
    }
}
