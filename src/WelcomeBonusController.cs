/// <summary>
/// Handler type for welcome bonus receipt, plus fast and slow wheel speeds.
/// </summary>
public delegate void WelcomeBonusReceivedHandler(WelcomeBonusReceivedEventArgs _Args);
public enum WheelSpeed
{
    FAST,
    SLOW
}
