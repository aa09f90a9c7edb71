/// <summary>
/// The SB poker payout table: the three-card poker paytable window with SB poker's picture (the
/// ante and the LUCKY3 and LUCKY6 side bets).
/// </summary>
public class UIDialogSBPokerPaytable
{
	public static string ID { get { return "UIDialogSBPokerPaytable"; } }

	public static UIDialogModal Instantiate(SBPoker _Table)
	{
		return UIDialogTCPokerPaytable.Instantiate(ID, _Table, "SBPOKER_PAYTABLE_TITLE", "sbpoker_paytable");
	}
}
