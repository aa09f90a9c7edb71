/*
 * Lays out the genie slot logo and a free-spins banner that starts hidden and fully transparent at
 * its lowest allowed position.
 */
using UnityEngine;

public class UISlotsLogoGenies : UISlotsLogo
{
    // GETTERS
    protected override float LogoOffset { get { return (-Mathf.Min(LogoPosition, 95.0f)); } }
    /// <summary>
    /// LogoOffset is LogoPosition negated and capped at 95, so 120 gives -95 and 60 gives -60. The
    /// banner may sit between 40 and 85 units past that offset.
    /// </summary>
    protected override float MinFreeSpinPosition { get { return (LogoOffset + 40.0f); } }
    protected override float MaxFreeSpinPosition { get { return (LogoOffset + 85.0f); } }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        float logoOffset = LogoOffset;

        var freeSpinsStyle = UIRender.GetStyle("slots_genies_free_spins");
        var freeSpinsSize = freeSpinsStyle.SpriteSize;

        // The banner is centred across this node's width and placed at MinFreeSpinPosition.
        m_FreeSpinContainer = UINode.Create(this, "free_spins", new Rect((RectInLCS.width - freeSpinsSize.width) / 2, MinFreeSpinPosition, freeSpinsSize.width, freeSpinsSize.height));
        m_FreeSpinContainer.Alpha = 0.0f;
        m_FreeSpinContainer.gameObject.SetActive(false);

        UIImage.Create(m_FreeSpinContainer, "background", m_FreeSpinContainer.RectInLCS, freeSpinsStyle);
        // The label rect is shifted by -2 on y relative to the banner background.
        m_FreeSpinsLabel = UIShineText.Create(m_FreeSpinContainer, "label", new Rect(new Vector2(0.0f, -2.0f), m_FreeSpinContainer.RectInLCS.size),
                                              string.Empty, freeSpinsStyle, 80.0f, SHINE_SIZE);

        var logoStyle = UIRender.GetStyle("slots_genies_logo");
        var logoSize = logoStyle.SpriteSize;
        UIImage.Create(this, "logo", new Rect((RectInLCS.width - logoSize.width) / 2.0f, logoOffset, logoSize.width, logoSize.height), logoStyle);
    }
}
