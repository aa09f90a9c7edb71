/*
 * Builds a gift group tile for a shop showcase with a normal variant and an active variant,
 * handing both nodes to _Item.Set, plus a shared icon, name and full-tile click button. The tile
 * rect is split into left and right halves. Their padding-stripped widths are summed into
 * frameSize, which sizes the normal background and frame. The active variant instead uses the two
 * half frames and a larger back image.
 */
using System;
using UnityEngine;

public class UIGiftGroupItemShowcaseView : UINode
{
    public static UIGiftGroupItemShowcaseView Create(UINode _Group, string _ID, Rect _Rect, UIGiftsShop.GiftGroupShowcaseItem _Item, Action _OnClick)
    {
        UIGiftGroupItemShowcaseView _Node = UITools.CreateObject<UIGiftGroupItemShowcaseView>(_Group, _ID);
        _Node.Create(_Rect, _Item, _OnClick);
        return _Node;
    }

    private void Create(Rect _Rect, UIGiftsShop.GiftGroupShowcaseItem _Item, Action _OnClick)
    {
        base.Create(_Rect);
        // r is the tile rect adjusted by a 5, 5, 8, 10 RectOffset, and all of the frame math below
        // starts from it.
        Rect r = new RectOffset(5, 5, 8, 10).Add(RectInLCS);
        UINode normalNode = UINode.Create(this, "normal", RectInLCS, false);
        UINode activeNode = UINode.Create(this, "active", RectInLCS, false);
        _Item.Set(this, activeNode, normalNode);
        UIStyle frameLStyle = UIRender.GetStyle("store_chips_item_frame_l");
        UIStyle frameRStyle = UIRender.GetStyle("store_chips_item_frame_r");
        // The two halves overlap by the right style's left border. The left half is half the width
        // minus half the border, and the right half starts there and is half the width plus half
        // the border. With a width of 200 and a border of 20, the left half is 90 wide and the
        // right half starts at 90 and is 110 wide.
        Rect leftFrameRect = new Rect(r.x, r.y, r.width * 0.5f - frameRStyle.Border.left * 0.5f, r.height);
        Rect rightFrameRect = new Rect(r.x + r.width * 0.5f - frameRStyle.Border.left * 0.5f, r.y, (r.width + frameRStyle.Border.left) * 0.5f, r.height);
        Rect rectWithoutLeftFramePadding = frameLStyle.RemovePaddingFromRect(leftFrameRect, UIStyleStateType.Normal);
        Rect rectWithoutRightFramePadding = frameRStyle.RemovePaddingFromRect(rightFrameRect, UIStyleStateType.Normal);
        Rect frameSize = new Rect(rectWithoutLeftFramePadding.x, rectWithoutLeftFramePadding.y, rectWithoutLeftFramePadding.width + rectWithoutRightFramePadding.width, rectWithoutLeftFramePadding.height);
        UIImage.Create(normalNode, "back", frameSize, UIRender.GetStyle("store_chips_item_frame_back"), false);
        UIStyle frameStyle = UIRender.GetStyle("store_chips_item_frame");
        UIFrame.Create(normalNode, "frame", frameStyle.AddPaddingToRect(frameSize, UIStyleStateType.Normal), frameStyle);
        // The back image hangs from a zero-size pivot at the center of frameSize and is offset by
        // half its size so it centers there. It is 4 units wider than the frame and 26 taller, and
        // the extra height extends downward.
        UIImage.Create(UINode.Create(activeNode, "back_pivot", new Rect(frameSize.center.x, frameSize.center.y, 0f, 0f), false), "back", new Rect(-(frameSize.width + 4f) * 0.5f, -frameSize.height * 0.5f, frameSize.width + 4f, frameSize.height + 26f), UIRender.GetStyle("menu_inner_tile_store"), false);
        // Both half frames get the same RectOffs adjustment, so they stay aligned with each other.
        RectOffs _FramePadding = new RectOffs(0f, 0f, 0f, 23f);
        UIFrame.Create(activeNode, "frame_l", _FramePadding.Add(leftFrameRect), frameLStyle);
        UIFrame.Create(activeNode, "frame_r", _FramePadding.Add(rightFrameRect), frameRStyle);
        // The icon is a 92-unit square, centered horizontally, with its center 76 below r.y and
        // its top at r.y + 30.
        UIWebImage.Create(this, "image", new Rect(r.x + (r.width - 92f) / 2f, r.y + 76f - 46f, 92f, 92f), AtlasManager.instance.PrefetchStoreGroupIcon(_Item.ShopClass.Icon), false, true, UIScaleMode.ScaleToFill, UIReflectType.None, UIWebImage.FadeAnimationType.FADE_IN_FADE_OUT);
        UIText.Create(this, "name", new Rect(frameSize.x, frameSize.y + 121f, frameSize.width, 35f), _Item.ShopClass.Name, UIRender.GetStyle("shop_group_name"), false, default(int?));
        // The click button covers the whole tile and is added last.
        UIButton.Create(this, "btn", RectInLCS, string.Empty, UIStyle.none, _OnClick, null);
    }
}
