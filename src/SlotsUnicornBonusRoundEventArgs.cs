/*
 * Extends a bonus round event with up to two bonus stages read from BONUS/STAGE nodes. Any further
 * stages are ignored, and a missing stage leaves its count at 0 and its array null. For each stage
 * it counts reveals and tags every unit with a decreasing counter.
 */
using System;
using System.Xml.Linq;
using System.Linq;

/// <summary>
/// Game Event Args for SLOTS_ROUND BONUS event.
/// 
/// Warning: Do not use aliases in the namespaces, because this can damage xml-serializer.
/// </summary>
public class SlotsUnicornBonusRoundEventArgs : SlotsBonusRoundEventArgs {

    #region Variables

    public readonly int FirstStageReveals;
    public readonly SlotsRewardInfo[] FirstStageRewardInfos;

    public readonly int SecondStageReveals;
    public readonly SlotsRewardInfo[] SecondStageRewardInfos;

    #endregion


    #region Constructors

    public SlotsUnicornBonusRoundEventArgs(ulong _TableID, ulong _EventID, XElement _Node)
        : base(_TableID, _EventID, _Node) {
        XElement bonusNode = _Node.SelectSingleElement("BONUS");
        if (bonusNode != null) {
            XElement[] stageNodes = bonusNode.SelectElements("STAGE").ToArray();
            if (stageNodes.Length > 0) {
                XElement firstBonusStageNode = stageNodes[0];
                // Reveals are the leading run of units with VALUE above 0, plus one. Example:
                // values 5, 3, 0, 7 give 3 reveals, and the units then get counters 2, 1, 0 and
                // -1, because the pre-decrement runs in unit order as ToArray enumerates.
                int revealsLeft = firstBonusStageNode.SelectElements("UNIT").TakeWhile(_Unit => _Unit.GetLongAttr("VALUE", 0L) > 0L).Count() + 1;
                this.FirstStageReveals = revealsLeft;
                this.FirstStageRewardInfos = firstBonusStageNode.SelectElements("UNIT").Select(_Element => new SlotsRewardInfo(_Element.GetLongAttr("VALUE"), --revealsLeft)).ToArray();
            }

            if (stageNodes.Length > 1) {
                XElement secondBonusStageNode = stageNodes[1];
                // The second stage is counted the same way as the first.
                int revealsLeft = secondBonusStageNode.SelectElements("UNIT").TakeWhile(_Unit => _Unit.GetLongAttr("VALUE", 0L) > 0L).Count() + 1;
                this.SecondStageReveals = revealsLeft;
                this.SecondStageRewardInfos = secondBonusStageNode.SelectElements("UNIT").Select(_Element => new SlotsRewardInfo(_Element.GetLongAttr("VALUE"), --revealsLeft)).ToArray();
            }
        }
    }

    public SlotsUnicornBonusRoundEventArgs(SlotsUnicornBonusRoundEventArgs _Original)
        : base(_Original) {
        this.FirstStageReveals = _Original.FirstStageReveals;
        this.FirstStageRewardInfos = _Original.FirstStageRewardInfos;
        this.SecondStageReveals = _Original.SecondStageReveals;
        this.SecondStageRewardInfos = _Original.SecondStageRewardInfos;
    }

    #endregion

}
