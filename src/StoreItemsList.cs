/*
 * Unity component that keeps the store's tier data loaded and schedules when to reload it. Reload
 * stops any running load, replaces the Deferred once the previous one is resolved, and starts
 * PaymentManager's item loading from either the platform store or STORE_HOST. The Deferred's
 * success handler sets the next reload and refresh times, and Update checks those times every
 * frame. ApplyStore and PurchaseSuccess events also trigger reloads, while Request, HasOffers and
 * Purchase read or act on the loaded data. OnReloaded fires when a load starts or a refresh comes
 * due, and OnComplete fires when store data arrives.
 */
using Network;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Promises;

public class StoreItemsList : MonoBehaviour
{
    public event Action OnReloaded;
    public event Action<PaymentManager.StoreData> OnComplete;

    //====================================================
    // Fields
    //====================================================
    private Deferred<PaymentManager.StoreData> m_Response;
    /// <summary>
    /// Holds the running load coroutine so StopLoadItems can stop it.
    /// </summary>
    private System.Collections.IEnumerator m_Routine;
    /// <summary>
    /// Set when the data is stale or a load failed, and cleared by StopLoadItems at each Reload.
    /// This class only exposes it and does not act on it.
    /// </summary>
    private bool m_NeedReload;
    //
    private PlayerInfo m_PlayerInfo;

    //====================================================
    // Properties
    //====================================================
    public bool NeedReload
    {
        get { return m_NeedReload; }
    }

    public PlayerInfo Player
    {
        set { m_PlayerInfo = value; }
    }

    //====================================================
    // Public functions
    //====================================================
    public virtual void Awake()
    {
        Reload();
        EventSink.ApplyStore += Reload;
        EventSink.PurchaseSuccess += PaymentSuccess;
    }

    /// <summary>
    /// The running load is stopped and the current Deferred cancelled before the event handlers are
    /// cleared.
    /// </summary>
    public virtual void OnDestroy()
    {
        EventSink.ApplyStore -= Reload;
        EventSink.PurchaseSuccess -= PaymentSuccess;
        StopLoadItems();
        if(m_Response != null)
        {
            m_Response.Cancel("Unitialize payment manager");
        }
        OnReloaded = null;
        OnComplete = null;
    }

    /// <summary>
    /// MaxValue means nothing is scheduled, because DateTime.Now never passes it.
    /// </summary>
    private System.DateTime m_ReloadTime = System.DateTime.MaxValue;
    private System.DateTime m_RefreshTime = System.DateTime.MaxValue;

    public virtual void Update()
    {
        // A due reload calls Reload, which resets both times through StopLoadItems.
        if(DateTime.Now > m_ReloadTime)
        {
            Reload();
        }
        // A refresh marks the data stale. When data is already loaded, it recomputes the next
        // refresh from the same StoreData, keeps it only if it comes before the next reload, and
        // sends OnComplete again.
        if(DateTime.Now > m_RefreshTime)
        {
            m_RefreshTime = DateTime.MaxValue;
            m_NeedReload = true;
            if(m_Response != null && m_Response.IsSuccess)
            {
                m_Response.OnSuccess(_StoreData =>{
                    var refreshTime = _StoreData.GetReloadTime(DateTime.Now);
                    if(refreshTime < m_ReloadTime)
                    {
                        m_RefreshTime = refreshTime;
                    }
                    Print.Log(string.Format("[PaymentManager] Next refresh time for store is {0} sec", (long)(m_RefreshTime - DateTime.Now).TotalSeconds));
                    if(OnComplete != null)
                    {
                        OnComplete(_StoreData);
                    }
                });
            }
            Print.Log("[PaymentManager] Refresh store");
            if(OnReloaded != null)
            {
                OnReloaded();
            }
        }
    }

    public void Request(Action<PaymentManager.StoreData> _OnSuccess)
    {
        // Does nothing unless the payment manager is initialised and a load has been started.
        // Otherwise the callback is attached to the current load.
        if(!PaymentManager.Instance.IsInitialized || m_Response == null)
        {
            Print.LogError("Store tiers are not supported.");
            return;
        }
        if(_OnSuccess != null)
        {
            m_Response.OnSuccess(_OnSuccess);
        }
    }

    public bool HasOffers(StoreItem.ItemType _Type)
    {
        if(!PaymentManager.Instance.IsInitialized || m_Response == null)
        {
            Print.LogError("Store tiers are not supported.");
            return false;
        }
        var hasOffers = false;
        // Only a load that has already succeeded is inspected. The result is true when FreeItems
        // holds an item of the given type.
        if(m_Response.IsSuccess)
        {
            m_Response.OnSuccess(_StoreData => {
                hasOffers = _StoreData.FreeItems.FirstOrDefault(_Item => _Item.Type == _Type) != null;
            });
        }
        return hasOffers;
    }

    public void Reload()
    {
        Print.Log("[PaymentManager] ReloadItems");
        StopLoadItems();
        // A pending Deferred is reused so that callbacks already attached still get the result. A
        // resolved one is replaced along with its handlers.
        if(m_Response == null || m_Response.IsResolved)
        {
            m_Response = new Deferred<PaymentManager.StoreData>();
            m_Response.OnSuccess(_StoreData => {
                PreloadImages(_StoreData.PreloadPics);
                foreach(var items in _StoreData.StoreTiers)
                {
                    StatisticManager.LogTiersLoadedSuccess(items.Key, items.Value);
                }
                // If the data asks for a reload sooner than StoreReloadDuration from now, the
                // reload is pushed to that minimum. A still-future requested time becomes the
                // refresh time, and a past one marks the data stale. For example, with a duration
                // of 60 s and data asking for 20 s, the refresh happens at +20 s and the reload at
                // +60 s.
                m_ReloadTime = _StoreData.GetReloadTime();
                var minReloadTime = DateTime.Now + TimeSpan.FromSeconds(RemoteConfig.StoreReloadDuration);
                if(m_ReloadTime < minReloadTime)
                {
                    Print.Log("[PaymentManager] Store reload time is less than a minute since previous reload.");
                    if(m_ReloadTime > System.DateTime.Now) 
                    {
                        m_RefreshTime = m_ReloadTime;
                    }
                    else
                    {
                        m_NeedReload = true;
                    }
                    m_ReloadTime = minReloadTime;
                }
                Print.Log(string.Format("[PaymentManager] Reload store items in {0} seconds, refresh time is {1} seconds",
                    (long)(m_ReloadTime - DateTime.Now).TotalSeconds, 
                    (long)(m_RefreshTime - DateTime.Now).TotalSeconds
                    ));
                if(OnComplete != null)
                {
                    OnComplete(_StoreData);
                }
            });
            m_Response.OnFail(() => {
                StatisticManager.LogTiersLoadedFailed();
                var reloadDuration = RemoteConfig.StoreReloadDurationFail;
                Print.Log(string.Format("[PaymentManager] Reload store items in {0} seconds", reloadDuration));
                // On failure, a retry is scheduled StoreReloadDurationFail seconds later.
                m_ReloadTime = DateTime.Now.AddSeconds(reloadDuration);
                m_NeedReload = true;
            });
        }
        
        MetricsManager.LogMetric(MetricsEventType.TIERS_START_REQUEST);

        if(PaymentManager.Instance.IsStoreInstalled)
        {
            // With a store installed, loading waits for the support check. If the store is
            // unsupported and the error handler is Browser, STORE_HOST loading is tried; otherwise
            // the load fails.
            PaymentManager.Instance.WaitForSupported(() => {
                if(PaymentManager.Instance.IsSupported.HasValue && PaymentManager.Instance.IsSupported.Value)
                {
                    StartCoroutine(m_Routine = PaymentManager.Instance.LoadItemsRoutine(false, m_PlayerInfo, m_Response.Success, m_Response.Fail));
                }
                else if(PaymentManager.Instance.StoreErrorHandler == PaymentManager.ErrorHandler.Browser && LoadItemsFromStoreHost())
                {
                    return;
                }
                else
                {
                    MetricsManager.LogMetric(MetricsEventType.TIERS_NOT_SUPPORTED);
                    m_Response.Fail("Store tiers are not supported.");
                }
            });
        }
        else
        {
            // Without an installed store, STORE_HOST is the only source. If it is not set, the
            // manager is marked unsupported.
            if(!LoadItemsFromStoreHost())
            {
                MetricsManager.LogMetric(MetricsEventType.TIERS_NOT_SUPPORTED);
                Print.LogError("Store is not installed and STORE_HOST is empty.");
                PaymentManager.Instance.IsSupported = false;
                m_Response.Fail("Store tiers are not supported.");
            }
        }

        // Fires synchronously on every Reload, before the load finishes.
        if(OnReloaded != null)
        {
            OnReloaded();
        }
    }

    public void Purchase(StoreTier _Item)
    {
        StatisticManager.LogBuyButtonClicked(_Item.ItemID);

        // The coroutine runs on the PaymentManager instance, so destroying this component does not
        // stop the purchase.
        PaymentManager.Instance.StartCoroutine(PaymentManager.Instance.PurchaseRoutine(_Item, m_PlayerInfo));
    }

    public string FormatPrice(StoreTier _Tier, double _Price)
    {
        // Falls back to a dollar format when no tier is given or the manager returns nothing, so
        // 4.99 becomes $4.99.
        var formatted = _Tier != null ? PaymentManager.Instance.DoFormatPrice(_Tier, _Price) : string.Empty;
        if(string.IsNullOrEmpty(formatted))
        {
            formatted = string.Format("${0}", _Price);
        }
        return formatted;
    }

    //====================================================
    // Private functions
    //====================================================
    private void PaymentSuccess(PurchaseEventArgs _Args)
    {
        // Every successful purchase triggers a full reload.
        Reload();
    }

    /// <summary>
    /// Besides stopping the coroutine, this resets both schedules and the stale flag, so each
    /// Reload starts with a clean timer state.
    /// </summary>
    private void StopLoadItems()
    {
        if(m_Routine != null)
        {
            StopCoroutine(m_Routine);
        }
        m_Routine = null;
        m_ReloadTime = System.DateTime.MaxValue;
        m_RefreshTime = System.DateTime.MaxValue;
        m_NeedReload = false;
    }

    private void PreloadImages(IEnumerable<string> _PreloadPics)
    {
        // AtlasManager turns each image name into a prefetch request, and ResourceManager preloads
        // them.
        ResourceManager.instance.Preload(_PreloadPics.Select(_Image => AtlasManager.instance.PrefetchGenericImage(_Image)));
    }

    private bool LoadItemsFromStoreHost()
    {
        // Returns false only when STORE_HOST is null or empty. Otherwise it starts the URL-based
        // load, marked by the first argument true.
        if(string.IsNullOrEmpty(AppConfig.STORE_HOST))
            return false;

        Print.LogError("Store is not installed. Loading items by url.");
        StartCoroutine(m_Routine = PaymentManager.Instance.LoadItemsRoutine(true, m_PlayerInfo, m_Response.Success, m_Response.Fail)); 
        return true;
    }
}
