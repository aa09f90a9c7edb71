using UnityEngine;

/// <summary>
/// An image drawn through a mask texture (a Resources path), in the masked-image shader: the mask
/// cuts the image, a frame, a gradient between two colours behind it and a shadow are drawn in
/// the given colours, the shadow moved by an offset and grown by a size. The image's part of its
/// atlas is handed to the shader each frame, cropped to the node's aspect when asked and moved in
/// by half a texel when asked.
/// </summary>
public class UIImageMasked : UIImage
{
	#region Fields
	private string m_MaskName;
	private Rect m_MaskRect;
	private Color m_FrameColor;
	private Color m_StartColor;
	private Color m_EndColor;
	private Color m_ShadowColor;
	private Vector2 m_Offset;
	private float m_Size;
	private bool m_ApplyTexelOffset;
	private bool m_KeepAspectRatio;
	private bool m_AlwaysDrawInFullSize;
	#endregion

	#region Properties
	public string MaskName
	{
		get { return m_MaskName; }
	}

	/// <summary>
	/// The mask's rect as parts of the node's rect (x, y, width, height), for the shader.
	/// </summary>
	public Vector4 MaskArea
	{
		get
		{
			Rect area = RectInLCS;
			if (m_AlwaysDrawInFullSize || area.width <= 0f || area.height <= 0f)
			{
				return new Vector4(0f, 0f, 1f, 1f);
			}
			return new Vector4((m_MaskRect.x - area.x) / area.width, (m_MaskRect.y - area.y) / area.height, m_MaskRect.width / area.width, m_MaskRect.height / area.height);
		}
	}
	#endregion

	#region Static methods
	public static UIImageMasked Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, string _MaskName, Rect _MaskRect, Color _FrameColor, Color _ImageColor, Color _StartColor, Color _EndColor, Color _ShadowColor, Vector2 _Offset, float _Size, bool _ApplyTexelOffset = false, bool _KeepAspectRatio = false, bool _AlwaysDrawInFullSize = false)
	{
		var image = UITools.CreateObject<UIImageMasked>(_Group, _ID);
		image.m_MaskName = _MaskName;
		image.m_MaskRect = _MaskRect;
		image.m_FrameColor = _FrameColor;
		image.m_StartColor = _StartColor;
		image.m_EndColor = _EndColor;
		image.m_ShadowColor = _ShadowColor;
		image.m_Offset = _Offset;
		image.m_Size = _Size;
		image.m_ApplyTexelOffset = _ApplyTexelOffset;
		image.m_KeepAspectRatio = _KeepAspectRatio;
		image.m_AlwaysDrawInFullSize = _AlwaysDrawInFullSize;
		// The settings are stored first: Create loads the material, which reads them.
		image.Create(_Rect, UIStyleStateType.Normal, false, _Style, true, false);
		image.Color = _ImageColor;
		return image;
	}

	/// <summary>
	/// The part of a sprite's UV rect the shader samples: centre-cropped to a target aspect when
	/// asked, then moved in by half a texel of a texture of the given size when asked.
	/// </summary>
	public static Rect SampleRect(Rect _UVs, Vector2 _SpritePixels, Vector2 _TexturePixels, float _TargetAspect, bool _KeepAspectRatio, bool _ApplyTexelOffset)
	{
		Rect result = _UVs;
		if (_KeepAspectRatio && _TargetAspect > 0f && _SpritePixels.x > 0f && _SpritePixels.y > 0f)
		{
			float aspect = _SpritePixels.x / _SpritePixels.y;
			if (aspect > _TargetAspect)
			{
				float width = result.width * _TargetAspect / aspect;
				result.x += 0.5f * (result.width - width);
				result.width = width;
			}
			else if (aspect < _TargetAspect)
			{
				float height = result.height * aspect / _TargetAspect;
				result.y += 0.5f * (result.height - height);
				result.height = height;
			}
		}

		if (_ApplyTexelOffset && _TexturePixels.x > 0f && _TexturePixels.y > 0f)
		{
			float dx = 0.5f / _TexturePixels.x;
			float dy = 0.5f / _TexturePixels.y;
			result = new Rect(result.x + dx, result.y + dy, Mathf.Max(0f, result.width - 2f * dx), Mathf.Max(0f, result.height - 2f * dy));
		}
		return result;
	}
	#endregion

	#region Protected methods
	protected override void OnWillRenderObject()
	{
		base.OnWillRenderObject();

		UIAtlasRect sprite = Sprite;
		if (this.IsNULL() || sprite == null || sprite.Atlas == null || m_MaterialDescr == null || m_MaterialDescr.Material == null)
		{
			return;
		}

		Texture texture = sprite.Atlas.Texture;
		Vector2 texturePixels = texture != null ? new Vector2(texture.width, texture.height) : Vector2.zero;
		Rect area = RectInLCS;
		float aspect = area.height > 0f ? area.width / area.height : 0f;
		Rect uvs = SampleRect(sprite.UVs, new Vector2(sprite.PixelSize.width, sprite.PixelSize.height), texturePixels, aspect, m_KeepAspectRatio, m_ApplyTexelOffset);

		Material material = m_MaterialDescr.Material;
		material.SetTexture("_MainTex", texture);
		material.SetVector("_MainTexRect", uvs.ToVector4());
		material.SetVector("_MaskRect", MaskArea);
	}

	protected override UIMaterial LoadMaterial()
	{
		return new UISpecialMaterial(delegate(UIMaterial _Material)
		{
			Material material = new Material(LoadShader(_Material, _Material.ForceBlendMode));
			material.SetTexture("_MaskTex", ResourceManager.Load<Texture>(m_MaskName));
			material.SetColor("_FrameColor", m_FrameColor);
			material.SetColor("_StartColor", m_StartColor);
			material.SetColor("_EndColor", m_EndColor);
			material.SetColor("_ShadowColor", m_ShadowColor);
			material.SetVector("_Offset", new Vector4(m_Offset.x, m_Offset.y, 0f, 0f));
			material.SetFloat("_Size", m_Size);
			return material;
		}, LoadShader, GetAttributes());
	}
	#endregion

	#region Private methods
	private Shader LoadShader(UIMaterial _Material, bool _Force)
	{
		UIAttribute clipping = GetAttributes()[UIAttributeClipping.ID];
		if (clipping != null && clipping.Root.IsNotNULL() && clipping.Root.IsEnabledAttribute(UIAttributeClipping.ID))
		{
			_Material.UseTexClip = _Force;
			return Shader.Find(_Material.UseTexClip ? "UI/ImageMaskedClip_NoStencil" : "UI/ImageMaskedClip");
		}
		return Shader.Find("UI/ImageMasked");
	}
	#endregion
}
