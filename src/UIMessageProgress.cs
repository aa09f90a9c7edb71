/*
 * Draws an image through the UI/Progress shader so that a fill amount and a tint can be set on its
 * material. The material is built on load with the sprite's atlas texture and is bound again
 * whenever the sprite changes. The setters do nothing until a material exists.
 */
using System;
using UnityEngine;

public class UIMessageProgress : UIImage
{
	public static UIMessageProgress Create( UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style )
	{
		UIMessageProgress imgObj = UITools.CreateObject<UIMessageProgress>( _Group, _ID );
		imgObj.Create( _Rect, _StyleState, _IsFrame, _Style, true, false );
		return imgObj;
	}

	public float Progress
	{
		set
		{
			if ( m_MaterialDescr != null )
			{
				// Clamped to 0..1, e.g. 1.3 becomes 1.
				m_MaterialDescr.Material.SetFloat( "_Progress", Mathf.Clamp01( value ) );
			}
		}
	}

	public Color Color
	{
		set
		{
			if ( m_MaterialDescr != null )
			{
				m_MaterialDescr.Material.SetColor( "_Color", value );
			}
		}
	}

	protected override void OnSpriteUpdate( UIAtlasRect _Sprite )
	{
		base.OnSpriteUpdate( _Sprite );

		if ( Sprite.Valid && m_MaterialDescr != null )
		{
			SetupMainTex( m_MaterialDescr.Material );
		}
	}

	protected override UIMaterial LoadMaterial()
	{
		return new UISpecialMaterial( _Material =>
		{
			Material material = new Material( LoadShader( _Material, _Material.ForceBlendMode ) );
			SetupMainTex( material );
			return material;
		}, LoadShader, GetAttributes(), false );
	}

	/// <summary>
	/// Ignores both arguments and always looks up the same shader.
	/// </summary>
	private Shader LoadShader( UIMaterial _Material, bool _ForceBlendMode )
	{
		return Shader.Find( "UI/Progress" );
	}

	private void SetupMainTex( Material _Material )
	{
		if ( Sprite != null && Sprite.Valid )
		{
			_Material.SetTexture( "_MainTex", Sprite.Atlas.Texture );
			// Passes the texel size, e.g. a 1024 by 512 atlas gives (1/1024, 1/512).
			_Material.SetVector( "_MainTexSize", new Vector2( 1.0f / Sprite.Atlas.Texture.width, 1.0f / Sprite.Atlas.Texture.height ) );
		}
	}
}
