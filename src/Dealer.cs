/*
 * Drives a dealer character's Animator and full-body IK, turning animation event hooks into
 * one-shot callback lists that run later from a shared deferred queue. Start wires the
 * DealerAnimationEvents hooks and the IK setup, and must run before anything else here, because
 * most methods use the animator, events or setup it resolves. Each hook calls InvokeDeffered,
 * which queues a closure in m_LateUpdateDeferred; CheckEvents drains that queue from both Update
 * and the interaction system's update, then runs callbacks for animator states that have been
 * entered. LateUpdate solves IK and then snaps held cards to their follow transforms, while
 * coroutines move the current IK modifier along curves.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections;
using RootMotion.FinalIK;
using ChipsSystem;

public class Dealer : MonoBehaviour
{
    #region Fields and Properties

    public const int DEALER_TRAY_INDEX = 3;
    public const int DEALER_TRAY_INDEX_WIN = 1;
    
    [SerializeField]
    protected SkinnedMeshRenderer m_DiscardCardsMesh;
    
    [SerializeField]
    protected SkinnedMeshRenderer[] m_CardMeshes;
    
    /// <summary>
    /// Sized from m_CardMeshes in Start, so slot i always pairs with mesh i; a null slot means that
    /// mesh is hidden by Substitute.
    /// </summary>
    protected Card[] m_Cards;
    /// <summary>
    /// When set, LateUpdate copies each value's pose onto its key card after the IK solve; null
    /// keys are skipped.
    /// </summary>
    protected Dictionary<Card, Transform> m_CardsFollowMap;
    
    [SerializeField]
    protected Transform m_DropChipsPrefab;
    
    [SerializeField]
    private Transform m_ChipsNode;
    
    [SerializeField]
    public Transform m_StoreCardsTopNode;
    
    [SerializeField]
    protected Transform m_LHandAnimRoot;
    [SerializeField]
    protected Transform m_RHandAnimRoot;

    [SerializeField]
    protected List<Transform> m_RHandChipsBones = new List<Transform>();
    [SerializeField]
    protected List<Transform> m_LHandChipsBones = new List<Transform>();

    /// <summary>
    /// These callback lists are one-shot: InvokeDeffered copies and empties a list when its queued
    /// closure runs, so listeners must register again for each animation event.
    /// </summary>
    protected List<Action> m_ShuffleCardsDeckEnableCallbacks = new List<Action>();
    protected List<Action> m_ShuffleCardsDeckDisableCallbacks = new List<Action>();
    protected List<Action> m_InsertYellowCardCallbacks = new List<Action>();

    protected List<Action> m_DiscardCardsTakedCallbacks = new List<Action>();
    protected List<Action> m_ShooseCardsTakedCallbacks = new List<Action>();
    protected List<Action> m_ShooseCardsStagedCallbacks = new List<Action>();
    /// <summary>
    /// Filled once by InitResetCardNodes with the animator's direct children whose names start with
    /// "Pl", keyed by name.
    /// </summary>
    protected Dictionary<string, Transform> m_ResetCardNodes = new Dictionary<string, Transform>();

    protected Transform m_DropChipsClone;
    protected List<Action> m_YellowCardTakeCallaback = new List<Action>();
    protected List<Action> m_YellowCardStagedCallback = new List<Action>();
    protected List<Action> m_BeginShuffleManyCards = new List<Action>();

    protected List<Action> m_Card1TakeCallbacks = new List<Action>();
    protected List<Action> m_Card1StagedCallbacks = new List<Action>();
    
    protected List<Action> m_Card2TakeCallbacks = new List<Action>();
    protected List<Action> m_Card2StagedCallbacks = new List<Action>();

    /// <summary>
    /// Shared queue drained by CheckEvents. Reset and ClearCallbacks do not empty it, so closures
    /// already queued still run, but they find their lists already cleared.
    /// </summary>
    protected List<Action> m_LateUpdateDeferred = new List<Action>();
    protected List<Action> m_SoundCallbacks = new List<Action>();
    
    protected List<Action<bool>> m_Chips1TakeCallbacks = new List<Action<bool>>();
    protected List<Action<bool>> m_Chips1StagedCallbacks = new List<Action<bool>>();
    
    /// <summary>
    /// Callbacks moved here by StateEnterEvent when a matching state is entered;
    /// HandleStateEnterQueue runs and empties it.
    /// </summary>
    protected List<Action> m_EnteredStates = new List<Action>();

    private ChipsCountInfo m_ChipsCount = new ChipsCountInfo();

    /// <summary>
    /// State name to callbacks waiting for that state; each entry is removed as soon as its state
    /// is entered, so it fires once.
    /// </summary>
    protected Dictionary<string, List<Action>> m_StateEnterCallbacks = new Dictionary<string, List<Action>>();

    protected DealerAnimationEvents m_Events;

    /// <summary>
    /// Every trigger name set through Trigger, so ResetTriggers can reset exactly those on the
    /// animator.
    /// </summary>
    protected HashSet<string> m_UsedTriggers = new HashSet<string>();
    
    protected Animator m_DealerAnimator;
    protected IKAnimatorSetup m_Setup;
    
    private Card.CardSprite m_CardBackSprite = null;
    private FullBodyBipedIK m_BipedIK = null;

    /// <summary>
    /// Starts null, but ResetTriggers sets it to string.Empty; only Trigger with _CheckLast reads
    /// it.
    /// </summary>
    protected string m_LastTrigger = null;

    /// <summary>
    /// Created lazily and shared by both MoveCurrentModifierTo overloads; the move coroutine drives
    /// its transform, and the current modifier is bound to it when the move starts.
    /// </summary>
    private GameObject m_ModifierBindObject;

    /// <summary>
    /// Raised in LateUpdate after the biped IK solve and before cards are snapped to their follow
    /// transforms.
    /// </summary>
    public event Action OnAfterIkUpdate;

    /// <summary>
    /// Returns the instantiated clone, not the serialized prefab; null when no prefab is assigned.
    /// </summary>
    public Transform DropChipsPrefab
    {
        get { return m_DropChipsClone; }
    }

    public Transform ChipsPos
    {
        get { return m_ChipsNode; }
    }

    public ChipsCountInfo ChipsCount
    {
        get { return m_ChipsCount; }
    }

    public Transform LeftHandChipsPoint
    {
        get
        {
            return m_LHandAnimRoot;
        }
    }

    public Transform RightHandChipsPoint
    {
        get
        {
            return m_RHandAnimRoot;
        }
    }

    #endregion

    #region Main Functions

    /// <summary>
    /// Order matters: the animator must be found before InitResetCardNodes reads its children, and
    /// m_Setup.Init runs before IKUpdate is subscribed to its interaction system.
    /// </summary>
    protected virtual void Start()
    {
        m_BipedIK = GetComponentInChildren<FullBodyBipedIK>();

        if (m_DropChipsPrefab != null)
        {
            // The clone belongs to this dealer and is destroyed in OnDestroy.
            m_DropChipsClone = Instantiate<Transform>(m_DropChipsPrefab);
        }

        m_Events = GetComponentInChildren<DealerAnimationEvents>();

        // A missing DealerAnimationEvents child makes these assignments throw, which stops the
        // rest of Start.
        m_Events.OnCard1Staged  = OnCard1Staged;
        m_Events.OnCard2Staged  = OnCard2Staged;
        m_Events.OnTakeCard1    = OnTakeCard1;
        m_Events.OnTakeCard2    = OnTakeCard2;
        m_Events.OnTakeCard     = OnTakeCard;
        m_Events.OnPlaceCard    = OnPlaceCard;

        m_Events.OnChipsStaged1 = OnChipsStaged1;
        m_Events.OnChipsTaked1  = OnChipsTaked1;

        m_Events.OnYellowCardTaked  = OnTakeYellowCard;
        m_Events.OnYellowCardStaged = OnStagedYellowCard;

        m_Events.OnDiscardDeckCardsTaked = OnDiscardDeckCardsTaked;
        m_Events.OnShooseCardsTaked      = OnShooseCardsTaked;
        m_Events.OnShooseCardsStaged     = OnShooseCardsStaged;
        m_Events.OnBeginShuffleManyCards = OnBeginShuffleManyCards;

        m_Events.OnSound = OnSound;

        m_Events.OnShuffleCardsDeckDisableCallbacks = OnShuffleCardsDeckDisabled;
        m_Events.OnShuffleCardsDeckEnabledCallbacks = OnShuffleCardsDeckEnabled;
        m_Events.OnInstartYellowCardCallbacks       = OnInsertYellowCard;

        m_Events.OnDiscardCardsVisible      = OnSetDiscardCardsVisible;
        m_Events.OnTapShuffleMachine        = OnTapShuffleMachineCallback;

        m_DealerAnimator = GetComponentInChildren<Animator>();

        m_Setup = GetComponentInChildren<IKAnimatorSetup>();
        m_Setup.Init();
        // Subscribing here lets CheckEvents also run during the interaction system's update, so
        // deferred callbacks can fire there before the next Update.
        m_Setup.InteractionSystem.OnUpdate += IKUpdate;

        m_Cards = new Card[m_CardMeshes.Length];

        InitResetCardNodes();
    }
    
    protected virtual void IKUpdate()
    {
        CheckEvents();

    }
    
    
    protected virtual void OnDestroy()
    {
        // DestroyImmediate removes the clone at once rather than at the end of the frame.
        if (m_DropChipsClone != null)
        {
            DestroyImmediate(m_DropChipsClone.gameObject);
        }

        // m_Events is null when Start never reached its lookup; there is then nothing to unhook.
        if (m_Events == null)
            return;

        // The hooks are nulled so the events component no longer calls into this destroyed dealer.
        m_Events.OnCard1Staged = null;
        m_Events.OnCard2Staged = null;

        m_Events.OnTakeCard1 = null;
        m_Events.OnTakeCard2 = null;

        m_Events.OnTakeCard = null;
        m_Events.OnPlaceCard = null;

        m_Events.OnSound = null;

        m_Events.OnChipsStaged1 = null;
        m_Events.OnChipsTaked1 = null;

        m_Events.OnYellowCardStaged = null;
        m_Events.OnYellowCardTaked = null;

        m_Events.OnDiscardDeckCardsTaked = null;
        m_Events.OnShooseCardsTaked = null;
        m_Events.OnShooseCardsStaged = null;
        m_Events.OnBeginShuffleManyCards = null;

        m_Events.OnDiscardCardsVisible = null;
        m_Events.OnTapShuffleMachine = null;
        m_Events.OnShuffleCardsDeckDisableCallbacks = null;
        m_Events.OnShuffleCardsDeckEnabledCallbacks = null;
        m_Events.OnInstartYellowCardCallbacks = null;
    }

    protected virtual void Update()
    {
        CheckEvents();
    }

    /// <summary>
    /// IK is updated and solved first, so the listeners and the card snapping below both see the
    /// final hand pose for this frame.
    /// </summary>
    protected virtual void LateUpdate()
    {
        m_Setup.UpdateIK();
        m_BipedIK.Solve();

        if (OnAfterIkUpdate != null)
        {
            OnAfterIkUpdate();
        }

        if (m_CardsFollowMap != null)
        {
            foreach (var pair in m_CardsFollowMap)
            {
                if (pair.Key == null)
                    continue;

                pair.Key.transform.position = pair.Value.transform.position;
                pair.Key.transform.rotation = pair.Value.transform.rotation;
                // The extra 90 degrees about the local X axis turns the card plane to match the
                // follow transform. A card with null Info is turned a further 180 degrees, so it
                // is flipped over.
                pair.Key.transform.rotation *= Quaternion.AngleAxis(90f, Vector3.right);

                if (pair.Key.Info == null)
                {
                    pair.Key.transform.rotation *= Quaternion.AngleAxis(180f, Vector3.right);
                }
            }
        }
    }

    #endregion

    #region Animator Methods

    public Transform GetModifier(IKAnimatorSetup.IModifierDescriptor _Desc)
    {
        return m_Setup.GetModifier(_Desc);
    }

    public Transform GetModifierForCurrentState(IKAnimatorSetup.IModifierDescriptor _Desc)
    {
        return m_Setup.GetModifierForCurrentState(_Desc);
    }

    public Transform Modifier()
    {
        return m_Setup.LastModifier;
    }

    public void Unfreeze()
    {
        m_DealerAnimator.speed = 1;
    }

    public void Freeze()
    {
        // A near-zero speed still advances the animator, only very slowly: at 0.0001 a one-second
        // clip would take 10000 seconds. Stop uses exactly zero.
        m_DealerAnimator.speed = 0.0001f;
    }

    public void Stop()
    {
        m_DealerAnimator.speed = 0f;
    }

    /// <summary>
    /// m_SoundCallbacks and m_LateUpdateDeferred are not cleared here.
    /// </summary>
    protected virtual void ClearCallbacks()
    {
        m_StateEnterCallbacks.Clear();
        m_EnteredStates.Clear();
        m_Card1StagedCallbacks.Clear();
        m_Card2StagedCallbacks.Clear();
        m_Card1TakeCallbacks.Clear();
        m_Card2TakeCallbacks.Clear();
        m_Chips1StagedCallbacks.Clear();
        m_Chips1TakeCallbacks.Clear();
        m_EnteredStates.Clear();
        m_YellowCardStagedCallback.Clear();
        m_YellowCardTakeCallaback.Clear();
        m_DiscardCardsTakedCallbacks.Clear();
        m_ShooseCardsStagedCallbacks.Clear();
        m_ShooseCardsTakedCallbacks.Clear();
        m_BeginShuffleManyCards.Clear();
        m_ShuffleCardsDeckDisableCallbacks.Clear();
        m_ShuffleCardsDeckEnableCallbacks.Clear();
        m_InsertYellowCardCallbacks.Clear();
    }

    /// <summary>
    /// Unfreeze comes first so the idle pose plays at normal speed. Stopping coroutines ends any
    /// modifier move without calling its _OnFinish. Triggers are reset so a pending trigger cannot
    /// move the animator out of StartPoseIdle.
    /// </summary>
    public virtual void Reset()
    {
        Unfreeze();

        StopAllCoroutines();

        ResetTriggers();

        SetDiscardCardsVisible(false);
        
        m_DealerAnimator.Play("StartPoseIdle", 0, 0f);

        ClearCallbacks();
        ResetCardMeshes();
    }

    /// <summary>
    /// Each slot is nulled and then passed to Substitute, which hides its mesh renderer, so every
    /// held card mesh ends up disabled.
    /// </summary>
    protected void ResetCardMeshes()
    {
        for (int i = 0, ni = m_CardMeshes.Length; i < ni; ++i)
        {
            m_Cards[i] = null;
            Substitute(m_Cards[i], m_CardMeshes[i]);
        }
    }
    
    #endregion

    #region Animator Helpers

    /// <summary>
    /// Chip i is parented to bone i in the chosen hand. If there are more chips than bones, nothing
    /// is linked and a warning is logged; fewer chips than bones is allowed, and an empty list
    /// links nothing.
    /// </summary>
    public void LinkChips(List<ChipsSystem.Chip> _Chips, bool _RightHand)
    {
        List<Transform> _Bones = _RightHand ? m_RHandChipsBones : m_LHandChipsBones;

        if (_Bones == null || _Chips == null || _Chips.Count > _Bones.Count)
        {
            Print.LogWarning("[Dealer] Link chips to dealer hand failed.");
            return;
        }

        for (int i = 0; i < _Chips.Count; i++)
        {
            _Chips[i].Parent = _Bones[i];
        }
    }

    /// <summary>
    /// Returns null past the end of the list; a negative index is not checked and throws.
    /// </summary>
    public Transform GetHandChipBone(int _Index, bool _RightHand)
    {
        List<Transform> _Bones = _RightHand ? m_RHandChipsBones : m_LHandChipsBones;

        if (_Bones == null || _Index >= _Bones.Count)
        {
            return null;
        }

        return _Bones[_Index];
    }

    /// <summary>
    /// When there is no active modifier or no target for the current state, _OnFinish runs at once,
    /// synchronously. The duration is the arc length from a ConstantVelocitySpline3 built over the
    /// spline with 10, divided by _Speed: a length of 0.5 at speed 0.25 gives 2 seconds.
    /// </summary>
    public void MoveCurrentModifierTo(IKAnimatorSetup.IModifierDescriptor _To, Vector3 _Offset, Func<Vector3, Vector3, ISpline3> _GetSpline, Func<Quaternion, Quaternion, Func<float, Quaternion>> _FuncRotation, float _Speed, EaseFunction _EaseFunction, Action<float> _OnUpdate, Action _OnFinish)
    {
        Transform _Target = m_Setup.GetModifierForCurrentState(_To);

        if (m_Setup.Modifier == null || _Target == null)
        {
            if (_OnFinish != null)
            {
                _OnFinish();
            }
            return;
        }
        
        if (m_ModifierBindObject == null)
        {
            m_ModifierBindObject = new GameObject();
        }

        // The current modifier is applied before its pose is read, so the spline starts from its
        // up-to-date position and rotation.
        m_Setup.Modifier.Apply();
        
        Vector3 _From = m_Setup.Modifier.transform.position;
        Vector3 _NewTo = _Target.position + _Offset;

        Quaternion _FromRot = m_Setup.Modifier.transform.rotation;
        Quaternion _ToRot = _Target.rotation;
        
        ISpline3 _Spline = _GetSpline(_From, _NewTo);

        Func<float, Quaternion> _RotationFunc = _FuncRotation(_FromRot, _ToRot);

        StartCoroutine(UpdateMovingModifier(m_ModifierBindObject.transform, _Spline,
            (_P) => _RotationFunc(_P),
            new ConstantVelocitySpline3(_Spline, 10).Length / _Speed, _EaseFunction,
            _OnUpdate,
            () =>
            {
                // Runs as the coroutine's start callback, so the modifier follows the bind object
                // for the whole move.
                m_Setup.BindCurrentModifierWithObject(m_ModifierBindObject);
            }, 
            _OnFinish));
        
    }

    /// <summary>
    /// Uses straight-line distance for timing, and the modifier is not applied before its pose is
    /// read. From (0,0,0) to (0.3,0.4,0) is 0.5 units, so at speed 1 the move lasts 0.5 seconds.
    /// </summary>
    public void MoveCurrentModifierTo(IKAnimatorSetup.IModifierDescriptor _To, Vector3 _Offset, Func<Vector3, Vector3, float, Vector3> _Func, Func<Quaternion, Quaternion, float, Quaternion> _FuncRotation, float _Speed, Action _OnFinish)
    {
        Transform _Target = m_Setup.GetModifierForCurrentState(_To);

        if (m_Setup.Modifier == null || _Target == null)
        {
            if (_OnFinish != null)
            {
                _OnFinish();
            }
            return;
        }
        
        if (m_ModifierBindObject == null)
        {
            m_ModifierBindObject = new GameObject();
        }

        Vector3 _From = m_Setup.Modifier.transform.position;
        Vector3 _NewTo = _Target.position + _Offset;

        Quaternion _FromRot = m_Setup.Modifier.transform.rotation;
        Quaternion _ToRot = _Target.rotation;

        float _Duration = Vector3.Magnitude(_From - _NewTo) / _Speed;
        
        StartCoroutine(UpdateMovingModifier(m_ModifierBindObject.transform, _From, _NewTo, _FromRot, _ToRot, _Func, _FuncRotation, _Duration,
            () =>
            {
                m_Setup.BindCurrentModifierWithObject(m_ModifierBindObject);
            },
            _OnFinish));
    }

    #endregion

    #region Main Methods

    /// <summary>
    /// Checks only animator layer 0.
    /// </summary>
    protected virtual bool InState(string _Target)
    {
        return m_DealerAnimator.GetCurrentAnimatorStateInfo(0).IsName(_Target);
    }

    /// <summary>
    /// The queue is copied and cleared before running, so actions queued while it runs wait for the
    /// next call instead of extending this pass; state-enter callbacks then run after the deferred
    /// ones.
    /// </summary>
    protected virtual void CheckEvents()
    {
        if (m_LateUpdateDeferred.Count > 0)
        {
            List<Action> actions = new List<Action>(m_LateUpdateDeferred);
            m_LateUpdateDeferred.Clear();
            foreach (var action in actions)
            {
                action();
            }
            actions.Clear();
        }

        HandleStateEnterQueue();
    }

    /// <summary>
    /// With a card, the mesh takes the card's materials and is shown while the card object is
    /// deactivated, so the mesh stands in for it. With a null card, the mesh is hidden. A null mesh
    /// does nothing.
    /// </summary>
    protected virtual void Substitute(Card _C, SkinnedMeshRenderer _Mr)
    {
        if (_Mr == null)
            return;

        if (_C != null)
        {
            _Mr.enabled = true;
            _C.Static = false;
            _C.CopyMaterials(_Mr);
            _C.gameObject.SetActive(false);
        }
        else
        {
            _Mr.enabled = false;
        }
    }

    /// <summary>
    /// Position and rotation both use the eased phase, but _OnUpdate receives the raw phase.
    /// </summary>
    IEnumerator UpdateMovingModifier(Transform _Object, ISpline3 _Spline, Func<float, Quaternion> _FuncRotation, float _Duration, EaseFunction _EaseFunction, Action<float> _OnUpdate, Action _OnStart, Action _OnFinish)
    {
        yield return Coroutines.Update(_OnStart, (_Phase) =>
        {
            float _P = _EaseFunction.Get(_Phase);

            _Object.position = _Spline.Get(_P);
            _Object.rotation = _FuncRotation(_P);

            if (_OnUpdate != null)
            {
                _OnUpdate(_Phase);
            }
        }, _OnFinish, _Duration, -1f);
    }

    /// <summary>
    /// No easing here: the raw phase goes straight to the caller's interpolation functions.
    /// </summary>
    IEnumerator UpdateMovingModifier(Transform _Object, Vector3 _From, Vector3 _To, Quaternion _FromRotation, Quaternion _ToRotation, Func<Vector3, Vector3, float, Vector3> _Func, Func<Quaternion, Quaternion, float, Quaternion> _FuncRotation, float _Duration, Action _OnStart, Action _OnFinish)
    {
        yield return Coroutines.Update(_OnStart,
            (phase) =>
            {
                _Object.position = _Func(_From, _To, phase);
                _Object.rotation = _FuncRotation(_FromRotation, _ToRotation, phase);
            }, _OnFinish, _Duration, -1f);
    }

    /// <summary>
    /// Creates a red back sprite on first use. Only material slot 0 is replaced, and the mesh needs
    /// at least three shared materials or the index reads throw. The array is assigned back because
    /// Unity's sharedMaterials getter returns a copy.
    /// </summary>
    private void SetDiscardCardsMaterials()
    {
        if (m_DiscardCardsMesh == null)
        {
            return;
        }

        if (m_CardBackSprite == null)
        {
            CreateDiscardCardBackSprite(CardSet.CardBackStyle.RED);
        }

        Material[] Materials = m_DiscardCardsMesh.sharedMaterials;        
        Materials[0] = m_CardBackSprite.SpriteMaterial;
        Materials[1] = Materials[1];
        Materials[2] = Materials[2];
        m_DiscardCardsMesh.sharedMaterials = Materials;
    }

    /// <summary>
    /// The sprite wraps the mesh's own shared slot-0 material, so the texture and rect written in
    /// the SetSprite callback reach every renderer that uses that material.
    /// </summary>
    private void CreateDiscardCardBackSprite(CardSet.CardBackStyle _Style)
    {
        if (m_DiscardCardsMesh == null)
        {
            return;
        }

        Material[] Materials = m_DiscardCardsMesh.sharedMaterials;        

        m_CardBackSprite = new Card.CardSprite();
        m_CardBackSprite.SpriteMaterial = Materials[0];        
        m_CardBackSprite.SetSprite(_Style.StyleName, () =>
            {            
                m_CardBackSprite.SpriteMaterial.SetVector("_MainTex_Mat", m_CardBackSprite.Rect.ToVector4());
                m_CardBackSprite.SpriteMaterial.SetTexture("_MainTex", m_CardBackSprite.Sprite.Atlas.Texture);
            });
    }

    /// <summary>
    /// The first call builds the sprite in the given style; later calls keep the same material and
    /// only switch the sprite.
    /// </summary>
    public void SetDiscardCardsBackStyle(CardSet.CardBackStyle _Style)
    {
        if (m_CardBackSprite == null)
        {
            CreateDiscardCardBackSprite(_Style);
        }
        else
        {
            m_CardBackSprite.SetSprite(_Style.StyleName, () =>
            {            
                m_CardBackSprite.SpriteMaterial.SetVector("_MainTex_Mat", m_CardBackSprite.Rect.ToVector4());
                m_CardBackSprite.SpriteMaterial.SetTexture("_MainTex", m_CardBackSprite.Sprite.Atlas.Texture);
            });
        }
    }

    /// <summary>
    /// Materials are refreshed on every call, whether the pile is being shown or hidden.
    /// </summary>
    protected void SetDiscardCardsVisible(bool _Visible)
    {
        if (m_DiscardCardsMesh != null)
        {
            SetDiscardCardsMaterials();            
            m_DiscardCardsMesh.gameObject.SetActive(_Visible);
        }
    }

    #endregion

    #region Main Event Callbacks

    /// <summary>
    /// Callbacks registered under a state name fire only once, the next time StateEnterEvent sees
    /// that state.
    /// </summary>
    protected virtual void AddStateEnterCallback(string _State, Action _Callback)
    {
        if (!m_StateEnterCallbacks.ContainsKey(_State))
        {
            m_StateEnterCallbacks[_State] = new List<Action>();
        }
        m_StateEnterCallbacks[_State].Add(_Callback);
    }

    /// <summary>
    /// Uses the first registered name that matches the state. Its callbacks are moved to
    /// m_EnteredStates and the key is removed, so they run on the next CheckEvents and not again.
    /// </summary>
    protected virtual void StateEnterEvent(AnimatorStateInfo _Info)
    {
        string _CurrentStateName = string.Empty;

        foreach (var _Callbacks in m_StateEnterCallbacks)
        {
            if (_Info.IsName(_Callbacks.Key))
            {
                _CurrentStateName = _Callbacks.Key;
                break;
            }
        }

        if(m_StateEnterCallbacks.ContainsKey(_CurrentStateName))
        {            
            m_EnteredStates.AddRange(m_StateEnterCallbacks[_CurrentStateName]);
            m_StateEnterCallbacks.Remove(_CurrentStateName);
        }
    }

    /// <summary>
    /// Copied and cleared first, so a callback that queues more entered-state work defers it to the
    /// next pass; null entries are skipped.
    /// </summary>
    protected virtual void HandleStateEnterQueue()
    {
        List<Action> _Callbacks = new List<Action>(m_EnteredStates);
        m_EnteredStates.Clear();

        foreach (var _C in _Callbacks)
        {
            if (_C != null)
            {
                _C();
            }
        }
    }

    /// <summary>
    /// Animation event hooks like this one only queue their list; listeners run on the next
    /// CheckEvents, not inside the animation event.
    /// </summary>
    protected virtual void OnCard1Staged()
    {
        InvokeDeffered(m_Card1StagedCallbacks);
    }

    protected virtual void OnCard2Staged()
    {
        InvokeDeffered(m_Card2StagedCallbacks);
    }

    protected virtual void OnTakeCard1()
    {
        InvokeDeffered(m_Card1TakeCallbacks);
    }

    protected virtual void OnTakeCard2()
    {
        InvokeDeffered(m_Card2TakeCallbacks);
    }

    /// <summary>
    /// Empty hook for subclasses; TakeCard and PlaceCard are the helpers meant for these indices.
    /// </summary>
    protected virtual void OnTakeCard(int _Index)
    {
    }

    protected virtual void OnPlaceCard(int _Index)
    {
    }

    /// <summary>
    /// An index past the end of m_Cards is ignored; a negative index throws. A null slot hides the
    /// mesh instead of showing it.
    /// </summary>
    protected void TakeCard(int _Index)
    {
        if (m_Cards.Length <= _Index)
        {
            return;
        }

        Card _Card = m_Cards[_Index];
        if (m_CardMeshes.Length > _Index)
        {
            Substitute(_Card, m_CardMeshes[_Index]);
        }
    }

    /// <summary>
    /// Calls Place on the card, then hides its mesh and empties the slot. The mesh index is not
    /// checked separately because m_Cards was sized from m_CardMeshes.
    /// </summary>
    protected void PlaceCard(int _Index)
    {
        if (m_Cards.Length <= _Index)
        {
            return;
        }

        Card _Card = m_Cards[_Index];
        if (_Card != null)
        {
            _Card.Place();
        }

        Substitute(null, m_CardMeshes[_Index]);

        m_Cards[_Index] = null;
    }

    private void OnSetDiscardCardsVisible(bool _Visible)
    {
        // Both closures go on the same queue, so visibility changes before the take or place hook
        // runs.
        m_LateUpdateDeferred.Add(() => { SetDiscardCardsVisible(_Visible); });
        // A new single-use list is made for each call, so the hook runs exactly once for that
        // event.
        InvokeDeffered(_Visible ? new List<Action>() { OnTakeDiscardCards } : new List<Action>() { OnPlaceDiscardCards });
    }

    private void OnTapShuffleMachineCallback()
    {
        InvokeDeffered(new List<Action>() { OnTapShuffleMachine });
    }

    protected virtual void OnTakeDiscardCards()
    {}
    protected virtual void OnPlaceDiscardCards()
    {}
    protected virtual void OnTapShuffleMachine()
    {}

    protected virtual void OnChipsTaked1(bool _RightHand)
    {
        InvokeDeffered(m_Chips1TakeCallbacks, _RightHand);
    }

    protected virtual void OnTakeYellowCard()
    {
        InvokeDeffered(m_YellowCardTakeCallaback);
    }

    protected virtual void OnStagedYellowCard()
    {
        InvokeDeffered(m_YellowCardStagedCallback);
    }

    protected virtual void OnDiscardDeckCardsTaked()
    {
        InvokeDeffered(m_DiscardCardsTakedCallbacks);
    }

    protected virtual void OnShuffleCardsDeckDisabled()
    {
        InvokeDeffered(m_ShuffleCardsDeckDisableCallbacks);
    }

    protected virtual void OnInsertYellowCard()
    {
        InvokeDeffered(m_InsertYellowCardCallbacks);
    }


    protected virtual void OnShuffleCardsDeckEnabled()
    {
        InvokeDeffered(m_ShuffleCardsDeckEnableCallbacks);
    }

    protected virtual void OnShooseCardsTaked()
    {
        InvokeDeffered(m_ShooseCardsTakedCallbacks);
    }

    protected virtual void OnBeginShuffleManyCards()
    {
        InvokeDeffered(m_BeginShuffleManyCards);
    }

    protected virtual void OnShooseCardsStaged()
    {
        InvokeDeffered(m_ShooseCardsStagedCallbacks);
    }

    protected virtual void OnChipsStaged1(bool _RightHand)
    {
        InvokeDeffered(m_Chips1StagedCallbacks, _RightHand);
    }

    /// <summary>
    /// m_SoundCallbacks is never cleared by ClearCallbacks; InvokeDeffered still empties it each
    /// time it runs.
    /// </summary>
    private void OnSound()
    {
        InvokeDeffered(m_SoundCallbacks);
    }

    #endregion

    #region Animator Control

    protected void SetBool(string _Key, bool _Value)
    {
        m_DealerAnimator.SetBool(_Key, _Value);
    }

    protected void SetFloat(string _Key, float _Value)
    {
        m_DealerAnimator.SetFloat(_Key, _Value);
    }

    protected void SetInteger(string _Key, int _Value)
    {
        m_DealerAnimator.SetInteger(_Key, _Value);
    }

    /// <summary>
    /// Calling Trigger("Deal", true) twice sets the second trigger only after another trigger,
    /// ResetTriggers or Reset has changed m_LastTrigger. Any other triggers set earlier are reset
    /// first, so at most one trigger set through this method is pending.
    /// </summary>
    protected void Trigger(string _Key, bool _CheckLast = false)
    {
        if (_CheckLast && m_LastTrigger == _Key)
            return;

        ResetTriggers();

        m_LastTrigger = _Key;
        if (!m_UsedTriggers.Contains(_Key))
        {
            m_UsedTriggers.Add(_Key);
        }
        m_DealerAnimator.SetTrigger(_Key);
    }

    /// <summary>
    /// Only triggers set through Trigger are reset; triggers set directly on the animator are left
    /// alone.
    /// </summary>
    protected void ResetTriggers()
    {
        foreach (var key in m_UsedTriggers)
        {
            m_DealerAnimator.ResetTrigger(key);    
        }
        m_UsedTriggers.Clear();
        m_LastTrigger = string.Empty;
    }

    #endregion

    #region Utility

    /// <summary>
    /// Only direct children are scanned. Two children with the same "Pl" name make Dictionary.Add
    /// throw.
    /// </summary>
    void InitResetCardNodes()
    {
        var _Animator = m_DealerAnimator.transform;
        for (int i = 0; i < _Animator.childCount; ++i)
        {
            var _Desc = _Animator.transform.GetChild(i);
            if (_Desc.name.StartsWith("Pl"))
            {
                m_ResetCardNodes.Add(_Desc.name, _Desc);
            }
        }
    }

    /// <summary>
    /// The list is copied when the closure runs, not when it is queued, so callbacks added before
    /// the drain are included, and a ClearCallbacks in between leaves nothing to run.
    /// </summary>
    protected void InvokeDeffered(List<Action> actions)
    {
        m_LateUpdateDeferred.Add(() =>
        {
            List<Action> _Actions = new List<Action>(actions);
            actions.Clear();
            foreach (var action in _Actions)
            {
                if (action != null)
                {
                    action();
                }
            }
        });
    }

    /// <summary>
    /// The bool is captured when the event is queued and passed to every callback when the queue
    /// drains.
    /// </summary>
    protected void InvokeDeffered(List<Action<bool>> actions, bool _Value)
    {
        m_LateUpdateDeferred.Add(() =>
        {
            List<Action<bool>> _Actions = new List<Action<bool>>(actions);
            actions.Clear();
            foreach (var action in _Actions)
            {
                if (action != null)
                {
                    action(_Value);
                }
            }
        });
    }

    /// <summary>
    /// Returns null when the events component is not a T.
    /// </summary>
    protected T GetEvents<T>() where T : DealerAnimationEvents
    {
        return m_Events as T;
    }

    /// <summary>
    /// Calls compile only where UNITY_EDITOR is defined, and the body is empty.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    protected void D(string _Msg)
    {
    }

    #endregion

    #region DealerTrayModifierDescriptor

    /// <summary>
    /// Describes a tray modifier by index: GetDescStringForModifier passes the mask and Index to
    /// Utility.StringFormat to build the name IKAnimatorSetup looks up.
    /// </summary>
    protected class DealerTrayModifierDescriptor : IKAnimatorSetup.IModifierDescriptor
    {
        public DealerTrayModifierDescriptor(int _Index)
        {
            Index = _Index;
        }

        #region Properties

        public int Index { get; private set; }

        #endregion

        #region AnimatorSetup.IModifierDescriptor [Implementation]

        public string GetDescStringForModifier(string _Mask)
        {
            return Utility.StringFormat(_Mask, Index);
        }

        #endregion
    }

    #endregion
}
