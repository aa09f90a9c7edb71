/*
 * Builds the icon node for one property. It looks up the shop item by the property's type ID and
 * loads that item's icon into a web image that fills the node. When asked, it stacks bought and
 * gifted count flags near the top, then adds a plain or platinum frame. The static Create makes
 * the node under a parent and hands off to the private Create, which sets the node's rectangle
 * first because every child is placed from RectInLCS.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;

public class UIPropertyIcon : UINode
{
    public static UIPropertyIcon Create(UINode _Group, string _ID, Rect _Rect, Property _Property, bool _ShowCounts, bool _GoldFrame, bool _Big = false)
    {
        var _node = UITools.CreateObject<UIPropertyIcon>(_Group, _ID);
        _node.Create(_Rect, _Property, _ShowCounts, _GoldFrame, _Big);
        return _node;
    }

    private void Create(Rect _Rect, Property _Property, bool _ShowCounts, bool _GoldFrame, bool _Big)
    {
        Create(_Rect);

        ShopItem item = ShopManager.instance.GetItemByTypeID(_Property.TypeID);

        // With no matching shop item the error is logged and the node stays empty, with no image,
        // flags or frame.
        if (item == null)
        {
            Print.LogError(string.Format("Property item {0} not found.", _Property.TypeID));
            return;
        }

        UIWebImage.Create(this, "property_image", RectInLCS, AtlasManager.instance.PrefetchStoreItemIcon(item.Icon, _Big));

        // Flags appear only when the player owns at least one and the caller asked for counts; a
        // flag whose own count is zero is skipped.
        if (_Property.Count > 0 && _ShowCounts)
        {
            var boughtCount = _Property.BoughtCount;
            var givenCount = _Property.GivenCount;

            UIStyle styleBoughtImage = UIRender.GetStyle("property_flag_buy");
            UIStyle styleBoughtLabel = UIRender.GetStyle("property_buy_count_label");
            UIStyle styleGiftedImage = UIRender.GetStyle("property_flag_gift");
            UIStyle styleGiftedLabel = UIRender.GetStyle("property_gift_count_label");

            // Each flag row spans the full width, starts 8 units from the top and is as tall as
            // the buy-flag sprite; the gift flag reuses this height.
            Rect relFlag = new Rect(0, 8, RectInLCS.width, styleBoughtImage.SpriteSize.height);

            if (boughtCount > 0)
            {
                var imgFlag = UIImage.Create(this, "buy_count_flag_image", relFlag, styleBoughtImage);
                var lblFlag = UILabel.Create(this, "buy_count_flag_text", relFlag, boughtCount.ToString(), styleBoughtLabel);
                // The flag image is cut to end 8 units past the label's text bounds, so its width
                // follows the number of digits shown.
                imgFlag.RectInLCS = new Rect(lblFlag.RectInLCS.x, lblFlag.RectInLCS.y, lblFlag.Bounding.xMax + 8, lblFlag.RectInLCS.height);

                // The gift flag moves down by one row plus 6 units only when a bought flag was
                // drawn; otherwise it takes the top slot.
                relFlag = new Rect(relFlag.x, relFlag.y + relFlag.height + 6, relFlag.width, relFlag.height);
            }

            if (givenCount > 0)
            {
                var imgFlag = UIImage.Create(this, "gift_count_flag_image", relFlag, styleGiftedImage);
                var lblFlag = UILabel.Create(this, "gift_count_flag_text", relFlag, givenCount.ToString(), styleGiftedLabel);
                imgFlag.RectInLCS = new Rect(lblFlag.RectInLCS.x, lblFlag.RectInLCS.y, lblFlag.Bounding.xMax + 8, lblFlag.RectInLCS.height);
            }
        }

        UIStyle styleFrame = _GoldFrame ? UIRender.GetStyle("property_image_frame_platinum") : UIRender.GetStyle("property_image_frame");
        // The frame rectangle is the icon area grown by the style's padding.
        UIFrame.Create(this, "frame", styleFrame.AddPaddingToRect(RectInLCS, UIStyleStateType.Normal), styleFrame);
    }
}
