/// <summary>
/// Disconnect to Logged track the connection; Registration exists only for the UI.
/// </summary>
public enum AccountStatus
{
    // operations:
    Disconnect,
    Processing,
    Logged,

    // ui needs:
    Registration
}
