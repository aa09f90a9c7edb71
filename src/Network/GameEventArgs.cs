/*
 * Base for table-bound game events: each is stamped with the local time at creation and they sort
 * by that stamp. The XML constructor reads the table id from the DESKID attribute of the nested R
 * element; subclasses override Invoke to dispatch and Clone to copy.
 */
using System;
using System.Xml.Linq;

using UnityEngine;

namespace Network
{
    public abstract class GameEventArgs : EventArgs, IComparable<GameEventArgs>
    {
        protected GameEventArgs()
        {
            this.Timestamp = System.DateTime.Now;
        }

        protected GameEventArgs(ulong _TableID) : this()
        {
            TableID = _TableID;
        }
        protected GameEventArgs(ulong _TableID, ulong _EventID)
            : this(_TableID)
        {
            Id = _EventID;
        }

        protected GameEventArgs(XContainer _Node)
            : this()
        {
            TableID = _Node.SelectSingleElement("/R/R").GetULongAttr("DESKID");
        }

        /// <summary>
        /// Skips this(), so the copied Timestamp is kept rather than reset to now.
        /// </summary>
        protected GameEventArgs(GameEventArgs _Original)
        {
            TableID = _Original.TableID;
            Timestamp = _Original.Timestamp;
            Replay = _Original.Replay;
            Id = _Original.Id;
        }

        public DateTime Timestamp { get; protected set; }
        public ulong TableID { get; protected set; }

        public bool Replay { get; set; }

        public ulong Id { get; protected set; }

        public virtual void Invoke()
        {

        }

        public virtual GameEventArgs Clone()
        {
            Print.LogError("Cannot clone " + GetType());
            return null;
        }

        public int CompareTo(GameEventArgs _Args)
        {
            // A null argument sorts before this event.
            if (_Args == null)
                return +1;

            return Timestamp.CompareTo(_Args.Timestamp);
        }
    }
}
