using System;
using UnityEngine;

/// <summary>
/// The material of a plain textured node: a UI shader of the given type over one texture. Two
/// simple materials with the same shader type, texture and attributes are the same, so nodes
/// drawing from one atlas share one engine material.
/// </summary>
public class UISimpleMaterial : UIMaterial
{
	private readonly UIShaderType m_ShaderType;
	private readonly Texture m_Texture;
	private Material m_Material;

	public UISimpleMaterial(UIShaderType _ShaderType, Texture _Texture, UIAttribute[] _Attributes) : base(_Attributes)
	{
		m_ShaderType = _ShaderType;
		m_Texture = _Texture;
		// An opaque material falls back to blending while its colour is see-through.
		CanFallback = _ShaderType == UIShaderType.Opaque;
	}

	public UIShaderType ShaderType
	{
		get { return m_ShaderType; }
	}

	public Texture Texture
	{
		get { return m_Texture; }
	}

	public override Material Material
	{
		get
		{
			if (m_Material == null)
			{
				m_Material = new Material(LoadShader(ForceBlendMode));
				m_Material.mainTexture = m_Texture;
			}
			return m_Material;
		}
	}

	public override bool IsSame(UIMaterial _Material)
	{
		UISimpleMaterial other = _Material as UISimpleMaterial;
		return other != null && base.IsSame(_Material) && other.m_ShaderType == m_ShaderType && other.m_Texture == m_Texture;
	}

	/// <summary>
	/// "UI/" and the shader type; under a clipping node the clip variant, which without stencil
	/// (forced blending) clips by texture.
	/// </summary>
	protected override Shader LoadShader(bool _ForceBlendMode)
	{
		UIShaderType type = _ForceBlendMode && m_ShaderType == UIShaderType.Opaque ? UIShaderType.Blend : m_ShaderType;
		string name = "UI/" + type;

		UIAttribute clipping = Attributes[UIAttributeClipping.ID];
		if (clipping != null && clipping.Root.IsNotNULL() && clipping.Root.IsEnabledAttribute(UIAttributeClipping.ID))
		{
			UseTexClip = _ForceBlendMode;
			name += UseTexClip ? "Clip_NoStencil" : "Clip";
		}

		return Shader.Find(name);
	}
}
