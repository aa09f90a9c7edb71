public static class ExtensionScaleFactor
{
	/// <summary>
	/// Screen pixels per UI unit the factor stands for: 0.5, 1 or 2.
	/// </summary>
	public static float ToValue(this UIScaleFactor _Factor)
	{
		switch (_Factor)
		{
			case UIScaleFactor.isHX:
				return 0.5f;
			case UIScaleFactor.is2X:
				return 2f;
			default:
				return 1f;
		}
	}
}
