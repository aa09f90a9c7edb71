/*
 * Manages chip betting on a table of cells, one dragged stack at a time. Init sets up the child
 * ChipsFactory and gives every child PlayerAvatar the shared factory, tray, screen, camera and
 * this manager. A BetControl must be attached before input reaches the handlers. OnCreateChip
 * takes a new chip from the tray and OnCreateStack picks up a player's chips from a cell; either
 * one creates the single DraggedStack. OnMoveStack moves its target, Update animates it, and
 * OnCreateBet drops it on a cell, sends it to the tray, or returns it, raising OnBetCanceled and
 * OnBetCreated. The show and hide methods share PlayerShown and HidePlayers and pass the change to
 * every cell's main stack.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ChipsSystem
{
    public class BetsManager : MonoBehaviour
    {

        /// <summary>
        /// Used as the stack limit for dragged stacks and as the limit passed to RemoveChips when
        /// chips are picked up from a cell.
        /// </summary>
        private const int STACK_CHIPS_LIMIT = 10;

        [SerializeField]
        private ChipsAnimParams m_AnimParams;
        /// <summary>
        /// Null until Players is first read, then cached.
        /// </summary>
        private PlayerAvatar[] m_Players;
        private ChipsFactory m_ChipsFactory;
        private IChipInfoProvider m_ChipInfo;

        private GUICamera m_Camera;
        private CellsManager m_CellsManager;
        private BetControl m_BetControl;

        /// <summary>
        /// The drag in progress. While it is set, OnCreateChip and OnCreateStack return at once, so
        /// there is only ever one drag.
        /// </summary>
        private DraggedStack m_DraggedStack;

        public event System.Action<PlayerAvatar, BetInfo> OnBetCreated;
        public event System.Action<PlayerAvatar, BetInfo> OnBetCanceled;

        public PlayerAvatar[] Players
        {
            get
            {
                // The first read collects PlayerAvatar children and caches them, so avatars added
                // later are not included.
                return m_Players = m_Players ?? GetComponentsInChildren<PlayerAvatar>();
            }
        }

        private bool BetControlEnabled
        {
            get
            {
                // Input handlers do nothing unless a control is attached and reports itself
                // active.
                return (m_BetControl != null) && m_BetControl.IsActive;
            }
        }

        /// <summary>
        /// Scales with screen width: a width of 1080 gives 0.02 × 1080 = 21.6.
        /// </summary>
        public static float DragChipDistance { get { return 0.02f * UICamera.GetScreenWidth(); } }

        public static float DragChipDelay { get { return 0.2f; } }

        public ChipsFactory ChipsFactory { get { return m_ChipsFactory; } }

        protected bool HasDraggedStack { get { return m_DraggedStack != null; } }

        public bool HidePlayers { get; private set; }
        /// <summary>
        /// True only when no single player is selected and chips are not hidden. The three show and
        /// hide methods keep these two values consistent.
        /// </summary>
        public bool ShowAllPlayers { get { return PlayerShown == null && !HidePlayers; } }

        public PlayerAvatar PlayerShown { get; private set; }

        /// <summary>
        /// Hook for derived managers. It runs every frame before the dragged stack is moved.
        /// </summary>
        protected virtual void DoUpdate()
        {

        }

        void Update()
        {

            DoUpdate();

            if (m_DraggedStack != null)
            {
                // Moves the drag each frame. OnMoveStack only changes where it is heading.
                m_DraggedStack.UpdatePosition();
            }
        }

        void OnDestroy()
        {
            // Passing the current control makes the equality check in DeattachBetControl succeed,
            // so cell input is turned off and any drag is sent back.
            DeattachBetControl(m_BetControl);
        }

        /// <summary>
        /// Must run before the cell and chip methods, because m_CellsManager and m_ChipsFactory are
        /// set only here.
        /// </summary>
        public void Init(IChipInfoProvider _ChipInfo, TouchScreen _Screen, GUICamera _Camera, CellsManager _CellsManager, GameSoundStore _SoundStore)
        {

            m_CellsManager = _CellsManager;
            m_Camera = _Camera;
            m_ChipInfo = _ChipInfo;

            m_ChipsFactory = GetComponentInChildren<ChipsFactory>();

            // The factory is set up before the players, since each player receives it.
            m_ChipsFactory.Init(_ChipInfo);

            var trayMaster = GetComponentInChildren<TrayMaster>();

            // init players
            foreach (var p in Players)
            {
                p.Init(
                    m_ChipsFactory,
                    trayMaster,
                    _Screen,
                    _Camera,
                    new DefaultChipExchanger(_ChipInfo),
                    _ChipInfo,
                    this,
                    _SoundStore,
                    m_AnimParams);

            }
        }

        public PlayerAvatar GetPlayer(int _Place)
        {

            // Seats outside the array log an error and return null rather than throwing, so
            // callers must check for null.
            if ((_Place < 0) || (_Place >= Players.Length))
            {
                Print.LogError("Invalid player place: " + _Place);
                return null;
            }

            return Players[_Place];
        }

        /// <summary>
        /// Clears the by owner.
        /// </summary>
        /// <param name="_Cell">_Cell.</param>
        /// <param name="_Player">_Player.</param>
        public void ClearByOwner(Cell _Cell, PlayerAvatar _Player)
        {

            // Removes the player's chips from the won stacks first, then from the main bet stack.
            // Other owners' chips are left in place.
            foreach (var stack in _Cell.WonChipStacks)
            {
                stack.RemoveByOwner(_Player);
            }

            _Cell.ChipStack.RemoveByOwner(_Player);

        }

        public void ClearByOwner(PlayerAvatar _Player)
        {

            // Does the same removal as the single-cell overload for every cell.
            foreach (var cell in m_CellsManager.Cells)
            {

                foreach (var stack in cell.WonChipStacks)
                {
                    stack.RemoveByOwner(_Player);
                }

                cell.ChipStack.RemoveByOwner(_Player);
            }

        }

        /// <summary>
        /// A null player falls back to showing every player. Otherwise it redraws only when the
        /// selection changes, chips are hidden, or _Force is set; a second call with the same
        /// player and no force does nothing.
        /// </summary>
        public void ShowSinglePlayerChips(PlayerAvatar _Player, bool _Animate, bool _Force = false)
        {
            if (_Player == null)
            {
                ShowAllPlayersChips(_Animate, _Force);
            }
            else if (PlayerShown != _Player || HidePlayers || _Force)
            {

                HidePlayers = false;

                PlayerShown = _Player;

                foreach (var cell in m_CellsManager.Cells)
                {
                    cell.ChipStack.ShowSinglePlayerChips(_Player, _Animate);
                }
            }
        }

        public void ShowAllPlayersChips(bool _Animate, bool _Force = false)
        {
            // Skips the work when all players are already shown and nothing is hidden, unless
            // forced.
            if (PlayerShown != null || HidePlayers || _Force)
            {

                HidePlayers = false;

                PlayerShown = null;

                foreach (var cell in m_CellsManager.Cells)
                {
                    cell.ChipStack.ShowAllPlayersChips(_Animate);
                }
            }
        }

        public void HideAllPlayersChips(bool _Animate)
        {
            // Hiding does nothing if chips are already hidden. A later show call clears
            // HidePlayers.
            if (!HidePlayers)
            {

                HidePlayers = true;
                PlayerShown = null;

                foreach (var cell in m_CellsManager.Cells)
                {
                    cell.ChipStack.HideAllChips(_Animate);
                }
            }
        }

        /// <summary>
        /// Replaces any earlier control without detaching it. A null control leaves cell input as
        /// it was.
        /// </summary>
        public void AttachBetControl(BetControl _BetControl)
        {
            m_BetControl = _BetControl;

            if (m_BetControl != null)
            {
                // enable cells collider :
                m_CellsManager.InputEnabled = true;
            }
        }

        public void DeattachBetControl(BetControl _BetControl)
        {
            // Only the control that is currently attached can detach, so an older control cannot
            // turn off input for a newer one.
            if (m_BetControl == _BetControl)
            {
                m_BetControl = null;

                // disable cells collider:
                if (m_CellsManager != null)
                {
                    m_CellsManager.InputEnabled = false;
                }

                // Clears the cells' control state and sends any dragged chips back to where they
                // came from.
                ResetControl();
            }
        }

        public void ResetControl()
        {

            if (m_CellsManager != null)
            {
                m_CellsManager.ResetControl();
            }

            if (m_DraggedStack != null)
            {
                ReturnDraggedStack();
            }
        }

        /// <summary>
        /// Picks the highlight for a cell under the pointer. It gives NONE with no cell or no
        /// active control, and CLICK_DISABLED for disabled cells. Otherwise the result depends on
        /// whether GetAvailableBet reports an error.
        /// </summary>
        public Cell.CellHighlightType GetCellClickType(Cell _Cell)
        {
            if (_Cell == null)
            {
                return Cell.CellHighlightType.NONE;
            }

            if (!BetControlEnabled)
            {
                return Cell.CellHighlightType.NONE;
            }

            if (_Cell.BackgroundType == Cell.CellBackgroundType.DISABLED)
            {
                return Cell.CellHighlightType.CLICK_DISABLED;
            }

            var fromCell = m_DraggedStack != null ? m_DraggedStack.CellFrom : null;
            // Hovering back over the source cell is always a valid drop, because dropping there
            // just returns the chips.
            if (fromCell != null && _Cell.Equals(fromCell))
            {
                return Cell.CellHighlightType.CLICK;
            }

            // With no drag, long.MaxValue is passed as the amount, and GetAvailableBet decides
            // whether the cell accepts it.
            var availableBet = GetAvailableBet(m_BetControl.Player, _Cell, m_DraggedStack != null ? m_DraggedStack.Amount : long.MaxValue, fromCell);

            return availableBet.HasError ? Cell.CellHighlightType.CLICK_DISABLED : Cell.CellHighlightType.CLICK;
        }

        public void OnCreateChip(ChipType _ChipType, Vector3 _Position, Quaternion _Rotation, Vector2 _Target)
        {
            if (!BetControlEnabled)
            {
                return;
            }

            if (m_DraggedStack != null)
            {
                return; // block multitouch
            }

            var chips = new List<Chip>();

            // One chip, owned by the control's player, with its cost looked up by type.
            chips.Add(m_ChipsFactory.InstantiateChip(_ChipType, m_ChipInfo.GetChipCostByType(_ChipType), m_BetControl.Player, m_CellsManager.ChipScale));

            // A null source cell marks a drag from the tray, so returning it sends the chips to
            // the tray rather than to a cell.
            m_DraggedStack = new DraggedStack(
                null,
                CreateChipStack(chips, _Rotation),
                m_BetControl.Player,
                _Position,
                m_Camera.ScreenPointToPointOnPlane(_Target, m_CellsManager.Plane)
            );

            // Places the stack at its start position right away instead of waiting for the next
            // Update.
            m_DraggedStack.UpdatePosition();
        }

        /// <summary>
        /// Handles a drop or a tap. With a drag, the chips move to a new cell, go to the tray, or
        /// go back to their source. With no drag, a bet of the control's amount is placed from the
        /// tray on the tapped cell.
        /// </summary>
        public void OnCreateBet(Cell _Cell)
        {
            if (!BetControlEnabled)
            {
                return;
            }

            if (m_DraggedStack != null)
            {
                // A drop on another cell, or on no cell (null), counts as a move. A drop on the
                // source cell returns the chips.
                if (_Cell != m_DraggedStack.CellFrom)
                {
                    // move to new cell:
                    var amount = m_DraggedStack.Amount;

                    if (m_DraggedStack.CellFrom != null)
                    {
                        // The original bet is cancelled first. Its chips already left that cell
                        // when OnCreateStack removed them.
                        InvokeBetCanceled(m_BetControl.Player, new BetInfo(m_DraggedStack.CellFrom, m_DraggedStack.Amount));
                    }

                    // A null cell means the drop landed off the table. INVALID sends the chips to
                    // the tray.
                    var availableBet = _Cell == null ? AvailableBet.INVALID : GetAvailableBet(m_BetControl.Player, _Cell, amount, null);

                    // An invalid result goes to the tray without a message. A valid result with an
                    // error shows the error on the cell, then goes to the tray.
                    if (availableBet.HasError || (!availableBet.IsValid))
                    {
                        if (availableBet.IsValid)
                        {
                            m_CellsManager.ShowError(_Cell, availableBet.Error);
                        }

                        m_BetControl.Player.MoveStacksToTray(new List<StackActionInfo>() { new StackActionInfo(m_DraggedStack.Stack, m_DraggedStack.Amount) }, false, true, null, m_DraggedStack.Utilize);

                    }
                    else
                    {

                        // The bet uses availableBet.Amount, which GetAvailableBet can set
                        // differently from the dragged amount.
                        var bet = new BetInfo(_Cell, availableBet.Amount);
                        InvokeBetCreated(m_BetControl.Player, bet);
                        m_BetControl.Player.CreateBetFromStack(bet, m_DraggedStack.Stack, false, null, m_DraggedStack.Utilize);
                    }

                }
                else
                {
                    // the same cell, return chips:
                    ReturnDraggedStack();
                }

                // Cleared on every path. ReturnDraggedStack has already cleared it on the
                // same-cell path.
                m_DraggedStack = null;

            }
            else if (_Cell != null)
            {

                // A tap with no drag bets the control's current amount from the tray.
                var availableBet = GetAvailableBet(m_BetControl.Player, _Cell, m_BetControl.Amount, null);

                // Invalid results are dropped here without any message.
                if (availableBet.IsValid)
                {

                    if (availableBet.HasError)
                    {
                        m_CellsManager.ShowError(_Cell, availableBet.Error);
                    }
                    else
                    {
                        var bet = new BetInfo(_Cell, availableBet.Amount);
                        InvokeBetCreated(m_BetControl.Player, bet);
                        m_BetControl.Player.CreateBetFromTray(bet, false);
                    }
                }
            }
        }

        public void OnCreateStack(Cell _Cell, Vector2 _Point)
        {
            if (!BetControlEnabled)
            {
                return;
            }

            // Chips cannot be picked up while the player has actions in progress.
            if (m_BetControl.Player.HasActions)
            {
                return; // disable any interactions if the player is working
            }

            if (m_DraggedStack != null)
            {
                return; // block multitouch
            }

            // Only the player's own stake on the cell can be picked up. Zero or less means there
            // is nothing to drag.
            var amount = GetCancelableBet(m_BetControl.Player, _Cell);

            if (amount <= 0)
            {
                return;
            }

            m_DraggedStack = new DraggedStack(
                _Cell,
                CreateChipStack(_Cell.ChipStack.RemoveChips(amount, m_BetControl.Player, STACK_CHIPS_LIMIT), _Cell.Rotation),
                m_BetControl.Player,
                _Cell.ChipStack.Position,
                m_Camera.ScreenPointToPointOnPlane(_Point, m_CellsManager.Plane)
            );

            m_DraggedStack.UpdatePosition();

            // Highlights the source cell as a valid drop, because GetCellClickType treats the
            // drag's source cell as clickable. It fades in over 0.3.
            _Cell.SetHighlightType(GetCellClickType(_Cell), 0.3f);
        }

        public void OnMoveStack(Vector2 _Point)
        {

            if (m_DraggedStack != null)
            {
                // Only changes the target. UpdatePosition moves the stack there on the next frame.
                m_DraggedStack.SetTargetBasePosition(m_Camera.ScreenPointToPointOnPlane(_Point, m_CellsManager.Plane));
            }
        }

        /// <summary>
        /// The base rule accepts the requested amount as it is. Derived managers override it to
        /// reject or adjust bets.
        /// </summary>
        protected virtual AvailableBet GetAvailableBet(PlayerAvatar _Player, Cell _Cell, long _Amount, Cell _FromCell = null)
        {
            return new AvailableBet(_Amount);
        }

        protected virtual long GetCancelableBet(PlayerAvatar _Player, Cell _Cell)
        {
            // The base rule allows the player's whole stake on the cell to be picked up.
            return _Cell.ChipStack.GetTotalCostByOwner(_Player);
        }

        private void ReturnDraggedStack()
        {
            var dragged = m_DraggedStack;
            if (dragged == null)
            {
                return;
            }
            // The field is cleared before Return, so anything triggered during the return no
            // longer sees a drag in progress.
            m_DraggedStack = null;

            dragged.Return();
        }

        private ChipStack CreateChipStack(List<Chip> _Chips, Quaternion _Rotation)
        {
            // The temporary stack is a child of this manager. It uses a FulFillChipExchanger and
            // passes no label or sort function.
            var chipStack = m_ChipsFactory.InstantiateStack(transform, Vector3.zero, _Rotation, STACK_CHIPS_LIMIT, new FulFillChipExchanger(m_ChipInfo), m_CellsManager.ChipScale, null, null);
            chipStack.AddChips(_Chips);
            // The dragged stack is drawn without a shadow.
            chipStack.HasShadow = false;

            return chipStack;
        }

        private void InvokeBetCreated(PlayerAvatar _Player, BetInfo _Bet)
        {
            // The null check covers events that have no subscribers.
            if (OnBetCreated != null)
            {
                OnBetCreated(_Player, _Bet);
            }
        }

        private void InvokeBetCanceled(PlayerAvatar _Player, BetInfo _Bet)
        {
            if (OnBetCanceled != null)
            {
                OnBetCanceled(_Player, _Bet);
            }
        }

        /// <summary>
        /// Holds a dragged stack, the cell it came from (null when it came from the tray), and its
        /// owner. Over the first 0.15 it eases the stack from its start position and lifts it by a
        /// fixed offset; after that the stack follows the target directly.
        /// </summary>
        private class DraggedStack
        {
            private const float OFFSET_ANIMATION_TIME = 0.15f;

            public DraggedStack(Cell _CellFrom, ChipStack _Stack, PlayerAvatar _Player, Vector3 _StartPosition, Vector3 _TargetPosition)
            {

                mCreationTime = Time.time;

                m_StartStackPosition = _StartPosition;
                m_TargetBaseStackPosition = _TargetPosition;

                CellFrom = _CellFrom;
                Stack = _Stack;

                mPlayer = _Player;

            }

            public Cell CellFrom { get; private set; }

            public ChipStack Stack { get; private set; }

            /// <summary>
            /// Recomputed from the stack on every read, so it always matches the chips the stack
            /// holds now.
            /// </summary>
            public long Amount { get { return Stack.GetTotalCostByOwner(mPlayer); } }

            public void SetTargetBasePosition(Vector3 _Position)
            {
                m_TargetBaseStackPosition = _Position;
            }

            public void UpdatePosition()
            {

                // Skips work once the stack sits at its target. The first call never skips,
                // because the current offset starts at zero and the target offset does not.
                if (m_CurrentStackOffset == m_TargetStackOffset && m_CurrentBaseStackPosition == m_TargetBaseStackPosition)
                {
                    return;
                }

                var time = Time.time - mCreationTime;

                // For example, 0.075 after creation gives phase 0.5, which goes into the ease for
                // both the base position and the lift.
                if (time > OFFSET_ANIMATION_TIME)
                {
                    UpdateStackPosition(m_TargetBaseStackPosition, m_TargetStackOffset);
                }
                else
                {
                    var phase = Mathf.Clamp01(time / OFFSET_ANIMATION_TIME);

                    UpdateStackPosition(
                        EaseFunction.Default.Get(m_StartStackPosition, m_TargetBaseStackPosition, phase),
                        EaseFunction.Default.Get(Vector3.zero, m_TargetStackOffset, phase)
                    );
                }

            }

            /// <summary>
            /// Sends the chips back as a bet on the source cell, or to the tray when the drag
            /// started there. In both cases Utilize is passed as the callback.
            /// </summary>
            public void Return()
            {
                if (CellFrom != null)
                {
                    mPlayer.CreateBetFromStack(new BetInfo(CellFrom, Amount), Stack, false, null, Utilize);
                }
                else
                {
                    mPlayer.MoveStacksToTray(new List<StackActionInfo>() { new StackActionInfo(Stack, Amount) }, false, true, null, Utilize);
                }

            }

            /// <summary>
            /// Handed to the player's move methods as the callback that utilizes this temporary
            /// stack.
            /// </summary>
            public void Utilize()
            {
                Stack.Utilize();
            }

            private void UpdateStackPosition(Vector3 _Position, Vector3 _Offset)
            {

                m_CurrentBaseStackPosition = _Position;
                m_CurrentStackOffset = _Offset;

                // The stack is drawn at its base position plus the current lift offset.
                Stack.Position = _Position + _Offset;
            }

            private readonly Vector3 m_StartStackPosition;

            private Vector3 m_CurrentBaseStackPosition;
            private Vector3 m_TargetBaseStackPosition;

            /// <summary>
            /// Lifts the stack 0.5 up and moves it 0.1 against forward, measured from the pointer's
            /// point on the plane.
            /// </summary>
            private readonly Vector3 m_TargetStackOffset = 0.5f * Vector3.up - Vector3.forward * 0.1f;
            private Vector3 m_CurrentStackOffset = Vector3.zero;

            private readonly float mCreationTime;

            private readonly PlayerAvatar mPlayer;
        }
    }
}
