using System;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Roulette table history the server keeps: the last numbers (LAST, comma separated, "00" for
/// the double zero) and how many spins fell on each outside bet.
/// </summary>
public class StatInfo
{
	public CellType[] LastTypes = new CellType[0];
	public int BlacksQty;
	public int RedsQty;
	public int EvensQty;
	public int OddsQty;
	public int LowQty;
	public int HighQty;
	public int ZerosQty;
	public int DZerosQty;

	public StatInfo()
	{
	}

	public StatInfo(XElement _Stat)
	{
		if (_Stat == null)
		{
			return;
		}
		var last = _Stat.GetStrAttr("LAST", string.Empty);
		LastTypes = last.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
			.Select(_Number => Cell.StringToType(_Number.Trim()))
			.Where(_Type => _Type != CellType.Unknown)
			.ToArray();
		BlacksQty = _Stat.GetIntAttr("BLACKS", 0);
		RedsQty = _Stat.GetIntAttr("REDS", 0);
		EvensQty = _Stat.GetIntAttr("EVENS", 0);
		OddsQty = _Stat.GetIntAttr("ODDS", 0);
		LowQty = _Stat.GetIntAttr("LOW", 0);
		HighQty = _Stat.GetIntAttr("HIGH", 0);
		ZerosQty = _Stat.GetIntAttr("ZEROS", 0);
		DZerosQty = _Stat.GetIntAttr("DZEROS", 0);
	}
}
