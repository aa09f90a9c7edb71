/*
 * Shows a short-lived banner naming the winning baccarat outcome, anchored and styled by that
 * outcome. Banker results go on the right, player results on the left with the green banner
 * mirrored, and a tie is centred on a two-part yellow banner. Instantiate creates the object and
 * passes the text, anchor and lifetime to the GUIInfoBaloon base Create. GetTargetPos picks the
 * dealer score point for the banner, and the timing properties set its fade-in, fade-out and
 * minimum show value.
 */
using UnityEngine;
using System;


public class GUIDecisionStatus : GUIInfoBaloon
{
    Baccarat m_Table;
    BccCellType m_WinCell;

    const float LIFE_TIME = 1f;// Время жизни статуса

    public static GUIDecisionStatus Instantiate(UINode _Group, string _ID, Rect _Rect, BccCellType _WinCell, Baccarat _SceneTable, bool _Animate) 
    {
        GUIDecisionStatus i = UITools.CreateObject<GUIDecisionStatus>(_Group, _ID);
        i.Create(_Rect, _WinCell, _SceneTable, _Animate);
        return i;
    }

	protected override UIStyle	TextStyle
    {
		get
		{
			// HD builds use the _hd style; others use the plain one.
			return	AppConfig.IS_HD ? UIRender.GetStyle("baccarat_winstatus_banner_green_hd") : UIRender.GetStyle("baccarat_winstatus_banner_green");
		}
    }

	protected override bool		JumpOnStart
    {
		get{return false;}
    }

	protected override float	MinShowValue
	{
		get{return 0.8f;}
	}

	protected override bool		MoveWhileFadingOut
	{
		get{return true;}
	}

    protected override float FadeInTime
    {
		get { return 0.2f; }
    }

    protected override float FadeOutTime
    {
		get { return 0.7f; }
    }
    
    private void Create(Rect _Rect, BccCellType _WinCell, Baccarat _SceneTable, bool _Animate) 
    {
        // GetTargetPos reads both stored fields.
        m_Table = _SceneTable;
        m_WinCell = _WinCell;
       
		Create(_Rect, GetValue(m_WinCell), _SceneTable.GUICamera, GetAnchorType(m_WinCell), _Animate, LIFE_TIME);


    }

    protected override void CreateLabelContent (UINode _Group, Rect _Rect, AnchorType _AnchorType, string _Value)
    {
        if(_AnchorType == AnchorType.Left)
        {
			// A new style built from TextStyle gets a horizontal reflect, mirroring the banner for
			// the left side.
			UIStyle custom = new UIStyle(TextStyle);
			
			custom.StateNormal.ReflectType = UIReflectType.Horizontal;

			UIImage.Create(_Group, "image", _Rect, custom);
			UIText.Create(_Group, "text", _Rect, _Value, custom);
        }
        else if(_AnchorType == AnchorType.Right)
        {
			UIImage.Create(_Group, "image", _Rect, TextStyle);
			UIText.Create(_Group, "text", _Rect, _Value, TextStyle);
        }
        else if(_AnchorType == AnchorType.Center)
        {
			UIStyle centerStyleLeft = AppConfig.IS_HD ? UIRender.GetStyle("baccarat_winstatus_banner_yellow_l_hd") : UIRender.GetStyle("baccarat_winstatus_banner_yellow_l");
			UIStyle centerStyleRight = AppConfig.IS_HD ? UIRender.GetStyle("baccarat_winstatus_banner_yellow_r_hd") : UIRender.GetStyle("baccarat_winstatus_banner_yellow_r");

            // The halves meet where the right style's left padding ends: for width 200 and padding
            // 10 the left half covers 0 to 90 and the right starts at 90 with width 110, together
            // filling 200.
            UIImage.Create(_Group, "left_bg" , new Rect(_Rect.x, _Rect.y, (_Rect.width/2f) - centerStyleRight.Padding.left, _Rect.height), centerStyleLeft);
			UIImage.Create(_Group, "right_bg", new Rect(_Rect.x + (_Rect.width / 2f) - centerStyleRight.Padding.left, _Rect.y, (_Rect.width/2f) + centerStyleRight.Padding.left, _Rect.height), centerStyleRight);
			// The text spans the full rect and uses the green TextStyle over the yellow halves.
			UIText.Create(_Group, "text", new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height), _Value, TextStyle);
        }
    }

    protected override void FadeInFunc(UINode _Label, AnchorType _AnchorType, float _Phase)
    {
        // Alpha follows the eased phase, clamped to 0..1.
        _Label.SetAlpha(Mathf.Clamp01(EaseFunction.EaseOut.Get(_Phase)));
    }

    private string GetValue(BccCellType _CellType)
    {
        string value = string.Empty;

        switch(_CellType)
        {
            case BccCellType.BANK :
                value = Language.Get("BACCARAT_STAT_BANKER");
                break;
                
            case BccCellType.PLAYER :
                value = Language.Get("BACCARAT_STAT_PLAYER");
                break;
                
            case BccCellType.PLAYERPAIR :
                value = Language.Get("BACCARAT_STAT_TABLO_PP");
                break;
                
            case BccCellType.BANKPAIR :
                value = Language.Get("BACCARAT_STAT_TABLO_BP");
                break;
                
            case BccCellType.TIE :
                value = Language.Get("BACCARAT_STAT_TIE");
                break;
        }

        // A cell with no case returns the empty string, which stays empty after upper-casing.
        return value.ToUpperInvariant();
    }

    protected override Vector3 GetTargetPos()
    {
        switch(m_WinCell)
        {
            case BccCellType.BANK :
            case BccCellType.BANKPAIR :
                return m_Table.TableSetup.DealerScoreRight.position;
                
            case BccCellType.PLAYER :
            case BccCellType.PLAYERPAIR :
                return m_Table.TableSetup.DealerScoreLeft.position;
                
            case BccCellType.TIE :
                return m_Table.TableSetup.DealerScoreCenter.position;

            default :
                // An unmatched cell gets the origin as its target.
                return Vector3.zero;
        }
    }

    private static AnchorType GetAnchorType(BccCellType _Cell)
    {
        switch(_Cell)
        {
            case BccCellType.BANK :
            case BccCellType.BANKPAIR :
                return AnchorType.Right;
                
            case BccCellType.PLAYER :
            case BccCellType.PLAYERPAIR :
                return AnchorType.Left;
                
            case BccCellType.TIE :
                return AnchorType.Center;

            default :
                // An unmatched cell falls back to the left anchor.
                return AnchorType.Left;
        }
    }
}
