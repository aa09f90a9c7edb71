/*
 * Draws the poker floor as a styled image with a special material that switches to a VIP variant.
 * A shader vector tells that material which part of the atlas the sprite occupies. Creation
 * subscribes to the VIP skin event so the sprite is refreshed when the VIP skin is enabled, and
 * destruction unsubscribes.
 */
using UnityEngine;

public class UIPokerFloor : UIImage
{
    #region UIPokerFloor: Creators
    public static UIPokerFloor Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style)
    {
        UIPokerFloor uiPokerFloor = UITools.CreateObject<UIPokerFloor>(_Group, _ID);

        uiPokerFloor.Create(_Rect, _StyleState, _IsFrame, _Style);

        return uiPokerFloor;
    }
    #endregion
    #region UIPokerFloor: UINode
    protected override void Create(Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style, bool _AlwaysOnScreen = true, bool _SkinnedMesh = false)
    {
        base.Create(_Rect, _StyleState, _IsFrame, _Style, _AlwaysOnScreen, _SkinnedMesh);

        VipManager.instance.OnVipSkinEnable += UpdateSprite;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        VipManager.instance.OnVipSkinEnable -= UpdateSprite;
    }
    #endregion
    #region UIPokerFloor: UIImage
    protected override void OnSpriteUpdate(UIAtlasRect _Sprite)
    {
        base.OnSpriteUpdate(_Sprite);

        if (this.Sprite.Valid && this.m_MaterialDescr != null && this.m_MaterialDescr.Material != null)
        {
            // Stays a zero rect when the style, its image name or its overflow is missing; the
            // error is logged and this zero rect is still sent to the shader.
            Rect overflow = new Rect();

            if (this.m_Style == null)
            {
                Print.LogError("m_Style is null!");
            }
            else if (this.m_Style.StateNormal.ImageName == null)
            {
                Print.LogError("m_Style.Sprite is null!");
            }
            else if (this.m_Style.Overflow == null)
            {
                Print.LogError("m_Style.Overflow is null!");
            }
            else
            {
                // Converts the sprite's atlas UVs to pixels and removes the style's overflow
                // margins; the result is turned back into atlas space below for _AtlasRect.
                overflow = this.m_Style.Overflow.Remove(_Sprite.Atlas.ToPixelRect(_Sprite.UVs));
            }

            this.m_MaterialDescr.Material.SetVector("_AtlasRect", this.Sprite.Atlas.FromPixelRect(overflow).ToVector4());
        }
    }

    protected override UIMaterial LoadMaterial()
    {
        // A fresh copy of the VIP material asset is used when the VIP skin is on or this node's
        // force-suffix attribute has the VIP bit, otherwise a copy of the regular asset. The
        // shader is UI/PokerFloor_Blend or UI/PokerFloor_Opaque, depending on the forced blend
        // mode.
        return new UISpecialMaterial(
        (UIMaterial) =>
        {
            UIAttributeForceSuffix attribute = GetAttribute(UIAttributeForceSuffix.ID) as UIAttributeForceSuffix;
            if (VipManager.instance.VipSkinEnabled || (attribute != null && (attribute.Suffix & UISuffix.VIP) != 0))
                return (Material)Object.Instantiate(ResourceManager.Load("PokerFloorMaterial-VIP"));
            else
                return (Material)Object.Instantiate(ResourceManager.Load("PokerFloorMaterial"));
        },
        (UIMaterial_, _forceBlendMode) => Shader.Find("UI/PokerFloor_" + (_forceBlendMode ? "Blend" : "Opaque")),
        GetAttributes());
    }
    #endregion
}
