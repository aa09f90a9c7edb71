/*
 * Progress bar whose fill is tinted from a gradient built out of progress-to-color pairs. Each
 * time Progress is set, the gradient is evaluated at the new value and the color is applied to
 * m_Image.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIGradientProgressBar : UIProgressBar
{
	/*============================================================================*/
	public static UIGradientProgressBar Create(UINode _Group, string _ID, Rect _Rect,
		float _Progress, UIStyle _ProgressStyle, UIStyle _BackgroundStyle, Dictionary<float, Color> _Colors, float _MinWidth = 0f
	)
	{
		// Two-step construction: CreateObject makes the node, then Create builds the gradient and
		// the base bar.
		UIGradientProgressBar instance = CreateObject<UIGradientProgressBar>(_Group, _ID);
		instance.Create(_Rect, _Progress, _ProgressStyle, _BackgroundStyle, _Colors, _MinWidth);
		return instance;
	}

	//==============================================================================
	private Gradient m_Gradient = null;

	//==============================================================================
	private void Create(Rect _Rect, float _Progress,
		UIStyle _ProgressStyle, UIStyle _BackgroundStyle, Dictionary<float, Color> _Colors, float _MinWidth)
	{
		// Gradient exists even with null _Colors, so the Progress setter still evaluates it; each
		// entry adds a color key and an alpha key at the same time, e.g. {0: red, 1: green} fades
		// red to green.
		m_Gradient = new Gradient();
		if (_Colors != null)
		{
			GradientColorKey[] gck = new GradientColorKey[_Colors.Count];
			GradientAlphaKey[] gak = new GradientAlphaKey[_Colors.Count];

			int i = 0;
			foreach (KeyValuePair<float, Color> colorKey in _Colors)
			{
				gck[i] = new GradientColorKey(colorKey.Value, colorKey.Key);
				gak[i] = new GradientAlphaKey(colorKey.Value.a, colorKey.Key);
				i++;
			}

			m_Gradient.SetKeys(gck, gak);
		}

		// Gradient is ready before the base Create, which receives _Progress.
		Create(_Rect, _Progress, _MinWidth, _ProgressStyle, _BackgroundStyle);
	}

	//==============================================================================
	public override float Progress
	{
		get
		{
			return base.Progress;
		}
		set
		{
			base.Progress = value;
			// Tints only when an image exists, evaluating the gradient at the progress value read
			// back after the base set.
			if (m_Gradient != null && IsNotNULL(m_Image))
			{
				m_Image.Color = m_Gradient.Evaluate(this.Progress);
			}
		}
	}

}
