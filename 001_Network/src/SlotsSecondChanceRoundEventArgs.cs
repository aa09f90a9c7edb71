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
            // Indexes of the held reels, in reel order. Example: held flags [false, true, false,
            // true] give [1, 3].
            this.HoldedReels = _SpinInfo.ReelInfos.Select((_Reel, _Index) => _Reel.Holded ? _Index : -1).Where((_Index) => _Index >= 0).ToArray();
        } else {
            // With no SPIN node the list is empty rather than null.
            this.HoldedReels = new int[0];
        }
    }

    /// <summary>
    /// HoldedReels is not copied, so an instance built this way, including one from Clone, has
    /// HoldedReels null.
    /// </summary>
    public SlotsSecondChanceRoundEventArgs(SlotsRoundEventArgs _Original)
        : base(_Original) {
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
