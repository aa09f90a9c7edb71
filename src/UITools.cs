/*
 * Collects static UI helpers: alignment offsets inside a rect, time-stepped spring smoothing,
 * offsets that push a rect back into an area or onto a point, and creation and linking of UINode
 * objects. It also keeps optional per-type counters of node creations and mesh vertices. The
 * creation helpers put new objects on the UI layer, link them under the given group when one is
 * present and report each creation to the counters. The counters stay off until EnableStats
 * allocates their dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITools
{
	/// <summary>
	/// Returns the x at which content of the given width starts for the anchor's horizontal part.
	/// For example, rect x 10 and width 100 with content 40, centered, gives 10 + 30 = 40. An
	/// unknown anchor gives 0.
	/// </summary>
	public static float GetHorzOffset(Rect _Rect, float _Width, TextAnchor _Alignment)
	{
		switch (_Alignment)
		{
		case TextAnchor.UpperLeft:
		case TextAnchor.MiddleLeft:
		case TextAnchor.LowerLeft:
			return _Rect.x;
		case TextAnchor.UpperCenter:
		case TextAnchor.MiddleCenter:
		case TextAnchor.LowerCenter:
			return _Rect.x + (_Rect.width - _Width) * 0.5f;
		case TextAnchor.UpperRight:
		case TextAnchor.MiddleRight:
		case TextAnchor.LowerRight:
			return _Rect.x + _Rect.width - _Width;
		default:
			return 0f;
		}
	}

	public static float GetVertOffset(Rect _Rect, float _Height, TextAnchor _Alignment)
	{
		switch (_Alignment)
		{
		case TextAnchor.LowerLeft:
		case TextAnchor.LowerCenter:
		case TextAnchor.LowerRight:
			// Lower anchors put the content against y + height, so a larger y is treated as
			// further down.
			return _Rect.y + _Rect.height - _Height;
		case TextAnchor.MiddleLeft:
		case TextAnchor.MiddleCenter:
		case TextAnchor.MiddleRight:
			return _Rect.y + (_Rect.height - _Height) * 0.5f;
		case TextAnchor.UpperLeft:
		case TextAnchor.UpperCenter:
		case TextAnchor.UpperRight:
			return _Rect.y;
		default:
			return 0f;
		}
	}

	public static Vector2 SpringLerp(Vector2 _From, Vector2 _To, float _Strength, float _DeltaTime)
	{
		return Vector2.Lerp(_From, _To, UITools.SpringLerp(_Strength, _DeltaTime));
	}

	/// <summary>
	/// Simulates the spring in 1 ms steps, each moving the fraction toward 1 by 0.001 * strength,
	/// with the delta capped at one second. Example: strength 10 over 0.016 s is 16 steps of 1 %,
	/// giving 1 - 0.99^16, about 0.15.
	/// </summary>
	public static float SpringLerp(float _Strength, float _DeltaTime)
	{
		if (_DeltaTime > 1f)
		{
			_DeltaTime = 1f;
		}
		int stepCount = Mathf.RoundToInt(_DeltaTime * 1000f);
		_DeltaTime = 0.001f * _Strength;
		float fraction = 0f;
		for (int i = 0; i < stepCount; i++)
		{
			fraction = Mathf.Lerp(fraction, 1f, _DeltaTime);
		}
		return fraction;
	}

	public static float SpringLerp(float _From, float _To, float _Strength, float _DeltaTime)
	{
		if (_DeltaTime > 1f)
		{
			_DeltaTime = 1f;
		}
		int stepCount = Mathf.RoundToInt(_DeltaTime * 1000f);
		_DeltaTime = 0.001f * _Strength;
		for (int i = 0; i < stepCount; i++)
		{
			_From = Mathf.Lerp(_From, _To, _DeltaTime);
		}
		return _From;
	}

	public static Vector2 SpringDampen(ref Vector2 _Velocity, float _Strength, float _DeltaTime)
	{
		return UITools.SpringDampen(ref _Velocity, _Strength, _DeltaTime, Vector2.zero);
	}

	/// <summary>
	/// Integrates in 1 ms steps. Each step adds 0.06 of the current velocity to the returned
	/// offset, then pulls the ref velocity toward the default by strength * 0.001, so the caller's
	/// velocity decays across calls.
	/// </summary>
	public static Vector2 SpringDampen(ref Vector2 _Velocity, float _Strength, float _DeltaTime, Vector2 _DefaultVelocity)
	{
		if (_DeltaTime > 1f)
		{
			_DeltaTime = 1f;
		}
		float keepFactor = 1f - _Strength * 0.001f;
		int stepCount = Mathf.RoundToInt(_DeltaTime * 1000f);
		Vector2 offset = Vector2.zero;
		for (int i = 0; i < stepCount; i++)
		{
			offset += _Velocity * 0.06f;
			_Velocity += (1f - keepFactor) * (_DefaultVelocity - _Velocity);
		}
		return offset;
	}

	/// <summary>
	/// Returns the shift that moves the rect back inside the area.
	/// </summary>
	public static Vector2 ConstrainRect(Rect _Rect, Rect _Area)
	{
		return UITools.ConstrainRect(new Vector2(_Rect.xMin, _Rect.yMin), new Vector2(_Rect.xMax, _Rect.yMax), new Vector2(_Area.xMin, _Area.yMin), new Vector2(_Area.xMax, _Area.yMax));
	}

	/// <summary>
	/// Returns the shift that makes the rect reach the point on each axis. xMin 10 with point x 5
	/// gives -5, and xMax 20 with point x 25 gives +5.
	/// </summary>
	public static Vector2 ConstrainRect(Rect _Rect, Vector2 _Point)
	{
		Vector2 offset = Vector2.zero;
		if (_Rect.xMin > _Point.x)
		{
			offset.x += _Point.x - _Rect.xMin;
		}
		if (_Rect.xMax < _Point.x)
		{
			offset.x -= _Rect.xMax - _Point.x;
		}
		if (_Rect.yMin > _Point.y)
		{
			offset.y += _Point.y - _Rect.yMin;
		}
		if (_Rect.yMax < _Point.y)
		{
			offset.y -= _Rect.yMax - _Point.y;
		}
		return offset;
	}

	public static Vector2 ConstrainRect(Vector2 _MinRect, Vector2 _MaxRect, Vector2 _MinArea, Vector2 _MaxArea)
	{
		Vector2 offset = Vector2.zero;
		float rectWidth = _MaxRect.x - _MinRect.x;
		float rectHeight = _MaxRect.y - _MinRect.y;
		float areaWidth = _MaxArea.x - _MinArea.x;
		float areaHeight = _MaxArea.y - _MinArea.y;
		// A rect larger than the area widens the area by the excess on both sides, so the
		// oversized rect may slide while still covering the original area. Rect 0..100 in area
		// 20..80 widens the area to -20..120 and needs no shift.
		if (rectWidth > areaWidth)
		{
			float excessWidth = rectWidth - areaWidth;
			_MinArea.x -= excessWidth;
			_MaxArea.x += excessWidth;
		}
		if (rectHeight > areaHeight)
		{
			float excessHeight = rectHeight - areaHeight;
			_MinArea.y -= excessHeight;
			_MaxArea.y += excessHeight;
		}
		if (_MinRect.x < _MinArea.x)
		{
			offset.x += _MinArea.x - _MinRect.x;
		}
		if (_MaxRect.x > _MaxArea.x)
		{
			offset.x -= _MaxRect.x - _MaxArea.x;
		}
		if (_MinRect.y < _MinArea.y)
		{
			offset.y += _MinArea.y - _MinRect.y;
		}
		if (_MaxRect.y > _MaxArea.y)
		{
			offset.y -= _MaxRect.y - _MaxArea.y;
		}
		return offset;
	}

	/// <summary>
	/// The result is null when the added component is not a UINode.
	/// </summary>
	public static UINode CreateObject(Type _Type)
	{
		GameObject gameObject = new GameObject();
		gameObject.layer = Layers.UI;
		return gameObject.AddComponent(_Type) as UINode;
	}

	public static T CreateObject<T>() where T : UINode
	{
		GameObject gameObject = new GameObject();
		gameObject.layer = Layers.UI;
		return gameObject.AddComponent<T>();
	}

	public static T CreateObject<T>(UINode _Group, string _Name) where T : UINode
	{
		// Nodes come from UIPool, and a null group leaves the node unlinked.
		T node = UIPool.CreateObject<T>();
		node.name = _Name;
		UITools.LogNodeCreation(typeof(T));
		if (_Group.IsNotNULL())
		{
			_Group.LinkChild(node);
		}
		return node;
	}

	public static T InstantiateNode<T>(UINode _Group, Rect _Rect, string _Path, UITools.NodeScaleMode _ScaleMode = UITools.NodeScaleMode.None) where T : UINode
	{
		if (string.IsNullOrEmpty(_Path))
		{
			return null;
		}
		T prefab = ResourceManager.Load<T>(_Path, true);
		if (((UINode)prefab).IsNULL())
		{
			return null;
		}
		T node = UnityEngine.Object.Instantiate<T>(prefab);
		UITools.LogNodeCreation(typeof(T));
		// When _Group fails IsNotNULL, the node is returned as instantiated: not linked, moved or
		// scaled.
		if (_Group.IsNotNULL())
		{
			_Group.LinkChild(node);
			// Scale factors compare the target rect with the prefab's own rect. A 200x100 rect for
			// a 100x100 node gives 2 and 1, so Fit uses 1, Fill uses 2 and Stretch uses (2, 1,
			// 1.5). None keeps the prefab's scale.
			float scaleX = _Rect.width / node.RectInLCS.width;
			float scaleY = _Rect.height / node.RectInLCS.height;
			Vector3 localScale = node.transform.localScale;
			switch (_ScaleMode)
			{
			case UITools.NodeScaleMode.Fit:
			{
				float uniformScale = Mathf.Min(scaleX, scaleY);
				localScale.x = uniformScale;
				localScale.y = uniformScale;
				localScale.z = uniformScale;
				break;
			}
			case UITools.NodeScaleMode.Fill:
			{
				float uniformScale = Mathf.Max(scaleX, scaleY);
				localScale.x = uniformScale;
				localScale.y = uniformScale;
				localScale.z = uniformScale;
				break;
			}
			case UITools.NodeScaleMode.Stretch:
				localScale.x = scaleX;
				localScale.y = scaleY;
				localScale.z = (scaleX + scaleY) / 2f;
				break;
			}
			// Centers the node on the rect while keeping its own depth.
			node.transform.localPosition = new Vector3(_Rect.center.x, _Rect.center.y, node.transform.localPosition.z);
			node.transform.localScale = localScale;
		}
		return node;
	}

	public static T AttachNode<T>(GameObject _GameObject) where T : UINode
	{
		if (_GameObject == null)
		{
			return null;
		}
		T node = _GameObject.AddComponent<T>();
		UITools.LogNodeCreation(typeof(T));
		// Links the new node only if its direct parent carries a UINode; deeper ancestors are not
		// searched.
		if (_GameObject.transform.parent != null)
		{
			UINode component = _GameObject.transform.parent.GetComponent<UINode>();
			if (component.IsNotNULL())
			{
				component.LinkChild(node);
			}
		}
		return node;
	}

	public static T InstantiateObject<T>(UINode _Group, string _Name, string _Filename) where T : Component
	{
		GameObject prefab = ResourceManager.Load<GameObject>(_Filename, true);
		if (prefab == null)
		{
			Print.LogError("Couldn't load prefab: " + _Filename);
			return null;
		}
		GameObject instance = UnityEngine.Object.Instantiate<GameObject>(prefab);
		if (instance == null)
		{
			Print.LogError("Couldn't instantiate gameObject for predab " + _Filename);
		}
		instance.layer = Layers.UI;
		T component = instance.GetComponent<T>();
		// When the component is missing, the instance is destroyed before returning null, so a
		// failed lookup leaves nothing behind.
		if (component == null || (component is UINode && (component as UINode).IsNULL()))
		{
			Print.LogError(string.Concat(new string[]
			{
				"Couldn't find component ",
				typeof(T).ToString(),
				" on prefab ",
				_Filename
			}));
			UnityEngine.Object.Destroy(instance);
			return null;
		}
		component.name = _Name;
		UITools.LogNodeCreation(typeof(T));
		if (_Group.IsNotNULL())
		{
			// Only UINodes are linked through LinkChild; other components are just reparented by
			// transform.
			if (component is UINode)
			{
				_Group.LinkChild(component as UINode);
			}
			else
			{
				component.transform.parent = _Group.transform;
			}
		}
		return component;
	}

	/// <summary>
	/// Starts counting from empty, so calling it again discards earlier counts.
	/// </summary>
	public static void EnableStats()
	{
		UITools.m_Stats = new Dictionary<Type, UITools.StatsTypeDescr>();
	}

	public static void LogNodeCreation(Type _Type)
	{
		// A null dictionary means statistics are off, and the call does nothing. An unseen type
		// gets its entry on first use.
		if (UITools.m_Stats != null)
		{
			UITools.StatsTypeDescr statsTypeDescr = null;
			if (!UITools.m_Stats.TryGetValue(_Type, out statsTypeDescr))
			{
				UITools.m_Stats.Add(_Type, statsTypeDescr = new UITools.StatsTypeDescr());
			}
			statsTypeDescr.Count++;
		}
	}

	public static void LogMeshVertices(Type _Type, int _Vertices)
	{
		if (UITools.m_Stats != null)
		{
			UITools.StatsTypeDescr statsTypeDescr = null;
			if (!UITools.m_Stats.TryGetValue(_Type, out statsTypeDescr))
			{
				UITools.m_Stats.Add(_Type, statsTypeDescr = new UITools.StatsTypeDescr());
			}
			statsTypeDescr.Vertices += _Vertices;
		}
	}

	public static void PrintStats()
	{
		if (UITools.m_Stats == null)
		{
			return;
		}
		// Reports through the error log channel, one line per type followed by the totals.
		Print.LogError("-------- UI Stats --------");
		int nodeCount = 0;
		int vertexCount = 0;
		foreach (KeyValuePair<Type, UITools.StatsTypeDescr> keyValuePair in UITools.m_Stats)
		{
			Print.LogError(string.Format("{0}: {1} ({2} vertices)", keyValuePair.Key.Name, keyValuePair.Value.Count, keyValuePair.Value.Vertices));
			nodeCount += keyValuePair.Value.Count;
			vertexCount += keyValuePair.Value.Vertices;
		}
		Print.LogError("Total vertices: " + vertexCount);
		Print.LogError("Total nodes: " + nodeCount);
	}

	public static void DisableStats()
	{
		UITools.m_Stats = null;
	}

	private static Dictionary<Type, UITools.StatsTypeDescr> m_Stats = null;

	public enum NodeScaleMode
	{
		None,
		Fit,
		Fill,
		Stretch
	}

	private class StatsTypeDescr
	{
		public int Count;

		public int Vertices;
	}
}
