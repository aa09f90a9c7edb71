/*
 * Runs a one-shot location request: GetLocation creates a new GameObject carrying this component,
 * which starts the location service through AndroidLocationManager and checks its status once a
 * second for up to 20 seconds. The coroutine then reports the coordinates through _Success or
 * reports failure through _Fail. Afterwards it stops the service and destroys the object. Only one
 * request can run at a time, tracked by the static instance.
 */
using System;
using System.Collections;
using UnityEngine;

public class LocationManager : MonoBehaviour
{
    #region Constants

    private const float ACCURACY = 500;
    private const float FILTER = 500;

    #endregion

    #region Members

    /// <summary>
    /// Non-null while a request is running; a second GetLocation call during that time calls _Fail
    /// at once instead of starting another request.
    /// </summary>
    private static LocationManager m_Instance = null;

    private float m_Latitude = 0.0f;
    private float m_Longitude = 0.0f;

    #endregion

    #region Properties

    private LocationServiceStatus Status
    {
        get { return AndroidLocationManager.Instance.Status; }
    }

    private float Latitude
    {
        get { return AndroidLocationManager.Instance.Latitude; }
    }

    private float Longitude
    {
        get { return AndroidLocationManager.Instance.Longitude; }
    }

    #endregion

    #region Static Methods

    public static void GetLocation(Action<float, float> _Success, Action _Fail)
    {
        if (m_Instance != null)
        {
            if (_Fail != null)
            {
                _Fail();
            }

            return;
        }

        GameObject root = new GameObject("LocationManager");
        m_Instance = root.AddComponent<LocationManager>();
        m_Instance.StartCoroutine(m_Instance.GetLocationCoroutine(_Success, _Fail));
    }

    #endregion

    #region Private Methods

    private void Get()
    {
        AndroidLocationManager.Instance.Start();
    }

    private void Stop()
    {
        AndroidLocationManager.Instance.Stop();

        DestroyImmediate(m_Instance.gameObject);
        m_Instance = null;
    }

    #endregion

    #region Coroutines

    private IEnumerator GetLocationCoroutine(Action<float, float> _Success, Action _Fail)
    {
        Get();

        int maxWait = 20;

        // Checks at most 20 times, one second apart, so a service stuck in Initializing gives up
        // after about 20 seconds with maxWait at 0.
        while (Status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }

        // Fails when the service reports Failed, or when the wait ran out and no location has
        // arrived yet.
        if ((!AndroidLocationManager.Instance.HasLocation && maxWait < 1) ||
            Status == LocationServiceStatus.Failed)
        {
            if (_Fail != null)
            {
                _Fail();
            }
        }
        else
        {
            // When the wait ran out, the coordinates are read only if a location is already
            // available.
            if (maxWait > 0 || AndroidLocationManager.Instance.HasLocation)
            {
                m_Latitude = Latitude;
                m_Longitude = Longitude;
            }

            if (_Success != null)
            {
                _Success(m_Latitude, m_Longitude);
            }
        }

        // Runs on both the success and failure paths; clearing m_Instance here is what lets a
        // later GetLocation call start a new request.
        Stop();

        yield break;
    }

    #endregion
}
