/// <summary>
/// Represents a reel symbol: its character and the item type that SlotsUtils derives from it, plus
/// a star payout that only CreateStar sets, using the '&amp;' symbol. The string constructor takes
/// the first character and leaves every field at its default for null or empty input. CreateGroup
/// repeats one symbol, and ParseAll maps each character of a string, returning null for null.
/// </summary>
public class SlotsItemInfo
{
	public readonly char ItemSymbol;
	public readonly string ItemType;
	public long Stars { get; private set; }

	public SlotsItemInfo(char _Type)
	{
		ItemSymbol = _Type;
		ItemType = SlotsUtils.ParseItemType(_Type);
	}

	public SlotsItemInfo(string _Type)
	{
		if (string.IsNullOrEmpty(_Type))
		{
			return;
		}
		ItemSymbol = _Type[0];
		ItemType = SlotsUtils.ParseItemType(_Type[0]);
	}

	public static SlotsItemInfo CreateStar(long _Payout)
	{
		return new SlotsItemInfo('&')
		{
			Stars = _Payout
		};
	}

	public static SlotsItemInfo[] CreateGroup(char _ItemSymbol, int _Count)
	{
		SlotsItemInfo[] _Infos = new SlotsItemInfo[_Count];
		for (int _Iter = 0; _Iter < _Infos.Length; _Iter++)
		{
			_Infos[_Iter] = new SlotsItemInfo(_ItemSymbol);
		}
		return _Infos;
	}

	public static SlotsItemInfo[] ParseAll(string _Symbols)
	{
		if (_Symbols == null)
		{
			return null;
		}
		SlotsItemInfo[] _Infos = new SlotsItemInfo[_Symbols.Length];
		for (int _Iter = 0; _Iter < _Symbols.Length; _Iter++)
		{
			_Infos[_Iter] = new SlotsItemInfo(_Symbols[_Iter]);
		}
		return _Infos;
	}
}
