/*
 * Keeps the list of winning roulette cells and running counts of colors, parity, low and high
 * halves and zeros, and renders them as TextMesh text in one of several views: per-color columns,
 * percentages, red and black totals with repeat buttons, a letter-by-letter intro word, and a
 * numbered tournament list. Init restores history and counters from the table's saved StatInfo and
 * must run before any redraw, since every view reads m_Roulette. AddNumber and IncRound then
 * update that state and set m_Update. Update redraws only while m_Update is set, choosing the
 * tournament, vertical or horizontal layout from the table animation state. Coroutines started by
 * AutoSwitch move the view between NORMAL, PERCENTAGE and TOTAL after fixed delays, and the repeat
 * buttons send the cells shown in TOTAL view to the current control round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Text.RegularExpressions;

public class GUIHistory : MonoBehaviour
{
    /// <summary>
    /// View modes. NORMAL, PERCENTAGE and TOTAL are the first three values and QTY equals their
    /// count, so ChangeType cycles through them modulo QTY. ROULETTIST and TOURNAMENT lie past QTY
    /// and are reached only through SwitchToType, from Init or by the tournament override.
    /// </summary>
    public enum ViewType
    {
        NORMAL,
        PERCENTAGE,
        TOTAL,
        QTY,
        ROULETTIST,
        TOURNAMENT
    }

    /// <summary>
    /// Horizontal shift applied in Init to the stats dots on American tables; each dot moves by
    /// half of it, -1.375 units along x.
    /// </summary>
    private const float AMERICAN_HORIZONTAL_STATS_OFFSET = -2.75f;

    /// <summary>
    /// Delays in seconds used by AutoSwitch: 15 s in NORMAL before PERCENTAGE, 3 s in PERCENTAGE
    /// before TOTAL, 2 s in TOTAL before the next type, and 10 s after a manual switch before
    /// restoring.
    /// </summary>
    private const float DEFAULT_2_CHANCE_RATE = 15.0f;
    private const float CHANGE_2_REPEAT_RATE = 3.0f;
    private const float REPEAT_2_DEFAULT_RATE = 2.0f;
    private const float RESTORE_TIME = 10.0f;

    /// <summary>
    /// Seconds over which the intro word is revealed; UpdateForVerticalState divides it by the
    /// number of text segments to get the time per segment.
    /// </summary>
    private const float ROULETTIST_SHOW_TIME = 2.5f;

    public TextMesh m_Lines;
    public GameObject m_TournamentLinesSlash;
    public TextMesh m_LinesHorizontalEuro;
    public TextMesh m_LinesHorizontalAmerican;

    public GameObject m_Page;
    public GameObject m_RepeatBlack;
    public GameObject m_RepeatRed;

    public GameObject m_RepeatBlack_Horizontal;
    public GameObject m_RepeatRed_Horizontal;

    public TextMesh m_Roulettist;
    public TextMesh m_Roulettist2;
    public GUIDots m_Dots;

    private Roulette m_Roulette;

    /// <summary>
    /// Base width in characters of the horizontal line; MaxHorizontalChars adds 18 on American
    /// tables.
    /// </summary>
    private int m_MaxHorizontalChars = 41;

    /// <summary>
    /// Winning cells in arrival order, newest last; every view reads from the end backwards.
    /// </summary>
    private List<CellType> m_History = new List<CellType>();

    /// <summary>
    /// Guard for DisableIntro: true while the intro text may be on screen, so the texts are cleared
    /// only once; SwitchToType(ROULETTIST) sets it again.
    /// </summary>
    private bool m_ShowRoulettist = true;
    private string m_RoulettistText = string.Empty;

    /// <summary>
    /// Dirty flag. Update redraws while it is set, and the intro animation keeps setting it until
    /// all of its segments are shown.
    /// </summary>
    private bool m_Update;
    /// <summary>
    /// Time of Init; the intro starts one second after it.
    /// </summary>
    private float m_StartTime;
    private ViewType m_Type;
    /// <summary>
    /// Shown tournament round; Init seeds it with the saved history length and IncRound adds one.
    /// </summary>
    private int m_RoundNumber;
    /// <summary>
    /// Running counts restored in Init and raised in AddNumber; each percentage is one of these
    /// over m_Total, floored.
    /// </summary>
    private int m_BlacksQty;
    private int m_RedsQty;
    private int m_EvensQty;
    private int m_OddsQty;
    private int m_LowQty;
    private int m_HighQty;
    private int m_ZerosQty;
    private int m_DZerosQty;
    /// <summary>
    /// Count of all results. Init derives it as high plus low plus single and double zeros, which
    /// matches AddNumber placing each cell in exactly one of those four.
    /// </summary>
    private int m_Total;

    /// <summary>
    /// Arguments carried into RestoreStatistic: after Time seconds it calls ChangeType with Type's
    /// index, or with -1 to step to the next type when AutoSwitchType is set, passing Manual on.
    /// </summary>
    class SwitchState
    {
        public ViewType Type { get; set; }
        public float Time { get; set; }
        public bool Manual { get; set; }

        public bool AutoSwitchType { get; set; }
    }

    #region Show function
    // Return prefab corresponding current table layout.
    private TextMesh LinesHorizontal
    {
        // The American mesh is chosen only when m_Roulette passes ExtensionUINode.IsNotNULL and
        // the table type is American; otherwise the European mesh is returned.
        get { return ExtensionUINode.IsNotNULL(m_Roulette) && (m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American ? m_LinesHorizontalAmerican : m_LinesHorizontalEuro; }
    }

    /// <summary>
    /// Layout follows the table animation state. Any state other than DEFAULT or VOICE_LESS is
    /// neither vertical nor horizontal, and UpdateView then hides the history.
    /// </summary>
    private bool IsVertical { get { return m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.DEFAULT; } }

    private bool IsHorizontal { get { return m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.VOICE_LESS; } }

    /// <summary>
    /// Set in Init only when the table is a tournament and its category is a sit-n-go category.
    /// While it is set, SwitchToType turns every type except ROULETTIST into TOURNAMENT.
    /// </summary>
    private bool IsTournament { get; set; }

    /// <summary>
    /// NORMAL shows the 18 newest results vertically; the vertical TOTAL view reads at most 18 and
    /// stops once either color holds 13.
    /// </summary>
    private int MaxLines_Vertical { get { return 18; } }

    private int MinLines_Vertical { get { return 13; } }

    /// <summary>
    /// The tournament list shows at most the 10 newest results.
    /// </summary>
    private int MaxLines_TournamentVertical { get { return 10; } }

    /// <summary>
    /// Round count from the sit-n-go category; it stays 0 for other categories.
    /// </summary>
    private int MaxRounds { get; set; }

    // Count of the last history cells that fit into the horizontal line.
    private int MaxLines_Horizontal
    {
        // Walks back from the newest cell, charging the widths UpdateForHorizontalState draws: a
        // cell whose enum value lies in 1 to 10 costs 1 character and others 2, plus 1 separator
        // when its color matches the previously scanned cell. The limit is checked before a cell
        // is added, so the last counted cell may cross MaxHorizontalChars. Example: two cells with
        // values in 1 to 10, red then black: each costs 2-1=1, both fit, the loop ends at i = -1,
        // and the result is 2 - (-1) - 1 = 2.
        get
        {
            int length = 0;
            int i = 0;
            CellColor lastColor = CellColor.Unknown;

            for (i = m_History.Count - 1; length <= MaxHorizontalChars && i >= 0; i--)
            {
                CellColor color = Cell.GetCellColor(m_History[i]);
                bool bSameColor = lastColor == color;

                if ((int)m_History[i] >= 1 && (int)m_History[i] <= 10)
                {
                    length += 2;
                    if (!bSameColor)
                        length--;
                }
                else
                {
                    length += 3;
                    if (!bSameColor)
                        length--;
                }

                lastColor = color;
            }

            return m_History.Count - i - 1;
        }
    }

    // We must choice a minimum lines for correct displaying history statistic.
    // This lines may be same as maximum lines.
    private int MinLines_Horizontal
    {
        get
        {
            // Splits the history, newest first, into red and black lists; green cells are left
            // out.
            List<CellType> red = new List<CellType>();
            List<CellType> blk = new List<CellType>();

            for (int i = m_History.Count - 1; i >= 0; i--)
            {
                CellColor color = Cell.GetCellColor(m_History[i]);

                if (color == CellColor.Red)
                    red.Add(m_History[i]);

                if (color == CellColor.Black)
                    blk.Add(m_History[i]);
            }

            string s = string.Empty;
            // Fallback used when the row never reaches the minimum width.
            int minLines_Red = m_History.Count - 1;
            // Builds the red row the way the horizontal TOTAL view does. A cell is padded to 2
            // characters only when the red and black cells at that index are each absent or in the
            // 1 to 10 range, else to 3, which keeps both rows aligned. The loop stops at the index
            // where the row reaches MinHorizontalChars.
            for (int i = 0; i < red.Count; i++)
            {
                bool isRedCell2 = red.Count <= i || (red.Count > i && (int)red[i] >= 1 && (int)red[i] <= 10);
                bool isBlkCell2 = blk.Count <= i || (blk.Count > i && (int)blk[i] >= 1 && (int)blk[i] <= 10);

                s += (Cell.TypeToString(red[i])).PadRight((isRedCell2 && isBlkCell2) ? 2 : 3);

                if (s.Length >= MinHorizontalChars)
                {
                    minLines_Red = i;
                    break;
                }
            }

            string b = string.Empty;
            int minLines_Black = m_History.Count - 1;
            for (int i = 0; i < blk.Count; i++)
            {
                bool isRedCell2 = red.Count <= i || (red.Count > i && (int)red[i] >= 1 && (int)red[i] <= 10);
                bool isBlkCell2 = blk.Count <= i || (blk.Count > i && (int)blk[i] >= 1 && (int)blk[i] <= 10);

                b += (Cell.TypeToString(blk[i])).PadRight((isRedCell2 && isBlkCell2) ? 2 : 3);

                if (b.Length >= MinHorizontalChars)
                {
                    minLines_Black = i;
                    break;
                }
            }

            // Returns the smaller of the two indices. RetriveRedAndBlackForTotalMode stops
            // collecting once either color holds this many cells.
            return Mathf.Min(minLines_Black, minLines_Red);
        }
    }

    private int MaxHorizontalChars
    {
        get
        {
            // 41 characters on European tables, 59 on American.
            return ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American) ? (m_MaxHorizontalChars + 18) : m_MaxHorizontalChars;
        }
    }

    private int MinHorizontalChars
    {
        get
        {
            // 33 or 51; the horizontal TOTAL rows are left-padded to this width.
            return MaxHorizontalChars - 8;
        }
    }

    public void Init(Roulette _Roulette)
    {
        m_Roulette = _Roulette;

        RouletteTableInfo info = m_Roulette.Session.Table as RouletteTableInfo;

#region Restore saved statistic.
        // The saved StatInfo supplies both the history and the counters, so they start out
        // consistent with each other.
        StatInfo stat = info.State.Stat;

        RouletteSitNGoCategory category = info.Category as RouletteSitNGoCategory;
        if (null != category)
        {
            MaxRounds = category.Rounds;
        }
        // Requires both conditions; a tournament table without a sit-n-go category uses the
        // ordinary views.
        IsTournament = info.IsTournament && null != category;

        m_History.Clear();
        if (null != stat.LastTypes)
        {
            foreach (var cell in stat.LastTypes)
            {
                m_History.Add(cell);
            }
        }
        // The round number starts at the saved history length, counting one result per round.
        m_RoundNumber = null != stat.LastTypes ? stat.LastTypes.Length : 0;
        m_BlacksQty = stat.BlacksQty;
        m_RedsQty = stat.RedsQty;
        m_EvensQty = stat.EvensQty;
        m_OddsQty = stat.OddsQty;
        m_LowQty = stat.LowQty;
        m_HighQty = stat.HighQty;
        m_ZerosQty = stat.ZerosQty;
        m_DZerosQty = stat.DZerosQty;
        m_Total = m_HighQty + m_LowQty + m_ZerosQty + m_DZerosQty;
#endregion

        // American layout: each dot moves left by 1.375, the dot container moves left by a further
        // 1.4, and its local x scale is set to 1.5 times its world x scale.
        if ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American)
        {
            foreach (var dot in m_Dots.m_Dots)
            {
                dot.transform.position = new Vector3(dot.transform.position.x + AMERICAN_HORIZONTAL_STATS_OFFSET / 2, dot.transform.position.y, dot.transform.position.z);
            }

            float offset = 1.4f;
            m_Dots.transform.position -= new Vector3(offset, 0, 0);
            m_Dots.transform.localScale = new Vector3(1.5f * m_Dots.transform.lossyScale.x, m_Dots.transform.lossyScale.y, m_Dots.transform.lossyScale.z);
        }

        // The render queue is set on shared materials, so it affects every renderer using them;
        // 3001 is one step above Unity's transparent queue of 3000.
        m_Roulettist.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
        m_Roulettist2.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;

        m_TournamentLinesSlash.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
        m_TournamentLinesSlash.SetActive(false);

        m_Lines.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
        m_LinesHorizontalEuro.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
        m_LinesHorizontalAmerican.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;

        // Starts the intro clock and marks the view dirty so the first Update draws it.
        m_StartTime = Time.time;
        m_Update = true;

        // Opens on the intro word. AutoSwitch(true) here only stops coroutines, because it
        // schedules nothing for ROULETTIST.
        SwitchToType(ViewType.ROULETTIST, false);
        AutoSwitch(true);
    }

    // Save new cell.
    public void AddNumber(CellType _Cell)
    {
        // A new result ends the intro: DisableRoulettist moves from ROULETTIST to NORMAL and
        // starts the automatic cycle.
        DisableRoulettist();
        m_History.Add(_Cell);
        m_Update = true;

        CellColor color = Cell.GetCellColor(_Cell);
        if (color == CellColor.Black)
        {
            m_BlacksQty++;
        }
        if (color == CellColor.Red)
        {
            m_RedsQty++;
        }
        if (_Cell == CellType.Number0)
        {
            m_ZerosQty++;
        }
        else if (_Cell == CellType.Number00)
        {
            m_DZerosQty++;
        }
        else
        {
            // Each non-zero cell counts as low (up to 18) or high and as even or odd, while every
            // cell raises m_Total, so all percentages share one base.
            int number = Cell.TypeToInt(_Cell);
            if (number <= 18)
            {
                m_LowQty++;
            }
            else if (number > 18)
            {
                m_HighQty++;
            }

            if (number % 2 == 0)
            {
                m_EvensQty++;
            }
            else
            {
                m_OddsQty++;
            }
        }
        m_Total++;
    }

    // Change round position (In only sit n go mode).
    public void IncRound()
    {
        // Only the tournament view shows this value.
        m_RoundNumber++;
        m_Update = true;
    }
    #endregion

    #region Repeat button callback
    // On press black repeat button.
    public void RepeatBlack(UIEvent _Event)
    {
        List<CellType> redCellsToDisplay = null;
        List<CellType> blkCellsToDisplay = null;
        // Uses the same selection as the TOTAL view, so the repeated cells are the ones on screen.
        // Outside the vertical and horizontal layouts the lists are empty and nothing happens.
        RetriveRedAndBlackForTotalMode(ref redCellsToDisplay, ref blkCellsToDisplay);

        if (blkCellsToDisplay.Count > 0)
        {
            var blkCellsToRepeat = new List<CellType>();

            // Drops duplicates while keeping newest-first order; cells A, B, A become A, B.
            foreach (var cell in blkCellsToDisplay)
            {
                if (!blkCellsToRepeat.Contains(cell))
                    blkCellsToRepeat.Add(cell);
            }

            // Skipped when no control round is active.
            if (m_Roulette.CurrControlRound != null)
                m_Roulette.CurrControlRound.RepeatCells(blkCellsToRepeat);
        }
    }

    // On press red repeat button.
    public void RepeatRed(UIEvent _Event)
    {
        List<CellType> redCellsToDisplay = null;
        List<CellType> blkCellsToDisplay = null;
        // Mirror of RepeatBlack for the red column.
        RetriveRedAndBlackForTotalMode(ref redCellsToDisplay, ref blkCellsToDisplay);

        if (redCellsToDisplay.Count > 0)
        {
            var redCellsToRepeat = new List<CellType>();

            foreach (var cell in redCellsToDisplay)
            {
                if (!redCellsToRepeat.Contains(cell))
                    redCellsToRepeat.Add(cell);
            }

            if (m_Roulette.CurrControlRound != null)
                m_Roulette.CurrControlRound.RepeatCells(redCellsToRepeat);
        }
    }
    #endregion

    #region Type switchers
    public void ChangeType()
    {
        // Steps to the next type as a manual switch.
        ChangeType(-1, true);
    }

    /// <summary>
    /// An index of -1 advances from the current type modulo QTY: NORMAL goes to PERCENTAGE,
    /// PERCENTAGE to TOTAL and TOTAL back to NORMAL, and ROULETTIST (4) lands on TOTAL because 5 %
    /// 3 = 2. Any other index is reduced modulo QTY. The auto-switch timers are reset only when the
    /// requested index differs from the current type, which -1 always does.
    /// </summary>
    public void ChangeType(int _Index, bool _Manual)
    {
        // Read before switching so that TOTAL shows the repeat buttons matching the current
        // layout.
        bool isHorizontal = IsHorizontal;
        bool isNewType = _Index != (int)m_Type;
        bool autoIndex = _Index == -1;

        if (autoIndex)
            SwitchToType((ViewType)(((int)m_Type + 1) % (int)ViewType.QTY), isHorizontal);
        else
            SwitchToType((ViewType)(_Index % (int)ViewType.QTY), isHorizontal);

        if (isNewType)
            AutoSwitch(_Manual);

        m_Update = true;
    }

    // Show view depending on state.
    public void UpdateView(bool _ManualUpdate = false)
    {
        // Skips the work when nothing changed, unless the caller forces a redraw.
        if (!m_Update && !_ManualUpdate)
            return;

        m_Update = false;

        // The tournament layout takes priority over the animation state.
        if (IsTournament)
            SetTournamentView();
        else if (IsVertical)
            SetVerticalView();
        else if (IsHorizontal)
            SetHorizontalView();
        else
            DisableView();
    }

    /// <summary>
    /// Builds the text first, then re-applies m_Type so the buttons match. The slash object is
    /// shown only in TOURNAMENT type, not during the intro.
    /// </summary>
    private void SetTournamentView()
    {
        UpdateForVerticalState();

        m_TournamentLinesSlash.SetActive(m_Type == ViewType.TOURNAMENT);
        SwitchToType(m_Type, false);
        m_Page.SetActive(false);
        m_Lines.gameObject.SetActive(true);
        LinesHorizontal.gameObject.SetActive(false);
        m_Dots.SetVisibility(false);
    }

    /// <summary>
    /// Shows the page button and the vertical mesh, and hides the horizontal mesh and the dots.
    /// </summary>
    private void SetVerticalView()
    {
        UpdateForVerticalState();

        SwitchToType(m_Type, false);
        m_Page.SetActive(true);
        m_Lines.gameObject.SetActive(true);
        LinesHorizontal.gameObject.SetActive(false);
        m_Dots.SetVisibility(false);
    }

    /// <summary>
    /// The horizontal layout draws nothing for ROULETTIST. Ending the intro here switches it to
    /// NORMAL and sets m_Update, so the next frame draws the numbers.
    /// </summary>
    private void SetHorizontalView()
    {
        UpdateForHorizontalState();

        SwitchToType(m_Type, true);
        m_Page.SetActive(false);
        m_Lines.gameObject.SetActive(false);
        LinesHorizontal.gameObject.SetActive(true);
        m_Dots.SetVisibility(true);

        DisableRoulettist();
    }

    /// <summary>
    /// Hides every part of the view without touching the history, and ends the intro.
    /// </summary>
    public void DisableView()
    {
        m_Page.SetActive(false);
        m_RepeatBlack.SetActive(false);
        m_RepeatRed.SetActive(false);
        m_Lines.gameObject.SetActive(false);
        LinesHorizontal.gameObject.SetActive(false);

        m_RepeatBlack_Horizontal.SetActive(false);
        m_RepeatRed_Horizontal.SetActive(false);

        m_Dots.SetVisibility(false);

        DisableRoulettist();
    }

    /// <summary>
    /// Returns the five button objects, vertical and horizontal.
    /// </summary>
    public GameObject[] GetHistoryButtons()
    {
        return new GameObject[] { m_Page.gameObject, m_RepeatBlack.gameObject, m_RepeatRed.gameObject, m_RepeatBlack_Horizontal.gameObject, m_RepeatRed_Horizontal.gameObject };
    }
    #endregion

    #region Roulettist
    /// <summary>
    /// Clears both intro texts once. Later calls return early until SwitchToType(ROULETTIST) sets
    /// m_ShowRoulettist again.
    /// </summary>
    private void DisableIntro()
    {
        if (!m_ShowRoulettist)
            return;

        m_ShowRoulettist = false;

        m_Roulettist.text = string.Empty;
        m_Roulettist2.text = string.Empty;
    }

    // Disable roulettist.
    public void DisableRoulettist()
    {
        // Moves to NORMAL and starts the automatic cycle only when the intro is the current type;
        // other types are left alone.
        DisableIntro();

        if (m_Type != ViewType.ROULETTIST)
            return;

        m_Update = true;
        SwitchToType(ViewType.NORMAL, false);

        AutoSwitch(false);
    }

    /// <summary>
    /// Unlike DisableRoulettist, this switches to NORMAL from any type and restarts the automatic
    /// cycle; it does not set m_Update itself.
    /// </summary>
    public void ShowBetsStatistics()
    {
        DisableIntro();

        SwitchToType(ViewType.NORMAL, false);

        AutoSwitch(false);
    }

    /// <summary>
    /// Builds the intro text once: one red letter per line, preceded by (14 - length) / 2 blank
    /// lines to center it in 14 lines. "ROULETTIST" has 10 letters and gets 2 blank lines;
    /// "ROULETTE", used when AppConfig.IS_TANGO is set, gets 3.
    /// </summary>
    private void Awake()
    {
        string str = "ROULETTIST";

        if (AppConfig.IS_TANGO)
        {
            str = "ROULETTE";
        }

        foreach (char c in str)
        {
            m_RoulettistText += string.Format("<color=\"red\">{0}</color>\n", c);
        }

        for (int i = 0; i < (14 - str.Length) / 2; i++)
            m_RoulettistText = "\n" + m_RoulettistText;

        m_Roulettist.text = m_RoulettistText;
        m_Roulettist2.text = m_RoulettistText;
    }
    #endregion

    private void Update()
    {
        // Redraws only on frames where m_Update is set.
        if (m_Update)
            UpdateView();
    }

    #region Common methods
    /// <summary>
    /// Picks the cells used by the TOTAL view and the repeat buttons. Scanning newest first over at
    /// most maxLinesCount results, it adds red and black cells to their lists in that order and
    /// stops once either list reaches minLinesCount. Vertical example: with min 13 and max 18, at
    /// most the 18 newest results are read, and the scan stops once either color has 13. Green
    /// cells use up the window without being listed. Both lists are allocated even when the layout
    /// is neither vertical nor horizontal or the history is empty; they are then left empty.
    /// </summary>
    private void RetriveRedAndBlackForTotalMode(ref List<CellType> _RedCells, ref List<CellType> _BlkCells)
    {
        _RedCells = new List<CellType>();
        _BlkCells = new List<CellType>();

        int minLinesCount = 0;
        int maxLinesCount = 0;
        if (IsVertical)
        {
            minLinesCount = MinLines_Vertical;
            maxLinesCount = MaxLines_Vertical;
        }
        else if (IsHorizontal)
        {
            minLinesCount = MinLines_Horizontal;
            maxLinesCount = MaxLines_Horizontal;
        }
        else
        {
            return;
        }

        if (m_History.Count == 0)
            return;

        for (int i = m_History.Count - 1; i >= Mathf.Max(0, m_History.Count - maxLinesCount); i--)
        {
            CellColor color = Cell.GetCellColor(m_History[i]);

            if (color == CellColor.Red)
                _RedCells.Add(m_History[i]);

            if (color == CellColor.Black)
                _BlkCells.Add(m_History[i]);

            if (minLinesCount <= _RedCells.Count || minLinesCount <= _BlkCells.Count)
                break;
        }
    }
    #endregion

    #region Horizontal/Vertical screen methods
    private void UpdateForHorizontalState()
    {
        // Rebuilds the horizontal mesh text for the current type; ROULETTIST and TOURNAMENT leave
        // it empty.
        LinesHorizontal.text = string.Empty;

        string s1 = string.Empty;
        string s2 = string.Empty;
        string s3 = string.Empty;

        int maxLines = MaxLines_Horizontal;
        // Draws three rows: red on top, green in the middle, black at the bottom. Each cell is
        // written in color on its own row and as blanks of the same width on the other two rows,
        // so all rows advance together. A space goes before a cell only when its color matches the
        // previous cell's; cells of different colors sit on different rows and need no gap.
        if (m_Type == ViewType.NORMAL)
        {
            string s = string.Empty;
            string s01 = " ";
            string s02 = ".";
            string s03 = " ";
            CellColor lastColor = CellColor.Unknown;

            string s_1 = string.Empty;
            string s_2 = string.Empty;

            // Starts at the oldest of the MaxLines_Horizontal newest cells.
            for (int i = Mathf.Max(0, m_History.Count - maxLines); i < m_History.Count; i++)
            {
                switch (Cell.GetCellColor(m_History[i]))
                {
                    case CellColor.Red:
                        s = Cell.TypeToString(m_History[i]).Replace(" ", string.Empty);
                        // GetLText pads the number to 2 characters; removing the spaces undoes
                        // that padding, so the colored text keeps the number's own width.
                        s_2 = GetLText(s).Replace(" ", string.Empty);

                        if (lastColor == CellColor.Red)
                        {
                            s = s03 + s;
                            s_2 = s03 + s_2;
                        }

                        s1 += s_2;
                        // The regex pattern "." matches any character, so s_1 is a run of spaces
                        // as long as the number.
                        s_1 = new Regex(s02).Replace(s, s01);
                        s2 += s_1;
                        s3 += s_1;

                        lastColor = CellColor.Red;
                        break;
                    case CellColor.Green:
                        s = Cell.TypeToString(m_History[i]).Replace(" ", string.Empty);
                        s_2 = GetMText(s).Replace(" ", string.Empty);

                        if (lastColor == CellColor.Green)
                        {
                            s = s03 + s;
                            s_2 = s03 + s_2;
                        }

                        s2 += s_2;
                        s_1 = new Regex(s02).Replace(s, s01);
                        s3 += s_1;
                        s1 += s_1;

                        lastColor = CellColor.Green;
                        break;
                    case CellColor.Black:
                        s = Cell.TypeToString(m_History[i]).Replace(" ", string.Empty);
                        s_2 = GetRText(s).Replace(" ", string.Empty);

                        if (lastColor == CellColor.Black)
                        {
                            s = s03 + s;
                            s_2 = s03 + s_2;
                        }

                        s3 += s_2;
                        s_1 = new Regex(s02).Replace(s, s01);

                        s1 += s_1;
                        s2 += s_1;

                        lastColor = CellColor.Black;
                        break;
                    default:
                        break;
                }
            }

            LinesHorizontal.text = s1 + "\n" + s2 + "\n" + s3;
        }
        else if (m_Type == ViewType.TOTAL)
        {
            // Each row puts the newest cell on the right by prepending, then is left-padded to
            // MinHorizontalChars so both rows end at the same column. Cell widths follow the same
            // 2-or-3 rule as MinLines_Horizontal, so red and black cells at the same index line
            // up.
            if (m_History.Count > 0)
            {
                List<CellType> redCellsToDisplay = null;
                List<CellType> blkCellsToDisplay = null;
                RetriveRedAndBlackForTotalMode(ref redCellsToDisplay, ref blkCellsToDisplay);

                string redLine = string.Empty;
                for (int i = 0; i < redCellsToDisplay.Count; i++)
                {
                    bool isRedCell2 = redCellsToDisplay.Count <= i || (redCellsToDisplay.Count > i && (int)redCellsToDisplay[i] >= 1 && (int)redCellsToDisplay[i] <= 10);
                    bool isBlkCell2 = blkCellsToDisplay.Count <= i || (blkCellsToDisplay.Count > i && (int)blkCellsToDisplay[i] >= 1 && (int)blkCellsToDisplay[i] <= 10);

                    redLine = (Cell.TypeToString(redCellsToDisplay[i])).PadRight((isRedCell2 && isBlkCell2) ? 2 : 3) + redLine;
                }

                string blkLine = string.Empty;
                for (int i = 0; i < blkCellsToDisplay.Count; i++)
                {
                    bool isRedCell2 = redCellsToDisplay.Count <= i || (redCellsToDisplay.Count > i && (int)redCellsToDisplay[i] >= 1 && (int)redCellsToDisplay[i] <= 10);
                    bool isBlkCell2 = blkCellsToDisplay.Count <= i || (blkCellsToDisplay.Count > i && (int)blkCellsToDisplay[i] >= 1 && (int)blkCellsToDisplay[i] <= 10);

                    blkLine = (Cell.TypeToString(blkCellsToDisplay[i])).PadRight((isRedCell2 && isBlkCell2) ? 2 : 3) + blkLine;
                }

                redLine = redLine.PadLeft(MinHorizontalChars);
                blkLine = blkLine.PadLeft(MinHorizontalChars);

                // A blank line separates the red row from the black row.
                LinesHorizontal.text = (GetLText(redLine) + "\n\n" + GetRText(blkLine));
            }
        }
        else if (m_Type == ViewType.PERCENTAGE)
        {
            // Each field is padded to 16 characters, or to 25 on American tables.
            int numb = (m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American ? 25 : 16;

            // Percentages are floored; 1 black in 3 results gives 33. With no results, every value
            // is 0.
            int val_black = m_Total != 0 ? Mathf.FloorToInt((((float)m_BlacksQty) / (float)m_Total) * 100) : 0;
            int val_red = m_Total != 0 ? Mathf.FloorToInt((((float)m_RedsQty) / (float)m_Total) * 100) : 0;
            int val_even = m_Total != 0 ? Mathf.FloorToInt((((float)m_EvensQty) / (float)m_Total) * 100) : 0;
            int val_odd = m_Total != 0 ? Mathf.FloorToInt((((float)m_OddsQty) / (float)m_Total) * 100) : 0;
            int val_high = m_Total != 0 ? Mathf.FloorToInt((((float)m_HighQty) / (float)m_Total) * 100) : 0;
            int val_low = m_Total != 0 ? Mathf.FloorToInt((((float)m_LowQty) / (float)m_Total) * 100) : 0;
            int val_0 = m_Total != 0 ? Mathf.FloorToInt((((float)m_ZerosQty) / (float)m_Total) * 100) : 0;

            // Only ZERO and the double-zero slot end a line, giving three rows: black, odd, zero;
            // red, big, double zero or blank; even, small.
            PutString(LinesHorizontal, "BLACK " + val_black + "%", TextAlignment.Left, numb, false);
            PutString(LinesHorizontal, "ODD " + val_odd + "%", TextAlignment.Left, numb, false);
            PutString(LinesHorizontal, "ZERO " + val_0 + "%", TextAlignment.Left, numb, true);
            PutString(LinesHorizontal, "RED " + val_red + "%", TextAlignment.Left, numb, false);
            PutString(LinesHorizontal, "BIG " + val_high + "%", TextAlignment.Left, numb, false);

            if ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American)
            {
                int val_dzero = m_Total != 0 ? Mathf.FloorToInt((((float)m_DZerosQty) / (float)m_Total) * 100) : 0;

                PutString(LinesHorizontal, "DZERO " + val_dzero + "%", TextAlignment.Left, numb, true);
            }
            else
            {
                PutString(LinesHorizontal, string.Empty, TextAlignment.Left, numb, true);
            }

            PutString(LinesHorizontal, "EVEN " + val_even + "%", TextAlignment.Left, numb, false);
            PutString(LinesHorizontal, "SMALL " + val_low + "%", TextAlignment.Left, numb, false);
        }
    }

    private void UpdateForVerticalState()
    {
        // Rebuilds the vertical mesh text for the current type. The intro is drawn into the two
        // intro meshes instead, and m_Lines stays empty.
        m_Lines.text = string.Empty;

        // Tournament sets 1.1 line spacing in its own branch; all the other types use 0.75.
        if (m_Type != ViewType.TOURNAMENT)
            m_Lines.lineSpacing = 0.75f;

        if (m_Type == ViewType.ROULETTIST)
        {
            // The intro text ends with a newline, so the split has a trailing empty segment. With
            // "ROULETTIST" there are 2 blank, 10 letter and 1 trailing segments, 13 in all, so
            // each takes 2.5 / 13, about 0.19 s.
            string[] s = m_RoulettistText.Split(new char[] { '\n' });
            float unitTime = ROULETTIST_SHOW_TIME / s.Length;

            float startTime = m_StartTime + 1.0f;
            float time = Time.time - startTime;

            if (time >= 0.0f)
            {
                // Shows the last count segments in their original order, so the text fills in from
                // its end. One second after the start delay, floor(1 / 0.192) = 5 segments are
                // shown.
                int count = Mathf.Min(s.Length, Mathf.FloorToInt((float)time / unitTime));

                StringBuilder builder = new StringBuilder();

                for (int i = count - 1; i >= 0; i--)
                {
                    builder.Append(string.Format("{0}\n", s[s.Length - 1 - i]));
                }

                m_Roulettist.text = builder.ToString();
                m_Roulettist2.text = m_Roulettist.text;

                // Keeps m_Update set so Update redraws every frame until all segments are shown.
                if(count != s.Length)
                {
                    m_Update = true;
                }
            }
            else
            {
                // During the one-second delay the intro stays empty while redraws continue.
                m_Roulettist.text = string.Empty;
                m_Roulettist2.text = m_Roulettist.text;
                m_Update = true;
            }
        }
        else if (m_Type == ViewType.TOURNAMENT)
        {
            m_Lines.lineSpacing = 1.1f;

            var builder = new StringBuilder();

            // Header: the current round in large cyan digits, right-aligned to 2 characters, then
            // the round count below it.
            string roundsLabelText = ExpandStringToLength(m_RoundNumber.ToString(), 2, TextAlignment.Right);
            builder.AppendFormat("<color=cyan><size=48>{0}</size></color>\n", roundsLabelText);
            builder.AppendFormat("<color=cyan>   {0}</color>", ExpandStringToLength(MaxRounds.ToString(), 2, TextAlignment.Right));
            builder.Append("\n\n");

            // Lists at most the 10 newest results. Each is labeled with its 1-based position in
            // the whole history and its number is colored by its color.
            int firstTakenIndex = Math.Max(0, m_History.Count - MaxLines_TournamentVertical);
            int i = firstTakenIndex;
            for (; i < m_History.Count; ++i)
            {
                builder.AppendFormat("<color=cyan>{0}</color>", ExpandStringToLength((i + 1).ToString(), 2, TextAlignment.Left));
                builder.Append(' ');
                switch (Cell.GetCellColor(m_History[i]))
                {
                    case CellColor.Red:
                        builder.AppendLine(GetLText(Cell.TypeToString(m_History[i])));
                        break;
                    case CellColor.Green:
                        // Number0 gets a leading space; double zero does not.
                        builder.AppendLine((m_History[i] == CellType.Number0 ? " " : string.Empty) + GetMText(Cell.TypeToString(m_History[i])));
                        break;
                    case CellColor.Black:
                        builder.AppendLine(GetRText(Cell.TypeToString(m_History[i])));
                        break;
                    default:
                        break;
                }
            }
            // Adds numbered empty rows up to the smaller of 10 and MaxRounds. With MaxRounds 8 and
            // 3 results, rows 1 to 3 are filled and rows 4 to 8 are bare. When the history already
            // reaches that bound, no rows are added.
            for (; i < Math.Min(MaxLines_TournamentVertical, MaxRounds); ++i)
            {
                builder.AppendFormat("<color=cyan>{0}</color>\n", i + 1);
            }

            m_Lines.text = builder.ToString();

        }
        else if (m_Type == ViewType.NORMAL)
        {
            // Blank lines come first, so the newest result always sits on the last of the 18
            // lines; there is no padding once the history fills them.
            for (int i = 0; i < MaxLines_Vertical - m_History.Count; i++)
            {
                m_Lines.text += "\n";
            }

            for (int i = Mathf.Max(0, m_History.Count - MaxLines_Vertical); i < m_History.Count; i++)
            {
                CellColor color = Cell.GetCellColor(m_History[i]);
                // Each row has three columns: red right-aligned in 2 characters, green in 1 and
                // black in 2, with spaces of the same width where the cell has another color.
                m_Lines.text +=
                    (color == CellColor.Red ? GetLText(Cell.TypeToString(m_History[i])) : "  ") +
                    (color == CellColor.Green ? GetMText(Cell.TypeToString(m_History[i])) : " ") +
                    (color == CellColor.Black ? GetRText(Cell.TypeToString(m_History[i])) : "  ") +
                    "\n";
            }
        }
        else if (m_Type == ViewType.TOTAL)
        {
            if (m_History.Count > 0)
            {
                List<CellType> redCellsToDisplay = null;
                List<CellType> blkCellsToDisplay = null;
                RetriveRedAndBlackForTotalMode(ref redCellsToDisplay, ref blkCellsToDisplay);

                // Pads to at least 13 rows, then prints from the highest index down to 0, so the
                // newest red and black cells land side by side on the bottom row.
                for (int i = 0; i < Mathf.Max(0, MinLines_Vertical - (Mathf.Max(redCellsToDisplay.Count, blkCellsToDisplay.Count))); i++)
                {
                    m_Lines.text += "\n";
                }

                for (int i = Mathf.Max(redCellsToDisplay.Count, blkCellsToDisplay.Count) - 1; i >= 0; i--)
                {
                    m_Lines.text +=
                        (i < redCellsToDisplay.Count ? GetLText(Cell.TypeToString(redCellsToDisplay[i])) : "  ") + " " +
                        (i < blkCellsToDisplay.Count ? GetRText(Cell.TypeToString(blkCellsToDisplay[i])) : "  ") +
                        "\n";
                }
            }
        }
        else if (m_Type == ViewType.PERCENTAGE)
        {

            // Each PutString call writes its own line in a 5-character field: a left-aligned label
            // line followed by a right-aligned value line.
            int val_black = m_Total != 0 ? Mathf.FloorToInt((((float)m_BlacksQty) / (float)m_Total) * 100) : 0;
            int val_red = m_Total != 0 ? Mathf.FloorToInt((((float)m_RedsQty) / (float)m_Total) * 100) : 0;
            int val_even = m_Total != 0 ? Mathf.FloorToInt((((float)m_EvensQty) / (float)m_Total) * 100) : 0;
            int val_odd = m_Total != 0 ? Mathf.FloorToInt((((float)m_OddsQty) / (float)m_Total) * 100) : 0;
            int val_high = m_Total != 0 ? Mathf.FloorToInt((((float)m_HighQty) / (float)m_Total) * 100) : 0;
            int val_low = m_Total != 0 ? Mathf.FloorToInt((((float)m_LowQty) / (float)m_Total) * 100) : 0;
            int val_0 = m_Total != 0 ? Mathf.FloorToInt((((float)m_ZerosQty) / (float)m_Total) * 100) : 0;

            string postfix = "% ";

            PutString(m_Lines, "BLACK",      TextAlignment.Left);    PutString(m_Lines, val_black + postfix, TextAlignment.Right);
            PutString(m_Lines, "RED",        TextAlignment.Left);    PutString(m_Lines, val_red   + postfix, TextAlignment.Right);

            PutString(m_Lines, "EVEN",       TextAlignment.Left);    PutString(m_Lines, val_even + postfix, TextAlignment.Right);
            PutString(m_Lines, "ODD",        TextAlignment.Left);    PutString(m_Lines, val_odd  + postfix, TextAlignment.Right);

            PutString(m_Lines, "BIG",        TextAlignment.Left);    PutString(m_Lines, val_high + postfix, TextAlignment.Right);
            PutString(m_Lines, "SMALL",      TextAlignment.Left);    PutString(m_Lines, val_low  + postfix, TextAlignment.Right);

            PutString(m_Lines, "ZERO",       TextAlignment.Left);    PutString(m_Lines, val_0 + postfix, TextAlignment.Right);

            if ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American)
            {
                int val_dzero = m_Total != 0 ? Mathf.FloorToInt((((float)m_DZerosQty) / (float)m_Total) * 100) : 0;

                PutString(m_Lines, "DZERO",  TextAlignment.Left);    PutString(m_Lines, val_dzero + postfix, TextAlignment.Right);
            }
            else
            {
                // European tables get two empty lines in place of the DZERO pair, keeping the same
                // line count.
                PutString(m_Lines, string.Empty, TextAlignment.Left);
                PutString(m_Lines, string.Empty, TextAlignment.Left);
            }
        }
    }

    /// <summary>
    /// Sets m_Type and the button visibility for it; _Horizontal matters only for TOTAL, where it
    /// chooses between the vertical and horizontal repeat buttons. In tournament mode every type
    /// except the intro becomes TOURNAMENT, which also hides the page button.
    /// </summary>
    private void SwitchToType(ViewType _Type, bool _Horizontal)
    {
        if (_Type != ViewType.ROULETTIST && IsTournament)
            _Type = ViewType.TOURNAMENT;

        m_Type = _Type;

        switch (_Type)
        {
            case ViewType.NORMAL:
            case ViewType.PERCENTAGE:
                m_RepeatRed.SetActive(false);
                m_RepeatBlack.SetActive(false);
                m_RepeatRed_Horizontal.SetActive(false);
                m_RepeatBlack_Horizontal.SetActive(false);
                DisableIntro();
                break;
            case ViewType.TOTAL:
                m_RepeatBlack.SetActive(!_Horizontal);
                m_RepeatRed.SetActive(!_Horizontal);
                m_RepeatRed_Horizontal.SetActive(_Horizontal);
                m_RepeatBlack_Horizontal.SetActive(_Horizontal);
                DisableIntro();
                break;
            case ViewType.ROULETTIST:
                m_RepeatRed.SetActive(false);
                m_RepeatBlack.SetActive(false);
                m_RepeatRed_Horizontal.SetActive(false);
                m_RepeatBlack_Horizontal.SetActive(false);
                // Re-arms DisableIntro so that its next call clears the intro text.
                m_ShowRoulettist = true;
                break;
            case ViewType.TOURNAMENT:
                m_Page.SetActive(false);
                m_RepeatRed.SetActive(false);
                m_RepeatBlack.SetActive(false);
                m_RepeatRed_Horizontal.SetActive(false);
                m_RepeatBlack_Horizontal.SetActive(false);
                DisableIntro();
                break;
            default:
                break;
        }

        // The dot index is one more than the type value; TOTAL (2) sets index 3.
        m_Dots.CurrDotIndex = 1 + (int)m_Type;
        // Passes the type after the tournament override has been applied.
        m_Page.GetComponent<GUIStatisticButton>().SetType(_Type);
    }
    #endregion

    #region Text formating methods
    /// <summary>
    /// Red cell text, right-aligned to 2 characters.
    /// </summary>
    private string GetLText(string _Text)
    {
        return string.Format("<color=red>{0}</color>", ExpandStringToLength(_Text, 2, TextAlignment.Right));
    }

    /// <summary>
    /// Green text, left-aligned to 1 character.
    /// </summary>
    private string GetMText(string _Text)
    {
        return string.Format("<color=lime>{0}</color>", ExpandStringToLength(_Text, 1, TextAlignment.Left));
    }

    /// <summary>
    /// Yellow is used for the black column, right-aligned to 2 characters.
    /// </summary>
    private string GetRText(string _Text)
    {
        return string.Format("<color=yellow>{0}</color>", ExpandStringToLength(_Text, 2, TextAlignment.Right));
    }

    /// <summary>
    /// Pads with spaces on the right for Left alignment and on the left otherwise, until the text
    /// without tab characters reaches _Length. Longer text is returned unchanged, never cut. "7"
    /// with length 2 and Right alignment gives " 7".
    /// </summary>
    private string ExpandStringToLength(string _Text, int _Length, TextAlignment _Align)
    {
        string s = _Text;

        if (_Align == TextAlignment.Left)
        {
            for (int i = s.Replace("\t", string.Empty).Length; i < _Length; i++)
            {
                s += " ";
            }
        }
        else
        {
            for (int i = s.Replace("\t", string.Empty).Length; i < _Length; i++)
            {
                s = " " + s;
            }
        }
        return s;
    }

    /// <summary>
    /// Integer form; it formats the number and forwards it.
    /// </summary>
    private void PutString(TextMesh _Mesh, int _Number, TextAlignment _Align, int _AreaLength = 5, bool newLine = true)
    {
        PutString(_Mesh, _Number.ToString(), _Align, _AreaLength, newLine);
    }

    /// <summary>
    /// Pads the text to _AreaLength, then colors its first 2 characters red, the third green and
    /// the rest yellow, so "BLACK" becomes "BL", "A" and "CK". The padded text needs at least 3
    /// characters or Substring throws, so short text needs an area of 3 or more.
    /// </summary>
    private void PutString(TextMesh _Mesh, string _Text, TextAlignment _Align, int _AreaLength = 5, bool newLine = true)
    {
        _Text = ExpandStringToLength(_Text, _AreaLength, _Align);
        string s1 = _Text.Substring(0, 2);
        string s2 = _Text.Substring(2, 1);
        string s3 = _Text.Substring(3, _Text.Length - 3);

        _Mesh.text += GetLText(s1) + GetMText(s2) + GetRText(s3) + (newLine ? "\n" : string.Empty);
    }
    #endregion

    #region Auto switch type of view
    /// <summary>
    /// Coroutine started by AutoSwitch; the StopAllCoroutines call in AutoSwitch cancels a pending
    /// one before it fires.
    /// </summary>
    private IEnumerator RestoreStatistic(SwitchState _State)
    {
        yield return new UnityEngine.WaitForSeconds(_State.Time);
        // -1 steps to the next type, and ChangeType may start the next timer through AutoSwitch.
        ChangeType(_State.AutoSwitchType ? -1 : (int)_State.Type, _State.Manual);
    }

    /// <summary>
    /// Cancels any pending switch and schedules the next one for the current type. An automatic run
    /// goes from NORMAL after 15 s to PERCENTAGE, after 3 s to TOTAL, and after 2 s steps with
    /// Manual true to NORMAL. A manual NORMAL schedules nothing, so the run stops until
    /// DisableRoulettist or ShowBetsStatistics calls AutoSwitch(false) again. After a manual
    /// switch, PERCENTAGE and TOTAL each return to NORMAL after 10 s.
    /// </summary>
    private void AutoSwitch(bool _ManualSwitch)
    {
        StopAllCoroutines();

        switch (m_Type)
        {
            case ViewType.PERCENTAGE:
                float percRestoreTime = _ManualSwitch ? RESTORE_TIME : CHANGE_2_REPEAT_RATE;
                StartCoroutine("RestoreStatistic", new SwitchState() { Type = _ManualSwitch ? ViewType.NORMAL : ViewType.TOTAL, Time = percRestoreTime, AutoSwitchType = false, Manual = _ManualSwitch });
                break;
            case ViewType.TOTAL:
                float totalRestoreTime = _ManualSwitch ? RESTORE_TIME : REPEAT_2_DEFAULT_RATE;
                StartCoroutine("RestoreStatistic", new SwitchState() { Type = ViewType.NORMAL, Time = totalRestoreTime, AutoSwitchType = true, Manual = true });
                break;
            case ViewType.NORMAL:
                if (!_ManualSwitch)
                    StartCoroutine("RestoreStatistic", new SwitchState() { Type = ViewType.PERCENTAGE, Time = DEFAULT_2_CHANCE_RATE, AutoSwitchType = false, Manual = _ManualSwitch });
                break;
            // ROULETTIST and TOURNAMENT schedule nothing.
            default:
                break;
        }
    }
    #endregion
}
