/*
 * Plays the spin phase. Start hides dialogs, resumes delayed game events, starts the ball and
 * wheel at StartTime and listens for connection changes, and Update samples the ball and wheel.
 * With CheckDuration set, the state quits with an error if more than LEAVE_TIMEOUT seconds pass
 * without a successful connection event while the connector isn't blocked.
 */
using Network;
namespace RouletteAction
{
    public class LoopState : IState
    {
        private const float FADE_OUT_TIME = 0.3F;
        private const float LEAVE_TIMEOUT = 10f;

        public LoopState(Roulette _Roulette, float _StartTime, float _StopTime, bool _CheckDuration, bool _SpeedUp = false)
        {
            Roulette = _Roulette;
            StartTime = _StartTime;
            CurrTime = _StartTime;
            StopTime = _StopTime;
            CheckDuration = _CheckDuration;
        }
        public bool IsInited { get; set; }
        public float StartTime { get; private set; }
        public float StopTime { get; private set; }
        public Roulette Roulette { get; private set; }
        public bool CheckDuration { get; private set; }
        private float CurrTime { get; set; }

        private float? LastActivateTime { get; set; }

        public void Start()
        {
            DialogManager.instance.Hide();

            EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);

            if (Roulette.Session.IsSingle)
                Roulette.GUICamera.SwitchToView(ViewModeRoulette.SPIN);

            Roulette.Ball.Play(StartTime);
            Roulette.Wheel.Play(StartTime);

            // A zero-length state doesn't count as a spin for the tutorial.
            if (StopTime != StartTime)//loop
                Roulette.GUITutorial.CheckAction(GUITutorial.TutorialAction.SPIN);
            
            EventSink.ConnectionState += EventSink_ConnectionState;
            Roulette.GUIControlBar.EnableScreenshots(true);
        }

        public void Stop()
        {
            EventSink.ConnectionState -= EventSink_ConnectionState;
        }

        public void Update(float _Time)
        {
            CurrTime = _Time;
            Roulette.Wheel.Sample(_Time);
            Roulette.Ball.Sample(_Time);
            if (CheckDuration && !Connector.Instance.Blocked)
            {
                // The timeout window starts at the first checked frame, not at StartTime.
                if (LastActivateTime == null)
                    LastActivateTime = CurrTime;

                if (_Time - LastActivateTime > LEAVE_TIMEOUT)
                {
                    Roulette.QuitWithError(Language.Get("ERROR_CANT_RETRIVE_SERVER_COMMAND"));
                }
            }
        }

        /// <summary>
        /// A connection event with State true restarts the window, measured from the time of the
        /// last Update.
        /// </summary>
        private void EventSink_ConnectionState(ConnectionStateEventArgs _Args)
        {
            if (_Args.State)
                LastActivateTime = CurrTime;
        }
    }
}
