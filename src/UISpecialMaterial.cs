using UnityEngine;
using System;


/// <summary>
/// This material should be used inside other UI elements to create complicated UI elements with, for instance, masks.
/// 
/// Material and shader will be loaded from delegates.
/// </summary>
[Serializable]
public class UISpecialMaterial: UIMaterial
{
    [SerializeField]
    private Material m_Material;
    private Func<UIMaterial, Material> m_LoadMaterial;
    private Func<UIMaterial, bool, Shader> m_LoadShader;

    public UISpecialMaterial() : base(null)
    {

    }

    /// <summary>
    /// Keeps the load delegates; the serialized material field is filled lazily on first read when
    /// it is still empty.
    /// </summary>
    public UISpecialMaterial(Func<UIMaterial, Material> _LoadMaterial, Func<UIMaterial, bool, Shader> _LoadShader, UIAttribute[] _Attributes, bool _CanFallback = false) : base(_Attributes)
    {
        m_LoadMaterial = _LoadMaterial;
        m_LoadShader = _LoadShader;
        CanFallback = _CanFallback;
    }

    public override Material Material
    {
        get
        {
            // Caches the delegate's result, so the loader runs once. If it returns null, it is
            // called again on every read.
            if(m_Material == null && m_LoadMaterial != null)
            {
                m_Material = m_LoadMaterial(this);
            }
            return m_Material;
        }
    }

    /// <summary>
    /// Always false, so this material never reports itself as matching another one, not even
    /// itself.
    /// </summary>
    public override bool IsSame(UIMaterial _Material)
    {
        return false;
    }

    /// <summary>
    /// With no shader delegate this returns null rather than a default shader.
    /// </summary>
    protected override Shader LoadShader(bool _ForceBlendMode)
    {
        if(m_LoadShader != null)
        {
            return m_LoadShader(this, _ForceBlendMode);
        }
        else
        {
            return null;
        }
    }
}
