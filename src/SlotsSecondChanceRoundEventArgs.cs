/*
 * Extends a round event with the indexes of held reels, taken from the SPIN child's reel infos.
 * The copy constructor accepts any round event and clones the array, so copies made by Clone never
 * share it.
 */
using Network;
using System.Xml.Linq;
using System.Linq;

/// <summary>
/// Game Event Args for SecondChance SLOTS_ROUND event.
/// </summary>
public class SlotsSecondChanceRoundEventArgs : SlotsRoundEventArgs {

    #region Variables

    public readonly int[] HoldedReels;

    #endregion

    #region Constructors

    public SlotsSecondChanceRoundEventArgs(ulong _TableID, ulong _EventID, XElement _Node)
        : base(_TableID, _EventID, _Node) {
        XElement spinNode = _Node.SelectSingleElement("SPIN");
        SlotsSpinInfo _SpinInfo = (spinNode != null) ? new SlotsSpinInfo(spinNode) : null;
        if(_SpinInfo != null) {
            // Each reel maps to its index if held and to -1 if not, and the -1 entries are
            // dropped; reels held, free and held give {0, 2}.
            this.HoldedReels = _SpinInfo.ReelInfos.Select((_Reel, _Index) => _Reel.Holded ? _Index : -1).Where((_Index) => _Index >= 0).ToArray();
        } else {
            // Without a SPIN node the array is empty, never null.
            this.HoldedReels = new int[0];
        }
    }

    /// <summary>
    /// HoldedReels is copied from the original when it is a second-chance event; otherwise it
    /// is empty.
    /// </summary>
    public SlotsSecondChanceRoundEventArgs(SlotsRoundEventArgs _Original)
        : base(_Original) {
        SlotsSecondChanceRoundEventArgs _SecondChance = _Original as SlotsSecondChanceRoundEventArgs;
        this.HoldedReels = (_SecondChance != null && _SecondChance.HoldedReels != null) ? (int[])_SecondChance.HoldedReels.Clone() : new int[0];
    }

    #endregion

    #region GameEventArgs abstracts

    public override GameEventArgs Clone() {
        return new SlotsSecondChanceRoundEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeSlotsSecondChanceRound(this);
    }

    #endregion

}
