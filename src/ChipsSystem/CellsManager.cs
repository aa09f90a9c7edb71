/*
 * Turns touch input over a table of cells into highlight changes and bet actions. A subclass calls
 * Init, which wraps every child transform in a Cell and subscribes to the screen's touch events. A
 * press on a cell highlights it and records a PressedInfo. The press becomes a dragged stack once
 * it has been held past BetsManager.DragChipDelay (checked in Update) or moved past
 * BetsManager.DragChipDistance (checked in OnTouchMove). Otherwise the release creates a bet.
 * Subclasses can claim touches through the Custom* hooks and restyle highlights through the
 * OnCellHighlight* hooks. Clearing InputEnabled drops all pending press and hover state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChipsSystem
{
    [Serializable]
    public class CellStyle
    {
        [SerializeField] private Color m_ColorWinGreen;
        [SerializeField] private Color m_ColorWinBlue;
        [SerializeField] private Color m_ColorClick;
        [SerializeField] private Color m_ColorClickDisabled;

        private CellStyle(Color _ColorWinGreen, Color _ColorWinBlue, Color _ColorClick, Color _ColorClickDisabled)
        {
            m_ColorWinGreen = _ColorWinGreen;
            m_ColorWinBlue = _ColorWinBlue;
            m_ColorClick = _ColorClick;
            m_ColorClickDisabled = _ColorClickDisabled;
        }

        /// <summary>
        /// Builds a new instance on every access, so managers that take the default never share one
        /// style object.
        /// </summary>
        public static CellStyle Default
        {
            get
            {
                return new CellStyle(
                    new Color32(175, 224, 112, 128),
                    new Color32(143, 196, 219, 179),
                    new Color32(143, 196, 219, 128),
                    new Color32(255, 128, 128, 128)
                );
            }
        }

        /// <summary>
        /// Any type without its own colour, such as NONE, maps to fully transparent white, so the
        /// cell shows no tint.
        /// </summary>
        public Color GetHighlightColorByType(Cell.CellHighlightType _HighlightType)
        {
            switch (_HighlightType)
            {
                case Cell.CellHighlightType.WIN_GREEN:
                    return m_ColorWinGreen;
                case Cell.CellHighlightType.WIN_BLUE:
                    return m_ColorWinBlue;
                case Cell.CellHighlightType.CLICK:
                    return m_ColorClick;
                case Cell.CellHighlightType.CLICK_DISABLED:
                    return m_ColorClickDisabled;
                default:
                    return new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
        }
    };

    public abstract class CellsManager : MonoBehaviour
    {
        [SerializeField] protected ChipsFactory m_ChipsFactory;
        [SerializeField] protected float m_ChipScale;
        /// <summary>
        /// Holds the highlight colours handed to every cell built by CreateCell.
        /// </summary>
        [SerializeField] protected CellStyle m_CellStyle = CellStyle.Default;

        private TouchScreen m_Screen;
        private GUICamera m_Camera;
        private readonly List<Cell> m_Cells = new List<Cell>();
        private Cell m_HoveredCell;
        /// <summary>
        /// A null Cell here means no press is pending. Update and OnTouchMove act only while it
        /// names a cell.
        /// </summary>
        private PressedInfo m_PressedInfo;
        /// <summary>
        /// Starts false, so touches are ignored until a caller enables input.
        /// </summary>
        private bool m_InputEnabled;
        private BetsManager m_BetsManager;

        protected CellsManager()
        {
        }

        public IEnumerable<Cell> Cells
        {
            get { return m_Cells; }
        }

        public float ChipScale
        {
            get
            {
                return m_ChipScale;
            }
        }

        public Plane Plane
        {
            get;
            private set;
        }

        public bool InputEnabled
        {
            get
            {
                return m_InputEnabled;
            }
            set
            {
                // Disabling input also clears the hover highlight and pending press. Without that,
                // a press held at that moment could still start a stack from Update.
                m_InputEnabled = value;
                if (!value)
                {
                    ResetControl();
                }
            }
        }

        //------------------------------------------------------------------

        private void Awake()
        {
            // Create parallel plane for screen-world-point conversion
            Plane = new Plane(transform.up, transform.position);
        }

        /// <summary>
        /// Long-press path. Example: with a press at Time.time 2.0 and a DragChipDelay of 0.5, the
        /// stack is created on the first frame after 2.5.
        /// </summary>
        private void Update()
        {
            // Cell held long enough: start dragging a stack
            if (m_PressedInfo.Cell != null && m_PressedInfo.Time + BetsManager.DragChipDelay < Time.time)
            {
                m_BetsManager.OnCreateStack(m_PressedInfo.Cell, m_PressedInfo.Point);
                // Clearing the press makes the stack fire only once per press. It also stops the
                // later release from being treated as a second long press.
                m_PressedInfo = new PressedInfo(null, Vector2.zero, 0f);
            }
        }

        private void OnDestroy()
        {
            // Init may never have run, in which case there are no handlers to remove.
            if (m_Screen.IsNotNULL())
            {
                m_Screen.OnTouchDown -= OnTouchDown;
                m_Screen.OnTouchUp -= OnTouchUp;
                m_Screen.OnTouchMove -= OnTouchMove;
            }
        }

        public void ResetControl()
        {
            if (m_HoveredCell != null)
            {
                // Passes false because this reset is not a release, so overrides can tell it apart
                // from a touch-up.
                OnCellHighlightReset(m_HoveredCell, false);
            }
            m_HoveredCell = null;
            m_PressedInfo = new PressedInfo(null, Vector2.zero, 0f);
        }

        private struct PressedInfo
        {
            public PressedInfo(Cell _Cell, Vector2 _Point, float _Time) : this()
            {
                Cell = _Cell;
                Point = _Point;
                Time = _Time;
            }

            public Cell Cell { get; private set; }
            public Vector2 Point { get; private set; }
            public float Time { get; private set; }
        }

        public virtual void ShowError(Cell _Cell, AvailableBet.ErrorDescr _Error)
        {

        }

        /// <summary>
        /// Must run before any touch arrives: the handlers use m_BetsManager and m_Camera without
        /// checks.
        /// </summary>
        protected  void Init(BetsManager _BetsManager, TouchScreen _Screen, GUICamera _Camera, IChipExchanger _ChipExchanger)
        {
            // Initialize current component
            m_BetsManager = _BetsManager;
            m_Screen = _Screen;
            m_Camera = _Camera;
            // Create cells array
            foreach (Transform child in transform)
            {
                Cell cell = CreateCell(child, _ChipExchanger);
                // An override of CreateCell may return null for a child it does not treat as a
                // cell; such children are skipped.
                if (cell != null)
                {
                    m_Cells.Add(cell);
                }
            }
            // Connect events
            m_Screen.OnTouchDown += OnTouchDown;
            m_Screen.OnTouchUp += OnTouchUp;
            m_Screen.OnTouchMove += OnTouchMove;
        }

        /// <summary>
        /// Attaches a Cell to the child and gives it the child's MeshRenderer and world pose. It
        /// also passes the manager's chip scale and style.
        /// </summary>
        protected virtual Cell CreateCell(Transform _Transform, IChipExchanger _ChipExchanger)
        {
            Cell cell = _Transform.gameObject.AddComponent<Cell>();
            cell.Init(
                m_ChipsFactory, 
                _Transform.GetComponent<MeshRenderer>(),
                _Transform.position, 
                _Transform.rotation, 
                _ChipExchanger,
                10,
                m_ChipScale,
                m_CellStyle);
            return cell;
        }

        /// <summary>
        /// The three Custom hooks return true when a subclass has handled the touch itself. The
        /// default handling for that touch is then skipped.
        /// </summary>
        protected virtual bool CustomCellTouchUp(Cell _Cell)
        {
            return false;
        }
        protected virtual bool CustomCellTouchDown(Cell _Cell)
        {
            return false;
        }
        protected virtual bool CustomCellTouchMove(Cell _Cell)
        {
            return false;
        }
        protected virtual void OnCellHighlightClick(Cell _Cell)
        {
            if (_Cell != null)
            {
                _Cell.SetHighlightType(GetCellHighlightType(_Cell));
            }
        }
        /// <summary>
        /// Fades the cell back to no highlight over 0.2 seconds. The base ignores _TouchUp, which
        /// tells a release apart from the finger leaving the cell.
        /// </summary>
        protected virtual void OnCellHighlightReset(Cell _Cell, bool _TouchUp)
        {
            if (_Cell != null)
            {
                _Cell.SetHighlightType(Cell.CellHighlightType.NONE, 0.2f, EaseFunction.EaseInOutQuad);
            }
        }

        protected Cell.CellHighlightType GetCellHighlightType(Cell _Cell)
        {
            return m_BetsManager.GetCellClickType(_Cell);
        }

        /// <summary>
        /// Looks only at the first raycast hit. If that hit is not a Cell, or is a cell with input
        /// disabled, the result is null, even when another cell lies behind it.
        /// </summary>
        private Cell FindTouchCell(Vector2 _ScreenPos)
        {
            CollisionManager.HitInfo[] raycast = m_Camera.RaycastAll(_ScreenPos);
            if (raycast != null && raycast.Length > 0 && raycast[0].Collision != null)
            {
                Cell cell = raycast[0].Collision.transform.GetComponent<Cell>(); 
                if ((cell != null) && cell.InputEnabled)
                {
                    return cell;
                }
            }
            return null;
        }
        private void OnTouchDown(UIEvent _Event)
        {
            if (_Event.Type == UIEventType.Used)
                return;

            if (!InputEnabled)
            {
                return;
            }
            m_HoveredCell = FindTouchCell(_Event.Position);
            if (null != m_HoveredCell)
            {
                OnCellHighlightClick(m_HoveredCell);
                // Marks the event as consumed. This handler itself returns early for events
                // already marked Used.
                _Event.Type = UIEventType.Used;

                // A press is recorded only when no subclass claimed it. A claimed press can
                // therefore never become a long-press or drag stack.
                m_PressedInfo = CustomCellTouchDown(m_HoveredCell)
                    ? new PressedInfo(null, Vector2.zero, 0f)
                    : new PressedInfo(m_HoveredCell, _Event.Position, Time.time);
            }
            else
            {
                m_PressedInfo = new PressedInfo(null, Vector2.zero, 0f);
            }
        }

        private void OnTouchUp(UIEvent _Event)
        {
            if (!InputEnabled)
            {
                return;
            }
            if (m_HoveredCell != null)
            {
                OnCellHighlightReset(m_HoveredCell, true);
            }
            m_HoveredCell = null;

            // The hit is looked up again at the release point. A release over no enabled cell
            // gives null, and that null is still passed to the hook and to OnCreateBet.
            Cell cell = FindTouchCell(_Event.Position);
            if (!CustomCellTouchUp(cell))
            {
                // Create bet on the cell
                m_BetsManager.OnCreateBet(cell);
            }

            // Clears the press so Update cannot start a stack after the finger is lifted.
            m_PressedInfo = new PressedInfo(null, Vector2.zero, 0f);
        }
        private void OnTouchMove(UIEvent _Event)
        {
            if (!InputEnabled)
            {
                return;
            }

            Cell cell = FindTouchCell(_Event.Position);

            // Moves the highlight when the finger crosses into another cell or off all cells. The
            // old cell fades out before the new one lights up.
            if (m_HoveredCell != cell)
            {
                if (m_HoveredCell != null)
                {
                    OnCellHighlightReset(m_HoveredCell, false);
                    m_HoveredCell = null;
                }
                if (cell != null)
                {
                    m_HoveredCell = cell;
                    OnCellHighlightClick(m_HoveredCell);
                }
            }
            if (cell != null && !CustomCellTouchMove(cell))
            {
                // Drag path. It applies only while the finger is still over the same cell that was
                // pressed.
                if (m_PressedInfo.Cell == cell)
                {
                    Vector3 point1 = m_PressedInfo.Point, point2 = _Event.Position;
                    Vector2 firstScreenPos = (Vector2)UICamera.Camera.WorldToScreenPoint(point1);
                    Vector2 secondScreenPos = (Vector2)UICamera.Camera.WorldToScreenPoint(point2);
                    float pxDist = (firstScreenPos - secondScreenPos).magnitude;
                    // Converts the pixel distance to world units. Example: a 40-pixel move with
                    // pixelSize 0.01 gives 0.4, which is compared against DragChipDistance.
                    float distance = pxDist * UICamera.pixelSize;
                    if (distance > BetsManager.DragChipDistance)
                    {
                        m_BetsManager.OnCreateStack(cell, _Event.Position);
                        m_PressedInfo = new PressedInfo(null, Vector2.zero, 0f);
                    }
                }
            }
            // Called on every move while input is enabled, whether or not a cell is hit. This lets
            // an already dragged stack follow the finger.
            m_BetsManager.OnMoveStack(_Event.Position);
        }
    }
}
