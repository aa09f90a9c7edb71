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

	/// <summary>
	/// The build target of a platform (the bundles' folders are named after it).
	/// </summary>
	public static Project.Target ToTarget(this Project.Platform _Platform)
	{
		switch (_Platform)
		{
			case Project.Platform.iPhone:
			case Project.Platform.iPad:
			case Project.Platform.iPhoneAndiPad:
				return Project.Target.iOS;
			case Project.Platform.Android:
				return Project.Target.Android;
			case Project.Platform.WindowsStore:
			case Project.Platform.Windows10:
				return Project.Target.WSA;
			case Project.Platform.Windows:
				return Project.Target.Windows;
			case Project.Platform.OSX:
				return Project.Target.OSX;
			case Project.Platform.PSVita:
				return Project.Target.PSVita;
			case Project.Platform.WebGL:
				return Project.Target.WebGL;
			default:
				return Project.Target.Unknown;
		}
	}
}
