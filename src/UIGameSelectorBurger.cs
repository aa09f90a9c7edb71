/*
 * Draws a three-bar menu icon, each black bar paired with a faint shadow bar, and morphs it by one
 * phase value in 0..1. Create fixes the start and end positions, builds the six images and applies
 * phase 0. The Phase setter clamps the value and, when it changes, reruns ProcessPhase, which
 * interpolates the position, rotation and alpha of every bar and shadow. At phase 1 the first two
 * bars meet at the middle bar's spot, turned +45 and -45 degrees into a cross, while the third bar
 * turns in place and fades out.
 */
using UnityEngine;

public class UIGameSelectorBurger : UINode
{
	/// <summary>
	/// Kept within 0..1 by the Phase setter; the arrays below are indexed 0..2 from the first bar
	/// to the third.
	/// </summary>
	private float m_Phase;

	private readonly UINode[] m_Lines = new UINode[3];

	private readonly UINode[] m_Shadows = new UINode[3];

	private readonly Vector2[] m_LineStartPositions = new Vector2[3];

	private readonly Vector2[] m_ShadowStartPositions = new Vector2[3];

	private readonly Vector2[] m_LineEndPositions = new Vector2[3];

	private readonly Vector2[] m_ShadowEndPositions = new Vector2[3];

	private readonly float[] m_StartAngles = new float[3];

	private readonly float[] m_EndAngles = new float[]
	{
		45f,
		-45f,
		-45f
	};

	private readonly float[] m_LineStartAlpha = new float[]
	{
		0.55f,
		0.55f,
		0.55f
	};

	/// <summary>
	/// The third entry reaches 0, so only the third bar vanishes at phase 1; the shadow alphas
	/// below follow the same pattern.
	/// </summary>
	private readonly float[] m_LineEndAlpha = new float[]
	{
		0.55f,
		0.55f,
		0f
	};

	private readonly float[] m_ShadowStartAlpha = new float[]
	{
		0.15f,
		0.15f,
		0.15f
	};

	private readonly float[] m_ShadowEndAlpha = new float[]
	{
		0.15f,
		0.15f,
		0f
	};

	public static UIGameSelectorBurger Create(UINode _Group, string _ID, Rect _Rect)
	{
		UIGameSelectorBurger uilogin = UITools.CreateObject<UIGameSelectorBurger>(_Group, _ID);
		uilogin.Create(_Rect);
		return uilogin;
	}

	public float WIDTH
	{
		get
		{
			return (float)((!AppConfig.IS_HD) ? 22 : 16);
		}
	}

	private float LINE_HEIGHT
	{
		get
		{
			return (float)((!AppConfig.IS_HD) ? 3 : 2);
		}
	}

	private float SHADOW_HEIGHT
	{
		get
		{
			return (float)((!AppConfig.IS_HD) ? 2 : 1);
		}
	}

	private float DISTANCE_Y
	{
		get
		{
			return (float)((!AppConfig.IS_HD) ? 2 : 1);
		}
	}

	public float Phase
	{
		get
		{
			return this.m_Phase;
		}
		set
		{
			// Clamping first stores 1.5 as 1, and values that are nearly equal to the current one
			// skip the relayout.
			float phase = Mathf.Clamp01(value);
			if (Mathf.Approximately(phase, this.m_Phase))
			{
				return;
			}
			this.m_Phase = phase;
			this.ProcessPhase();
		}
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		this.IgnoreEvents = true;
		for (int i = 0; i < 3; i++)
		{
			// Bars sit one bar+shadow+gap apart around zero. On non-HD that is 3+2+2 = 7, so the
			// bars are at y -7, 0 and 7, and each shadow is offset from its bar by (3+2)/2 = 2.5.
			float lineY = (float)(i - 1) * (this.LINE_HEIGHT + this.SHADOW_HEIGHT + this.DISTANCE_Y);
			float shadowY = lineY + (this.LINE_HEIGHT + this.SHADOW_HEIGHT) / 2f;
			this.m_LineStartPositions[i] = new Vector2(0f, lineY);
			this.m_ShadowStartPositions[i] = new Vector2(0f, shadowY);
		}
		// The first two bars end on the middle bar's start point and the third stays where it
		// began; the shadows follow the same pattern.
		this.m_LineEndPositions[0] = this.m_LineStartPositions[1];
		this.m_LineEndPositions[1] = this.m_LineStartPositions[1];
		this.m_LineEndPositions[2] = this.m_LineStartPositions[2];
		this.m_ShadowEndPositions[0] = this.m_ShadowStartPositions[1];
		this.m_ShadowEndPositions[1] = this.m_ShadowStartPositions[1];
		this.m_ShadowEndPositions[2] = this.m_ShadowStartPositions[2];
		for (int j = 0; j < 3; j++)
		{
			UINode shadow = UIImage.Create(this, "shadow_" + j, new Rect(0f, 0f, this.WIDTH, this.SHADOW_HEIGHT), UIRender.GetStyle("white_pattern"), false);
			// Centring the rect on the node origin makes the rotation in ProcessPhase turn each
			// bar about its middle.
			shadow.RectInLCS = new Rect(-shadow.RectInLCS.size / 2f, shadow.RectInLCS.size);
			shadow.Alpha = 0.15f;
			this.m_Shadows[j] = shadow;
			UINode line = UIImage.Create(this, "line_" + j, new Rect(0f, 0f, this.WIDTH, this.LINE_HEIGHT), UIRender.GetStyle("white_pattern"), false);
			line.RectInLCS = new Rect(-line.RectInLCS.size / 2f, line.RectInLCS.size);
			line.Color = Color.black;
			this.m_Lines[j] = line;
		}
		// m_Phase starts at 0 and the setter ignores an unchanged value, so the initial layout has
		// to be applied here.
		this.ProcessPhase();
	}

	private void ProcessPhase()
	{
		for (int i = 0; i < 3; i++)
		{
			// At phase 0.5 on non-HD, the first bar lies at y -3.5 and is turned 22.5 degrees.
			this.m_Lines[i].transform.localPosition = this.m_Lines[i].transform.localPosition.SetXY(Vector2.Lerp(this.m_LineStartPositions[i], this.m_LineEndPositions[i], this.m_Phase));
			this.m_Lines[i].transform.localRotation = Quaternion.Euler(this.m_Lines[i].transform.localRotation.eulerAngles.SetZ(Mathf.Lerp(this.m_StartAngles[i], this.m_EndAngles[i], this.m_Phase)));
			this.m_Lines[i].Alpha = Mathf.Lerp(this.m_LineStartAlpha[i], this.m_LineEndAlpha[i], this.m_Phase);
			this.m_Shadows[i].transform.localPosition = this.m_Shadows[i].transform.localPosition.SetXY(Vector2.Lerp(this.m_ShadowStartPositions[i], this.m_ShadowEndPositions[i], this.m_Phase));
			this.m_Shadows[i].transform.localRotation = Quaternion.Euler(this.m_Shadows[i].transform.localRotation.eulerAngles.SetZ(Mathf.Lerp(this.m_StartAngles[i], this.m_EndAngles[i], this.m_Phase)));
			this.m_Shadows[i].Alpha = Mathf.Lerp(this.m_ShadowStartAlpha[i], this.m_ShadowEndAlpha[i], this.m_Phase);
		}
	}
}
