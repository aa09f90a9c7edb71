/*
 * Describes one slots round event: the deal ID, the round type and the account's own player,
 * parsed from the ROUND and PLAYERS/PLAYER children. The static Parse reads the round type first
 * and hands the node to the matching subclass, so callers get the most specific event args. Clone
 * and Invoke let queued events be copied and then dispatched to EventSink.
 */
using Network;
using System;
using System.Xml.Linq;
using System.Linq;

/// <summary>
/// Game Event Args for SLOTS_ROUND event.
/// 
/// Warning: Do not use aliases in the namespaces, because this can damage xml-serializer.
/// </summary>
public class SlotsRoundEventArgs : GameEventArgs {

    #region Variables

    public readonly long DealID;
    public readonly SlotsRoundType RoundType;
    public readonly PlayerInfo PlayerInfo;

    #endregion


    #region Constructors

    public SlotsRoundEventArgs(ulong _TableID, ulong _EventID, XElement _Node)
        : base(_TableID, _EventID) {
        XElement roundNode = _Node.SelectSingleElement("ROUND");
        if (roundNode != null) {
            this.DealID = roundNode.GetLongAttr("DEAL_ID");
            string roundTypeStr = roundNode.GetStrAttr("TYPE", string.Empty);
            // Enum.IsDefined matches names case-sensitively, so the ignoreCase flag in Parse never
            // widens what is accepted. An unknown or empty TYPE leaves RoundType at its default
            // value.
            if (Enum.IsDefined(typeof(SlotsRoundType), roundTypeStr))
                this.RoundType = (SlotsRoundType)Enum.Parse(typeof(SlotsRoundType), roundTypeStr, true);
        }

        PlayerInfo[] players = PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.SLOTS);
        // PlayerInfo stays null when no listed player is marked as the account.
        if (players != null && players.Length > 0)
            this.PlayerInfo = players.FirstOrDefault(_PlayerInfo => (_PlayerInfo != null) && _PlayerInfo.IsAccount);
    }

    public SlotsRoundEventArgs(SlotsRoundEventArgs _Original)
        : base(_Original) {
        this.DealID = _Original.DealID;
        this.RoundType = _Original.RoundType;
        this.PlayerInfo = _Original.PlayerInfo;
    }

    #endregion


    #region static

    /// <summary>
    /// Only a null node logs an error; a missing ROUND child or an undefined TYPE returns null
    /// without logging. Example: TYPE "FREE_SPIN" yields SlotsFreeSpinRoundEventArgs, while SPIN,
    /// IDLE and PAUSE yield this base class. The default branch logs a warning for a defined type
    /// that has no case.
    /// </summary>
    public static SlotsRoundEventArgs Parse(ulong _TableID, ulong _EventID, XElement _Node) {
        if (_Node == null) {
            Print.LogError("Parsing error in SLOTS event: Cant find 'ROUND' node.");
            return null;
        }

        XElement roundNode = _Node.SelectSingleElement("ROUND");
        if (roundNode == null)
            return null;

        string roundTypeStr = roundNode.GetStrAttr("TYPE");
        if (!Enum.IsDefined(typeof(SlotsRoundType), roundTypeStr))
            return null;

        switch ((SlotsRoundType)Enum.Parse(typeof(SlotsRoundType), roundTypeStr, true)) {
            case SlotsRoundType.BONUS:
                return SlotsBonusRoundEventArgs.Parse(_TableID, _EventID, _Node);
            case SlotsRoundType.FREE_SPIN:
                return new SlotsFreeSpinRoundEventArgs(_TableID, _EventID, _Node);
            case SlotsRoundType.RESULT:
                return new SlotsResultRoundEventArgs(_TableID, _EventID, _Node);
            case SlotsRoundType.SECOND_CHANCE_SPIN:
                return new SlotsSecondChanceRoundEventArgs(_TableID, _EventID, _Node);
            case SlotsRoundType.IDLE:
            case SlotsRoundType.SPIN:
            case SlotsRoundType.PAUSE:
                return new SlotsRoundEventArgs(_TableID, _EventID, _Node);
            default:
                Print.LogWarning(string.Format("Slots round '{0}' doesn't supported.", roundTypeStr));
                return null;
        }
    }

    #endregion


    #region GameEventArgs abstracts

    public override GameEventArgs Clone() {
        return new SlotsRoundEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeSlotsRound(this);
    }

    #endregion

}
