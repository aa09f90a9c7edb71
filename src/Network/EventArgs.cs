/*
 * Defines the empty Network.EventArgs root and table-bound game events built on GameEventArgs.
 * Each event takes its payload in the constructor and, where it overrides Invoke, forwards itself
 * to the matching EventSink method; those with a copy constructor override Clone to use it.
 * RoundEventArgs fixes a fire moment when created and derives a live countdown from it.
 */
using System;
using UnityEngine;

public delegate void CollectionUpdatedEventHandler(Network.CollectionUpdatedEventArgs _Args);

namespace Network
{

	/// <summary>
	/// Empty root type that the payload classes here derive from, directly or through
	/// GameEventArgs.
	/// </summary>
	public class EventArgs
	{
		
	}

    public class ChatMessageEventArgs : GameEventArgs
    {
        public ChatMessageEventArgs(ulong _TableID, ChatText _Text) : base(_TableID)
        {
            this.Text = _Text;
        }

        /// <summary>
        /// Copy constructor behind Clone; the base copies table id, timestamp, replay flag and id.
        /// </summary>
        public ChatMessageEventArgs(ChatMessageEventArgs _Original)
            : base(_Original)

        {
            this.Text = _Original.Text;
        }

        public ChatText Text { get; private set; }

        public override GameEventArgs Clone()
        {
            return new ChatMessageEventArgs(this);
        }

        public override void Invoke()
        {
            EventSink.InvokeChatMessage(this);
        }
    }

    /// <summary>
    /// Without a Clone override, cloning this event reaches the base, which logs an error and
    /// returns null; the same holds for the gift, roulette and play-now events.
    /// </summary>
    public class CheckReadyEventArgs : GameEventArgs
    {
        public CheckReadyEventArgs(ulong _TableID, string _CheckID) : base(_TableID)
        {
            CheckID = _CheckID;
        }

        public string CheckID { get; private set; }

        public override void Invoke()
        {
            EventSink.InvokeCheckReady(this);
        }
    }

    public class CollectionUpdatedEventArgs : GameEventArgs
    {
        public CollectionUpdatedEventArgs(ulong _TableID, CardInfo[] _Cards) : base(_TableID)
        {
            Cards = _Cards;
        }

        public CollectionUpdatedEventArgs(CollectionUpdatedEventArgs _Original)
            : base(_Original)
        {
            // The clone shares the original's Cards array instead of copying it.
            Cards = _Original.Cards;
        }

        public CardInfo[] Cards { get; private set; }

        public override GameEventArgs Clone()
        {
            return new CollectionUpdatedEventArgs(this);
        }

        public override void Invoke()
        {
            EventSink.InvokeCollectionUpdated(this);
        }
    }

    public class GameGiftReceivedEventArgs : GameEventArgs
    {
        public GameGiftReceivedEventArgs(ulong _TableID, string _GiftID, ulong _FromID, ulong _PlayerID) : base(_TableID)
        {
            GiftID = _GiftID;
            FromID = _FromID;
            PlayerID = _PlayerID;
        }

        public string GiftID { get; private set; }
        public ulong FromID { get; private set; }
        public ulong PlayerID { get; private set; }

        public override void Invoke()
        {
            EventSink.InvokeGameGiftReceived(this);
        }
    }

    public class PlayNowEventArgs : GameEventArgs
    {
        /// <summary>
        /// The table id comes from the TableInfo, so a null TableInfo throws; with no Invoke
        /// override, invoking this event does nothing.
        /// </summary>
        public PlayNowEventArgs(TableInfo _TableInfo) : base(_TableInfo.ID)
        {
            this.TableInfo = _TableInfo;
        }
        public TableInfo TableInfo { get; private set; }
    }

    public class RouletteSitngoResultEventArgs : GameEventArgs
    {
        public PlayerSitngoWinner[] Winners;

        public RouletteSitngoResultEventArgs(ulong _TableID, PlayerSitngoWinner[] _Winners) : base(_TableID)
        {
            Winners = _Winners;
        }

        public override void Invoke()
        {
            EventSink.InvokeRouletteSitngoResult(this);
        }
    }

    public abstract class RoundEventArgs : GameEventArgs
    {
        private readonly DateTime m_FireTime;

        /// <summary>
        /// Leaves m_FireTime at DateTime.MinValue, so Countdown always reads 0.
        /// </summary>
        protected RoundEventArgs()
        { }

        protected RoundEventArgs(ulong _TableID, ulong _EventID, Int64 _DealID, float _Timeout, float _Countdown) :
            base(_TableID, _EventID)
        {
            // Countdown is measured on the local clock; e.g. _Countdown 10 read 3 s later gives 7.
            m_FireTime = DateTime.Now.AddSeconds(_Countdown);

            DealID = _DealID;
            Timeout = _Timeout;
        }

        /// <summary>
        /// The copy constructor copies DealID, Timeout and the fire time.
        /// </summary>
        public RoundEventArgs(RoundEventArgs _Args)
            : base(_Args)
        {
            m_FireTime = _Args.m_FireTime;
            DealID = _Args.DealID;
            Timeout = _Args.Timeout;
        }

        public Int64 DealID { get; private set; }
        public float Timeout { get; private set; }

        public float Countdown
        {
            // Clamped at zero, so an event 2 s past its fire time still reports 0, never a
            // negative value.
            get { return Mathf.Max(0, (float)(m_FireTime - DateTime.Now).TotalSeconds); }
        }
    }
}
