/// <summary>
/// Account kinds with fixed numeric values; Guest, Tango, Odnoklassniki, PSN are grouped as local.
/// </summary>
public enum AccountType
{
    // public
    Roulette = 0,
    Facebook = 1,
    Web = 5,

    // local
    Guest = 100,
    Tango = 11,
    Odnoklassniki = 12,
    PSN = 21
}
