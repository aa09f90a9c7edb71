/*
 * Builds a compact baccarat statistics table: a label column on the left and five outcome columns
 * (player, banker, tie, player pair, banker pair), each with an icon-and-title row, a count row
 * and a ratio row. Create lays everything out and keeps the count and ratio texts in fields
 * through the out parameters of CreateColumn. UpdateValues later rewrites only those texts from a
 * new BaccaratStatInfo. SetScore and SetRatio format the values and, for the player column only,
 * widen the left-hand labels according to how wide the player numbers are.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using System.Globalization;

public class UIBccMinStat : UINode
{
    #region CRUD

    /// <summary>
    /// Creates the node under _Group with UITools and then runs the instance Create, which assigns
    /// every text field that UpdateValues relies on.
    /// </summary>
    public static UIBccMinStat Create(UINode _Group, string _ID, Rect _Rect, BaccaratStatInfo _Stat,
        UIStyle _PWinStyle, UIStyle _BWinStyle, UIStyle _TWinStyle, UIStyle _PWin_PPStyle, 
            UIStyle _BWin_BPStyle)
    {
        UIBccMinStat node = UITools.CreateObject<UIBccMinStat>(_Group, _ID);
        node.Create(_Rect, _Stat, _PWinStyle, _BWinStyle, _TWinStyle, _PWin_PPStyle, _BWin_BPStyle);
        return node;
    }
    #endregion
    //-----------------------------------------------------------------------------

    #region Values
    private BaccaratStatInfo m_Stat;

    private UIStyle m_PWinStyle;
    private UIStyle m_BWinStyle;
    private UIStyle m_TWinStyle;
    private UIStyle m_PWin_PPStyle;
    private UIStyle m_BWin_BPStyle;

    private UINode m_ColumnHeader;

    private UIText m_PlayerWinGamesText;
    private UIText m_PlayerWinGamesRatioText;

    private UIText m_BankWinGamesText;
    private UIText m_BankWinGamesRatioText;

    private UIText m_TieWinGamesText;
    private UIText m_TieWinRatioGamesText;

    private UIText m_PPWinGamesText;
    private UIText m_PPWinGamesRatioText;

    private UIText m_BPWinGamesText;
    private UIText m_BPWinGamesRatioText;

    private UIText m_WinGamesText;
    private UIText m_WinRatioText;

    /// <summary>
    /// Base width of the win-games and win-ratio labels. SetScore and SetRatio always widen from
    /// this constant, never from the current width, so repeated updates do not accumulate.
    /// </summary>
    private const float FIRST_RECT_WIDTH = 95;

    #endregion
    //-----------------------------------------------------------------------------

    #region Function
    public void Create(Rect _Rect, BaccaratStatInfo _Stat,
                UIStyle _PWinStyle,
                UIStyle _BWinStyle,
                UIStyle _TWinStyle,
                UIStyle _PWin_PPStyle,
                UIStyle _BWin_BPStyle)
    {
        base.Create(_Rect);
        m_PWinStyle = _PWinStyle;
        m_BWinStyle = _BWinStyle;
        m_TWinStyle = _TWinStyle;
        m_PWin_PPStyle = _PWin_PPStyle;
        m_BWin_BPStyle = _BWin_BPStyle;

        m_Stat = _Stat;

        // The tie column gets width, a sixth of the space left after a 100-wide label area, and
        // the other four columns share what remains. For a 700-wide node, width = 100 and
        // secondWidth = 600 / 5 = 120, so the columns start at 110, 230, 350, 450 and 570 and end
        // at 690.
        float firstWidth = 100f;
        float rowHeight = 40;
        float width = (Rect.width - firstWidth) / 6;
        float secondWidth = (Rect.width - width) / 5;

        Rect columnHeaderRect = new Rect(0, 0, firstWidth, rowHeight * 3);

        m_ColumnHeader = UINode.Create(this, "column_header", columnHeaderRect, false);

        // This first label is 110 wide, which is also the x where the player column begins; the
        // two labels below it use FIRST_RECT_WIDTH.
        Rect betsRect = new Rect(0, 0, 110, rowHeight);

        UIText.Create(m_ColumnHeader, "bets", betsRect,
            Language.Get("BACCARAT_STAT_WIN_GAMES"), UIRender.GetStyle("bcc_stat_header_text"));

        Rect winRect = new Rect(0, betsRect.y + betsRect.height, FIRST_RECT_WIDTH, betsRect.height);

        m_WinGamesText = UIText.Create(m_ColumnHeader, "win_games", winRect,
            Language.Get("BACCARAT_STAT_BETS"), UIRender.GetStyle("bcc_stat_header_text"));

        Rect winRatioRect = new Rect(0, winRect.y + winRect.height, FIRST_RECT_WIDTH, betsRect.height - 10);
        m_WinRatioText = UIText.Create(m_ColumnHeader, "win_ratio", winRatioRect,
            Language.Get("BACCARAT_STAT_WIN_RATIO"), UIRender.GetStyle("bcc_stat_header_text"));

        Rect pwinRect = new Rect(betsRect.x + betsRect.width, 0, secondWidth, rowHeight * 3);

        // The out arguments write straight into the fields. So m_PlayerWinGamesText already refers
        // to the new count text when CreateColumn calls SetScore, and the label widening runs
        // during construction. That requires m_WinGamesText and m_WinRatioText to be created
        // before this call.
        CreateColumn(pwinRect, UIRender.GetStyle("bcc_stat_header_text_player"), m_PWinStyle, 
            m_Stat.PlayerWon, m_Stat.PlayerWonRatio, Language.Get("BACCARAT_DIALOG_STAT_PLAYER"), rowHeight, out m_PlayerWinGamesText, out m_PlayerWinGamesRatioText);

        // The separator y works out to (0 + 40 + 40) * 0.5 = 40, the border between the title row
        // and the count row, across the full node width.
        CreateLine(new Rect(0, (betsRect.y + betsRect.height + winRect.y) * 0.5f, Rect.width, 2));

        Rect bwinRect = new Rect(pwinRect.x + pwinRect.width, 0, secondWidth, rowHeight * 3);

        CreateColumn(bwinRect, UIRender.GetStyle("bcc_stat_header_text_banker"), m_BWinStyle,
            m_Stat.BankerWon, m_Stat.BankerWonRatio, Language.Get("BACCARAT_DIALOG_STAT_BANKER"), rowHeight, 
                out m_BankWinGamesText, out m_BankWinGamesRatioText);


        Rect twinRect = new Rect(bwinRect.x + bwinRect.width, 0, width, rowHeight * 3);

        CreateColumn(twinRect, UIRender.GetStyle("bcc_stat_header_text_tie"), m_TWinStyle,
            m_Stat.TieWon, m_Stat.TieWonRatio, Language.Get("BACCARAT_DIALOG_STAT_TIE"), rowHeight, 
                out m_TieWinGamesText, out m_TieWinRatioGamesText);


        Rect pwinppRect = new Rect(twinRect.x + twinRect.width, 0, secondWidth, rowHeight * 3);
        CreateColumn(pwinppRect, UIRender.GetStyle("bcc_stat_header_text_player"), m_PWin_PPStyle,
                m_Stat.PlayerPairWon, m_Stat.PlayerPairWonRatio, Language.Get("BACCARAT_DIALOG_STAT_TABLO_PP"), rowHeight, 
                        out m_PPWinGamesText, out m_PPWinGamesRatioText);

        Rect bwinbpRect = new Rect(pwinppRect.x + pwinppRect.width, 0, secondWidth, rowHeight * 3);
        CreateColumn(bwinbpRect, UIRender.GetStyle("bcc_stat_header_text_banker"), m_BWin_BPStyle,
                m_Stat.BankerPairWon, m_Stat.BankerPairWonRatio, Language.Get("BACCARAT_DIALOG_STAT_TABLO_BP"), rowHeight,
                    out m_BPWinGamesText, out m_BPWinGamesRatioText);

    }


    /// <summary>
    /// Replaces the stored stats and rewrites the count and ratio of all five columns. A field left
    /// unassigned because Create was not run makes the text assignment in SetScore throw.
    /// </summary>
    public void UpdateValues(BaccaratStatInfo _Info)
    {
        m_Stat = _Info;
        SetScore(m_PlayerWinGamesText, m_Stat.PlayerWon);
        SetRatio(m_PlayerWinGamesRatioText, m_Stat.PlayerWonRatio);

        SetScore(m_BankWinGamesText, m_Stat.BankerWon);
        SetRatio(m_BankWinGamesRatioText, m_Stat.BankerWonRatio);

        SetScore(m_PPWinGamesText, m_Stat.PlayerPairWon);
        SetRatio(m_PPWinGamesRatioText, m_Stat.PlayerPairWonRatio);

        SetScore(m_BPWinGamesText, m_Stat.BankerPairWon);
        SetRatio(m_BPWinGamesRatioText, m_Stat.BankerPairWonRatio);

        SetScore(m_TieWinGamesText, m_Stat.TieWon);
        SetRatio(m_TieWinRatioGamesText, m_Stat.TieWonRatio);

    }

    private void CreateLine(Rect _Rect)
    {
        UIImage.Create(this, "upline", _Rect, UIRender.GetStyle("bcc_line"));
    }

    /// <summary>
    /// Builds one column as its own node with three rows: icon and title, count, and ratio, the
    /// last 10 shorter. The count and ratio texts start empty and are filled through SetScore and
    /// SetRatio, so their formatting lives in one place.
    /// </summary>
    private void CreateColumn(Rect _Rect, UIStyle _HeaderStyle, UIStyle _IconStyle, 
        int _Score, float _Ratio, string _HeaderText, float _RowHeight, 
            out UIText _Row1Text, out UIText _Row2Text)
    {
        UINode column = UINode.Create(this, "column", _Rect, false);

        float rowHeight = _RowHeight;

        float imageY = (rowHeight - _IconStyle.SpriteSize.height) * 0.5f;

        // The title is measured against a width limit of the column width minus the icon width and
        // 15 units of spacing.
        float headerWidth = _HeaderStyle.CalcSize(_HeaderText, _Rect.width -
            _IconStyle.SpriteSize.width - 5 - 10, true).x;

        float rowWidth = _IconStyle.SpriteSize.width + 5 + headerWidth;

        // This reduces to _Rect.width / 2 - rowWidth / 2, which centres icon, 5-unit gap and title
        // as one block. For example, a 120 column with a 20 icon and a 60 title gives rowWidth 85
        // and imageX 17.5, so the title spans 42.5 to 102.5.
        float imageX = (_Rect.width * 0.5f - (rowWidth * 0.5f - 5 - _IconStyle.SpriteSize.width)) - 
            _IconStyle.SpriteSize.width - 5;

        Rect iconRect = new Rect(imageX, imageY, _IconStyle.SpriteSize.width, _IconStyle.SpriteSize.width);

        UIImage.Create(column, "icon", iconRect, _IconStyle);

        Rect headerRect = new Rect(iconRect.x + iconRect.width + 5, 0, headerWidth, rowHeight);

        UIText.Create(column, "text", headerRect, _HeaderText, _HeaderStyle);


        Rect scoreRect = new Rect(0, headerRect.y + headerRect.height, _Rect.width, rowHeight);

        _Row1Text = UIText.Create(column, "score", scoreRect,
            string.Empty, UIRender.GetStyle("bcc_stat_text_score"));

        SetScore(_Row1Text, _Score);

        Rect ratioRect = new Rect(0, scoreRect.y + scoreRect.height, _Rect.width, rowHeight - 10);

        _Row2Text = UIText.Create(column, "ratio", ratioRect,
            string.Empty, UIRender.GetStyle("bcc_stat_text_ratio"));

        SetRatio(_Row2Text, _Ratio);
    }

    /// <summary>
    /// The score is an int, so the rounding to tenths leaves it unchanged and 12 prints as "12".
    /// Invariant culture keeps the output the same in every locale.
    /// </summary>
    private void SetScore(UIText _Text, int _Score)
    {
        _Text.Text = ((Mathf.Round(_Score * 10f)) / 10f).ToString(CultureInfo.InvariantCulture);

        // Only the player count text triggers this. The win-games label is widened by half the
        // free space in the count cell: a 120 cell holding a 20-wide number gives _x = 50 and a
        // label width of 145.
        if (_Text.IsEqual(m_PlayerWinGamesText) && m_WinGamesText.IsNotNULL())
        {
            float width = UIRender.GetStyle("bcc_stat_text_score").CalcWidth(_Text.Text);

            float _x = ((_Text.Rect.width - width) * 0.5f);

            Rect _r = m_WinGamesText.Rect;
            m_WinGamesText.Rect = new Rect(_r.x, _r.y, FIRST_RECT_WIDTH + _x, _r.height);
        }
    }
    private void SetRatio(UIText _Text, float _Ratio)
    {
        // Rounds to one decimal before formatting: 45.678 becomes 456.78, rounds to 457 and prints
        // as 45.7, which is then inserted into the localized ratio pattern.
        _Text.Text = Utility.StringFormat(Language.Get("BACCARAT_RATIO_FORMAT"), ((Mathf.Round(_Ratio * 10f)) / 10f).ToString(CultureInfo.InvariantCulture));

        // Applies the same widening as SetScore to the win-ratio label, measured from the player
        // ratio text in the ratio style.
        if (_Text.IsEqual(m_PlayerWinGamesRatioText) && m_WinRatioText.IsNotNULL())
        {
            float width = UIRender.GetStyle("bcc_stat_text_ratio").CalcWidth(_Text.Text);

            float _x = ((_Text.Rect.width - width) * 0.5f);

            Rect _r = m_WinRatioText.Rect;
            m_WinRatioText.Rect = new Rect(_r.x, _r.y, FIRST_RECT_WIDTH + _x, _r.height);
        }
    }

    #endregion
}
