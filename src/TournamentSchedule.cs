using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The schedule of one kind of tournament: which one runs now, which comes next, which ended
/// last. Update, called each frame, raises OnStarted with a T-started event (the event-args type
/// given, built with (offline, info)), OnFinished when the current one ends and OnSoonChanged when
/// the next announced one changes. A tournament counts as unread until Read is called.
/// </summary>
public class TournamentSchedule<T> where T : TournamentInfo
{
    private readonly Type m_StartedEventType;
    private List<T> m_Tournaments = new List<T>();
    private T m_Current;
    private T m_Soon;
    private int m_ReadID = -1;

    public event Action<ServerEventArgs> OnStarted;
    public event Action<T> OnFinished;
    public event Action<T> OnSoonChanged;

    public TournamentSchedule(Type _StartedEventType)
    {
        m_StartedEventType = _StartedEventType;
    }

    #region Properties
    public T Current
    {
        get { return m_Tournaments.FirstOrDefault(_Info => _Info.IsActive); }
    }

    public T Upcoming
    {
        get { return m_Tournaments.Where(_Info => _Info.IsUpcoming).OrderBy(_Info => _Info.StartTime).FirstOrDefault(); }
    }

    public T Soon
    {
        get
        {
            T upcoming = Upcoming;
            return upcoming != null && upcoming.IsSoon ? upcoming : null;
        }
    }

    public T Previous
    {
        get { return m_Tournaments.Where(_Info => _Info.IsPrevious).OrderByDescending(_Info => _Info.FinishTime).FirstOrDefault(); }
    }
    #endregion

    public void Initialize(T[] _Tournaments)
    {
        m_Tournaments = _Tournaments == null ? new List<T>() : _Tournaments.Where(_Info => _Info != null).ToList();
        m_Current = Current;
        m_Soon = Soon;
    }

    public void Unitialize()
    {
        m_Tournaments = new List<T>();
        m_Current = null;
        m_Soon = null;
    }

    public void Update()
    {
        T current = Current;
        if (current != m_Current)
        {
            T finished = m_Current;
            m_Current = current;
            if (finished != null && OnFinished != null)
                OnFinished(finished);
            if (current != null && OnStarted != null)
                OnStarted((ServerEventArgs)Activator.CreateInstance(m_StartedEventType, false, current));
        }
        T soon = Soon;
        if (soon != m_Soon)
        {
            m_Soon = soon;
            if (OnSoonChanged != null)
                OnSoonChanged(soon);
        }
    }

    public void Read()
    {
        T current = Current ?? Soon;
        if (current != null)
            m_ReadID = current.ID;
    }

    public int GetUnreadCount()
    {
        T current = Current ?? Soon;
        return current != null && current.ID != m_ReadID ? 1 : 0;
    }
}
