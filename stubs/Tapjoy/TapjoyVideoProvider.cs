// Stand-in for the Tapjoy rewarded-video provider: no video service is here, so no video is ever
// available and every request fails.
using System;
using System.Collections.Generic;

public class TapjoyVideoProvider : VideoProvider
{
	public static bool IsSupport
	{
		get { return TapjoyWrapper.instance.IsInitialized; }
	}

	public override string ProviderId
	{
		get { return "tapjoy"; }
	}

	public override bool VideoAvailable
	{
		get { return false; }
	}

	public override void RequestVideo(Dictionary<string, string> _Params, Action _OnSuccess, Action _OnFail)
	{
		RequestVideo(_OnSuccess, _OnFail);
		OnFailRequest_EventHandler();
	}
}
