/*
 * Each named curve is one shared static instance wrapping a lambda. Get applies the curve to a
 * phase, and the overloads place the eased value between two endpoints, component-wise for vectors
 * and by position and size for rects. FromType maps the enum onto those instances.
 */
using System;
using UnityEngine;

/// <summary>
/// An easing curve: maps a phase from 0 to 1 onto the eased phase, which starts at 0 and ends at
/// 1 (the back curves overshoot in between).
/// </summary>
public class EaseFunction
{
	public enum Type
	{
		Default,
		EaseIn,
		EaseOut,
		EaseInOut,
		EaseOutQuad,
		EaseInOutQuad,
		EaseOutCubic,
		EaseInOutCubic,
		EaseInBack,
		EaseOutBack,
		EaseOutElastic
	}

	/// <summary>
	/// With this constant EaseInBack dips to about -0.1 near phase 0.42 before rising to 1.
	/// </summary>
	private const float BACK_OVERSHOOT = 1.70158f;

	public static readonly EaseFunction Default = new EaseFunction(_T => _T);
	public static readonly EaseFunction EaseIn = new EaseFunction(_T => 1f - Mathf.Cos(_T * Mathf.PI * 0.5f));
	public static readonly EaseFunction EaseOut = new EaseFunction(_T => Mathf.Sin(_T * Mathf.PI * 0.5f));
	public static readonly EaseFunction EaseInOut = new EaseFunction(_T => 0.5f - 0.5f * Mathf.Cos(_T * Mathf.PI));
	public static readonly EaseFunction EaseOutQuad = new EaseFunction(_T => 1f - (1f - _T) * (1f - _T));
	/// <summary>
	/// The halves meet at 0.5 with value 0.5; e.g. phase 0.25 gives 2 * 0.0625 = 0.125.
	/// </summary>
	public static readonly EaseFunction EaseInOutQuad = new EaseFunction(_T => _T < 0.5f ? 2f * _T * _T : 1f - 2f * (1f - _T) * (1f - _T));
	public static readonly EaseFunction EaseOutCubic = new EaseFunction(_T => 1f - (1f - _T) * (1f - _T) * (1f - _T));
	public static readonly EaseFunction EaseInOutCubic = new EaseFunction(_T => _T < 0.5f ? 4f * _T * _T * _T : 1f - 4f * (1f - _T) * (1f - _T) * (1f - _T));
	public static readonly EaseFunction EaseInBack = new EaseFunction(_T => _T * _T * ((BACK_OVERSHOOT + 1f) * _T - BACK_OVERSHOOT));
	/// <summary>
	/// Mirrors EaseInBack, so it overshoots above 1 by the same amount of about 0.1 before
	/// settling.
	/// </summary>
	public static readonly EaseFunction EaseOutBack = new EaseFunction(_T => 1f - EaseInBack.Get(1f - _T));
	/// <summary>
	/// The ends are returned as given so the curve hits exactly 0 and 1; at 0.1 it reads 0.5 *
	/// sin(0.25 * 2π/3) + 1 = 0.5 * 0.5 + 1 = 1.25.
	/// </summary>
	public static readonly EaseFunction EaseOutElastic = new EaseFunction(_T => _T <= 0f || _T >= 1f ? _T : Mathf.Pow(2f, -10f * _T) * Mathf.Sin((_T * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f);

	private readonly Func<float, float> m_Function;

	public EaseFunction(Func<float, float> _Function)
	{
		m_Function = _Function;
	}

	public float Get(float _Phase)
	{
		return m_Function(_Phase);
	}

	/// <summary>
	/// The value between _From and _To at the eased phase.
	/// </summary>
	public float Get(float _From, float _To, float _Phase)
	{
		// E.g. EaseOutQuad from 10 to 20 at phase 0.5 gives 10 + 10 * 0.75 = 17.5.
		return _From + (_To - _From) * Get(_Phase);
	}

	public Vector2 Get(Vector2 _From, Vector2 _To, float _Phase)
	{
		return _From + (_To - _From) * Get(_Phase);
	}

	public Vector3 Get(Vector3 _From, Vector3 _To, float _Phase)
	{
		return _From + (_To - _From) * Get(_Phase);
	}

	public Rect Get(Rect _From, Rect _To, float _Phase)
	{
		// Position and size are eased separately with the same phase.
		return new Rect(Get(_From.position, _To.position, _Phase), Get(_From.size, _To.size, _Phase));
	}

	public static EaseFunction FromType(Type _Type)
	{
		switch (_Type)
		{
			case Type.EaseIn: return EaseIn;
			case Type.EaseOut: return EaseOut;
			case Type.EaseInOut: return EaseInOut;
			case Type.EaseOutQuad: return EaseOutQuad;
			case Type.EaseInOutQuad: return EaseInOutQuad;
			case Type.EaseOutCubic: return EaseOutCubic;
			case Type.EaseInOutCubic: return EaseInOutCubic;
			case Type.EaseInBack: return EaseInBack;
			case Type.EaseOutBack: return EaseOutBack;
			case Type.EaseOutElastic: return EaseOutElastic;
			// Type.Default and any value outside the enum fall back to the linear curve.
			default: return Default;
		}
	}
}
