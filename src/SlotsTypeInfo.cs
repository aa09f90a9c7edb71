/// <summary>
/// Reads one slots machine's setup from an XML element: its numeric ID cast to SlotsType, the
/// regular and bonus reel sets, the pay lines, the win thresholds and the payouts, each taken from
/// a child path of the node. A null node logs an error and leaves an INVALID type with empty reels
/// and lines. BonusReelDatas is not assigned on that path and stays null. LinesCount reads 0
/// whenever LineDatas is null.
/// </summary>
public class SlotsTypeInfo
{
	public SlotsType SlotsType { get; private set; }
	public ReelData[] RegularReelDatas { get; private set; }
	public ReelData[] BonusReelDatas { get; private set; }
	public LineData[] LineDatas { get; private set; }
	public int LinesCount { get { return LineDatas != null ? LineDatas.Length : 0; } }
	public SlotsWinThresholdsInfo ThresholdInfo { get; private set; }
	public SlotsPayoutInfo PayoutInfo { get; private set; }

	public	SlotsTypeInfo(System.Xml.Linq.XElement _Node)
	{
		if(_Node == null)
		{
			Print.LogError("Slots type info node is missing");
			SlotsType = SlotsType.INVALID;
			RegularReelDatas = new ReelData[0];
			LineDatas = new LineData[0];
			ThresholdInfo = new SlotsWinThresholdsInfo(null);
			PayoutInfo = new SlotsPayoutInfo(null);
			return;
		}

		SlotsType = (SlotsType)_Node.GetIntAttr("ID");

		RegularReelDatas = ReelData.ParseAll(_Node.SelectElements("/REELS/REEL"));
		BonusReelDatas = ReelData.ParseAll(_Node.SelectElements("/BONUS_REELS/REEL"));
		LineDatas = LineData.ParseAll(_Node.SelectElements("/LINES/LINE"));
		ThresholdInfo = new SlotsWinThresholdsInfo(_Node.SelectSingleElement("/ANIMATION_THRESHOLDS"));
		PayoutInfo = new SlotsPayoutInfo(_Node.SelectSingleElement("MATCHES"));
	}
}
