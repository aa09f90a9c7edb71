using System;
using UnityEngine;

/// <summary>
/// единичный атлас
/// </summary>
[Serializable]
public class UIAtlas
{
    [SerializeField] Texture m_Texture;     //текстура атласа

    public UIAtlas() { }


    /// <summary>
    /// Текстура атласа
    /// </summary>
    public Texture Texture
    {
        get { return m_Texture; }
        set
        {
            m_Texture = value;
        }
    }

    /// <summary>
    /// ширина атласа
    /// </summary>
    public float width
    {
        // Width and height need a texture; a null texture throws here.
        get { return m_Texture.width; }
    }

    /// <summary>
    /// высота атласа
    /// </summary>
    public float height
    {
        get { return m_Texture.height; }
    }

    /// <summary>
    /// Возвращает Rect с координатами в пикселах для Rect с координатами атласа
    /// </summary>
    public Rect ToPixelRect(Rect _Rect)
    {
        // Atlas coordinates are 0 to 1 fractions; for a 1024-wide atlas, x 0.25 becomes 256
        // pixels.
        return new Rect(_Rect.x * width, _Rect.y * height, _Rect.width * width, _Rect.height * height);
    }

    /// <summary>
    /// Возвращает Rect с координатами атласа для Rect с координатами в пикселах
    /// </summary>
    public Rect FromPixelRect(Rect _Rect)
    {
        // Inverse of ToPixelRect; a zero-size texture yields infinite or NaN values.
        return new Rect(_Rect.x / width, _Rect.y / height, _Rect.width / width, _Rect.height / height);
    }
}
