using System;
using UnityEngine;


/// <summary>
/// кусок атласа
/// </summary>
[Serializable]
public class UIAtlasRect
{
    /// <summary>
    /// класс приоритетов атласа
    /// </summary>
    public enum Priority
    {
        /// <summary>
        /// Numeric order matters: a higher value means the region is more in use.
        /// </summary>
        Free = 0,       // свободен
        Disabled = 10,  // отключен
        Enabled = 20,   // активен
        OnScreen = 30,  // на экране
    }

    [SerializeField] private bool m_Valid;                                  //флаг валидности

    /// <summary>
    /// These three counters set the priority; each setter re-evaluates it and may raise
    /// OnPriorityChanged.
    /// </summary>
    private int m_LinkCounter;                                              // счетчик ссылок
    private int m_EnabledCounter;                                           // счетчик активности
    private int m_OnScreenCounter;                                          // счетчик на экране

    /// <summary>
    /// Счетчик ссылок
    /// </summary>
    public int LinkCounter
    {
        get
        {
            return m_LinkCounter;
        }

        set
        {
            m_LinkCounter = value;
            UpdatePriority();
        }
    }

    /// <summary>
    /// Счетчик активности
    /// </summary>
    public int EnabledCounter
    {
        get
        {
            return m_EnabledCounter;
        }

        set
        {
            m_EnabledCounter = value;
            UpdatePriority();
        }
    }

    /// <summary>
    /// Счетчик нахождения на экране
    /// </summary>
    public int OnScreenCounter
    {
        get
        {
            return m_OnScreenCounter;
        }

        set
        {
            m_OnScreenCounter = value;
            UpdatePriority();
        }
    }

    public int AtlasRectId;                                                 // Id атласной группы
    /// <summary>
    /// Must be set before PurgeFromAtlas, which calls it directly.
    /// </summary>
    public RectanglePacker Packer;                                          // Упаковщик (+флаг инициализации)

    public UISize PixelSize;                                                // Размер атласной группы в пикселах
    public bool Loaded;                                                     // Атласная группа загружена?

    private TextureFormat m_Format = TextureFormat.RGBA32;                  // Формат атласа
    private Rect m_UVs = new Rect();                                        // UV-координаты
    private UIAtlas m_Atlas;                                                // ссылка на атлас
    
    /// <summary>
    /// Размер атласной группы в пикселах
    /// </summary>
    public Rect SizeRect
    {
        get { return new Rect(0, 0, PixelSize.width, PixelSize.height); }
    }
    
    [SerializeField]
    private float m_Scale;                                      // масштаб
    public UISuffixSet SuffixSet;                               // Набор суффиксов упаковки
    public string Name                                          // Имя атласной группы
    { get; private set; }
    public UIScaleMode ScaleMode                                // Масштабируемость
    { get; private set; }

    public event Action<UIAtlasRect> OnPriorityChanged;         // событие изменения приоритета
    public event Action<UIAtlasRect> OnValidChanged;            // событие смены валидности

    public UIAtlasRect(string _Name, UIScaleMode _ScaleMode)
    {
        Name = _Name;
        ScaleMode = _ScaleMode;
    }
    
    /// <summary>
    /// Флаг валидности
    /// </summary>
    public bool Valid
    {
        get { return m_Valid; }
        set
        {
            // если флаги ставят одинаковые - уходим
            if (value == m_Valid) return;
            // иначе заменяем и сообщаем об изменении
            m_Valid = value;
            // The event fires only on a real change, since an equal value returns early.
            if (OnValidChanged != null) OnValidChanged(this);
        }
    }

    /// <summary>
    /// удаляет группу из атласа
    /// </summary>
    public void PurgeFromAtlas()
    {
        // удаляем атласную группу
        Packer.RemoveRect(AtlasRectId);
        // ставим не валиден
        Valid = false;
    }

    // обновляем приоритет
    private void UpdatePriority()
    {
        Priority p = GetPriority();
        // Fires only when the derived priority level changes, not on every counter change.
        if (m_PrevPriority != p && OnPriorityChanged != null) OnPriorityChanged(this);
        m_PrevPriority = p;
    }

    private Priority m_PrevPriority = Priority.Free;        // Пред.значение приоритета

    /// <summary>
    /// Формат атласной группы
    /// </summary>
    public TextureFormat Format
    {
        get { return m_Format; }
        set { m_Format = value; }
    }

    /// <summary>
    /// UV-координаты
    /// </summary>
    public Rect UVs
    {
        get { return m_UVs; }
        set { m_UVs  = value;}
    }

    /// <summary>
    /// Ссылка на атлас
    /// </summary>
    public UIAtlas Atlas
    {
        get
        {
            return m_Atlas;
        }
        set
        {
            m_Atlas = value;
            
        }
    }

    /// <summary>
    /// Масштаб
    /// </summary>
    public float Scale
    {
        get { return m_Scale; }
        set { m_Scale = value; }
    }

    /// <summary>
    /// Получение приоритета атласа
    /// </summary>
    public Priority GetPriority()
    {
        bool linked         =   LinkCounter > 0;
        // Counters are nested: enabled counts only when linked, and on screen only when enabled,
        // so for example OnScreenCounter 3 with LinkCounter 0 is Free.
        bool enabled        =   linked      && EnabledCounter  > 0;
        bool onscreen       =   enabled     && OnScreenCounter > 0;

        if (onscreen) return Priority.OnScreen;     // на экране
        if (enabled) return Priority.Enabled;       // включен
        if (linked) return Priority.Disabled;       // есть ссылки (нет активности и видимости)
        return Priority.Free;                       // свободен
    }

    /// <summary>
    /// Проверка на свободность
    /// </summary>
    public bool IsFree()
    {
        return LinkCounter <= 0;
    }

    /// <summary>
    /// Получить UV-координаты со смещением
    /// </summary>
    /// <param name="_Overflow">Смещение</param>
    public UnityEngine.Rect GetUV(UnityEngine.RectOffset _Overflow)
    {
        // With no atlas the whole texture (0,0,1,1) is returned.
        if (Atlas == null)
            return new Rect(0.0f, 0.0f, 1.0f, 1.0f);
        return Atlas.FromPixelRect(GetPixelRect(_Overflow));
    }

    /// <summary>
    /// Получить прямоугольник в пикселах со смещением
    /// </summary>
    /// <param name="_Overflow">Смещение</param>
    public Rect GetPixelRect(RectOffset _Overflow)
    {
        // Without an atlas this returns a unit rect, not a pixel rect.
        if (Atlas == null)
            return new Rect(0.0f, 0.0f, 1.0f, 1.0f);

        float scale = Scale;

        Rect rect = Atlas.ToPixelRect(UVs);
        // Overflow is in unscaled pixels, multiplied by Scale; with scale 2 and left 1 the rect
        // moves by 2 pixels.
        return new Rect(
            rect.x + _Overflow.left * scale,
            rect.y + _Overflow.bottom * scale,
            rect.width - _Overflow.horizontal * scale,
            rect.height - _Overflow.vertical * scale);
    }

    /// <summary>
    /// Получить масштаб по имени
    /// </summary>
    private float GetScaleByName(string _Name)
    {
        if (String.IsNullOrEmpty(_Name)) return 1.0f;

        // A name with the retina suffix gets scale 2; anything else, including an empty name, gets
        // 1.
        if (_Name.Contains(ExtensionSuffix.ToFilenameSuffix(UISuffix.Retina, "@")))
            return 2.0f;

        return 1.0f;
    }
}
