using System;

/// <summary>
/// Calls on callbacks that may be unset.
/// </summary>
public static class ExtensionAction
{
	/// <summary>
	/// Runs the callback when there is one.
	/// </summary>
	public static void SafeInvoke(this Action _Action)
	{
		if (_Action != null)
			_Action();
	}
}
