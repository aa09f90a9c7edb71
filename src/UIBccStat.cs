/*
 * Draws a baccarat result road as a grid of styled square images inside a horizontally scrolling
 * area. Create stores the styles and stat info and builds the background, the draggable and the
 * items group. CreateStat then passes every result to CreateDragon, which picks a style and a grid
 * position through GetNextPos and records it in the Dragon model. UpdateNodes makes the image grid
 * m_NodeItems match that model. UpdateStat clears the model and m_LastPos and rebuilds, reusing
 * images whose style is unchanged; AddValue places one more result and creates a single image for
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Holds a Dragon model of grid cells and the UIImage grid that renders it; the two are indexed
/// differently once only the last columns are shown.
/// </summary>
public class UIBccStat : UINode
{
    /// <summary>
    /// Source of the results; CreateStat reads Values[i].Types[j], and each inner list is one
    /// placed cell.
    /// </summary>
    BaccaratStatInfo.Stat m_StatInfo;
    UIDraggable m_Scroll;
    BaccaratStatInfo.StatType m_StatType;

    UIStyle m_PWinStyle;
    UIStyle m_BWinStyle;
    UIStyle m_TWinStyle;
    UIStyle m_PWin_PP_Style;
    UIStyle m_PWin_BP_Style;
    UIStyle m_PWin_PP_BP_Style;
    UIStyle m_BWin_PP_Style;
    UIStyle m_BWin_BP_Style;
    UIStyle m_BWin_PP_BP_Style;
    UIStyle m_TWin_PP_Style;
    UIStyle m_TWin_BP_Style;
    UIStyle m_TWin_PP_BP_Style;

    /// <summary>
    /// Grid model indexed by absolute column and row; the image grid is indexed by column minus
    /// StartCell.
    /// </summary>
    Dragon m_Dragon;

    UINode m_Bg;
    UINode m_LastColumnNode = null;
    /// <summary>
    /// Rendered images by display column and row; a null entry means no image at that slot.
    /// </summary>
    List<List<UIImage>> m_NodeItems;

    /// <summary>
    /// A value above 0 limits the model to the last columns through Dragon.Restrict, and any
    /// negative value makes UpdateNodes scroll to the end; 0 does neither.
    /// </summary>
    int m_ShowOnlyLastCellsCount;

    UINode m_ItemsGroup;

    public static UIBccStat Create(UINode _Group, string _ID, Rect _Rect, BaccaratStatInfo.Stat _Stat, BaccaratStatInfo.StatType _StatType,
        UIStyle _BackgroundStyle,
        UIStyle _PWinStyle,
        UIStyle _BWinStyle,
        UIStyle _TWinStyle,
        UIStyle _PWin_PP_Style = null,
        UIStyle _PWin_BP_Style = null,
        UIStyle _PWin_PP_BP_Style = null,
        UIStyle _BWin_PP_Style = null,
        UIStyle _BWin_BP_Style = null,
        UIStyle _BWin_PP_BP_Style = null,
        UIStyle _TWin_PP_Style = null,
        UIStyle _TWin_BP_Style = null,
        UIStyle _TWin_PP_BP_Style = null,
        int _ShowOnlyLastCellsCount = -1)
    {
        // The factory only instantiates the node; all setup happens in the instance Create.
        UIBccStat result = UITools.CreateObject<UIBccStat>(_Group, _ID);
        
        result.Create(_Rect, _Stat, _StatType, _BackgroundStyle, _PWinStyle, _BWinStyle, _TWinStyle,
            _PWin_PP_Style, _PWin_BP_Style, _PWin_PP_BP_Style,
            _BWin_PP_Style, _BWin_BP_Style, _BWin_PP_BP_Style,
            _TWin_PP_Style, _TWin_BP_Style, _TWin_PP_BP_Style, _ShowOnlyLastCellsCount);

        return result;
    }

    public void Create(Rect _Rect, BaccaratStatInfo.Stat _StatInfo, BaccaratStatInfo.StatType _StatType,
        UIStyle _BackgroundStyle, 
        UIStyle _PWinStyle, 
        UIStyle _BWinStyle,
        UIStyle _TWinStyle,
        UIStyle _PWin_PP_Style = null, 
        UIStyle _PWin_BP_Style = null, 
        UIStyle _PWin_PP_BP_Style = null,
        UIStyle _BWin_PP_Style = null,
        UIStyle _BWin_BP_Style = null,
        UIStyle _BWin_PP_BP_Style = null,
        UIStyle _TWin_PP_Style = null,
        UIStyle _TWin_BP_Style = null,
        UIStyle _TWin_PP_BP_Style = null,
        int _ShowOnlyLastCellsCount = -1)
    {
        base.Create(_Rect);

        m_Dragon = new Dragon();
        m_NodeItems = new List<List<UIImage>>();
        m_ShowOnlyLastCellsCount = _ShowOnlyLastCellsCount;

        m_StatInfo = _StatInfo;
        m_StatType = _StatType;

		m_PWinStyle = _PWinStyle;
        m_BWinStyle = _BWinStyle;
        m_TWinStyle = _TWinStyle;

        m_PWin_PP_Style = _PWin_PP_Style;
        m_PWin_BP_Style = _PWin_BP_Style;
        m_PWin_PP_BP_Style = _PWin_PP_BP_Style;
        m_BWin_PP_Style = _BWin_PP_Style;
        m_BWin_BP_Style = _BWin_BP_Style;
        m_BWin_PP_BP_Style = _BWin_PP_BP_Style;
        m_TWin_PP_Style = _TWin_PP_Style;
        m_TWin_BP_Style = _TWin_BP_Style;
        m_TWin_PP_BP_Style = _TWin_PP_BP_Style;

        // The background starts at the node's full size and is resized below once the content
        // width is known.
        m_Bg = UIImage.Create(this as UINode, "bg_pattern", new Rect(0, 0, _Rect.width, _Rect.height), _BackgroundStyle, false);

        m_Scroll = UIDraggable.Create(this as UINode, "draggable", new Rect(0, 0, _Rect.width, _Rect.height), new Vector2(1, 0), UIDraggable.DraggableBehavior.None);
        m_Scroll.Movable.OptimizeStrategy = UIOptimizeStrategy.Follow;

        // Items are parented to the movable part of the draggable, so dragging moves every cell
        // together.
        m_ItemsGroup = UINode.Create(m_Scroll.Movable, "items", m_Scroll.Movable.Rect, false);
        m_ItemsGroup.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        CreateStat(m_ItemsGroup);

		// Bounds are applied once so the movable width covers the cells; the "empty" node is then
		// placed at that width and adds 90 units of trailing space, and a second pass includes it.
		m_Scroll.Movable.ApplyBoundChildRectToSelf(); 
        UINode.Create(m_ItemsGroup, "empty", new Rect(m_Scroll.Movable.Rect.width, 0,  90, m_Scroll.Movable.Rect.height), false);
        m_Scroll.Movable.ApplyBoundChildRectToSelf(); 

        // If the content is narrower than this node, the background covers the node; otherwise it
        // stretches to the content width, so it never ends short of the visible cells.
        var delta = Rect.width - m_Scroll.Movable.Rect.width;
        m_Bg.RectInLCS = delta > 0 ? RectInLCS : new Rect(0.0f, 0.0f, m_Scroll.Movable.Rect.width, _Rect.height);
        m_Scroll.MoveToEnd(true);

        // The scroll view wraps the existing draggable horizontally and is created last, after the
        // content size is final.
        UIScrollView.Create(this as UINode, "scroll_view", new Rect(0, 0, Rect.width, Rect.height), m_Scroll, UIScrollView.Oreintation.Horizontal);
    }

    public int ShowOnlyLastCellsCount
    {
        get
        {
            return m_ShowOnlyLastCellsCount;
        }
        set
        {
            m_ShowOnlyLastCellsCount = value;
        }
    }

    public UINode LastColumnNode
    {
        get { return m_LastColumnNode; }
    }

    public UINode FirstNode
    {
        // Returns the image at display column 0, row 0, or null when the grid is empty.
        get { return m_NodeItems.Count > 0 && m_NodeItems[0].Count > 0 ? m_NodeItems[0][0] : null; }
    }

    public void MoveToEnd()
    {
        if (m_Scroll.IsNotNULL())
        {
            m_Scroll.MoveToEnd(true);
        }
    }

    private class DragonDescription
    {
        public BccCellType CommonType;
        public UIStyle Style;
    }

    /// <summary>
    /// The first BANK or PLAYER in the list decides the result; a list with neither, including an
    /// empty one, counts as TIE. For example, [TIE, BANKPAIR, PLAYER] gives PLAYER.
    /// </summary>
    private BccCellType GetCommonType(List<BccCellType> _Types)
    {
        for (int i = 0; i < _Types.Count; i++)
        {
            var b = _Types[i];
            if (b == BccCellType.BANK)
            {
                return BccCellType.BANK;
            }
            else if (b == BccCellType.PLAYER)
            {
                return BccCellType.PLAYER;
            }
        }

        return BccCellType.TIE;
    }

    /// <summary>
    /// Grid of placed cells with sparse columns padded with null, plus the last placed cell, its
    /// row, the highest column used and the first column to display.
    /// </summary>
    private class Dragon
    {
        List<List<DragonDescription>> m_Dragon = new List<List<DragonDescription>>();

        public Dragon()
        {

        }

        public List<List<DragonDescription>> Items
        {
            get
            {
                return m_Dragon;
            }
        }

        public int LastRow
        {
            get;
            set;
        }

        public int LastCell
        {
            get;
            set;
        }

        public int StartCell
        {
            get;
            set;
        }

        public DragonDescription Last
        {
            get;
            set;
        }

        /// <summary>
        /// LastRow is not reset here; CreateDragon sets it again on the next placement.
        /// </summary>
        public void Clear()
        {
            LastCell = 0;
            StartCell = 0;
            Last = null;

            if (m_Dragon != null)
                m_Dragon.Clear();
        }

        /// <summary>
        /// Moves the first displayed column so that only the last columns remain. For example,
        /// LastCell 20 with a count of 15 gives StartCell 5, and model column 20 is drawn at
        /// display column 15.
        /// </summary>
        public void Restrict(int _CellsCount)
        {
            StartCell = Mathf.Max(0, LastCell - _CellsCount);
        }

        /// <summary>
        /// Pads the model with null entries until column x and row y at that column exist, so later
        /// indexing at that position cannot go out of range.
        /// </summary>
        public void CheckDragonLength(Vector2 _V)
        {
            while (m_Dragon.Count <= _V.x)
            {
                m_Dragon.Add(new List<DragonDescription>());
            }

            while (m_Dragon[(int)(_V.x)].Count <= _V.y)
            {
                m_Dragon[(int)(_V.x)].Add(null);
            }
        }
    }

    /// <summary>
    /// The old images are kept; CreateStat's UpdateNodes replaces or removes only those whose style
    /// or presence changed. m_LastPos must be null so placement starts again at (0,0).
    /// </summary>
    public void UpdateStat(BaccaratStatInfo.Stat _StatInfo)
    {
        if (m_Dragon!=null)
            m_Dragon.Clear();
        m_LastColumnNode = null;
        m_LastPos = null;

        this.m_StatInfo = _StatInfo;
        
        if (m_Scroll.IsNotNULL())
        {
            CreateStat(m_ItemsGroup);
        }

        m_Scroll.Movable.ApplyBoundChildRectToSelf();  
    }

    /// <summary>
    /// CreateDragon always stores a new description when it places a cell, so if Last is null or
    /// the same object as before, nothing was placed (no style found) and no image is made.
    /// </summary>
    public void AddValue(List<BccCellType> _Types)
    {
        var previous = m_Dragon.Last;
        CreateDragon(_Types);
        if (m_Dragon.Last == null || m_Dragon.Last == previous)
            return;
        m_ItemsGroup.ApplyBoundChildRectToSelf();
        m_Scroll.Movable.ApplyBoundChildRectToSelf();

        // The image goes at the display column (absolute column minus StartCell) and at the row
        // just placed.
        UINode node = CreateItem(m_ItemsGroup, m_Dragon.Last.Style, (int)m_LastPos.Value.x - m_Dragon.StartCell, m_Dragon.LastRow);
    }

    /// <summary>
    /// Makes the image grid match the model for the columns from StartCell onward, then sizes the
    /// group and sets scrolling.
    /// </summary>
    private void UpdateNodes(UINode _Group)
    {
        for (int c = m_Dragon.StartCell; c < m_Dragon.Items.Count; c++)
        {
            var col = c - m_Dragon.StartCell;

            // Create the new items
            for (int r = 0; r < m_Dragon.Items[c].Count; r++)
            {
                while (m_NodeItems.Count <= col)
                {
                    m_NodeItems.Add(new List<UIImage>());
                }
                while (m_NodeItems[col].Count <= r)
                {
                    m_NodeItems[col].Add(null);
                }

                // An empty model slot removes any image left there from an earlier build.
                if (m_Dragon.Items[c][r] == null)
                {
                    if (m_NodeItems[col][r].IsNotNULL())
                    {
                        m_NodeItems[col][r].Remove();
                        m_NodeItems[col][r] = null;
                        continue;
                    }
                }
                else
                {
                    var newStyle = m_Dragon.Items[c][r].Style;

                    if (m_NodeItems[col][r].IsNotNULL())
                    {
                        // An image with the same style is kept, so a rebuild only recreates cells
                        // that changed.
                        if (m_NodeItems[col][r].ImageStyle == newStyle)
                        {
                            continue;
                        }
                        else
                        {
                            m_NodeItems[col][r].Remove();
                        }
                    }

                    var item = CreateItem(_Group, newStyle, col, r);
                    m_NodeItems[col][r] = item;
                    // Tracks the most recently created image, which LastColumnNode exposes.
                    m_LastColumnNode = item;

                }
            }
            // Remove no longer needed
            for (int r = m_Dragon.Items[c].Count; r < m_NodeItems[col].Count; r++)
            {
                if (m_NodeItems[col][r].IsNotNULL())
                {
                    m_NodeItems[col][r].Remove();
                    m_NodeItems[col][r] = null;
                }
            }
        }

        // Display columns past the model's last column are cleared, for example after UpdateStat
        // receives fewer results.
        for (int c = m_Dragon.Items.Count; c < m_NodeItems.Count + m_Dragon.StartCell; c++)
        {
            var col = c - m_Dragon.StartCell;
            for (int r = 0; r < m_NodeItems[col].Count; r++)
            {
                if (m_NodeItems[col][r].IsNotNULL())
                {
                    m_NodeItems[col][r].Remove();
                    m_NodeItems[col][r] = null;
                }
            }
        }
        
        if (m_NodeItems.Count > 0)
        {
            // The group width is taken from the last row entry of the last display column, plus 30
            // units of trailing space.
            UIImage lastElement = m_NodeItems[m_NodeItems.Count - 1][m_NodeItems[m_NodeItems.Count-1].Count-1];
            if (lastElement.IsNotNULL())
            {
                _Group.RectInLCS = new Rect(0.0f, 0.0f, lastElement.Rect.width + lastElement.Rect.x + 30, lastElement.Rect.y + lastElement.Rect.height);
            }
        }
        else
        {
            _Group.Rect = m_Scroll.Movable.Rect;
        }
        m_ItemsGroup.ApplyBoundChildRectToSelf();
        m_Scroll.Movable.ApplyBoundChildRectToSelf();

        if (m_ShowOnlyLastCellsCount < 0)
            m_Scroll.MoveToEnd(true);
        
        // Dragging is locked when the content fits inside this node.
        m_Scroll.Lock = _Group.Rect.width <= this.Rect.width;
    }

    private void CreateStat(UINode _Group)
    {
        m_LastPos = null;
        // Each inner type list is placed in order, so GetNextPos sees the results in sequence.
        for (int i = 0; i < m_StatInfo.Count; i++)
        {
            var cell = m_StatInfo.Values[i];

            for (int j = 0; j < cell.Types.Count; j++)
            {
                CreateDragon(cell.Types[j]);
            }
        }

        UpdateNodes(_Group);
    }

    /// <summary>
    /// A null style, from a combination with no match or an optional pair style that was not given,
    /// logs an error and skips the cell without moving m_LastPos.
    /// </summary>
    private void CreateDragon(List<BccCellType> _Types)
    {
        UIStyle style = GetStyle(_Types);
        BccCellType commonType = GetCommonType(_Types);

        if (style == null)
        {
            Print.LogError("cannot found style for type = " + commonType);
            return;
        }
        
        Vector2 nextPos = GetNextPos(commonType);
        
        int c = (int)nextPos.x;
        int r = (int)nextPos.y;

        m_Dragon.Items[c][r] = new DragonDescription() {  CommonType = commonType, Style = style};
        m_Dragon.Last = m_Dragon.Items[c][r];
        m_Dragon.LastRow = r;
        // LastCell keeps the largest column seen, because a new streak can start in an earlier
        // column than the previous cell.
        m_Dragon.LastCell = Mathf.Max(c, m_Dragon.LastCell);

		if (m_ShowOnlyLastCellsCount > 0)
        	m_Dragon.Restrict(m_ShowOnlyLastCellsCount);
    }

    private UIImage CreateItem(UINode _Group, UIStyle _Style, int _CellIndex, int _RowIndex)
    {
        // Cells are squares sized by the style's sprite width. For example, width 20 at column 3,
        // row 2 gives rect (60, 40, 20, 20) and ID "3_2".
        float sizе = _Style.SpriteSize.width;

        var rectLCS = new Rect(_CellIndex * sizе, _RowIndex * sizе, sizе, sizе);
        string ID = string.Format("{0}_{1}", _CellIndex, _RowIndex);
        UIImage node = UIImage.Create(_Group, ID, rectLCS, _Style, false);

        return node;
    }

	/// <summary>
	/// Select the position of the next cell to place.
	/// </summary>
    private Vector2? m_LastPos = null;
    /// <summary>
    /// The first call returns (0,0). BigRoad fills each column rows 0 to 5 and then starts the next
    /// column at row 0. The other types start a new streak at row 0 of the first column whose top
    /// cell is free, checking columns 0 to x+1. A same-type cell goes down while the cell below is
    /// free and y is below 5; otherwise it moves right in the same row. For example, from (2,5) a
    /// same type goes to (3,5).
    /// </summary>
    private Vector2 GetNextPos(BccCellType _BccCellType)
    {
        if (m_LastPos == null)
        {
            m_LastPos = new Vector2(0, 0);
        }
        else if (m_StatType == BaccaratStatInfo.StatType.BigRoad)
        {
            if (m_LastPos.Value.y >= 5)
            {
                m_LastPos = new Vector2(m_LastPos.Value.x + 1, 0);
            }
            else
            {
                m_LastPos = new Vector2(m_LastPos.Value.x, m_LastPos.Value.y + 1);
            }
        }
        else
        {
            // m_LastPos was ensured by CheckDragonLength on the previous call, so this lookup is
            // in range.
            var last = m_Dragon.Items[(int)m_LastPos.Value.x][(int)m_LastPos.Value.y];

            if (last != null && last.CommonType != _BccCellType)
            {
                //based on the current implementation, any column length (seen in both directions) must exceed the current "new" vector
                //If it doesn't, it's the 1st column that we find that lengths (seen in both directions) is too short.
                m_Dragon.CheckDragonLength(new Vector2(m_LastPos.Value.x + 1, 0));
                int free = 0;
                for (int i = 0; i <= m_LastPos.Value.x + 1; i++)
                {
					//All columns need a lenght (seen in both directions) of at least 1
                    m_Dragon.CheckDragonLength(new Vector2(i, 0));
                    if (m_Dragon.Items[i][0] == null)
                    {
                        free = i;
                        break;
                    }
                }
                m_LastPos = new Vector2(free, 0);
            }
            else if (m_LastPos.Value.y >= 5)
            {
                m_LastPos = new Vector2(m_LastPos.Value.x + 1, m_LastPos.Value.y);
            }
            else
            {
                // Both the cell below and the cell to the right are padded first, so the null test
                // and whichever move follows index existing slots.
                m_Dragon.CheckDragonLength(new Vector2(m_LastPos.Value.x, m_LastPos.Value.y + 1));
                m_Dragon.CheckDragonLength(new Vector2(m_LastPos.Value.x + 1, m_LastPos.Value.y));

                if (m_Dragon.Items[(int)m_LastPos.Value.x][(int)(m_LastPos.Value.y+1)] == null)
                {
                    m_LastPos = new Vector2(m_LastPos.Value.x, m_LastPos.Value.y + 1);
                }
                else
                {
                    m_LastPos = new Vector2(m_LastPos.Value.x + 1, m_LastPos.Value.y);
                }
            }
        }

        m_Dragon.CheckDragonLength(m_LastPos.Value);

        return m_LastPos.Value;
    }

    /// <summary>
    /// Bank is checked before player and player before tie; within each, both pairs come before the
    /// bank pair alone, then the player pair alone, then the plain style. It returns null when no
    /// winner flag is set.
    /// </summary>
    private UIStyle GetStyle(bool _B, bool _P, bool _BP, bool _PP, bool _TIE)
    {
        if (_B)
        {
            if (_BP && _PP)
            {
                return m_BWin_PP_BP_Style;
            }

            if (_BP)
            {
                return m_BWin_BP_Style;
            }

            if (_PP)
            {
                return m_BWin_PP_Style;
            }

            return m_BWinStyle;
        }

        if (_P)
        {
            if (_BP && _PP)
            {
                return m_PWin_PP_BP_Style;
            }

            if (_BP)
            {
                return m_PWin_BP_Style;
            }

            if (_PP)
            {
                return m_PWin_PP_Style;
            }

            return m_PWinStyle;
        }

        if (_TIE)
        {
            if (_BP && _PP)
            {
                return m_TWin_PP_BP_Style;
            }

            if (_BP)
            {
                return m_TWin_BP_Style;
            }

            if (_PP)
            {
                return m_TWin_PP_Style;
            }

            return m_TWinStyle;
        }
        return null;
    }

    private UIStyle GetStyle(List<BccCellType> _WinCellTypes)
    {
        bool b = false;
        bool p = false;
        bool bp = false;
        bool pp = false;
        bool tie = false;
        for (int i = 0; i < _WinCellTypes.Count; i++)
        {
            switch (_WinCellTypes[i])
            {
                case BccCellType.BANK:
                    b = true;
                    break;
                case BccCellType.PLAYER:
                    p = true;
                    break;
                case BccCellType.BANKPAIR:
                    bp = true;
                    break;
                case BccCellType.PLAYERPAIR:
                    pp = true;
                    break;
                case BccCellType.TIE:
                    tie = true;
                    break;
            }
        }
        // These road types take no pair flags, so only the plain win styles are used for them.
        if (m_StatType == BaccaratStatInfo.StatType.BigEyeBoy || m_StatType == BaccaratStatInfo.StatType.SmallRoad ||
            m_StatType == BaccaratStatInfo.StatType.CockoroachPig)
        {
            pp = false;
            bp = false;
        }

        return GetStyle(b, p, bp, pp, tie);
    }
}
