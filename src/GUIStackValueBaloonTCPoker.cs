/*
 * Balloon showing a value at a world position, drawn in one of eight colour styles and anchored
 * left or right. Instantiate calls the private Create, which stores every option in fields before
 * calling the base Create. The overridden properties read these fields, so style, fade-in length,
 * minimum show time and fade-out time follow the creation options. FadeInFunc adds an optional pop
 * in scale on top of the fade.
 */
using UnityEngine;

public class GUIStackValueBaloonTCPoker : GUIInfoBaloon
{
  public enum BaloonStyle
  {
    YELLOW,
    YELLOW_SMALL,
    BLUE,
    DARK_BLUE,
    DARK_BLUE_SMALL,
    RED,
    GREEN,
    CIAN
  }

  private const float DEFAULT_MIN_SHOW_TIME = 0.8f;
  private const float DEFAULT_FADE_OUT_TIME = 0.3f;

  private BaloonStyle m_BaloonStyle;
  private Vector3 m_Position;
  private string m_Value;
  /// <summary>
  /// Create sets this to 0.3 seconds; Disappear(float) replaces it before fading out.
  /// </summary>
  private float m_FadeOutTime = 0f;
  private float m_MinShowTime = 0f;
  private bool m_ScaleOnStart;
  private bool m_FadeOnStart;

  /// <summary>
  /// _Right selects the Right anchor and false selects the Left anchor; Center is never used here.
  /// </summary>
  public static GUIStackValueBaloonTCPoker Instantiate(UINode _Group, string _ID, Rect _Rect,
      Vector3 _Position, string _Message, BaloonStyle _Style, GUICamera _Camera, bool _Right,
      float _LifeTime, bool _Animate, float _MinShowTime = DEFAULT_MIN_SHOW_TIME, bool _ScaleOnStart = false, bool _FadeOnStart = true)
  {
    GUIStackValueBaloonTCPoker objectV = UITools.CreateObject<GUIStackValueBaloonTCPoker>(_Group, _ID);
    objectV.Create(_Rect, _Camera, _Position, _Message, _Style, _Right, _LifeTime, _MinShowTime, _Animate, _ScaleOnStart, _FadeOnStart);
    return objectV;
  }

  protected override UIStyle TextStyle
  {
    get
    {
      // Each style maps to an HD or a standard named style. All eight members are covered, so
      // UIStyle.none is returned only for a value outside the enum.
      switch (m_BaloonStyle)
      {
        case BaloonStyle.YELLOW:
          return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_handstatus_banner_yellow_hd") : UIRender.GetStyle("blackjack_handstatus_banner_yellow");
        case BaloonStyle.YELLOW_SMALL:
          return AppConfig.IS_HD ? UIRender.GetStyle("baccarat_win_stackvalue_flag_hd") : UIRender.GetStyle("baccarat_win_stackvalue_flag");
        case BaloonStyle.BLUE:
          return AppConfig.IS_HD ? UIRender.GetStyle("baccarat_stackvalue_host_player_flag_hd") : UIRender.GetStyle("baccarat_stackvalue_host_player_flag");
        case BaloonStyle.DARK_BLUE_SMALL:
          return AppConfig.IS_HD ? UIRender.GetStyle("baccarat_stackvalue_manual_player_flag_hd") : UIRender.GetStyle("baccarat_stackvalue_manual_player_flag");
        case BaloonStyle.DARK_BLUE:
          return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_handstatus_banner_royal_hd") : UIRender.GetStyle("blackjack_handstatus_banner_royal");
        case BaloonStyle.RED:
          return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_handstatus_banner_red_hd") : UIRender.GetStyle("blackjack_handstatus_banner_red");
        case BaloonStyle.GREEN:
          return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_handstatus_banner_green_hd") : UIRender.GetStyle("blackjack_handstatus_banner_green");
        case BaloonStyle.CIAN:
          return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_handstatus_banner_dealer_hd") : UIRender.GetStyle("blackjack_handstatus_banner_dealer");
      }

      return UIStyle.none;
    }
  }

  protected override bool JumpOnStart
  {
    get { return false; }
  }

  protected override float MinShowValue
  {
    get { return m_MinShowTime; }
  }

  protected override bool MoveWhileFadingOut
  {
    get { return true; }
  }

  protected override float FadeInTime
  {
    // The scale pop shortens the fade-in from 0.35 to 0.2 seconds.
    get { return m_ScaleOnStart ? 0.2f : 0.35f; }
  }

  protected override float FadeOutTime
  {
    get { return m_FadeOutTime; }
  }

  public void Disappear(float _FadeTime)
  {
    // The new time is stored first, so FadeOutTime returns it from now on.
    m_FadeOutTime = _FadeTime;
    Disappear();
  }

  private void Create(Rect _Rect, GUICamera _Camera, Vector3 _Position, string _Message, BaloonStyle _BaloonStyle,
      bool _Right, float _LifeTime, float _MinShowTime, bool _Animate, bool _ScaleOnStart, bool _FadeOnStart)
  {
    m_Position = _Position;
    m_BaloonStyle = _BaloonStyle;
    m_Value = _Message;
    m_FadeOutTime = DEFAULT_FADE_OUT_TIME;
    m_MinShowTime = _MinShowTime;
    m_ScaleOnStart = _ScaleOnStart;
    m_FadeOnStart = _FadeOnStart;
    Create(_Rect, m_Value, _Camera, _Right ? GUIInfoBaloon.AnchorType.Right : GUIInfoBaloon.AnchorType.Left, _Animate, _LifeTime);
  }

  protected override void CreateLabelContent(UINode _Group, Rect _Rect, GUIInfoBaloon.AnchorType _AnchorType, string _Value)
  {
    // The left anchor mirrors the label horizontally on a new style built from TextStyle. A Center
    // anchor creates no label here.
    if (_AnchorType == GUIInfoBaloon.AnchorType.Left)
    {
      var style = new UIStyle(TextStyle);
      style.StateNormal.ReflectType = UIReflectType.Horizontal;
      UILabel.Create(_Group, "baloon", _Rect, _Value, style);
    }
    else if (_AnchorType == GUIInfoBaloon.AnchorType.Right)
    {
      UILabel.Create(_Group, "baloon", _Rect, _Value, TextStyle);
    }
  }

  protected override void FadeInFunc(UINode _Label, GUIInfoBaloon.AnchorType _AnchorType, float _Phase)
  {
    // In the first 40 percent of the phase, scale rises to 1 + 0.1 * p, with p the eased phase
    // divided by 0.4, and p also sets the alpha. After that the alpha is 1 and the scale eases
    // back down from the peak.
    if (m_ScaleOnStart)
    {
      float scale;

      float t = 0.4f;

      if (_Phase <= t)
      {
        float p = EaseFunction.EaseInOut.Get(_Phase) / t;
        scale = 1f + 0.1f * p;

        if (m_FadeOnStart)
        {
          _Label.SetAlpha(p);
        }
      }
      else
      {
        scale = 1f + 0.1f * (1f - EaseFunction.EaseInOut.Get(_Phase - t) / (1f - t));

        if (m_FadeOnStart)
        {
          _Label.SetAlpha(1f);
        }
      }

      _Label.transform.localScale = new Vector3(scale, scale, 1f);
    }
    else
    {
      if (m_FadeOnStart)
      {
        // Without the pop only the alpha changes, eased and clamped to 0..1. With _FadeOnStart
        // false, nothing changes during fade-in.
        _Label.SetAlpha(Mathf.Clamp01(EaseFunction.EaseOut.Get(_Phase)));
      }
    }
  }

  protected override Vector3 GetTargetPos()
  {
    return m_Position;
  }
}
