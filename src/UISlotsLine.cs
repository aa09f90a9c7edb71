/*
 * Draws one payline over a grid of reel cells using four layers created in order: a wide shadow,
 * the main line, a right end cap and a wider highlight. Setup turns the per-column offsets into
 * points through SlotsUtils.GetPoints and the per-cell size, then styles and colours each layer
 * from the line colour's hue and dark flag. Show, FadeIn and FadeOut each stop all running
 * coroutines first, so only one animation drives the alphas at a time. The overall fade goes
 * through the node's m_LineColor attribute, while the highlight cross-fades against the shadow.
 */
using UnityEngine;
using System.Collections;

public class UISlotsLine : UINode
{
	//-----------------------------------------------------

	private UISize m_Size;

	private UILine m_Shadow;
	private UILine m_Line;
	private UIImage m_RightLineCap;
	private UILine m_Highlight;

	private UIAttributeColor m_LineColor;

	//-----------------------------------------------------

	public static UISlotsLine Create(UINode _Group, string _ID, Rect _Rect, int _ColCount, int _RowCount)
	{
		UISlotsLine instance = UITools.CreateObject<UISlotsLine>(_Group, _ID);
		instance.Create(_Rect, _ColCount, _RowCount);

		return instance;
	}

	//-----------------------------------------------------

	public void Setup(int[] _Offsets, SlotsLineColor _Color, bool _ShowCap)
	{
		if (m_Line.IsNULL())
		{
			return;
		}

		m_Line.Clear();

		if (_Offsets == null)
		{
			return;
		}

		float hue = _Color.Hue;
		// Line and highlight share the hue, but the line is slightly less saturated and less
		// bright (0.8, 0.95) than the highlight (1, 1).
		Color lineColor = Color.HSVToRGB(hue, 0.8f, 0.95f);
		Color highlightColor = Color.HSVToRGB(hue, 1f, 1f);

		Vector2[] points = SlotsUtils.GetPoints(m_Size, _Offsets);

		if (m_Shadow.IsNotNULL())
		{
			m_Shadow.SetPoints(points);
		}

		if (m_Line.IsNotNULL())
		{
			m_Line.Style = (_Color.Dark) ? UIRender.GetStyle("slots_line_dark") : UIRender.GetStyle("slots_line_light");
			m_Line.Color = lineColor;
			m_Line.SetPoints(points);
		}

		if (m_Highlight.IsNotNULL())
		{
			m_Highlight.Style = (_Color.Dark) ? UIRender.GetStyle("slots_line_highlight_dark") : UIRender.GetStyle("slots_line_highlight_light");
			m_Highlight.Color = highlightColor;
			m_Highlight.SetPoints(points);
		}

		if (m_RightLineCap.IsNotNULL())
		{
			m_RightLineCap.ImageStyle = (_Color.Dark) ? UIRender.GetStyle("slots_line_end_cap_dark") : UIRender.GetStyle("slots_line_end_cap_light");
			m_RightLineCap.Color = (Color)_Color;
			// The cap sits on the last point, the right end of the line, so points must not be
			// empty here.
			m_RightLineCap.Offset = points[points.Length - 1];
			m_RightLineCap.gameObject.SetActive(_ShowCap);
		}
	}

	//-----------------------------------------------------

	public void Show(float _Delay, float _Duration)
	{
		StopAllCoroutines();

		m_LineColor.Alpha = 0f;
		m_Highlight.Alpha = 0f;

		// Coroutines can't start on an inactive object, so in that case both alphas stay at 0 and
		// the line stays hidden.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(ShowRoutine(_Delay, _Duration));
		}
	}

	public void FadeIn(float _Delay, float _Duration)
	{
		StopAllCoroutines();

		// With zero delay and zero duration, or while inactive, the alpha jumps straight to its
		// target instead of animating.
		if (gameObject.activeInHierarchy && _Delay + _Duration > float.Epsilon)
		{
			StartCoroutine(FadeRoutine(1f, _Delay, _Duration));
		}
		else
		{
			m_LineColor.Alpha = 1f;
		}
	}

	public void FadeOut(float _Delay, float _Duration)
	{
		StopAllCoroutines();

		if (gameObject.activeInHierarchy && _Delay + _Duration > float.Epsilon)
		{
			StartCoroutine(FadeRoutine(0f, _Delay, _Duration));
		}
		else
		{
			m_LineColor.Alpha = 0f;
		}
	}

	//-----------------------------------------------------

	private void Create(Rect _Rect, int _ColCount, int _RowCount)
	{
		Create(_Rect);
		EnableAttribute(m_LineColor = new UIAttributeColor(this));
		
		// This is the size of one cell. For example, a 1000x400 rect with 5 columns and 4 rows
		// gives 200x100 cells, which GetPoints uses to place the points.
		m_Size = new UISize(_Rect.width / (float)_ColCount, _Rect.height / (float)_RowCount);
		
		m_Shadow = UILine.Create(this, "shadow", RectInLCS, 18f, 0, UIRender.GetStyle("slots_line_shadow"));
		
		m_Line = UILine.Create(this, "line", RectInLCS, 8f);
		
		m_RightLineCap = UIImage.Create(this, "index_cap", Rect.zero, UIStyle.none, false);
		m_RightLineCap.RectInLCS = new Rect(-0.5f, -10.5f, 12f, 20f);
		m_RightLineCap.gameObject.SetActive(false);
		
		m_Highlight = UILine.Create(this, "highlight", RectInLCS, 24f);
		m_Highlight.Alpha = 0f;
	}

	private IEnumerator ShowRoutine(float _Delay, float _Duration)
	{
		// _Duration is split into fade-in 15%, highlight up 25%, highlight down 20%, hold 30% and
		// fade-out 10%, so 2 s gives 0.3, 0.5, 0.4, 0.6 and 0.2 s. _Delay only applies before the
		// fade-in.
		yield return FadeRoutine(1f, _Delay, _Duration * 0.15f);
		yield return HighlightRoutine(1f, 0f, _Duration * 0.25f);
		yield return HighlightRoutine(0f, 0f, _Duration * 0.20f);
		yield return new WaitForSeconds(_Duration * 0.30f);
		yield return FadeRoutine(0f, 0f, _Duration * 0.1f);
	}

	private IEnumerator FadeRoutine(float _Alpha, float _Delay, float _Duration)
	{
		if (_Delay > float.Epsilon)
		{
			yield return new WaitForSeconds(_Delay);
		}

		float source = m_LineColor.Alpha;
		float target = Mathf.Clamp01(_Alpha);

		// When the alpha is already at the target, the loop is skipped, so a repeated fade costs
		// nothing beyond its delay.
		if (!Mathf.Approximately(source, target))
		{
			float time = 0f;
			while (time < _Duration)
			{
				yield return null;

				time += Time.deltaTime;
				m_LineColor.Alpha = Mathf.Lerp(source, target, time / _Duration);
			}
		}

		m_LineColor.Alpha = target;
	}

	private IEnumerator HighlightRoutine(float _Alpha, float _Delay, float _Duration)
	{
		if (_Delay > float.Epsilon)
		{
			yield return new WaitForSeconds(_Delay);
		}

		float source = m_Highlight.Alpha;
		float target = Mathf.Clamp01(_Alpha);

		if (!Mathf.Approximately(source, target))
		{
			float time = 0f;
			while (time < _Duration)
			{
				yield return null;

				time += Time.deltaTime;
				float alpha = EaseFunction.EaseInOut.Get(source, target, time / _Duration);
				// The shadow mirrors the highlight: as the eased highlight rises to 1 the shadow
				// drops to 0, and the reverse on the way back.
				m_Shadow.Alpha = 1f - alpha;
				m_Highlight.Alpha = alpha;
			}
		}

		m_Shadow.Alpha = 1f - target;
		m_Highlight.Alpha = target;
	}
}
