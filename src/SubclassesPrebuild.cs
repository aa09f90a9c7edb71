/*
 * Maps each subclass-group key to a fixed list of types, so code elsewhere can find a group's
 * members by key. The "EventManager" group lists table info, player info, player stats and
 * event-args types. The "GameSettings" group lists one settings type per game. The static
 * constructor fills the whole dictionary once, and readers only look it up through the Subclasses
 * property.
 */
using Network;
using System;
using System.Collections.Generic;

/// <summary>
/// Prebuilt map from a subclass-group key to the types in that group.
/// </summary>
public class SubclassesPrebuild
{
    /// <summary>
    /// The private setter means only this class can assign the dictionary, but the dictionary and
    /// its lists are not read-only, so callers can still change their contents. Looking up a key
    /// that is not listed, through the indexer, throws KeyNotFoundException; TryGetValue avoids
    /// this.
    /// </summary>
    public static Dictionary<string, List<Type>> Subclasses { get; private set; }

    /// <summary>
    /// The runtime runs this constructor once, before the first access to Subclasses, so the
    /// property is never seen unassigned. If the constructor throws, every later use of the class
    /// raises TypeInitializationException. A new group needs its own key and type list added to
    /// this initializer.
    /// </summary>
    static SubclassesPrebuild()
    {
        // The "EventManager" key matches the Subclass attribute on TableInfo; every table, player,
        // stats and event-args type in that group must be listed, or it is absent from the group.
        Subclasses = new Dictionary<string, List<Type>>
        {
            {
                "EventManager",
                new List<Type>
                {
                    typeof(BaccaratPlayerInfo),
                    typeof(BaccaratTableInfo),
                    typeof(BlackjackPlayerInfo),
                    typeof(BlackjackTableInfo),
                    typeof(PokerPlayerInfo),
                    typeof(PokerTableInfo),
                    typeof(PokerTournamentTableInfo),
                    typeof(BoostTournamentInviteEventArgs),
                    typeof(BoostTournamentStartedEventArgs),
                    typeof(MTTInviteEventArgs),
                    typeof(MTTInviteToTableEventArgs),
                    typeof(MTTStartSoonEventArgs),
                    typeof(MTTTournamentStartedEventArgs),
                    typeof(PartyStartedEventArgs),
                    typeof(TournamentWinEventArgs),
                    typeof(WeeklyTournamentFinishedEventArgs),
                    typeof(WeeklyTournamentInviteEventArgs),
                    typeof(WeeklyTournamentLostRankEventArgs),
                    typeof(WeeklyTournamentStartedEventArgs),
                    typeof(RoulettePlayerInfo),
                    typeof(RouletteTableInfo),
                    typeof(RouletteTournamentTableInfo),
                    typeof(RouletteSitNGoStartedEventArgs),
                    typeof(BaccaratPlayerStats),
                    typeof(BlackjackPlayerStats),
                    typeof(PokerPlayerStats),
                    typeof(RoulettePlayerStats),
                    typeof(FriendOnlineEventArgs),
                    typeof(MarathonBonusDayCompletedEventArgs),
                    typeof(QuestsNewDayStartedEventArgs),
                    typeof(SaleFinishedEventArgs),
                    typeof(SaleStartedEventArgs),
                    typeof(SpecialOfferStartedEventArgs),
                    typeof(WelcomeBonusReceivedEventArgs),
                    typeof(LocalEventArgs),
                    typeof(AcceptedAsBuddyEventArgs),
                    typeof(AchievementGotEventArgs),
                    typeof(BroadcastEventArgs),
                    typeof(CampRewardEventArgs),
                    typeof(CollectionStateUpdatedEventArgs),
                    typeof(FriendshipRequestEventArgs),
                    typeof(GameInviteEventArgs),
                    typeof(GiftOfferEventArgs),
                    typeof(GiftReceivedEventArgs),
                    typeof(LevelEarnedEventArgs),
                    typeof(MessageReceiveEventArgs),
                    typeof(NewTableCategoryAvailableEventArgs),
                    typeof(NewWorkerBalanceAvailableEventArgs),
                    typeof(PurchaseBonusRankCompletedEventArgs),
                    typeof(PurchaseBonusUpdatedEventArgs),
                    typeof(QuestUpdatedEventArgs),
                    typeof(ServerMessageEventArgs),
                    typeof(BoughtChipsEventArgs),
                    typeof(BoughtGoldEventArgs),
                    typeof(BoughtLotteryTicketsEventArgs),
                    typeof(BoughtVipEventArgs),
                    typeof(ChipsGiftedEventArgs),
                    typeof(EarnedChipsEventArgs),
                    typeof(EverydayLotteryEventArgs),
                    typeof(InviteBonusEventArgs),
                    typeof(LossbonusEventArgs),
                    typeof(OfferCompleteEventArgs),
                    typeof(PlayerHelpEventArgs),
                    typeof(SlotsJackpotGotEventArgs),
                    typeof(SlotsTableInfo),
                    typeof(SBPokerPlayerInfo),
                    typeof(SBPokerTableInfo),
                    typeof(ThreeCardPokerPlayerInfo),
                    typeof(ThreeCardPokerTableInfo)
                }
            },
            {
                "GameSettings",
                new List<Type>
                {
                    typeof(BaccaratSettings),
                    typeof(BlackjackSettings),
                    typeof(OmahaSettings),
                    typeof(TexasSettings),
                    typeof(RouletteSettings),
                    typeof(SlotsSettings),
                    typeof(SBPokerSettings),
                    typeof(TCPokerSettings)
                }
            }
        };
    }
}
