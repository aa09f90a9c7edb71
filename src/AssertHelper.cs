using System.Diagnostics;

/// <summary>
/// Checks that only run in the editor: the calls are compiled in when UNITY_EDITOR is defined and
/// left out of a player build.
/// </summary>
public static class AssertHelper
{
	[Conditional("UNITY_EDITOR")]
	public static void AssertEditor(bool _Condition, string _Message)
	{
		if (!_Condition)
			UnityEngine.Debug.LogError(_Message);
	}
}
