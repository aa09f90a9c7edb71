/*
 * Runs the result phase between a start and a stop time. Start hides dialogs, starts delayed game
 * events, shows the result panel and switches the camera to the spin view. Update triggers the
 * result playback once, and Stop hides the panel and re-enables gifts.
 */
using UnityEngine;

namespace RouletteAction
{
    internal class ResultState: IState
    {
        public ResultState(Roulette _Roulette, float _StartTime, float _StopTime)
        {
            StartTime = _StartTime;
            StopTime = _StopTime;

            Roulette = _Roulette;
        }

        public bool IsInited { get; set; }

        public float StartTime { get; private set; }

        public float StopTime { get; private set; }

        private Roulette Roulette { get; set; }
        
        private bool PlayResult = true;

        public void Start()
        {
            DialogManager.instance.Hide();
            EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);
            Roulette.GUIResult.Show();
            Roulette.GUICamera.SwitchToView(ViewModeRoulette.SPIN);
        }

        public void Stop()
        {
            // GUI teardown is skipped while the roulette is closing.
            if (Roulette.Closing)
            {
                return;
            }

            Roulette.GUIResult.Hide();
            Roulette.GUIControlBar.EnableGift();
        }

        public void Update(float _Time)
        {
            float endTime = StopTime - _Time;
            // The playback fires once, when between 0.5 and 3 seconds remain; for example,
            // StopTime 10 at time 7.5 leaves 2.5.
            if (PlayResult && endTime < 3f && endTime > 0.5f)
            {
                Roulette.PlayResult();
                PlayResult = false;
            }
        }
    }
}
