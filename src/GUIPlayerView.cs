using System;
using System.Collections;
using UnityEngine;


/// <summary>
/// Base for one seat's view at a card table. Subclasses build the concrete parts through the
/// abstract Create* hooks; this class drives join/leave flips, fading, the turn timer ring, the
/// animated balance and stickers.
/// </summary>
public abstract class GUIPlayerView : UINode
{
    /**
    * Constants.
    */
    public const float GIFT_VIEW_SIZE = 92f;
    /// <summary>
    /// Length in seconds of an AutoFade; the fade phase goes from 0 to 1 over this time.
    /// </summary>
    private const float FADE_TIME = 0.5f;
    /// <summary>
    /// Length in seconds of the horizontal flip used when a seat joins or leaves.
    /// </summary>
    private const float FLIP_TIME = 0.32f;
    /// <summary>
    /// Linear width of progress line.
    /// </summary>
    protected const float PROGRESS_LINE_WIDTH_DEFAULT = 6f;


    /**
    * Visual objects.
    */
    protected UINode m_PlayerView = null;


    /**
    * Variables.
    */
    private bool m_Visible = true;

    // Appearing.
    bool m_AppearingScale = false;
    /// <summary>
    /// Time.time at which the current JOIN or LEAVE flip started; flip progress is measured from
    /// here.
    /// </summary>
    private float m_AppearanceStateChangedTime = 0.0f;
    /// <summary>
    /// NONE means no flip is running. JOIN and LEAVE are advanced every frame by
    /// UpdateAppearanceState until they return to NONE.
    /// </summary>
    private AppearanceState m_AppearanceState = AppearanceState.NONE;

    // Fading.
    private bool? m_AutoFade = null;
    /// <summary>
    /// Called once, after the auto fade has finished and the view has been rebuilt.
    /// </summary>
    private Action m_OnAutoFadeFinished = null;
    /// <summary>
    /// Uses Time.time, not the table's TimeProvider, so fades run on the engine clock.
    /// </summary>
    private float m_AutoFadeStartTime = 0f;
    /// <summary>
    /// -1 means no manual limit. Any other value is a clamped 0..1 alpha cap that an auto fade will
    /// not exceed.
    /// </summary>
    private float m_ManualFadeLimit = -1f;

    // Timeout.
    private float m_TimeoutTime = 0f;
    /// <summary>
    /// Back-dated start of the turn timer, so elapsed time already includes any time skipped before
    /// the view saw the turn.
    /// </summary>
    private float m_TimeoutStartTime = 0f;

    // Transforms.
    private UnityEngine.Vector3 m_PrevScale = UnityEngine.Vector3.one;


    /**
    * Money Change Animation.
    **/
    private const float TEXT_SHOW_TIME_FAST = 0.4f;
    /// <summary>
    /// The win label holds in place for this long after its fast show-in, before it drops.
    /// </summary>
    private const float TEXT_STUCK_TIME = 1.6f;
    private const float TEXT_HIDE_TIME = 0.5f;
    private const float TEXT_DROP_TIME = 0.8f;
    private const float TEXT_DOWN_SCALE = 0.8f;
    private const float TEXT_UP_SCALE = 1.5f;
    /// <summary>
    /// Set by ShowMoneyChanged and cleared when the subclass's UpdateMoneyChanged returns false.
    /// </summary>
    private bool m_MoneyChangeIsRunning = false;
    private float m_MoneyChangeStartTime = 0f;
    protected UnityEngine.Color m_MoneyViewColor = UnityEngine.Color.white;
    /// <summary>
    /// Starts at -1 so the first UpdateView sees a difference and draws the money text even when
    /// the balance is zero.
    /// </summary>
    private double m_PrevMoneyAmount = -1d;

    /// <summary>
    /// Gift button node.
    /// </summary>
    public abstract UINode GiftView { get; }

    /// <summary>
    /// Enables the winner effect with optionnal time (negative set it to permanent).
    /// </summary>
    /// <param name="_ShowTime">The optionnal time of the effect.</param>
    public abstract void EnableWinnerEffect(float _ShowTime = -1f);
    /// <summary>
    /// Ends the winner effect while fading it.
    /// </summary>
    public abstract void EndWinnerEffectWithFade();

    /// <summary>
    /// Creates the background.
    /// </summary>
    protected abstract void CreateBackground();
    /// <summary>
    /// Creates the avatar.
    /// </summary>
    protected abstract void CreateAvatar();
    /// <summary>
    /// Creates the name.
    /// </summary>
    protected abstract void CreateName();
    /// <summary>
    /// Creates the money.
    /// </summary>
    protected abstract void CreateMoney();
    /// <summary>
    /// Creates the content node.
    /// </summary>
    protected abstract void CreateContentNode();
    /// <summary>
    /// Creates the friend star.
    /// </summary>
    protected abstract void CreateFriendStar();
    /// <summary>
    /// Creates the profile button.
    /// </summary>
    protected abstract void CreateProfileButton();
    /// <summary>
    /// Creates the gift.
    /// </summary>
    protected abstract void CreateGift();
    /// <summary>
    /// Determines if updated friends.
    /// </summary>
    protected abstract void OnUpdateFriends();
    /// <summary>
    /// Creates the winner effect.
    /// </summary>
    protected abstract void CreateWinnerEffect();
    /// <summary>
    /// Called when the node scale has changed.
    /// </summary>
    protected abstract void OnScaleChanged();
    /// <summary>
    /// Updates the money change.
    /// </summary>
    protected abstract bool UpdateMoneyChanged();
    /// <summary>
    /// Updates the money view.
    /// </summary>
    protected abstract void UpdateMoneyView();

    /// <summary>
    /// Shows the sticker above avatar.
    /// </summary>
    /// <param name="_Sticker">The sticker.</param>
    public abstract void ShowStickerAboveAvatar(StickerInfo _Sticker);
    /// <summary>
    /// Hides the sticker above avatar.
    /// </summary>
    public abstract void HideStickerAboveAvatar();

    /// <summary>
    /// Creates the sticker background.
    /// </summary>
    protected abstract void CreateStickerBackground();
    /// <summary>
    /// Creates the sticker node.
    /// </summary>
    protected abstract void CreateStickerNode();
    /// <summary>
    /// Stops the sticker routine.
    /// </summary>
    protected abstract void StopSticker();


    /// <summary>
    /// Gets the table.
    /// </summary>
    /// <value>The table.</value>
    public Table Table
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the player.
    /// </summary>
    /// <value>The player.</value>
    public PlayerBase Player
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the current fading phase.
    /// </summary>
    /// <value>The current fading phase.</value>
    public float FadePhase
    {
        get;
        private set;
    }

    /// <summary>
    /// Determines whether to show own player.
    /// </summary>
    /// <value><c>true</c> if the own player should be visible; otherwise, <c>false</c>.</value>
    public bool ShowOwnPlayer
    {
        get;
        protected set;
    }

    /// <summary>
    /// Determines whether to appear effect in progress.
    /// </summary>
    /// <value><c>true</c> if the appearing effect in progress; otherwise, <c>false</c>.</value>
    public bool AppearingEffectInProgress
    {
        get
        {
            return m_AppearingScale;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is valid.
    /// </summary>
    /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
    public bool IsValid
    {
        get
        {
            // A seat whose player has left counts as invalid. Creation, updates and manual fades
            // are all skipped for it.
            return this.Player != null && !this.Player.Leave;
        }
    }

    /// <summary>
    /// Gets or sets the visibility.
    /// </summary>
    /// <value>The visibility.</value>
    public bool Visibility
    {
        get
        {
            return m_Visible;
        }
        set
        {
            if (m_Visible != value)
            {
                m_Visible = value;
                // The view is refreshed right away rather than waiting for the next Update.
                InvokeUpdateView();
            }
        }
    }

    /// <summary>
    /// Gets the view rectangle.
    /// </summary>
    /// <value>The view rectangle.</value>
    protected UnityEngine.Rect ViewRect
    {
        get
        {
            return m_PlayerView.IsNotNULL() ? m_PlayerView.RectInLCS : new UnityEngine.Rect(0f, 0f, 0f, 0f);
        }
    }

    /// <summary>
    /// Determines whether is timeout.
    /// </summary>
    /// <value><c>true</c> if is timeout; otherwise, <c>false</c>.</value>
    protected bool IsTimeout
    {
        get
        {
            // A zero m_TimeoutTime, set by StopTimeout, always reads as timed out because elapsed
            // time is never negative, so the ring stays hidden.
            return (this.Table.TimeProvider.Time - m_TimeoutStartTime) >= m_TimeoutTime;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the progress line is muted
    /// </summary>
    /// <value><c>true</c> if muted; otherwise, <c>false</c>.</value>
    public bool MuteProgress
    {
        get;
        set;
    }


    /// <summary>
    /// Starts the timeout.
    /// </summary>
    /// <param name="_Time">Passed time.</param>
    /// <param name="_Timeout">Timeout length.</param>
    public void StartTimeout(float _Time, float _Timeout = -1f)
    {
        // A negative timeout means the remaining time is the whole turn. The ring then starts
        // full.
        if (_Timeout < 0f)
        {
            _Timeout = _Time;
        }

        // Zero time left stops the timer instead of starting one. This also avoids a zero divisor
        // in UpdateProgress.
        if (Mathf.Approximately(0f, _Time))
        {
            StopTimeout();
            return;
        }

        // Time already used is moved into the start time. Example: _Timeout 20 and _Time 15 give
        // skipped 5, so the ring starts at 75%.
        float skipped = _Timeout - _Time;
        m_TimeoutStartTime = this.Table.TimeProvider.Time - skipped;
        m_TimeoutTime = _Timeout;
    }

    /// <summary>
    /// Stops the timeout.
    /// </summary>
    public void StopTimeout()
    {
        m_TimeoutTime = 0f;
    }
    
    /// <summary>
    /// Auto fade (appear or disappear) with callback.
    /// </summary>
    /// <param name="_Appear">If set to <c>true</c> fade to <c>true</c>, otherwise to <c>false</c>.</param>
    /// <param name="_OnAnimationFinished">Callback.</param>
    public void AutoFade(bool _Appear, Action _OnAnimationFinished)
    {
        // A later call replaces both the pending callback and the direction of an earlier fade
        // that has not finished.
        m_OnAutoFadeFinished = _OnAnimationFinished;
        // true means fading in (alpha goes toward 1), false means fading out. null means no auto
        // fade is running.
        m_AutoFade = _Appear;
        m_AutoFadeStartTime = UnityEngine.Time.time;
    }

    /// <summary>
    /// Manuals the fade.
    /// </summary>
    /// <param name="_Phase">Phase.</param>
    public void ManualFade(float _Phase)
    {
        // A running auto fade takes priority, so manual fades are ignored until it finishes.
        if (!IsValid || m_AutoFade != null)
        {
            return;
        }

        // The clamped value is kept as a cap for later auto fades. The unclamped _Phase is still
        // applied right away.
        m_ManualFadeLimit = UnityEngine.Mathf.Clamp01(_Phase);

        Fade(_Phase);
    }

    /// <summary>
    /// Remove player view node and show player appearance effect.
    /// </summary>
    /// <param name="_Immediate">If set to <c>true</c> _immediate.</param>
    public void Remove(bool _Immediate = false)
    {
        if (_Immediate)
        {
            // Removes the node at once. The non-immediate path only starts the LEAVE flip, and
            // HideCoroutine calls back here when that flip ends.
            base.Remove(-1f);
        }
        else
        {
            m_AppearanceState = AppearanceState.LEAVE;
            m_AppearanceStateChangedTime = UnityEngine.Time.time;
        }
    }


    /// <summary>
    /// Create the specified rect and layer.
    /// </summary>
    /// <param name="_Rect">Rect.</param>
    protected virtual void Create(UnityEngine.Rect _Rect, Table _Table, PlayerBase _Player, bool _ShowOwnPlayer)
    {
        base.Create(_Rect);

        this.Table = _Table;
        this.Player = _Player;
        this.ShowOwnPlayer = _ShowOwnPlayer;
        // Used as the baseline so Update can notice later scale changes and call OnScaleChanged.
        m_PrevScale = transform.localScale;

        // Recenters the local rect on the node's origin, so scaling and the flip pivot around the
        // seat's centre.
        RectInLCS = new UnityEngine.Rect(
            -0.5f * RectInLCS.width,
            -0.5f * RectInLCS.height,
            RectInLCS.width,
            RectInLCS.height);

        // Centrar del objeto en su centro.
        Offset += new UnityEngine.Vector2(
            0.5f * RectInLCS.width,
            0.5f * RectInLCS.height);
        
        // Enlarges the touch area by one gift-view size on every side.
        this.TouchOffset = new RectOffs(-1f * GIFT_VIEW_SIZE, 1f * GIFT_VIEW_SIZE,
                                        -1f * GIFT_VIEW_SIZE, 1f * GIFT_VIEW_SIZE);
        InvokeCreateView(_Animate: true);
        // Subscribed here and unsubscribed in DoDestroy, so each view must be destroyed to release
        // the handler.
        FriendManager.OnUpdateList += OnUpdateFriends;
    }

    /// <summary>
    /// Invokes the CreateView.
    /// </summary>
    private void InvokeCreateView(bool _Animate)
    {
        if (!this.IsValid)
        {
            return;
        }
        
        // A previous player node is dropped before a new one is built, so only one "player" child
        // exists at a time.
        if (m_PlayerView.IsNotNULL())
        {
            m_PlayerView.Remove(-1);
        }

        // The local account's own seat is hidden unless ShowOwnPlayer is set, so no view is built
        // for it.
        if (!ShowOwnPlayer && this.Player.Info.IsAccount)
        {
            return;
        }
        
        CreateView();
        CreateStickerNode();
        InvokeUpdateView();
        // A freshly built view starts fully opaque.
        this.FadePhase = 1.0f;
        if (_Animate)
        {
            m_AppearanceState = AppearanceState.JOIN;
            m_AppearanceStateChangedTime = UnityEngine.Time.time;
        }
    }

    /// <summary>
    /// Creates the view.
    /// </summary>
    protected virtual void CreateView()
    {
        // Order matters. The player node must exist first because later parts attach to it, and
        // parts created later draw above earlier ones.
        CreatePlayerView();
        CreateBackground();
        CreateAvatar();
        CreateName();
        CreateMoney();
        CreateWinnerEffect();
        CreateContentNode();
        CreateStickerBackground();
        CreateFriendStar();
        CreateProfileButton();
        CreateGift();
    }

    /// <summary>
    /// Creates the player view node.
    /// </summary>
    protected virtual void CreatePlayerView()
    {
        m_PlayerView = UINode.Create(this, "player", RectInLCS);
        m_PlayerView.TouchOffset = new RectOffs(-46, 46, -46, 46);
    }

    /// <summary>
    /// Recreates the player view node and all its childs.
    /// </summary>
    private void RecreateView()
    {
        // Rebuilding is skipped while an auto fade is running. UpdateAutoFade clears the fade
        // before it calls this.
        if (m_AutoFade != null)
        {
            return;
        }

        // Running stickers and the win animation refer to nodes that are about to be destroyed, so
        // they are stopped first.
        StopSticker();
        StopWinMoneyAnimation();

        if (m_PlayerView.IsNotNULL())
        {
            m_PlayerView.Remove(-1);
        }

        InvokeCreateView(_Animate: false);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        InvokeUpdateView();
        UpdateAutoFade();

        // Scale changes caused by the join/leave flip are ignored, so OnScaleChanged only sees
        // outside scale changes.
        if (transform.localScale != m_PrevScale && !m_AppearingScale)
        {
            m_PrevScale = transform.localScale;
            OnScaleChanged();
        }

        UpdateAppearanceState();
        
        if(m_MoneyChangeIsRunning)
        {
            m_MoneyChangeIsRunning = UpdateMoneyChanged();
        }
    }

    /// <summary>
    /// Update or lock.
    /// </summary>
    private void InvokeUpdateView()
    {
        if (!this.IsValid)
        {
            return;
        }

        // During an auto fade the money and visibility are frozen, so the fade is not disturbed by
        // view updates.
        if (m_AutoFade != null)
        {
            return;
        }

        if (!ShowOwnPlayer && this.Player.Info.IsAccount)
        {
            return;
        }
        
        UpdateMoneyValues();
        UpdateView();
    }

    /// <summary>
    /// Updates the view.
    /// </summary>
    protected virtual void UpdateView()
    {
        if (m_PrevMoneyAmount != DisplayMoneyValue)
        {
            m_PrevMoneyAmount = DisplayMoneyValue;
            UpdateMoneyView();
        }
        
        if (m_PlayerView.IsNotNULL())
        {
            m_PlayerView.gameObject.SetActive(m_Visible);
        }
    }

    /// <summary>
    /// Updates the auto fade.
    /// </summary>
    private void UpdateAutoFade()
    {
        if (m_AutoFade == null)
        {
            return;
        }

        // Example: 0.25 s into a fade gives a fadePhase of 0.5. Fading out, that is an alpha of
        // 0.5; with a manual limit of 0.3 it is capped at 0.3.
        float fadePhase = UnityEngine.Mathf.Clamp01((UnityEngine.Time.time - m_AutoFadeStartTime) / FADE_TIME);
        Fade(m_ManualFadeLimit == -1f ?
                   UnityEngine.Mathf.Clamp01(m_AutoFade.Value ? fadePhase : 1f - fadePhase) :
                   UnityEngine.Mathf.Clamp01(m_AutoFade.Value ? UnityEngine.Mathf.Min(m_ManualFadeLimit, fadePhase) : UnityEngine.Mathf.Min(m_ManualFadeLimit, 1f - fadePhase)));

        // On completion the view is rebuilt before the callback runs, so the callback sees a fresh
        // view.
        if (fadePhase >= 1f)
        {
            m_AutoFade = null;
            RecreateView();
            UpdateView();

            if (m_OnAutoFadeFinished != null)
            {
                m_OnAutoFadeFinished();
            }
        }
    }

    /// <summary>
    /// Updates the appearance state.
    /// </summary>
    private void UpdateAppearanceState()
    {
        switch (m_AppearanceState)
        {
        case AppearanceState.JOIN:
            ShowCoroutine();
            break;
        case AppearanceState.LEAVE:
            HideCoroutine();
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Shows the coroutine.
    /// </summary>
    private void ShowCoroutine()
    {
        if (ExtensionUINode.IsNULL(this))
        {
            return;
        }

        float deltaTime = UnityEngine.Time.time - m_AppearanceStateChangedTime;
        if (deltaTime < FLIP_TIME)
        {
            m_AppearingScale = true;
            UnityEngine.Vector3 scale = transform.localScale;
            // Starts at 0.01 rather than 0 so the x scale is never zero while the seat flips in.
            scale.x = UnityEngine.Mathf.Lerp(0.01f, 1f, EaseFunction.Default.Get(UnityEngine.Mathf.Clamp01(deltaTime / FLIP_TIME)));
            transform.localScale = scale;
        }
        else
        {
            // Snaps to full width so the eased flip always ends at exactly 1.
            UnityEngine.Vector3 scale = transform.localScale;
            scale.x = 1f;
            transform.localScale = scale;
            m_AppearingScale = false;
            m_AppearanceState = AppearanceState.NONE;
        }
    }

    /// <summary>
    /// Hides the coroutine.
    /// </summary>
    protected virtual void HideCoroutine()
    {
        if (ExtensionUINode.IsNULL(this))
        {
            return;
        }

        // Set on every frame of the leave flip so the flip's scale changes are not reported as
        // outside scale changes.
        m_AppearingScale = true;

        float deltaTime = UnityEngine.Time.time - m_AppearanceStateChangedTime;
        if (deltaTime < FLIP_TIME)
        {
            UnityEngine.Vector3 scale = transform.localScale;
            scale.x = UnityEngine.Mathf.Lerp(1f, 0f, EaseFunction.Default.Get(UnityEngine.Mathf.Clamp01(deltaTime / FLIP_TIME)));
            transform.localScale = scale;
        }
        else
        {
            // Removes the node when the flip ends; the state reset below still runs on this
            // instance.
            Remove(_Immediate: true);
            m_AppearingScale = false;
            m_AppearanceState = AppearanceState.NONE;
        }
    }

    /// <summary>
    /// Fade the specified phase.
    /// </summary>
    /// <param name="_Phase">Phase.</param>
    private void Fade(float _Phase)
    {
        if (m_PlayerView.IsNotNULL())
        {
            // Only alpha is changed; the node's RGB tint is kept.
            m_PlayerView.Color = new UnityEngine.Color(m_PlayerView.Color.r, m_PlayerView.Color.g, m_PlayerView.Color.b, _Phase);
        }

        this.FadePhase = _Phase;
    }
        
    private void StopWinMoneyAnimation()
    {
        m_MoneyChangeStartTime = 0f;
        m_MoneyChangeIsRunning = false;
    }

    /// <summary>
    /// Unscales the UINode (avatar and head).
    /// </summary>
    /// <param name="_Node">Node.</param>
    protected void UnscaleNode(UINode _Node)
    {
        // The inverse of this node's scale, so a child can cancel the parent scale and keep its
        // own size.
        UnityEngine.Vector3 unscaleVector = new UnityEngine.Vector3(
            GetUnscaledFactor(transform.localScale.x),
            GetUnscaledFactor(transform.localScale.y),
            GetUnscaledFactor(transform.localScale.z));

        if (_Node.IsNotNULL())
        {
            _Node.transform.localScale = unscaleVector;
        }
    }

    /// <summary>
    /// Gets the unscaled factor.
    /// </summary>
    /// <returns>The unscaled factor.</returns>
    /// <param name="_Crd">Crd.</param>
    private float GetUnscaledFactor(float _Crd)
    {
        // A near-zero axis, as at the start of a flip, gets 1 instead of a huge or infinite
        // factor.
        return Mathf.Approximately(0f, _Crd) ? 1f : 1f / _Crd;
    }

    /// <summary>
    /// Destroys node.
    /// </summary>
    protected override void DoDestroy()
    {
        StopSticker();
        FriendManager.OnUpdateList -= OnUpdateFriends;
        base.DoDestroy();
    }

    /// <summary>
    /// Updates the sizes.
    /// </summary>
    /// <param name="_Prev">Previous.</param>
    /// <param name="_New">New.</param>
    protected override void UpdateSizes(UnityEngine.Rect _Prev, UnityEngine.Rect _New)
    {
        // The view is rebuilt only when it already exists, so a resize before creation builds
        // nothing.
        base.UpdateSizes(_Prev, _New);

        if (m_PlayerView.IsNotNULL())
        {
            RecreateView();
        }
    }

    /**
        * Specific player view elements.
        */
    /// <summary>
    /// Creates the background.
    /// </summary>
    /// <returns>The background.</returns>
    /// <param name="_Group">Group.</param>
    /// <param name="_Rect">Rect.</param>
    /// <param name="_Style">Style.</param>
    protected UIImage CreateBackground(UINode _Group, UnityEngine.Rect _Rect, UIStyle _Style)
    {
        return UIImage.Create(_Group, "background", _Rect, _Style);
    }

    /// <summary>
    /// Creates the friend star.
    /// </summary>
    /// <returns>The friend star.</returns>
    /// <param name="_Group">Group.</param>
    protected UIImage CreateFriendStar(UINode _Group)
    {
        UIImage friendStar = UIImage.Create(
                                 _Group,
                                 "friendstar",
                                 new UnityEngine.Rect(
                                     _Group.RectInLCS.x - 10f,
                                     _Group.RectInLCS.y + 20f,
                                     20f, 20f),
                                 AppConfig.IS_HD ? UIRender.GetStyle("game_opponent_friend_hd") : UIRender.GetStyle("game_opponent_friend"));
        // The star ignores touches, so taps reach the profile button underneath.
        friendStar.IgnoreEvents = true;
        friendStar.gameObject.SetActive(this.Player.Info.IsFriend);
        return friendStar;
    }

    /// <summary>
    /// Creates the avatar.
    /// </summary>
    /// <returns>The avatar.</returns>
    /// <param name="_Group">Group.</param>
    /// <param name="_Rect">Rect.</param>
    protected UIPlayerAvatar CreateAvatar(UINode _Group, UnityEngine.Rect _Rect)
    {
        return UIPlayerAvatar.Create(_Group, "avatar", _Rect, this.Player.Info);
    }

    /// <summary>
    /// Creates the content node.
    /// </summary>
    /// <returns>The content node.</returns>
    /// <param name="_Group">Group.</param>
    /// <param name="_Rect">Rect.</param>
    protected UINode CreateContentNode(UINode _Group, UnityEngine.Rect _Rect)
    {
        return UINode.Create(_Group, "content", _Rect);
    }

    /// <summary>
    /// Creates the name.
    /// </summary>
    /// <returns>The name.</returns>
    /// <param name="_Group">Group.</param>
    /// <param name="_Rect">Rect.</param>
    /// <param name="_Style">Style.</param>
    protected UIPlayerNick CreateName(UINode _Group, UnityEngine.Rect _Rect, UIStyle _Style)
    {
        // The local account's seat shows the account's own info, not the player's copy of it.
        return UIPlayerNick.Create(_Group, "name", _Rect, this.Player.Info.IsAccount ? Account.instance.Info : this.Player.Info, _Style, false, 10);
    }

    /// <summary>
    /// Creates the profile button.
    /// </summary>
    /// <param name="_Group">Group.</param>
    protected UIButton CreateProfileButton(UINode _Group)
    {
        // Tutorial players get no profile button, so callers must accept null.
        if (this.Player.Type == PlayerType.Tutorial)
        {
            return null;
        }

        UIButton button = UIButton.Create(_Group, "show_profile", _Group.RectInLCS, string.Empty, UIStyle.none, () =>
        {
            if (this.Player.Info.IsAccount && this.Table.FastActionsPanel.IsNotNULL())
            {
                this.Table.FastActionsPanel.Show(this.transform.TransformPoint(_Group.RectInLCS.center));
            }
            else
            {
                UIDialogProfile.Instantiate(this.Table, this.Player.Info.IsAccount ? Account.instance.Info : this.Player.Info);
            }
        });
        // The deferred action only opens the fast actions panel for the own seat. Other seats'
        // deferred taps do nothing.
        button.Deferred = () =>
        {
            if (this.Player.Info.IsAccount && this.Table.FastActionsPanel.IsNotNULL())
            {
                this.Table.FastActionsPanel.Show(this.transform.TransformPoint(_Group.RectInLCS.center));
            }
        };
        return button;
    }

    /// <summary>
    /// Creates the gift.
    /// </summary>
    /// <returns>The gift.</returns>
    /// <param name="_Group">Group.</param>
    protected UIPlayerGift CreateGift(UINode _Group, PlayerViewOrientation _Orientation, bool _EnableGiftButton)
    {
        // The gift rect is GIFT_VIEW_SIZE wide and centred on the origin (-46 plus 92).
        return UIPlayerGift.Create(_Group, "gift", new UnityEngine.Rect(-46f, -46f, GIFT_VIEW_SIZE, GIFT_VIEW_SIZE),
            delegate
            {
                if (this.Player != null)
                {
                    return this.Player.Gift;
                }
                
                return null;
            },
            delegate
            {
                Print.Log("GUIPlayerView gift delegate");
                if (this.Table.IsNotNULL())
                {
                    this.Table.GiftDialogForPlayer(this.Player);
                }
                else
                {
                    Print.LogError("The Table is null!");
                }
            },
            _Flip: _Orientation == PlayerViewOrientation.RIGHT, _EnableGiftButton: _EnableGiftButton);
    }

    /// <summary>
    /// Creates the progress.
    /// </summary>
    /// <returns>The progress.</returns>
    /// <param name="_Group">Group.</param>
    /// <param name="_Rect">Rect.</param>
    /// <param name="_LineWidth">Linear width.</param>
    protected UISplineProgress CreateProgress(UINode _Group, UnityEngine.Rect _Rect, float _LineWidth = PROGRESS_LINE_WIDTH_DEFAULT)
    {
        UISplineProgress progress = UISplineProgress.Create(
                                        _Group,
                                        "progress",
                                        _Rect,
                                        3f,
                                        ResourceManager.Load<SplineSerialized>("PortraitSpline").GetSpline());
        // Grows the spline by the line width so a thick stroke is not cut off at the rect edge.
        progress.ScaleToRect(new UnityEngine.Rect(0f, 0f, _Rect.width + _LineWidth, _Rect.height + _LineWidth), new UnityEngine.RectOffset(10, 10, 10, 10));
        progress.Progress = 0f;
        progress.gameObject.SetActive(false);
        return progress;
    }

    /// <summary>
    /// Updates the progress.
    /// </summary>
    /// <param name="_Progress">Progress.</param>
    protected void UpdateProgress(UISplineProgress _Progress)
    {
        if (_Progress.IsNULL())
        {
            return;
        }

        if (!IsTimeout)
        {
            // Remaining fraction of the turn, from 1 down to 0.
            float progress = 1f - (this.Table.TimeProvider.Time - m_TimeoutStartTime) / m_TimeoutTime;         
            // The colour shifts green to yellow to red. Example: progress 0.75 gives r 0.5 and g
            // 1; progress 0.25 gives r 1 and g 0.5.
            float r = progress < .5f ? 1f : 1f - (progress - .5f) * 2f;
            float g = progress > .5f ? 1f : progress * 2f;
            // Muted rings are dimmed for other players only; the own seat always stays fully
            // bright.
            float intensity = MuteProgress && !Player.Info.IsAccount ? .35f : 1f;
            if (progress < .02f)
            {
                // In the last 2% the ring fades out: progress 0.01 lowers intensity by 0.5, and at
                // 0 it loses a full 1.
                intensity -= (.02f - progress) * 50f;
            }
    
            _Progress.gameObject.SetActive(true);
            _Progress.Progress = progress;
            _Progress.Color = new UnityEngine.Color(r, g, 0f, intensity);
        }
        else
        {
            _Progress.gameObject.SetActive(false);
        }
    }


    /**
    * Money (profit animation!) related ViewNode elements.
    **/
    protected double DisplayMoneyValue
    {
        get;
        private set;
    }

    protected double DynamicMoneyValue
    {
        get;
        private set;
    }

    protected UnityEngine.Color WinColor
    {
        get
        {
            // An orange tint (RGB 255, 180, 0) used for the last-win mode.
            return new UnityEngine.Color(255f / 255f, 180f / 255f, 0f / 255f);
        }
    }

    protected static UnityEngine.Color DefaultColor
    {
        get
        {
            return UnityEngine.Color.white;
        }
    }

    public enum CurrentDisplayMoneyMode { InGame, LastWin, TotalBet }
    public CurrentDisplayMoneyMode CurrDisplayMoneyMode
    {
        get;
        set;
    }
    
    /// <summary>
    /// Sets the display money start point.
    /// </summary>
    public void SetDisplayMoneyStartPoint(double _Value)
    {
        // Stores the current shown value as the last drawn value, so UpdateView only redraws the
        // text after the shown value next changes.
        m_PrevMoneyAmount = DisplayMoneyValue;
    }
    
    /**
    * Common interface
    **/
    public virtual void ShowMoneyChanged(double _Diff)
    {
        m_MoneyChangeIsRunning = true;
        m_MoneyChangeStartTime = UnityEngine.Time.time;
        // The pending win is held back from the InGame balance until the animation ends, so the
        // balance rises only after the win label has played.
        DynamicMoneyValue = _Diff;
    }

    /**
    * Money (profit animation!) related ViewNode elements.
    */

    protected virtual void UpdateMoneyValues()
    {
        double target = GetDisplayMoneyTargetValue();
        m_MoneyViewColor = GetDisplayMoneyColor();

	    double diff = target - DisplayMoneyValue;
	    // Differences of 5 or less snap straight to the target. Larger ones ease toward it.
	    if (Math.Abs(diff) > 5) 
        {
		    // Moves 10 × deltaTime of the gap per frame. Example: a gap of 1000 at 0.016 s moves
		    // 160. When 10 × deltaTime is 1 or more, the whole gap is closed at once.
		    if (10f * UnityEngine.Time.deltaTime < 1f) {
			   // The cast to long drops the fractional part of the gap before it is scaled.
			   diff = ((long)diff * (long)(10)) * (double)(UnityEngine.Time.deltaTime);
			}	
		    DisplayMoneyValue += diff;
        }
        else
        {
            DisplayMoneyValue = target;
        }
    }

    /// <summary>
    /// Creates the money view.
    /// </summary>
    /// <returns>The money view.</returns>
    /// <param name="_Group">Group.</param>
    /// <param name="_Rect">Rect.</param>
    /// <param name="_Style">Style.</param>
    protected UIText CreateMoneyView(UINode _Group, UnityEngine.Rect _Rect, UIStyle _Style)
    {
        UIText ret = UIText.Create(_Group, "amount", _Rect, string.Empty, _Style);
        UpdateMoneyView(ret);

        return ret;
    }

    /// <summary>
    /// Updates the money view.
    /// </summary>
    protected void UpdateMoneyView(UIText _Money)
    {
        if (_Money.IsNotNULL())
        {
            _Money.Color = m_MoneyViewColor;
            // The "C" format uses the app's currency format info, so separators and symbols come
            // from Utility.
            _Money.Text = DisplayMoneyValue.ToString("C", Utility.CurrencyFormatInfo);
        }
    }

    /// <summary>
    /// Shows the money changed.
    /// </summary>
    /// <param name="_Diff">Diff.</param>
    /// <param name="_StartWinMoneyPos">StartWinMoneyPos.</param>
    protected void ShowMoneyChanged(UINode _Group, double _Diff, UnityEngine.Vector2 _StartWinMoneyPos, ref UILabel _WinLabel)
    {
        // The label has no currency symbol and no padding, so its measured size matches the text.
        string moneyStr = Utility.ToDisplayCurrencyString(_Diff);

        UIStyle textStyle = UIRender.GetStyle("game_opponent_win_baloon");
        // The label is created once and reused; each call resets its text, size, alpha, position
        // and scale.
        if (_WinLabel.IsNULL())
        {
            _WinLabel = UILabel.Create(_Group, "win_value", new UnityEngine.Rect(0,0,0,0), string.Empty, textStyle);
            _WinLabel.IgnoreEvents = true;
        }
        UnityEngine.Vector2 textSize = textStyle.CalcScreenSize(moneyStr, 0f, true);
        _WinLabel.RectInLCS = new UnityEngine.Rect(
            -textSize.x * 0.5f, 
            -textSize.y * 0.5f, 
            textSize.x, textSize.y);

        _WinLabel.Text = moneyStr;
        // The label starts invisible; UpdateMoneyChanged fades it in.
        _WinLabel.SetAlpha(0f);

        _WinLabel.Offset = _StartWinMoneyPos;
        _WinLabel.transform.localScale = UnityEngine.Vector3.one;
    }

    protected bool UpdateMoneyChanged(
        UILabel _WinLabel,
        UnityEngine.Vector2 _StartWinMoneyPos,
        UnityEngine.Vector2 _EndWinMoneyPos)
    {
        // Without a label the animation is stopped and reports that it is done.
        if ( _WinLabel.IsNULL() )
        {
            StopWinMoneyAnimation();
            return false;
        }

        float deltaTime = UnityEngine.Time.time - m_MoneyChangeStartTime;

        float alpha     = 0f;
        UnityEngine.Vector3 sca = UnityEngine.Vector3.one;

        float tsfast    = TEXT_SHOW_TIME_FAST;
        float tstuck    = tsfast + TEXT_STUCK_TIME;
        bool done   = false;

        // Phase 1: fade in over 0.4 s while the label grows to 1.1, then bounces to 0.95 and back
        // to 1. It then holds until 2.0 s.
        if (deltaTime <= tstuck )
        {
            // The value goes above 1 after tsfast; SetAlpha receives the raw value.
            alpha = deltaTime / tsfast;

            float uscale    = 1.1f;
            float dscale    = 0.95f;
            
            float upmt      = 0.15f;
            float dnmt      = 0.10f;

            float stse      = 1f;
            
            if (deltaTime < tsfast)
            {
                float s = UnityEngine.Mathf.Lerp(stse, uscale, alpha);
                sca = UnityEngine.Vector3.one * s;

            }
            else if (deltaTime < tsfast + upmt)
            {
                float t = deltaTime - tsfast;
                float b = t / upmt;

                sca = UnityEngine.Vector3.one * UnityEngine.Mathf.Lerp(uscale, dscale, b);
            }
            else
            {
                float t = deltaTime - (tsfast + upmt);
                float b = t / dnmt;

                // Lerp clamps b, so the label stays at scale 1 for the rest of the hold.
                sca = UnityEngine.Vector3.one * UnityEngine.Mathf.Lerp(dscale, stse, b);
            }
            // Update the win baloon!
            _WinLabel.transform.localScale = sca;
        }
        else
        {
            deltaTime -= tstuck;

            // Go down
            if( deltaTime <= TEXT_DROP_TIME)
            {
                alpha = 1f;

                float b = deltaTime / TEXT_DROP_TIME;
                // Squared easing, so the drop starts slow and speeds up.
                float be = UnityEngine.Mathf.Pow(b, 2f);
                // The label shrinks from 1 to 0.8 during the drop.
                float earl = 1f - be * (1.0f - 0.8f);
                _WinLabel.transform.localScale = new UnityEngine.Vector3(earl, earl, 1f);

                // we lerp towards down ... 
                UnityEngine.Vector2 prev = UnityEngine.Vector2.Lerp(_StartWinMoneyPos, _EndWinMoneyPos, be);
                _WinLabel.Offset = prev;
            }
            else
            {
                deltaTime -= TEXT_DROP_TIME;

                // Stay a bit on the lower position
                if( deltaTime <= TEXT_HIDE_TIME)
                {
                    // Phase 3: over 0.5 s the label fades out while it grows from 0.8 to 1.5 at
                    // the end position.
                    alpha = 1f - deltaTime/TEXT_HIDE_TIME;

                    float scal = (TEXT_DOWN_SCALE + (deltaTime / TEXT_HIDE_TIME) * (TEXT_UP_SCALE - TEXT_DOWN_SCALE));
                    _WinLabel.transform.localScale = new UnityEngine.Vector3(scal, scal, 1f);
                    _WinLabel.Offset = _EndWinMoneyPos;
                }
                else
                {
                    alpha = 0f;
                    done = true;

                    // By the way: reset the money change/winnings
                    DynamicMoneyValue = 0;
                }                
            }
        }

        _WinLabel.SetAlpha(alpha);
        return !done;
    }

    /// <summary>
    /// Gets the display money target value.
    /// </summary>
    protected virtual double GetDisplayMoneyTargetValue()
    {
        double retVal = 0.0f;
        if ((Player != null) && (!Player.Leave))
        {
            switch (CurrDisplayMoneyMode)
            {
                case CurrentDisplayMoneyMode.InGame:
                    // The win being animated is subtracted, so the balance does not count it
                    // before the label has played.
                    retVal = Player.Money - DynamicMoneyValue;
                    break;
                case CurrentDisplayMoneyMode.LastWin:
                    retVal = Player.LastWin;
                    break;
                // TotalBet falls here and shows Player.Money.
                default:
                    retVal = Player.Money;
                    break;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Gets the display money color.
    /// </summary>
    protected virtual UnityEngine.Color GetDisplayMoneyColor()
    {
        UnityEngine.Color retVal = DefaultColor;
        if ((Player != null) && (!Player.Leave))
        {
            switch (CurrDisplayMoneyMode)
            {
                case CurrentDisplayMoneyMode.InGame:
                retVal = DefaultColor;
                break;
                case CurrentDisplayMoneyMode.LastWin:
                retVal = WinColor;
                break;
                default:
                retVal = DefaultColor;
                break;
            }
        }
        return retVal;
    }


    /// <summary>
    /// Creats the sticker node.
    /// </summary>
    /// <returns>The sticker node.</returns>
    /// <param name="_Group">Group.</param>
    /// <param name="_Rect">Rect.</param>
    protected UINode CreateStickerNode(UINode _Group, UnityEngine.Rect _Rect)
    {
        UINode stickerNode = UINode.Create(_Group, "sticker", _Rect);
        stickerNode.EnableAttribute(UIAttributeColor.ID, true);
        stickerNode.gameObject.SetActive(false);
        stickerNode.IgnoreEvents = true;

        return stickerNode;
    }

    /// <summary>
    /// Creates the sticker background.
    /// </summary>
    /// <returns>The sticker background.</returns>
    /// <param name="_Group">Group.</param>
    /// <param name="_Rect">Rect.</param>
    protected UIImage CreateStickerBackground(UINode _Group, UnityEngine.Rect _Rect)
    {
        UIImage stickerBackground = UIImage.Create(_Group, "sticker", _Rect, UIRender.GetStyle("game_opponent_sticker_area"));
        stickerBackground.IgnoreEvents = true;
        stickerBackground.gameObject.SetActive(false);
        return stickerBackground;
    }

    /// <summary>
    /// Shows the sticker above avatar.
    /// </summary>
    /// <param name="_Sticker">The sticker.</param>
    /// <param name="_StickerBackground">The sticker background.</param>
    /// <param name="_StickerInfo">The sticker info.</param>
    protected void ShowStickerAboveAvatar(UINode _Sticker, UINode _StickerBackground,
                                         StickerInfo _StickerInfo, Action _OnFinishRoutine,
                                         ref UITreeLoader _StickerLoader, ref UnityEngine.Coroutine _ShowStickerRoutine)
    {
        // Without a sticker node or a table nothing is shown. The background is not checked.
        if (_Sticker.IsNULL() || this.Table.IsNULL())
        {
            return;
        }
        
        // A sticker already playing on this seat is stopped first, so only one plays at a time.
        StopStickerRoutine(_StickerLoader, ref _ShowStickerRoutine);

        float scale = 2.6775f;   // Magic number.
        scale *= StickersManager.GetScaleForVipLevel(this.Player.Info.VipLevel);

        // Scales the rect around its centre. Example: width 40 and scale 2 give width 80, and x
        // moves left by 20.
        UnityEngine.Rect targetRect = new UnityEngine.Rect(
            _Sticker.RectInLCS.x - 0.5f * (scale - 1f) * _Sticker.RectInLCS.width,
            _Sticker.RectInLCS.y - 0.5f * (scale - 1f) * _Sticker.RectInLCS.height,
            _Sticker.RectInLCS.width * scale,
            _Sticker.RectInLCS.height * scale);
        _Sticker.gameObject.SetActive(true);
        _StickerBackground.gameObject.SetActive(true);

        // The loader is pooled per URL under this sticker node and is only created when the pool
        // has none.
        _StickerLoader = this.Table.StickersPool.GetOrCreate(_StickerInfo.Url, _Sticker, () =>
                                                             UITreeLoader.Create(_Sticker,
                                                                                "loader", targetRect,
                                                                                _StickerInfo.Url));

        _StickerLoader.Rect = targetRect;
        // The chat view's lock is held for the whole sticker routine and released at its end or
        // when it is stopped.
        LockObject syncData = this.Player != null && this.Player.ChatView.IsNotNULL() ? this.Player.ChatView.SyncObject : null;
        _ShowStickerRoutine = StartCoroutine(ShowStickerRoutine(_Sticker, _StickerBackground, _StickerLoader, syncData,
                                                                _OnFinishRoutine));
    }

    /// <summary>
    /// Hides the sticker above avatar.
    /// </summary>
    /// <param name="_Sticker">The sticker.</param>
    /// <param name="_StickerBackground">The sticker background.</param>
    /// <param name="_StickerLoader">The sticker loader.</param>
    /// <param name="_ShowStickerRoutine">The show sticker routine.</param>
    protected void HideStickerAboveAvatar(UINode _Sticker, UINode _StickerBackground,
                                          UITreeLoader _StickerLoader, ref UnityEngine.Coroutine _ShowStickerRoutine)
    {
        // Does nothing if no sticker routine was started or it has already finished and cleared
        // itself.
        if (_ShowStickerRoutine == null || this.Table.IsNULL())
        {
            return;
        }

        StopStickerRoutine(_StickerLoader, ref _ShowStickerRoutine);
        _Sticker.gameObject.SetActive(false);
        _StickerBackground.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the sticker routine.
    /// </summary>
    /// <returns>The sticker routine.</returns>
    /// <param name="_Sticker">Sticker.</param>
    /// <param name="_StickerBackground">The background.</param>
    /// <param name="_Loader">The loader has already make its preparations and settings.</param>
    private IEnumerator ShowStickerRoutine(UINode _Sticker, UINode _StickerBackground, UITreeLoader _Loader, LockObject _Lock, Action _OnFinish)
    {
        if (_Lock != null)
        {
            _Lock.SetLock(true);
        }

        // Relies on the color attribute that CreateStickerNode enables; without it this cast gives
        // null.
        UIAttributeColor stickerAttr = _Sticker.GetAttribute(UIAttributeColor.ID) as UIAttributeColor;
        stickerAttr.Alpha = 0f;
        _StickerBackground.Alpha = 0f;

        float time = 0f;
        while (time < TEXT_SHOW_TIME_FAST)
        {
            time += UnityEngine.Time.deltaTime;
            stickerAttr.Alpha = UnityEngine.Mathf.Clamp01(time / TEXT_SHOW_TIME_FAST);
            _StickerBackground.Alpha = UnityEngine.Mathf.Clamp01(time / TEXT_SHOW_TIME_FAST);
            yield return null;
        }
        stickerAttr.Alpha = 1f;
        _StickerBackground.Alpha = 1f;

        // The animation waits for the loader, with no time limit.
        while (!_Loader.IsLoaded)
        {
            yield return null;
        }

        bool ended = false;
        _Loader.PlayAnimation("Main", () =>  { ended = true; });
        while(!ended)
        {
            yield return null;
        }

        time = 0f;
        while (time < TEXT_SHOW_TIME_FAST)
        {
            time += UnityEngine.Time.deltaTime;
            stickerAttr.Alpha = 1f - UnityEngine.Mathf.Clamp01(time / TEXT_SHOW_TIME_FAST);
            _StickerBackground.Alpha = 1f - UnityEngine.Mathf.Clamp01(time / TEXT_SHOW_TIME_FAST);
            yield return null;
        }
        
        // The loader goes back to the pool before the lock is released and the finish callback
        // runs.
        this.Table.StickersPool.Remove(_Loader.Url, _Loader);
        if (_Lock != null)
        {
            _Lock.SetLock(false);
        }
        _Sticker.gameObject.SetActive(false);
        _StickerBackground.gameObject.SetActive(true);

        if (_OnFinish != null)
        {
            _OnFinish();
        }
    }

    /// <summary>
    /// Stops the sticker routine.
    /// </summary>
    /// <param name="_TreeLoader">The tree loader in progress.</param>
    /// <param name="_Routine">The started routine.</param>
    protected void StopStickerRoutine(UITreeLoader _TreeLoader, ref UnityEngine.Coroutine _Routine)
    {
        if (_Routine != null)
        {
            StopCoroutine(_Routine);
            _Routine = null;

            // Only when a routine was still running, since a routine that already finished has
            // done this itself.
            this.Table.StickersPool.Remove(_TreeLoader.Url, _TreeLoader);
            if (this.Player != null && this.Player.ChatView.IsNotNULL())
            {
                this.Player.ChatView.SyncObject.SetLock(false);
            }
        }
    }

    /// <summary>
    /// Flip state of the seat: NONE idle, JOIN flipping in, LEAVE flipping out before removal.
    /// </summary>
    public enum AppearanceState
    {
        NONE,
        JOIN,
        LEAVE,
    }
}
