/*
 * Coordinates reward offers from an offerwall and rewarded video providers, picking providers from
 * each item's comma-separated priority list. Static state holds the lazily built provider table,
 * the current user ID and the pending video completion. Initialize fills the table on the first
 * request or show call, and SetUserID resets it so the next call rebuilds it with the new ID. An
 * offer's lifecycle runs through StartOffer, CompleteOffer and AbortOffer, triggered by
 * ShowVideoOffer, provider events and Tapjoy callbacks that are deferred a frame through
 * ExecuteOnMainThread. The static methods use instance unguarded, so the component must have woken
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TapjoyUnity;

using UnityEngine;

public class OffersManager : MonoBehaviour
{
	const string OFFERWALL_SOURCE_TAPJOY = "tapjoy";
	
	const float VIDEO_OFFER_TIMEOUT = 3.0f;
	const float OFFERWALL_TIMEOUT = 10.0f;

	static bool m_VideoOffer;

	static Dictionary<string, VideoProvider> m_VideoProviders = new Dictionary<string, VideoProvider>();

	static OfferCompleteEventArgs	m_OfferCompleteArgs;
	static float					m_VideoTimestamp;
	static Action					m_OnCompleteVideo;

	static ulong m_UserID;

	public static OffersManager instance { get; private set; }
	static bool IsInitialized { get; set; }

	public static string REQUEST_URL
	{
		get { return string.Format("{0}ads.{1}/ad/?c=checkoffers&", AppConfig.DEFAULT_HTTP_SCHEME, AppConfig.AUTOMATION_DOMAIN_NAME); }
	}

	public static bool IsSupport
	{
		get { return IsSupportOfferwall || IsSupportVideoOffers; }
	}

	public static bool IsSupportOfferwall
	{
		get
		{
			if (RemoteConfig.OffwerwallUnavailable) return false;

			bool isSupport = false;
			isSupport = isSupport || !string.IsNullOrEmpty(AppConfig.TAPJOY_SDK_KEY);
			return isSupport;
		}
	}
	
	/// <summary>
	/// Matches provider names against the raw priority string split on commas, without trimming or
	/// lowercasing: for providers {"tapjoy"} and priority "unity_ads,tapjoy" the result is true
	/// when the Tapjoy wrapper is initialized, while " tapjoy" would not match.
	/// </summary>
	public static bool HasSupportedOfferwallProvider(List<string> _Providers, string _Priority)
	{
		if (RemoteConfig.OffwerwallUnavailable || string.IsNullOrEmpty(_Priority)) return false;

		string[] priorities = _Priority.Split(',');

		bool hasSupported = false;
		for (int i = 0; i < _Providers.Count; ++i)
		{
			switch (_Providers[i]) {
			case OFFERWALL_SOURCE_TAPJOY:
				hasSupported |= TapjoyWrapper.instance.IsInitialized && HasPriority(priorities, OFFERWALL_SOURCE_TAPJOY);
				break;
			}
		}

		return hasSupported;
	}
	
	public static bool IsSupportVideoOffers
	{
		get
		{
			if (RemoteConfig.VideoOffersUnavailable) return false;

			bool isSupport = false;
			isSupport = isSupport || TapjoyVideoProvider.IsSupport;
			isSupport = isSupport || UnityAdsVideoProvider.IsSupport;
			return isSupport;
		}
	}

	#region monobehaviour
	private void Awake()
	{
		instance = this;
	}
	
	private void Update()
	{
		if (m_VideoProviders != null)
		{
			foreach(KeyValuePair<string, VideoProvider> provider in m_VideoProviders)
			{
				provider.Value.Update();
			}
		}

		// Completion fallback: once VIDEO_OFFER_TIMEOUT seconds have passed since ShowVideoOffer
		// stamped the time, the pending callback runs even if the provider has not reported; the
		// callback zeroes the timestamp and clears itself, so it fires once.
		if (IsInitialized && m_OnCompleteVideo != null && m_VideoTimestamp > .0f
			&& Time.time - m_VideoTimestamp > VIDEO_OFFER_TIMEOUT)
		{
			m_OnCompleteVideo();
		}
	}
	#endregion

	public static void RequestOfferwall(FreeItem _Item, Action _Success, Action _Fail)
	{
		Initialize();

		Print.Log("OffersManager.RequestOfferwall " + m_UserID);

		string[] providerPriority = _Item.OfferwallPriotity.Trim().ToLower().Split(',');
		for (int i = 0; i < providerPriority.Length; ++i)
		{
			switch (providerPriority[i])
			{
			case OFFERWALL_SOURCE_TAPJOY:
				if (TapjoyWrapper.instance.IsInitialized)
				{
					// Cancelling first restarts the timer on repeated requests; after
					// OFFERWALL_TIMEOUT seconds an unfinished request is failed.
					instance.CancelInvoke("OnTapjoyRequestOfferwallTimeout");
					instance.Invoke("OnTapjoyRequestOfferwallTimeout", OFFERWALL_TIMEOUT);

					TapjoyWrapper.instance.RequestOfferwall(_Success, _Fail);
					return;
				}
				break;
			}
		}
		
		// Reached only when no listed provider is usable.
		if (_Fail != null) _Fail();
	}

	public static void RequestVideoOffers(FreeItem _Item, Action _Success, Action _Fail, int _ProviderIndex = 0)
	{
		Initialize();

		Print.Log("OffersManager.RequestVideoOffers " + m_UserID);

		string[] providerPriority = _Item.VideoOfferPriority.Trim().ToLower().Split(',');
		if (providerPriority.Length > 0)
		{
			while(_ProviderIndex < providerPriority.Length)
			{
				VideoProvider provider;
				Dictionary<string, string> keys;
				// A provider is tried only if Initialize registered it and the item carries keys
				// for it.
				if (m_VideoProviders.TryGetValue(providerPriority[_ProviderIndex], out provider) &&_Item.VideoProviders.TryGetValue(providerPriority[_ProviderIndex], out keys))
				{
					// The provider's failure callback retries from the next priority index, so
					// with priority "tapjoy,unity_ads" a Tapjoy failure falls through to the Unity
					// Ads entry, and _Fail runs only once the list is exhausted.
					provider.RequestVideo(keys, _Success, () => RequestVideoOffers(_Item, _Success, _Fail, _ProviderIndex + 1));
					return;
				}

				++_ProviderIndex;
			}
		}

		if (_Fail != null) _Fail();
	}

	public static void SetUserID(ulong _UserID)
	{
		// Marking the manager uninitialized makes the next Initialize register providers again
		// with the new ID.
		instance.Uninitialize();
		
		m_UserID = _UserID;
		
		Print.Log("OffersManager.SetUserID " + m_UserID);
	}

	public static void ShowVideoOffer(FreeItem _Item, Action _OnCompleteVideo)
	{
		Initialize();
		m_VideoOffer = true;

		string[] providerPriority = _Item.VideoOfferPriority.Trim().ToLower().Split(',');
		if (providerPriority.Length > 0)
		{
			for (int i = 0; i < providerPriority.Length; ++i)
			{
				VideoProvider provider;
				// The first listed provider with a video ready is used; if none is ready nothing
				// is shown and _OnCompleteVideo is not called.
				if (m_VideoProviders.TryGetValue(providerPriority[i], out provider) && provider.VideoAvailable)
				{
					UIProcessing.Instantiate();
					// StartOffer runs before the video plays, which is why OnTapjoyVideoStart
					// skips it when m_VideoOffer is set.
					StartOffer();
					m_VideoTimestamp = Time.time;
					m_OnCompleteVideo = () =>
					{
						if (_OnCompleteVideo != null) _OnCompleteVideo();

						UIProcessing.DestroyInstance();
						m_VideoTimestamp = .0f;
						m_OnCompleteVideo = null;
					};
					Print.LogError("m_VideoTimestamp " + m_VideoTimestamp);
					// The provider's callback is deferred a frame; the null check keeps the
					// completion from running a second time when the timeout in Update already ran
					// it.
					provider.ShowVideo(() =>
					{
						instance.StartCoroutine(ExecuteOnMainThread(() =>
						{
							if (m_OnCompleteVideo != null) m_OnCompleteVideo();
						}));
					});
					break;
				}
			}
		}
	}

	public static void ShowOfferwall(FreeItem _Item, Action _OnStart, Action _OnClose)
	{
		Initialize();
		m_VideoOffer = false;

		string[] providerPriority = _Item.OfferwallPriotity.Trim().ToLower().Split(',');
		for (int i = 0; i < providerPriority.Length; ++i)
		{
			switch (providerPriority[i])
			{
			case OFFERWALL_SOURCE_TAPJOY:
				if (TapjoyWrapper.instance.IsInitialized && TapjoyWrapper.instance.IsOfferwallReady)
				{
					StatisticManager.LogStoreOfferwallClicked(providerPriority[i]);
					TapjoyWrapper.instance.ShowOfferwall(_OnStart, _OnClose);
					return;
				}
				break;
			}
		}
		// No callback is invoked when no offerwall is ready; only the statistic records it.
		StatisticManager.LogStoreOfferwallClicked("not_available");
	}

	public void Uninitialize()
	{
		foreach(VideoProvider provider in m_VideoProviders.Values)
		{
			provider.Uninitialize();
		}

		IsInitialized = false;
	}
	
	static IEnumerator ExecuteOnMainThread(Action _Action)
	{
		yield return null;

		if (_Action != null) _Action();
	}

	static void Initialize()
	{
		// By operator precedence this returns when neither offer type is supported or when already
		// initialized.
		if (!IsSupportOfferwall && !IsSupportVideoOffers || IsInitialized) return;

		IsInitialized = true;
		
		Print.Log("OffersManager.Init " + m_UserID);

		if (TapjoyWrapper.instance.IsInitialized && TapjoyVideoProvider.IsSupport)
		{
			TapjoyWrapper.instance.SetUserID(m_UserID.ToString());

			// Removing before adding keeps one subscription per handler across repeated
			// initializations.
			Tapjoy.OnVideoStart -= OnTapjoyVideoStart;
			Tapjoy.OnVideoStart += OnTapjoyVideoStart;
			
			Tapjoy.OnVideoError -= OnTapjoyVideoError;
			Tapjoy.OnVideoError += OnTapjoyVideoError;
			
			Tapjoy.OnVideoComplete -= OnTapjoyVideoComplete;
			Tapjoy.OnVideoComplete += OnTapjoyVideoComplete;
			
			m_VideoProviders[OFFERWALL_SOURCE_TAPJOY] = new TapjoyVideoProvider();
		}
		
		if (UnityAdsVideoProvider.IsSupport)
		{
			// Each initialization creates a new provider that replaces any earlier one under the
			// same key.
			UnityAdsVideoProvider unityAdsVideoProvider = new UnityAdsVideoProvider();
			unityAdsVideoProvider.VideoCompleted += CompleteOffer;
			unityAdsVideoProvider.VideoAborted += AbortOffer;
			
			unityAdsVideoProvider.Init(AppConfig.UNITY_ADS_GAME_ID, m_UserID.ToString());

			m_VideoProviders["unity_ads"] = unityAdsVideoProvider;
		}
	}

	static bool HasPriority(string[] _Priority, string _Provider)
	{
		foreach(string priority in _Priority)
		{
			if (_Provider == priority) return true;
		}

		return false;
	}

	/// <summary>
	/// StartOffer begins delaying both event types and raises the offer-complete event with the
	/// current offer kind; CompleteOffer ends the delay, and AbortOffer first removes that exact
	/// args instance, matched by reference, then ends it.
	/// </summary>
	static void StartOffer()
	{
		EventManager.Instance.StartDelayEvents(new Type[] { typeof(OfferCompleteEventArgs), typeof(EarnedChipsEventArgs) });

		m_OfferCompleteArgs = new OfferCompleteEventArgs(m_VideoOffer);
		EventSink.InvokeOfferComplete(m_OfferCompleteArgs);
	}

	static void AbortOffer()
	{
		EventManager.Instance.ReadAndRemoveEvents<OfferCompleteEventArgs>(m_OfferCompleteArgs.Type, true, _Args => m_OfferCompleteArgs == _Args);
		EventManager.Instance.StopDelayEvents(new Type[] { typeof(OfferCompleteEventArgs), typeof(EarnedChipsEventArgs) });
	}

	static void CompleteOffer()
	{
		EventManager.Instance.StopDelayEvents(new Type[] { typeof(OfferCompleteEventArgs), typeof(EarnedChipsEventArgs) });
	}

	private void OnTapjoyRequestOfferwallTimeout()
	{
		TapjoyWrapper.instance.FailOfferwallRequestIfInProcess();
	}
	
	static void OnTapjoyVideoStart()
	{
		// For video offers ShowVideoOffer has already called StartOffer, so one is started here
		// only when the last show call was not a video offer.
		if (!m_VideoOffer) instance.StartCoroutine(ExecuteOnMainThread(StartOffer));
	}

	static void OnTapjoyVideoError(string _Error)
	{
		instance.StartCoroutine(ExecuteOnMainThread(AbortOffer));
	}
	
	static void OnTapjoyVideoComplete()
	{
		instance.StartCoroutine(ExecuteOnMainThread(CompleteOffer));
	}
}
