/*
 * Keeps a worker-state flag in sync with SystemSleepTimeout and reports from remote and app
 * settings whether worker features are allowed.
 */
using System.Diagnostics;
using UnityEngine;

public class WorkerManager : MonoBehaviour
{
    public static readonly WorkerManager Instance;

    private bool m_WorkStartedOrStarting;
    private int m_Watchers;

    static WorkerManager()
    {
        Instance = PluginUtility.CreateSinglton<WorkerManager>();
    }

    public bool WorkStartedOrStarting
    {
        get { return m_WorkStartedOrStarting; }
        private set
        {
            // Only real changes reach SystemSleepTimeout.SetWorking.
            if(m_WorkStartedOrStarting == value)
                return;
            m_WorkStartedOrStarting = value;
            SystemSleepTimeout.SetWorking(m_WorkStartedOrStarting);
        }
    }

    public bool WorkIsStarted { get; private set; }

    public bool IsSupported
    {
        // True for any worker mode except Disable, whereas IsWorkSupported needs Enable.
        get { return !RemoteConfig.WorkUnavailable && AppConfig.SUPPORT_WORKER != Project.WorkerMode.Disable; }
    }

    public bool IsWorkSupported
    {
        get { return !RemoteConfig.WorkUnavailable && AppConfig.SUPPORT_WORKER == Project.WorkerMode.Enable; }
    }

    /// <summary>
    /// Calls to these methods are dropped unless WORKER_CONTROL is defined where they are called.
    /// </summary>
    [Conditional("WORKER_CONTROL")]
    public void SetUserID(ulong _UserID)
    {
    }

    [Conditional("WORKER_CONTROL")]
    public void Uninitialize()
    {
    }

    [Conditional("WORKER_CONTROL")]
    private void Initialize()
    {
    }
}
