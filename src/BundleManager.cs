/*
 * Loads, caches and unloads the asset bundles listed in AppConfig.BUNDLES, and looks up assets
 * inside the loaded ones. LoadBundle is a coroutine that checks the bundle's entry and returns a
 * cached bundle at once. Otherwise it waits until Caching is ready and no other load holds
 * m_WaitOne, checks download permission and disk space, then tries the streaming-assets copy
 * before the web copy through RequestBundle. Loaded bundles go into the shared static m_Bundles,
 * which LoadAsset and UnloadBundle read. Coroutines are started on the instance made in the static
 * constructor, so Init and the request stage of LoadBundle need the player to be running.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BundleManager : MonoBehaviour
{
    #region Class and Enum
    /// <summary>
    /// Reported through LoadBundle's failure callback; IS_NOT_BUNDLE covers both an unknown name
    /// and an entry whose hash is not valid.
    /// </summary>
    public enum ErrorCode
    {
        IS_NOT_BUNDLE = 0,
        CANT_DOWNLOAD,
        RESTRICT_DOWNLOAD,
        OUT_OF_FREE_SPACE,
    }
    #endregion // Class and Enum


    #region Const and readonly
    /// <summary>
    /// Coroutine host; it stays null outside play mode because the static constructor only creates
    /// it while playing.
    /// </summary>
    private static readonly BundleManager m_Instance;
    /// <summary>
    /// The bundle's listed size is multiplied by this in LoadBundle's free-space check.
    /// </summary>
    private const long UNPACKING_MULTIPLYER = 3L;
    #endregion // Const and readonly


    #region Fields
    /// <summary>
    /// Loaded bundles keyed by name, ignoring case to match GetBundleInfoByID, so "Cards" and
    /// "cards" share one entry.
    /// </summary>
    private static readonly Dictionary<string, AssetBundle> m_Bundles = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Set while one LoadBundle is requesting a bundle; other loads poll each frame until it
    /// clears, so only one request runs at a time. It is cleared by the success callback or by the
    /// failure path after both attempts.
    /// </summary>
    private static bool m_WaitOne = false;
    #endregion // Fields


    static BundleManager()
    {
        if (Application.isPlaying == true)
        {
            m_Instance = PluginUtility.CreateSinglton<BundleManager>();
        }
    }


    #region Behaviour Callbacks
    void Awake()
    {
    }
    #endregion // Behaviour Callbacks


    #region Interface
    /// <summary>
    /// Starts a load for every configured bundle marked Preload; the callbacks only log, and the
    /// loads queue on m_WaitOne.
    /// </summary>
    public static void Init()
    {
        foreach (var bundle in AppConfig.BUNDLES)
        {
            if (bundle.Preload == true)
            {
                m_Instance.StartCoroutine(LoadBundle(bundle.Name,
                    _Success: (_Bundle, _BundleName) =>
                    {
                        Print.Log("Succesfully preloaded project bundle " + _BundleName + " and it is " + (_Bundle == null ? " null." : " not null"));
                    },
                    _Failed: _BundleName =>
                    {
                        Print.Log("Couldn't preload project bundle " + _BundleName);
                    }));
            }
        }
    }

    /// <summary>
    /// True when the name has a configuration entry, whether or not the bundle is loaded.
    /// </summary>
    public static bool HasBundle(string _BundleName)
    {
        return GetBundleInfoByID(_BundleName) != null;
    }
    #endregion // Interface


    #region Static
    /// <summary>
    /// Each outcome calls at most one of _Success or _Failed and ends the coroutine; _Progress and
    /// _Cancel are passed only to the web attempt, not the streaming-assets one.
    /// </summary>
    public static System.Collections.IEnumerator LoadBundle(string _BundleName, Action<AssetBundle, string> _Success = null, Action<ErrorCode> _Failed = null, Action<float> _Progress = null, Func<bool> _Cancel = null, bool _AllowDownload = true)
    {

        Project.Bundle bundleInfo = GetBundleInfoByID(_BundleName);
        if (bundleInfo == null || bundleInfo.Hash.isValid == false)
        {
            Print.LogError("[BundleManager] Load bundle failed. Bundle has no info. BundleName: " + _BundleName);
            if (_Failed != null)
            {
                _Failed(ErrorCode.IS_NOT_BUNDLE);
            }
            yield break;
        }

        // An already loaded bundle is returned without waiting on the cache or the lock.
        if (m_Bundles.ContainsKey(_BundleName) == true)
        {
            if (_Success != null)
            {
                _Success(m_Bundles[_BundleName], _BundleName);
            }
            yield break;
        }

        while (Caching.ready == false)
        {
            yield return new WaitForEndOfFrame();
        }

        while (m_WaitOne == true)
        {
            yield return new WaitForEndOfFrame();
        }

        // Checked again because the load this coroutine waited on may have loaded this same
        // bundle.
        if (m_Bundles.ContainsKey(_BundleName) == true)
        {
            if (_Success != null)
            {
                _Success(m_Bundles[_BundleName], _BundleName);
            }
            yield break;
        }

        // The permission and free-space checks only apply when this hash of the file is not
        // already in Unity's cache.
        if (Caching.IsVersionCached(bundleInfo.File, bundleInfo.Hash) == false)
        {
            if (_AllowDownload == false)
            {
                if (_Failed != null)
                {
                    _Failed(ErrorCode.RESTRICT_DOWNLOAD);
                }
                yield break;
            }

            Cache cachedBundle = Caching.defaultCache;
            // Fails when three times the size exceeds the smaller of the cache's free space and
            // the disk's free space, plus what the cache already occupies. Example: size 100,
            // cache free 1000, disk free 200, occupied 50 gives 300 > 250, so OUT_OF_FREE_SPACE.
            if ((bundleInfo.Size * UNPACKING_MULTIPLYER) > Math.Min(cachedBundle.spaceFree, HWUtils.getFreeDiskSpace(cachedBundle.path)) + cachedBundle.spaceOccupied)
            {
                if (_Failed != null)
                {
                    _Failed(ErrorCode.OUT_OF_FREE_SPACE);
                }
                yield break;
            }
        }

        // Claimed before the first request and cleared by loadingComplete, so after each request
        // the flag shows whether that request succeeded.
        m_WaitOne = true;
        Action<AssetBundle> loadingComplete = (AssetBundle _Bundle) =>
        {
            Print.Log("[BundleManager] Load bundle success. BundleName: " + _BundleName);
            m_WaitOne = false;

            m_Bundles[_BundleName] = _Bundle;
            if (_Success != null)
            {
                _Success(m_Bundles[_BundleName], _BundleName);
            }
        };

        // Tries the copy under streaming assets first; RequestBundle's own failure callback is not
        // used, the flag is checked instead.
        yield return m_Instance.StartCoroutine(RequestBundle(bundleInfo, true, loadingComplete));

        if (m_WaitOne == true)
        {
            // Still set means the local copy failed, so the web path is tried with the caller's
            // progress and cancel callbacks.
            yield return m_Instance.StartCoroutine(RequestBundle(bundleInfo, false, loadingComplete, null, _Progress, _Cancel));
        }

        if (m_WaitOne == false)
        {
            yield break;
        }

        // Both attempts failed: the lock is released so waiting loads can proceed, then
        // CANT_DOWNLOAD is reported.
        m_WaitOne = false;

        if (_Failed != null)
        {
            _Failed(ErrorCode.CANT_DOWNLOAD);
        }

        yield break;
    }

    /// <summary>
    /// Unload(false) frees the bundle but leaves objects already loaded from it alive; unknown
    /// names are ignored.
    /// </summary>
    public static void UnloadBundle(string _BundleName)
    {
        if (m_Bundles.ContainsKey(_BundleName) == true)
        {
            m_Bundles[_BundleName].Unload(false);
            m_Bundles.Remove(_BundleName);
            Print.Log("Unload bundle: " + _BundleName);
        }
    }

    /// <summary>
    /// Loads from the first loaded bundle that contains the name; returns null and logs an error
    /// when no loaded bundle holds it or the load yields nothing.
    /// </summary>
    public static UnityEngine.Object LoadAsset(string _AssetName)
    {
        UnityEngine.Object asset = null;

        AssetBundle bundle = FindAssetInLoadedBundles(_AssetName);
        if (bundle != null)
        {
            asset = bundle.LoadAsset(_AssetName);
        }

        if (asset == null)
        {
            Print.LogError("Cant load asset: " + _AssetName);
        }

        return asset;
    }

    /// <summary>
    /// Typed form of LoadAsset with the same search and null handling.
    /// </summary>
    public static T LoadAsset<T>(string _AssetName) where T : UnityEngine.Object
    {
        T asset = null;

        AssetBundle bundle = FindAssetInLoadedBundles(_AssetName);
        if (bundle != null)
        {
            asset = bundle.LoadAsset<T>(_AssetName);
        }

        if (asset == null)
        {
            Print.LogError("Cant load asset: " + _AssetName);
        }

        return asset;
    }


    /// <summary>
    /// Runs one download through HttpManager, which hands back its result through a callback; a
    /// null result or an unsuccessful one counts as failure.
    /// </summary>
    private static IEnumerator RequestBundle(Project.Bundle _Bundle, bool _IsStreamingAsset, Action<AssetBundle> _OnSuccess, Action _OnFailed = null, Action<float> _OnProgress = null, Func<bool> _OnCancel = null)
    {

        yield return new WaitUntil(() => Caching.ready);

        HttpManager.Request request = null;
        yield return HttpManager.DownloadCoroutine("Request bundle", GetBundleFileName(_Bundle, _IsStreamingAsset), _Bundle.Hash, _Bundle.File, _OnProgress, _OnCancel, _Result => request = _Result, _IsStreamingAsset);

        if (request != null && request.IsSuccess == true)
        {
            if (_OnSuccess != null)
            {
                _OnSuccess(request.AssetBundle);
            }
        }
        else
        {
            if (_OnFailed != null)
            {
                _OnFailed();
            }
        }

        yield break;
    }


    /// <summary>
    /// Builds {streaming assets}/Bundles/{platform}_{name}_{hash}/{file}, with the platform name
    /// lower-cased.
    /// </summary>
    static string GetStreamingAssetPath(Project.Bundle _Bundle)
    {
        return string.Format("{0}/Bundles/{1}_{2}_{3}/{4}", Application.streamingAssetsPath, AppConfig.PLATFORM.ToTarget().ToString().ToLowerInvariant(), _Bundle.Name, _Bundle.Hash, _Bundle.File);
    }

    static string GetWebAssetPath(Project.Bundle _Bundle)
    {
        return string.Format("https://{0}/{1}_{2}_{3}/{4}", RemoteConfig.ResourceUrl, AppConfig.PLATFORM.ToTarget().ToString().ToLowerInvariant(), _Bundle.Name, _Bundle.Hash, _Bundle.File);
    }

    /// <summary>
    /// An absolute path or URL is passed through Uri so characters such as spaces come back
    /// escaped; a string that does not parse as absolute is returned as built.
    /// </summary>
    static string GetBundleFileName(Project.Bundle _Bundle, bool _IsStreamingAsset)
    {
        string bundleFileName = _IsStreamingAsset == true ? GetStreamingAssetPath(_Bundle) : GetWebAssetPath(_Bundle);
        Uri result;
        if (Uri.TryCreate(bundleFileName, UriKind.Absolute, out result) == true)
        {
            return result.AbsoluteUri;
        }

        return bundleFileName;
    }

    /// <summary>
    /// Dictionary does not define the order of Values, so when several loaded bundles hold the same
    /// name, which one is returned is not fixed.
    /// </summary>
    static AssetBundle FindAssetInLoadedBundles(string _Path)
    {
        foreach (AssetBundle bundle in m_Bundles.Values)
        {
            if (bundle.Contains(_Path) == true)
            {
                return bundle;
            }
        }

        return null;
    }

    /// <summary>
    /// Case-insensitive lookup in the configuration; the first matching entry wins and null means
    /// the name is unknown.
    /// </summary>
    static Project.Bundle GetBundleInfoByID(string _ID)
    {
        return AppConfig.BUNDLES.FirstOrDefault(_Bundle => string.Equals(_Bundle.Name, _ID, StringComparison.OrdinalIgnoreCase));
    }
    #endregion // Static
}
