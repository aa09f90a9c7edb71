/*
 * Draws an image through the "UI/ProgressRGB" shader with a gradient mask texture. Progress writes
 * the shader's _Progress value, each sprite change pushes the atlas texture and UV data into the
 * material, and destruction unbinds both textures before the base teardown.
 */
using System;
using System.IO;
using UnityEngine;

public class UISplashProgress : UIImage
{
	public UISplashProgress()
	{
	}

	public static UISplashProgress Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style)
	{
		UISplashProgress splashProgress = UITools.CreateObject<UISplashProgress>(_Group, _ID);
		splashProgress.Create(_Rect, _StyleState, _IsFrame, _Style, true, false);
		return splashProgress;
	}

	/// <summary>
	/// Setter only; has no effect until a material exists.
	/// </summary>
	public float Progress
	{
		set
		{
			if (this.m_MaterialDescr != null)
			{
				this.m_MaterialDescr.Material.SetFloat("_Progress", value);
			}
		}
	}

	protected override void DoDestroy()
	{
		if (this.m_MaterialDescr != null)
		{
			// Unbinds both textures before the base teardown, so the material keeps no reference
			// to the atlas or the mask.
			this.m_MaterialDescr.Material.SetTexture("_MainTex", null);
			this.m_MaterialDescr.Material.SetTexture("_GradTex", null);
		}
		base.DoDestroy();
	}

	protected override void OnSpriteUpdate(UIAtlasRect _Sprite)
	{
		base.OnSpriteUpdate(_Sprite);
		if (base.Sprite.Valid && this.m_MaterialDescr != null)
		{
			this.m_MaterialDescr.Material.SetTexture("_MainTex", base.Sprite.Atlas.Texture);
			// _GradRect is the sprite's UV rect with its width doubled, e.g. (0.1,0.2,0.25,0.1)
			// becomes (0.1,0.2,0.5,0.1); _MainTexSize is the texel size, 1/1024 for a 1024-wide
			// atlas.
			Vector4 gradRect = new Vector4(base.Sprite.UVs.x, base.Sprite.UVs.y, base.Sprite.UVs.width * 2f, base.Sprite.UVs.height);
			this.m_MaterialDescr.Material.SetVector("_MainTexSize", new Vector2(1f / (float)base.Sprite.Atlas.Texture.width, 1f / (float)base.Sprite.Atlas.Texture.height));
			this.m_MaterialDescr.Material.SetVector("_GradRect", gradRect);
		}
	}

	protected override UIMaterial LoadMaterial()
	{
		// Each material built here gets the mask bound as _GradTex and _ProgressCoefficient set to
		// 15; LoadShader ignores its arguments.
		return new UISpecialMaterial((UIMaterial _Material) =>
		{
			Material material = new Material(this.LoadShader(_Material, _Material.ForceBlendMode));
			Texture mask = ResourceManager.Load("Masks/garbetia_splash_progress_mask") as Texture;
			material.SetTexture("_GradTex", mask);
			material.SetFloat("_ProgressCoefficient", 15f);
			return material;
		}, new Func<UIMaterial, bool, Shader>(this.LoadShader), this.GetAttributes(), false);
	}

	private Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode)
	{
		return Shader.Find("UI/ProgressRGB");
	}
}
