// Stand-in for the game's wrapper over the Tapjoy SDK (offerwall). There is no offerwall service:
// the wrapper keeps the SDK key and user it is given, never reports itself initialized, and
// answers every offerwall request as failed.
using System;

public class TapjoyWrapper
{
	private static TapjoyWrapper m_Instance;

	public static TapjoyWrapper instance
	{
		get { return m_Instance ?? (m_Instance = new TapjoyWrapper()); }
	}

	public string SdkKey { get; private set; }

	public string UserID { get; private set; }

	public bool IsInitialized { get; private set; }

	public bool IsOfferwallReady { get; private set; }

	public void Init(string _SdkKey)
	{
		SdkKey = _SdkKey;
	}

	public void SetUserID(string _UserID)
	{
		UserID = _UserID;
	}

	public void RequestOfferwall(Action _Success, Action _Fail)
	{
		if (_Fail != null) _Fail();
	}

	public void ShowOfferwall(Action _OnStart, Action _OnClose)
	{
		if (_OnClose != null) _OnClose();
	}

	public void FailOfferwallRequestIfInProcess()
	{
	}
}
