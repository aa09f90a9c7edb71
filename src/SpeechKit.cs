/// <summary>
/// The device's speech recognition service; each platform's kit (AndroidSpeechKit) makes the
/// calls, and with no kit for this platform they do nothing.
/// </summary>
public abstract class SpeechKit
{
	/// <summary>
	/// The platform's kit, set by SpeechManager; null where there is none.
	/// </summary>
	public static SpeechKit Instance { get; set; }

	public static void start()
	{
		if (Instance != null)
			Instance.startInstance();
	}

	public static void stop()
	{
		if (Instance != null)
			Instance.stopInstance();
	}

	public static void cancel()
	{
		if (Instance != null)
			Instance.cancelInstance();
	}

	public static void requestPermission()
	{
		if (Instance != null)
			Instance.requestPermissionInstance();
	}

	protected abstract void startInstance();
	protected abstract void stopInstance();
	protected abstract void cancelInstance();
	protected abstract void requestPermissionInstance();
}
