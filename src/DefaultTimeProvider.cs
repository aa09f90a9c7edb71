using System.Collections;
using UnityEngine;

/// <summary>
/// The engine's own clock, for whatever runs on game time (tables, state graphs).
/// </summary>
public class DefaultTimeProvider : ITimeProvider
{
	public static readonly DefaultTimeProvider Instance = new DefaultTimeProvider();

	public float DeltaTime
	{
		get { return UnityEngine.Time.deltaTime; }
	}

	public float Time
	{
		get { return UnityEngine.Time.time; }
	}

	public IEnumerator WaitForNewFrame()
	{
		yield return null;
	}

	public IEnumerator WaitForSeconds(float _Duration)
	{
		yield return new UnityEngine.WaitForSeconds(_Duration);
	}
}
