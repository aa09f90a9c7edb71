/*
 * Runs an idle round whose Start only switches the GUI camera to the perspective view; Update and
 * stop do nothing.
 */
namespace RouletteAction
{
    public class RouletteRoundIdle : Round
    {
        private Roulette m_Roulette;

        public RouletteRoundIdle(Roulette _Roulette) : base(0)
        {
            m_Roulette = _Roulette;
        }

        public override void Start()
        {
            m_Roulette.GUICamera.SwitchToView(ViewModeRoulette.PERSPECTIVE);
        }

        public override void Update()
        {
        }

        protected override void StopInternal()
        {
        }
    }
}
