using UnityEngine;

/// <summary>
/// The device's location service as LocationManager reads it: started and stopped on request,
/// with its status and the last fix.
/// </summary>
public class AndroidLocationManager
{
	private const float ACCURACY = 500f;
	private const float UPDATE_DISTANCE = 500f;

	private static AndroidLocationManager m_Instance;

	public static AndroidLocationManager Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new AndroidLocationManager();
			return m_Instance;
		}
	}

	public LocationServiceStatus Status { get { return Input.location.status; } }

	/// <summary>
	/// A fix exists only while the service runs.
	/// </summary>
	public bool HasLocation { get { return Input.location.status == LocationServiceStatus.Running; } }

	public float Latitude { get { return Input.location.lastData.latitude; } }

	public float Longitude { get { return Input.location.lastData.longitude; } }

	public void Start()
	{
		Input.location.Start(ACCURACY, UPDATE_DISTANCE);
	}

	public void Stop()
	{
		Input.location.Stop();
	}
}
