/*
 * Draws a small box that shows what the three derived roads would record next. A header shows bwin
 * and pwin icons over a line, then a two-column, three-row grid: the bwin case on the left and the
 * pwin case on the right, with rows for big eye boy, small road and cockroach pig. Create stores
 * the stat and builds the box through CreateOrUpdateFuture. UIBccStatContent calls that method
 * again on each stat update, and it reuses the existing images, changing only their rect and
 * style.
 */
using UnityEngine;
public class UIBccStatFuture : UINode
{
    /// <summary>
    /// Latest stat passed in; GetFutureStyle reads its future cells.
    /// </summary>
    private BaccaratStatInfo m_Stat;
    /// <summary>
    /// Parent of the header icons and all six grid images, created on the first
    /// CreateOrUpdateFuture call.
    /// </summary>
    private UINode m_BgFuture; 
    private UIImage m_BWinBigEyeBoy;
    private UIImage m_PWinBigEyeBoyFuture;
    private UIImage m_BWinSmallRoad;
    private UIImage m_PWinSmallRoadFuture;
    private UIImage m_BWinCockoroachPig;
    private UIImage m_PWinCockoroachPigFuture;
    private UINode m_Line;


    public UIBccStatFuture()
    {

    }

    public static UIBccStatFuture Create(UINode _Group, string _ID, Rect _Rect, BaccaratStatInfo _StatInfo)
    {
        UIBccStatFuture _PatternMaker = UITools.CreateObject<UIBccStatFuture>(_Group, _ID);
        _PatternMaker.Create(_Rect, _StatInfo);
        return _PatternMaker;
    }

    public void Create(Rect _Rect, BaccaratStatInfo _Stat)
    {
        base.Create(_Rect);

        m_Stat = _Stat;

        CreateOrUpdateFuture(m_Stat);

    }

    UINode CreateLine(Rect _Rect)
    {
        return UIImage.Create(this, "upline", _Rect, UIRender.GetStyle("bcc_line"), false);
    }

    /// <summary>
    /// Reuses the image in the caller's field, changing only rect and style; otherwise creates it
    /// under m_BgFuture and stores it through ref, so the next update takes the reuse branch.
    /// m_BgFuture must already exist.
    /// </summary>
    void CreateOrUpdate(Rect _Rect, string _ID, UIStyle _Style ,ref UIImage _Image)
    {
        if (_Image.IsNotNULL())
        {
            _Image.Rect = _Rect;
            _Image.ImageStyle = _Style;
        }
        else
        {
            _Image = UIImage.Create(m_BgFuture, _ID, _Rect, _Style, false);
        }
    }

    /// <summary>
    /// _PWin picks the PWon or BWon set of future cells, _BigEyeFuture wins over _SmallRoadFuture,
    /// and with both false the cockroach pig cell is used. A BANK cell gives the bwin style and
    /// UNKNOWN logs a warning and returns null. Any other value gives the pwin style, in the v1, v2
    /// or v3 set for that road. GetFutureStyle(true, false, true) reads PWonSmallRoadFuture and
    /// returns bccstat_bwin_v2 for BANK.
    /// </summary>
    UIStyle GetFutureStyle(bool _PWin, bool _BigEyeFuture, bool _SmallRoadFuture = false)
    {
        if (_PWin == false) // false = bwin, true=pwin
        {
           if (_BigEyeFuture == true) // true = big eye boy
            {
                if (m_Stat.BWonBigEyeBoyFuture == BccCellType.BANK)
                {
                    return UIRender.GetStyle("bccstat_bwin_v1");
                }
                else if (m_Stat.BWonBigEyeBoyFuture == BccCellType.UNKNOWN)
                {
                    Print.LogWarning("bwon big eye boy future is unknown");
                    return null;
                }
                else
                {
                    return UIRender.GetStyle("bccstat_pwin_v1");
                }
            }
           else if (_SmallRoadFuture == true) // true = small road
            {
                if (m_Stat.BWonSmallRoadFuture == BccCellType.BANK)
                {
                    return UIRender.GetStyle("bccstat_bwin_v2");
                }
                else if (m_Stat.BWonSmallRoadFuture == BccCellType.UNKNOWN)
                {
                    Print.LogWarning("bwon small road future is unknown");
                    return null;
                }
                else
                {
                    return UIRender.GetStyle("bccstat_pwin_v2");
                }
            }
           else // cockoroash pig
            {
                if (m_Stat.BWonCockroachPigFuture == BccCellType.BANK)
                {
                    return UIRender.GetStyle("bccstat_bwin_v3");
                }
                else if (m_Stat.BWonCockroachPigFuture == BccCellType.UNKNOWN)
                {
                    Print.LogWarning("bwon cockoroach pig future is unknown");
                    return null;
                }
                else
                {
                    return UIRender.GetStyle("bccstat_pwin_v3");
                }
            }
        }
        else 
        {
            if (_BigEyeFuture == true) 
            {
                if (m_Stat.PWonBigEyeBoyFuture == BccCellType.BANK)
                {
                    return UIRender.GetStyle("bccstat_bwin_v1");
                }
                else if (m_Stat.PWonBigEyeBoyFuture == BccCellType.UNKNOWN)
                {
                    Print.LogWarning("pwon big eye boy future is unknown");
                    return null;
                }
                else
                {
                    return UIRender.GetStyle("bccstat_pwin_v1");
                }
            }
            else if (_SmallRoadFuture == true) 
            {
                if (m_Stat.PWonSmallRoadFuture == BccCellType.BANK)
                {
                    return UIRender.GetStyle("bccstat_bwin_v2");
                }
                else if (m_Stat.PWonSmallRoadFuture == BccCellType.UNKNOWN)
                {
                    Print.LogWarning("pwon small road future is unknown");
                    return null;
                }
                else
                {
                    return UIRender.GetStyle("bccstat_pwin_v2");
                }
            }
            else
            {
                if (m_Stat.PWonCockroachPigFuture == BccCellType.BANK)
                {
                    return UIRender.GetStyle("bccstat_bwin_v3");
                }
                else if (m_Stat.PWonCockroachPigFuture == BccCellType.UNKNOWN)
                {
                    Print.LogWarning("pwon cockoroach pig future is unknown");
                    return null;
                }
                else
                {
                    return UIRender.GetStyle("bccstat_pwin_v3");
                }
            }
        }
    }

    public void CreateOrUpdateFuture(BaccaratStatInfo _Stat)
    {
        m_Stat = _Stat;

        var _PWinStyle = UIRender.GetStyle("bccstat_pwin_v2");
        var _BWinStyle = UIRender.GetStyle("bccstat_bwin_v2");

        // Two icons of sprite height sit side by side, centered, with the top margin equal to the
        // side margin: width 55 and size 20 give bwin at 7.5 and pwin at 27.5.
        float _Size = _PWinStyle.SpriteSize.height;
        float _HeaderPosition = (Rect.width - _Size * 2) / 2;
        Rect _HeaderBWinRect = new Rect(_HeaderPosition, _HeaderPosition, _Size, _Size);
        Rect _HeaderPWinRect = new Rect(_HeaderBWinRect.x + _HeaderBWinRect.width, _HeaderPosition, _Size, _Size);

        // Background and header icons are built only on the first call and left unchanged after
        // that.
        if (m_BgFuture.IsNULL())
        {
            m_BgFuture = UINode.Create(this, "future", RectInLCS, false);

            UIImage.Create(m_BgFuture, "bwin", _HeaderBWinRect, _BWinStyle, false);
            UIImage.Create(m_BgFuture, "pwin", _HeaderPWinRect, _PWinStyle, false);
        }

        // Width left after two 20 px icons, split into three equal gaps: width 55 gives 5, putting
        // the columns at x 5 and 30. The first row starts 10 below the header, at y 37.5.
        float _Dist = (Rect.width - 20 * 2) / 3;
        Rect _BigEyeRect = new Rect(_Dist, _HeaderBWinRect.y + _HeaderBWinRect.height + 10f, 20, 20);

        // Halfway between the header bottom and the first row, inset 5 px on each side: (27.5 +
        // 37.5) / 2 = 32.5.
        Rect _LineRect = new Rect(RectInLCS.x + 5, (_HeaderPWinRect.y + _HeaderPWinRect.height + _BigEyeRect.y) * 0.5f, RectInLCS.width - 10, 2);

        // Created once; later calls do not move it.
        if (m_Line.IsNULL())
        {
            m_Line = CreateLine(_LineRect);
        }
        
        // Rows are 20 px with 2 px gaps: at y 37.5, 59.5 and 81.5, ending at 101.5 inside the 105
        // px box.
        Rect _BigEyePWinFutureRect = new Rect(_BigEyeRect.x + _BigEyeRect.width + _Dist, _BigEyeRect.y, 20, 20);
        Rect _SmallRoadFutureRect = new Rect(_BigEyeRect.x , _BigEyeRect.y + _BigEyeRect.height + 2 , 20, 20);
        Rect _SmallRoadFuturePWinRect = new Rect(_BigEyePWinFutureRect.x, _BigEyePWinFutureRect.y + _BigEyePWinFutureRect.height + 2, 20, 20);
        Rect _CockoroachPigFutureRect = new Rect(_SmallRoadFutureRect.x , _SmallRoadFutureRect.y + _SmallRoadFutureRect.height + 2, 20, 20);
        Rect _CockoroachPigFuturePWinRect = new Rect(_SmallRoadFuturePWinRect.x , _SmallRoadFuturePWinRect.y + _SmallRoadFuturePWinRect.height + 2, 20, 20);


        // First argument false fills the left bwin column, true the right pwin column; images are
        // kept in the fields, so later calls update them in place.
        CreateOrUpdate(_BigEyeRect, "r1c1", GetFutureStyle(false,true), ref m_BWinBigEyeBoy);
        CreateOrUpdate(_BigEyePWinFutureRect, "r1c2",  GetFutureStyle(true, true), ref m_PWinBigEyeBoyFuture);
        CreateOrUpdate(_SmallRoadFutureRect, "r2c1", GetFutureStyle(false, false, true), ref m_BWinSmallRoad);
        CreateOrUpdate(_SmallRoadFuturePWinRect, "r2c2", GetFutureStyle(true, false, true), ref m_PWinSmallRoadFuture);
        CreateOrUpdate(_CockoroachPigFutureRect, "r2c1", GetFutureStyle(false, false), ref m_BWinCockoroachPig);
        CreateOrUpdate(_CockoroachPigFuturePWinRect, "r2c2", GetFutureStyle(true, false), ref m_PWinCockoroachPigFuture);
    }
}
