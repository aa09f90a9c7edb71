/*
 * Loads Unity resources and image files, restoring real image data behind small placeholder
 * textures and keeping a disk cache of loaded files. The static part handles placeholders: a
 * texture is replaced in place from a "Compressed/<texture name>" text asset when its width or
 * height equals PLACEHOLDER_SIZE, and packed sprites are rebuilt from rects in a JSON description.
 * The instance part resolves a URL, hashed with its suffix set, first from the cache, then from
 * local resources, then from the web through one shared coroutine per URL. Loaded files are queued
 * and written one at a time by a worker thread driven from Update. Only temporary entries go into
 * cache.dat; persistent entries are rebuilt from their folder's file names.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using UnityEngine;
using ResourceFiles;
using Hashtable = System.Collections.Hashtable;

public class ResourceManager : MonoBehaviour
{
    #region ATLAS OPTIMIZATION

    /// <summary>
    /// Checks MonoBehaviour before GameObject, Material and Texture2D, and returns any other
    /// object, null included, unchanged. For a component it unpacks the whole owning GameObject and
    /// returns the first component of the same type found on it. _MarkAsNonReadable is passed on
    /// only for a Texture2D given directly; textures reached through a GameObject or a Material
    /// always use the default true.
    /// </summary>
    public static Object UnpackObject(Object _Obj, bool _MarkAsNonReadable = true)
    {
        var component = _Obj as MonoBehaviour;
        if (component != null)
        {
            var gameObject = component.gameObject;
            return UnpackGameObject(gameObject).GetComponent(_Obj.GetType());
        }

        if (_Obj is GameObject)
            return UnpackGameObject(_Obj as GameObject);

        if (_Obj is Material)
            return UnpackMaterial(_Obj as Material);

        if (_Obj is Texture2D)
            return UnpackTexture(_Obj as Texture2D, _MarkAsNonReadable);

        return _Obj;
    }

    /// <summary>
    /// Loads every sprite at _Path and unpacks the first one named _SpriteName; no match gives
    /// null, which UnpackSprite returns as is.
    /// </summary>
    public static Sprite LoadSprite(string _Path, string _SpriteName)
    {
        var sprites = Resources.LoadAll<Sprite>(_Path);
        return UnpackSprite(sprites != null ?
            sprites.FirstOrDefault(_Sprite => _Sprite.name == _SpriteName)
            : null);
    }

    /// <summary>
    /// The result is cast with "as", so it is null when the asset is missing or the unpacked object
    /// is not a T.
    /// </summary>
    public static T Load<T>(string _Path, bool _MarkAsNonReadable = true) where T : Object
    {
        return UnpackObject(Resources.Load<T>(_Path), _MarkAsNonReadable) as T;
    }

    public static Object Load(string _Path)
    {
        return UnpackObject(Resources.Load(_Path));
    }

    public static Object Load(string _Path, System.Type _Type)
    {
        return UnpackObject(Resources.Load(_Path, _Type));
    }

    /// <summary>
    /// Returns true only when the compressed text asset exists, has bytes and LoadImageExtended
    /// accepts them; the texture keeps its name and instance ID, so references to it stay valid.
    /// </summary>
    private static bool TryUnpackTexture(Texture2D _Texture, bool _MarkAsNonReadable)
    {
        var data = Resources.Load<TextAsset>(Path.Combine(COMPRESSED_RESOURCES_DIR, _Texture.name));
        var result = false;

        if (data != null && data.bytes != null && data.bytes.Length > 0)
        {
            result = _Texture.LoadImageExtended(data.bytes, _MarkAsNonReadable);
        }

        // Releases the text asset once its bytes have been consumed.
        Resources.UnloadAsset(data);
        return result;
    }

    /// <summary>
    /// Materials are unpacked first; a SpriteRenderer then gets its sprite swapped for a rebuilt
    /// one when the sprite is listed in the description file.
    /// </summary>
    private static void UnpackRenderer(Renderer _Renderer, HashSet<int> _ProcessedMaterialIDs)
    {
        UnpackMaterials(_Renderer.sharedMaterials, _ProcessedMaterialIDs);

        var spriteRenderer = _Renderer as SpriteRenderer;
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = UnpackSprite(spriteRenderer.sprite);
        }
    }

    /// <summary>
    /// Includes inactive children. One ID set is shared across all renderers, so a material used by
    /// several renderers is processed once per call.
    /// </summary>
    private static GameObject UnpackGameObject(GameObject _GameObj)
    {
        var processedMaterialIDs = new HashSet<int>();
        foreach (var _Renderer in _GameObj.GetComponentsInChildren<Renderer>(true))
        {
            UnpackRenderer(_Renderer, processedMaterialIDs);
        }
        return _GameObj;
    }

    private static void UnpackMaterials(Material[] _Mats, HashSet<int> _ProcessedMaterialIDs = null)
    {
        foreach (var _Mat in _Mats)
        {
            UnpackMaterial(_Mat, _ProcessedMaterialIDs);
        }
    }

    /// <summary>
    /// Unpacks every texture property reported for the material's shader. With no ID set, as from
    /// UnpackObject, no duplicate check is made.
    /// </summary>
    private static Material UnpackMaterial(Material _Mat, HashSet<int> _ProcessedMaterialIDs = null)
    {
        // HashSet.Add returns false for an ID already present, so a material seen earlier in this
        // pass is returned without work.
        if (_Mat == null || (_ProcessedMaterialIDs != null && !_ProcessedMaterialIDs.Add(_Mat.GetInstanceID())))
            return _Mat;

        // Properties holding a non-Texture2D texture become null through "as", and UnpackTexture
        // returns null unchanged.
        foreach (var _TextureProp in ShaderPropertiesPrebuild.GetShaderTextureProperties(_Mat.shader))
        {
            UnpackTexture(_Mat.GetTexture(_TextureProp) as Texture2D);
        }

        return _Mat;
    }

    /// <summary>
    /// The lookup key is "&lt;texture name&gt;/&lt;sprite name&gt;", for example "atlas/icon" for
    /// sprite icon in texture atlas. Unlisted sprites are returned as is; listed ones trigger an
    /// in-place unpack of their texture and a new sprite built on it on every call.
    /// </summary>
    private static Sprite UnpackSprite(Sprite _Sprite)
    {
        if (_Sprite == null)
            return null;

        // The description is read once; if it is missing, an empty dictionary is cached, so later
        // calls do not retry the load.
        if (m_PackedSprites == null)
            m_PackedSprites = LoadSprites();

        SpriteInfo spriteInfo;
        if (!m_PackedSprites.TryGetValue(_Sprite.texture.name + "/" + _Sprite.name, out spriteInfo))
        {
            return _Sprite;
        }

        var texture = UnpackTexture(_Sprite.texture);
        if (texture == null)
        {
            return _Sprite;
        }
        // Extrusion 1 and a full-rect mesh are used regardless of the sprite's original settings.
        return Sprite.Create(texture, spriteInfo.Rect, spriteInfo.Pivot, spriteInfo.PixelPerUnit, 1, SpriteMeshType.FullRect);
    }

    /// <summary>
    /// Always returns the same texture object it was given, changed in place when unpacking
    /// succeeds.
    /// </summary>
    private static Texture2D UnpackTexture(Texture2D _Tex, bool _MarkAsNonReadable = true)
    {
        // Only textures with width or height equal to 8 are considered: an 8x8 or 256x8 texture
        // goes on, while a 256x256 texture or an ignored ID returns at once.
        var isNotUnpackable = _Tex == null || m_IgnoredTextures.Contains(_Tex.GetInstanceID()) || (_Tex.width != PLACEHOLDER_SIZE && _Tex.height != PLACEHOLDER_SIZE);
        if (isNotUnpackable)
            return _Tex;

        // A texture found not readable is recorded, so later calls skip it, yet one unpack attempt
        // is still made now.
        if (!_Tex.IsReadable())
            m_IgnoredTextures.Add(_Tex.GetInstanceID());

        // A failed unpack is recorded so the missing compressed asset is not looked up again for
        // this texture.
        if (TryUnpackTexture(_Tex, _MarkAsNonReadable) == false)
            m_IgnoredTextures.Add(_Tex.GetInstanceID());

        return _Tex;
    }

    /// <summary>
    /// Reads "Compressed/compression" and indexes its sprites by Name; a missing file logs an error
    /// and yields an empty map.
    /// </summary>
    private static Dictionary<string, SpriteInfo> LoadSprites()
    {
        var path = Path.Combine(COMPRESSED_RESOURCES_DIR, DESCRIPTION_FILE);
        var asset = Resources.Load<TextAsset>(path);

        if (asset == null)
        {
            Print.LogError("Cant find compression description file: " + path);
            return new Dictionary<string, SpriteInfo>();
        }
        // ToDictionary throws when two entries share a Name, so names in the description must be
        // unique.
        return JsonUtility.FromJson<CompressionInfo>(asset.text).Sprites.ToDictionary(_SpriteInfo => _SpriteInfo.Name);
    }

    #endregion ATLAS OPTIMIZATION

    public static ResourceManager instance;

    /// <summary>
    /// Runs once, before first use of the type. The singleton component is created only in play
    /// mode; otherwise instance stays null, and EraseCache then skips reloading.
    /// </summary>
    static ResourceManager()
    {
        m_IgnoredTextures = new HashSet<int>(); // Optimize atlas. Store invalid (already read) ids.
        m_CachePath = HWPath.TemporaryCachePath;

        if (Application.isPlaying)
        {
            instance = PluginUtility.CreateSinglton<ResourceManager>();
        }

        Print.Log("[ResourceManager] Init cache: " + GetCacheDir());
    }

    /// <summary>
    /// Builds UI styles for the notification and special-offer icons and hands them to Preload. A
    /// name listed more than once adds no second load when ImageRequest.Equals treats the requests
    /// as equal, because Preload skips requests already in the persistent set.
    /// </summary>
    public void Init()
    {
        var _Styles = new List<UIStyle>
        {
            AtlasManager.instance.PrefetchNotificationIcon("notification_lottery_win", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_lottery_win", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_friend", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_friend", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_win", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_win", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_win", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_win", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_roulette", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_roulette", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_boost", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_boost", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_mtt", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_mtt", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_chips", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_chips", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_chips", true),
            AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_chips", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_coins", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_coins", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_coins", true),
            AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_coins", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_tickets", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_tickets", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_tickets", true),
            AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_tickets", true),

            AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_vip", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_vip", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_vip", true),
            AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_vip", true),            

            AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", false),
            AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", true),

            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_1", false),
            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_1", true),

            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_2", false),
            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_2", true),

            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_3", false),
            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_3", true),

            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_4", false),
            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_4", true),

            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_5", false),
            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_5", true),

            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_6", false),
            AtlasManager.instance.PrefetchNotificationIcon("chips_icon_6", true),

            AtlasManager.instance.PrefetchSpecialOfferIcon("specials_personal_offer_icon"),
            AtlasManager.instance.PrefetchSpecialOfferIcon("specials_marathon3days_icon"),
            AtlasManager.instance.PrefetchSpecialOfferIcon("specials_marathon5days_icon"),
            AtlasManager.instance.PrefetchSpecialOfferIcon("specials_marathon7days_icon"),
            AtlasManager.instance.PrefetchSpecialOfferIcon("specials_purchase_bonus_icon"),
            AtlasManager.instance.PrefetchSpecialOfferIcon("specials_welcome_bonus_icon"),
        };

        Preload(_Styles);
    }

    /// <summary>
    /// Adds each style's normal-state sprite request to the persistent set and loads only the
    /// requests that were new, so calling this again with the same styles starts no loads.
    /// </summary>
    public void Preload(IEnumerable<UIStyle> _Styles)
    {        
        var requests = new List<ImageRequest>();

        foreach (var _Style in _Styles)
        {
            var request = _Style.StateNormal.SpriteRequest;
            if (request == null)
                continue;
            // Membership depends only on ImageRequest.Equals, since PersistentListComparer gives
            // every request the same hash code.
            if (m_PersistentList.Contains(request))
                continue; // already in persistent list. Skip it

            Print.Log("[ResourceManager] Add new url for preload: " + _Style.StateNormal.SpriteRequest.Url);
            m_PersistentList.Add(request);
            requests.Add(request);
        }

        // Passing only the new requests keeps earlier persistent images from being checked again
        // here.
        LoadPersistentImages(requests);
    }

    /// <summary>
    /// Upper bound on temporary entries written to cache.dat; each save above it evicts the single
    /// oldest entry.
    /// </summary>
    private const int CACHE_FILES_LIMIT = 500;
    private static string m_CachePath; // Read only cache path for this project
    /// <summary>
    /// Set only by changes to temporary entries, because persistent entries are never written to
    /// cache.dat.
    /// </summary>
    private bool m_IsDirty = false;
    /// <summary>
    /// Stops LoadCacheInfo and EraseCache from calling each other in a loop when the cache keeps
    /// failing to load.
    /// </summary>
    private bool m_IsErasingCache = false;
    /// <summary>
    /// Stays null until the first lookup or Update loads it from disk.
    /// </summary>
    private Dictionary<UInt128, CachedFileInfo> m_LocalCache = null;
    /// <summary>
    /// At most one save runs at a time; a new thread starts only once this one reports Stopped.
    /// </summary>
    private Thread m_CacheThread = null;
    private static readonly HashSet<int> m_IgnoredTextures;
    /// <summary>
    /// Keyed by "&lt;texture name&gt;/&lt;sprite name&gt;"; filled lazily by UnpackSprite.
    /// </summary>
    private static Dictionary<string, SpriteInfo> m_PackedSprites;
    
    /// <summary>
    /// The entry being saved, or last saved, by the worker thread, which reads it directly. It is
    /// reassigned only after the thread has stopped. m_CacheQueue below holds files waiting to be
    /// saved, keyed by hash.
    /// </summary>
    private CacheQueueItem m_CacheItem = null;
    private Dictionary<string, List<System.Action<IResourceFile>>> m_LoadTexCallbackMap = 
        new Dictionary<string, List<System.Action<IResourceFile>>>(); // Make sure each texture with the same 
                                            // url will start the only one web request.
    private Dictionary<UInt128, CacheQueueItem> m_CacheQueue = new Dictionary<UInt128, CacheQueueItem>();
    /// <summary>
    /// Requests whose images are loaded at startup and again after the cache is erased.
    /// </summary>
    private HashSet<ImageRequest> m_PersistentList = new HashSet<ImageRequest>(new PersistentListComparer());
    
    #region PUBLIC

    /// <summary>
    /// Pairs a texture with the function that releases it, so the holder can free it without
    /// knowing how it was created.
    /// </summary>
    public class TexturePtr
    {
        public TexturePtr(Texture2D _Ptr, System.Action<Texture2D> _Unload)
        {
            Ptr = _Ptr;
            Unload = _Unload;
        }

        System.Action<Texture2D> Unload { get; set; }
        public Texture2D Ptr { get; private set; }
        public int Width
        {
            get
            {
                return (Ptr != null) ? Ptr.width : 0;
            }
        }
        public int Height
        {
            get
            {
                return (Ptr != null) ? Ptr.height : 0;
            }
        }

        /// <summary>
        /// Invokes the unload function at most once, because Ptr is cleared afterwards and a second
        /// call finds it null.
        /// </summary>
        public void Destroy()
        {
            if (Ptr != null && Unload != null)
                Unload(Ptr);
            Ptr = null;
        }

        /// <summary>
        /// Resources.UnloadAsset suits assets loaded through Resources; DestroyCallback below uses
        /// Object.Destroy, which suits textures created at run time.
        /// </summary>
        public static void UnloadCallback(Texture2D _Texture)
        {
            Resources.UnloadAsset(_Texture);
        }

        public static void DestroyCallback(Texture2D _Texture)
        {
            Object.Destroy(_Texture);
        }
    }

    public class LoadTexResult
    {
        public TexturePtr Texture;
        public UISuffixSet SuffixFallback;

        public LoadTexResult()
        {

        }
    }

    /// <summary>
    /// Web resources ignore the suffix set, so their key depends on the URL alone. The callback
    /// runs before this method returns on a cache hit or a local load, and later from a coroutine
    /// on a web load; it may receive null when loading fails.
    /// </summary>
    public void Load(
        ResourceFileType _FileType,
        string _Url,
        bool _IgnoreProxy,
        UISuffixSet _SuffixSet,
        System.Action<IResourceFile> _OnLoadCallback,
        bool _Temp = false)
    {
        bool isWebResource = IsWebResource(_Url);
        // A string counts as a web resource when it parses as an absolute URI; a relative path
        // such as icons/chip does not.
        if (isWebResource)
            _SuffixSet = UISuffixSet.None;
        var key = GetHash(_Url, _SuffixSet);

        // Also covers files still waiting in the save queue, whose in-memory copy is used.
        var _LoadRequest = StartLoadFromCache(key, _FileType, _Url);
        if (_LoadRequest.Result)
        {
            if (_OnLoadCallback != null)
                _OnLoadCallback(_LoadRequest.File);
            return;
        }

        // Local resource
        if (isWebResource == false)
        {
            // Local files are cached as persistent, so _Temp matters only for web loads.
            StartLoadFromLocalResource(_FileType, _Url, _SuffixSet, key, _OnLoadCallback);
            return;
        }

        // The coroutine's result reaches the callback later, and only through
        // m_LoadTexCallbackMap.
        StartLoadFromWeb(_FileType, _Url, _IgnoreProxy, key, _Temp, _OnLoadCallback);
    }

    /// <summary>
    /// Local resources always count as available. Web URLs are hashed with UISuffixSet.None,
    /// matching the key Load uses for them. The check also refreshes the entry's access time.
    /// </summary>
    public bool HasLocalCopy(string _Url)
    {
        return !IsWebResource(_Url) || InCache(GetHash(_Url, UISuffixSet.None));
    }

    /// <summary>
    /// Deletes the whole image cache folder, logging rather than throwing on failure. With a live
    /// instance it then rebuilds the index, which is now empty, and starts reloading every
    /// persistent image.
    /// </summary>
    public static void EraseCache()
    {
        var path = GetCacheDir();
        try
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Print.Log("[ResourceManager] Erase cache: " + path);
        }
        catch (System.Exception)
        {
            Print.LogError("[ResourceManager] Cant erase cache: " + path);
        }
        // Files already waiting in m_CacheQueue are kept and are saved later into the recreated
        // folders.
        if (instance != null)
        {
            instance.LoadCacheInfo();
            instance.LoadPersistentImages();
        }
    }
    #endregion PUBLIC

    #region Update
    /// <summary>
    /// Queue handling runs first, so an entry recorded in this frame is written to cache.dat in the
    /// same frame.
    /// </summary>
    private void Update()
    {
        ProcessCacheQueue();
        SaveCacheInfo();
    }
    #endregion Update

    #region CACHE_TOOLS
    private static string GetLocalCacheDataPath()
    {
        return HWPath.Combine(GetCacheDir(), "cache.dat");
    }

    /// <summary>
    /// The file name is the hash's string form, and LoadCacheInfo parses persistent file names back
    /// with UInt128.Parse, so both must agree.
    /// </summary>
    private static string GetCachePath(UInt128 _Hash, bool _Temp)
    {
        return HWPath.Combine(GetCacheDirPath(_Temp), _Hash.ToString());
    }

    private static string GetCacheDirPath(bool _Temp)
    {
        return HWPath.Combine(GetCacheDir(), _Temp ? "temp" : "persistent");
    }

    private static string GetCacheDir()
    {
        return HWPath.Combine(m_CachePath, "imgcache");
    }

    /// <summary>
    /// Runs on the main thread between saves. It first records the item whose save has just
    /// finished, then starts a low-priority thread for the next queued item. The dictionary decides
    /// which item comes next; it gives no ordering.
    /// </summary>
    private void ProcessCacheQueue()
    {
        if (m_CacheQueue == null || ThreadIsFree() == false)
            return;

        if (m_LocalCache == null)
            LoadCacheInfo();

        // The entry is recorded even when the worker thread logged a save error; InCache drops it
        // later if the file turns out to be missing.
        if (m_CacheItem != null) // Add cached file info (just successfull cached file)
        {
            m_LocalCache.Add(m_CacheItem.Hash, new CachedFileInfo(m_CacheItem.Hash, m_CacheItem.Temp, Utility.GetUnixTicksTimeStamp()));
            SetDirtyForCacheInfo(m_CacheItem.Temp);
            m_CacheQueue.Remove(m_CacheItem.Hash);
        }

        // Takes the first enumerated queue entry, or null when the queue is empty, which ends
        // processing until another file is queued.
        using (var _CacheQueueEnumerator = m_CacheQueue.GetEnumerator())
            m_CacheItem = _CacheQueueEnumerator.MoveNext() ? _CacheQueueEnumerator.Current.Value : null;
        if (m_CacheItem == null)
            return;

        // Removes a stale index entry so the Add in a later pass does not meet a duplicate key.
        // This also drops the item from the queue, but m_CacheItem still holds it and it is saved.
        if (m_LocalCache.ContainsKey(m_CacheItem.Hash))
            DeleteFromCacheInfo(m_CacheItem.Hash);

        // The thread reads m_CacheItem rather than a parameter, which is why the field stays fixed
        // until ThreadIsFree reports Stopped.
        m_CacheThread = new Thread(UpdateCacheQueueBackground)
        {
            Priority = System.Threading.ThreadPriority.Lowest
        };
        m_CacheThread.Start();
    }

    /// <summary>
    /// Rewrites cache.dat from scratch with only the temporary entries, then evicts the least
    /// recently used one if more than 500 were written. For example, 501 entries evict one, leaving
    /// 500. The dirty flag is cleared even when saving fails.
    /// </summary>
    private void SaveCacheInfo()
    {
        if (m_IsDirty && m_LocalCache != null)
        {
            try
            {
                if (Directory.Exists(GetCacheDir()) == false)
                    Directory.CreateDirectory(GetCacheDir());

                int nTemporalCount = 0;
                CachedFileInfo oldestTempFile = null;
                // Each record is Low, High and LastAcess. LoadCacheInfo reads three 8-byte values
                // per record, so this layout must stay in step with that reader.
                using (var _FileStream = new FileStream(GetLocalCacheDataPath(), FileMode.Create))
                using (var _BinaryWriter = new BinaryWriter(_FileStream))
                {
                    foreach (var _LocalFileData in m_LocalCache.Values)
                    {
                        if (_LocalFileData.Temporal)
                        {
                            _BinaryWriter.Write(_LocalFileData.Hash.Low);
                            _BinaryWriter.Write(_LocalFileData.Hash.High);
                            _BinaryWriter.Write(_LocalFileData.LastAcess);
                            ++nTemporalCount;

                            if (oldestTempFile == null || oldestTempFile.LastAcess > _LocalFileData.LastAcess)
                                oldestTempFile = _LocalFileData;
                        }
                    }
                }

                // cache.dat has already been written at this point, so the evicted entry stays in
                // it until a later save; InCache removes it once its file is missing.
                if (nTemporalCount > CACHE_FILES_LIMIT && oldestTempFile != null)
                {
                    // remove cache file
                    var cachePath = GetCachePath(oldestTempFile.Hash, oldestTempFile.Temporal);
                    if (File.Exists(cachePath))
                        File.Delete(cachePath);

                    // delete cache info
                    DeleteFromCacheInfo(oldestTempFile.Hash);
                }
            }
            catch (System.Exception _Exception)
            {
                Print.LogError("[ResourceManager] Cant save local cache file: " + _Exception.Message);
            }
        }
        // Also clears the flag set by the eviction's DeleteFromCacheInfo, so that change waits for
        // the next dirty save.
        m_IsDirty = false;
    }

    /// <summary>
    /// Replaces the whole index with one built from disk. Temporary entries come from cache.dat
    /// with their saved access times; persistent ones come from the persistent folder's file names
    /// with access time 0, so eviction never selects them. Any error erases the cache.
    /// </summary>
    private void LoadCacheInfo()
    {
        m_LocalCache = new Dictionary<UInt128, CachedFileInfo>();

        // Load cache info and init cache folders
        try
        {
            // CreateDirectory leaves an existing folder as it is, so these calls are harmless when
            // the folders already exist.
            if (Directory.Exists(GetCacheDir()) == false)
                Directory.CreateDirectory(GetCacheDir());

            string path = GetCacheDirPath(false);
            if (File.Exists(path) == false)
                Directory.CreateDirectory(path);

            path = GetCacheDirPath(true);
            if (File.Exists(path) == false)
                Directory.CreateDirectory(path);

            int nTempCount = 0;
            int nPersistentCount = 0;

            if (File.Exists(GetLocalCacheDataPath()) == true)
            {
                using (var _FileStream = new FileStream(GetLocalCacheDataPath(), FileMode.Open))
                using (var _BinaryReader = new BinaryReader(_FileStream))
                {
                    // Records are read until the stream ends; a truncated final record raises an
                    // exception, which leads to erasing the cache.
                    while (_BinaryReader.BaseStream.Position != _BinaryReader.BaseStream.Length)
                    {
                        var file = new CachedFileInfo(new UInt128(_BinaryReader.ReadUInt64(), _BinaryReader.ReadUInt64()), true, _BinaryReader.ReadInt64());
                        m_LocalCache.Add(file.Hash, file);
                        ++nTempCount;
                    }
                }
            }

            // A file name that fails to parse as a hash, or a hash already read from cache.dat,
            // throws and likewise erases the cache.
            foreach (var persistentFile in Directory.GetFiles(GetCacheDirPath(false)))
            {
                var file = new CachedFileInfo(UInt128.Parse(Path.GetFileName(persistentFile)), false, 0);
                m_LocalCache.Add(file.Hash, file);
                ++nPersistentCount;
            }

            Print.Log("[ResourceManager] Load " + nTempCount.ToString() + " tempory and " + nPersistentCount.ToString() + " persistant files");
        }
        catch (System.Exception _Exception)
        {
            Print.LogError("[ResourceManager] Init cache error! (" + _Exception.Message + ")");

            // erase cache on fail
            if (m_IsErasingCache == false)
            {
                // EraseCache calls LoadCacheInfo on the singleton again; with the flag set, a
                // second failure only logs.
                m_IsErasingCache = true;
                EraseCache();
                m_IsErasingCache = false;
            }
        }
    }

    /// <summary>
    /// Removes the hash from both the save queue and the index without deleting any file. Only
    /// temporary entries mark cache.dat as changed.
    /// </summary>
    private void DeleteFromCacheInfo(UInt128 _Hash)
    {
        if (m_LocalCache == null)
            LoadCacheInfo();
        try
        {
            m_CacheQueue.Remove(_Hash);
            CachedFileInfo cachedFileInfo;
            if (m_LocalCache.TryGetValue(_Hash, out cachedFileInfo))
                m_LocalCache.Remove(_Hash);
            if (cachedFileInfo != null)
                SetDirtyForCacheInfo(cachedFileInfo.Temporal);
        }
        catch (System.Exception _Exception)
        {
            Print.LogError("[ResourceManager] Remove cache exception: " + _Exception.Message + ", hash: " + _Hash);
        }
    }

    /// <summary>
    /// Persistent entries are rebuilt from file names, so only temporary ones require cache.dat to
    /// be rewritten.
    /// </summary>
    private void SetDirtyForCacheInfo(bool _IsTemp)
    {
        if (_IsTemp)
            m_IsDirty = true;
    }

    private bool IsWebResource(string _Url)
    {
        System.Uri UrlCandidate;
        return System.Uri.TryCreate(_Url, System.UriKind.Absolute, out UrlCandidate);
    }
    #endregion CACHE_TOOLS

    #region THREAD
    /// <summary>
    /// A thread that has never been created, or that has finished, counts as free; any other state
    /// counts as busy.
    /// </summary>
    bool ThreadIsFree()
    {
        return (m_CacheThread == null || m_CacheThread.ThreadState == System.Threading.ThreadState.Stopped );
    }

    /// <summary>
    /// Runs on the worker thread; a failed save is only logged, and ProcessCacheQueue records the
    /// item either way.
    /// </summary>
    void UpdateCacheQueueBackground()
    {
        if (m_CacheItem != null)
            try
            {
                var path = GetCachePath(m_CacheItem.Hash, m_CacheItem.Temp);
                m_CacheItem.File.Save(path);
            }
            catch (System.Exception _Exception)
            {
                Print.LogError("[ResourceManager] Exception while save cache file: " + _Exception.Message);
            }
    }

    /// <summary>
    /// A null list means every persistent request, as EraseCache passes. Entries already on disk or
    /// waiting in the queue are skipped; each request's Temporary flag decides whether a web image
    /// is cached as temporary.
    /// </summary>
    private void LoadPersistentImages(IEnumerable<ImageRequest> _List = null)
    {
        foreach (var _Request in _List ?? m_PersistentList)
        {
            var url = _Request.Url;

            // The hash uses UISuffixSet.None, the same key Load gives web URLs and local resources
            // loaded here.
            if (InCache(GetHash(url, UISuffixSet.None)))
                continue;

            Load(ResourceFileType.Texture, url, false, UISuffixSet.None,
                _Result =>
                {
                    Print.Log("[ResourceManager] Persistent image loaded: " + url);
                },
                _Request.Temporary
            );
        }
    }
    #endregion THREAD

    #region LOAD_TEX

    /// <summary>
    /// LastAcess holds Utility.GetUnixTicksTimeStamp values for temporary entries and 0 for
    /// persistent ones.
    /// </summary>
    private class CachedFileInfo
    {
        public CachedFileInfo(UInt128 _Hash, bool _Temporal, long _LastAcess)
        {
            Hash = _Hash;
            Temporal = _Temporal;
            LastAcess = _LastAcess;
        }
        public UInt128 Hash;
        public bool Temporal;
        public long LastAcess;
    }

    /// <summary>
    /// Result tells whether File holds a usable loaded file; File is left unset when Result is
    /// false.
    /// </summary>
    private class LoadFileRequest
    {
        public LoadFileRequest(UInt128 _Hash, ResourceFileType _FileType, string _Url)
        {
            Hash = _Hash;
            FileType = _FileType;
            Url = _Url;
        }

        public UInt128 Hash;
        public ResourceFileType FileType;
        public IResourceFile File;
        public bool Result;
        public string Url;
    }

    /// <summary>
    /// A loaded file waiting to be written under Hash in the temp or persistent folder.
    /// </summary>
    private class CacheQueueItem
    {
        public UInt128 Hash;
        public IResourceFile File;
        public bool Temp;
    }

    /// <summary>
    /// Counts as cached when the index entry's file exists, or when the hash is still in the save
    /// queue. A hit stamps the current time and, for temporary entries, marks cache.dat for
    /// rewriting. An entry whose file is gone is dropped and reported as absent.
    /// </summary>
    private bool InCache(UInt128 _Hash)
    {
        if (m_LocalCache == null)
            LoadCacheInfo();

        if (m_LocalCache.ContainsKey(_Hash))
        {
            CachedFileInfo cachedFileInfo = m_LocalCache[_Hash];
            // This access time is what SaveCacheInfo compares when choosing which temporary file
            // to evict.
            cachedFileInfo.LastAcess = Utility.GetUnixTicksTimeStamp();

            if (File.Exists(GetCachePath(cachedFileInfo.Hash, cachedFileInfo.Temporal)) == false)
            {
                DeleteFromCacheInfo(cachedFileInfo.Hash);
                return false;
            }
            
            SetDirtyForCacheInfo(cachedFileInfo.Temporal);
            return true;
        }

        // Queued files are not in the index yet but can be served from memory by LoadCachedData.
        return m_CacheQueue.ContainsKey(_Hash);
    }

    /// <summary>
    /// A file is queued only if PrepareForCache accepts it. A hash already in the queue makes
    /// Dictionary.Add throw ArgumentException; it is logged, and the earlier queued copy is kept.
    /// </summary>
    private void PushCacheInQueue(UInt128 _Hash, IResourceFile _File, UISuffixSet _SuffixSet, bool _Temporal)
    {
        try
        {
            if (_File.PrepareForCache(_SuffixSet))
            {
                m_CacheQueue.Add(_Hash, new CacheQueueItem()
                {
                    Hash = _Hash,
                    Temp = _Temporal,
                    File = _File
                });
            }
        }
        catch (System.ArgumentException _Exception)
        {
            // Reached when the same key is loaded again before its first copy has been saved.
            Print.LogError("[ResourceManager] Key \"" + _Hash + "\"" + _Exception.Message);
        }
    }

    /// <summary>
    /// Expects m_LocalCache to be loaded already; StartLoadFromCache makes sure of this by calling
    /// InCache first. Any exception is logged and turned into Result false.
    /// </summary>
    private void LoadCachedData(LoadFileRequest _Request)
    {
        try
        {
            CachedFileInfo cachedFileInfo;
            if (m_LocalCache.TryGetValue(_Request.Hash, out cachedFileInfo) == false)
            {
                // Not yet on disk: the in-memory file waiting in the queue is validated and handed
                // out.
                if (m_CacheQueue.ContainsKey(_Request.Hash))
                {
                    var cacheItem = m_CacheQueue[_Request.Hash];
                    cacheItem.File.Validate();
                    _Request.File = cacheItem.File;
                    _Request.Result = true;
                }
                else
                    throw new System.Exception(string.Format("Cant find resource {0} in cache\n{1}", _Request.Url, _Request.Hash));
                return;
            }

            var filePath = GetCachePath(_Request.Hash, cachedFileInfo.Temporal);
            if (File.Exists(filePath))
            {
                _Request.File = ResourceFile.CreateFileByType(_Request.FileType);
                _Request.File.Load(filePath);
                _Request.Result = true;
            }
            else
                _Request.Result = false;
        }
        catch (System.Exception e)
        {
            Print.LogError("[ResourceManager] LoadCachedImageData " + _Request.Url + " exception: " + e.Message);
            _Request.Result = false;
        }
    }

    /// <summary>
    /// The key is the MD5 digest of the UTF-8 bytes of the URL followed by the suffix set's Set,
    /// held as a 128-bit value; it also names the cache file. Any exception yields a default
    /// UInt128.
    /// </summary>
    private UInt128 GetHash(string _Url, UISuffixSet _SuffixSet)
    {
        try
        {
            var utf8Encode = new UTF8Encoding();
            var md5Crypt = MD5.Create();
            byte[] plainText = utf8Encode.GetBytes(_Url + _SuffixSet.Set);
            byte[] resultHash = md5Crypt.ComputeHash(plainText);
            return new UInt128(resultHash);
        }
        catch (System.Exception)
        {
            return new UInt128();
        }
    }

    /// <summary>
    /// On a failed read the entry is removed, so the caller's fallback load queues a fresh copy
    /// under the same key.
    /// </summary>
    private LoadFileRequest StartLoadFromCache(UInt128 _Key, ResourceFileType _FileType, string _Url)
    {
        var _LoadRequest = new LoadFileRequest(_Key, _FileType, _Url);
        if (InCache(_Key) == false)
        {
            _LoadRequest.Result = false;
            return _LoadRequest;
        }

        LoadCachedData(_LoadRequest);
        // DeleteFromCacheInfo also drops any queued copy, so a failed queued file is not reused
        // either.
        if (_LoadRequest.Result == false)
            DeleteFromCacheInfo(_Key);

        return _LoadRequest;
    }

    /// <summary>
    /// LoadResource can change the suffix set through ref; the changed set goes to PrepareForCache,
    /// while the key stays the one hashed from the requested set. The callback gets null on
    /// failure.
    /// </summary>
    private void StartLoadFromLocalResource(ResourceFileType _FileType, string _Url, UISuffixSet _SuffixSet, UInt128 _Hash, System.Action<IResourceFile> _OnLoadCallback)
    {
        var file = ResourceFile.CreateFileByType(_FileType);
        
        // A missing type mapping and a failed load are handled alike: nothing is cached and the
        // callback receives null.
        if (file == null || file.LoadResource(_Url, ref _SuffixSet) == false)
            file = null;
        else
            PushCacheInQueue(_Hash, file, _SuffixSet, false);

        if (_OnLoadCallback != null)
            _OnLoadCallback(file);
    }

    /// <summary>
    /// Only the first request for a URL starts the coroutine; later ones just add their callback.
    /// The first request's file type, hash and temporary flag therefore decide the result that all
    /// of them receive.
    /// </summary>
    private void StartLoadFromWeb(ResourceFileType _FileType, string _Url, bool _IgnoreProxy, UInt128 _Hash, bool _Temporal, System.Action<IResourceFile> _OnLoadCallback)
    {
        bool bWebLoaderFound = false;
        if (m_LoadTexCallbackMap.ContainsKey(_Url) == false)
            m_LoadTexCallbackMap[_Url] = new List<System.Action<IResourceFile>>();
        else
            bWebLoaderFound = true;
        m_LoadTexCallbackMap[_Url].Add(_OnLoadCallback);

        if (bWebLoaderFound == false)
            StartCoroutine(LoadFromWeb(_FileType, _Url, _IgnoreProxy, _Hash, _Temporal));
    }

    /// <summary>
    /// Every waiting callback receives the same file instance, or null when the request, its error
    /// check or the file load fails.
    /// </summary>
    private IEnumerator LoadFromWeb(ResourceFileType _FileType, string _Url, bool _IgnoreProxy, UInt128 _Hash, bool _Temporal)
    {
        // Adds a random hash parameter so that each request URL differs.
        var remoteUrl = UrlTools.HttpUtility.AddParam(_Url, "hash", Utility.RandomHash());
        HttpManager.Request asset = null;
        yield return HttpManager.GETCoroutine("load texture from web", remoteUrl, response => asset = response, _IgnoreProxy, false);

        var file = default(IResourceFile);
        if (asset != null && string.IsNullOrEmpty(asset.Error))
        {
            file = ResourceFile.CreateFileByType(_FileType);
            if (file == null || file.LoadWeb(asset) == false)
                file = null;
            else
                PushCacheInQueue(_Hash, file, UISuffixSet.None, _Temporal);
        }

        List<System.Action<IResourceFile>> callbacks;
        if (m_LoadTexCallbackMap.TryGetValue(_Url, out callbacks))
        {
            // The entry is removed before the callbacks run, so a callback that loads the same URL
            // again starts a new request instead of joining this finished one.
            m_LoadTexCallbackMap.Remove(_Url);

            if (callbacks != null)
                foreach (var callback in callbacks)
                    if (callback != null)
                        callback(file);
        }
    }

    /// <summary>
    /// Gives every request the same hash code, the comparer's own, so the HashSet decides
    /// membership through Equals alone.
    /// </summary>
    private class PersistentListComparer : IEqualityComparer<ImageRequest>
    {
        public bool Equals(ImageRequest _Request0, ImageRequest _Request1)
        {
            return _Request0.Equals(_Request1);
        }

        public int GetHashCode(ImageRequest _Request)
        {
            // base refers to the comparer object, so this value ignores _Request entirely.
            return base.GetHashCode();
        }
    }
    #endregion LOAD_TEX

    #region COMPRESSION
    /// <summary>
    /// Width or height that marks a texture as a placeholder whose real image is stored separately.
    /// </summary>
    public const int PLACEHOLDER_SIZE = 8;
    /// <summary>
    /// Resources folder holding one text asset per placeholder texture, named after it, along with
    /// the sprite description file.
    /// </summary>
    public const string COMPRESSED_RESOURCES_DIR = "Compressed";
    public const string DESCRIPTION_FILE = "compression";

    /// <summary>
    /// Root object of the JSON read by JsonUtility; the field names must match the keys in the
    /// description file.
    /// </summary>
    [System.Serializable]
    public struct CompressionInfo
    {
        public SpriteInfo[] Sprites;
    }

    /// <summary>
    /// Name uses the "&lt;texture name&gt;/&lt;sprite name&gt;" form that UnpackSprite looks up;
    /// Rect, Pivot and PixelPerUnit go directly to Sprite.Create.
    /// </summary>
    [System.Serializable]
    public struct SpriteInfo
    {
        public string Name;
        public Rect Rect;
        public Vector2 Pivot;
        public float PixelPerUnit;
    }
    #endregion COMPRESSION
}
