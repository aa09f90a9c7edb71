/*
 * Shows whether an opponent is ready as a small icon badge that, on becoming ready, grows into a
 * pill with a text label and then shrinks back. SetReady starts one of two coroutines, and
 * HardReset defines the idle state: half-transparent icon, hidden back and hidden text. The ready
 * sequence fades the back in, widens it from a square to the full rect while the text slides along
 * its right edge, holds the text for three seconds, then fades the text and shrinks the back. The
 * reset sequence fades the back out and dims the icon.
 */
using System.Collections;
using UnityEngine;

public class GUIPlayerReady : UINode
{
    private const float SHOW_DURATION = 3f;
    private const float TOGGLE_DURATION = 0.4f;
    private const float FADE_DURATION = 0.4f;
    private const float TEXT_FADE_DURATION = 0.15f;

    private Rect m_MaxRect;
    private Rect m_MinRect;

    private UIImage m_Back;
    private UIText m_ReadyText;
    private UIImage m_Icon;

    private bool m_Ready;

    public static GUIPlayerReady Create(UINode _Group, string _ID, Rect _Rect)
    {
        GUIPlayerReady instance = UITools.CreateObject<GUIPlayerReady>(_Group, _ID);
        instance.Create(_Rect);
        return instance;
    }

    public void SetReady(bool _Val)
    {
        // Repeated values are ignored. A change stops every running coroutine on this component,
        // including the unyielded nested ones, before starting the new routine.
        if (_Val == m_Ready) return;
        m_Ready = _Val;
        StopAllCoroutines();
        StartCoroutine(_Val?ReadyRoutine():ResetRoutine());
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        m_MaxRect = RectInLCS;
        // A square whose side is the full height: for a 200 by 40 rect it is 40 by 40.
        m_MinRect = new Rect(Vector2.zero, new Vector2(m_MaxRect.height, m_MaxRect.height));
        m_Back = UIImage.Create(this, "player_ready_back", m_MinRect, UIRender.GetStyle("opponent_ready_status_back"));
        m_Icon = UIImage.Create(this, "player_ready_icon", m_MinRect, UIRender.GetStyle("opponent_ready_status_icon"));
        m_ReadyText = UIText.Create(this, "player_ready_text", new Rect(0, 0, m_MaxRect.width - m_MinRect.width / 2, m_MaxRect.height), Language.Get("GAME_OPPONENT_IS_READY"), UIRender.GetStyle("opponent_ready_status_text"));
        HardReset();
    }

    private void HardReset()
    {
        m_Icon.Color = new Color(1, 1, 1, 0.5f);
        m_Back.gameObject.SetActive(false);
        m_Back.Rect = m_MinRect;
        m_Back.Color = new Color(1, 1, 1, 0);
        m_ReadyText.gameObject.SetActive(false);
    }

    private IEnumerator ResetRoutine()
    {
        m_Back.gameObject.SetActive(true);
        yield return StartCoroutine(Coroutines.Update((_Ratio) =>
        {
            _Ratio = EaseFunction.EaseIn.Get(_Ratio);
            m_Icon.Color = new Color(1, 1, 1, 1 - _Ratio / 2);
            m_Back.Color = new Color(1, 1, 1, 1 - _Ratio);
        }, TOGGLE_DURATION));
        HardReset();
    }

    private IEnumerator ReadyRoutine()
    {
        // Restores the idle state first, in case an earlier routine was stopped partway.
        HardReset();
        m_Back.gameObject.SetActive(true);
        yield return StartCoroutine(Coroutines.Update((_Ratio) =>
        {
            _Ratio = EaseFunction.EaseOut.Get(_Ratio);
            m_Icon.Color = new Color(1, 1, 1, 0.5f + _Ratio / 2f);
            m_Back.Color = new Color(1, 1, 1, _Ratio);
        }, FADE_DURATION));

        // This coroutine is not awaited, so the widening runs alongside the 0.25 s wait, and the
        // text appears midway through it.
        StartCoroutine(Coroutines.Update((_Ratio) =>
        {
            _Ratio = EaseFunction.EaseOut.Get(_Ratio);
            Rect nrect = new Rect(Vector2.zero, Vector2.Lerp(m_MinRect.size, m_MaxRect.size, _Ratio));
            m_Back.Rect = nrect;
            Rect rect_ = m_ReadyText.Rect;
            // The text follows the back's right edge. With a 200 by 40 rect starting at x 0, the
            // full width gives x = 200 - 200 + 20 = 20.
            rect_.position = new Vector2(nrect.xMax - m_MaxRect.xMax + m_MinRect.center.x, 0); 
            m_ReadyText.Rect = rect_;
            
        }, TOGGLE_DURATION));

        yield return new WaitForSeconds(0.25f);

        m_ReadyText.gameObject.SetActive(true);
        yield return StartCoroutine(Coroutines.Update((_Ratio) =>
        {
            m_ReadyText.Color = new Color(1, 1, 1, _Ratio);
        }, TEXT_FADE_DURATION));

        yield return new WaitForSeconds(SHOW_DURATION);

        // The text fade and the shrink start together and are not awaited.
        StartCoroutine(Coroutines.Update((_Ratio) =>
        {
            m_ReadyText.Color = new Color(1, 1, 1, 1 - _Ratio);
        }, TEXT_FADE_DURATION));
        StartCoroutine(Coroutines.Update((_Ratio) =>
        {
            _Ratio = EaseFunction.EaseIn.Get(_Ratio);
            Rect nrect = new Rect(Vector2.zero, Vector2.Lerp(m_MaxRect.size, m_MinRect.size, _Ratio));
            m_Back.Rect = nrect;
            Rect rect_ = m_ReadyText.Rect;
            rect_.position = new Vector2(nrect.xMax - m_MaxRect.xMax + m_MinRect.center.x, 0);
            m_ReadyText.Rect = rect_;

        }, TOGGLE_DURATION));

        // The two waits total 0.4 s, matching TOGGLE_DURATION, so the routine ends when the shrink
        // does. The back stays visible at square size and the icon stays fully opaque.
        yield return new WaitForSeconds(TEXT_FADE_DURATION);
        m_ReadyText.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.25f);

    }
}
