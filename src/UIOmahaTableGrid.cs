/// <summary>
/// Table list of the Omaha lobby: the hold'em list over Omaha's tables, settings and categories.
/// </summary>
public class UIOmahaTableGrid : UITexasTableGrid
{
    protected override GameID GameID { get { return global::GameID.OMAHA; } }
}
