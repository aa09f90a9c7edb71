/// <summary>
/// Display names of the wheel types.
/// </summary>
public static class ExtensionRouletteType
{
	/// <summary>
	/// The language sheet's name of the wheel, e.g. ROULETTE_TYPE_EUROPEAN.
	/// </summary>
	public static string ToLocalizedName(this RouletteType _Type)
	{
		return Language.Get("ROULETTE_TYPE_" + _Type.ToString().ToUpperInvariant());
	}
}
