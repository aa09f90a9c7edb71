/*
 * Turns touches into calls on the roulette's current control round. A touch-down or move drags,
 * and a release selects and also swipes if the touch moved far enough. When there is no current
 * round, nothing happens.
 */
using UnityEngine;

public class GUITouchControl
{
    private Vector2 m_StartMousePos;
    private Roulette m_Roulette;
    public Roulette Roulette { get { return m_Roulette; } }

    //==========
    public GUITouchControl(Roulette _Roulette)
    {
        m_Roulette = _Roulette;
    }

    public void OnTouchDown(UIEvent _Event)
    {
        m_StartMousePos = _Event.Position;

        if (m_Roulette.CurrControlRound != null)
            m_Roulette.CurrControlRound.Drag(_Event);
    }

    public void OnTouchUp(UIEvent _Event)
    {
        if (m_Roulette.CurrControlRound != null)
        {
            m_Roulette.CurrControlRound.Select(_Event);
            // The distance must exceed 5 units; from (100,100) to (103,104) it is exactly 5, so
            // there is no swipe.
            if ((m_StartMousePos - _Event.Position).magnitude > 5)
                m_Roulette.CurrControlRound.Swipe(m_StartMousePos, _Event.Position);
        }
    }

    public void OnTouchMove(UIEvent _Event)
    {
        if (m_Roulette.CurrControlRound != null)
            m_Roulette.CurrControlRound.Drag(_Event);
    }
}
