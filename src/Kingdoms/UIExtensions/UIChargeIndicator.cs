/*
 * Shows a battery indicator image that reflects whether the device is charging, at a critical
 * level or at a warning level, and sets the style to none otherwise. Create builds the child image
 * with the current style, and DoEnable applies the style again. Update polls the hardware every
 * two seconds of real time, swaps the style and raises OnChargeStatusChanged when the style
 * differs. While the device is discharging below the critical level, Update blinks the node's
 * alpha using the ping-pong curve built in DoAwake.
 */
namespace Kingdoms.UIExtensions {

using System;
using UnityEngine;

public class UIChargeIndicator : UINode
{
    const float             UPDATE_RATE     = 2.0f;
    /// <summary>
    /// Levels strictly below 0.21 get the warning style and levels below 0.11 get the critical
    /// style. Critical is tested first, so a level of 0.05 shows critical and not warning.
    /// </summary>
    const float             CHARGE_WARNING  = 0.21f;
    const float             CHARGE_CRITICAL = 0.11f;

    public bool             IsVisible       { get { return IndicatorStyle != UIStyle.none; } }

    private UIStyle IndicatorStyle {
        get {
            // Charging overrides the level, so a charging device at 0.05 shows the charging style
            // and Update does not blink it.
            if (HWUtils.isBatteryCharging())
            {
                return AppConfig.IS_HD ? UIRender.GetStyle ("indicator_battery_charging_hd") : UIRender.GetStyle("indicator_battery_charging");
            }

            var energy = HWUtils.getChargeLevel();

            if (energy < CHARGE_CRITICAL)
            {
                return AppConfig.IS_HD ? UIRender.GetStyle ("indicator_battery_critical_hd") : UIRender.GetStyle("indicator_battery_critical");
            }

            if (energy < CHARGE_WARNING)
            {
                return AppConfig.IS_HD ? UIRender.GetStyle ("indicator_battery_warning_hd") : UIRender.GetStyle("indicator_battery_warning");
            }

            // A level of 0.21 or above while not charging yields none, which makes IsVisible
            // false.
            return UIStyle.none; 
        } 
    }

    protected override void DoEnable ()
    {
        base.DoEnable ();

        if (m_Indicator.IsNotNULL ())
            m_Indicator.ImageStyle = IndicatorStyle;
    }

    protected override void DoAwake()
    {
        base.DoAwake ();
        m_Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        m_Curve.preWrapMode = WrapMode.PingPong;
        m_Curve.postWrapMode = WrapMode.PingPong;
    }

    public event Action OnChargeStatusChanged;

    void Update()
    {
        // update the data
        if (Time.realtimeSinceStartup - m_UpdateTime >= UPDATE_RATE)
        {
            var newStateCritical = !HWUtils.isBatteryCharging() && HWUtils.getChargeLevel() < CHARGE_CRITICAL;
            // The XOR is true only when the critical state flips. Alpha is reset to 1 so that
            // leaving blink mode does not leave the element faded. m_BlinkTime is not reset.
            if (newStateCritical ^ m_Blink)
            {
                m_Blink = newStateCritical;
                this.Alpha = 1f;
            }

            // The event fires only on an actual style change, and never while m_Indicator is null.
            if (m_Indicator.IsNotNULL() && m_Indicator.ImageStyle != IndicatorStyle) {
                m_Indicator.ImageStyle = IndicatorStyle;

                if (OnChargeStatusChanged != null) {
                    OnChargeStatusChanged();
                }
            }

            // m_UpdateTime starts at 0, so the first poll happens once the real-time clock reaches
            // 2 seconds.
            m_UpdateTime = Time.realtimeSinceStartup;
        }

        // animate the element
        if (m_Blink)
        {
            // Dividing by 0.5 advances the curve one unit per half second. With PingPong wrapping,
            // the alpha fades from 1 to 0.3 in 0.5 s and returns over the next 0.5 s.
            m_BlinkTime += Time.deltaTime / 0.5f;
            Alpha = Mathf.Lerp(1f, 0.3f, m_Curve.Evaluate(m_BlinkTime));
        }
    }

    UIImage         m_Indicator;
    bool            m_Blink;
    float           m_BlinkTime;
    float           m_UpdateTime;
    AnimationCurve  m_Curve;

    public static UIChargeIndicator Create (UINode _Group, string _ID, Rect _Rect)
    {
        var result = UITools.CreateObject<UIChargeIndicator>(_Group, _ID);
        result.Create(_Rect);
        return result;
    }

    public override void Create (Rect _Rect)
    {
        base.Create (_Rect);

        m_Indicator = UIImage.Create(this, "indicator", RectInLCS, IndicatorStyle, false);
    }
}
}
