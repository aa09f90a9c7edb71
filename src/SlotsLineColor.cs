/*
 * Serializable line colour with a darkness flag that is either passed in or computed by
 * SlotsUtils.IsDarkColor. Hue takes the HSV hue, and the struct converts implicitly to Color.
 */
using System;
using UnityEngine;

[Serializable]
public struct SlotsLineColor
{
	[SerializeField]
	private Color m_Color;

	[SerializeField]
	private bool m_Dark;

	public SlotsLineColor(Color _Color)
	{
		m_Color = _Color;
		m_Dark = SlotsUtils.IsDarkColor(m_Color);
	}

	public SlotsLineColor(Color _Color, bool _Dark)
	{
		m_Color = _Color;
		m_Dark = _Dark;
	}

	public float Hue
	{
		get
		{
			float _H, _S, _V;
			Color.RGBToHSV(m_Color, out _H, out _S, out _V);
			return _H;
		}
	}

	public bool Dark { get { return m_Dark; } }

	public static implicit operator Color(SlotsLineColor _LineColor)
	{
		return _LineColor.m_Color;
	}
}
