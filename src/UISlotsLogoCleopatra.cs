/*
 * Cleopatra logo: the logo is raised by LogoPosition, capped at 75, and the free-spin banner
 * starts hidden and fully transparent at the top of its 30–75 slide range below that offset. For
 * example, a LogoPosition of 100 gives an offset of -75, so the banner ranges from -45 to 0.
 */
using UnityEngine;

public class UISlotsLogoCleopatra : UISlotsLogo
{
	protected override float LogoOffset { get { return -Mathf.Min(LogoPosition, 75.0f); } }

	protected override float MinFreeSpinPosition { get { return LogoOffset + 30.0f; } }
	protected override float MaxFreeSpinPosition { get { return LogoOffset + 75.0f; } }

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		float logoOffset = this.LogoOffset;

		UIStyle freeSpinStyle = UIRender.GetStyle("slots_cleopatra_free_spins");
		UISize freeSpinSize = freeSpinStyle.SpriteSize;
		this.m_FreeSpinContainer = UINode.Create(
			this,
			"free_spins",
			new Rect((this.RectInLCS.width - freeSpinSize.width) /2.0f, this.MinFreeSpinPosition, freeSpinSize.width, freeSpinSize.height),
			_Centered: false);
		this.m_FreeSpinContainer.Alpha = 0.0f;
		this.m_FreeSpinContainer.gameObject.SetActive(false);

		UIImage.Create(this.m_FreeSpinContainer, "background", this.m_FreeSpinContainer.RectInLCS, freeSpinStyle);	

		// The shine label sits 3 px lower than the banner and uses the same style and size.
		this.m_FreeSpinsLabel = UIShineText.Create(
			_Group: this.m_FreeSpinContainer,
			_ID: "label",
			_Rect: new Rect(new Vector2(0.0f, 3.0f), this.m_FreeSpinContainer.RectInLCS.size),
			_Text: string.Empty,
			_Style: freeSpinStyle,
			_Angle: 80.0f,
            _Size: SHINE_SIZE);

		UIStyle logoStyle = UIRender.GetStyle("slots_cleopatra_logo");
		UISize logoSize = logoStyle.SpriteSize;
		UIImage.Create(this, "logo", new Rect((this.RectInLCS.width - logoSize.width) / 2.0f, logoOffset, logoSize.width, logoSize.height), logoStyle);
	}
}
