// Replacement for the iTween tweening library: the tweens the scripts call (ValueTo, MoveTo,
// RotateTo, RotateAdd, ScaleTo, ScaleFrom, Stop, StopByName, Init, Hash). Each tween lives in an
// iTween component on the target and moves it over the frames of the engine's loop, calling the
// "onupdate"/"oncomplete" methods by name through SendMessage as iTween does.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only six ease names exist in this stub, unlike iTween, which has many more (spring, bounce
	/// and others); ParseEase throws on any other name because Enum.Parse does.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInQuint,
		easeOutExpo
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	private enum Kind
	{
		Value,
		Move,
		Rotate,
		RotateAdd,
		Scale
	}

	private class Tween
	{
		public Kind Kind;
		public string Name;
		public float Time;
		public float Delay;
		public EaseType Ease;
		public LoopType Loop;
		public bool IsLocal;
		public object From;
		public object To;
		public bool Started;
		public float Elapsed;
		public bool Reverse;
		public string OnUpdate;
		public GameObject OnUpdateTarget;
		public string OnComplete;
		public GameObject OnCompleteTarget;
		public object OnCompleteParams;
		public Hashtable Args;
	}

	private const float DEFAULT_TIME = 1f;
	private const EaseType DEFAULT_EASE = EaseType.easeOutExpo;

	private readonly List<Tween> m_Tweens = new List<Tween>();

	#region Public API
	public static Hashtable Hash(params object[] _Args)
	{
		var hash = new Hashtable(_Args.Length / 2);
		// An odd trailing argument is silently dropped in this stub, unlike iTween's Hash, which
		// logs an error and returns null for an odd argument count.
		for (int i = 0; i + 1 < _Args.Length; i += 2)
			hash[_Args[i]] = _Args[i + 1];
		return hash;
	}

	public static void Init(GameObject _Target)
	{
		// Makes sure the target carries its tween component before the first tween starts.
		GetHost(_Target);
	}

	public static void ValueTo(GameObject _Target, Hashtable _Args)
	{
		Launch(_Target, Kind.Value, _Args);
	}

	public static void MoveTo(GameObject _Target, Hashtable _Args)
	{
		Launch(_Target, Kind.Move, _Args);
	}

	public static void RotateTo(GameObject _Target, Hashtable _Args)
	{
		Launch(_Target, Kind.Rotate, _Args);
	}

	public static void RotateAdd(GameObject _Target, Hashtable _Args)
	{
		Launch(_Target, Kind.RotateAdd, _Args);
	}

	public static void ScaleTo(GameObject _Target, Hashtable _Args)
	{
		Launch(_Target, Kind.Scale, _Args);
	}

	/// <summary>
	/// Puts the target at the given scale at once and tweens it back to the scale it had.
	/// </summary>
	public static void ScaleFrom(GameObject _Target, Hashtable _Args)
	{
		var args = new Hashtable(_Args);
		Vector3 original = _Target.transform.localScale;
		_Target.transform.localScale = TargetVector(args, "scale", original);
		args["scale"] = original;
		args.Remove("x");
		args.Remove("y");
		args.Remove("z");
		Launch(_Target, Kind.Scale, args);
	}

	public static void Stop(GameObject _Target)
	{
		if (_Target == null)
			return;
		var host = _Target.GetComponent<iTween>();
		if (host != null)
			host.m_Tweens.Clear();
	}

	public static void StopByName(GameObject _Target, string _Name)
	{
		if (_Target == null)
			return;
		var host = _Target.GetComponent<iTween>();
		if (host != null)
			host.m_Tweens.RemoveAll(_Tween => _Tween.Name == _Name);
	}
	#endregion

	private static iTween GetHost(GameObject _Target)
	{
		var host = _Target.GetComponent<iTween>();
		return host != null ? host : _Target.AddComponent<iTween>();
	}

	private static void Launch(GameObject _Target, Kind _Kind, Hashtable _Args)
	{
		if (_Target == null)
			return;
		var tween = new Tween
		{
			Kind = _Kind,
			Args = _Args,
			Name = _Args["name"] as string,
			Time = _Args.ContainsKey("time") ? ToFloat(_Args["time"]) : DEFAULT_TIME,
			Delay = _Args.ContainsKey("delay") ? ToFloat(_Args["delay"]) : 0f,
			Ease = _Args.ContainsKey("easetype") ? ParseEase(_Args["easetype"]) : DEFAULT_EASE,
			Loop = _Args.ContainsKey("looptype") ? ParseLoop(_Args["looptype"]) : LoopType.none,
			IsLocal = _Args.ContainsKey("islocal") && (bool)_Args["islocal"],
			OnUpdate = _Args["onupdate"] as string,
			OnUpdateTarget = (_Args["onupdatetarget"] as GameObject) ?? _Target,
			OnComplete = _Args["oncomplete"] as string,
			OnCompleteTarget = (_Args["oncompletetarget"] as GameObject) ?? _Target,
			OnCompleteParams = _Args["oncompleteparams"]
		};
		if (_Kind == Kind.Value)
		{
			tween.From = _Args["from"];
			tween.To = _Args["to"];
		}
		// In this stub the new tween is added beside any tween already running on the target, so
		// two tweens of one kind both write the transform each frame; iTween instead checks for a
		// running tween of the same type and method on the object and disposes one of the two.
		GetHost(_Target).m_Tweens.Add(tween);
	}

	private void Update()
	{
		if (m_Tweens.Count == 0)
			return;
		foreach (var tween in m_Tweens.ToArray())
		{
			if (!m_Tweens.Contains(tween))
				continue;
			Step(tween, UnityEngine.Time.deltaTime);
		}
	}

	private void Step(Tween _Tween, float _DeltaTime)
	{
		if (_Tween.Delay > 0f)
		{
			_Tween.Delay -= _DeltaTime;
			if (_Tween.Delay > 0f)
				return;
			_DeltaTime = -_Tween.Delay;
		}
		if (!_Tween.Started)
			Begin(_Tween);

		_Tween.Elapsed += _DeltaTime;
		float percent = _Tween.Time <= 0f ? 1f : Mathf.Clamp01(_Tween.Elapsed / _Tween.Time);
		Apply(_Tween, Ease(_Tween.Ease, _Tween.Reverse ? 1f - percent : percent));
		if (percent < 1f)
			return;

		switch (_Tween.Loop)
		{
			case LoopType.none:
				m_Tweens.Remove(_Tween);
				break;
			case LoopType.loop:
				_Tween.Elapsed = 0f;
				break;
			case LoopType.pingPong:
				_Tween.Elapsed = 0f;
				_Tween.Reverse = !_Tween.Reverse;
				break;
		}
		if (!string.IsNullOrEmpty(_Tween.OnComplete) && _Tween.OnCompleteTarget != null)
			_Tween.OnCompleteTarget.SendMessage(_Tween.OnComplete, _Tween.OnCompleteParams, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Reads the start values when the tween starts (after its delay), as iTween does.
	/// </summary>
	private void Begin(Tween _Tween)
	{
		_Tween.Started = true;
		Transform t = transform;
		switch (_Tween.Kind)
		{
			case Kind.Move:
				Vector3 position = _Tween.IsLocal ? t.localPosition : t.position;
				_Tween.From = position;
				_Tween.To = TargetVector(_Tween.Args, "position", position);
				break;
			case Kind.Rotate:
				Vector3 euler = _Tween.IsLocal ? t.localEulerAngles : t.eulerAngles;
				Vector3 target = TargetVector(_Tween.Args, "rotation", euler);
				// Turns the shortest way, as iTween does.
				_Tween.From = new Vector3(euler.x, euler.y, euler.z);
				_Tween.To = new Vector3(euler.x + Mathf.DeltaAngle(euler.x, target.x), euler.y + Mathf.DeltaAngle(euler.y, target.y), euler.z + Mathf.DeltaAngle(euler.z, target.z));
				break;
			case Kind.RotateAdd:
				// In this stub any "space" argument is ignored and local angles are always used,
				// unlike iTween's RotateAdd, which takes a space argument that defaults to Self.
				Vector3 start = t.localEulerAngles;
				_Tween.From = start;
				_Tween.To = start + TargetVector(_Tween.Args, "amount", Vector3.zero);
				break;
			case Kind.Scale:
				Vector3 scale = t.localScale;
				_Tween.From = scale;
				_Tween.To = TargetVector(_Tween.Args, "scale", scale);
				break;
		}
	}

	private void Apply(Tween _Tween, float _Phase)
	{
		Transform t = transform;
		switch (_Tween.Kind)
		{
			case Kind.Value:
				object value = Interpolate(_Tween.From, _Tween.To, _Phase);
				if (!string.IsNullOrEmpty(_Tween.OnUpdate) && _Tween.OnUpdateTarget != null)
					_Tween.OnUpdateTarget.SendMessage(_Tween.OnUpdate, value, SendMessageOptions.DontRequireReceiver);
				return;
			case Kind.Move:
				Vector3 position = Vector3.LerpUnclamped((Vector3)_Tween.From, (Vector3)_Tween.To, _Phase);
				if (_Tween.IsLocal) t.localPosition = position; else t.position = position;
				break;
			case Kind.Rotate:
				Vector3 euler = Vector3.LerpUnclamped((Vector3)_Tween.From, (Vector3)_Tween.To, _Phase);
				if (_Tween.IsLocal) t.localEulerAngles = euler; else t.eulerAngles = euler;
				break;
			case Kind.RotateAdd:
				t.localEulerAngles = Vector3.LerpUnclamped((Vector3)_Tween.From, (Vector3)_Tween.To, _Phase);
				break;
			case Kind.Scale:
				t.localScale = Vector3.LerpUnclamped((Vector3)_Tween.From, (Vector3)_Tween.To, _Phase);
				break;
		}
		if (!string.IsNullOrEmpty(_Tween.OnUpdate) && _Tween.OnUpdateTarget != null)
			_Tween.OnUpdateTarget.SendMessage(_Tween.OnUpdate, _Tween.Args["onupdateparams"], SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// A vector target from the named key, else from "x"/"y"/"z" over the current value.
	/// </summary>
	private static Vector3 TargetVector(Hashtable _Args, string _Key, Vector3 _Current)
	{
		if (_Args.ContainsKey(_Key) && _Args[_Key] is Vector3)
			return (Vector3)_Args[_Key];
		if (_Args.ContainsKey(_Key) && _Args[_Key] is Vector2)
			return new Vector3(((Vector2)_Args[_Key]).x, ((Vector2)_Args[_Key]).y, _Current.z);
		Vector3 result = _Current;
		if (_Args.ContainsKey("x")) result.x = ToFloat(_Args["x"]);
		if (_Args.ContainsKey("y")) result.y = ToFloat(_Args["y"]);
		if (_Args.ContainsKey("z")) result.z = ToFloat(_Args["z"]);
		return result;
	}

	private static object Interpolate(object _From, object _To, float _Phase)
	{
		if (_From is Vector3 && _To is Vector3)
			return Vector3.LerpUnclamped((Vector3)_From, (Vector3)_To, _Phase);
		if (_From is Vector2 && _To is Vector2)
			return Vector2.LerpUnclamped((Vector2)_From, (Vector2)_To, _Phase);
		if (_From is Color && _To is Color)
			return Color.LerpUnclamped((Color)_From, (Color)_To, _Phase);
		if (_From is Rect && _To is Rect)
		{
			Rect a = (Rect)_From, b = (Rect)_To;
			return new Rect(Mathf.LerpUnclamped(a.x, b.x, _Phase), Mathf.LerpUnclamped(a.y, b.y, _Phase),
				Mathf.LerpUnclamped(a.width, b.width, _Phase), Mathf.LerpUnclamped(a.height, b.height, _Phase));
		}
		return Mathf.LerpUnclamped(ToFloat(_From), ToFloat(_To), _Phase);
	}

	private static float ToFloat(object _Value)
	{
		return Convert.ToSingle(_Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	private static EaseType ParseEase(object _Value)
	{
		return _Value is EaseType ? (EaseType)_Value : (EaseType)Enum.Parse(typeof(EaseType), _Value.ToString(), true);
	}

	private static LoopType ParseLoop(object _Value)
	{
		return _Value is LoopType ? (LoopType)_Value : (LoopType)Enum.Parse(typeof(LoopType), _Value.ToString(), true);
	}

	private static float Ease(EaseType _Ease, float _T)
	{
		switch (_Ease)
		{
			case EaseType.easeInQuad: return _T * _T;
			case EaseType.easeOutQuad: return -_T * (_T - 2f);
			case EaseType.easeInOutQuad: return _T < 0.5f ? 2f * _T * _T : -1f + (4f - 2f * _T) * _T;
			case EaseType.easeInQuint: return _T * _T * _T * _T * _T;
			case EaseType.easeOutExpo: return _T >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * _T);
			default: return _T;
		}
	}
}
