/// <summary>
/// A splash that does nothing: its factory logs, then synchronously passes a new instance to the
/// success callback if given, progress and cancel values are discarded, and Destroy just invokes
/// any finished callback.
/// </summary>
public class UISplashNullable : IUISplash
{
	public class LoaderFactory : IUISplashFactory
	{
		public void Instantiate(string _Text, System.Action<IUISplash> _Success)
		{
			Print.Log("UISplashNullable::Instantiate");
			if (_Success != null)
				_Success(new UISplashNullable());
		}
	}

	public static readonly LoaderFactory Factory = new LoaderFactory();

	public UISplashNullable()
	{}

	public float Progress
	{set{}}

	public System.Action OnCancel
	{set{}}

	public void Destroy(System.Action _Finished = null)
	{
		if (_Finished != null)
			_Finished();
	}
}
