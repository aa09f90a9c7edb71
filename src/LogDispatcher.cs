/*
 * Queues JSON log strings, mirrors the queue to a file so it survives restarts, and hands
 * snapshots of it to a subclass's Send coroutine. Update sends every 30 seconds or when a deferred
 * flush is pending, and m_SendingLogs allows only one send at a time. When Send reports success,
 * ClearCache drops the delivered strings and sets m_CacheEventsRequest. The next Update then
 * rewrites the file and only afterwards lowers m_SendingLogs. m_MessagesBlock guards the snapshot,
 * the removal and the file rewrite.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using System.Collections;

/**
 * NOTE: "Send" method should be invoked only on main thread!
 */
public abstract class LogDispatcher : MonoBehaviour
{

    private const int MAX_CACHED_EVETNS_NUM = 500;
    private const float SEND_RATE = 30.0f;

    #region Variables
    private readonly List<string> m_EventMessageList = new List<string>();

    /// <summary>
    /// When false, PushLog discards new events, but messages already queued are still sent.
    /// </summary>
    [SerializeField]
    private bool m_Sending = true;
    [SerializeField]
    private bool m_Logging = false;
    private float m_LastUpdateTime = 0.0f;

    private bool m_FlushEventsRequest = false;
    private bool m_SendingLogs = false;
    /// <summary>
    /// Set by the Send success callback through ClearCache and consumed in Update, so the file
    /// rewrite and the release of m_SendingLogs both happen in Update.
    /// </summary>
    private bool m_CacheEventsRequest = false;
    private readonly object m_MessagesBlock = new object();
    #endregion
    #region Methods
    public bool Sending
    {
        set { m_Sending = value; }
    }
    public bool Logging
    {
        set { m_Logging = value; }
    }
    #endregion
    #region EngineMethods
    protected virtual void Awake()
    {
        RestoreCache();
    }
    protected virtual void Update()
    {
        float dTime = Time.time - m_LastUpdateTime;
        // For example, a last attempt at 100s makes the next periodic one happen after 130s; the
        // timestamp is reset even when UpdateEventQueue returns early for no network, an active
        // send or an empty queue.
        if (dTime > SEND_RATE
            || (m_FlushEventsRequest && !m_SendingLogs))
        {
            UpdateEventQueue();
            m_FlushEventsRequest = false;
            m_LastUpdateTime = Time.time;
        }
        if (m_CacheEventsRequest)
        {
            m_CacheEventsRequest = false;
            // The cache is rewritten before m_SendingLogs is lowered, so a flush waiting in
            // m_FlushEventsRequest sends only once the file no longer holds the delivered strings.
            CacheEvents();
            if (m_SendingLogs)
            {
                // A send that ends without calling its success callback lowers this flag itself
                // when its coroutine finishes.
                m_SendingLogs = false;
            }
        }
    }

    void OnDisable()
    {
        // исключая разного рода проблемы, включая аварийное выключения и т.д.
        // каждый раз сохраняем события в кэш
        CacheEvents();
    }
    #endregion

    protected void LogMessage(string _Message)
    {
        if (m_Logging)
            Print.Log(string.Format("[{0}] {1}", name, _Message));
    }

    protected void LogError(string _Message)
    {
        if (m_Logging)
            Print.LogError(string.Format("[{0}] {1}", name, _Message));
    }

    protected void LogWarning(string _Message)
    {
        if (m_Logging)
            Print.LogWarning(string.Format("[{0}] {1}", name, _Message));
    }

    protected abstract IEnumerator Send(List<string> _Messages, Action<List<string>> _Success);

    protected void PushLog(string _LogJson)
    {
        LogMessage(string.Format("Trying to push event {0}", _LogJson));
        if (m_Sending)
        {
            m_EventMessageList.Add(_LogJson);
            // The whole queue is rewritten to disk on every push, not just the new event.
            CacheEvents();
        }
    }

    protected void FlushEventQueue()
    {
        // A pending flush is not requested twice; during a send it is deferred to Update,
        // otherwise it sends now and restarts the 30-second timer.
        if (m_FlushEventsRequest)
            return;
        if (m_SendingLogs)
        {
            LogMessage("Flush event queue delayed until log send complete");
            m_FlushEventsRequest = true;
        }
        else
        {
            LogMessage("Flush event queue");
            UpdateEventQueue();
            m_LastUpdateTime = Time.time;
        }
    }

    private void UpdateEventQueue()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            LogMessage("Couldn't send logs because internet is not reachable");
            return;
        }
        if (m_SendingLogs)
        {
            LogMessage("Couldn't send logs because other logs have being sended");
            return;
        }
        if (m_EventMessageList.Count == 0)
        {
            return;
        }

        LogMessage("Update statistic queue");
        // Raised before the coroutine starts, so a second call in the same frame stops at the
        // check above.
        m_SendingLogs = true;

        var list = default(List<string>);
        lock (m_MessagesBlock)
        {
            // Send gets a copy, so events pushed while it runs stay queued for the next round.
            list = new List<string>(m_EventMessageList);
        }
        StartCoroutine(SendAndRelease(list));
    }

    private IEnumerator SendAndRelease(List<string> _List)
    {
        var delivered = false;
        // If Send finishes without calling its callback, delivered stays false and the flag is
        // lowered here; on success it stays raised until Update has rewritten the cache.
        yield return StartCoroutine(Send(_List, l => { delivered = true; ClearCache(l); }));
        if (!delivered)
            m_SendingLogs = false;
    }

    private void RestoreCache()
    {
        try
        {
            var json = ReadDataFrom();
            var root = MiniJSON.Deserialize(json) as IDictionary;
            // A missing file gives an empty "messages" array through ReadDataFrom; malformed JSON
            // or a bad entry throws into the catch below, which keeps any entries restored so far.
            var msgList = root["messages"] as IList;
            if (msgList != null)
            {
                foreach (IDictionary msg in msgList)
                {
                    m_EventMessageList.Add(msg["message"] as string);
                    LogMessage("Restored event from cache: " + msg["message"] as string);
                }
            }
        }
        catch (Exception)
        {
            LogError("Problems with StatisticsManager cache. Ignore.");
        }
    }

    private void ClearCache(List<string> _List)
    {
        lock (m_MessagesBlock)
        {
            // Iterates a copy because Remove changes the live list, and any queued string equal by
            // value to a delivered one is removed.
            var remainList = new List<string>(m_EventMessageList);
            foreach (var item in remainList)
            {
                foreach (var msg in _List)
                {
                    if (item.Equals(msg))
                    {
                        m_EventMessageList.Remove(item);
                    }
                }
            }
            m_CacheEventsRequest = true;
        }
    }

    private void CacheEvents()
    {
        lock (m_MessagesBlock)
        {
            var messageParams = new ArrayList(); 
            // Если кэш переполнил лимит, удаляем старые сообщения
            if (m_EventMessageList.Count > MAX_CACHED_EVETNS_NUM)
            {
                m_EventMessageList.RemoveRange(0, MAX_CACHED_EVETNS_NUM / 2);
            }
            foreach (var msg in m_EventMessageList)
            {
                var dict = new Dictionary<string, string>();
                dict["message"] = msg;
                messageParams.Add(dict);
            }
            var root = new Hashtable();
            root["messages"] = messageParams;
            // An empty queue writes the same empty payload that ReadDataFrom returns for a missing
            // file.
            var data = m_EventMessageList.Count > 0 ? MiniJSON.Serialize(root) : "{\"messages\":[]}";
            try
            {
                CacheData(data);
            }
            catch (Exception)
            {
                LogError("Couldn't cache events: " + data);
                CacheData("{\"messages\":[]}");
            }
        }
    }
    
    #region Storage
    private string GetDataPath()
    {
        // The file is named after the GameObject, so two dispatchers on objects with the same name
        // share one cache file.
        return HWPath.Combine(HWPath.PersistentDataPath, name + ".dat");
    }

    private void CacheData(string _Data)
    {
        try
        {
            using (var fileStream = File.Create(GetDataPath()))
            {
                using (var sWriter = new StreamWriter(fileStream))
                {
                    sWriter.WriteLine(_Data);
                }
            }
        }
        catch (Exception ex)
        {
            LogError("CacheDataInFS exception: " + ex.Message);
        }
    }

    private string ReadDataFrom()
    {
        try
        {
            var path = GetDataPath();
            // A missing file and a read error both return the empty payload, so RestoreCache then
            // starts with an empty queue.
            if (!File.Exists(path))
                return "{\"messages\":[]}";

            LogMessage("Load events from: " + path);
            
            var data = "";
            using (var fileStream = File.OpenRead(path))
            {
                using (var reader = new StreamReader(fileStream))
                {
                    data = reader.ReadToEnd();
                }
            }
            return data;
        }
        catch (Exception ex)
        {
            LogError("StatisticManager ReadDataFromFS exception: " + ex.Message);
        }
        return "{\"messages\":[]}";
    }
    #endregion

}
