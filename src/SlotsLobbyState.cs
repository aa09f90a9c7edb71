/// <summary>
/// Slots lobby zoom states, with a moving and a settled phase each way.
/// </summary>
public enum SlotsLobbyState
{
    ZOOMING_IN,
    ZOOMED_IN,
    ZOOMING_OUT,
    ZOOMED_OUT
}
