/*
 * Builds a bet error balloon tied to one player's bet cell. The static Instantiate creates the UI
 * object and calls the private Create, which stores the table, player and cell type and chooses
 * where the balloon sits. If the cell holds a valid top chip, the balloon follows a point one chip
 * width above that chip. Otherwise it sits at the table's balloon point for the cell type. The
 * base class runs showing, fading and placement through the overridden properties and
 * GetTargetPos.
 */
using UnityEngine;

public class GUIBetErrorBalloon : GUIInfoBaloon
{
    #region Fields

    private const float SHOW_TIME = 1.5f;
    private Baccarat m_Table;
    private BccCellType m_CellType;
    private bool m_Instant;
    private PlayerBaccarat m_Player;
    private bool m_ShowAboveChips;
    private Chip m_TopChip;

    #endregion

    public BccCellType CellType
    {
        get { return m_CellType; }
    }
    
    #region Factory

    public static GUIBetErrorBalloon Instantiate(UINode _Group, string _ID, Rect _Rect, BccCellType _CellType, Baccarat _SceneTable, PlayerBaccarat _Player, bool _Animate, string _Message, bool _Instant = false)
    {
        GUIBetErrorBalloon _GUIInfoBalloon = UITools.CreateObject<GUIBetErrorBalloon>(_Group, _ID);
        _GUIInfoBalloon.Create(_Rect, _CellType, _SceneTable, _Player, _Animate, _Message, _Instant);
        return _GUIInfoBalloon;
    }

    #endregion

    #region Template

    protected override UIStyle TextStyle { get { return AppConfig.IS_HD ? UIRender.GetStyle("baccarat_beterror_balloon_r_hd") : UIRender.GetStyle("baccarat_beterror_balloon_r"); } }

    protected override bool JumpOnStart { get { return true; } }

    protected override float MinShowValue { get { return 0.8f; } }

    protected override bool MoveWhileFadingOut { get { return true; } }
    /// <summary>
    /// With the instant flag, fade-in time is zero, so the balloon appears at once.
    /// </summary>
    protected override float FadeInTime { get { return m_Instant ? 0.0f : 0.35f; } }

    protected override float FadeOutTime { get { return 0.5f; } }
    #endregion

    #region Private methods

    private void Create(Rect _Rect, BccCellType _CellType, Baccarat _SceneTable, PlayerBaccarat _Player, bool _Animate, string _Message, bool _Instant)
    {
        m_Table = _SceneTable;
        m_CellType = _CellType;
        m_Instant = _Instant;
        m_Player = _Player;
        BaccaratCell _Cell = _SceneTable.DealerAnimator.GetCell(m_Player, m_CellType);
        m_TopChip = _Cell != null ? _Cell.Chips.TopChip() : null;
        // The choice between chip and cell anchor is made once here and is not checked again
        // later.
        m_ShowAboveChips = ExtentionChip.Valid(m_TopChip);

        Create(_Rect, _Message, _SceneTable.GUICamera, GUIInfoBaloon.AnchorType.Center, _Animate, SHOW_TIME);
    }

    protected override Vector3 GetTargetPos()
    {
        if (m_ShowAboveChips)
        {
            // Once the remembered chip is no longer valid, a NaN vector is returned instead of
            // falling back to the cell's balloon point.
            if (!ExtentionChip.Valid(m_TopChip))
                return new Vector3(float.NaN, float.NaN, float.NaN);

            return m_TopChip.transform.position + Vector3.up * m_Table.ChipWidth();
        }
        return m_Table.GetBalloonPoint(m_CellType).position;
    }

    protected override void FadeInFunc(UINode _Label, AnchorType _AnchorType, float _Phase)
    {
        // The eased phase is clamped to 0..1 before it becomes the label's alpha.
        _Label.SetAlpha(Mathf.Clamp01(Utility.EaseOutQuadFunc(0.0f, 1.0f, _Phase)));
    }

    protected override void CreateLabelContent(UINode _Group, Rect _Rect, AnchorType _AnchorType, string _Value)
    {
        UIStyle _LeftStyle = AppConfig.IS_HD ? UIRender.GetStyle("baccarat_beterror_balloon_l_hd") : UIRender.GetStyle("baccarat_beterror_balloon_l");
        UIStyle _RightStyle = AppConfig.IS_HD ? UIRender.GetStyle("baccarat_beterror_balloon_r_hd") : UIRender.GetStyle("baccarat_beterror_balloon_r");
        // The two background halves share the rect's width: the left half is widened by the left
        // style's right padding and the right half starts there, narrowed by the same amount. For
        // example, width 200 and padding 10 give a left half 110 wide and a right half starting at
        // x+110, 90 wide, 200 in total.
        UIImage.Create(_Group, "left_bg", new Rect(_Rect.x, _Rect.y, _Rect.width / 2 + _LeftStyle.Padding.right, _Rect.height), _LeftStyle, false);
        UIImage.Create(_Group, "right_bg", new Rect(_Rect.x + _Rect.width / 2 + _LeftStyle.Padding.right, _Rect.y, _Rect.width / 2 - _LeftStyle.Padding.right, _Rect.height), _RightStyle, false);
        // The text is created last, over the full rect, with the same right-hand style TextStyle
        // returns.
        UIText.Create(_Group, "text", new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height), _Value, TextStyle);
    }
    #endregion
}
