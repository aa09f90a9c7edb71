using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Routines for StartCoroutine that drive a value over game time. A phase runs from 0 to 1 over
/// the duration, once per frame, and always ends with exactly 1; a positive delay is waited out
/// first.
/// </summary>
public static partial class Coroutines
{
	/// <summary>
	/// Calls _OnStart after the delay, _OnUpdate with the phase every frame, and _OnFinish after
	/// the call with phase 1. Any of the callbacks may be null.
	/// </summary>
	public static IEnumerator Update(Action _OnStart, Action<float> _OnUpdate, Action _OnFinish = null, float _Duration = 1f, float _Delay = -1f)
	{
		if (_Delay > 0f)
			yield return new WaitForSeconds(_Delay);

		if (_OnStart != null)
			_OnStart();

		float startTime = Time.time;
		float phase = 0f;
		while (phase < 1f)
		{
			phase = _Duration > 0f ? Mathf.Clamp01((Time.time - startTime) / _Duration) : 1f;
			if (_OnUpdate != null)
				_OnUpdate(phase);
			if (phase < 1f)
				yield return null;
		}

		if (_OnFinish != null)
			_OnFinish();
	}

	public static IEnumerator Update(Action<float> _OnUpdate, float _Duration, float _Delay = -1f)
	{
		return Update(null, _OnUpdate, null, _Duration, _Delay);
	}

	/// <summary>
	/// Calls _Action once the delay in seconds has passed.
	/// </summary>
	public static IEnumerator Delay(Action _Action, float _Delay)
	{
		return Update(null, null, _Action, 0f, _Delay);
	}

	public static IEnumerator ScaleLerp(Transform _Transform, Vector3 _From, Vector3 _To, float _Duration)
	{
		return ScaleCustom(_Transform, _From, _To, _Duration, EaseFunction.Default);
	}

	public static IEnumerator ScaleEaseOutElastic(Transform _Transform, Vector3 _From, Vector3 _To, float _Duration)
	{
		return ScaleCustom(_Transform, _From, _To, _Duration, EaseFunction.EaseOutElastic);
	}

	/// <summary>
	/// Scales the transform from _From to _To along the ease; it stops when the transform is
	/// destroyed.
	/// </summary>
	public static IEnumerator ScaleCustom(Transform _Transform, Vector3 _From, Vector3 _To, float _Duration, EaseFunction _Ease)
	{
		return Update(null, _Phase =>
		{
			if (_Transform != null)
				_Transform.localScale = Vector3.LerpUnclamped(_From, _To, _Ease.Get(_Phase));
		}, null, _Duration);
	}
}
