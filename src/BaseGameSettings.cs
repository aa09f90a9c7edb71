/*
 * Picks shadow quality and shader level for the device, and stores the choice in player prefs
 * under keys tied to the device identifier and app version. Init reads the stored values. If
 * either is unknown, it runs a frame-time benchmark as coroutines on the scene table, then writes
 * the result back through the setters, which persist and apply it. Each benchmark pass sets the
 * shader level, runs subclass test actions for five seconds, and records a trimmed mean frame
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseGameSettings
{
	/// <summary>
	/// Value holds the trimmed mean frame time in seconds and Raw holds the plain mean; Proportion
	/// is not set in this class.
	/// </summary>
	public class BenchmarkResult
	{
			public float Proportion;
			public float Value;
			public float Raw;
			public ShadowLevelType ShadowType;
			public ShaderLevelType	ShaderLevel;

			public BenchmarkResult(ShadowLevelType _ShadowType, ShaderLevelType _ShaderLevel) {
				ShadowType			= _ShadowType;
				ShaderLevel			= _ShaderLevel;
			}
			public BenchmarkResult() {
				ShadowType			= ShadowLevelType.UNKNOWN;
				ShaderLevel			= ShaderLevelType.UNKNOWN;
			}

			public bool			IsValid { get { return ShadowType != ShadowLevelType.UNKNOWN && ShaderLevel != ShaderLevelType.UNKNOWN; } }
			public override string ToString() {
				return string.Format("[BenchmarkResult: IsValid={0}, ShadowType = {1}, ShadowLevel = {2}, Value = {3}, Raw = {4}, Propportion = {5}]", IsValid, ShadowType, ShadowType, Value, Raw, Proportion);
			}
	}

	#region Protected fileds
	protected abstract object				DoTestActions(SceneTable _SceneTable, BenchmarkResult _Result);
	protected abstract void					MiddleTestActions(SceneTable _SceneTable);
	protected abstract void					DoPostTest(SceneTable _SceneTable, object _Data);

	private static string					SHADOW_TYPE_KEY {
		get { return "SHADOW_TYPE_"+SystemInfo.deviceUniqueIdentifier+"_"+AppConfig.VERSION; }
	}
	private static string					SHADER_LEVEL_KEY {
		get { return "SHADER_LEVEL_"+SystemInfo.deviceUniqueIdentifier+"_"+AppConfig.VERSION; }
	}

	protected ShadowLevelType				ShadowType {
		get {
			if(m_ShadowType == null) {
				try {
					// Devices without shadow support always get NO_SHADOW; a stored string that
					// fails to parse falls back to UNKNOWN.
					m_ShadowType = ShadowSystem.IsSupport
							? (ShadowLevelType)Enum.Parse(typeof(ShadowLevelType),
														  PlayerPrefsController.GetString(SHADOW_TYPE_KEY,
																						  ShadowLevelType.UNKNOWN.ToString()), true
							)
							: ShadowLevelType.NO_SHADOW;
				} catch(Exception) {
					m_ShadowType = ShadowLevelType.UNKNOWN;
				}
			}
			return (ShadowLevelType)m_ShadowType;
		}
		set {
			m_ShadowType		= value;
			PlayerPrefsController.SetString(SHADOW_TYPE_KEY, m_ShadowType.Value.ToString());
			ShadowSystem.ShadowType	= (ShadowLevelType)m_ShadowType;
			Print.Log("ShadowType: "+m_ShadowType.Value);
		}
	}
	protected ShaderLevelType				ShaderLevel {
		get {
			if(m_ShaderLevel == null) {
				m_ShaderLevel = (ShaderLevelType)PlayerPrefsController.GetInt(SHADER_LEVEL_KEY, Int32.MaxValue);
			}
			return (ShaderLevelType)m_ShaderLevel;
		}
		set {
			m_ShaderLevel		= value;
			PlayerPrefsController.SetInt(SHADER_LEVEL_KEY, (int)m_ShaderLevel.Value);
			GraphicSettings.ShaderLevel	= (ShaderLevelType)m_ShaderLevel;
			Print.Log("ShaderLevel: "+m_ShaderLevel.Value);
		}
	}

	/// <summary>
	/// Each key is a fraction of the way from the worst frame time toward the best.
	/// BeginBenchmarkRoutine checks the entries against the 0.02 s frame-time limit and takes the
	/// first whose interpolated time fits.
	/// </summary>
	protected virtual Dictionary<float, BenchmarkResult> DistributionCoeff {
		get {
			var result			= new Dictionary<float, BenchmarkResult>();
			if(AppConfig.IS_HD) {
				result.Add(0.75f,	new BenchmarkResult(ShadowLevelType.SOFT_SHADOWS_4, ShaderLevelType.HIGH));
				result.Add(0.65f,	new BenchmarkResult(ShadowLevelType.HARD_SHADOWS, ShaderLevelType.HIGH));
			} else {
				result.Add(0.60f,	new BenchmarkResult(ShadowLevelType.SOFT_SHADOWS_4, ShaderLevelType.HIGH));
				result.Add(0.35f,	new BenchmarkResult(ShadowLevelType.HARD_SHADOWS, ShaderLevelType.HIGH));
			}
			return result;
		}
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Benchmarks only when a stored setting is missing; the setters then persist and apply
	/// whatever result was chosen.
	/// </summary>
	public IEnumerator			Init(SceneTable _SceneTable) {
		m_BenchmarkResult		= new BenchmarkResult(ShadowType, ShaderLevel);
		if(!m_BenchmarkResult.IsValid) {
			yield return _SceneTable.StartCoroutine(BeginBenchmarkRoutine(_SceneTable));
		}
		ShadowType				= m_BenchmarkResult.ShadowType;
		ShaderLevel				= m_BenchmarkResult.ShaderLevel;
	}
	#endregion

	#region Private methods
	/// <summary>
	/// 0.02 s per frame is the acceptance limit. If the stored shadow type is unknown, it first
	/// tries the best settings, then no shadows. If no shadows still exceeds the limit, shaders
	/// drop to LOW. Otherwise it interpolates, e.g. worst 0.01, best 0.025: key 0.75 gives 0.02125
	/// and is rejected, 0.65 gives 0.01975 and is taken. If the shadow type is known, only the
	/// shader level was missing.
	/// </summary>
	IEnumerator					BeginBenchmarkRoutine(SceneTable _SceneTable) {
		UIBlurredLoader.Text	= Language.Get("TEST_GRAPHICS", false);
		var edge				= 0.02f;
		if(m_BenchmarkResult.ShadowType == ShadowLevelType.UNKNOWN) {
			var best			= new BenchmarkResult(ShadowLevelType.SOFT_SHADOWS_8, ShaderLevelType.HIGH);
			yield return _SceneTable.StartCoroutine(BenchmarkProcess(_SceneTable, best));
			if(best.Value < edge) {
				m_BenchmarkResult = best;
				yield break;
			}
			var worst		= new BenchmarkResult(ShadowLevelType.NO_SHADOW, ShaderLevelType.HIGH);
			yield return _SceneTable.StartCoroutine(BenchmarkProcess(_SceneTable, worst));
			if(worst.Value > edge) {
				m_BenchmarkResult	= new BenchmarkResult(ShadowLevelType.NO_SHADOW, ShaderLevelType.LOW);
				yield break;
			}
			var distributionCoeff	= DistributionCoeff;
			var delta				= best.Value - worst.Value;
			foreach(var pair in distributionCoeff) {
				var coeff			= worst.Value + delta * pair.Key;
				if(coeff < edge) {
					m_BenchmarkResult = pair.Value;
					yield break;
				}
			}
			m_BenchmarkResult		= worst;
		} else if(m_BenchmarkResult.ShadowType == ShadowLevelType.NO_SHADOW) {
			//Check is it possible to turn on shader for this device
			var worst		= new BenchmarkResult(ShadowLevelType.NO_SHADOW, ShaderLevelType.HIGH);
			yield return _SceneTable.StartCoroutine(BenchmarkProcess(_SceneTable, worst));
			if(worst.Value > edge) {
				m_BenchmarkResult	= new BenchmarkResult(ShadowLevelType.NO_SHADOW, ShaderLevelType.LOW);
				yield break;
			}
			m_BenchmarkResult = worst;
		} else {
			m_BenchmarkResult.ShaderLevel	= ShaderLevelType.HIGH;
		}
	}

	/// <summary>
	/// Expects values sorted in ascending order and drops the slowest 5% before averaging. For
	/// example, 100 frames gives skip 5, so the mean covers the 95 fastest frames.
	/// </summary>
	float						GetMiddle(List<float> _Values) {
		if(_Values.Count == 0) {
			return 0;
		}
		var result			= 0f;
		foreach(var value in _Values) {
			result			+= value;
		}
		var skip			= Mathf.RoundToInt(_Values.Count * 0.05f);
		for(int i = _Values.Count - skip; i < _Values.Count; ++ i) {
			result			-= _Values[i];
		}
		return result / (_Values.Count - skip);
	}

	/// <summary>
	/// DoTestActions prepares the scene, and its return value is handed to DoPostTest at the end.
	/// MiddleTestActions runs once after half the run, at 2.5 s.
	/// </summary>
	protected virtual IEnumerator BenchmarkProcess(SceneTable _SceneTable, BenchmarkResult _Result) {
		var benchmarkLength	= 5f;
		var middlePrcessed	= false;
		GraphicSettings.ShaderLevel	= _Result.ShaderLevel;

		var actionData		= DoTestActions(_SceneTable, _Result);

		var startTime		= Time.realtimeSinceStartup;
		var prevTime		= Time.realtimeSinceStartup;
		var totalFrameTime	= 0f;
		var values			= new List<float>((int)(benchmarkLength * 60));
		while(true) {
			yield return null;
			var elapsedTime = Time.realtimeSinceStartup - startTime;
			var frameTime	= Time.realtimeSinceStartup - prevTime;
			//Keeps values sorted by inserting new ones in place
			if(values.Count == 0 || frameTime < values[0]) {
				values.Insert(0, frameTime);
			} else if(frameTime > values[values.Count - 1]) {
				values.Add(frameTime);
			} else {
				for(int i = 0; i < values.Count; ++ i) {
					if(frameTime < values[i]) {
						values.Insert(i, frameTime);
						break;
					}
				}
			}
			totalFrameTime	+= frameTime;
			if(elapsedTime > 0.5f * benchmarkLength && !middlePrcessed) {
				MiddleTestActions(_SceneTable);
				middlePrcessed = true;
			}
			prevTime		= Time.realtimeSinceStartup;
			if(elapsedTime > benchmarkLength) {
				_Result.Raw		= totalFrameTime / values.Count;
				_Result.Value	= GetMiddle(values);
				DoPostTest(_SceneTable, actionData);
				yield break;
			}
		}
	}
	#endregion

	#region Private methods
	ShadowLevelType?			m_ShadowType;
	ShaderLevelType?			m_ShaderLevel;
	BenchmarkResult				m_BenchmarkResult;
#endregion
}
