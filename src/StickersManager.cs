/*
 * Holds sticker data in static state: a sticker table read once from a bundled JSON text asset, a
 * level-to-scale table supplied through Init, and a cache of JSON documents fetched by URL.
 * LoadSticker answers from that cache when it can. Otherwise it attaches the caller to a pending
 * request for the same URL, or starts a ResourceManager text load. The text is parsed on a
 * thread-pool thread, and the cache update and callbacks are handed back through
 * ThreadDispatcher.BeginInvoke. The dictionaries have no locking; the pool thread itself only
 * parses text into a captured local.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ResourceFiles;
using UnityEngine;
using Object = UnityEngine.Object;

public static class StickersManager
{
    #region Private Fields

    /// <summary>
    /// Level to percentage map, set by Init. It stays null until Init runs, and then
    /// GetScaleForVipLevel returns 1 for every level.
    /// </summary>
    private static Dictionary<int, int> m_VipLevelScales;
    /// <summary>
    /// Parsed documents keyed by URL. Only successful loads are stored and nothing here removes
    /// them, so a URL that loaded once is served from memory afterwards.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, object>> m_Cache =
        new Dictionary<string, Dictionary<string, object>>();

    /// <summary>
    /// Callbacks for loads still in flight, keyed by URL. An entry exists from the first request
    /// until that load fails or succeeds. While it exists, later callers for the same URL join it
    /// instead of starting a second download.
    /// </summary>
    private static readonly Dictionary<string, StikersCacheCallbacks> m_CacheCallbacks =
        new Dictionary<string, StikersCacheCallbacks>();

    private static Dictionary<long, StickerInfo> m_Stickers;

    #endregion

    #region Properties

    /// <summary>
    /// Built on first access. LoadStickers returns an empty or partial dictionary on error rather
    /// than null, so a failed load is also kept and never retried.
    /// </summary>
    public static Dictionary<long, StickerInfo> Stickers { get { return m_Stickers ?? (m_Stickers = LoadStickers()); } }

    #endregion

    #region Public Methods

    public static void Init(Dictionary<int, int> _VipLevelScales)
    {
        m_VipLevelScales = _VipLevelScales;
    }

    /// <summary>
    /// Example: with Init given {3: 150}, level 3 yields 1.5. An unknown level, or no Init at all,
    /// yields 1.
    /// </summary>
    public static float GetScaleForVipLevel(int _Level)
    {
        var _Result = 0;

        if (m_VipLevelScales != null && m_VipLevelScales.TryGetValue(_Level, out _Result))
        {
            // Dividing by 100f keeps the fraction: 150 gives 1.5 instead of integer 1.
            return _Result / 100f;
        }

        return 1f;
    }

    /// <summary>
    /// Returns null for an unknown ID. The first call triggers loading of the bundled pack.
    /// </summary>
    public static StickerInfo GetSticker(long _ID)
    {
        StickerInfo _Result;

        Stickers.TryGetValue(_ID, out _Result);

        return _Result;
    }

    public static void LoadSticker(string _Url, Action<Dictionary<string, object>> _Success, Action _Fail)
    {
        Dictionary<string, object> _Data;

        if (m_Cache.TryGetValue(_Url, out _Data))
        {
            if (_Success != null)
            {
                _Success(_Data);
            }

            return;
        }

        StikersCacheCallbacks _Callbacks;

        if (m_CacheCallbacks.TryGetValue(_Url, out _Callbacks))
        {
            // Adding to the delegates lets every joined caller be notified by the one download;
            // null arguments add nothing.
            _Callbacks.Success += _Success;
            _Callbacks.Fail += _Fail;

            return;
        }

        // Only the first caller for a URL reaches here and starts the download.
        m_CacheCallbacks[_Url] = new StikersCacheCallbacks { Success = _Success, Fail = _Fail };

        ResourceManager.instance.Load(ResourceFileType.Text, _Url, false, UISuffixSet.None, 
            delegate(IResourceFile _File)
            {
                // A result that is not a TextFile, or has empty text, counts as failure. Nothing
                // is cached, so a later call starts a fresh download.
                if (!(_File is TextFile) || string.IsNullOrEmpty((_File as TextFile).Text))
                {
                    // Read back from the dictionary because callers may have joined after the
                    // first lookup; the captured local is still null for the first caller. The
                    // entry is removed before Fail runs, so a retry from inside Fail starts a new
                    // load.
                    _Callbacks = m_CacheCallbacks[_Url];
                    m_CacheCallbacks.Remove(_Url);

                    if (_Callbacks.Fail != null)
                    {
                        _Callbacks.Fail();
                    }

                    return;
                }

                ThreadPool.QueueUserWorkItem(
                    delegate (object a)
                    {
                        // If the JSON is not an object, the cast yields null, and null is cached
                        // and passed to Success.
                        _Data = MiniJSON.Deserialize(((_File as TextFile).Text)) as Dictionary<string, object>;

                        // The cache write and the callbacks run through ThreadDispatcher rather
                        // than on the pool thread.
                        ThreadDispatcher.BeginInvoke(
                            delegate
                            {
                                m_Cache[_Url] = _Data;

                                _Callbacks = m_CacheCallbacks[_Url];
                                m_CacheCallbacks.Remove(_Url);

                                if (_Callbacks.Success != null)
                                {
                                    _Callbacks.Success(_Data);
                                }
                            }
                        );
                    }
                );
            }, false
        );
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Reads the "Stickers" array of the bundled pack. Entries whose ID is missing (default -1) are
    /// skipped, and for duplicate IDs the first entry wins. A missing asset, unparsable JSON, a
    /// missing array or a non-object element throws, is logged, and leaves whatever was collected
    /// up to that point.
    /// </summary>
    private static Dictionary<long, StickerInfo> LoadStickers()
    {
        var _Result = new Dictionary<long, StickerInfo>();

        try
        {
            var _Asset = Resources.Load<TextAsset>("Stickers/default_stickers_pack");

            if (_Asset == null)
            {
                throw new Exception("Stickers pack not found");
            }

            var _Initial = MiniJSON.Deserialize(_Asset.text) as Dictionary<string, object>;

            if (_Initial == null)
            {
                throw new Exception("Cant parse stickers pack");
            }
            
            var _Stickers = _Initial.GetJson<List<object>>("Stickers", null);

            if (_Stickers == null)
            {
                throw new Exception("Cant parse stickers pack");
            }

            foreach (var _Sticker in _Stickers.Cast<Dictionary<string, object>>())
            {
                var _ID = _Sticker.GetJson<long>("ID", -1);
                if (_ID == -1 || _Result.ContainsKey(_ID))
                {
                    continue;
                }
                
                _Result[_ID] = new StickerInfo(_ID, _Sticker.GetJson<string>("Preview", null),
                    _Sticker.GetJson<string>("Url", null));
            }
        }
        catch (Exception _Exception)
        {
            Print.LogError("Cant load stickers pack: " + _Exception.Message);
        }

        return _Result;
    }

    #endregion

    /// <summary>
    /// Combined success and failure delegates for one pending URL.
    /// </summary>
    private class StikersCacheCallbacks
    {
        #region Properties

        public Action<Dictionary<string, object>> Success { get; set; }
        public Action Fail { get; set; }

        #endregion
    }
}
