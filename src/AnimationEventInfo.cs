using UnityEngine;
using System;

/// <summary>
/// Информация по событию анимации
/// </summary>
[Serializable]
public class AnimationEventInfo
{
    [SerializeField]                 private string                         m_Path;              // Путь к объекту
    [SerializeField]                 private float                          m_Time;              // Время вызова
    [SerializeField]                 private string                         m_Method;            // Название метода
    /// <summary>
    /// Selects which of the three serialized fields below becomes Parameter; only one of them is
    /// meaningful per event.
    /// </summary>
    [SerializeField]                 private AnimationEventInfoParameterType m_ParameterType;    // type of the parametr
    [SerializeField]                 private string                         m_StringParameter;   // string parameter
    [SerializeField]                 private int                            m_IntParameter;      // int parameter
    [SerializeField]                 private float                          m_FloatParameter;    // float parameter
    /// <summary>
    /// Runtime value, not serialized; set directly by the constructor or filled lazily from the
    /// typed fields.
    /// </summary>
    [NonSerialized] private object m_Parameter;  // Параметр

    /// <summary>
    /// Конструктор по информации события
    /// </summary>
    /// <param name="_Time">Время вызова</param>
    /// <param name="_Path">Путь к объекту</param>
    /// <param name="_Method">Метод</param>
    /// <param name="_Parameter">Параметр</param>
    public AnimationEventInfo(float _Time, string _Path, string _Method, object _Parameter = null)
    {
        m_Time      = _Time;
        m_Path      = _Path;
        m_Method    = _Method;
        m_Parameter = _Parameter;
    }

    /// <summary>
    /// Путь к объекту
    /// </summary>
    public string Path
    {
        get { return m_Path; }
    }

    /// <summary>
    /// Время
    /// </summary>
    public float Time
    {
        get { return m_Time; }
    }

    /// <summary>
    /// Метод
    /// </summary>
    public string Method
    {
        get { return m_Method; }
    }

    /// <summary>
    /// Параметр
    /// </summary>
    public object Parameter
    {
        // A null parameter is rebuilt on every read, and an unknown parameter type keeps returning
        // null.
        get
        {
            // if we dont have deserialzed parameter we create it from the parameter type and serialized parameters
            if (m_Parameter == null)
            {
                switch (m_ParameterType)
                {
                    case AnimationEventInfoParameterType.String:
                        // Int and float values are boxed here; callers must unbox to the exact
                        // type.
                        m_Parameter = m_StringParameter;
                        break;
                    case AnimationEventInfoParameterType.Int:
                        m_Parameter = m_IntParameter;
                        break;
                    case AnimationEventInfoParameterType.Float:
                        m_Parameter = m_FloatParameter;
                        break;
                }
            }
            return m_Parameter;
        }
    }
}
