/*
 * A star sprite that fades in and out while growing, placed at a random point on the edge of a
 * given rect. Create, also reached through Reinit when a pooled star is reused, picks that point,
 * sizes the node to the star and creates or restyles its one child image. StartAnimation activates
 * the object and sets a possibly delayed start and a random growth. Update then drives alpha,
 * scale and centring each frame and deactivates the object once the show time has passed.
 */
using UnityEngine;

public class UIWinStar : UINode {
	private float m_StartTime;
	private float m_MinScale;
	private float m_MaxScale;
	private float m_ShowTime;
	private UIImage m_Child;
	private bool m_EnableScaleAttribute;

	public static UIWinStar Create(UINode _Group, string _ID, Rect _Rect, UISize _Starsize, float _WidthFactor = 0.025f, UIStyle _Style = null, float _ShowTime = 0.5f) {
		UIWinStar parent = UITools.CreateObject<UIWinStar>(_Group, _ID);
		_Style = _Style ?? UIRender.GetStyle("game_opponent_start");
		parent.Create(_Rect, _Starsize, _WidthFactor, _Style, _ShowTime);
		return parent;
	}

	void Update(){
		UpdateAnimations();
		
		// With a delay, this difference is negative at first, so the star stays active until its
		// show time has run.
		if (Time.time - m_StartTime > m_ShowTime) {
			this.gameObject.SetActive(false);
		}
	}

	public void Reinit(Rect _Rect, UISize _Starsize, float _WidthFactor, UIStyle _Style, float _ShowTime)
	{
		Create(_Rect, _Starsize, _WidthFactor, _Style, _ShowTime);
	}

	public void StartAnimation(float _Delay){

		this.gameObject.SetActive(true);
		m_StartTime = Time.time + _Delay;
		m_MinScale = 0.4f;
		// Scale grows from 0.4 by this random amount over the show time.
		m_MaxScale = UnityEngine.Random.Range(0f, 0.6f);
		UpdateAnimations();
	}

	private void Create(Rect _Rect, UISize _Starsize, float _WidthFactor, UIStyle _Style, float _ShowTime) {
		// For a 200-wide rect and factor 0.025, spriteHFactor is 205 and diffH is -2.5.
		var spriteHFactor = (1f + _WidthFactor)*_Rect.width;
		var diffH = .5f*(_Rect.width - spriteHFactor);
		var spriteVFactor = (1f + _WidthFactor)*_Rect.height;
		var diffV = .5f*(_Rect.height - spriteVFactor);

		// When oddH is true the star goes on the left or right edge at any height; otherwise it
		// goes on the top or bottom edge at any x. Subtracting half the star size centres it on
		// that point.
		var oddH = (UnityEngine.Random.Range(0, 100) < 50);

		_Rect = new Rect(
			_Rect.x + UnityEngine.Random.Range(0f, oddH ? diffH : _Rect.width) - 0.5f*_Starsize.width + (!oddH ? 0f : (UnityEngine.Random.Range(0, 100) < 50 ? 0f : spriteHFactor)),
			_Rect.y + UnityEngine.Random.Range(0f, !oddH ? diffV : _Rect.height) - 0.5f*_Starsize.height + (oddH ? 0f : (UnityEngine.Random.Range(0, 100) < 50 ? 0f : spriteVFactor)),
			_Starsize.width, _Starsize.height
		);

		base.Create(_Rect);
		m_ShowTime = _ShowTime;
		// A pooled star already has its image, so only style and rect are refreshed.
		if (m_Child.IsNULL())
		{
			m_Child = UIImage.Create(this,"star", this.RectInLCS , _Style, false);
		}
		else
		{
			m_Child.ImageStyle = _Style;
			m_Child.Rect = this.RectInLCS;
		}
		m_Child.SetAlpha(0);
		m_Child.DisablePixelPerfect();
	}

	void UpdateAnimations(){
		// Alpha rises from 0 to 1 over the first half and falls back over the second. With show
		// time 0.5, midTime is start + 0.25: alpha is 0 at start, 1 at 0.25 and 0 at 0.5.
		var	midTime = m_StartTime+0.5f*m_ShowTime;
		var alpha = 1f - ((midTime - Time.time)/(0.5f*m_ShowTime));
		if (Time.time > midTime)
			alpha = 1f - (Time.time - midTime)/(0.5f*m_ShowTime);

		m_Child.Color = new Color(1, 1, 1, Mathf.Clamp01(alpha));
		var	scale = m_MinScale + m_MaxScale * (Time.time - m_StartTime) / m_ShowTime;
		m_Child.transform.localScale = new Vector3(scale, scale, 1);
		// Scaling moves the child's centre, so the gap to this node's centre (mapped through
		// UIUtils.LCStoPCS) is added back to its offset.
		m_Child.Offset += RectInLCS.center - UIUtils.LCStoPCS(m_Child.transform, m_Child.RectInLCS.center);
	}
}
