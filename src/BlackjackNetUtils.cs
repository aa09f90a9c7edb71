/*
 * Turns one blackjack table message, given as an XML element, into a deferred action that puts a
 * typed event on the shared EventBuffer. The TYPE attribute picks the event kind. Attributes and
 * child elements such as PLAYER, SHOE, DEALER/HAND and HAND are parsed at once, and the finished
 * event object is captured by a lambda. Nothing reaches the buffer until the caller invokes the
 * returned delegate, so the caller decides when events are published. Every event carries the
 * table id and the message's ID attribute, and an unknown TYPE yields null instead of a delegate.
 */
using System;
using System.Xml.Linq;

using Random = UnityEngine.Random;

/// <summary>
/// Holds no state; its only member is the static Parse dispatcher.
/// </summary>
public class BlackjackNetUtils
{
  #region self class

  /// <summary>
  /// Парсинг аттрибутов BlackJack
  /// </summary>
  /// <param name="_TableID"></param>
  /// <param name="_Node"></param>
  /// <returns>метод-callback для результата</returns>
  public static Action Parse(ulong _TableID, XElement _Node)
  {
    // ID is read up front because every branch below passes it to its event.
    var _Type = _Node.GetStrAttr("TYPE");
    var _AttemptId = _Node.GetULongAttr("ID");
 
    // The value is lower-cased with the invariant culture before matching, so JOIN, Join and join
    // all reach the same branch.
    switch (_Type.ToLowerInvariant())
    {
      case "join":
        {
          // The player is parsed here, before the lambda is built, so a malformed PLAYER element
          // fails when Parse is called, not when the delegate runs.
          var _Player = PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.BLACKJACK);
          var args = new BlackjackPlayerJoinEventArgs(_TableID, _Player, _AttemptId);
          // The lambda captures the ready-made args; invoking the delegate twice would enqueue the
          // same event object twice.
          return () => EventBuffer.Enqueue(args);
        }

      case "leave":
        {
          var _Player = PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.BLACKJACK);
          // Leave and standup build the same event type and keep only the player's ID; the third
          // argument is true here and false in the standup branch.
          var args = new BlackjackPlayerLeaveEventArgs(_TableID, _Player.ID, true, _AttemptId);
          return () => EventBuffer.Enqueue(args);
        }

      case "standup":
        {
          var _Player = PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.BLACKJACK);
          var args = new BlackjackPlayerLeaveEventArgs(_TableID, _Player.ID, false, _AttemptId);
          return () => EventBuffer.Enqueue(args);
        }

      case "deal":
        {
          // The deal event gets the shoe, DEAL_ID, the dealer's cards from DEALER/HAND/CARDS/CARD
          // and every PLAYERS/PLAYER entry parsed with the extra true flag.
          var args = new BlackjackStateDealEventArgs
              (ShoeInfo.ParseShoe(
                         _Node.SelectSingleElement("SHOE")
                         ),
               _TableID, 
               _Node.GetLongAttr("DEAL_ID"),
               CardInfo.ParseAll(_Node.SelectElements("DEALER/HAND/CARDS/CARD")),
               PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BLACKJACK, true),
               _AttemptId
              );

          return () => EventBuffer.Enqueue(args);
        }

      case "insurance":
        {
          // TIMEOUT and COUNTDOWN come in milliseconds and default to 0 when missing; dividing by
          // 1000.0f gives float seconds, e.g. TIMEOUT=15000 becomes 15.0 and COUNTDOWN=2500
          // becomes 2.5.
          var args = new BlackjackStateInsureEventArgs
                  (
                    _TableID,
                    _Node.GetLongAttr("DEAL_ID"),
                    PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BLACKJACK, true),
                    _Node.GetLongAttr("TIMEOUT", 0L) / 1000.0f,
                    _Node.GetLongAttr("COUNTDOWN", 0L) / 1000.0f,
                    _AttemptId
                  );
            return () => EventBuffer.Enqueue(args);
        }

        case "check_insurance":
        {
          // The dealer hand's parsed state sets the blackjack flag passed below: it is true only
          // for BJ or BJ_ROYAL, and any other state gives false.
          var _dealerHandState = Network.NetUtils.ParseHandState(_Node.SelectSingleElement("DEALER/HAND"));
            var args = new BlackjackStateCheckEventArgs(_TableID,
                                                        _Node.GetLongAttr("DEAL_ID"),
                                                        _dealerHandState == BlackjackHandState.BJ || _dealerHandState == BlackjackHandState.BJ_ROYAL,
                                                        PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BLACKJACK, true),
                                                        CardInfo.ParseAll(_Node.SelectElements("DEALER/HAND/CARDS/CARD")),
                                                        _AttemptId);
          return () => EventBuffer.Enqueue(args);
        }

      case "idle":
        {
          // Argument order differs from the other state events: the attempt id comes before
          // DEAL_ID here.
          var args = new BlackjackStateIdleEventArgs(_TableID,
                                                     _AttemptId, 
                                                     _Node.GetLongAttr("DEAL_ID"));
          return () => EventBuffer.Enqueue(args);
        }

      case "results":
      {
          // Unlike deal, the dealer is passed as a full hand object built from DEALER/HAND, not as
          // a bare card list.
          var args = new BlackjackStateResultEventArgs(
                                                       ShoeInfo.ParseShoe(_Node.SelectSingleElement("SHOE")),
                                                       _TableID,
                                                       _Node.GetLongAttr("DEAL_ID"),
                                                       new BlackjackHandInfo(_Node.SelectSingleElement("DEALER/HAND")),
                                                       PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BLACKJACK, true), 
                                                       _AttemptId);
          return () => EventBuffer.Enqueue(args);
      }

      case "bets":
      {
          // RESHUFFLE falls back to false when absent; TIMEOUT and COUNTDOWN use the same
          // milliseconds-to-seconds conversion as insurance.
          var args = new BlackjackStateBetsEventArgs(
                                                     ShoeInfo.ParseShoe(_Node.SelectSingleElement("SHOE")), 
                                                     _TableID,
                                                     _Node.GetLongAttr("DEAL_ID"),
                                                     _Node.GetBoolAttr("RESHUFFLE", false),
                                                     PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BLACKJACK, true),
                                                     _Node.GetLongAttr("TIMEOUT", 0L) / 1000.0f,
                                                     _Node.GetLongAttr("COUNTDOWN", 0L) / 1000.0f,
                                                     _AttemptId);
          return () => EventBuffer.Enqueue(args);
      }

      case "bet":
      {
          // PLACE_ID is one-based in the message and stored zero-based, so PLACE_ID=1 becomes seat
          // index 0. AMOUNT, D_AMOUNT and CONFIRMED fall back to 0, 0 and false; DEAL_ID,
          // PLAYER_ID and HAND_ID have no fallback given here.
          var args = new BlackjackPlayerBetEventArgs(_TableID, 
                                                     _Node.GetLongAttr("DEAL_ID"), 
                                                     _Node.GetIntAttr("PLACE_ID") - 1, 
                                                     _Node.GetULongAttr("PLAYER_ID"), 
                                                     _Node.GetIntAttr("HAND_ID"),
                                                     _Node.GetDoubleAttr("AMOUNT", 0d), 
                                                     _Node.GetDoubleAttr("D_AMOUNT", 0d),
                                                     _Node.GetBoolAttr("CONFIRMED", false),
                                                     _AttemptId);
         return () => EventBuffer.Enqueue(args);
      }
        
      case "insure":
        {

          // Insurance carries no DEAL_ID; the insured amount comes from the INSURANCE attribute,
          // defaulting to 0.
          var args = new BlackjackPlayerInsureEventArgs(_TableID,
                                            _Node.GetIntAttr("PLACE_ID") - 1,
                                              _Node.GetULongAttr("PLAYER_ID"),
                                              _Node.GetDoubleAttr("INSURANCE", 0d),
                                              _Node.GetDoubleAttr("D_AMOUNT", 0d),
                                              _AttemptId);
          return () => EventBuffer.Enqueue(args);
        }

      case "decisions":
        {
          // Only this branch gives DEAL_ID a fallback of 0; the hand awaiting a decision is the
          // single HAND child.
          var args = new BlackjackPlayerDecisionEventArgs(_TableID,
                                                          _Node.GetIntAttr("PLACE_ID") - 1,
                                                          _Node.GetULongAttr("PLAYER_ID"),
                                                          _Node.GetDoubleAttr("D_AMOUNT", 0d),
                                                          _Node.GetLongAttr("TIMEOUT", 0L) / 1000.0f,
                                                          _Node.GetLongAttr("COUNTDOWN", 0L) / 1000.0f,
                                                          _Node.GetLongAttr("DEAL_ID", 0L),
                                                          new BlackjackHandInfo(_Node.SelectSingleElement("HAND")),
                                                          _AttemptId);
          return () => EventBuffer.Enqueue(args);
        }

      case "hit":
        {
          // In this constructor PLAYER_ID comes before the place index, the reverse of the other
          // player events; the hand is paired with the drawn card from CARD.
          var args = new BlackjackPlayerHitEventArgs(_TableID,
                                                     _Node.GetULongAttr("PLAYER_ID"), 
                                                     _Node.GetIntAttr("PLACE_ID") - 1 ,
                                                     new BlackjackHandInfo(_Node.SelectSingleElement("HAND")),
                                                     CardInfo.Parse(_Node.SelectSingleElement("CARD")),
                                                     _AttemptId);
          return () => EventBuffer.Enqueue(args);
        }


      case "split":
        {

          // Every HAND child is parsed into a list, since a split yields more than one hand;
          // D_AMOUNT is read without a fallback here.
          var args = new BlackjackPlayerSplitEventArgs(_TableID,
                                                       _Node.GetIntAttr("PLACE_ID") - 1,
                                                       _Node.GetULongAttr("PLAYER_ID"), 
                                                       _Node.GetIntAttr("HAND_ID"),
                                                       _Node.GetDoubleAttr("D_AMOUNT"),
                                                       BlackjackHandInfo.ParseAll(_Node.SelectElements("HAND")),
                                                       _AttemptId);
          return () => EventBuffer.Enqueue(args);
        }

      case "stand":
        {
          // Only the place, player and resulting hand are passed; no amount or card is read.
          var args = new BlackjackPlayerStandEventArgs(_TableID,
                                                        _Node.GetIntAttr("PLACE_ID") - 1,
                                                        _Node.GetULongAttr("PLAYER_ID"),
                                                        new BlackjackHandInfo(_Node.SelectSingleElement("HAND")), 
                                                      _AttemptId); 
          return () => EventBuffer.Enqueue(args);
        }

      case "doubledown":
        {
          // A double down carries both the updated hand and the single card dealt from CARD, plus
          // D_AMOUNT with no fallback.
          var args = new BlackjackPlayerDoubleEventArgs(_TableID,
                                                        _Node.GetIntAttr("PLACE_ID") - 1,
                                                         _Node.GetULongAttr("PLAYER_ID"),
                                                          new BlackjackHandInfo(_Node.SelectSingleElement("HAND")), 
                                                          CardInfo.Parse(_Node.SelectSingleElement("CARD")),
                                                          _Node.GetDoubleAttr("D_AMOUNT"),
                                                       _AttemptId);
          return () => EventBuffer.Enqueue(args);
        }
    }

    // Reached for any TYPE not matched above, so callers must check for null before invoking the
    // result.
    return null;
  }  
  #endregion
}
