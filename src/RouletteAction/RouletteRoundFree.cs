/*
 * Runs a free round. On Start it hides dialogs, starts delayed game events and runs one LoopState
 * with infinite duration in a StatesPool. The round keeps its own clock from DateTime ticks and
 * feeds the total elapsed seconds to the pool on each Update.
 */
namespace RouletteAction
{
    using System;

    using UnityEngine;

    public class RouletteRoundFree : Round
    {
        private Roulette m_Roulette;
        private float m_CurrTime;
        private long m_CurrTick;

        private StatesPool m_States = new StatesPool();

        public RouletteRoundFree(Roulette _Roulette) : base(0)
        {
            m_Roulette = _Roulette;
        }

        public override void Start()
        {
            DialogManager.instance.Hide();
            EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);
            m_CurrTick = DateTime.Now.Ticks;
            m_CurrTime = 0f;
            m_States.Add(new LoopState(m_Roulette, 0, Mathf.Infinity, true, false));
            m_States.Start(m_CurrTime);
            m_States.Update(m_CurrTime);
        }

        public override void Update()
        {
            // Elapsed time comes from the wall clock rather than Time.deltaTime. A TimeSpan tick
            // is 100 ns, so 166,667 ticks adds about 0.0167 s.
            TimeSpan _Delta = new TimeSpan(DateTime.Now.Ticks - m_CurrTick);
            m_CurrTick = DateTime.Now.Ticks;
            m_CurrTime += ( float ) _Delta.TotalSeconds;
            m_States.Update(m_CurrTime);
        }

        protected override void StopInternal()
        {
            // During a normal stop the pool gets one last update at the current time before its
            // current state stops. While the roulette is closing, every state is stopped at once.
            if (!m_Roulette.Closing)
            {
                m_States.Update(m_CurrTime);
                m_States.StopCurrent();
            }
            else
            {
                m_States.StopAll();
            }
        }
    }
}
