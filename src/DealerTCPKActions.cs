/*
 * Game actions that move the dealer through chip payouts, chip collection, waiting on a condition
 * and opening a player's three cards. Each one derives from GameActions.GameAction and ends itself
 * by calling Pop. The two abstract generic actions leave the dealer animation calls to subclasses
 * and move forward only through the callbacks those animations fire. The pay action splits an
 * amount into stacks and pays them one at a time. The store action fills the dealer's hand from
 * player cells up to a limit, drops the chips into a tray, and repeats until no cells are left.
 * Some steps are deferred: callbacks only set flags, and LateUpdate reads them to build the paid
 * stack or re-parent the chips in hand.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ChipsSystem;

/// <summary>
/// Pays an amount from the dealer trays into one cell as a queue of stacks. Each stack moves
/// through take, stage and place callbacks, and the next stack starts from LateUpdate once the
/// current one is placed.
/// </summary>
public abstract class DealerPayChipsAction<TDealer> : GameActions.GameAction where TDealer : Dealer
{
	/// <summary>
	/// Value written to the source tray's ChipsCount each time a stack is requested from it.
	/// </summary>
	private static readonly int DESIRED_TRAY_CHIPS_COUNT = 18;
    /// <summary>
    /// Upper bound on chips per paid stack. It also caps the total chips requested from the trays
    /// at maxStacksCount * 12.
    /// </summary>
    private static readonly int MAX_CHIPS_COUNT = 12;

    private TDealer                             m_Dealer;
    private DealerChipTrayCollection2           m_DealerTrays;

	private PlayerAvatar    					m_PlayerAvatar;
    private ChipsSystem.Cell								m_Cell;

    private long m_Amount;
    private Action<PlayerAvatar, ChipStack>     m_OnStackPlaced;
    
    protected abstract int GetMaxStacksCount(ChipsSystem.Cell _Cell);
    
    /// <summary>
    /// The returned tray index reaches the take callback through a captured local, so that callback
    /// must fire after this call returns; a callback fired synchronously would still see index 0.
    /// </summary>
    protected abstract int DealerTakeChipsFromTray(TDealer _Dealer, PlayerAvatar _Player, ChipsSystem.Cell _Cell, ChipType _ChipType, int _ChipsCount, DealerChipTrayCollection2 _DealerTrays, Action<bool> _OnTakeChips, Action<bool> _OnStageChips);

    protected abstract void DealerPayPlayerChips(TDealer _Dealer, PlayerAvatar _Player, ChipsSystem.Cell _Cell, Action<bool> _OnStageChips);

    public DealerPayChipsAction(long _Amount, TDealer _Dealer, DealerChipTrayCollection2 _DealerTrays, PlayerAvatar _PlayerAvatar, ChipsSystem.Cell _Cell, Action<PlayerAvatar, ChipStack> _OnStackPlaced = null)
	{
		m_Dealer = _Dealer;
        m_DealerTrays = _DealerTrays;

        m_PlayerAvatar = _PlayerAvatar;
        m_Cell = _Cell;
        m_Amount = _Amount;
        m_OnStackPlaced = _OnStackPlaced;
    }

    public override void Start()
    {
        int maxStacksCount = GetMaxStacksCount(m_Cell);
        // A cell with no room for another stack ends the action with nothing paid.
        if (maxStacksCount < 1)
        {
            Print.LogError("[DealerPayChipsAction] Pay chips failed because cell has no space for another stack");
            Pop();
            return;
        }

        // Asks the trays for a chip breakdown of the amount, limited to the number of chips the
        // available stacks can hold; a null or empty breakdown ends the action.
        List<ChipUtils.ChipDescr> chipTypes = m_DealerTrays.GetChipDescrs(m_Amount, maxStacksCount * MAX_CHIPS_COUNT);
        if (chipTypes == null || chipTypes.Count < 1)
        {
            Pop();
            return;
        }

        // Uses as few stacks as 12-chip stacks allow, then spreads the chips evenly across them.
        // Example: 25 chips and 4 free stacks gives min(4, ceil(25/12)=3) = 3 stacks with
        // ceil(25/3) = 9 chips each, which splits as 9, 9 and 7.
        int stacksCount = Math.Min(maxStacksCount, Mathf.CeilToInt((float)chipTypes.Count / (float)MAX_CHIPS_COUNT));

        int count = Mathf.CeilToInt((float)chipTypes.Count / (float)stacksCount);
        for (int i = 0; i < stacksCount; ++i)
        {
            // Math.Min lets the last stack take whatever remains when it is short of the per-stack
            // count.
            int c = Math.Min(count, chipTypes.Count);
            m_ChipTypesToPay.Add(new List<ChipUtils.ChipDescr>(chipTypes.GetRange(0, c)));
            chipTypes.RemoveRange(0, c);
        }

        // Only the first stack starts here; each later stack is started by LateUpdate after the
        // previous one is placed.
        PayNextStack();
    }

    public override void LateUpdate()
    {
        // Set by OnPlaceChips from an animation callback and consumed here, so the stack is built
        // in LateUpdate.
        if (m_ChipsPlaced)
        {
            m_ChipsPlaced = false;
            ChipStack stack = m_Cell.CreateWonChipStack();

            if (m_Chips.Count > 0) {
                // Gives the stack the first chip's heading while turning its up axis to world up,
                // so the stack stands upright.
                stack.Rotation = Quaternion.FromToRotation(m_Chips[0].Rotation * Vector3.up, Vector3.up) * m_Chips[0].Rotation;
            }
            stack.AddChips(m_Chips);
            if (m_OnStackPlaced != null)
                m_OnStackPlaced(m_PlayerAvatar, stack);
            // Once the chips belong to the stack, clearing the list keeps Stop and Abort from
            // utilizing them.
            m_Chips.Clear();

            PayNextStack();
        }
    }

    public override void Update()
    {
    }

    public override void Stop()
    {
        // Chips that were taken from a tray but not yet placed are still held here and get
        // utilized.
        if (m_Chips != null) {
            foreach (var chip in m_Chips) {
                chip.Utilize();
            }
        }
    }

    public override void Abort()
    {
        if (m_Chips != null) {
            foreach (var chip in m_Chips) {
                chip.Utilize();
            }
        }
    }

    private void PayNextStack()
    {
        // An empty queue means every stack has been paid.
        if (m_ChipTypesToPay.Count < 1) {
            Pop();
            return;
        }

        List<ChipUtils.ChipDescr> types = m_ChipTypesToPay[0];
        m_ChipTypesToPay.RemoveAt(0);

        int trayIndex = 0;
        // The chip type of the stack's last descriptor chooses the tray, and the descriptor count
        // is the number of chips to take.
        trayIndex = DealerTakeChipsFromTray(m_Dealer, m_PlayerAvatar, m_Cell, types[types.Count - 1].ChipType, types.Count, m_DealerTrays, _RightHand => OnTakeChips(_RightHand, trayIndex, types), OnStageChips);

        m_DealerTrays[trayIndex].ChipsCount = DESIRED_TRAY_CHIPS_COUNT;
    }

    private void OnTakeChips(bool _RightHand, int _TrayIndex, List<ChipUtils.ChipDescr> _ChipDescrs)
    {
        // Removes exactly the described chips from the chosen tray and attaches them to the
        // dealer's hand, zeroing their local position and applying a fixed in-hand orientation.
        m_Chips = m_DealerTrays[_TrayIndex].RemoveChips(m_PlayerAvatar, _ChipDescrs);
        m_Dealer.LinkChips(m_Chips, _RightHand);
        foreach (var chip in m_Chips) {
            chip.HasLabel = true;
            chip.LocalPosition = Vector3.zero;
            chip.LocalRotation = Quaternion.AngleAxis(90, Vector3.right) * Quaternion.AngleAxis(180, Vector3.up);
        }
    }

    private void OnStageChips(bool _RightHand)
    {
        // After the take animation is staged, the subclass plays the payout; OnPlaceChips is its
        // completion callback.
        DealerPayPlayerChips(m_Dealer, m_PlayerAvatar, m_Cell, OnPlaceChips);
    }

    private void OnPlaceChips(bool _RightHand)
    {
        m_ChipsPlaced = true;
    }

    /// <summary>
    /// Raised by the placement callback and cleared by LateUpdate after the stack is built.
    /// </summary>
    private bool m_ChipsPlaced;
    /// <summary>
    /// Chips currently in the dealer's hand for the stack being paid; null until the first take.
    /// </summary>
    private List<ChipsSystem.Chip> m_Chips;
    /// <summary>
    /// Per-stack chip descriptor lists filled by Start; PayNextStack consumes them from the front.
    /// </summary>
    private List<List<ChipUtils.ChipDescr>> m_ChipTypesToPay = new List<List<ChipUtils.ChipDescr>>();
}

/// <summary>
/// Hands a finish callback to an exit handler once and ends when the handler invokes that callback.
/// </summary>
public class DealerSeedAction : GameActions.GameAction
{
	/// <summary>
	/// The handler gets the finish callback together with the instant flag it was constructed with.
	/// </summary>
	public delegate void ReadyToExitDelegate(Action _OnFinish, bool _Instant);

    private Dealer m_Dealer;
	private bool m_Instant;
	private bool m_Inited;
    
	ReadyToExitDelegate m_ExitHandler;

    public DealerSeedAction(Dealer _Dealer, ReadyToExitDelegate _ExitHandler, bool _Instant)
    {
		m_Instant = _Instant;
        m_Dealer = _Dealer;
		m_ExitHandler = _ExitHandler;
    }
	
    public override void Start()
    {
		Init();
    }
	
    public override void Stop()
    {
    }

    public override void Update()
    {
    }

    public override void Abort()
    {
        m_Dealer.Reset();
    }

	private void Init()
	{
		// Makes the handler call one-shot even if Init runs again.
		if (m_Inited)
			return;

		m_Inited = true;
		
        if (m_ExitHandler != null)
            m_ExitHandler( () => Pop(), m_Instant);
	}
}

/// <summary>
/// Collects the given player's chips from a set of cells into the dealer's hand, up to a limit,
/// then drops the handful into a tray. It repeats until no cell in the queue still holds chips
/// owned by that player.
/// </summary>
public abstract class DealerStoreChipsAction<TDealer> : GameActions.GameAction where TDealer : Dealer {
    /// <summary>
    /// Before a drop, the target tray's ChipsCount is set to this value minus the chips in hand.
    /// Example: 5 chips in hand gives 17.
    /// </summary>
    private static readonly int DESIRED_TRAY_CHIPS_COUNT = 22;
    /// <summary>
    /// Caps both the chips taken from one cell in a single grab and the total number of chips held
    /// at once.
    /// </summary>
    private static readonly int DEALER_CHIPS_IN_HAND_LIMIT = 8;

    private TDealer                             m_Dealer;
    private DealerChipTrayCollection2           m_DealerTrays;

    private PlayerAvatar    					m_PlayerAatar;
    private ChipsSystem.Cell[]								m_Cells;

    /// <summary>
    /// Null means the hand is empty. The list is created on the first grab of a handful and set
    /// back to null after the drop.
    /// </summary>
    private List<ChipsSystem.Chip>              			m_ChipsInHand;
    /// <summary>
    /// Tray chosen for the current drop; OnStageChips reads it.
    /// </summary>
    private int                                 m_TrayIndex;

    /// <summary>
    /// Cells still to visit. A cell leaves the queue when a follow-up grab takes it or when it no
    /// longer holds the player's chips.
    /// </summary>
    private List<ChipsSystem.Cell>                     	    m_CellsQueue;

    /// <summary>
    /// The hand reported by the latest take callback; it chooses the drop tray and the hand chips
    /// are linked to.
    /// </summary>
    private bool                                m_RightHand;
    
    /// <summary>
    /// Requests from animation callbacks that LateUpdate applies. A new take clears a pending
    /// unlink.
    /// </summary>
    private bool                                m_UnlinkChips;
    private bool                                m_LinkChips;

    protected abstract void DealerTakeStack(TDealer _Dealer, ChipsSystem.Cell _Cell, int _ChipsCount, Action<bool> _OnTakeChips);

    protected abstract void DropChipsToTray(TDealer _Dealer, int _TrayIndex, int _ChipsCount, Action _OnStageChips);

    /// <summary>
    /// Returns true when the dealer will grab this cell's stack on top of the chips already held;
    /// false means the current handful must be dropped first.
    /// </summary>
    protected abstract bool DealerTakeNextStack(TDealer _Dealer, ChipsSystem.Cell _Cell, int _ChipsCount, bool _RightHand, Action _OnStageChips, Action _OnTakeChips);

    public DealerStoreChipsAction(TDealer _Dealer, DealerChipTrayCollection2 _DealerTrays, PlayerAvatar _PlayerAvatar, ChipsSystem.Cell[] _Cells)
	{
		m_Dealer = _Dealer;
        m_DealerTrays = _DealerTrays;

		m_PlayerAatar = _PlayerAvatar;
		m_Cells = _Cells;
    }

	public override void Start()
	{
        // Works on a copy so that removing cells never changes the array passed in.
        m_CellsQueue = new List<ChipsSystem.Cell>(m_Cells);
        if (m_CellsQueue.Count == 0) {
            Pop();
            return;
        }

        TakeNextStack();
    }

    public override void Stop()
    {
        // Chips still in hand when the action stops are utilized rather than left attached to the
        // dealer.
        if (m_ChipsInHand != null) {
            foreach (var chip in m_ChipsInHand) {
                chip.Utilize();
            }
            m_ChipsInHand.Clear();
        }
    }

    public override void Update()
    {
    }
	
	public override void Abort()
	{
		m_Dealer.Reset();

        if (m_ChipsInHand != null)
        {
            foreach (ChipsSystem.Chip chip in m_ChipsInHand)
            {
                chip.Utilize();
            }
            m_ChipsInHand.Clear();
        }
    }

    public override void LateUpdate()
    {
        if (m_UnlinkChips)
        {
            m_UnlinkChips = false;
            foreach (var chip in m_ChipsInHand) {
                // Clearing the parent detaches the held chips from the dealer's hand.
                chip.Parent = null;
            }
        }
        if (m_LinkChips)
        {
            m_LinkChips = false;
            // Re-attaches every held chip, including ones just added, to the current hand at its
            // grip point.
            m_Dealer.LinkChips(m_ChipsInHand, m_RightHand);
            foreach (var chip in m_ChipsInHand) {
                chip.LocalPosition = Vector3.zero;
            }
        }
    }

    private void TakeNextStack()
    {
        int count;
        // A null cell means either nothing is left to collect or the next stack would not fit in
        // the hand.
        ChipsSystem.Cell cell = TryGetNextCell(out count);

        if (cell == null) {
            // If chips are held they go into the tray for the type of the last chip in the list,
            // which came from the earliest grab; with an empty hand the action is finished.
            if (m_ChipsInHand != null) {
                // Red is the fallback type when the list exists but is empty.
                ChipType type = (m_ChipsInHand != null && m_ChipsInHand.Count > 0) ? m_ChipsInHand[m_ChipsInHand.Count - 1].Type : ChipType.Red;
                m_TrayIndex = m_DealerTrays.GetTrayIndex(type, m_RightHand);

                m_DealerTrays[m_TrayIndex].ChipsCount = DESIRED_TRAY_CHIPS_COUNT - m_ChipsInHand.Count;
                DropChipsToTray(m_Dealer, m_TrayIndex, m_ChipsInHand.Count, OnStageChips);
            } else {
                Pop();
            }
            return;
        }

        if (m_ChipsInHand != null) {
            // While holding chips, the subclass decides whether to chain this grab. UnlinkChips
            // serves as its stage callback and OnTakeChips as its take callback.
            bool takeNextStack = DealerTakeNextStack(m_Dealer, cell, count, m_RightHand, UnlinkChips, () => OnTakeChips(m_RightHand, cell));

            if (takeNextStack) {
                // Only an accepted follow-up grab removes the cell here.
                m_CellsQueue.Remove(cell);
            } else {
                // A declined grab drops the current handful first. OnStageChips then empties the
                // hand and calls this method again, which retries the same cell with an empty
                // hand.
                ChipType type = m_ChipsInHand.Count > 0 ? m_ChipsInHand[m_ChipsInHand.Count - 1].Type : ChipType.Red;
                m_TrayIndex = m_DealerTrays.GetTrayIndex(type, m_RightHand);

                m_DealerTrays[m_TrayIndex].ChipsCount = DESIRED_TRAY_CHIPS_COUNT - m_ChipsInHand.Count;
                DropChipsToTray(m_Dealer, m_TrayIndex, m_ChipsInHand.Count, OnStageChips);

            }
        } else {
            // The first grab leaves the cell queued. Once its chips are removed, TryGetNextCell
            // either discards it as empty or returns it again if chips remain. The hand list is
            // created only when the grab actually happens.
            DealerTakeStack(m_Dealer, cell, count, _RightHand => {
                m_ChipsInHand = new List<ChipsSystem.Chip>();
                OnTakeChips(_RightHand, cell);
            });
        }
    }

    void OnTakeChips(bool _RightHand, ChipsSystem.Cell _Cell)
    {
        m_RightHand = _RightHand;
        if (m_ChipsInHand == null)
        {
            Pop();
            return;
        }
        // Removes the player's chips in this cell by their total cost, taking at most 8 chips.
        long amount = _Cell.ChipStack.GetTotalCostByOwner(m_PlayerAatar);
        List<ChipsSystem.Chip> chips = _Cell.ChipStack.RemoveChips(amount, m_PlayerAatar, DEALER_CHIPS_IN_HAND_LIMIT);
        // Newer chips are inserted at the front, so the last element still comes from the earliest
        // grab.
        m_ChipsInHand.InsertRange(0, chips);
        m_LinkChips = true;
        m_UnlinkChips = false;
        // Keeps going at once: it either grabs another cell or drops the handful.
        TakeNextStack();
    }

    void UnlinkChips()
    {
        m_UnlinkChips = true;
    }

    private ChipsSystem.Cell TryGetNextCell(out int _Count)
    {
        _Count = 0;
        int chipsInHandCount = (m_ChipsInHand == null) ? 0 : m_ChipsInHand.Count;
        // A full hand stops collecting until the next drop.
        if (chipsInHandCount >= DEALER_CHIPS_IN_HAND_LIMIT)
            return null;

        if (m_CellsQueue.Count <= 0)
            return null;

        while(m_CellsQueue.Count > 0)
        {
            ChipsSystem.Cell cell = m_CellsQueue[0];
            long cost = cell.ChipStack.GetTotalCostByOwner(m_PlayerAatar);
            // Cells with nothing owned by the player are discarded, and the loop moves on to the
            // next cell.
            if (cost <= 0)
            {
                m_CellsQueue.Remove(cell);
                continue;
            }
            List<ChipType> chipTypes = cell.ChipStack.GetChipTypes(cost, m_PlayerAatar, DEALER_CHIPS_IN_HAND_LIMIT);
            if (chipTypes.Count <= 0)
            {
                m_CellsQueue.Remove(cell);
                continue;
            }

            // The cell stays queued when its stack does not fit. Example: 5 chips held plus a
            // 4-chip stack is 9, which is over 8, so the handful is dropped first and the cell is
            // retried.
            if (chipsInHandCount + chipTypes.Count > DEALER_CHIPS_IN_HAND_LIMIT) {
                return null;
            }

            _Count = chipTypes.Count;

            return cell;
        }

        return null;
    }

    private void OnStageChips()
    {
        // Moves the held chips into the chosen tray, empties the hand, and continues with the next
        // cell.
        m_DealerTrays[m_TrayIndex].AddChips(m_ChipsInHand);
        m_ChipsInHand = null;
        TakeNextStack();
    }
}

/// <summary>
/// Ends once the condition returns true; it checks at Start and on every Update. A null condition
/// ends it at once, and an exception is logged and treated as met.
/// </summary>
public class DealerWaitForCondition : GameActions.GameAction
{
    private Func<bool> m_ExitCondition;

    public DealerWaitForCondition(Func<bool> _ExitCondition)
    {
        m_ExitCondition = _ExitCondition;
    }

    public override void Start()
    {
        CheckExitCondition();
    }

    public override void Stop()
    {
    }

    public override void Abort()
    {
    }

    public override void Update()
    {
        CheckExitCondition();
    }

    private void CheckExitCondition()
    {
        try {
            if (m_ExitCondition == null || m_ExitCondition())
                Pop();
        } catch (Exception e) {
            Print.LogError(e);
            Pop();
        }
    }
}

/// <summary>
/// Runs the player's hand-turn animation for three cards. All cards are linked to the hand on the
/// first take event and all are placed on the last place event.
/// </summary>
public class OpenPlayerCardsHandAction : GameActions.GameAction
{
    private const int CARD_COUNT = 3;

    private readonly PlayerHands m_Hands;
    private readonly PlayerCardHand m_CardHand;

    private HandTurnCardsAction m_HandAction;
    private bool m_Stopped;

    public OpenPlayerCardsHandAction(PlayerAvatar _Player, PlayerCardHand _CardHand)
    {
        m_Hands = _Player.Hands;
        m_CardHand = _CardHand;
    }

    public override void Start()
    {
        // The animation runs from the position of the last card to the position of the first card.
        m_HandAction = m_Hands.GetHandTurnCardsAction(CARD_COUNT, 
            m_CardHand.GetCardPosition(CARD_COUNT - 1, false), 
            m_CardHand.GetCardPosition(0, true));

        m_HandAction.CardTaked += OnCardTaked;
        m_HandAction.CardPlaced += OnCardPlaced;
        m_HandAction.Ended += OnActionEnded;

        m_HandAction.Start();
    }

    public override void Stop()
    {
        // Set before the inner action stops, so an Ended event raised while stopping does not pop
        // this action.
        m_Stopped = true;
        if (m_HandAction != null)
        {
            m_HandAction.Stop();

            m_HandAction.CardTaked -= OnCardTaked;
            m_HandAction.CardPlaced -= OnCardPlaced;
            m_HandAction.Ended -= OnActionEnded;
        }
    }

    public override void Update()
    {
    }

    public override void Abort()
    {
        // Unsubscribes before stopping, so events raised by Stop are not handled here.
        if (m_HandAction != null)
        {
            m_HandAction.CardTaked -= OnCardTaked;
            m_HandAction.CardPlaced -= OnCardPlaced;
            m_HandAction.Ended -= OnActionEnded;

            m_HandAction.Stop();
        }
    }

    private Card GetCardByIndex(int _Index)
    {
        return m_CardHand.GetCard(_Index);
    }

    private void OnCardTaked(int _Index)
    {
        // Only the first take event links the cards, and it links all three at once.
        if (_Index > 0)
            return;

        for (int i = 0; i < CARD_COUNT; ++i)
        {
            m_HandAction.LinkCard(GetCardByIndex(i), i);
        }
    }

    private void OnCardPlaced(int _Index)
    {
        // Only the event for the last card places the cards, and it places all three together.
        if (_Index != CARD_COUNT - 1)
            return;

        for (int i = 0; i < CARD_COUNT; ++i)
        {
            m_HandAction.PlaceCard(GetCardByIndex(i), i);
        }
    }

    private void OnActionEnded()
    {
        if (!m_Stopped)
        {
            Pop();
        }
    }
}
