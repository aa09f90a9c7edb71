/*
 * Base class for video ad providers. Subclasses supply availability and the public request, then
 * call the protected handlers when their SDK reports results. The protected RequestVideo stores
 * the success and fail callbacks and reports VIDEO_REQUESTED. The success or fail handler later
 * invokes the matching callback and clears both. ShowVideo keeps the completion callback, which
 * the completion handler calls after reporting VIDEO_PLAY_FINISH. Statuses are reported through
 * SendStatus to metrics and statistics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

abstract public class VideoProvider
{
    /// <summary>
    /// SendStatus parses each name case-insensitively into MetricsEventType, so a member without a
    /// matching name there is reported nowhere.
    /// </summary>
    public enum Status
    {
        VIDEO_REQUESTED,
        VIDEO_REQUEST_SUCCESS,
        VIDEO_REQUEST_FAIL,
        VIDEO_PLAY_START,
        VIDEO_PLAY_FINISH,
        VIDEO_PLAY_FAILS
    }

    #region Fields

    private Action m_OnSuccessRequest;

    private Action m_OnFailRequest;

    private Action m_OnCompleteVideoOffer;

    #endregion

    #region Properties

    abstract public string ProviderId { get; }

    protected Dictionary<string, string> RequestParameters { get; private set; }

    abstract public bool VideoAvailable { get; }

    #endregion

    #region Methods

    abstract public void RequestVideo(Dictionary<string, string> _Params, Action _OnSuccess, Action _OnFail);

    /// <summary>
    /// Overrides must call base to keep the callback; otherwise the completion handler only logs
    /// that it is empty.
    /// </summary>
    public virtual void ShowVideo(Action _OnCompleteVideoOffer)
    {
        m_OnCompleteVideoOffer = _OnCompleteVideoOffer;
    }

    public virtual void Uninitialize() {}

    public virtual void Update() {}

    #endregion

    #region Events

    /// <summary>
    /// The completion callback is not cleared here, so a later completion reuses it until the next
    /// ShowVideo replaces it.
    /// </summary>
    protected void OnCompleteVideoOffer_EventHandler()
    {
        SendStatus(Status.VIDEO_PLAY_FINISH);

        if (m_OnCompleteVideoOffer != null)
        {
            m_OnCompleteVideoOffer();
        }
        else
        {
            Print.Log("OnCompleteVideoOffer for " + ProviderId + " is empty");
        }
    }

    protected void OnSuccessRequest_EventHandler()
    {
        SendStatus(Status.VIDEO_REQUEST_SUCCESS);

        if (m_OnSuccessRequest != null)
        {
            m_OnSuccessRequest();
        }
        // Clearing both callbacks means each request's callbacks fire at most once; a late fail
        // after success finds nothing to call.
        m_OnFailRequest = null;
        m_OnSuccessRequest = null;
    }

    protected void OnFailRequest_EventHandler()
    {
        SendStatus(Status.VIDEO_REQUEST_FAIL);

        if (m_OnFailRequest != null)
        {
            m_OnFailRequest();
        }
        m_OnFailRequest = null;
        m_OnSuccessRequest = null;
    }

    #endregion

    /// <summary>
    /// Subclasses call this when starting a request; calling it again replaces any callbacks still
    /// pending.
    /// </summary>
    protected void RequestVideo(Action _OnSuccess, Action _OnFail)
    {
        SendStatus(Status.VIDEO_REQUESTED);

        m_OnSuccessRequest = _OnSuccess;
        m_OnFailRequest = _OnFail;
    }

    #region Stats

    protected void SendStatus(Status _Status)
    {

        // A failed parse or logging error is swallowed, and the statistics call after it is
        // skipped as well.
        try
        {
			MetricsEventType status = (MetricsEventType)Enum.Parse(typeof(MetricsEventType), _Status.ToString(), true);
            MetricsManager.LogMetric(status, new Dictionary<string, object> { { "provider_id", WWW.EscapeURL(ProviderId) } });
            StatisticManager.LogVideoOfferEvent(_Status, ProviderId);
        }
        catch (Exception) {}
    }

    #endregion
}
