/*
 * Keeps a static map from table ID to a queue of game events. A table must be listened with
 * BeginListenTable before Enqueue accepts its events, and events for other tables are dropped.
 * Each Update call takes and invokes at most one event for a table. It returns true whenever it
 * took an entry, so a caller can loop until the queue is empty.
 */
using Network;
using System;
using System.Collections.Generic;
using UnityEngine;


//Per-table queue for game events, invoked one by one on update
public class EventBuffer
{
    /// <summary>
    /// Static, so every caller shares the same queues.
    /// </summary>
    static Dictionary<ulong, Queue<GameEventArgs>> m_Buffer =
		new Dictionary<ulong, Queue<GameEventArgs>>();

	public static void BeginListenTable(ulong _TableID)
	{
		// Calling this again for a table that is already listened keeps its queue and any pending
		// events.
		if(!m_Buffer.ContainsKey(_TableID))
		{
			if(Print.Enabled)
				Print.LogWarning(DateTime.Now.ToShortTimeString() + ": BEGIN LISTEN TABLE ID " + _TableID);

			m_Buffer.Add(_TableID, new Queue<GameEventArgs>());
		}
	}

	public static void FinishListenTable(ulong _TableID)
	{
		if(m_Buffer.ContainsKey(_TableID))
		{
			if(Print.Enabled)
				Print.LogWarning(DateTime.Now.ToLongTimeString() + ": FINISH LISTEN TABLE ID "+ _TableID);

			m_Buffer.Remove(_TableID);
		}
	}

	public static void CleanListenTable(ulong _TableID)
	{
		if(Print.Enabled)
			Print.LogWarning(DateTime.Now.ToLongTimeString()+": CLEAN LISTEN TABLE ID "+ _TableID);
		
		// Removing the queue and adding it back throws away the pending events but keeps the table
		// listened.
		FinishListenTable(_TableID);
		BeginListenTable(_TableID);
	}

    public static bool Update(ulong _TableID)
    {
        Queue<GameEventArgs> p_Queue = GetEventsByTable(_TableID);

        if(p_Queue != null && p_Queue.Count > 0)
        {
            GameEventArgs p_Event = p_Queue.Dequeue();

            // A null entry is still taken off the queue and counted as processed.
            if(p_Event != null)
            {
                if(Print.Enabled)
                {
					Print.LogWarning(DateTime.Now.ToLongTimeString() + ": INVOKED " + p_Event.GetType());
                }

                p_Event.Invoke();
            }

            return true;
        }

        return false;
    }

    public static void Enqueue(GameEventArgs _Args)
    {
        Queue<GameEventArgs> p_Queue = GetEventsByTable(_Args.TableID);

        if(p_Queue != null)
        {
            if(Print.Enabled)
            {
				Print.LogWarning(DateTime.Now.ToLongTimeString() + ": ENQUEUED " + _Args.GetType());
            }

            p_Queue.Enqueue(_Args);
        }
    }

    private static Queue<GameEventArgs> GetEventsByTable(ulong _TableID)
    {
        Queue<GameEventArgs> p_Queue;
        // TryGetValue leaves the queue null for a table that is not listened.
        m_Buffer.TryGetValue(_TableID, out p_Queue);
        return p_Queue;
    }
}
