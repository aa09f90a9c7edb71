/*
 * Represents the end of the game as a state with start and stop times. Its only effect is updating
 * player positions when it starts; Update and Stop do nothing.
 */
using UnityEngine;

namespace RouletteAction
{
    class GameOverState : IState
    {
        public GameOverState(Roulette _Roulette, float _StartTime, float _StopTime)
        {
            Roulette = _Roulette;
            StartTime = _StartTime;
            StopTime = _StopTime;
        }

        public bool IsInited { get; set; }
        public float StartTime { get; private set; }
        public float StopTime { get; private set; }
        private Roulette Roulette { get; set; }

        public void Start()
        {
            Roulette.UpdatePlayerPositions();
        }

        public void Stop()
        {
        }

        public void Update(float _Time)
        {
        }
    }
}
