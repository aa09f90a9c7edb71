using UnityEngine;
using System;
using System.Collections;
using System.Linq;

/// <summary>
/// UI slots reel.
/// </summary>
[ExecuteInEditMode]
public class UISlotsReel : UINode
{
    /// <summary>
    /// Creates the specified instance.
    /// </summary>
    /// <returns>The instance.</returns>
    /// <param name="_Group">Group.</param>
    /// <param name="_ID">Identifier.</param>
    /// <param name="_Rect">Rect.</param>
    /// <param name="_SlotsType">Slots type.</param>
    /// <param name="_SpinDelay">Spin delay.</param>
    /// <param name="_SpinOffset">Spin offset.</param>
    /// <param name="_ReelData">Reel data.</param>
    /// <param name="_Column">Column.</param>
    /// <param name="_Count">Count.</param>
    /// <param name="_AutoReposition">If set to <c>true</c> _Auto reposition.</param>
    /// <param name="_Atlas">Atlas.</param>
    /// <param name="_Material">Material.</param>
    /// <param name="_ReelGroup">Reel group.</param>
    public static UISlotsReel Create(UINode _Group, string _ID, Rect _Rect, SlotsType _SlotsType, float _SpinDelay, int _SpinOffset, ReelData _ReelData, int _Column, int _Count, bool _AutoReposition, string[] _ReelsFXGuids, SlotsAtlasManager _Atlas, UIMaterial _Material, UINode _ReelGroup = null)
    {
        UISlotsReel l_Object = UITools.CreateObject<UISlotsReel>(_Group, _ID);
        //
        l_Object.Create(_Rect, _SlotsType, _SpinDelay, _SpinOffset, _ReelData, _Column, _Count, _AutoReposition, _ReelsFXGuids, _Atlas, _Material, _ReelGroup);
        //
        return l_Object;
    }

    /// <summary>
    /// Captures the animation.
    /// </summary>
    [SerializeField]
    [AnimationProperty("Position")]
    private float m_Position = 0;
    private float m_PrevPosition = 0;
    private float m_CachePosition = 0;

    /// <summary>
    /// Captures the animation.
    /// </summary>
    [SerializeField]
    [AnimationProperty("Blur Phase")]
    private float m_BlurPhase = 0;
    private float m_PrevBlurPhase = 0;

    /// <summary>
    /// The reel data.
    /// </summary>
    [SerializeField]
    private ReelData m_ReelData = null;

    /// <summary>
    /// Gets the type of the slots.
    /// </summary>
    /// <value>The type of the slots.</value>
    [SerializeField]
    [ReadOnly]
    private SlotsType m_SlotsType;

    /// <summary>
    /// The spin delay.
    /// </summary>
    [SerializeField]
    private float m_SpinDelay = 0;

    /// <summary>
    /// The spin offset.
    /// </summary>
    [SerializeField]
    private int m_SpinOffset = 0;

    /// <summary>
    /// The auto reposition.
    /// </summary>
    [SerializeField]
    private bool m_AutoReposition = false;

    /// <summary>
    /// Gets the column.
    /// </summary>
    /// <value>The column.</value>
    [SerializeField, HideInInspector]
    private int m_Column = 0;

    /// <summary>
    /// The visible items count.
    /// </summary>
    [SerializeField, HideInInspector]
    private int m_Count = 0;

    /// <summary>
    /// Gets the items count.
    /// </summary>
    /// <value>The items count.</value>
    public int Count { get { return m_Count; } }

    /// <summary>
    /// Gets the capacity.
    /// </summary>
    /// <value>The capacity.</value>
    public int Capacity { get { return m_Count + 1; } }

    /// <summary>
    /// Gets the column.
    /// </summary>
    /// <value>The column.</value>
    public int Column { get { return m_Column; } }

    /// <summary>
    /// Gets the items count.
    /// </summary>
    /// <value>The items count.</value>
    public int ItemsCount { get; private set; }

    /// <summary>
    /// Gets the shift count.
    /// </summary>
    /// <value>The shift count.</value>
    public int ShiftCount { get; private set; }

    /// <summary>
    /// Gets the size of the item.
    /// </summary>
    /// <value>The size of the item.</value>
    public float ItemSize { get { return m_ItemSize; } }

    /// <summary>
    /// The items node.
    /// </summary>
    [SerializeField, HideInInspector]
    private UINode m_ItemsNode = null;

    /// <summary>
    /// The fx node.
    /// </summary>
    [SerializeField, HideInInspector]
    private UINode m_FXNode = null;

    /// <summary>
    /// Gets the items.
    /// </summary>
    /// <value>The items.</value>
    [SerializeField, HideInInspector]
    private UISlotsItem[] m_Items = null;

    /// <summary>
    /// Gets the size of the item.
    /// </summary>
    /// <value>The size of the item.</value>
    [SerializeField, HideInInspector]
    private float m_ItemSize = 0;

    /// <summary>
    /// The reel fxs.
    /// </summary>
    [SerializeField, HideInInspector]
    private SlotsReelFX[] m_ReelFXs = null;

    /// <summary>
    /// The animator.
    /// </summary>
    [SerializeField, HideInInspector]
    private Animator m_Animator = null;

    /// <summary>
    /// Gets the reel data.
    /// </summary>
    /// <value>The reel data.</value>
    public ReelData ReelData
    {
        // Lazily builds a 32-entry reel for the current slots type when none was assigned, so
        // index math over ReelData.Length never divides by zero.
        get { return m_ReelData ?? (m_ReelData = new ReelData(m_SlotsType, 32)); }
        set { m_ReelData = value; }
    }

    private SlotsReelState m_State = SlotsReelState.DEFAULT;

    /// <summary>
    /// Gets or sets the state.
    /// </summary>
    /// <value>The state.</value>
    public SlotsReelState State
    {
        get { return m_State; }
        set { m_State = value; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is spinning.
    /// </summary>
    /// <value><c>true</c> if this instance is spinning; otherwise, <c>false</c>.</value>
    public bool IsSpinning { get { return m_IsSpinning || m_State != SlotsReelState.DEFAULT; } }

    /// <summary>
    /// Gets a value indicating whether this instance is accelerate.
    /// </summary>
    /// <value><c>true</c> if this instance is accelerate; otherwise, <c>false</c>.</value>
    public bool IsAccelerate { get { return m_State == SlotsReelState.ACCELERATE; } }

    /// <summary>
    /// On show fx event.
    /// </summary>
    private Action m_OnShowFX = null;

    /// <summary>
    /// On hide fx event.
    /// </summary>
    private Action m_OnHideFX = null;

    /// <summary>
    /// The is spinning.
    /// </summary>
    private bool m_IsSpinning = false;

    /// <summary>
    /// The stop action.
    /// </summary>
    private Action<int> m_Finished = null;

    /// <summary>
    /// Gets the spin delay.
    /// </summary>
    /// <value>The spin delay.</value>
    public float SpinDelay { get { return m_SpinDelay; } }

    /// <summary>
    /// Gets a value indicating whether this <see cref="UISlotsReel"/> is holded.
    /// </summary>
    /// <value><c>true</c> if holded; otherwise, <c>false</c>.</value>
    public bool IsHolded { get { return m_HoldID.HasValue && m_Animator.GetBool(m_HoldID.Value); } }

    /// <summary>
    /// The reset identifier.
    /// </summary>
    private int m_ResetID = 0;

    /// <summary>
    /// The spin identifier.
    /// </summary>
    private int m_SpinID = 0;

    /// <summary>
    /// The delay identifier.
    /// </summary>
    private int m_DelayID = 0;

    /// <summary>
    /// The stop identifier.
    /// </summary>
    private int m_StopID = 0;

    /// <summary>
    /// The sync identifier.
    /// </summary>
    private int m_SyncID = 0;

    /// <summary>
    /// The filling identifier.
    /// </summary>
    private int m_FillID = 0;

    /// <summary>
    /// The accelerated identifier.
    /// </summary>
    private int m_AccelerateID = 0;

    /// <summary>
    /// The shifting identifier.
    /// </summary>
    private int m_ShiftID = 0;

    /// <summary>
    /// The hold id.
    /// </summary>
    private int? m_HoldID = null;

    /// <summary>
    /// The expand wild id.
    /// </summary>
    private int? m_ExpandWildID = null;

    /// <summary>
    /// The second chance success id.
    /// </summary>
    private int? m_SecondChanceSuccessID = null;

    /// <summary>
    /// The highlight free spin id.
    /// </summary>
    private int? m_HighlightFreeSpinID = null;

    /// <summary>
    /// Gets the reel identifier.
    /// </summary>
    /// <value>The reel identifier.</value>
    private int m_ReelIndex = 0;

    /// <summary>
    /// Gets the star identifier.
    /// </summary>
    /// <value>The star identifier.</value>
    private int m_StarIndex = 0;

    /// <summary>
    /// Gets the star payout.
    /// </summary>
    /// <value>The payout.</value>
    private long m_StarPayout = 0;

    /// <summary>
    /// Gets the spin reel identifier.
    /// </summary>
    /// <value>The spin reel identifier.</value>
    private int m_SpinReelIndex = 0;

    /// <summary>
    /// Gets the spin star identifier.
    /// </summary>
    /// <value>The spin star identifier.</value>
    private int m_SpinStarIndex = 0;

    /// <summary>
    /// Gets the spin star payout.
    /// </summary>
    /// <value>The spin star payout.</value>
    private long m_SpinStarPayout = 0;

    /// <summary>
    /// Gets or sets the sync count.
    /// </summary>
    /// <value>The sync count.</value>
    private int m_SyncCount = 0;
    public int SyncCount
    {
        get { return m_SyncCount; }
        set
        {
            // Clamped at zero; reaching zero fires the Sync trigger, so each decrement by the
            // animation counts down to that single trigger.
            m_SyncCount = Mathf.Max(0, value); if (m_SyncCount == 0 && m_Animator != null) m_Animator.SetTrigger(m_SyncID);
        }
    }

    /// <summary>
    /// Gets or sets the filling count.
    /// </summary>
    /// <value>The filling count.</value>
    private int m_FillCount = 0;
    public int FillCount
    {
        get { return m_FillCount; }
        set
        {
            // Reaching zero fires the Fill trigger once; negative writes are clamped and fire it
            // again only while it stays at zero.
            m_FillCount = Mathf.Max(0, value); if (m_FillCount == 0 && m_Animator != null) m_Animator.SetTrigger(m_FillID);
        }
    }

    /// <summary>
    /// Gets or sets the accelerate count.
    /// </summary>
    /// <value>The accelerate count.</value>
    private int m_AccelerateCount = 0;
    public int AccelerateCount
    {
        get { return m_AccelerateCount; }
        set
        {
            // Reaching zero clears the Accelerate bool rather than firing a trigger, so
            // acceleration ends when the count runs out.
            m_AccelerateCount = Mathf.Max(0, value); if (m_AccelerateCount == 0 && m_Animator != null) m_Animator.SetBool(m_AccelerateID, false);
        }
    }

    /// <summary>
    /// Gets the process count.
    /// </summary>
    /// <value>The process count.</value>
    public int ProcessCount { get; set; }

    protected override void DoAwake()
    {
        base.DoAwake();
        //
        m_ResetID = Animator.StringToHash("Reset");
        m_SpinID = Animator.StringToHash("Spin");
        m_DelayID = Animator.StringToHash("Delay");
        m_StopID = Animator.StringToHash("Stop");
        m_SyncID = Animator.StringToHash("Sync");
        m_FillID = Animator.StringToHash("Fill");
        m_AccelerateID = Animator.StringToHash("Accelerate");
        m_ShiftID = Animator.StringToHash("Shift");
        // The optional parameters are resolved only if the controller declares them; the matching
        // setters do nothing when an ID stays null.
        if (m_Animator != null)
        {
            foreach (var l_Param in m_Animator.parameters)
            {
                switch (l_Param.name)
                {
                    case "SecondChanceSuccess": m_SecondChanceSuccessID = Animator.StringToHash("SecondChanceSuccess"); break;
                    case "ExpandWild": m_ExpandWildID = Animator.StringToHash("ExpandWild"); break;
                    case "HighlightFreeSpin": m_HighlightFreeSpinID = Animator.StringToHash("HighlightFreeSpin"); break;
                    case "Hold": m_HoldID = Animator.StringToHash("Hold"); break;
                }
            }
        }
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        // State behaviours need a reference back to this reel before any animation state runs.
        LoadAnimation();
    }

    /// <summary>
    /// Raises the validate event.
    /// </summary>
    private void OnValidate()
    {
        UpdateAnimation();
    }

    /// <summary>
    /// Lates the update.
    /// </summary>
    private void LateUpdate()
    {
        // In edit mode the reel always follows the serialized animation values; in play mode only
        // when auto reposition is on, otherwise the animation behaviours drive UpdateAnimation.
        if (!Application.isPlaying || m_AutoReposition)
        {
            UpdateAnimation();
        }
    }

    /// <summary>
    /// Initialize the specified slot atlas.
    /// </summary>
    public void Initialize(ReelData _ReelData, float _ItemSize, SlotsAtlasManager _Atlas, UIMaterial _Material)
    {
        m_ReelData = _ReelData;
        m_ItemSize = _ItemSize;
        // -1 means no jackpot star pending on this reel.
        m_StarIndex = -1;
        m_SpinStarIndex = -1;

        EnableAttribute(UIAttributeMask.ID, true);

        if (m_ItemsNode.IsNotNULL())
        {
            // The items node starts one item above the visible area and is one item taller, to
            // hold the extra row -1 that scrolls in.
            m_ItemsNode.Rect = new Rect(0, -m_ItemSize, RectInLCS.width, RectInLCS.height + m_ItemSize);
            LinkChild(m_ItemsNode);
            foreach (var l_Item in m_Items)
            {
                if (l_Item.IsNotNULL())
                {
                    m_ItemsNode.LinkChild(l_Item);
                }
            }
        }

        if (m_FXNode.IsNotNULL())
        {
            m_FXNode.Rect = RectInLCS;
            LinkChild(m_FXNode);
        }

        // Rows must be restacked before items are initialized so each item sees its final row and
        // rect.
        StackItems();

        foreach (var l_Item in m_Items)
        {
            if (l_Item.IsNotNULL())
            {
                l_Item.Initialize(_Atlas, _Material);
            }
        }

        foreach (var l_ReelFX in m_ReelFXs)
        {
            if (l_ReelFX != null)
            {
                l_ReelFX.Initialize(RectInLCS);
            }
        }
    }

    /// <summary>
    /// Shows the fx.
    /// </summary>
    public void ShowFX()
    {
        if (m_OnShowFX != null)
        {
            m_OnShowFX();
        }
        // Cleared after invoking, so a queued callback fires at most once.
        m_OnShowFX = null;
    }

    /// <summary>
    /// Hides the fx.
    /// </summary>
    public void HideFX()
    {
        if (m_OnHideFX != null)
        {
            m_OnHideFX();
        }
        m_OnHideFX = null;
    }

    /// <summary>
    /// Shows the jackpot star.
    /// </summary>
    public void ShowJackpotStar()
    {
        if (m_Animator != null)
        {
            // The Shift bool drives the jackpot star animation; it is cleared again when the spin
            // finishes.
            m_Animator.SetBool(m_ShiftID, true);
        }
    }

    /// <summary>
    /// Hides the jackpot star.
    /// </summary>
    public void HideJackpotStar()
    {
        if (m_Animator != null)
        {
            m_Animator.SetBool(m_ShiftID, false);
        }
    }

    /// <summary>
    /// Sets the hold.
    /// </summary>
    public void SetHold(bool _Value)
    {
        if (m_Animator != null && m_HoldID.HasValue)
        {
            m_Animator.SetBool(m_HoldID.Value, _Value);
        }
    }

    /// <summary>
    /// Sets the second chance success.
    /// </summary>
    /// <param name="_Value">If set to <c>true</c> value.</param>
    public void SetSecondChanceSuccess(bool _Value)
    {
        if (m_Animator != null && m_SecondChanceSuccessID.HasValue)
        {
            m_Animator.SetBool(m_SecondChanceSuccessID.Value, _Value);
        }
    }

    public void HighlightFreeSpinItem(bool _Value)
    {
        if (m_Animator != null && m_HighlightFreeSpinID.HasValue)
        {
            m_Animator.SetBool(m_HighlightFreeSpinID.Value, _Value);
        }
    }

    public void ExpandWild(bool _Value, Action _Finished = null)
    {
        if (m_Animator == null || !m_ExpandWildID.HasValue)
        {
            return;
        }

        if (_Value)
        {
            // Only visible items (row 0 and above) are searched; the row of the first match is
            // sent to the animator.
            UISlotsItem[] l_JackpotItems = GetItems('*');
            if (_Finished != null)
            {
                m_OnShowFX = _Finished;
            }
            // With no wild on the reel, or when already in the FX state, the callback fires now
            // instead of waiting for the animation.
            if (State == SlotsReelState.FX || l_JackpotItems.Length == 0)
            {
                ShowFX();
            }
            // -1 tells the animator that no row expands.
            m_Animator.SetInteger(m_ExpandWildID.Value, l_JackpotItems.Length > 0 ? l_JackpotItems[0].Row : -1);
        }
        else
        {
            if (_Finished != null)
            {
                m_OnHideFX = _Finished;
            }
            // Hiding completes immediately only when the reel is idle; otherwise HideFX is left
            // for the state machine to call.
            if (State == SlotsReelState.DEFAULT)
            {
                HideFX();
            }
            m_Animator.SetInteger(m_ExpandWildID.Value, -1);
        }
    }

    public T GetReelFX<T>(string _Name) where T : SlotsReelFX
    {
        if (m_ReelFXs == null || m_ReelFXs.Length == 0)
            return null;

        // Entries may be null when a GUID was empty; OfType skips them.
        return m_ReelFXs.OfType<T>().FirstOrDefault(_FX => _FX.name == _Name);
    }

    public void CompleteFX()
    {
        ExpandWild(false);
        HighlightFreeSpinItem(false);
    }

    /// <summary>
    /// Create the specified _Rect, _SlotsType, _ReelData, _Column, _Count and _Atlas.
    /// </summary>
    private void Create(Rect _Rect, SlotsType _SlotsType, float _SpinDelay, int _SpinOffset, ReelData _ReelData, int _Column, int _Count, bool _AutoReposition, string[] _ReelsFXGuids, SlotsAtlasManager _Atlas, UIMaterial _Material, UINode _ReelGroup)
    {
        base.Create(_Rect);

        EnableAttribute(UIAttributeMask.ID, true);

        m_SlotsType = _SlotsType;
        m_ReelData = _ReelData;
        m_Column = _Column;
        m_Count = _Count;
        m_SpinDelay = _SpinDelay;
        m_SpinOffset = _SpinOffset;
        // Capacity is Count + 1: one hidden item above the visible rows feeds the scroll.
        m_Items = new UISlotsItem[Capacity];
        // With Count = 3 and a 100x300 rect this gives max(100, 100) = 100; Count must be
        // non-zero.
        m_ItemSize = Mathf.Max(_Rect.width, _Rect.height / Count);
        m_AutoReposition = _AutoReposition;
        m_StarIndex = -1;

        // Start at a random stop so reels show different symbols before the first result arrives.
        m_ReelIndex = UnityEngine.Random.Range(0, ReelData.Length);

        m_ItemsNode = UINode.Create(this, "items_node", new Rect(0, -m_ItemSize, m_ItemSize, m_ItemSize * Capacity));
        m_ItemsNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        if (_ReelsFXGuids != null && _ReelsFXGuids.Length > 0)
        {
            m_ReelFXs = new SlotsReelFX[_ReelsFXGuids.Length];
            m_FXNode = UINode.Create(this, "fx_node", RectInLCS);
            m_FXNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
            //
            for (int i = 0; i < _ReelsFXGuids.Length; i++)
            {
                string l_ReelFXGuid = _ReelsFXGuids[i];
                if (!string.IsNullOrEmpty(l_ReelFXGuid))
                {
                    m_ReelFXs[i] = CreateReelFX(m_FXNode, l_ReelFXGuid);
                }
            }
        }

        for (int l_ItemIndex = 0; l_ItemIndex < m_Items.Length; l_ItemIndex++)
        {
            // Array slot i is row i - 1, so slot 0 is the hidden row -1.
            m_Items[l_ItemIndex] = UISlotsItem.Create(m_ItemsNode, "item_" + l_ItemIndex, new Rect(0, 0, m_ItemSize, m_ItemSize), this, _ReelGroup, m_SlotsType, m_Column, l_ItemIndex - 1, _Atlas, _Material);
        }
        //
        StackItems();
        Setup();
    }

    private SlotsReelFX CreateReelFX(UINode _Group, string _ReelFXGuid)
    {
        return null;
    }

    /// <summary>
    /// Shifts the items.
    /// </summary>
    /// <param name="_Count">Count.</param>
    private void Shift(int _Count)
    {
        if (_Count == 0)
        {
            return;
        }

        // ShiftCount tracks the total rows scrolled this spin and is compared with the target
        // count on finish.
        ShiftCount += _Count;

        int l_AbsCount = Mathf.Abs(_Count);
        if (_Count > 0)
        {
            for (int l_Index = 0; l_Index < l_AbsCount; l_Index++)
            {
                ShiftDown();
            }
        }
        else
        {
            for (int l_Index = 0; l_Index < l_AbsCount; l_Index++)
            {
                ShiftUp();
            }
        }
        //
        StackItems();
    }

    /// <summary>
    /// Down this instance.
    /// </summary>
    private void ShiftDown()
    {
        if (m_Items == null || m_Items.Length == 0)
        {
            return;
        }

        // Moving down steps the reel index back one and recycles the bottom item as the new top
        // row -1.
        m_ReelIndex = GetReelIndex(-1);

        UISlotsItem l_Item = m_Items[m_Items.Length - 1];
        int l_Index = 0;
        for (int i = m_Items.Length - 1; i > l_Index; i--)
        {
            m_Items[i] = m_Items[i - 1];
        }

        m_Items[l_Index] = l_Item;
        // The recycled item takes the symbol one above the new reel index.
        m_Items[l_Index].ItemInfo = GetItemInfo(-1);
    }

    /// <summary>
    /// Up this instance.
    /// </summary>
    private void ShiftUp()
    {
        if (m_Items == null || m_Items.Length == 0)
        {
            return;
        }

        // Moving up steps the reel index forward and recycles the top item as the last slot.
        m_ReelIndex = GetReelIndex(+1);

        UISlotsItem l_Item = m_Items[0];
        int l_Index = m_Items.Length - 1;
        for (int i = 1; i < m_Items.Length; i++)
        {
            m_Items[i - 1] = m_Items[i];
        }

        m_Items[l_Index] = l_Item;
        // Fills the last slot with the symbol at offset Count - 1, matching row Count - 1 after
        // restacking.
        m_Items[l_Index].ItemInfo = GetItemInfo(Count - 1);
    }

    /// <summary>
    /// Stacks the items.
    /// </summary>
    private void StackItems()
    {
        for (int i = 0; i < m_Items.Length; i++)
        {
            UISlotsItem l_Item = m_Items[i];
            if (l_Item.IsNotNULL())
            {
                // Row always follows array position, so restacking after every shift keeps Row,
                // name and rect in sync.
                l_Item.Row = i - 1;
                l_Item.name = "item_" + i;
                l_Item.Rect = new Rect(0, m_ItemSize * i, m_ItemSize, m_ItemSize);
            }
        }
    }

    /// <summary>
    /// Raises the stop event.
    /// </summary>
    private void InvokeFinished(int _ShiftCount)
    {
        // Stops any pending FinishAnimationRoutine so the finish cannot run twice.
        StopAllCoroutines();
        if (_ShiftCount != ShiftCount)
        {
            // Catches up any rows the animation skipped so the reel lands exactly on the target
            // shift count.
            Shift(_ShiftCount - ShiftCount);
        }

        ItemsCount = 0;
        ShiftCount = 0;
        ProcessCount = 0;

        m_BlurPhase = 0;
        m_PrevBlurPhase = 0;

        m_Position = 0;
        m_PrevPosition = 0;
        m_CachePosition = 0;

        m_SyncCount = 0;
        m_FillCount = 0;
        m_AccelerateCount = 0;

        m_IsSpinning = false;

        if (m_ItemsNode.IsNotNULL())
        {
            // Returns the items node to its rest offset of one item up, where row -1 is hidden.
            m_ItemsNode.Offset = new Vector2(0, -m_ItemSize);
        }

        if (m_Items != null)
        {
            foreach (UISlotsItem l_Item in m_Items)
            {
                if (l_Item.IsNotNULL())
                {
                    l_Item.BlurPhase = m_BlurPhase;
                }
            }
        }

        if (m_Animator != null)
        {
            m_Animator.SetBool(m_AccelerateID, false);
            m_Animator.SetBool(m_ShiftID, false);
            if (m_HoldID.HasValue)
            {
                m_Animator.SetBool(m_HoldID.Value, false);
            }
            m_Animator.ResetTrigger(m_SpinID);
            m_Animator.ResetTrigger(m_DelayID);
            m_Animator.ResetTrigger(m_StopID);
            m_Animator.ResetTrigger(m_FillID);
            m_Animator.ResetTrigger(m_SyncID);
        }

        if (m_Finished != null)
        {
            // The callback is cleared after the call, so a later finish does not report this
            // column again.
            m_Finished(Column);
        }
        m_Finished = null;
    }

    private System.Collections.IEnumerator FinishAnimationRoutine(int _ShiftCount)
    {
        // Waits one frame so the animator can finish its current state before the reel resets.
        yield return null;
        InvokeFinished(_ShiftCount);
    }

    /// <summary>
    /// Gets the item info at the given reel offset.
    /// </summary>
    /// <returns>The item info.</returns>
    /// <param name="_Offset">Offset.</param>
    private SlotsItemInfo GetItemInfo(int _Offset = 0)
    {
        int l_ReelIndex = GetReelIndex(_Offset);
        int l_StarIndex = GetStarIndex();
        // The star replaces the symbol only once: clearing m_StarIndex stops later shifts from
        // showing it again.
        if (m_StarIndex >= 0 && l_ReelIndex == l_StarIndex)
        {
            m_StarIndex = -1;
            return SlotsItemInfo.CreateStar(m_StarPayout);
        }

        return ReelData[l_ReelIndex];
    }

    #region COMMAND
    /// <summary>
    /// Reset this instance.
    /// </summary>
    public void Reset()
    {
        if (m_Animator != null)
        {
            m_Animator.SetBool(m_AccelerateID, false);
            m_Animator.SetBool(m_ShiftID, false);
            if (m_HoldID.HasValue)
            {
                m_Animator.SetBool(m_HoldID.Value, false);
            }
            if (m_SecondChanceSuccessID.HasValue)
            {
                m_Animator.SetBool(m_SecondChanceSuccessID.Value, false);
            }
            if (m_HighlightFreeSpinID.HasValue)
            {
                m_Animator.SetBool(m_HighlightFreeSpinID.Value, false);
            }
            if (m_ExpandWildID.HasValue)
            {
                m_Animator.SetInteger(m_ExpandWildID.Value, -1);
            }
            m_Animator.ResetTrigger(m_SpinID);
            m_Animator.ResetTrigger(m_DelayID);
            m_Animator.ResetTrigger(m_StopID);
            m_Animator.ResetTrigger(m_FillID);
            m_Animator.ResetTrigger(m_SyncID);
            // Triggers are cleared before Reset is set so no stale Spin or Stop fires after the
            // reset.
            m_Animator.SetTrigger(m_ResetID);
        }

        if (m_Items != null)
        {
            for (int i = 0; i < m_Items.Length; i++)
            {
                if (m_Items[i].IsNotNULL())
                {
                    m_Items[i].ItemInfo = GetItemInfo(i - 1);
                }
            }
        }

        if (m_ItemsNode.IsNotNULL())
        {
            m_ItemsNode.Offset = new Vector2(0, -m_ItemSize);
        }

        // Assigning ItemsCount to ShiftCount makes the finish do no extra shift.
        InvokeFinished(ItemsCount = ShiftCount);
    }

    /// <summary>
    /// Starts the spin.
    /// </summary>
    public void StartSpin()
    {
        // A spin already running, or any non-default state, ignores the request.
        if (IsSpinning)
        {
            return;
        }

        StopAllCoroutines();

        if (m_Animator != null)
        {
            m_Animator.SetTrigger(m_SpinID);
            // Update(0) lets the animator take the Spin transition now rather than on the next
            // frame.
            m_Animator.Update(0);
        }
    }

    /// <summary>
    /// Stops the spin.
    /// </summary>
    public void StopSpin(int _SyncCount, int _FillCount, int _AccelerateCount, int _ReelIndex, Action<int> _Finished)
    {
        // Adds the reel's own spin offset plus one so staggered reels count extra sync steps
        // before stopping.
        m_SyncCount = _SyncCount + m_SpinOffset + 1;
        m_FillCount = _FillCount;
        m_AccelerateCount = _AccelerateCount;

        m_Finished = _Finished;

        m_SpinReelIndex = _ReelIndex;
        m_SpinStarIndex = -1;
        m_SpinStarPayout = 0;

        if (m_Animator != null)
        {
            m_Animator.SetBool(m_AccelerateID, _AccelerateCount > 0);
            m_Animator.SetTrigger(m_StopID);
        }
    }

    public void StopSpin(int _SyncCount, int _FillCount, int _AccelerateCount, SlotsReelInfo _ReelInfo, SlotsJackpotStarsInfo _JackpotStarsInfo, Action<int> _Finished)
    {
        m_SyncCount = _SyncCount + m_SpinOffset + 1;
        m_FillCount = _FillCount;
        m_AccelerateCount = _AccelerateCount;

        m_Finished = _Finished;

        if (_ReelInfo != null)
        {
            m_SpinReelIndex = _ReelInfo.Offset;
        }

        // A jackpot star applies only when its reel matches this column.
        if (_JackpotStarsInfo != null && _JackpotStarsInfo.Reel == Column)
        {
            m_SpinStarIndex = _JackpotStarsInfo.Offset;
            m_SpinStarPayout = _JackpotStarsInfo.Stars;
        }

        if (m_Animator != null)
        {
            m_Animator.SetBool(m_AccelerateID, _ReelInfo != null && _ReelInfo.Accelerated);
            m_Animator.SetTrigger(m_StopID);
        }
    }

    /// <summary>
    /// Stops the manual spin.
    /// </summary>
    /// <param name="_FillLimit">Fill limit.</param>
    /// <param name="_AccelerateLimit">Accelerate limit.</param>
    public void ManualStopSpin(int _FillLimit, int _AccelerateLimit)
    {
        // Goes through the properties so reaching zero fires Fill or clears Accelerate at once.
        FillCount -= _FillLimit;
        AccelerateCount -= _AccelerateLimit;
    }

    /// <summary>
    /// Continues the spin.
    /// </summary>
    public void ContinueSpin()
    {
        if (m_Animator != null)
        {
            m_Animator.SetTrigger(m_DelayID);
        }
    }
    #endregion

    #region QUERY
    /// <summary>
    /// Gets the item.
    /// </summary>
    /// <returns>The item.</returns>
    /// <param name="_Row">Row.</param>
    public UISlotsItem GetItem(int _Row)
    {
        // Row -1 maps to slot 0; rows outside 0..Capacity-1 after the +1 return null.
        int l_Index = _Row + 1;
        if (m_Items == null || l_Index < 0 || l_Index >= m_Items.Length)
        {
            return null;
        }

        return m_Items[l_Index];
    }

    public UISlotsItem GetItem(char _ItemSymbol)
    {
        return Array.Find(m_Items, _Item => _Item.IsNotNULL() && _Item.Row >= 0 && _Item.ItemSymbol == _ItemSymbol);
    }

    public UISlotsItem[] GetItems(char _ItemSymbol)
    {
        return Array.FindAll(m_Items, _Item => _Item.IsNotNULL() && _Item.Row >= 0 && _Item.ItemSymbol == _ItemSymbol);
    }

    /// <summary>
    /// Determines whether a visible item holds a special symbol.
    /// </summary>
    /// <returns><c>true</c> if a special item is visible; otherwise, <c>false</c>.</returns>
    public bool ContainsSpecialItem()
    {
        foreach (UISlotsItem l_Item in m_Items)
        {
            if (l_Item.IsNotNULL() && l_Item.Row >= 0 && l_Item.Row < Count && SlotsUtils.IsSpecialSymbol(l_Item.ItemSymbol))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the star index.
    /// </summary>
    /// <returns>The star index.</returns>
    /// <param name="_Offset">Offset.</param>
    public int GetStarIndex(int _Offset = 0)
    {
        // Wraps into 0..Length-1; for example a star at 30 with offset 5 on a 32-long reel gives
        // 3.
        return Utility.Repeat(m_StarIndex + _Offset, ReelData.Length);
    }

    /// <summary>
    /// Gets the reel index.
    /// </summary>
    /// <returns>The reel index.</returns>
    /// <param name="_Offset">Offset.</param>
    public int GetReelIndex(int _Offset = 0)
    {
        return Utility.Repeat(m_ReelIndex + _Offset, ReelData.Length);
    }
    #endregion

    /// <summary>
    /// Setup this instance.
    /// </summary>
    public void Setup()
    {
        if (m_Items != null)
        {
            for (int i = 0; i < m_Items.Length; i++)
            {
                if (m_Items[i].IsNotNULL())
                {
                    m_Items[i].ItemInfo = GetItemInfo(i - 1);
                }
            }
        }
    }

    public void Setup(SlotsItemInfo[] _ItemInfo, int _Offset = 0)
    {
        if (m_Items == null || _ItemInfo == null)
        {
            return;
        }

        for (int i = 0; i < _ItemInfo.Length; i++)
        {
            // _Offset shifts where the array lands; entries falling outside the items are skipped.
            int l_Index = i + _Offset + 1;
            if (l_Index < 0 || l_Index >= m_Items.Length)
            {
                continue;
            }

            UISlotsItem l_Item = m_Items[l_Index];
            if (l_Item.IsNotNULL())
            {
                l_Item.ItemInfo = _ItemInfo[i];
            }
        }
    }

    public void Setup(SlotsReelInfo _ReelInfo, SlotsJackpotStarsInfo _JackpotStarsInfo)
    {
        if (_ReelInfo != null)
        {
            m_ReelIndex = _ReelInfo.Offset;
        }

        if (_JackpotStarsInfo != null && _JackpotStarsInfo.Reel == Column)
        {
            // The star offset is relative to the reel stop, so it is added to the new reel index.
            m_StarIndex = m_ReelIndex + _JackpotStarsInfo.Offset;
            m_StarPayout = _JackpotStarsInfo.Stars;
        }
        else
        {
            m_StarIndex = -1;
            m_StarPayout = 0;
        }

        Setup();
    }

    public void Setup(int _ReelIndex, int _StarIndex, long _StarPayout)
    {
        m_ReelIndex = _ReelIndex;
        m_StarIndex = _StarIndex;
        m_StarPayout = _StarPayout;
        Setup();
    }

    /// <summary>
    /// Applies the data.
    /// </summary>
    public void ApplyReelData()
    {
        if (m_ReelData == null)
        {
            m_ReelData = new ReelData(m_SlotsType, 32);
        }
        else
        {
            m_ReelData.Refresh();
        }
    }

    public void ApplyReelIndex(int _Offset = 0)
    {
        int l_ShiftOffset = ItemsCount - ShiftCount;
        // The stop lands Count rows past the server offset plus any rows still to shift; for
        // example offset 10, Count 3, 2 rows pending gives 15.
        m_ReelIndex = m_SpinReelIndex + Count + _Offset + l_ShiftOffset;
        if (m_SpinStarIndex >= 0)
        {
            // The pending star moves from spin state to live state once and is then cleared.
            m_StarIndex = m_SpinReelIndex + m_SpinStarIndex;
            m_StarPayout = m_SpinStarPayout;
            m_SpinStarIndex = -1;
            m_SpinStarPayout = 0;
        }
    }

    /// <summary>
    /// Loads the animation.
    /// </summary>
    public void LoadAnimation()
    {
        if (m_Animator == null)
        {
            return;
        }

        SlotsReelStateBehaviour[] l_Behaviours = m_Animator.GetBehaviours<SlotsReelStateBehaviour>();
        for (int i = 0; i < l_Behaviours.Length; i++)
        {
            SlotsReelStateBehaviour l_Behaviour = l_Behaviours[i];
            if (l_Behaviour != null)
            {
                l_Behaviour.Initialize(this);
            }
        }
    }

    /// <summary>
    /// Updates the animation.
    /// </summary>
    public void UpdateAnimation()
    {
        if (!Mathf.Approximately(m_PrevBlurPhase, m_BlurPhase))
        {
            m_PrevBlurPhase = m_BlurPhase;
            //
            foreach (UISlotsItem l_Item in m_Items)
            {
                if (l_Item.IsNotNULL())
                {
                    l_Item.BlurPhase = m_BlurPhase;
                }
            }
        }

        // The cached whole steps from the last completed animation are added so position keeps
        // growing across clips.
        float l_Position = m_CachePosition + m_Position;
        if (!Mathf.Approximately(m_PrevPosition, l_Position))
        {
            m_IsSpinning = true;

            int l_PrevStep = (int)Mathf.Floor(m_PrevPosition);
            int l_Step = (int)Mathf.Floor(l_Position);
            m_PrevPosition = l_Position;

            if (m_ItemsNode.IsNotNULL())
            {
                // The fractional part scrolls the items; a position of 2.25 gives a progress of
                // 0.75 and an offset of -0.75 item sizes.
                float l_Progress = 1 - Mathf.Repeat(l_Position, 1);
                m_ItemsNode.Offset = new Vector2(0, -m_ItemSize * l_Progress);
            }
            // Each whole step crossed shifts one row; backwards motion gives a negative count.
            Shift(l_Step - l_PrevStep);
        }
    }

    public void CompleteAnimation(int _ShiftCount)
    {
        ItemsCount = _ShiftCount;
        // Stores the finished steps so the next clip's Position, reset to 0, continues from there.
        m_CachePosition = _ShiftCount;
        m_Position = 0;
    }

    public void ClampAnimation(int _ShiftCount)
    {
        // Coroutines cannot start on an inactive object, so the reel finishes at once there
        // instead.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(FinishAnimationRoutine(_ShiftCount));
        }
        else
        {
            InvokeFinished(_ShiftCount);
        }
    }
}
