/*
 * Builds the buffalo slots logo: after the base setup it adds a hidden, fully transparent
 * free-spins panel with a background image and a shine-text label, then places the logo image
 * centred horizontally at LogoOffset. LogoOffset is the negated LogoPosition, capped at 70. The
 * free-spin positions are fixed distances past that offset, so moving the logo moves the panel's
 * range with it.
 */
using UnityEngine;

//------------------------------------------------------------------------------
public class UISlotsLogoBuffalo : UISlotsLogo
{
    protected override float LogoOffset
    {
        get
        {
            // Capping at 70 limits how far the logo can move. For example, LogoPosition 100 gives
            // -70, and LogoPosition 30 gives -30.
            return -Mathf.Min(LogoPosition, 70.0f);
        }
    }

    protected override float MinFreeSpinPosition
    {
        get
        {
            return LogoOffset + 40.0f;
        }
    }

    protected override float MaxFreeSpinPosition
    {
        get
        {
            return LogoOffset + 70.0f;
        }
    }

    //---
    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        float offset = LogoOffset;

        //---
        UIStyle freeSpinsStyle = UIRender.GetStyle("slots_buffalo_free_spins");

        UISize freeSpinsSize = freeSpinsStyle.SpriteSize;

        // The panel is centred and then shifted 20 units right. It starts at MinFreeSpinPosition,
        // and it stays inactive and transparent until something else shows it.
        m_FreeSpinContainer = UINode.Create(this, "free_spins", new Rect((RectInLCS.width - freeSpinsSize.width) / 2.0f + 20.0f, MinFreeSpinPosition, freeSpinsSize.width, freeSpinsSize.height), false);
        m_FreeSpinContainer.Alpha = 0.0f;
        m_FreeSpinContainer.gameObject.SetActive(false);

        UIImage.Create(m_FreeSpinContainer, "background", m_FreeSpinContainer.RectInLCS, freeSpinsStyle, false);
        m_FreeSpinsLabel = UIShineText.Create(m_FreeSpinContainer, "label", new Rect(new Vector2(0.0f, 7.0f), m_FreeSpinContainer.RectInLCS.size), string.Empty, freeSpinsStyle, 80.0f, SHINE_SIZE);

        //---
        UIStyle logoStyle = UIRender.GetStyle("slots_buffalo_logo");

        UISize logoSize = logoStyle.SpriteSize;

        UIImage.Create(this, "logo", new Rect((RectInLCS.width - logoSize.width) / 2.0f, offset, logoSize.width, logoSize.height), logoStyle, false);
    }
}
