/*
 * Places the Diamond Rush logo and its free-spins badge. The logo is raised by LogoPosition but by
 * no more than 90, and the badge's travel range is measured from that raised position.
 */
using UnityEngine;

public class UISlotsLogoDiamondRush : UISlotsLogo
{
    //-----------------------------------------------------
    // Auxiliary properties

    protected override float LogoOffset
    {
        get
        {
            // For example, LogoPosition 120 gives −90, while 50 gives −50.
            return -Mathf.Min(LogoPosition, 90f);
        }
    }

    protected override float MinFreeSpinPosition
    {
        get
        {
            // With an offset of −90, the badge moves between −50 and −15.
            return LogoOffset + 40f;
        }
    }

    protected override float MaxFreeSpinPosition
    {
        get
        {
            return LogoOffset + 75f;
        }
    }

    //-----------------------------------------------------
    // Overriden functions

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        float logoOffset = LogoOffset;

        var freeSpinsStyle = UIRender.GetStyle("slots_diamond_rush_free_spins");
        var freeSpinsSize = freeSpinsStyle.SpriteSize;
        // The container is centred horizontally at its lowest position, MinFreeSpinPosition. It
        // starts invisible and inactive.
        m_FreeSpinContainer = UINode.Create(this, "free_spins",
            new Rect((RectInLCS.width - freeSpinsSize.width) / 2f, MinFreeSpinPosition, 
                freeSpinsSize.width, freeSpinsSize.height), 
            false);
        m_FreeSpinContainer.Alpha = 0.0f;
        m_FreeSpinContainer.gameObject.SetActive(false);
        UIImage.Create(m_FreeSpinContainer, "background", m_FreeSpinContainer.RectInLCS, freeSpinsStyle);
        // The label is shifted up by 2 from the badge background.
        m_FreeSpinsLabel = UIShineText.Create(m_FreeSpinContainer, "label",
            new Rect(new Vector2(0f, -2f), m_FreeSpinContainer.RectInLCS.size), string.Empty, freeSpinsStyle,
            80f, SHINE_SIZE);

        var logoStyle = UIRender.GetStyle("slots_diamond_rush_logo");
        UISize logoSize = logoStyle.SpriteSize;
        UIImage.Create(this, "logo", new Rect((RectInLCS.width - logoSize.width) / 2f, logoOffset,
            logoSize.width, logoSize.height), logoStyle);
    }
}
