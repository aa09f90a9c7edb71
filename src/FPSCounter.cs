/*
 * Counts frames and, once more than m_updateInterval real seconds have passed, converts the count
 * into a frame rate and rewrites the attached GUIText with it plus atlas size, managed memory and
 * charge level.
 */
using System;
using System.Globalization;

using UnityEngine;


public class FPSCounter : MonoBehaviour
{
	//----------------------------------------------------------------------------
	public float	m_updateInterval = 0.5f;

	private float	m_lastInterval;
	private int		m_frames = 0;
	private float	m_fps;

	//----------------------------------------------------------------------------
	void Start()
	{
		m_lastInterval = Time.realtimeSinceStartup;
		m_frames = 0;
	}

	//----------------------------------------------------------------------------
	void Update()
	{
		++m_frames;

		float timeNow = Time.realtimeSinceStartup;
		if (timeNow > m_lastInterval + m_updateInterval)
		{
			// Rate is frames over elapsed real seconds, e.g. 30 frames in 0.52 s shows 57.69; the
			// window then restarts from now.
			m_fps = m_frames / (timeNow - m_lastInterval);
			m_frames = 0;
			m_lastInterval = timeNow;

			GetComponent<GUIText>().text =
				"FPS: " + m_fps.ToString("f2", CultureInfo.CurrentCulture)
				+ "\nTotal UI atlases: " + Utility.FormatMemSizeString(AtlasManager.instance.TotalAtlasSize / 1024)
				+ "\nTotal memoty: " + Utility.FormatMemSizeString(GC.GetTotalMemory(false) / 1024)
				+ "\nCharge level: " + HWUtils.getChargeLevel()
				;
		}
	}
}
