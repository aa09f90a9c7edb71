/// <summary>
/// Groups of the build targets the project settings name.
/// </summary>
public static class ExtensionPlatform
{
	public static bool IsiOS(this Project.Platform _Platform)
	{
		return _Platform == Project.Platform.iPhone || _Platform == Project.Platform.iPad || _Platform == Project.Platform.iPhoneAndiPad;
	}

	public static bool IsMobile(this Project.Platform _Platform)
	{
		return IsiOS(_Platform) || _Platform == Project.Platform.Android;
	}
}
