/*
 * Sends CLAIMWEEKLYTN for the given ID as a resendable non-request without callbacks.
 */
namespace Network.Packets {
  public class ClaimWeeklyTournamentReward : Packet {
    public ClaimWeeklyTournamentReward(ulong _QuestId)
      : base(string.Format("CLAIMWEEKLYTN -t{0}", _QuestId), true) { }
  }
}
