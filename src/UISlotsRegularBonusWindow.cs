/*
 * Shows a bonus-entry window for one bonus type. Create builds the node, stores the type, and then
 * passes CreateFX into the base window setup. CreateView adds a subtitle for the type on top of
 * the base view. CreateFX maps the type to an effect ID and sorting order.
 */
using System;

using UnityEngine;

/*===========================================================================*/
/*===========================================================================*/
public class UISlotsRegularBonusWindow : UISlotsFXWindow {
    /*=======================================================================*/
    /* FIELDS                                                                */
    /*=======================================================================*/
    private SlotsBonusType m_BonusType;

    /*=======================================================================*/
    /* BUILD                                                                 */
    /*=======================================================================*/
    public static UISlotsRegularBonusWindow Create(UINode _Group, Rect _Rect, Texture2D _BlurTexture, SlotsBonusType _BonusType, Action _OnShow, Action _OnClose) {
        UISlotsRegularBonusWindow instance = UITools.CreateObject<UISlotsRegularBonusWindow>(_Group, "RegularBonusWindow");
        instance.Create(_Rect, _BlurTexture, _BonusType, _OnShow, _OnClose);
        return instance;
    }

    private void Create(Rect _Rect, Texture2D _BlurTexture, SlotsBonusType _BonusType, Action _OnShow, Action _OnClose) {
        // Stored before the base Create so that CreateView and CreateFX read the right bonus type
        // if the base calls them during setup.
        m_BonusType = _BonusType;
        
        Create(_Rect, _BlurTexture, CreateFX, _OnShow, _OnClose);
    }
    
    protected override void CreateView(UINode _Group, Rect _Rect) {
        base.CreateView(_Group, _Rect);
        
        // The subtitle spans the full width, starts 60 units below the rect's top and is 48 units
        // tall.
        UIText.Create(_Group, "subtitle", new Rect(_Rect.x, _Rect.y + 60f, _Rect.width, 48f), SlotsUtils.GetBonusEntrySubtitle(m_BonusType), UIRender.GetStyle("slots_window_title"));
    }

    private UISlotsFX CreateFX(UINode _Group) {
        string fxID;
        int sortingOrder;
        // The unicorn effect is sorted at 210 and the other listed types at 50; any unlisted bonus
        // type returns null, so no effect is made.
        switch (m_BonusType) {
            case SlotsBonusType.CLEOPATRA_TILES:    fxID = "cleopatra_tiles_bonus_fx";     sortingOrder = 50;    break;
            case SlotsBonusType.GENIE_WISH:         fxID = "genie_wish_bonus_fx";          sortingOrder = 50;    break;
            case SlotsBonusType.DIAMOND_BONUS:      fxID = "diamond_rush_bonus_fx";        sortingOrder = 50;    break;
            case SlotsBonusType.UNICORN_BONUS:      fxID = "unicorn_kingdom_bonus_fx";     sortingOrder = 210;   break;
            default:    return null;
        }
        // The effect covers the whole group rect at scale 1.
        return UISlotsFX.Create(_Group, "fx", _Group.RectInLCS, fxID, 1f, sortingOrder);
    }
}
