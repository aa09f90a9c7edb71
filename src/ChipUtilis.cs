/// <summary>
/// Chip pictures for amounts of chips.
/// </summary>
public static class ChipUtilis
{
	/// <summary>
	/// Amounts below this show a few chips.
	/// </summary>
	public const long FEW_CHIPS_AMOUNT = 10000;

	/// <summary>
	/// Amounts from this on show a box of chips.
	/// </summary>
	public const long BOX_OF_CHIPS_AMOUNT = 1000000;

	/// <summary>
	/// The notification icon of the amount: a few chips, a pile or a box of chips.
	/// </summary>
	public static string GetIconByAmount(long _Amount)
	{
		if (_Amount < FEW_CHIPS_AMOUNT)
			return "notification_bonus_chips";
		if (_Amount < BOX_OF_CHIPS_AMOUNT)
			return "notification_purchase_chips";
		return "notification_chips_box";
	}
}
