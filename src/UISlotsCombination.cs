/*
 * Draws one winning line across a grid of slot reels: a highlighted cell in each column, line
 * segments with shadows linking those cells, a payout tag at the start and an optional end cap.
 * Create sizes one cell from the rect and the column and row counts, then builds fixed pools of
 * hidden visuals, one per column, plus one extra line and shadow for the cap segment. Setup must
 * run after Create: it picks a row per column from the offsets, places and shows the needed pool
 * items and hides the rest. Show, FadeIn and FadeOut all drive the one shared combination color
 * alpha through coroutines, and each first stops any running fade.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Provides GUI representation class for displaying a virtual slots reel combination line.
/// </summary>
public class UISlotsCombination : UINode
{
    // Members

    private int m_ColCount;                     // Number of columns.
    private int m_RowCount;                     // Number of rows.
    private UISize m_Size;                      // Single reel size.
    private bool m_HasCap;                      // Should we show an edge line cap as well.

    private UIImage[] m_Backgrounds;            // Reel visual backgrounds.
    private UIImage[] m_Foregrounds;            // Reel visual foregrounds.
    private UILine[] m_Shadows;                 // Reel line shadow lines.
    private UILine[] m_Lines;                   // Reel line lines.
    private UILine[] m_Highlights;              // Icon highlights lines.

    private UINode m_BackgroundsNode;           // Child node for the backgrounds.
    private UINode m_ForegroundsNode;           // Child node for the foregrounds.
    private UINode m_ShadowsNode;               // Child node for the shadows.
    private UINode m_LinesNode;                 // Child node for the lines.
    private UINode m_HighlightsNode;            // Child node for the highlights.

    private UIImage m_RightLineCap;             // Right line cap.
    private UISlotsLineCap m_PayoutCap;         // Left line cap with a payout tag.

    private UIAttributeColor m_CombinationColor;// Combination color attribute.
    private UIAttributeColor m_HighlightColor;  // Highlight color attribute.    

    // Constructors

    /// <summary>
    /// Create an instance of this class as a child of the given group.
    /// </summary>
    /// <param name="_Group">Group node.</param>
    /// <param name="_ID">Instance ID.</param>
    /// <param name="_Rect">Rectangle in parents space.</param>
    /// <param name="_ColCount">Number of columns.</param>
    /// <param name="_RowCount">Number of rows.</param>
    /// <param name="_HasCap">Should an edge line cap be shown.</param>
    public static UISlotsCombination Create(UINode _Group, string _ID, Rect _Rect, int _ColCount, int _RowCount, bool _HasCap)
    {
        UISlotsCombination m = UITools.CreateObject<UISlotsCombination>(_Group, _ID);
        // Create must run right after the object exists, because it builds all the pools that
        // Setup reads.
        m.Create(_Rect, _ColCount, _RowCount, _HasCap);
        return m;
    }

    /// <summary>
    /// Setup combination using given offsets parameters.
    /// </summary>
    /// <param name="_Offsets">Combination offsets.</param>
    /// <param name="_Length">Length of combination, is equal to number of reels.</param>
    /// <param name="_Payout">Payout amount.</param>
    /// <param name="_Color">Line color.</param>
    public void Setup(int[] _Offsets, int _Length, long _Payout, SlotsLineColor _Color)
    {
        if (_Offsets == null)
            return;

        // The cap segment needs one more line and shadow than there are reels. For example, 5
        // reels with a cap show 6 of each, which is why those pools hold column count + 1 items.
        int length = _Length;
        if (m_HasCap)
            ++length;

        SetShadowsActive(length);
        SetLinesActive(length, _Color);

        // The code reads the returned points as consecutive pairs, where points 2*i and 2*i+1 are
        // the ends of column i's segment. Any points after index 2*_Length form the cap segment.
        Vector2[] points = SlotsUtils.GetPoints(m_Size, new RectOffset(6, 6, 6, 6), _Offsets, _Length);
        SetBackgroundsActive(_Length, _Offsets, _Color);
        SetForegroundsActive(_Length, _Offsets, _Color);
        SetCapsActive(points[0], points[points.Length - 1], _Color, _Payout);
        for (int i = 0; i < _Length; ++i)
        {
            int hi = 2 * i;
            int lo = hi + 1;

            // A column whose point pair falls outside the array is skipped, and its line and
            // shadow keep only what the Set...Active calls above gave them.
            if (hi < 0 || hi >= points.Length || lo < 0 || lo >= points.Length)
                continue;

            if (i < m_Shadows.Length)
            {
                Vector2 vec = (points[lo] - points[hi]);

                // A flat segment gets a plain two-point shadow. A sloped one is extended 8 units
                // past both ends along its own direction and given faded edges, so neighbouring
                // sloped shadows run on past the joints.
                if (Mathf.Approximately(0f, vec.y))
                    m_Shadows[i].SetPoints(new Vector2[] { points[hi], points[lo] });
                else
                {
                    Vector2 off = vec.normalized * 8f;
                    m_Shadows[i].SetPoints(new Vector2[] { points[hi] - off, points[hi], points[lo], points[lo] + off });
                    m_Shadows[i].FadeEdge(0.01f, 0.01f);
                }

                m_Shadows[i].gameObject.SetActive(true);
            }

            if (i < m_Lines.Length)
            {
                m_Lines[i].SetPoints(new Vector2[] { points[hi], points[lo] });
                m_Lines[i].gameObject.SetActive(true);
            }
        }

        // With 5 reels and 12 points, off is 10 and rem is 2, so the cap segment uses points 10
        // and 11.
        if (_Length >= 0)
        {
            int off = _Length * 2;
            int rem = Mathf.Max(0, points.Length - off);

            Vector2[] remaining = new Vector2[rem];
            for (int i = 0; i < remaining.Length; ++i)
                remaining[i] = points[off + i];

            if (_Length < m_Shadows.Length && m_HasCap)
            {
                // vec points from the second remaining point back to the first, so off2 puts the
                // extra shadow point 8 units beyond the start of the cap segment, away from it.
                Vector2 vec = (remaining[0] - remaining[1]);
                Vector2 off2 = vec.normalized * 8f;

                m_Shadows[_Length].SetPoints(0, new Vector2[] { remaining[0] + off2 });
                m_Shadows[_Length].SetPoints(1, remaining);
                m_Shadows[_Length].FadeEdge(0.01f, 0f);
                m_Shadows[_Length].gameObject.SetActive(true);
            }

            if (_Length < m_Lines.Length && m_HasCap)
            {
                m_Lines[_Length].SetPoints(remaining);
                m_Lines[_Length].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Show clip.
    /// </summary>
    /// <param name="_FadeInTime">Fade-in time.</param>
    /// <param name="_ShowTime">Show time.</param>
    /// <param name="_FadeOutTime">Fade-out time.</param>
    public void Show(float _FadeInTime, float _ShowTime, float _FadeOutTime)
    {
        StopAllCoroutines();

        // Alpha is reset first, so the clip always fades in from invisible. If the object is
        // inactive, no coroutine starts and the combination stays hidden.
        m_CombinationColor.Alpha = 0f;
        if (gameObject.activeInHierarchy)
            StartCoroutine(ShowRoutine(_FadeInTime, _ShowTime, _FadeOutTime));
    }

    /// <summary>
    /// Fade-in clip.
    /// </summary>
    /// <param name="_Delay">Fade delay.</param>
    /// <param name="_Duration">Fade duration.</param>
    public void FadeIn(float _Delay, float _Duration)
    {
        StopAllCoroutines();

        // On an inactive object, or when delay plus duration is about zero, the alpha jumps
        // straight to fully visible instead of fading.
        if (gameObject.activeInHierarchy && (_Delay + _Duration) > float.Epsilon)
            StartCoroutine(FadeRoutine(1f, _Delay, _Duration));
        else
            m_CombinationColor.Alpha = 1f;
    }

    /// <summary>
    /// Fade-out clip.
    /// </summary>
    /// <param name="_Delay">Fade delay.</param>
    /// <param name="_Duration">Fade duration.</param>
    public void FadeOut(float _Delay, float _Duration)
    {
        StopAllCoroutines();

        // Under the same conditions as FadeIn, the alpha is set to zero at once.
        if (gameObject.activeInHierarchy && (_Delay + _Duration) > float.Epsilon)
            StartCoroutine(FadeRoutine(0f, _Delay, _Duration));
        else
            m_CombinationColor.Alpha = 0f;
    }

    // Internal
    private void Create(Rect _Rect, int _ColCount, int _RowCount, bool _HasCap)
    {
        base.Create(_Rect);

        // Every fade routine reads and writes this attribute's alpha, so it must exist before any
        // Show or Fade call.
        EnableAttribute(m_CombinationColor = new UIAttributeColor(this));

        m_ColCount = _ColCount;
        m_RowCount = _RowCount;
        // One cell is the node's rect divided evenly, e.g. a 500x300 rect with 5 columns and 3
        // rows gives 100x100 cells.
        m_Size = new UISize(RectInLCS.width / m_ColCount, RectInLCS.height / m_RowCount);
        m_HasCap = _HasCap;

        // The groups are attached as children in this sequence: shadows, backgrounds, lines,
        // foregrounds, then caps.
        CreateShadows();
        CreateBackgrounds();
        CreateLines();
        CreateForegrounds();
        CreateLineCaps();
    }

    private void CreateBackgrounds()
    {
        m_BackgroundsNode = UINode.Create(this, "backgrounds", RectInLCS, false);
        m_BackgroundsNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // There is one cell per column. Each starts at row 0 and hidden, and Setup moves it to its
        // offset row.
        m_Backgrounds = new UIImage[m_ColCount];
        for (int i = 0; i < m_Backgrounds.Length; ++i)
        {
            m_Backgrounds[i] = UIFrame.Create(m_BackgroundsNode, "background", GetItemRect(i, 0), UIStyle.none);
            m_Backgrounds[i].gameObject.SetActive(false);
        }
    }

    private void CreateForegrounds()
    {
        m_ForegroundsNode = UINode.Create(this, "foregrounds", RectInLCS, false);
        m_ForegroundsNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_Foregrounds = new UIImage[m_ColCount];
        for (int i = 0; i < m_Foregrounds.Length; ++i)
        {
            m_Foregrounds[i] = UIFrame.Create(m_ForegroundsNode, "foreground", GetItemRect(i, 0), UIStyle.none);
            m_Foregrounds[i].gameObject.SetActive(false);
        }
    }

    private void CreateShadows()
    {
        m_ShadowsNode = UINode.Create(this, "shadows", RectInLCS, false);
        m_ShadowsNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // The extra slot at index m_ColCount holds the cap-segment shadow that Setup fills when
        // m_HasCap is set.
        m_Shadows = new UILine[m_ColCount + 1];
        for (int i = 0; i < m_Shadows.Length; ++i)
        {
            m_Shadows[i] = UILine.Create(m_ShadowsNode, string.Format("shadow_{0}", i), RectInLCS, 18f, 0, UIRender.GetStyle("slots_line_shadow"), true);
            m_Shadows[i].gameObject.SetActive(false);
        }
    }

    private void CreateLines()
    {
        m_LinesNode = UINode.Create(this, "lines", RectInLCS, false);
        m_LinesNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_Lines = new UILine[m_ColCount + 1];
        for (int i = 0; i < m_Lines.Length; ++i)
        {
            m_Lines[i] = UILine.Create(m_LinesNode, string.Format("line_{0}", i), RectInLCS, 8f, 0, UIStyle.none, true);
            m_Lines[i].gameObject.SetActive(false);
        }
    }

    private void CreateLineCaps()
    {
        m_PayoutCap = UISlotsLineCap.Create(this, "payout_cap", Vector2.zero, HorizontalAlignment.Right, string.Empty, UIStyle.none);
        m_PayoutCap.gameObject.SetActive(false);

        m_RightLineCap = UIImage.Create(this, "index_cap", Rect.zero, UIStyle.none, false);
        // The cap keeps this fixed size, and SetCapsActive moves it to the line's end point
        // through Offset.
        m_RightLineCap.RectInLCS = new Rect(-0.5f, -10.5f, 12f, 20f);
        m_RightLineCap.gameObject.SetActive(false);
    }

    private static readonly Color32 m_TextColorForDarkLine = Color.white;
    /// <summary>
    /// The payout text color is picked by the line's Dark flag, to contrast with a dark or light
    /// tag.
    /// </summary>
    private static readonly Color32 m_TextColorForLightLine = new Color32(89, 52, 0, 255);

    /// <summary>
    /// The first _Count cells are shown and the rest hidden, so a short combination after a long
    /// one leaves no stale cells. A cell with no matching offset keeps its last rect.
    /// </summary>
    private void SetBackgroundsActive(int _Count, int[] _Offsets, SlotsLineColor _LineColor)
    {
        UIStyle backgroundStyle = _LineColor.Dark ? UIRender.GetStyle("slots_combination_background_dark") : UIRender.GetStyle("slots_combination_background_light");

        for (int i = 0; i < m_Backgrounds.Length; ++i)
        {
            UIImage bg = m_Backgrounds[i];

            if (bg.IsNULL())
                continue;

            bool show = (i < _Count);
            bg.gameObject.SetActive(show);
            if (!show)
                continue;

            if (_Offsets != null && i < _Offsets.Length)
                bg.Rect = GetItemRect(i, _Offsets[i]);

            bg.Color = _LineColor;
            bg.ImageStyle = backgroundStyle;
        }
    }

    private void SetForegroundsActive(int _Count, int[] _Offsets, SlotsLineColor _LineColor)
    {
        UIStyle foregroundStyle = _LineColor.Dark ? UIRender.GetStyle("slots_combination_foreground_dark") : UIRender.GetStyle("slots_combination_foreground_light");

        for (int i = 0; i < m_Foregrounds.Length; ++i)
        {
            UIImage bg = m_Foregrounds[i];

            if (bg.IsNULL())
                continue;

            bool show = (i < _Count);
            bg.gameObject.SetActive(show);
            if (!show)
                continue;

            if (_Offsets != null && i < _Offsets.Length)
                bg.Rect = GetItemRect(i, _Offsets[i]);

            bg.Color = _LineColor;
            bg.ImageStyle = foregroundStyle;
        }
    }

    /// <summary>
    /// Only visibility, color and style are set here. Setup supplies the points afterwards for the
    /// visible lines.
    /// </summary>
    private void SetLinesActive(int _Count, SlotsLineColor _LineColor)
    {
        UIStyle lineStyle = _LineColor.Dark ? UIRender.GetStyle("slots_line_dark") : UIRender.GetStyle("slots_line_light");

        for (int i = 0; i < m_Lines.Length; ++i)
        {
            UILine line = m_Lines[i];

            if (line.IsNULL())
                continue;

            bool show = (i < _Count);
            line.gameObject.SetActive(show);
            if (!show)
                continue;

            line.Color = _LineColor;
            line.Style = lineStyle;
        }
    }

    /// <summary>
    /// Shadows take no color or style, only visibility, because their style is fixed when they are
    /// created.
    /// </summary>
    private void SetShadowsActive(int _Count)
    {
        for (int i = 0; i < m_Shadows.Length; ++i)
        {
            UILine shadow = m_Shadows[i];

            if (shadow.IsNotNULL())
                shadow.gameObject.SetActive((i < _Count));
        }
    }

    private void SetCapsActive(Vector2 _Start, Vector2 _End, SlotsLineColor _LineColor, long _Payout)
    {
        // The payout tag is always shown at the first point. The right cap below is shown only
        // when the combination was created with a cap.
        if (m_PayoutCap.IsNotNULL())
        {
            m_PayoutCap.Style = _LineColor.Dark ? UIRender.GetStyle("slots_line_cap_dark") : UIRender.GetStyle("slots_line_cap_light");
            m_PayoutCap.TextColor = _LineColor.Dark ? m_TextColorForDarkLine : m_TextColorForLightLine;
            m_PayoutCap.BackgroundColor = _LineColor;
            m_PayoutCap.Text = Utility.ToDisplayCurrencyString(_Payout);
            m_PayoutCap.Offset = _Start;
            m_PayoutCap.gameObject.SetActive(true);
        }

        if (m_RightLineCap.IsNotNULL())
        {
            m_RightLineCap.ImageStyle = _LineColor.Dark ? UIRender.GetStyle("slots_line_end_cap_dark") : UIRender.GetStyle("slots_line_end_cap_light");
            m_RightLineCap.Color = _LineColor;
            m_RightLineCap.Offset = _End;
            m_RightLineCap.gameObject.SetActive(m_HasCap);
        }
    }

    private Rect GetItemRect(int _Col, int _Row)
    {
        // RectOffset.Add grows the cell by 6 on each side. For column 2, row 1 of a 100x100 grid,
        // (200,100,100,100) becomes (194,94,112,112).
        return new RectOffset(6, 6, 6, 6).Add(new Rect(m_Size.width * _Col, m_Size.height * _Row, m_Size.width, m_Size.height));
    }

    // Coroutines

    private IEnumerator FadeRoutine(float _Alpha, float _Delay, float _Duration)
    {
        if (_Delay > float.Epsilon)
            yield return new WaitForSeconds(_Delay);

        // The start alpha is read after the delay, so a fade that was stopped partway resumes from
        // wherever the alpha was left.
        float source = m_CombinationColor.Alpha;
        float target = Mathf.Clamp01(_Alpha);

        // If the alpha is already at the target, the frame loop is skipped. A zero duration also
        // skips it, and the final assignment then applies the alpha at once.
        if (!Mathf.Approximately(source, target))
        {
            float time = 0f;
            while (time < _Duration)
            {
                yield return null;
                time += Time.deltaTime;
                // Time is added before the lerp, so the first frame already moves the alpha, and
                // the last step may overshoot 1. Lerp clamps that, and the alpha is set exactly
                // again afterwards.
                m_CombinationColor.Alpha = Mathf.Lerp(source, target, time / _Duration);
            }
        }

        m_CombinationColor.Alpha = _Alpha;
    }

    private IEnumerator ShowRoutine(float _FadeInTime, float _ShowTime, float _FadeOutTime)
    {
        yield return FadeRoutine(1f, 0f, _FadeInTime);

        // A negative show time leaves the combination fully visible with no fade-out.
        if (_ShowTime < 0f)
            yield break;

        // The show time is used as the delay before the fade-out, so the line stays fully visible
        // that long.
        yield return FadeRoutine(0f, _ShowTime, _FadeOutTime);
    }
}
