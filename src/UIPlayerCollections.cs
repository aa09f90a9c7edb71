/*
 * Shows a player's card collection as a dialog that follows the collection through collecting,
 * collected, building, built and claimed. Collection updates arrive through
 * CollectionManager.OnUpdateCollection, are mapped in OnCollectionUpdate to a DialogEvent, and
 * ProcessEvent looks up the handler in a table indexed by the current DialogState and that event.
 * The first event after creation rebuilds the whole view for the reported state; later events
 * animate between states. Views are rebuilt in place under m_InnerGroup, while the bottom region's
 * button and text are swapped per state from a StateView table. The dialog unsubscribes on destroy
 * and marks itself for removal on disable.
 */
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerCollections : UINode
{
    #region Constants
    /// <summary>
    /// Card values in rank order; CreateTopCards skips One, so 13 top cards (Two through Ace) are
    /// laid out.
    /// </summary>
    private static readonly CardValue[] COLLECTION_CARDS = new CardValue[]
    {
        CardValue.One, CardValue.Two, CardValue.Three, CardValue.Four, CardValue.Five, CardValue.Six, CardValue.Seven,
        CardValue.Eight, CardValue.Nine, CardValue.Ten, CardValue.Jack, CardValue.Queen, CardValue.King, CardValue.Ace
    };
    #endregion
    #region Enums
    /// <summary>
    /// Row index of m_StateEventProcessor, so the declaration order must match the table's six
    /// rows.
    /// </summary>
    private enum DialogState
    {
        None,
        Collecting,
        Collected,
        Building,
        Built,
        Claimed,
    }
    /// <summary>
    /// Column index of m_StateEventProcessor, so the declaration order must match the table's five
    /// columns.
    /// </summary>
    private enum DialogEvent
    {
        StartCollecting,
        Collected,
        StartBuilding,
        EndBuilding,
        Claim
    }
    #endregion
    #region StateView struct
    /// <summary>
    /// Per-state setup for the bottom-region button and info text; UpdateStateView reads one of
    /// these each time the region is rebuilt.
    /// </summary>
    private class StateView
    {
        public UIStyle          ButtonStyle;
        public Func<string>     ButtonText;
        public Action           Action;
        public Func<string>     Description;
        /// <summary>
        /// Starting value for the button's Condition; action handlers set it false while a request
        /// is in flight and back to true on failure.
        /// </summary>
        public bool             Condition;
    }
    #endregion
    #region Variables
    /// <summary>
    /// Drives which row of m_StateEventProcessor handles the next event; None means no view has
    /// been built yet.
    /// </summary>
    private DialogState                         m_DialogState       = DialogState.None;
    private Collection                          m_Collection;
    private CollectionInfo                      m_CollectionInfo;
    /// <summary>
    /// Handlers indexed [DialogState, DialogEvent]; null cells are events that ProcessEvent rejects
    /// for that state.
    /// </summary>
    private Action[,]                           m_StateEventProcessor;
    private UINode                              m_InnerGroup;
    private Action                              m_Close;
    private List<UICollectionTopCard>           m_TopCards;
    private bool                                m_IsDestroyed;
    private UIAttributeColor                    m_FadeAttribute;
    private UIAttributeColor                    m_FadeTimerAttribute;
    private UICollectionCards                   m_CardsView;
    private UIAnimator                          m_TopCardAnimator;
    private UIAnimator                          m_CardAnimator;
    private UIAnimator                          m_FlagAnimator;
    private UILoader                            m_Loader;
    private UINode                              m_TimerRoot;
    private UICollectionFlagNew                 m_Flag;
    private Dictionary<CollectionState,StateView>   m_StateViews;
    private UINode                              m_BottomRegion;
    private UIButton                            m_Button;
    private UIText                              m_Text;
    /// <summary>
    /// Handle of the running bottom-region fade, kept so UpdateBottomRegion can stop it before
    /// starting another.
    /// </summary>
    private IEnumerator                         m_FadeBottomRegionAnimation;
    /// <summary>
    /// Last remaining build time, returned unchanged once the collection leaves Building.
    /// </summary>
    private TimeSpan                            m_BuildingTime;

    /// <summary>
    /// Loaded once in the constructor, unlike the other clips, which are looked up on every
    /// property access.
    /// </summary>
    private readonly UIAnimationClip            m_CompleteState;
    #endregion
    #region Properties
    /// <summary>
    /// Top card size in layout units, used for both card rects and the spacing calculation.
    /// </summary>
    private static int TopCardWidth
    {
        get { return 69; }
    }
    private static int TopCardHeight
    {
        get { return 89; }
    }
    private static UIAnimationClip TopCardsNext
    {
        get { return UIRender.GetAnimation("collection_dialog_anim_top_cards_01_(move)"); }
    }
    private static UIAnimationClip TopCardsStartNew
    {
        get { return UIRender.GetAnimation("collection_dialog_anim_top_cards_01_start_new"); }
    }
    private static UIAnimationClip TopCardsComplete
    {
        get { return UIRender.GetAnimation("collection_dialog_anim_top_cards_01_(disappear)"); }
    }
    private static UIAnimationClip FlagStartBuilding
    {
        get { return UIRender.GetAnimation("collection_dialog_anim_flag_clip_01"); }
    }
    private static UIAnimationClip FlagBuilding
    {
        get { return UIRender.GetAnimation("collection_dialog_anim_flag_clip_02_(cards_rotate)"); }
    }
    private static UIAnimationClip FlagBuilt
    {
        get { return UIRender.GetAnimation("collection_dialog_anim_flag_clip_03_(cards_move)"); }
    }
    private static UIAnimationClip FlagClaimed
    {
        get { return UIRender.GetAnimation("collection_dialog_anim_flag_clip_04_(cards_off)"); }
    }
    private static UIAnimationClip FlagStartCollecting
    {
        get { return UIRender.GetAnimation("collection_dialog_anim_flag_clip_05_(show_again)"); }
    }
    private static UIAnimationClip CardsStartBuilding
    {
        get { return UIRender.GetAnimation("collection_dialog_anim_card_01"); }
    }
    private static UIAnimationClip CardsStartCollecting
    {
        get { return UIRender.GetAnimation("collection_dialog_anim_card_02"); }
    }
    private static UIAnimationClip CompleteStateEnd
    {
        get { return UIRender.GetAnimation("collection_dialog_complete_01_(pulse)_complete"); }
    }
    private static UIAnimationClip TopCardsCompleteEnd
    {
        get { return UIRender.GetAnimation("collection_dialog_anim_top_cards_01_(disappear)_complete"); }
    }
    #endregion
    #region Creation
    public UIPlayerCollections()
    {
        // Only the pulse clip is cached here; OnClaim queues it when a non-gold collection is
        // completed.
        m_CompleteState = UIRender.GetAnimation("collection_dialog_complete_01_(pulse)");
    }
    public static UIPlayerCollections Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
    {
        // The node is created by UITools first, then configured by the private Create overload.
        UIPlayerCollections Collections = UITools.CreateObject<UIPlayerCollections>(_Group, _ID);

        Collections.Create(_Rect, _Close);

        return Collections;
    }
    private void Create(Rect _Rect, Action _Close)
    {
        base.Create(_Rect);

        m_Close = _Close;

        // Without account info the dialog keeps only its base node: no state table and no
        // subscription, so no collection updates reach it.
        if (Account.instance.Info == null)
        {
            return;
        }

        // The inner frame callback supplies the inset rect; the root group and a loader share it,
        // and CreateView later removes the loader.
        UIUtils.CreateInnerFrame(this, RectInLCS, r =>
        {
            m_InnerGroup = UINode.Create(this, "root", r);
            m_Loader = UILoader.Create(this, "loader", r, string.Empty);
        });

        // Row None maps each event to a full rebuild for the matching state, since the first
        // update may report any state. Each other row accepts only the next step:
        // Collecting→Collected, Collected→StartBuilding, Building→EndBuilding, Built→Claim,
        // Claimed→StartCollecting.
        m_StateEventProcessor = new Action[6, 5] {
            { CreateCollecting, CreateCollected     , CreateBuilding                  , CreateBuilt    , CreateCompleted  },
            { null            , OnCollected         , null                            , null           , null             },
            { null            , null                , StartBuild                      , null           , null             },
            { null            , null                , null                            , OnBuilt        , null             },
            { null            , null                , null                            , null           , OnClaim          },
            { StartCollecting , null                , null                            , null           , null             },
        };

        m_DialogState = DialogState.None;

        // Every later change to the dialog arrives through this event.
        CollectionManager.Instance.OnUpdateCollection += OnCollectionUpdate;
    }
    private void CreateView()
    {
        // Clears any previous view, so this method can be called again for each rebuild.
        m_InnerGroup.RemoveAllNodes();

        if (m_Loader.IsNotNULL())
        {
            m_Loader.Remove();
        }

        Rect rootRect = m_InnerGroup.RectInLCS;

        // A 242-high frame centered vertically and shifted 4 down. With a root at y 0 and height
        // 500, frame y = (500 - 242) / 2 + 4 = 133.
        Rect frameRect = new Rect(rootRect.x + 6f, rootRect.y + (rootRect.height - 242f) / 2f + 4f, rootRect.width - 12f, 242f);

        // Top cards are centered in the space above the frame and shifted 6 down; for the frame at
        // 133, y = (133 - 98) / 2 + 6 = 23.5.
        CreateTopCards(m_InnerGroup, new Rect(rootRect.x + 8f, rootRect.y + (frameRect.y - rootRect.y - 98f) / 2f + 6f, rootRect.width - 16f - 2f, 98f));

        UIUtils.CreateInnerFrame(m_InnerGroup, frameRect, r =>
        {
            // The inner frame may inset the rect, so the layout below uses the adjusted rect.
            frameRect = r;
        });

        UIImage.Create(m_InnerGroup, "background", frameRect, UIRender.GetStyle("blank_image")).Color = new Color(1f,1f,1f,0.25f);

        float   frameWidth = frameRect.width;

        // Content is laid out at no less than 954 wide and scaled down to fit. A frame 763.2 wide
        // gives baseWidth 954 and scale 0.8; a frame wider than 954 gives scale 1.
        float   baseWidth = Mathf.Max(954f, frameWidth);

        float   scale = Mathf.Clamp01(frameWidth / baseWidth);

        // The y offset of height * (1 - scale) / 2 recenters the shrunken content vertically; at
        // scale 0.8 and height 242 that is 24.2.
        UINode  innerNode = UINode.Create(m_InnerGroup, "innerNode", new Rect(frameRect.x, frameRect.y + frameRect.height * (1f - scale) / 2f, baseWidth, frameRect.height));

        float   flagWidth = 610f;
        float   flagExtraWidth = 428f;
        // At baseWidth 954, 954 - 610 - 428 = -84, clamped to -30; at 1100 it is 62. The flag rect
        // then spans the width minus 2 * flagX, so it stays centered.
        float   flagX = Mathf.Max(-30f, baseWidth - flagWidth - flagExtraWidth);
        float   cardWidth = 416f;

        m_FlagAnimator = UIAnimator.Create(innerNode, "animator_flag", new  Rect(flagX, (innerNode.RectInLCS.height - 230f) / 2f - 6f, innerNode.RectInLCS.width - flagX * 2f, 230f));

        // A claimed collection gets no flag; CreateCompleted fills the flag animator with the
        // completed decks instead.
        if (m_Collection.State != CollectionState.Claimed)
        {
            OnFlagUpdate();
        }

        // Cards sit centered in the space right of the flag, capped so they end 6 from the right
        // edge. At width 954 with flagX -30: the centered x is 536 + (954 - 6 - 536 - 416) / 2 =
        // 534, capped to 954 - 416 - 6 = 532.
        m_CardAnimator = UIAnimator.Create(innerNode, "animator_cards", new Rect(Mathf.Min(innerNode.RectInLCS.width - cardWidth - 6f,
                                                                                           flagX + flagWidth - 44f + (innerNode.RectInLCS.width - 6f - (flagX + flagWidth - 44f) - cardWidth) / 2f),
                                                                                 0, cardWidth, innerNode.RectInLCS.height));

        m_TimerRoot = UINode.Create(m_CardAnimator, "anim_timer_root", m_CardAnimator.RectInLCS);

        m_TimerRoot.EnableAttribute(m_FadeTimerAttribute = new UIAttributeColor(m_TimerRoot));

        UIText.Create(m_TimerRoot, "anim_timer_text", new Rect(m_TimerRoot.RectInLCS.x, m_TimerRoot.RectInLCS.y + 34, m_TimerRoot.RectInLCS.width, 42),
                      Language.Get("COLLECTION_TIME_EXPIRED").ToUpperInvariant(), UIRender.GetStyle("collection_time_expired_label"));

        // The clock pulls its value from GetTimerTimeSpan, so it tracks the live build progress.
        UIClock.Create(m_TimerRoot, "time_counter", new RectOffset( 80, 80, 80, 60).Remove(m_TimerRoot.RectInLCS), new UISize(42, 88),
                       GetTimerTimeSpan, UIRender.GetStyle("collection_days_expired_label"));

        // The timer and cards start hidden; each Create* handler shows the ones its state needs.
        m_TimerRoot.gameObject.SetActive(false);

        m_CardsView = UICollectionCards.Create(m_CardAnimator, "anim_cards", m_CardAnimator.RectInLCS, m_Collection);

        m_CardsView.gameObject.SetActive(false);

        // Scale is applied after all children are created, so they are laid out at base width and
        // shrink together.
        innerNode.gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);

        // Built only once; its lambdas read m_Collection when invoked, so they stay current across
        // rebuilds.
        SettingStateViews();

        m_BottomRegion = UINode.Create(m_InnerGroup, "bottom_area", new Rect(rootRect.x + 6f, frameRect.yMax + 4, rootRect.width - 12, rootRect.yMax - frameRect.yMax - 8));

        m_BottomRegion.EnableAttribute(m_FadeAttribute = new UIAttributeColor(m_BottomRegion));

        // Instant, because the whole view was just rebuilt and there is nothing to fade from.
        UpdateBottomRegion(m_Collection.State, true);
        
        LogCollectionState();
    }
    private TimeSpan GetTimerTimeSpan()
    {
        // Outside Building the cached value is returned, so after building ends the timer keeps
        // showing the last remaining time while it fades.
        if (m_CollectionInfo != null && m_Collection != null && m_Collection.State == CollectionState.Building)
        {
            // BuildTime minus progress, in milliseconds: a BuildTime of 3,600,000 with progress
            // 600,000 leaves 50 minutes.
            m_BuildingTime = TimeSpan.FromMilliseconds(m_CollectionInfo.BuildTime - m_Collection.GetProgress());
        }

        return m_BuildingTime;
    }
    private void CreateTopCards(UINode _Group, Rect _Rect)
    {
        m_TopCardAnimator = UIAnimator.Create(_Group, "animator_top_cards", _Rect);

        m_TopCardAnimator.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Thirteen cards, because One is skipped in the loop below.
        int     numberOfCards = COLLECTION_CARDS.Length - 1;

        // Even gaps between 13 cards: for a width of 1000, (1000 - 13 * 69) / 12 ≈ 8.58.
        float   spaceBetweenCards = (m_TopCardAnimator.RectInLCS.width - numberOfCards * TopCardWidth) / (numberOfCards - 1);

        float   cardX = m_TopCardAnimator.RectInLCS.x;

        bool    nextCardFound = false;

        m_TopCards = new List<UICollectionTopCard>();

        foreach (CardValue card in COLLECTION_CARDS)
        {
            if (card == CardValue.One)
            {
                continue;
            }

            // Cards above the current value are Inactive, cards below are Collected, and the
            // matching card is Active.
            int cmprResult = card.CompareTo(m_CollectionInfo.Value);

            UICollectionTopCard.TopCardState state = (cmprResult > 0 ? UICollectionTopCard.TopCardState.Inactive :
                                                     (cmprResult < 0 ? UICollectionTopCard.TopCardState.Collected : UICollectionTopCard.TopCardState.Active));

            // Marks the card right after the current value; when the current value is Ace, Two is
            // marked instead.
            bool isNext = nextCardFound || (m_CollectionInfo.Value == CardValue.Ace && card == CardValue.Two);

            // The active and next cards get fixed IDs; every other card gets an ID built from its
            // short name.
            m_TopCards.Add(UICollectionTopCard.Create(m_TopCardAnimator, (state == UICollectionTopCard.TopCardState.Active ? "anim_card_active" : (isNext ? "anim_card_next" : "anim_card" + card.GetShortName())),
                new Rect(Mathf.Floor(cardX), m_TopCardAnimator.RectInLCS.y, TopCardWidth, TopCardHeight), m_CollectionInfo.Type, card, state,
                isNext, new Vector2(TopCardWidth + spaceBetweenCards, 0)));

            // Set after the card is created, so the following card sees it as next.
            nextCardFound = m_CollectionInfo.Value == card;

            cardX += TopCardWidth + spaceBetweenCards;
        }

        // Congratulation texts are created hidden.
        UINode completeTextNode = UINode.Create(m_TopCardAnimator, "anim_complete_text", m_TopCardAnimator.RectInLCS);

        completeTextNode.gameObject.SetActive(false);

        UIText.Create(completeTextNode, "text_title", new Rect(completeTextNode.RectInLCS.x, completeTextNode.RectInLCS.y + 10, completeTextNode.RectInLCS.width, 32),
                      Language.Get("NOTIFICATION_CONGRATULATIONS").ToUpperInvariant(), UIRender.GetStyle("collection_congrat_title"));

        UIText.Create(completeTextNode, "text_title", new Rect(completeTextNode.RectInLCS.x, completeTextNode.RectInLCS.y + 50, completeTextNode.RectInLCS.width, 32),
                      GetCollectionCompletedText(m_CollectionInfo.Type).ToUpperInvariant(), UIRender.GetStyle("collection_congrat_text"));
    }
    /// <summary>
    /// Any type other than the three listed gives an empty string.
    /// </summary>
    private string GetCollectionCompletedText(CollectionType _Type)
    {
        switch (_Type)
        {
            case CollectionType.BRONZE: return Language.Get("COLLECTION_COMPLETED_BRONZE");
            case CollectionType.SILVER: return Language.Get("COLLECTION_COMPLETED_SILVER");
            case CollectionType.GOLD  : return Language.Get("COLLECTION_COMPLETED_GOLD");
        }

        return string.Empty;
    }
    private void OnFlagStateUpdate(Collection _Collection)
    {
        // Skips the update when no flag exists, as in the claimed view.
        if (m_Flag.IsNotNULL())
        {
            m_Flag.UpdateState(_Collection);
        }
    }
    /// <summary>
    /// Replaces the flag with a fresh one built from the current m_Collection.
    /// </summary>
    private void OnFlagUpdate()
    {
        if (m_Flag.IsNotNULL())
        {
            m_Flag.Remove();
        }

        m_Flag = UICollectionFlagNew.Create(m_FlagAnimator, "anim_flag_Node", m_FlagAnimator.RectInLCS, m_Collection);
    }
    private void SetFlagTarget(CardValue _Value)
    {
        // World-space offset from the flag to the target top card.
        Vector3 targetOffset = GetTopCard(_Value).gameObject.transform.position - m_Flag.gameObject.transform.position;

        // Dividing by lossyScale converts the world offset into the flag's own scaled units, which
        // matters when the inner node is scaled below 1.
        m_Flag.SetTarget(new Vector2(targetOffset.x / m_Flag.gameObject.transform.lossyScale.x, targetOffset.y / m_Flag.gameObject.transform.lossyScale.y));
    }
    /// <summary>
    /// Rebuilds the cards view so it shows the current m_Collection.
    /// </summary>
    private void OnCardsUpdate()
    {
        if (m_CardsView.IsNotNULL())
        {
            m_CardsView.Remove();
        }

        m_CardsView = UICollectionCards.Create(m_CardAnimator, "anim_cards", m_CardAnimator.RectInLCS, m_Collection);
    }
    private IEnumerator FadeTimer(float _FadeInTime)
    {
        // Keeps the timer visible for one second before it fades.
        yield return new WaitForSeconds(1);

        yield return Coroutines.AttributeColorLerp(m_FadeTimerAttribute, new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), _FadeInTime);

        ToggleTimer(false);

        // Alpha is restored after hiding so the timer is visible the next time ToggleTimer shows
        // it.
        m_FadeTimerAttribute.Value = new Color(1f, 1f, 1f, 1f);
    }
    private IEnumerator FadeBottomRegionAnimation(CollectionState _State, float _FadeInTime, float _FadeOutTime, float _WaitTime)
    {
        // The button is disabled during the fade so it can't be pressed while it is being
        // replaced.
        if (m_Button.IsNotNULL())
        {
            m_Button.Condition = false;
        }

        yield return Coroutines.AttributeColorLerp(m_FadeAttribute, new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), _FadeInTime);

        // The content is swapped while the region is fully transparent. With the 0.5-second values
        // from UpdateBottomRegion, the whole sequence takes 1.5 seconds.
        UpdateStateView(_State);

        yield return new WaitForSeconds(_WaitTime);

        yield return Coroutines.AttributeColorLerp(m_FadeAttribute, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), _FadeOutTime);

        m_FadeBottomRegionAnimation = null;
    }
    private void UpdateStateView(CollectionState _State)
    {
        // States without a StateView (None, Claimed) get an empty bottom region.
        if (!m_StateViews.ContainsKey(_State))
        {
            m_BottomRegion.RemoveAllNodes();

            return;
        }

        StateView   currentStateView = m_StateViews[_State];

        // The button is rebuilt for each state because its text, style and action differ.
        if (m_Button.IsNotNULL())
        {
            m_Button.Remove();
        }

        Vector2     buttonSize = new Vector2(236f, 52f);

        // Right-aligned 16 from the edge and centered vertically, with the y offset truncated to
        // an integer.
        m_Button = UIButton.Create(m_BottomRegion, "button", new Rect(m_BottomRegion.RectInLCS.xMax - buttonSize.x - 16, m_BottomRegion.RectInLCS.y + (int) ((m_BottomRegion.RectInLCS.height - buttonSize.y) * 0.5f), buttonSize.x, buttonSize.y),
                                   true, false, false, currentStateView.ButtonText != null ? currentStateView.ButtonText.Invoke() : string.Empty, currentStateView.ButtonStyle,
                                   currentStateView.Action, UIButtonHoverModificator.AppearingEffect);

        m_Button.Condition = currentStateView.Condition;

        if (currentStateView.Description != null)
        {
            // The icon and text are created once and reused; only their contents change between
            // states.
            if (m_Text.IsNULL())
            {
                UIImage.Create(m_BottomRegion, "info_icon", new Rect(10f, (m_BottomRegion.RectInLCS.height - 38f) / 2f, 38f, 38f), UIRender.GetStyle("help_icon"));

                // Left inset 48 clears the icon at x 10, 38 wide; right inset 260 clears the
                // 236-wide button and its 16 margin.
                m_Text = UIText.Create(m_BottomRegion, "info", new RectOffset(48, 260, 0, 0).Remove(m_BottomRegion.RectInLCS), string.Empty, UIRender.GetStyle("collection_collecting_text"));
            }

            m_Text.Text = currentStateView.Description.Invoke();
        }
    }
    private void SettingStateViews()
    {
        // Runs once; later rebuilds reuse the same entries.
        if (m_StateViews != null)
        {
            return;
        }

        m_StateViews = new Dictionary<CollectionState, StateView>
        {
            {
                CollectionState.Collecting,
                new StateView
                {
                    ButtonStyle = UIContentButton.ButtonType.DisabledRadial.ToStyle(),
                    ButtonText  = () => Language.Get("COLLECTION_BUTTON_COLLECT").ToUpperInvariant(),
                    Description = () => Language.Get("COLLECTION_COLLECTING_INFO").ToUpperInvariant(),
                    Action      = null,
                    Condition   = false
                }
            },
            {
                CollectionState.Collected,
                new StateView
                {
                    ButtonStyle = UIContentButton.ButtonType.PositiveRadial.ToStyle(),
                    ButtonText  = () => Language.Get("COLLECTION_BUTTON_COLLECT").ToUpperInvariant(),
                    Description = () => Language.Get("COLLECTION_COLLECTED_INFO").ToUpperInvariant(),
                    Action      = () =>
                    {
                        // Disabled until the request resolves, so it can't be sent twice.
                        if (m_Button.IsNotNULL())
                        {
                            m_Button.Condition = false;
                        }

                        // The callback passed here handles failure: it logs and enables the button
                        // again.
                        CollectionManager.Instance.CreateCollection(() =>
                        {
                            // Ignores the callback if the dialog has already been removed.
                            if (this.IsNULL())
                            {
                                return;
                            }

                            Print.LogError("Failed to create collection");

                            if (m_Button.IsNotNULL())
                            {
                                m_Button.Condition = true;
                            }
                        });
                    },
                    Condition = true,
                }
            },
            {
                CollectionState.Building,
                new StateView
                {
                    ButtonStyle = UIContentButton.ButtonType.AttentionRadial.ToStyle(),
                    ButtonText  = () => Language.Format("COLLECTION_BUTTON_BOOSTER", m_Collection.SkipCost.ToDisplayCurrencyString()).ToUpperInvariant(),
                    Description = () => Language.Format("COLLECTION_BUILDING_INFO", m_Collection.SkipCost.ToDisplayCurrencyString()).ToUpperInvariant(),
                    Action      = () =>
                    {
                        if (m_Button.IsNotNULL())
                        {
                            m_Button.Condition = false;
                        }

                        // On failure, a true _OpenStore closes the dialog through m_Close before
                        // the button is enabled again.
                        CollectionManager.Instance.BuildCollection(_OpenStore =>
                        {
                            if (this.IsNULL())
                            {
                                return;
                            }

                            Print.LogError("Failed to build collection");

                            if (_OpenStore && m_Close != null)
                            {
                                m_Close.Invoke();
                            }

                            if (m_Button.IsNotNULL())
                            {
                                m_Button.Condition = true;
                            }
                        });
                    },
                    Condition = true,
                }
            },
            {
                CollectionState.Built,
                new StateView
                {
                    ButtonStyle = UIContentButton.ButtonType.PositiveRadial.ToStyle(),
                    ButtonText  = () => Language.Get("DAILY_QUESTS_DIALOG_BUTTON_CLAIM_REWARD").ToUpperInvariant(),
                    Description = () => Language.Get("COLLECTION_BUILT_INFO").ToUpperInvariant(),
                    Action      = () =>
                    {
                        if (m_Button.IsNotNULL())
                        {
                            m_Button.Condition = false;
                        }

                        // The first callback handles success and moves the dialog to Claimed; the
                        // second handles failure by logging and enabling the button again.
                        CollectionManager.Instance.ClaimReward(() =>
                        {
                            if (this.IsNULL())
                            {
                                return;
                            }

                            ProcessEvent(DialogEvent.Claim);
                        }, () =>
                        {
                            if (this.IsNULL())
                            {
                                return;
                            }

                            Print.LogError("Failed to claim reward for collection");

                            if (m_Button.IsNotNULL())
                            {
                                m_Button.Condition = true;
                            }
                        });
                    },
                    Condition = true,
                }
            }
        };
    }
    /// <summary>
    /// Marked as used although nothing in this class calls it; it sends Claim into the same state
    /// table.
    /// </summary>
    [UsedImplicitly]
    private void OnRewardClaimedSuccess()
    {
        ProcessEvent(DialogEvent.Claim);
    }
    private void UpdateBottomRegion(CollectionState _State, bool _Instant = false)
    {
        if (m_FadeBottomRegionAnimation != null)
        {
            // Stops a fade still running, so two fades don't change the same alpha at once.
            StopCoroutine(m_FadeBottomRegionAnimation);
        }

        if (_Instant)
        {
            UpdateStateView(_State);
        }
        else
        {
            // The handle is stored so a later call can stop this fade; FadeBottomRegionAnimation
            // clears it when it finishes.
            StartCoroutine(m_FadeBottomRegionAnimation = FadeBottomRegionAnimation(_State, 0.5f, 0.5f, 0.5f));
        }
    }
    private void OnTopCardUpdate()
    {
        UpdateTopCards(m_CollectionInfo.Type, m_CollectionInfo.Value);
    }
    private void OnCollectionUpdate(Collection _Collection, bool _StateUpdated)
    {
        // Collection and info are refreshed before dispatch because every handler reads them.
        m_Collection = _Collection;

        m_CollectionInfo = CollectionManager.Instance.GetCollectionInfo(m_Collection.TypeID);

        // A state outside these five sends no event.
        switch (m_Collection.State)
        {
            case CollectionState.Collecting : ProcessEvent(DialogEvent.StartCollecting); break;
            case CollectionState.Collected  : ProcessEvent(DialogEvent.Collected);       break;
            case CollectionState.Building   : ProcessEvent(DialogEvent.StartBuilding);   break;
            case CollectionState.Built      : ProcessEvent(DialogEvent.EndBuilding);     break;
            case CollectionState.Claimed    : ProcessEvent(DialogEvent.Claim);           break;
        }
    }
    private void UpdateTopCards(CollectionType _Type, CardValue _Value)
    {
        foreach (UICollectionTopCard card in m_TopCards)
        {
            // Same rule as CreateTopCards; only the state changes, the next-card marking stays as
            // created.
            int cmprResult = card.Value.CompareTo(_Value);

            UICollectionTopCard.TopCardState state = (cmprResult > 0 ? UICollectionTopCard.TopCardState.Inactive :
                                                     (cmprResult < 0 ? UICollectionTopCard.TopCardState.Collected : UICollectionTopCard.TopCardState.Active));

            card.SetState(_Type, state);
        }
    }
    private UICollectionTopCard GetTopCard(CardValue _Value)
    {
        foreach (UICollectionTopCard card in m_TopCards)
        {
            if (card.Value == _Value)
            {
                return card;
            }
        }

        // A value with no top card, such as One, falls back to the first card (Two).
        return m_TopCards[0];
    }
    private void CreateCompletedView(CollectionType _Completed)
    {
        UINode  root = UINode.Create(m_FlagAnimator, "root", new RectOffset(90, 90, 0, 0).Remove(m_FlagAnimator.RectInLCS));

        UISize  cardSize = new UISize(240, 240);

        // Spreads three 240-wide decks evenly across the root width.
        float   cardSpacing = (root.Rect.width - cardSize.width * 3) / 2;

        Rect    cardRect = new Rect(root.RectInLCS.x, root.RectInLCS.y + (root.RectInLCS.height - cardSize.height) / 2, cardSize.width, cardSize.height);

        foreach (CollectionType type in new[] {CollectionType.BRONZE,CollectionType.SILVER,CollectionType.GOLD})
        {
            // The completed type gets its own ID, and the last argument is true for types ranked
            // below it.
            UICollectionDeck.Create(root, _Completed == type ? "completed_root_active" : "completed_root", cardRect, type, CardValue.Ace, _Completed > type);

            cardRect.x += cardSize.width + cardSpacing;
        }

        // Created hidden.
        root.gameObject.SetActive(false);
    }
    #endregion
    #region Actions
    private void ProcessEvent(DialogEvent _Event)
    {
        // Enum values are used directly as table indexes; a null cell is logged and the state
        // stays unchanged.
        if (m_StateEventProcessor[(int)m_DialogState, (int)_Event] != null)
        {
            m_StateEventProcessor[(int)m_DialogState, (int)_Event]();
        }
        else
        {
            Print.LogError("Invalid event: " + _Event + " for state: " + m_DialogState);
        }
    }
    private void CreateCollecting()
    {
        // Each Create* handler sets the state and then rebuilds the whole view from scratch, with
        // no transition animation.
        m_DialogState = DialogState.Collecting;

        CreateView();

        m_CardsView.gameObject.SetActive(true);
    }
    private void CreateCollected()
    {
        m_DialogState = DialogState.Collected;

        CreateView();

        m_CardsView.gameObject.SetActive(true);
    }
    private void CreateBuilding()
    {
        m_DialogState = DialogState.Building;

        CreateView();

        ToggleTimer(true);

        // The building view opens on the looping building clip rather than the start-building
        // transition.
        m_FlagAnimator.PlayQueued(FlagBuilding);
    }
    private void CreateBuilt()
    {
        m_DialogState = DialogState.Built;

        CreateView();

        UIAnimationClip builtState = FlagBuilt;

        if (builtState != null)
        {
            // Sampling at the clip's end shows the built pose at once, without playing the
            // transition.
            m_FlagAnimator.Sample(builtState, builtState.Lenght);
        }
    }
    private void CreateCompleted()
    {
        m_DialogState = DialogState.Claimed;

        CreateView();

        CreateCompletedView(m_CollectionInfo.Type);

        UIAnimationClip topCardsAnim = TopCardsCompleteEnd;

        // The top cards and flag are set to their final completed frames, with no animation.
        m_TopCardAnimator.Sample(topCardsAnim, topCardsAnim.Lenght);

        UIAnimationClip completeState = CompleteStateEnd;

        m_FlagAnimator.Sample(completeState, completeState.Lenght);
    }
    private void OnCollected()
    {
        // Collected is shown by a full rebuild, after which the flag is given the new collection.
        CreateCollected();

        OnFlagStateUpdate(m_Collection);
    }
    private void StartBuild()
    {
        m_DialogState = DialogState.Building;

        UpdateBottomRegion(CollectionState.Building);

        ToggleTimer(true);

        // Copied to a local so the callback uses the collection current at this moment, even if
        // m_Collection is replaced before the clip ends.
        Collection flagCollection = m_Collection;

        // The start-building clip is queued before the building clip, so the transition plays
        // before it.
        m_FlagAnimator.PlayQueued(FlagStartBuilding, () => OnFlagStateUpdate(flagCollection));
        m_FlagAnimator.PlayQueued(FlagBuilding);

        m_CardAnimator.Play(CardsStartBuilding);
    }
    private void OnBuilt()
    {
        m_DialogState = DialogState.Built;

        UpdateBottomRegion(CollectionState.Built);

        m_FlagAnimator.PlayQueued(FlagBuilt);

        // The timer hides after a one-second wait and a 0.5-second fade.
        StartCoroutine(FadeTimer(0.5f));
    }
    private void StartCollecting()
    {
        m_DialogState = DialogState.Collecting;

        UpdateBottomRegion(CollectionState.Collecting);

        m_FlagAnimator.PlayQueued(FlagStartCollecting, () =>
        {
            m_FlagAnimator.Alpha = 1;

            OnFlagUpdate();

            // A value of Two means a new run, so the top cards play the start-new clip; otherwise
            // they play the move clip. OnTopCardUpdate then applies the new card states.
            m_TopCardAnimator.PlayQueued(m_CollectionInfo.Value == CardValue.Two ? TopCardsStartNew : TopCardsNext, null, OnTopCardUpdate);

            // The cards clip ends by rebuilding the cards view for the new collection.
            m_CardAnimator.Play(CardsStartCollecting, OnCardsUpdate);
        });
    }
    private void OnClaim()
    {
        m_DialogState = DialogState.Claimed;

        UpdateBottomRegion(CollectionState.Claimed);

        // Copied before the clips are queued, so the callbacks use the values from the moment of
        // claiming.
        CardValue       currentCard = m_CollectionInfo.Value;
        CollectionType  type = m_CollectionInfo.Type;

        // The flag flies toward the claimed card's top card. After an Ace, the flag is hidden and
        // the top cards play their disappear clip, the gold variant for GOLD.
        m_FlagAnimator.PlayQueued(FlagClaimed, () => SetFlagTarget(currentCard), () =>
        {
            if (currentCard == CardValue.Ace)
            {
                m_Flag.gameObject.SetActive(false);

                m_TopCardAnimator.Play(type == CollectionType.GOLD ? TopCardsCompleteEnd : TopCardsComplete);
            }
        });

        // Only an Ace completes the collection: the pulse clip is queued, or the end clip for
        // GOLD, and then the three-deck completed view is built.
        if (currentCard == CardValue.Ace)
        {
            CollectionType completedType = m_CollectionInfo.Type;

            m_FlagAnimator.PlayQueued(type == CollectionType.GOLD ? CompleteStateEnd : m_CompleteState, () =>
            {
                CreateCompletedView(completedType);
            });
        }
    }
    private void ToggleTimer(bool _Value)
    {
        // SetActive is called only when the requested value differs from the current one.
        if (m_TimerRoot.gameObject.activeSelf ^ _Value)
        {
            m_TimerRoot.gameObject.SetActive(_Value);
        }
    }
    private void LogCollectionState()
    {
        // Reports the remaining build time in milliseconds together with the collection type ID
        // and reward.
        StatisticManager.LogCollectionState(Account.instance.Info, GetTimerTimeSpan().TotalMilliseconds, m_Collection.TypeID, m_CollectionInfo.Reward);
    }
    #endregion
    #region Overrides
    public override bool IsNeedToBeNULL()
    {
        // After DoDisable this returns true, so a disabled dialog counts as removed.
        return base.IsNeedToBeNULL() || m_IsDestroyed;
    }
    protected override void DoDestroy()
    {
        base.DoDestroy();

        // Unsubscribes so the manager stops calling into a destroyed dialog.
        CollectionManager.Instance.OnUpdateCollection -= OnCollectionUpdate;
    }
    protected override void DoDisable()
    {
        base.DoDisable();

        // Coroutines are stopped before the node is removed, so no fade runs on removed nodes.
        StopAllCoroutines();

        Remove(0);

        m_IsDestroyed = true;
    }
    #endregion
}
