/*
 * Each helper wraps Coroutines.Update with no start callback and lerps one property from _From to
 * _To by the phase. The target is checked every frame, so once it is gone the writes are skipped
 * while the routine still runs to its end.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The fades of UI nodes; each stops touching a node once it is destroyed.
/// </summary>
public static partial class Coroutines
{
	public static IEnumerator ColorLerp(UINode _Node, Color _From, Color _To, float _Duration, float _Delay = -1f)
	{
		return Update(null, _Phase =>
		{
			if (_Node.IsNotNULL())
				_Node.Color = Color.Lerp(_From, _To, _Phase);
		}, null, _Duration, _Delay);
	}

	public static IEnumerator AlphaLerp(UINode _Node, float _From, float _To, float _Duration, float _Delay, Action _OnFinish = null)
	{
		return Update(null, _Phase =>
		{
			if (_Node.IsNotNULL())
				_Node.Alpha = Mathf.Lerp(_From, _To, _Phase);
		}, _OnFinish, _Duration, _Delay);
	}

	/// <summary>
	/// Unlike the node fades, this one takes no delay and starts on its first frame.
	/// </summary>
	public static IEnumerator AttributeColorLerp(UIAttributeColor _Attribute, Color _From, Color _To, float _Duration)
	{
		return Update(null, _Phase =>
		{
			if (_Attribute != null)
				_Attribute.Value = Color.Lerp(_From, _To, _Phase);
		}, null, _Duration);
	}
}
