/*
 * Lays out the Mayan jungle logo and a free-spins banner that begins hidden, fully transparent and
 * at MinFreeSpinPosition.
 */
using UnityEngine;

public class UISlotsLogoMayanJungle : UISlotsLogo
{
    // GETTERS
    protected override float LogoOffset { get { return (-Mathf.Min(LogoPosition, 70.0f)); } }
    /// <summary>
    /// LogoOffset is LogoPosition negated with a cap of 70, so 100 gives -70 and 30 gives -30. The
    /// banner may move between 40 and 70 units past that offset.
    /// </summary>
    protected override float MinFreeSpinPosition { get { return (LogoOffset + 40.0f); } }
    protected override float MaxFreeSpinPosition { get { return (LogoOffset + 70.0f); } }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        float logoOffset = LogoOffset;

        var freeSpinsStyle = UIRender.GetStyle("slots_mayan_jungle_free_spins");
        var freeSpinsSize = freeSpinsStyle.SpriteSize;

        m_FreeSpinContainer = UINode.Create(this, "free_spins", new Rect((RectInLCS.width - freeSpinsSize.width) / 2, MinFreeSpinPosition, freeSpinsSize.width, freeSpinsSize.height));
        m_FreeSpinContainer.Alpha = 0.0f;
        m_FreeSpinContainer.gameObject.SetActive(false);

        UIImage.Create(m_FreeSpinContainer, "background", m_FreeSpinContainer.RectInLCS, freeSpinsStyle);
        // Unlike the genie and grand-final logos, the label covers the whole banner with no inset
        // or shift.
        m_FreeSpinsLabel = UIShineText.Create(m_FreeSpinContainer, "label", m_FreeSpinContainer.RectInLCS,
                                              string.Empty, freeSpinsStyle, 80.0f, SHINE_SIZE);

        var logoStyle = UIRender.GetStyle("slots_mayan_jungle_logo");
        var logoSize = logoStyle.SpriteSize;
        UIImage.Create(this, "logo", new Rect((RectInLCS.width - logoSize.width) / 2.0f, logoOffset, logoSize.width, logoSize.height), logoStyle);
    }
}
