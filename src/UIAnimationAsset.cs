using System.Collections.Generic;
using System;
using UnityEngine;

// The animation clip class
[Serializable]
public class UIAnimationClip
{
   [SerializeField]   private string        m_Name;     // имя анимации
   /// <summary>
   /// Clip length in seconds; sampling stops or loops once elapsed time passes this value minus the
   /// finish offset.
   /// </summary>
   [SerializeField]   private float         m_Lenght;   // длина анимации
   [SerializeField]   private bool          m_Looping;  // зацикливание
   [SerializeField]   private AnimationCurveInfo[]  m_Curves;   // кривые информации
   [SerializeField]   private AnimationEventInfo[]  m_Events;   // информация по событиям      

   /// <summary>
   /// Curves grouped by object path, built on first read and never rebuilt, so later edits to
   /// m_Curves are not seen.
   /// </summary>
   private Dictionary<string, List<AnimationCurveInfo>> m_CurvesCache;    // кэш кривых
   private Dictionary<string, List<AnimationEventInfo>> m_EventsCache;    // кэш событий

    /// <summary>
    /// Конструктор анимационного клипа
    /// </summary>
    /// <param name="_Curves">Кривые информации</param>
    /// <param name="_Lenght">Длина анимации</param>
    /// <param name="_Events">Информация по событиям</param>
    /// <param name="_Looping">Зацикленная анимация</param>
    public UIAnimationClip(AnimationCurveInfo[] _Curves, float _Lenght, AnimationEventInfo[] _Events = null, bool _Looping = false)
    {
        m_Curves    = _Curves;
        m_Lenght    = _Lenght;
        m_Events    = _Events;
        m_Looping   = _Looping;
    }

    /// <summary>
    /// Имя
    /// </summary>
    public string Name
    {
        get { return m_Name;    }
        set { m_Name = value;    }
    }

    /// <summary>
    /// Длина
    /// </summary>
    public float Lenght
    {
        get { return m_Lenght; }
    }

    /// <summary>
    /// Зацикленность
    /// </summary>
    public bool Looping
    {
        get { return m_Looping;}
    }

    /// <summary>
    /// Кривые
    /// </summary>
    public Dictionary<string, List<AnimationCurveInfo>> Curves
    {
        get
        {
            // Stays null when the clip has no curves array, so callers must handle a null
            // dictionary.
            if (m_CurvesCache == null && m_Curves != null)
            {   // Строим кэш
                BuildCurvesCache();
            }
            return m_CurvesCache; 
        }
    }

    /// <summary>
    /// События
    /// </summary>
    public Dictionary<string, List<AnimationEventInfo>> Events
    {
        get
        {
            if (m_EventsCache == null && m_Events != null)
            {   // Строим кэш
                BuildEventsCache();
            }
            return m_EventsCache;
        }
    }

    /// <summary>
    /// Построить кэш кривых
    /// </summary>
    private void BuildCurvesCache()
    {
        m_CurvesCache = new Dictionary<string, List<AnimationCurveInfo>>();
        for (int i = 0; i < m_Curves.Length; i++)
        {
            // Several curves and events can share one path; each path keeps a list in original
            // array order.
            if (!m_CurvesCache.ContainsKey(m_Curves[i].Path)) m_CurvesCache.Add(m_Curves[i].Path, new List<AnimationCurveInfo>());

            m_CurvesCache[m_Curves[i].Path].Add(m_Curves[i]);
        }
    }

    /// <summary>
    /// Построить кэш событий
    /// </summary>
    private void BuildEventsCache()
    {
        m_EventsCache = new Dictionary<string, List<AnimationEventInfo>>();
        for (int i = 0; i < m_Events.Length; i++)
        {
            if (!m_EventsCache.ContainsKey(m_Events[i].Path)) m_EventsCache.Add(m_Events[i].Path, new List<AnimationEventInfo>());

            // UIAnimator later sorts these lists in place by time, so the cached list order
            // changes after the first binding build.
            m_EventsCache[m_Events[i].Path].Add(m_Events[i]);
        }
    }

}


/// <summary>
/// Класс ассетов с анимациями UI
/// </summary>
[Serializable]
public class UIAnimations : ScriptableObject
{
    /// <summary>
    /// Clips are serialized together with the asset; each clip's Name is how a clip is identified.
    /// </summary>
    [SerializeField] private UIAnimationClip[] m_Clips; //массив анимационных клипов

    public UIAnimations() { }

    /// <summary>
    /// Анимационные клипы
    /// </summary>
    public UIAnimationClip[] Clips
    {
        get { return m_Clips; }
        set
        {
            m_Clips = value;
        }
    }
}
