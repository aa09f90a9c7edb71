/*
 * Turns a server poker message into a deferred action, and parses stake lists. Each event method
 * reads the CODE of the message node and builds the matching event-args object from the whole
 * packet right away. It then returns an Action that enqueues that object into EventBuffer only
 * when the caller invokes it. Common events come from the R/P/C/M node and per-player private
 * events from R/P/P/M. Codes without a case return null, so callers must check the result before
 * invoking it. ParsePokerStakes does not use the event methods; it converts stake elements into
 * Stake values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Network
{
    /// <summary>
    /// Holds only static helpers and keeps no state.
    /// </summary>
    public class PokerNetUtils
    {
        #region Events
        /// <summary>
        /// Parsing happens in the args constructor during this call, so a malformed node fails here
        /// rather than when the returned action runs. Each returned delegate captures its own args
        /// instance.
        /// </summary>
        public static Action ProcessCommonPokerEvents(XContainer _Node)
        {
            XElement msgNode = _Node.SelectSingleElement("R/P/C/M");
            // CODE is compared as a string, so a value such as "07" does not match case "7" and
            // ends in the null return.
            switch (msgNode.Attribute("CODE").Value)
            {
                case "0":
                    {
                        var args = new GameEndedEventArgs(_Node);
                        // The delegate only enqueues, so invoking it twice would enqueue the same
                        // args object twice.
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "2":
                    {
                        var args = new GameStartedEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "3":
                    {
                        var args = new NewHandEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "4":
                    {
                        var args = new SmallBlindEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "5":
                    {
                        var args = new BigBlindEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "6":
                    {
                        var args = new CardsReadyEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "7":
                    {
                        // Codes 7, 8 and 9 share one args type and differ only in the PokerStage
                        // passed: Flop, Turn and River.
                        var args = new PokerStageEventArgs(_Node, PokerStage.Flop);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "8":
                    {
                        var args = new PokerStageEventArgs(_Node, PokerStage.Turn);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "9":
                    {
                        var args = new PokerStageEventArgs(_Node, PokerStage.River);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "10":
                    {
                        var args = new PlayerSitOutEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "13":
                    {
                        var args = new PlayerReturnedEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "15":
                    {
                        var args = new PlayerStakeEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "16":
                    {
                        var args = new CallEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "17":
                    {
                        var args = new RaiseEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "18":
                    {
                        var args = new CheckEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "19":
                    {
                        var args = new BetEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "20":
                    {
                        var args = new FoldEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "30":
                    {
                        var args = new PlayerLeaveGameEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "40":
                    {
                        var args = new AnteEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "60":
                    {
                        var args = new PlayerEnterGameEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "70":
                    {
                        var args = new GameSuspendedEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "153":
                    {
                        var args = new AmountChangedEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "160":
                    {
                        // Codes 160 and 161 are only logged. The break leads to the final null
                        // return, so no event is queued for them.
                        Print.LogWarning("GS_RESERVED");
                        break;
                    }
                case "161":
                    {
                        Print.LogWarning("GS_RESERVATION_CANCELLED");
                        break;
                    }
                case "170":
                    {
                        var args = new TimeOutEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "171":
                    {
                        var args = new CollectPotEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }

                //смена карты в каре. Видят все
                case "201":
                    {
                        var args = new ChangeCardEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }

                    //Передача карты. Видят все
                case "202":
                    {
                        var args = new CardTransferRequestEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }

                case "203":
                    {
                        var args = new CardTransferResponseEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "209":
                    {
                        var args = new BoostPotEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                //ТУРНИРЫ

                //Ожидание перемещения (start of moving wait)
                case "301":
                    {
                        // Codes 301 and 302 are handled in both this method and the private one
                        // with the same args types, so these events can arrive through either
                        // node.
                        var args = new MTTWaitForTransferEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                //Ожидание смены 1 на 2 стол
                case "302":
                    {
                        var args = new MTTWaitForSecondTableEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
            }

            // Reached for any code not listed, and for 160 and 161.
            return null;
        }

        //Приватные события покера, события отдельно на игрока, при подключении
        public static Action ProcessPrivatePokerEvents(XContainer _Node)
        {
            // Differs from the common path only in reading the P element instead of C under R/P.
            // Codes 4, 5, 6, 15 and 40 map to Private args types that are separate from those in
            // the common method.
            XElement msgNode = _Node.SelectSingleElement("R/P/P/M");
            switch (msgNode.Attribute("CODE").Value)
            {
                case "4":
                    {
                        var args = new SmallBlindEventArgsPrivate(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "5":
                    {
                        var args = new BigBlindEventArgsPrivate(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "6":
                    {
                        var args = new CardsReadyEventArgsPrivate(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }

                case "15":
                    {
                        var args = new PlayerStakeEventArgsPrivate(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                case "40":
                    {
                        var args = new AnteEventArgsPrivate(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                //Видящие комбо других игроков на покере после раздачи
                case "154":
                    {
                        // Codes 154, 204, 207 and 300 are handled only in this method, not in the
                        // common one.
                        var args = new CardsCombinationEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                //Передача карты. видят только отправитель и получатель
                case "204":
                    {
                        var args = new CardTransferEventArgsPrivate(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                //В 5 карточном покере открывший после стейка карту (для других - не приходит это СОБЫТИЕ)
                case "207":
                    {
                        var args = new FlipCardEventArgsPrivate(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }

                //ТУРНИРЫ

                //MTT about wait to start (поступление игроку в личку, ожидание начала игры)
                case "300":
                    {
                        var args = new MTTWaitForStartEventArgsPrivate(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }

                //Ожидание перемещения (поступление игроку в личку, Start of moving wait)
                case "301":
                    {
                        var args = new MTTWaitForTransferEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
                //Ожидание смены 1 на 2 стол (поступление игроку в личку)
                case "302":
                    {
                        var args = new MTTWaitForSecondTableEventArgs(_Node);
                        return new Action(delegate { EventBuffer.Enqueue(args); });
                    }
            }
            // Unlisted codes, including common-only ones such as 0 or 17, return null here.
            return null;
        }

        #endregion

        /// <summary>
        /// Produces one Stake per element, in input order, and an empty sequence gives an empty
        /// array. PLACE and POTID are read as integers and VALUE as a double.
        /// </summary>
        public static Stake[] ParsePokerStakes(IEnumerable<XElement> _Stakes)
        {
            List<Stake> stakes = new List<Stake>();
            foreach (XElement stakeNode in _Stakes)
            {
                stakes.Add(new Stake
                {
                    Place = stakeNode.GetIntAttr("PLACE"),
                    PotId = stakeNode.GetIntAttr("POTID"),
                    Value = stakeNode.GetDoubleAttr("VALUE"),
                });
            }
            return stakes.ToArray();
        }
    }
}
