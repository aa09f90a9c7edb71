/*
 * Lays out the unicorn kingdom slots logo and its free-spins panel, both centered horizontally:
 * the logo sits at LogoOffset, and the panel starts hidden at MinFreeSpinPosition, which is
 * LogoOffset plus 30, while MaxFreeSpinPosition is LogoOffset plus 66.
 */
using UnityEngine;

// Unicorn kingdom slots logo.
public class UISlotsLogoUnicornKingdom : UISlotsLogo
{
	//----------------------------------------------------------------------------------------------
	// logo properties
	//----------------------------------------------------------------------------------------------

	protected override float LogoOffset
	{
		// Negates the position after capping it at 80, so a LogoPosition of 100 gives -80 and one
		// of 50 gives -50.
		get
		{
			// logo position is at most 80
			return -Mathf.Min(LogoPosition, 80f);
		}
	}

	protected override float MinFreeSpinPosition
	{
		get
		{
			return LogoOffset + 30f;
		}
	}

	protected override float MaxFreeSpinPosition
	{
		get
		{
			return LogoOffset + 66f;
		}
	}
	
	//----------------------------------------------------------------------------------------------
	// public method
	//----------------------------------------------------------------------------------------------	
	public override void Create(Rect _Rect)
	{
		// create container
		base.Create(_Rect);

		float offset = LogoOffset;
		
		// free spin container
		UIStyle freeSpinsStyle = UIRender.GetStyle("slots_unicorn_kingdom_free_spins");
		UISize freeSpinSpriteSize = freeSpinsStyle.SpriteSize;
		// Centers the panel and sizes it to its sprite; a 600-wide container with a 400-wide
		// sprite gives x = 100.
		m_FreeSpinContainer = UINode.Create(this, "free_spins", new Rect((RectInLCS.width - freeSpinSpriteSize.width) / 2f, MinFreeSpinPosition,
			freeSpinSpriteSize.width, freeSpinSpriteSize.height));
		// Starts fully transparent and inactive, so the panel does not show after Create.
		m_FreeSpinContainer.Alpha = 0f;
		m_FreeSpinContainer.gameObject.SetActive(false);
		UIImage.Create(m_FreeSpinContainer, "background", m_FreeSpinContainer.RectInLCS, freeSpinsStyle);
		// The label starts with empty text and shares the panel's rect and style.
		m_FreeSpinsLabel = UIShineText.Create(m_FreeSpinContainer, "label", m_FreeSpinContainer.RectInLCS, string.Empty, freeSpinsStyle, 80f, SHINE_SIZE);

		// logo
		UIStyle logoStyle = UIRender.GetStyle("slots_unicorn_kingdom_logo");
		UISize logoSpriteSize = logoStyle.SpriteSize;
		// Uses the same centering rule as the panel, at the capped offset read once above.
		UIImage.Create(this, "logo", new Rect((RectInLCS.width - logoSpriteSize.width) / 2f, offset,
			logoSpriteSize.width, logoSpriteSize.height), logoStyle);
	}
}
