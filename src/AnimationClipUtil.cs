/*
 * Builds a legacy AnimationClip that moves a Transform through a series of timed matrices.
 * GetMoveClip splits each matrix into a local position and a rotation quaternion and turns each of
 * the seven components into its own float curve through SmoothCurve. It then binds the curves to
 * the root Transform's m_LocalPosition and m_LocalRotation channels. Position curves get smoothed
 * tangents. Rotation curves keep flat tangents at every key. The Y position can optionally be held
 * flat at its first and last key.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationClipUtil
{
	public AnimationClipUtil()
	{
	}
	
	/// <summary>
	/// Each key of _Points is a time, and each value is the pose at that time. Each point yields
	/// the same time on all seven component curves, so the channels stay aligned key for key.
	/// </summary>
	public static AnimationClip GetMoveClip(KeyValuePair<float, Matrix4x4>[] _Points, bool _FlatY = false)
	{
		AnimationClip clip = new AnimationClip();
		clip.legacy = true;
		
		var posX = new KeyValuePair<float, float>[_Points.Length];
		var posY = new KeyValuePair<float, float>[_Points.Length];
		var posZ = new KeyValuePair<float, float>[_Points.Length];
		var rotX = new KeyValuePair<float, float>[_Points.Length];
		var rotY = new KeyValuePair<float, float>[_Points.Length];
		var rotZ = new KeyValuePair<float, float>[_Points.Length];
		var rotW = new KeyValuePair<float, float>[_Points.Length];
		
		for (int i = 0; i < _Points.Length; i++)
		{
			Vector3 	pos = _Points[i].Value.GetPosition();
			Quaternion 	rot = _Points[i].Value.GetRotation();		
			
			posX[i] = new KeyValuePair<float, float>(_Points[i].Key, pos.x); // time(i), value
			posY[i] = new KeyValuePair<float, float>(_Points[i].Key, pos.y);
			posZ[i] = new KeyValuePair<float, float>(_Points[i].Key, pos.z);
			
			rotX[i] = new KeyValuePair<float, float>(_Points[i].Key, rot.x);
			rotY[i] = new KeyValuePair<float, float>(_Points[i].Key, rot.y);
			rotZ[i] = new KeyValuePair<float, float>(_Points[i].Key, rot.z);
			rotW[i] = new KeyValuePair<float, float>(_Points[i].Key, rot.w);
		}

		AnimationCurve posXCurve = SmoothCurve(posX);
		// With _FlatY, the height curve has zero slope at its start and end, so the motion eases
		// in and out vertically while X and Z stay smoothed.
		AnimationCurve posYCurve = SmoothCurve(posY, false, _FlatY);
		AnimationCurve posZCurve = SmoothCurve(posZ);
		// Rotation components get zero tangents at every key. Each quaternion component therefore
		// holds still at its key and blends between keys rather than being extrapolated by
		// neighbour slopes.
		AnimationCurve rotXCurve = SmoothCurve(rotX, true);
		AnimationCurve rotYCurve = SmoothCurve(rotY, true);
		AnimationCurve rotZCurve = SmoothCurve(rotZ, true);
		AnimationCurve rotWCurve = SmoothCurve(rotW, true);
		
		clip.SetCurve("", typeof(Transform), "m_LocalPosition.x", posXCurve);
		clip.SetCurve("", typeof(Transform), "m_LocalPosition.y", posYCurve);
		clip.SetCurve("", typeof(Transform), "m_LocalPosition.z", posZCurve);
		clip.SetCurve("", typeof(Transform), "m_LocalRotation.x", rotXCurve);
		clip.SetCurve("", typeof(Transform), "m_LocalRotation.y", rotYCurve);
		clip.SetCurve("", typeof(Transform), "m_LocalRotation.z", rotZCurve);
		clip.SetCurve("", typeof(Transform), "m_LocalRotation.w", rotWCurve);
		
		// Runs after all rotation curves are bound, because it works on the quaternion curves
		// already in the clip to keep consecutive keys from taking the long way round.
		clip.EnsureQuaternionContinuity();
		
		return clip;
	}
	
	/// <summary>
	/// _FlatAll makes every tangent zero and skips smoothing. _FlatEdges does this only for the
	/// first and last key. For example, with 4 pairs and _FlatEdges, keys 0 and 3 get tangents 0
	/// and keys 1 and 2 are smoothed from their neighbours.
	/// </summary>
	private static AnimationCurve SmoothCurve(KeyValuePair<float, float>[] _TimeValuePairs, bool _FlatAll = false, bool _FlatEdges = false)
	{
	    AnimationCurve curve = new AnimationCurve();
		
		for (int i = 0; i < _TimeValuePairs.Length; i++)
		{
			bool flatTangent = _FlatAll || (_FlatEdges && (i == 0 || i == _TimeValuePairs.Length - 1));
			
			Keyframe key;
			
			if (flatTangent)
				key = new Keyframe(_TimeValuePairs[i].Key, _TimeValuePairs[i].Value, 0, 0);
			else
				key = new Keyframe(_TimeValuePairs[i].Key, _TimeValuePairs[i].Value);
			
			if (!flatTangent)
				key.tangentMode = 1;
			
			curve.AddKey(key);
		}
		
		// Smoothing needs all keys in place first, because SmoothTangents derives each key's slope
		// from the keys on either side. Weight 0 is passed for every smoothed key.
		if (!_FlatAll)
		{
			for (int i = 0; i < curve.length; i++)
			{
				if (!_FlatEdges || (i != 0 && i != _TimeValuePairs.Length - 1))
					curve.SmoothTangents(i, 0);
			}
		}
		
	    return curve;
	}
	
	/// <summary>
	/// Returns a two-key curve from _Src at time 0 to _Dst at _Length, with both tangents set to
	/// the straight-line slope. For example, 2 to 6 over length 2 gives slope 2 at both ends, so
	/// the curve is linear. A length near zero gives slope 0 rather than a division by zero, and
	/// _Flat forces slope 0.
	/// </summary>
	private static AnimationCurve LerpCurve(float _Src, float _Dst, float _Length, bool _Flat = false)
	{
		float interpolatedSpeed = Mathf.Approximately(0.0f, _Length) ? 0.0f : (_Dst - _Src) / _Length;
		
		if (_Flat)
			interpolatedSpeed = 0.0f;
		
		Keyframe src = new Keyframe(0.0f, _Src, interpolatedSpeed, interpolatedSpeed);
		Keyframe dst = new Keyframe(_Length, _Dst, interpolatedSpeed, interpolatedSpeed);
		
		return new AnimationCurve(new Keyframe[] { src, dst });
	}
}
