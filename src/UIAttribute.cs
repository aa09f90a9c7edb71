using UnityEngine;
using System;


/// <summary>
/// атрибуты для UI
/// </summary>
public abstract class UIAttribute
{
    private UINode m_Root;  // ссылка на рута для атрибута
    private int m_References;   //список ссылок

    [AttributeUsage(AttributeTargets.Class)]
    public class Register : Attribute { }

    /// <summary>
    /// Статический конструктор
    /// </summary>
    static UIAttribute()
    {
        // Fills the type table before any Create or Quantity call.
        UIAttributePrebuild.Init();
    }

    /// <summary>
    /// Конструктор по умолчанию
    /// </summary>
    /// <param name="_Root">Корневой нод</param>
    public UIAttribute(UINode _Root)
    {
        m_Root = _Root;
    }

    // Статические методы
    /// <summary>
    /// Создание атрибута по ID его типа
    /// </summary>
    /// <param name="_TypeID">ID типа</param>
    /// <param name="_Root">Ссылка на рута</param>
    public static UIAttribute Create(int _TypeID, UINode _Root)
    {
        Type _Type = null;
        UIAttributePrebuild.CachedTypes.TryGetValue(_TypeID, out _Type);

        if (_Type == null)
        {
            // An unknown type id is logged and null is returned.
            Print.LogError("Cant find attribute type: " + _TypeID );
            return null;
        }

        // Types must have a public constructor taking one UINode, otherwise this throws. The root
        // goes in an array: alone, its implicit bool conversion would pick the nonPublic overload.
        return Activator.CreateInstance(_Type, new object[] { _Root }) as UIAttribute;
    }

    /// <summary>
    /// Создать массив атрибутов по умолчанию
    /// </summary>
    public static UIAttribute[] CreateDefault()
    {
        // A slot array indexed by type id, with every entry null at first.
        return new UIAttribute[Quantity];
    }

    /// <summary>
    /// Количество зарегистрированнных атрибутов
    /// </summary>
    public static int Quantity { get { return UIAttributePrebuild.Quantity; } }

    /// <summary>
    /// ID типа атрибута
    /// </summary>
    public abstract int TypeID { get; }

    /// <summary>
    /// Количество ссылок
    /// </summary>
    public virtual int References { get { return m_References; } set { m_References = value; } }

    /// <summary>
    /// Родительский нода
    /// </summary>
    public UINode Root { get { return m_Root; } }

    /// <summary>
    /// Читает включен ли нод с проверками на корневой нод
    /// </summary>
    public bool Enabled
    {
        // False when the root is missing.
        get { return Root.IsNotNULL() && Root.IsEnabledAttribute(TypeID); }
    }

    /// <summary>
    /// Подготовка атрибута
    /// </summary>
    /// <param name="_Material">Материал</param>
    public virtual void Prepare(UIMaterial _Material)
    {

    }

    /// <summary>
    /// Применить атрибут
    /// </summary>
    /// <param name="_Material">Материал</param>
    public abstract void Apply(UIMaterial _Material);

    /// <summary>
    /// Сравние прототипа текущему атрибуту
    /// </summary>
    /// <param name="_Attribute">атрибут для сравнения</param>
    protected bool IsChildFor(UIAttribute _Attribute)
    {
        // обращаемся к родительскому ноду, т.к. считается что атрибут будет привязан к дочке
        if (Root.IsNotNULL() && Root.Parent.IsNotNULL())
            return Root.Parent.GetAttribute(_Attribute.TypeID) == _Attribute;

        return false;
    }

}
