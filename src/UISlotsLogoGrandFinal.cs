/*
 * Lays out the grand-final logo and a free-spins banner that starts hidden, fully transparent and
 * at its lowest allowed position.
 */
using UnityEngine;

public class UISlotsLogoGrandFinal : UISlotsLogo
{
    // GETTERS
    protected override float LogoOffset { get { return (-Mathf.Min(LogoPosition, 110.0f) - 10.0f); } }
    /// <summary>
    /// LogoOffset caps LogoPosition at 110 and then subtracts 10 more, so 50 gives -60 and 200
    /// gives -120. The banner range runs from 30 to 60 units past that offset.
    /// </summary>
    protected override float MinFreeSpinPosition { get { return (LogoOffset + 30.0f); } }
    protected override float MaxFreeSpinPosition { get { return (LogoOffset + 60.0f); } }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        float logoOffset = LogoOffset;

        var freeSpinsStyle = UIRender.GetStyle("slots_grand_final_free_spins");
        var freeSpinsSize = freeSpinsStyle.SpriteSize;

        m_FreeSpinContainer = UINode.Create(this, "free_spins", new Rect(RectInLCS.center.x - freeSpinsSize.width / 2.0f, MinFreeSpinPosition, freeSpinsSize.width, freeSpinsSize.height));
        m_FreeSpinContainer.Alpha = 0.0f;
        m_FreeSpinContainer.gameObject.SetActive(false);

        UIImage.Create(m_FreeSpinContainer, "background", m_FreeSpinContainer.RectInLCS, freeSpinsStyle);
        // RectOffset.Remove trims 40 units off the top of the banner rect, so the label fills only
        // the area below that strip.
        var textRect = new RectOffset(0, 0, 40, 0).Remove(m_FreeSpinContainer.RectInLCS);
        m_FreeSpinsLabel = UIShineText.Create(m_FreeSpinContainer, "label", textRect,
                                              string.Empty, freeSpinsStyle, 80.0f, SHINE_SIZE);

        var logoStyle = UIRender.GetStyle("slots_grand_final_logo");
        var logoSize = logoStyle.SpriteSize;
        UIImage.Create(this, "logo", new Rect((RectInLCS.width - logoSize.width) / 2.0f, logoOffset, logoSize.width, logoSize.height), logoStyle);
    }
}
