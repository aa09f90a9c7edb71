/*
 * Holds only a start and stop time. Start, Update and Stop do nothing, so the state is an empty
 * interval of time.
 */
using UnityEngine;

namespace RouletteAction
{
    class PauseState : IState
    {
        public PauseState(float _StartTime, float _StopTime)
        {
            StartTime = _StartTime;
            StopTime = _StopTime;
        }

        public bool IsInited { get; set; }
        public float StartTime { get; private set; }
        public float StopTime { get; private set; }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Update(float _Time)
        {
        }
    }
}
