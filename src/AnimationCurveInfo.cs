// Информация по анимационной кривой
using UnityEngine;

[System.Serializable]
public class AnimationCurveInfo
{
   /// <summary>
   /// Slash-separated path of child names from the animator node, with an empty string meaning the
   /// animator itself; UIAnimator matches bindings by this path.
   /// </summary>
   [SerializeField]  private string            m_Path;         // путь к объекту
   [SerializeField]  private string            m_Type;         // тип свойства, над которым ведется анимация
   [SerializeField]  private string            m_PropertyName; // имя свойства
   /// <summary>
   /// Keyframes sampled by clip time in seconds.
   /// </summary>
   [SerializeField]  private AnimationCurve    m_Curve;        // AnimationCurve ключевых значений свойства
    /// <summary>
    /// Путь к объекту
    /// </summary>
    public string Path
    {
        get  { return m_Path;  }
    }

    /// <summary>
    /// Тип свойства, над которым ведется анимация
    /// </summary>
    public string Type
    {
        get { return m_Type; }
    }
    
    /// <summary>
    /// Имя свойства
    /// </summary>
    public string PropertyName
    {
        get { return m_PropertyName; }
    }

    /// <summary>
    /// AnimationCurve ключевых значений свойства
    /// </summary>
    public AnimationCurve Curve
    {
        get { return m_Curve;}
    }

    /// <summary>
    /// Конструктор кривой информации
    /// </summary>
    /// <param name="_Path">Путь к объекту</param>
    /// <param name="_Type">Тип свойства, над которым ведется анимация</param>
    /// <param name="_PropertyName">Имя свойства</param>
    /// <param name="_Curve">AnimationCurve ключевых значений свойства</param>
    public AnimationCurveInfo(string _Path, string _Type, string _PropertyName, AnimationCurve _Curve)
    {
        m_Path = _Path;
        m_Type = _Type;
        m_PropertyName = _PropertyName;
        m_Curve = _Curve;
    }

}
