using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Applies a UI animation clip at a time to one node: each curve sets the member its component
/// marks with [AnimationProperty(name)] (or a transform's local position, scale or rotation), and
/// each event passed since the previous sample is sent to the node's object as a message.
/// A curve names its component type and "Name" or "Name.part" (x, y, z, w, width, height, r, g,
/// b, a).
/// </summary>
public static class AnimatorUtillity
{
	private class Member
	{
		public PropertyInfo Property;
		public FieldInfo Field;

		public Type ValueType
		{
			get { return Property != null ? Property.PropertyType : Field.FieldType; }
		}

		public object Get(object _Target)
		{
			return Property != null ? Property.GetValue(_Target, null) : Field.GetValue(_Target);
		}

		public void Set(object _Target, object _Value)
		{
			if (Property != null)
			{
				Property.SetValue(_Target, _Value, null);
			}
			else
			{
				Field.SetValue(_Target, _Value);
			}
		}
	}

	private static readonly Dictionary<KeyValuePair<Type, string>, Member> m_Members = new Dictionary<KeyValuePair<Type, string>, Member>();

	/// <summary>
	/// Events fire when prev &lt; time &lt;= _Time; with no previous time (a seek) none fire.
	/// </summary>
	public static void Sample(UIAnimator.NodeAnimationBinding _Binding, float _Time, float? _PrevTime)
	{
		Transform transform = _Binding.Transform;
		if (transform == null)
		{
			return;
		}

		if (_Binding.Curves != null)
		{
			foreach (AnimationCurveInfo curve in _Binding.Curves)
			{
				if (curve.Curve != null)
				{
					Apply(transform, curve.Type, curve.PropertyName, curve.Curve.Evaluate(_Time));
				}
			}
		}

		if (_Binding.Events != null && _PrevTime.HasValue)
		{
			foreach (AnimationEventInfo animationEvent in _Binding.Events)
			{
				if (animationEvent.Time > _PrevTime.Value && animationEvent.Time <= _Time)
				{
					if (animationEvent.Parameter != null)
					{
						transform.gameObject.SendMessage(animationEvent.Method, animationEvent.Parameter, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						transform.gameObject.SendMessage(animationEvent.Method, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}

	private static void Apply(Transform _Transform, string _Type, string _Property, float _Value)
	{
		string name = _Property;
		string part = null;
		int dot = _Property.IndexOf('.');
		if (dot >= 0)
		{
			name = _Property.Substring(0, dot);
			part = _Property.Substring(dot + 1);
		}

		if (_Type == "Transform" || _Type == "UnityEngine.Transform")
		{
			ApplyTransform(_Transform, name, part, _Value);
			return;
		}

		foreach (Component component in _Transform.GetComponents<Component>())
		{
			if (component == null || !IsOfType(component.GetType(), _Type))
			{
				continue;
			}

			Member member = FindMember(component.GetType(), name);
			if (member != null)
			{
				member.Set(component, Combine(member.Get(component), part, _Value, member.ValueType));
			}
			return;
		}
	}

	private static void ApplyTransform(Transform _Transform, string _Name, string _Part, float _Value)
	{
		string name = _Name.TrimStart('m', '_').ToLowerInvariant();
		if (name.Contains("position"))
		{
			_Transform.localPosition = (Vector3)Combine(_Transform.localPosition, _Part, _Value, typeof(Vector3));
		}
		else if (name.Contains("scale"))
		{
			_Transform.localScale = (Vector3)Combine(_Transform.localScale, _Part, _Value, typeof(Vector3));
		}
		else if (name.Contains("euler") || name.Contains("rotation"))
		{
			_Transform.localEulerAngles = (Vector3)Combine(_Transform.localEulerAngles, _Part, _Value, typeof(Vector3));
		}
	}

	private static bool IsOfType(Type _Type, string _Name)
	{
		for (Type type = _Type; type != null; type = type.BaseType)
		{
			if (type.Name == _Name || type.FullName == _Name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The member marked with the animation name; a marked field whose name has a public property
	/// of the same name is set through that property, so the node updates itself.
	/// </summary>
	private static Member FindMember(Type _Type, string _Name)
	{
		KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(_Type, _Name);
		Member member;
		if (m_Members.TryGetValue(key, out member))
		{
			return member;
		}

		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type type = _Type; type != null && member == null; type = type.BaseType)
		{
			foreach (PropertyInfo property in type.GetProperties(flags))
			{
				if (HasName(property, _Name) && property.CanWrite)
				{
					member = new Member { Property = property };
					break;
				}
			}
			if (member != null)
			{
				break;
			}
			foreach (FieldInfo field in type.GetFields(flags))
			{
				if (HasName(field, _Name))
				{
					PropertyInfo property = _Type.GetProperty(_Name, BindingFlags.Instance | BindingFlags.Public);
					member = property != null && property.CanWrite && property.PropertyType == field.FieldType ? new Member { Property = property } : new Member { Field = field };
					break;
				}
			}
		}

		m_Members[key] = member;
		return member;
	}

	private static bool HasName(MemberInfo _Member, string _Name)
	{
		foreach (AnimationPropertyAttribute attribute in _Member.GetCustomAttributes(typeof(AnimationPropertyAttribute), true))
		{
			if (attribute.Name == _Name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The value with the named part replaced (or the whole value for a plain number).
	/// </summary>
	private static object Combine(object _Current, string _Part, float _Value, Type _Type)
	{
		if (_Type == typeof(float))
		{
			return _Value;
		}
		if (_Type == typeof(int))
		{
			return Mathf.RoundToInt(_Value);
		}
		if (_Type == typeof(bool))
		{
			return _Value > 0.5f;
		}
		if (_Type == typeof(Vector2))
		{
			Vector2 v = (Vector2)_Current;
			if (_Part == "x") v.x = _Value; else if (_Part == "y") v.y = _Value;
			return v;
		}
		if (_Type == typeof(Vector3))
		{
			Vector3 v = (Vector3)_Current;
			if (_Part == "x") v.x = _Value; else if (_Part == "y") v.y = _Value; else if (_Part == "z") v.z = _Value;
			return v;
		}
		if (_Type == typeof(Vector4))
		{
			Vector4 v = (Vector4)_Current;
			if (_Part == "x") v.x = _Value; else if (_Part == "y") v.y = _Value; else if (_Part == "z") v.z = _Value; else if (_Part == "w") v.w = _Value;
			return v;
		}
		if (_Type == typeof(Color))
		{
			Color c = (Color)_Current;
			if (_Part == "r") c.r = _Value; else if (_Part == "g") c.g = _Value; else if (_Part == "b") c.b = _Value; else if (_Part == "a") c.a = _Value;
			return c;
		}
		if (_Type == typeof(Rect))
		{
			Rect r = (Rect)_Current;
			if (_Part == "x") r.x = _Value; else if (_Part == "y") r.y = _Value; else if (_Part == "width") r.width = _Value; else if (_Part == "height") r.height = _Value;
			return r;
		}
		return _Current;
	}
}
