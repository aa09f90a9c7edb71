using System.Collections.Generic;

/// <summary>
/// The player's currency on a social network's payments: its code, how many of it make one US
/// dollar, and the display formats of the codes the store supports.
/// </summary>
public class CurrencyInfo
{
	/// <summary>
	/// Display format ({0} is the amount) of each supported currency code.
	/// </summary>
	public static readonly Dictionary<string, string> Formats = new Dictionary<string, string>
	{
		{ "USD", "${0}" },
		{ "EUR", "€{0}" },
		{ "GBP", "£{0}" },
		{ "CAD", "C${0}" },
		{ "AUD", "A${0}" },
		{ "JPY", "¥{0}" },
		{ "RUB", "{0} ₽" },
		{ "BRL", "R${0}" },
		{ "TRY", "{0} TL" },
		{ "INR", "₹{0}" }
	};

	public CurrencyInfo(string _Code, double _Multiplier)
	{
		Code = _Code;
		Multiplier = _Multiplier;
	}

	public string Code { get; private set; }

	/// <summary>
	/// Units of this currency per US dollar.
	/// </summary>
	public double Multiplier { get; private set; }
}
