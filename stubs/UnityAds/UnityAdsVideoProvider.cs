// Stand-in for the Unity Ads rewarded-video provider: no ads service is here, so it keeps the game
// id and user it is given, never has a video available and fails every request.
using System;
using System.Collections.Generic;

public class UnityAdsVideoProvider : VideoProvider
{
	public event Action VideoCompleted;

	public event Action VideoAborted;

	public static bool IsSupport
	{
		get { return !string.IsNullOrEmpty(AppConfig.UNITY_ADS_GAME_ID); }
	}

	public string GameID { get; private set; }

	public string UserID { get; private set; }

	public override string ProviderId
	{
		get { return "unity_ads"; }
	}

	public override bool VideoAvailable
	{
		get { return false; }
	}

	public void Init(string _GameID, string _UserID)
	{
		GameID = _GameID;
		UserID = _UserID;
	}

	public override void RequestVideo(Dictionary<string, string> _Params, Action _OnSuccess, Action _OnFail)
	{
		RequestVideo(_OnSuccess, _OnFail);
		OnFailRequest_EventHandler();
	}

	public override void ShowVideo(Action _OnCompleteVideoOffer)
	{
		base.ShowVideo(_OnCompleteVideoOffer);
		if (VideoAborted != null) VideoAborted();
	}
}
