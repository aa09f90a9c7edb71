using UnityEngine;

public class UISplashPokerChampions : UISplash
{
	/// <summary>
	/// Seconds spent on each reveal step of the suits animation.
	/// </summary>
	private const float SPINNER_PERIOD = 0.5f; // sec per cycle

	private UIImage m_SuitsBack;
	private UIImage m_Suits;
	private UINode m_SuitsParent;
	private UIProgressBar m_ProgressBar;

	protected override void CreateView()
	{
		// styles:
		UIStyle _LogoStyle = UIRender.GetStyle("yz_splash_logo");
		UIStyle _ProgressStyle = UIRender.GetStyle("yz_splash_progress");
		UIStyle _ProgressBackStyle = UIRender.GetStyle("yz_splash_progress_back");
		UIStyle _SuitsStyle = UIRender.GetStyle("yz_splash_suits");

		// background:
		UIBackground.Create(this, "background", UICamera.viewPort,
			UIRender.GetStyle("yz_splash_background_tile"),
			"lobby_background_spot");
		
		// logo:
		UIImage _Logo = UIImage.Create(this, "logo", new Rect(
			(RectInLCS.width  - _LogoStyle.SpriteSize.width)  * 0.5f,
			(RectInLCS.height - _LogoStyle.SpriteSize.height) * 0.5f - 75f,
			_LogoStyle.SpriteSize.width,
			_LogoStyle.SpriteSize.height
		), _LogoStyle);

		// Inset by a sixth of the logo width on each side, so the bar spans two thirds of the
		// logo, 20 below it.
		m_ProgressBar = UIProgressBar.Create(this, "progress", new Rect(
			_Logo.Rect.xMin + _Logo.Rect.width / 6f,
			_Logo.Rect.yMax + 20f,
			_Logo.Rect.width - _Logo.Rect.width / 3f,
			_ProgressStyle.SpriteSize.height
		), 0f, _ProgressStyle, _ProgressBackStyle, 0f);

		m_SuitsBack = UIImage.Create(this, "suits_back", new Rect(
			(RectInLCS.width - _SuitsStyle.SpriteSize.width) * 0.5f,
			m_ProgressBar.Rect.yMax + 40f,
			_SuitsStyle.SpriteSize.width,
			_SuitsStyle.SpriteSize.height
		), _SuitsStyle);
		// A faded full copy of the suits stays behind the clipped one that grows over it.
		m_SuitsBack.Color = new Color(1.0f, 1.0f, 1.0f, 0.25f);

		m_SuitsParent = UINode.Create(this, "suits_parent", m_SuitsBack.Rect);
		// Clipping makes only the parent's current width of the suits visible, which DoUpdate
		// changes each frame.
		m_SuitsParent.EnableAttribute(UIAttributeClipping.ID);

		m_Suits = UIImage.Create(m_SuitsParent, "suits", m_SuitsParent.RectInLCS, new UIStyle(_SuitsStyle));

		base.CreateView();
	}

	protected override void DoUpdate()
	{
		base.DoUpdate();

		if (m_ProgressBar.IsNotNULL())
		{
			m_ProgressBar.Progress = m_Progress;
		}

		if (m_Suits.IsNotNULL() && m_SuitsParent.IsNotNULL())
		{
			// _T cycles 0 to 5 every 2.5 s and its floor picks step 0 to 4, showing step/4 of the
			// sprite; at Time.time 1.2, _T is 2.4, step 2, half width. Step 4 shows all of it.
			float _T = Mathf.Repeat(Time.time / SPINNER_PERIOD, 5f);
			UIStyle _SuitsStyle = m_Suits.ImageStyle;
			float _Width = _SuitsStyle.SpriteSize.width * Mathf.FloorToInt(_T) / 4;
			Rect _Rect = m_SuitsParent.Rect;
			_Rect.width = _Width;
			m_SuitsParent.Rect = _Rect;
		}
	}

	protected override void DoDestroy ()
	{
		m_ProgressBar = null;
		base.DoDestroy();
	}
}
