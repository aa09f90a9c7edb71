/*
 * Slide-in popup that shows the round's winning number. It displays a roulette wheel image rotated
 * by the current zone, a red or green color disc, and the number text. Instantiate creates and
 * sizes the object, but the children are built only by Init, and Update returns early until Init
 * has run. Show and Hide only set the flag that CanShow reports to the base popup. Every Update
 * re-reads the roulette's zone and result, so the popup follows the current round without being
 * rebuilt.
 */
using System;
using UnityEngine;

public class GUIResult : UIPopupElement
{
    private const int REF_BORDER_ROULETE_SIZE_IN_PIXELS = 15;
    private const int REF_ROULETE_SIZE_IN_PIXELS = 421;

    private Roulette m_Roulette;
    private bool m_Enabled;
    private UIImage m_WheelImage;
    private UINode m_Container;
    private UINode m_Red;
    private UINode m_Green;
    private UIText m_Value;

    public static GUIResult Instantiate(Roulette _Roulette)
    {
        GUIResult _GUIResult = UITools.CreateObject<GUIResult>(_Roulette, "Result");
        _GUIResult.Create(_Roulette);
        return _GUIResult;
    }

    private static float OffsetY
    {
        get { return AppConfig.IS_HD ? 100 : 65; }
    }

    private static float OffsetX
    {
        get { return 4f; }
    }

    private static UIStyle BackgroundStyle
    {
        get
        {
            return UIRender.GetStyle("result_background");
        }
    }

    protected override void Update()
    {
        if (m_Container.IsNULL()) return;

        if (m_WheelImage.IsNotNULL())
        {
            // Rotation in degrees from the zone: ZoneAngle 10 and ZoneIndex 3 give 10 * (-4) + 180
            // = 140. A 37-cell wheel shifts that back by half a zone to 135, and the sign is then
            // flipped for the UV rotation.
            float _Angle = m_Roulette.ZoneAngle * (-m_Roulette.ZoneIndex - 1) + 180f;
            if (Wheel.GetCells(((m_Roulette.Session.Table as RouletteTableInfo).Type)).Length == 37)
            {
                _Angle += (0 - 0.5f) * m_Roulette.ZoneAngle;
            }

            _Angle *= -1f;
            // The horizontal UV scale follows the image's width-to-height ratio, and the x offset
            // is derived from that scale.
            float _ImageScaleX = 0.39437056f * m_WheelImage.RectInLCS.width / m_WheelImage.RectInLCS.height;
            float _ImagePosX = 0.46437055f / _ImageScaleX - 1;
            m_WheelImage.UVMatrix = Matrix4x4.TRS(new Vector3(0.5f, 0.5f, 0f), Quaternion.Euler(0f, 0f, _Angle), new Vector3(_ImageScaleX, 0.39437056f, 0f)) * Matrix4x4.TRS(new Vector3(_ImagePosX, -0.5f, 0f), Quaternion.identity, Vector3.one);
        }

        if (m_Red.IsNotNULL() && m_Green.IsNotNULL())
        {
            // Only the disc matching the result's color is active; any other color hides both.
            CellColor _Color = Cell.GetCellColor(m_Roulette.Result);

            m_Red.gameObject.SetActive(_Color == CellColor.Red);
            m_Green.gameObject.SetActive(_Color == CellColor.Green);
        }

        if (m_Value.IsNotNULL())
        {
            m_Value.Text = Cell.TypeToString(m_Roulette.Result);
        }

        base.Update();
    }

    public void Init()
    {
        m_Container = UINode.Create(this, "container", new Rect(0, 0, 0, 0), false);

        UIImage _Background = UIImage.Create(m_Container, "result_bg", new Rect(0, 0, BackgroundStyle.SpriteSize.width, BackgroundStyle.SpriteSize.height), BackgroundStyle, false);
        // American tables use the 38-cell wheel art; every other type uses the 37-cell art.
        UIStyle _RouletteStyle = ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American) ? UIRender.GetStyle("result_roulette38") : UIRender.GetStyle("result_roulette37");
        Rect _RouletteRect = new Rect(11, 8, BackgroundStyle.SpriteSize.width / 3, BackgroundStyle.SpriteSize.height - 22);
        m_WheelImage = UIImage.Create(m_Container, "image", _RouletteRect, _RouletteStyle, false);

        UIStyle _BallStyle = UIRender.GetStyle("result_ball");
        UIImage _Ball = UIImage.Create(m_Container, "result_ball", new Rect(38, 77, _BallStyle.SpriteSize.width, _BallStyle.SpriteSize.height), _BallStyle, false);

        UIText _WinningNumberLabel = UIText.Create(m_Container, "winning_number_label", new Rect(112, 4, 136, 25), Language.Get("GAME_WINNING_NUMBER"), UIRender.GetStyle("result_winninglabel"));

        m_Red = UIImage.Create(m_Container, "result_color_red", new Rect(123, 45, 120, 120), UIRender.GetStyle("result_red"), false);
        m_Green = UIImage.Create(m_Container, "result_color_green", new Rect(123, 45, 120, 120), UIRender.GetStyle("result_green"), false);

        m_Value = UIText.Create(m_Container, "result_num", new Rect(124, 55, 116, 113), Cell.TypeToString(m_Roulette.Result), UIRender.GetStyle("result"));
    }

    public void Show()
    {
        m_Enabled = true;
    }

    public void Hide()
    {
        m_Enabled = false;
    }

    private void Create(Roulette _Roulette)
    {
        m_Roulette = _Roulette;

        // The popup is one background sprite plus OffsetX wide. The two positions handed to the
        // base differ only in x, and the second lies a full popup width left of the screen's left
        // offset.
        float _Width = OffsetX + BackgroundStyle.SpriteSize.width;
        float _Height = BackgroundStyle.SpriteSize.height;

        Create(new UISize(_Width, _Height), new Vector2(0f, OffsetY), new Vector2(UICamera.ScreenRectOffset.left - _Width, OffsetY));
    }

    protected override MultiviewSlot GetLinkedMultiviewSlot()
    {
        return m_Roulette.Slot;
    }

    protected override bool CanShow()
    {
        return m_Enabled;
    }
}
