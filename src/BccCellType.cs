/// <summary>
/// Bet cells: player, bank, tie, the two pair cells, and UNKNOWN last.
/// </summary>
public enum BccCellType
{
	PLAYER,
	BANK,
	TIE,
	PLAYERPAIR,
	BANKPAIR,
	UNKNOWN
}
