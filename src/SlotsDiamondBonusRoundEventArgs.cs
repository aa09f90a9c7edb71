/*
 * Diamond bonus round event that adds two stages, read in order from the STAGE elements under
 * BONUS. The first stage gives the fail count (CHOICE) and plain reward values, and the second
 * gives the gem reveals. Both arrays end up empty rather than null when their stage is missing.
 */
using System.Linq;
using System.Xml.Linq;

public class SlotsDiamondBonusRoundEventArgs : SlotsBonusRoundEventArgs
{
	public readonly SlotsRewardInfo[] FailsStageRewardInfos;

	public readonly int GemsReveals;

	public readonly int GemsFailConut;

	public readonly SlotsRewardInfoDiamondRushGems[] GemsRewardInfos;

	public SlotsDiamondBonusRoundEventArgs(ulong _TableID, ulong _EventID, XElement _Node) : base(_TableID, _EventID, _Node)
	{
		XElement xElement = _Node.SelectSingleElement("BONUS", null);
		if (xElement != null)
		{
			XElement[] stages = xElement.SelectElements("STAGE", null).ToArray<XElement>();
			int failCount = 0;
			if (stages.Length > 0)
			{
				XElement failStage = stages[0];
				failCount = failStage.GetIntAttr("CHOICE", 0);
				this.FailsStageRewardInfos = (
					from _Element in failStage.SelectElements("UNIT", null)
					select new SlotsRewardInfo(_Element.GetLongAttr("VALUE", 0L), 0, 0)).ToArray<SlotsRewardInfo>();
			}
			if (stages.Length > 1)
			{
				XElement gemsStage = stages[1];
				XElement[] gemUnits = gemsStage.SelectElements("UNIT", null).ToArray<XElement>();
				this.GemsReveals = gemUnits.Length;
				// Holds the CHOICE count from the first stage, and is set only when the second
				// stage exists.
				this.GemsFailConut = failCount;
				int gemsReveals = this.GemsReveals;
				// Reveals count down from the unit count minus 1 to 0, and each zero-value unit
				// lowers the fail count before it is stored. For example, CHOICE 2 with values 50,
				// 0 and 30 gives (50,2,2), (0,1,1) and (30,0,1).
				this.GemsRewardInfos = (
					from _Element in gemsStage.SelectElements("UNIT", null)
					let _Value = _Element.GetLongAttr("VALUE", 0L)
					select new SlotsRewardInfoDiamondRushGems(_Value, --gemsReveals, (_Value > 0 ? failCount : --failCount))).ToArray<SlotsRewardInfoDiamondRushGems>();
			}
		}
		if (this.FailsStageRewardInfos == null)
		{
			this.FailsStageRewardInfos = new SlotsRewardInfo[0];
		}
		if (this.GemsRewardInfos == null)
		{
			this.GemsRewardInfos = new SlotsRewardInfoDiamondRushGems[0];
		}
	}

	public SlotsDiamondBonusRoundEventArgs(SlotsDiamondBonusRoundEventArgs _Original) : base(_Original)
	{
		this.FailsStageRewardInfos = _Original.FailsStageRewardInfos;
		this.GemsRewardInfos = _Original.GemsRewardInfos;
		this.GemsReveals = _Original.GemsReveals;
		this.GemsFailConut = _Original.GemsFailConut;
	}
}
