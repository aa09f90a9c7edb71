/*
 * Keeps a runtime texture atlas of UI sprites that are loaded on demand, either from local
 * resources by sprite name and suffix or from web addresses described by an ImageRequest. Callers
 * Register a callback under a key built by MakeKey; that key's RegisterRequest holds every
 * SpriteRequest waiting on it, and m_CallbacksMap lets Unregister find the same list from the
 * callback alone. BakeSprite starts a load through ResourceManager, and OnTexLoadComplete records
 * scale and pixel size and queues the texture in m_TryBakeQueue, which UpdateQueue packs into the
 * atlas. The OnImageLoaded and OnImageClear overrides push rects to the waiting callbacks, and
 * after a clear a request-ID watermark discards results of loads started earlier. The Prefetch
 * methods only build UIStyle objects whose sprite request points at a formatted remote image
 * address.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using ResourceFiles;

public class AbstractAtlasManager : UIRuntimeAtlas, IUIRepackagingAtlas
{
    /// <summary>
    /// Minimum number of seconds between non-forced defragmentations; every call to Defragmentation
    /// in this class passes no argument, so those calls are forced and skip this check.
    /// </summary>
    private const float FORCE_DEFRAGMENTATION_DELAY = 60.0f;
    /// <summary>
    /// Address templates: {0} is filled with AppConfig.AUTOMATION_DOMAIN_NAME and {1} with the
    /// image id or name by the matching Prefetch method.
    /// </summary>
    private const string AVATAR_SOURCE =        "https://resource.{0}/poker/data/avatars/{1}.png";
    private const string ACHIEVEMENT_SOURCE =   "https://resource.{0}/poker/data/achievements/{1}.png";
    private const string STORE_GROUP_SOURCE =   "https://resource.{0}/poker/data/gifts/{1}.png";
    private const string STORE_ITEM_SOURCE =    "https://resource.{0}/poker/data/gifts/{1}.png";
    private const string DAILY_BONUS_SOURCE =   "https://resource.{0}/poker/data/dailybonus/{1}.png";
    private const string QUESTS_SOURCE =        "https://resource.{0}/poker/data/quests/{1}.png";
    private const string NOTIFICATION_SOURCE =  "https://resource.{0}/poker/data/unity_remote_data/{1}.png";
    private const string GAME_ICONS_SOURCE =    "https://resource.{0}/poker/data/gameicons/{1}.png";
    private const string GAME_BANNERS_SOURCE =  "https://resource.{0}/poker/data/gamebanners/{1}.jpg";
    private const string CUPS_SOURCE =          "https://resource.{0}/poker/data/cups/{1}.png";
    private const string PEDESTALS_SOURCE =     "https://resource.{0}/poker/data/pedestals/{1}.png";
    private const string WEEKLY_TN_SOURCE =     "https://resource.{0}/poker/data/tournaments_reward/{1}.png";
    private const string PARTY_LOGOS_SOURCE =     "https://resource.{0}/poker/data/party/logos/{1}.png";
    private const string PARTY_ICONS_SOURCE =     "https://resource.{0}/poker/data/party/icons/{1}.png";

    /// <summary>
    /// One subscriber waiting on a sprite; it wraps the caller's callback and skips repeated
    /// deliveries of the same rect.
    /// </summary>
    private class SpriteRequest
    {
        private Action<UIAtlasRect> m_Callback;
        /// <summary>
        /// Last rect passed to the callback, so a later Fulfill with the same rect does nothing.
        /// </summary>
        private UIAtlasRect m_PrevFullfiledSprite;

        /// <summary>
        /// Stays true until the first delivery; FreeableSprites will not evict a sprite while any
        /// of its requests is still new-born, so a fresh subscriber sees the sprite before it can
        /// be dropped.
        /// </summary>
        public bool NewBorn { get; private set; }

        public SpriteRequest(Action<UIAtlasRect> _Callback)
        {
            m_Callback = _Callback;
            NewBorn = true;
        }

        public void Fulfill(UIAtlasRect _Sprite)
        {
            if (m_PrevFullfiledSprite == _Sprite)
                return;

            m_PrevFullfiledSprite = _Sprite;
            NewBorn = false;

            if (m_Callback != null)
                m_Callback(_Sprite);
        }

        /// <summary>
        /// Delegates compare equal when they share target and method, so Unregister removes every
        /// request built from an equal callback, not only one instance.
        /// </summary>
        public bool CompareCallbacks(Action<UIAtlasRect> _Callback)
        {
            return _Callback == m_Callback;
        }
    }

    /// <summary>
    /// Registry entry per key: all subscribers plus what is needed to load the image again, namely
    /// the web request (null for local resources), the plain sprite name and the forced suffix.
    /// </summary>
    private class RegisterRequest
    {
        public List<SpriteRequest> SpriteRequestList = new List<SpriteRequest>();

        public ImageRequest ImageRequest { get; set; }
        public string SpriteName { get; set; }
        public UISuffix Suffix { get; set; }
    }

    /// <summary>
    /// A loaded texture waiting to be packed, together with the downscale factor worked out in
    /// OnTexLoadComplete.
    /// </summary>
    public class BakeTexture
    {
        public BakeTexture(ResourceManager.TexturePtr _Texture, float _Scale)
        {
            Texture = _Texture;
            Scale = _Scale;
        }

        public ResourceManager.TexturePtr Texture { get; private set; }
        public float Scale { get; set; }
    }

    /// <summary>
    /// Subscribers go into m_OnPrepare, which OnPreRenderQueue invokes before the base render-queue
    /// step.
    /// </summary>
    public event Action OnPrepare
    {
        add { m_OnPrepare.Event += value; }
        remove { m_OnPrepare.Event -= value; }
    }

    protected override int AtlasSize
    {
        get { return 2048; }
    }

    protected override bool GrowUpBehaviour
    {
        get { return true; }
    }

    protected override bool NewAtlasBehaviour
    {
        get { return true; }
    }

    /// <summary>
    /// Keyed by MakeKey output; Register creates entries with load data, while GetRequestsForSprite
    /// may add empty ones.
    /// </summary>
    private Dictionary<string, RegisterRequest> m_Registry = new Dictionary<string, RegisterRequest>();
    /// <summary>
    /// Points at the very list stored in the registry entry, so Unregister can remove from it
    /// without the key; registering the same callback under a second key replaces the earlier
    /// mapping.
    /// </summary>
    private Dictionary<Action<UIAtlasRect>, List<SpriteRequest>> m_CallbacksMap = new Dictionary<Action<UIAtlasRect>, List<SpriteRequest>>();
    /// <summary>
    /// Sprite name to texture awaiting packing; a second load for the same name replaces the first
    /// before it is packed.
    /// </summary>
    private Dictionary<string, BakeTexture> m_TryBakeQueue = new Dictionary<string, BakeTexture>();
    private CustomEventList m_OnPrepare = new CustomEventList();

    private float m_LastDefragmentationTime;
    private long m_ResourceLoadRequestID; //because of async we must distinguish resource callbacks
    /// <summary>
    /// Lowest request ID whose result is still accepted; OnImageClear raises it to the current
    /// counter.
    /// </summary>
    private long m_ResourceLoadStartID;

    /// <summary>
    /// Defragments before dropping the registry; m_CallbacksMap is not cleared here.
    /// </summary>
    public void ClearRegistry()
    {
        Defragmentation();
        m_Registry.Clear();
    }

    /// <summary>
    /// Returns the rect for the key, creating an empty one through GetSprite if needed; no load is
    /// started.
    /// </summary>
    public UIAtlasRect GetLoadedSprite(string _SpriteName, ImageRequest _Request, UISuffix _ForceSuffix = UISuffix.None)
    {
        return GetSprite(MakeKey(_SpriteName, _ForceSuffix, _Request));
    }

    /// <summary>
    /// Subscribes the callback and either answers at once or starts a load; with _SizeRequest the
    /// caller is answered as soon as the texture dimensions are known, before packing.
    /// </summary>
    public void Register(string _SpriteName, UIScaleMode _ScaleMode, ImageRequest _Request, Action<UIAtlasRect> _UpdateCallback, bool _SizeRequest = false, UISuffix _ForceSuffix = UISuffix.None)
    {
        var key = MakeKey(_SpriteName, _ForceSuffix, _Request);
        // A null or empty key registers nothing and the callback is never called.
        if (string.IsNullOrEmpty(key))
            return;

        // Only the first registration stores the load data; later calls for the same key with
        // another request or suffix keep the first one.
        if (!m_Registry.ContainsKey(key))
        {
            m_Registry.Add(key, new RegisterRequest {
                ImageRequest = _Request, SpriteName = _SpriteName, Suffix = _ForceSuffix
            });
        }

        var request = new SpriteRequest(_UpdateCallback);
        m_Registry[key].SpriteRequestList.Add(request);
        m_CallbacksMap[_UpdateCallback] = m_Registry[key].SpriteRequestList;

        var sprite = GetSprite(key, _ScaleMode);
        // Delivered now when already valid, or when off screen and not a size request, since an
        // invalid rect will be loaded later by the OnPriorityChanged handler from GetSprite once
        // it is on screen; example: a valid rect or an off-screen non-size request returns here,
        // an invalid on-screen rect goes on to BakeSprite.
        if (sprite.Valid || (!_SizeRequest && sprite.GetPriority() != UIAtlasRect.Priority.OnScreen))
        {
            request.Fulfill(sprite);
            return;
        }

        // Only size requests are handed on, so only they get the early Fulfill in
        // OnTexLoadComplete; other subscribers wait for FulfillSprite.
        BakeSprite(sprite, _SizeRequest ? request : null);
    }

    /// <summary>
    /// Removes the callback's requests only from the list it was last mapped to; unknown callbacks
    /// are ignored.
    /// </summary>
    public void Unregister(Action<UIAtlasRect> _UpdateCallback)
    {
        if (m_CallbacksMap.ContainsKey(_UpdateCallback))
        {
            if (m_CallbacksMap[_UpdateCallback] != null)
                m_CallbacksMap[_UpdateCallback].RemoveAll(_SpriteRequest => _SpriteRequest.CompareCallbacks(_UpdateCallback));

            m_CallbacksMap.Remove(_UpdateCallback);
        }
    }

    /// <summary>
    /// Example: with no default suffix, IS_HD false and the VIP skin off, the set holds Retina
    /// only, because Retina is always added.
    /// </summary>
    public UISuffixSet GetCurrentSuffixes(UISuffix _DefaultSuffix = UISuffix.None)
    {
        var suffix = _DefaultSuffix;

        if (AppConfig.IS_HD)
            suffix |= UISuffix.HD;

        suffix |= UISuffix.Retina;

        if (VipManager.instance.VipSkinEnabled)
            suffix |= UISuffix.Vip2;

        return new UISuffixSet(suffix);
    }

    /// <summary>
    /// Reloads on-screen, local, non-Vip2 sprites in place and evicts valid sprites that are not on
    /// screen; invalid sprites are left untouched.
    /// </summary>
    public void ReloadSpritesSilently()
    {
        UpdateQueue();
        UpdateRenderQueue();

        // Iterates over a copy, so the loop is not disturbed if m_Sprites changes while sprites
        // are purged or reloaded.
        foreach (var sprite in new List<UIAtlasRect>(m_Sprites.Values))
        {
            if (!sprite.Valid) continue;

            if (sprite.GetPriority() != UIAtlasRect.Priority.OnScreen)
            {
                sprite.PurgeFromAtlas(); 
                continue;
            }

            var request = GetRequest(sprite.Name);
            if (request.ImageRequest != null) continue; //can't reload image by web request silently
            // Sprites loaded with the Vip2 suffix are skipped as well and keep their current
            // pixels.
            if ((request.Suffix & UISuffix.Vip2) != 0) continue;

            ResourceManager.instance.Load(
                ResourceFileType.Texture,
                request.SpriteName,
                true,
                GetCurrentSuffixes(request.Suffix),
                delegate(IResourceFile _Result) {
                    // A failed reload only marks the sprite invalid; no subscriber is called from
                    // here.
                    var tex = _Result as TextureFile;
                    if (tex != null && tex.Texture != null)
                        RerenderSprite(sprite, tex.Texture);
                    else
                        sprite.Valid = false;
                }
            );
        }
    }

    /// <summary>
    /// Target width is Scale times texture width, or int.MaxValue when Scale is about 1; example:
    /// Scale 0.5 on a 512-wide texture gives 256.
    /// </summary>
    protected override void UpdateQueue()
    {
        //pre-resize textures
        while (m_TryBakeQueue.Count > 0)
        {
            var queue = m_TryBakeQueue
                .Select(p => new TexturePackOrder(p.Key, p.Value.Texture, GetSprite(p.Key), !Mathf.Approximately(p.Value.Scale, 1.0f) ? Mathf.RoundToInt(p.Value.Scale * p.Value.Texture.Width) : int.MaxValue))
                .ToList();

            // Cleared before PackQueue, so anything queued while packing survives and is packed on
            // the next pass of the loop.
            m_TryBakeQueue.Clear();
            PackQueue(queue);
        }

        base.UpdateQueue();
    }

    /// <summary>
    /// _Pause is not checked, so both pausing and resuming force a defragmentation.
    /// </summary>
    private void OnApplicationPause(bool _Pause)
    {
        Defragmentation();
    }

    protected override void OnPreRenderQueue()
    {
        m_OnPrepare.InvokeEvent();
        base.OnPreRenderQueue();
    }

    /// <summary>
    /// The warning is logged on every call, even when the time check skips the work; example:
    /// unforced, last run at 100 s and now 130 s gives 30 &lt; 60, so nothing is removed.
    /// </summary>
    protected override void Defragmentation(bool _Force = true)
    {
        Print.LogWarning(name + " defragmentation");

        if (_Force || Time.realtimeSinceStartup - m_LastDefragmentationTime >= FORCE_DEFRAGMENTATION_DELAY)
        {
            m_LastDefragmentationTime = Time.realtimeSinceStartup;
            RemoveAllAtlases();
            ClearImagesFromMemory();
        }
    }

    /// <summary>
    /// Web images are keyed by their ImageKey alone, so the suffix only affects keys of local
    /// sprites.
    /// </summary>
    private string MakeKey(string _SpriteName, UISuffix _ForceSuffix, ImageRequest _Request)
    {
        return (_Request == null) ? _SpriteName + _ForceSuffix.ToFilenameSuffix() : _Request.ImageKey;
    }

    private void OnTexLoadComplete(long _RequestID, UIAtlasRect _Sprite, UISuffix _Suffix, SpriteRequest _SizeRequest, IResourceFile _Result)
    {
        // Uses the same numbering as BakeSprite, which assigns the ID when the load starts.
        if (_RequestID < m_ResourceLoadStartID)
            return; //we should wait until last images are loaded

        // Fields are reset before the result is checked, so a failed load leaves scale 1 and zero
        // pixel size.
        _Sprite.SuffixSet = GetCurrentSuffixes(_Suffix);
        _Sprite.Loaded      = true;
        _Sprite.Scale       = 1.0f;
        _Sprite.PixelSize   = new UISize(0.0f, 0.0f);

        var tex = _Result as TextureFile;
        if (tex != null && tex.Texture != null)
        {
            var scale = 1.0f;
            if (tex.Texture.Width > 1 && tex.Texture.Height > 1) //don't rescale immediately loaded pixel
                scale = Mathf.Min(UICamera.scaleFactor.ToValue() / (tex.SuffixFallback.HasRetina ? 2.0f : 1.0f), 1.0f);

            _Sprite.Scale = (tex.SuffixFallback.HasRetina ? 2.0f : 1.0f) * scale;
            _Sprite.PixelSize   = new UISize(scale * tex.Texture.Width, scale * tex.Texture.Height);
            _Sprite.Format      = tex.Texture.Ptr.format;
            
            // A size request only needs dimensions, so its texture is not queued for packing.
            if (_SizeRequest == null)
                m_TryBakeQueue[_Sprite.Name] = new BakeTexture(tex.Texture, scale);
        }
        else
        {
            _Sprite.Valid = false;
        }

        // The size request is answered on failure too, with Valid set to false.
        if (_SizeRequest != null)
            _SizeRequest.Fulfill(_Sprite);
    }

    /// <summary>
    /// Skips the load when a texture for this name already waits in m_TryBakeQueue; otherwise each
    /// call starts its own load.
    /// </summary>
    private void BakeSprite(UIAtlasRect _Sprite, SpriteRequest _SizeRequest)
    {
        if (m_TryBakeQueue.ContainsKey(_Sprite.Name))
        {
            if (_SizeRequest != null)
                _SizeRequest.Fulfill(_Sprite);

            return;
        }

        // Post-increment gives this load the current counter value, which OnTexLoadComplete
        // compares with m_ResourceLoadStartID.
        var requestID = m_ResourceLoadRequestID++;
        var request = GetRequest(_Sprite.Name);

        // Local sprites load by name and web images by URL; the third argument is true for local
        // loads and IgnoreProxy requests, the last only for temporary web requests.
        ResourceManager.instance.Load(
            ResourceFileType.Texture,
            request.ImageRequest == null ? request.SpriteName : request.ImageRequest.Url,
            (request.ImageRequest == null || request.ImageRequest.IgnoreProxy),
            GetCurrentSuffixes(request.Suffix),
            delegate (IResourceFile _Result) {
                OnTexLoadComplete(requestID, _Sprite, request.Suffix, _SizeRequest, _Result);
            },
            (request.ImageRequest != null && request.ImageRequest.Temporary)
        );
    }

    private RegisterRequest GetRequest(string _SpriteName)
    {
        RegisterRequest request;
        if (!m_Registry.TryGetValue(_SpriteName, out request) || request == null)
            request = new RegisterRequest {SpriteName = _SpriteName, Suffix = UISuffix.None};

        return request;
    }

    /// <summary>
    /// Returns a copy, so callbacks run by FulfillSprite can register or unregister without
    /// breaking the iteration.
    /// </summary>
    private List<SpriteRequest> GetRequestsForSprite(string _SpriteKey)
    {
        if (!m_Registry.ContainsKey(_SpriteKey))
            m_Registry[_SpriteKey] = new RegisterRequest();

        return new List<SpriteRequest>(m_Registry[_SpriteKey].SpriteRequestList);
    }

    /// <summary>
    /// On first use the rect is created and hooked so that turning on screen while invalid starts a
    /// load.
    /// </summary>
    private UIAtlasRect GetSprite(string _Name, UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit)
    {
        if (string.IsNullOrEmpty(_Name))
            return null;

        UIAtlasRect sprite;
        if (!m_Sprites.TryGetValue(_Name, out sprite))
        {
            sprite = new UIAtlasRect(_Name, _ScaleMode);
            sprite.OnPriorityChanged += _Sprite => {
                if (_Sprite.GetPriority() == UIAtlasRect.Priority.OnScreen && !_Sprite.Valid)
                    BakeSprite(_Sprite, null);
            };

            m_Sprites.Add(_Name, sprite);
        }

        return sprite;
    }

    /// <summary>
    /// A failed pack clears all images from memory, not only this one; success notifies every
    /// subscriber of the packed sprite.
    /// </summary>
    protected override void OnImageLoaded(TexturePackOrder _Item, bool _Failed)
    {
        if (_Failed)
            ClearImagesFromMemory();
        else
            FulfillSprite(_Item.Img);
    }

    /// <summary>
    /// Every subscriber first gets its current rect, then pending bakes are dropped and on-screen
    /// sprites are loaded again.
    /// </summary>
    protected override void OnImageClear()
    {
        var spriteList = new List<UIAtlasRect>(m_Sprites.Values);
        foreach (var sprite in spriteList)
            FulfillSprite(sprite);

        m_TryBakeQueue.Clear();
        // Example: with the counter at 10, loads 0 to 9 still in flight are ignored on completion,
        // while the next BakeSprite gets 10 and is accepted.
        m_ResourceLoadStartID = m_ResourceLoadRequestID;

        foreach (var sprite in spriteList)
        {
            if (sprite.GetPriority() == UIAtlasRect.Priority.OnScreen)
                BakeSprite(sprite, null);
        }
    }

    private void FulfillSprite(UIAtlasRect _Sprite)
    {
        foreach (var request in GetRequestsForSprite(_Sprite.Name))
        {
            if (request != null)
                request.Fulfill(_Sprite);
        }
    }

    /// <summary>
    /// Eviction candidates in order Free, Disabled, Enabled; on-screen sprites, sprites without a
    /// packer and sprites with a new-born subscriber are never yielded.
    /// </summary>
    protected override IEnumerable<UIAtlasRect> FreeableSprites()
    {
        foreach (var priority in new[] { UIAtlasRect.Priority.Free, UIAtlasRect.Priority.Disabled, UIAtlasRect.Priority.Enabled })
        {
            foreach (var sprite in m_Sprites.Where(_S => _S.Value.GetPriority() == priority))
            {
                if (sprite.Value.Packer == null)
                    continue;

                if (m_Registry.ContainsKey(sprite.Key))
                {
                    if (m_Registry[sprite.Key].SpriteRequestList.Any(r => r.NewBorn))
                        continue;
                }

                yield return sprite.Value;
            }
        }
    }

    protected override RectanglePacker CrtRectanglePacker(int _Width, int _Height)
    {
        return new ArevaloRectanglePacker(_Width, _Height);
    }

    /// <summary>
    /// Builds a packer of the new size from a source packer of the same type; any other source type
    /// logs an error and yields null.
    /// </summary>
    public RectanglePacker CrtRectanglePacker(int _Width, int _Height, RectanglePacker _SourcePacker)
    {
        if (_SourcePacker is ArevaloRectanglePacker)
        {
            return new ArevaloRectanglePacker(_Width, _Height, (ArevaloRectanglePacker) _SourcePacker);
        }

        Print.LogError("Expected ArevaloRectanglePacker!");
        return null;
    }

    /// <summary>
    /// 2X maps to DOUBLE, 1X to NORMAL and any other factor to HALF.
    /// </summary>
    private WebImageScale GetTargetWebImageScale()
    {
        switch (UICamera.scaleFactor)
        {
            case UIScaleFactor.is2X: return WebImageScale.DOUBLE;
            case UIScaleFactor.is1X: return WebImageScale.NORMAL;
            default: return WebImageScale.HALF;
        }
    }

    /// <summary>
    /// One step up, clamped at DOUBLE; HALF or any other value gives NORMAL.
    /// </summary>
    private WebImageScale GetBiggerScale(WebImageScale _Scale)
    {
        switch (_Scale)
        {
            case WebImageScale.DOUBLE: return WebImageScale.DOUBLE;
            case WebImageScale.NORMAL: return WebImageScale.DOUBLE;
            default: return WebImageScale.NORMAL;
        }
    }

    /// <summary>
    /// One step down, clamped at HALF.
    /// </summary>
    private WebImageScale GetSmallerScale(WebImageScale _Scale)
    {
        switch (_Scale)
        {
            case WebImageScale.DOUBLE: return WebImageScale.NORMAL;
            case WebImageScale.NORMAL: return WebImageScale.HALF;
            default: return WebImageScale.HALF;
        }
    }

    /// <summary>
    /// Normal state shows the request scaled to fit, with a one-pixel border and centred alignment.
    /// </summary>
    private UIStyle Request2Style(ImageRequest _Request)
    {
        return new UIStyle(UIStyle.none)
        {
            StateNormal =
            {
                SpriteRequest = _Request,
                ScaleMode = UIScaleMode.ScaleToFit
            },

            Border = new RectOffset(1, 1, 1, 1),
            Alignment = TextAnchor.MiddleCenter
        };
    }

    public UIStyle PrefetchAdBanner(string _Url)
    {
        return Request2Style(new ImageRequest(_Url, WebImageScale.NONE));
    }

    public UIStyle PrefetchAvatar(ulong _ID, string _DataHash)
    {
        // An empty data hash yields UIStyle.none and no request.
        if (string.IsNullOrEmpty(_DataHash))
            return UIStyle.none;

        return Request2Style(new ImageRequest(string.Format(AVATAR_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID.ToString()), GetTargetWebImageScale(), _DataHash, int.MaxValue, false, true));
    }

    public UIStyle PrefetchGameIcon(ulong _ID)
    {
        return Request2Style(new ImageRequest(string.Format(GAME_ICONS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID.ToString()), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchGameBanner(ulong _ID)
    {
        return Request2Style(new ImageRequest(string.Format(GAME_BANNERS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID.ToString()), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchAchievementIcon(string _Name)
    {
        return Request2Style(new ImageRequest(string.Format(ACHIEVEMENT_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Name), GetTargetWebImageScale()));
    }

    /// <summary>
    /// No web scale and no hash; width limit and proxy flag come from the caller.
    /// </summary>
    public UIStyle PrefetchGenericImage(string _Url, int _MaxWidth = int.MaxValue, bool _IgnoreProxy = false)
    {
        return Request2Style(new ImageRequest(_Url, WebImageScale.NONE, null, _MaxWidth, _IgnoreProxy));
    }

    public UIStyle PrefetchStoreGroupIcon(string _ID)
    {
        return Request2Style(new ImageRequest(string.Format(STORE_GROUP_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale()));
    }

    /// <summary>
    /// Example: at a 1X scale factor a big store item asks for DOUBLE instead of NORMAL.
    /// </summary>
    public UIStyle PrefetchStoreItemIcon(string _ID, bool _Big = false)
    {
        var scale = GetTargetWebImageScale();
        if (_Big)
            scale = GetBiggerScale(scale);

        return Request2Style(new ImageRequest(string.Format(STORE_ITEM_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), scale));
    }

    public UIStyle PrefetchDailyBonusIcon(string _ID)
    {
        return Request2Style(new ImageRequest(string.Format(DAILY_BONUS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchQuestIcon(int _TypeId)
    {
        // Type id 0 yields UIStyle.none.
        return (_TypeId == 0)
            ? UIStyle.none
            : Request2Style(new ImageRequest(string.Format(QUESTS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _TypeId.ToString()), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchNotificationIcon(string _Icon, bool isNewsFeed = false)
    {
        var scale = GetTargetWebImageScale();
        // Example: at 2X a news-feed icon asks for NORMAL instead of DOUBLE.
        if (isNewsFeed)
            scale = GetSmallerScale(scale);

        return Request2Style(new ImageRequest(string.Format(NOTIFICATION_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Icon), scale));
    }

    public UIStyle PrefetchSpecialOfferIcon(string _Icon)
    {
        return Request2Style(new ImageRequest(string.Format(NOTIFICATION_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Icon), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchCupIcon(CupInfo _Cup)
    {
        // A null cup yields UIStyle.none.
        return _Cup == null
            ? UIStyle.none
            : Request2Style(new ImageRequest(string.Format(CUPS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Cup.Icon.ToString()), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchPedestalIcon(CupPedestal _Pedestal)
    {
        // A null pedestal yields UIStyle.none.
        return _Pedestal == null
            ? UIStyle.none
            : Request2Style(new ImageRequest(string.Format(PEDESTALS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Pedestal.Icon.ToString()), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchWeeklyTnRewardIcon(int _ID)
    {
        return Request2Style(new ImageRequest(string.Format(WEEKLY_TN_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID.ToString()), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchPartyLogo(int _PicID)
    {
        return Request2Style(new ImageRequest(string.Format(PARTY_LOGOS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _PicID), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchPartyIcon(int _PicID, bool _Small)
    {
        var scale = GetTargetWebImageScale();
        // Small party icons go one scale step down, stopping at HALF.
        if (_Small)
            scale = GetSmallerScale(scale);

        return Request2Style(new ImageRequest(string.Format(PARTY_ICONS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _PicID), scale));
    }
}
