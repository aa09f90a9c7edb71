// Stand-in for the game's ad-banner service: the ad server that fills the lobby's banner places and
// the news feed's custom banner is not here, so a request always comes back with no ads, no banner
// view is made and no place holds a valid ad.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdvertisingManager
{
	#region Types

	public enum AdLocation
	{
		LOBBY
	}

	/// <summary>
	/// A banner view shown in an ad place.
	/// </summary>
	public interface IBanner
	{
		UINode BannerNode { get; }

		bool IsLoaded { get; }

		void OnWatched();
	}

	/// <summary>
	/// A place of the screen that can hold a banner, sent with a request.
	/// </summary>
	public class BannerMetrics
	{
		public BannerMetrics(Rect _Rect, string _PlaceID)
		{
			Rect = _Rect;
			PlaceID = _PlaceID;
		}

		public Rect Rect { get; private set; }

		public string PlaceID { get; private set; }
	}

	/// <summary>
	/// The news feed banner of an ad.
	/// </summary>
	public class NewsFeed
	{
		public string Title;
		public string IconPath;
		public string BgPath;
		public Color BgColor;
		public bool ButtonIsVisible;
		public string ButtonText;
		public string ButtonLink;
		public BannerButtonPosition ButtonPosition;
		public bool TimerIsVisible;
		public DateTime TimerLimit;

		public override string ToString()
		{
			return Title;
		}
	}

	public class Ad
	{
		public NewsFeed NewsFeed;
	}

	#endregion

	private static AdvertisingManager m_Instance;

	private readonly List<Ad> m_Ads = new List<Ad>();

	public static AdvertisingManager Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new AdvertisingManager();
			return m_Instance;
		}
	}

	public Ad FirstAd
	{
		get { return m_Ads.Count > 0 ? m_Ads[0] : null; }
	}

	/// <summary>
	/// Asks for the ads of a location; _Done runs once the answer is in (with no ad service: at once,
	/// with no ads).
	/// </summary>
	public void RequestNewAd(AdLocation _Location, List<BannerMetrics> _Places, Action _Done)
	{
		m_Ads.Clear();
		if (_Done != null)
			_Done();
	}

	/// <summary>
	/// Creates the banner nodes of the location's ads through _CreateNode (rect, place ID).
	/// </summary>
	public List<UINode> CreateAdView(Func<Rect, string, UINode> _CreateNode, Rect _ViewPort, AdLocation _Location, Action<string> _Shown, Action<string> _Hidden)
	{
		return new List<UINode>();
	}

	public bool AdIsValid(AdLocation _Location, string _PlaceID)
	{
		return false;
	}

	public void ClearAds()
	{
		m_Ads.Clear();
	}
}
