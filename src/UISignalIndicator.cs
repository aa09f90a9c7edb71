/*
 * Shows connection quality as one to four dots. It re-checks once a second of real time, polling
 * the game client's last ping and the device's reachability. The image style is swapped only when
 * either of those changes.
 */
using UnityEngine;
public class UISignalIndicator : UINode
{
	private const float CHECK_PING_RATE = 1f;

	private float m_UpdateTime;

	private int m_ActiveDotsNum;

	private NetworkReachability m_Reachability;

	private bool m_LocalNetwork;

	private UIImage m_SignalImage;

	public static UISignalIndicator Create(UINode _Group, string _ID, Rect _Rect)
	{
		UISignalIndicator uISignalIndicator = UITools.CreateObject<UISignalIndicator>(_Group, _ID);
		uISignalIndicator.Create(_Rect);
		return uISignalIndicator;
	}

	private void Update()
	{
		if (Time.realtimeSinceStartup - m_UpdateTime > 1f)
		{
			m_UpdateTime = Time.realtimeSinceStartup;
			UpdateConnectionlevel();
		}
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		UpdateConnectionlevel();
	}

	private int GetActiveDotsNum()
	{
		// Being disconnected or unreachable counts as an infinite ping, which gives one dot; a
		// ping of 0.5 gives 3.
		float ping = ((!GameClient.instance.IsConnected || Application.internetReachability == NetworkReachability.NotReachable) ? float.MaxValue : GameClient.instance.PingTime.Last);
		if (ping < 0.3f)
			return 4;
		if (ping < 0.8f)
			return 3;
		if (ping < 2f)
			return 2;
		return 1;
	}

	private void UpdateConnectionlevel()
	{
		int activeDotsNum = GetActiveDotsNum();
		NetworkReachability internetReachability = Application.internetReachability;
		if (m_ActiveDotsNum != activeDotsNum || m_Reachability != internetReachability)
		{
			m_ActiveDotsNum = activeDotsNum;
			m_Reachability = internetReachability;
			// NotReachable is skipped here, so the wifi choice stays as it was while offline.
			if (internetReachability != 0)
				m_LocalNetwork = internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
			// Builds names such as indicator_connection_wifi_hd_3. The first pass creates the
			// image and later passes restyle it.
			string text = string.Format("indicator_connection_{0}{1}{2}", m_LocalNetwork ? "wifi_" : string.Empty, AppConfig.IS_HD ? "hd_" : string.Empty, m_ActiveDotsNum);
			UIStyle style = UIRender.GetStyle(text);
			if (m_SignalImage.IsNULL())
				m_SignalImage = UIImage.Create(this, "indicator_connection", RectInLCS, style);
			else
				m_SignalImage.ImageStyle = style;
		}
	}
}
