/// <summary>
/// Holds the big, huge and super win thresholds, read as integer attributes of an XML node; a null
/// node logs an error and leaves all three at 0.
/// </summary>
public class SlotsWinThresholdsInfo
{
	public readonly int BigWin;
	public readonly int HugeWin;
	public readonly int SuperWin;

	public	SlotsWinThresholdsInfo(System.Xml.Linq.XElement _Node)
	{
		if(_Node == null)
		{
			BigWin = 0;
			HugeWin = 0;
			SuperWin = 0;
			Print.LogError("SlotsWinThresholdsInfo node is null");
			return;
		}

		BigWin = _Node.GetIntAttr("BIG_WIN");
		HugeWin = _Node.GetIntAttr("HUGE_WIN");
		SuperWin = _Node.GetIntAttr("SUPER_WIN");
	}
}
