/*
 * Draws a card face or back as an image through a material that cuts the sprite with the card_mask
 * texture. It switches to clipping shaders when a clipping attribute is enabled on its root.
 * Before each render, the current sprite's atlas texture and UV rect are passed to that material.
 * Dimming tints the card gray, highlighting does nothing, and a short ping-pong scale animation
 * can be started and stopped.
 */
using System.Collections;
using UnityEngine;

public class UIMaskedCard : UIImage, ICombinationCard
{
	private UIMaterial m_Material;

	private int m_AnimCount;

	/// <summary>
	/// True only when a clipping attribute exists, its root still exists, and that root has
	/// clipping enabled.
	/// </summary>
	private bool HasClipping
	{
		get
		{
			UIAttribute clipping = GetAttributes()[UIAttributeClipping.ID];
			return clipping != null && clipping.Root.IsNotNULL() && clipping.Root.IsEnabledAttribute(UIAttributeClipping.ID);
		}
	}

	private bool HasSprite
	{
		get
		{
			return Sprite != null && Sprite.Valid;
		}
	}

	private bool HasMaterial
	{
		get
		{
			return m_MaterialDescr != null && m_MaterialDescr.Material != null;
		}
	}

	private Texture CardMask
	{
		get
		{
			return ResourceManager.Load<Texture>("card_mask");
		}
	}

	/// <summary>
	/// With _Centered, the object is placed at the rect's center and its local rect is shifted back
	/// by half its size. A 100x140 rect gets local rect (-50,-70,100,140), so the transform origin
	/// sits at the card's center.
	/// </summary>
	public static UIMaskedCard Create(UINode _Group, string _ID, Rect _Rect, CardInfo _Card, bool _Centered = false)
	{
		UIMaskedCard uIMaskedCard = UITools.CreateObject<UIMaskedCard>(_Group, _ID);
		if (_Centered)
		{
			uIMaskedCard.Create(new Rect(_Rect.center.x, _Rect.center.y, _Rect.width, _Rect.height), _Card);
			uIMaskedCard.RectInLCS = new Rect((0f - _Rect.width) / 2f, (0f - _Rect.height) / 2f, _Rect.width, _Rect.height);
		}
		else
		{
			uIMaskedCard.Create(_Rect, _Card);
		}
		return uIMaskedCard;
	}

	private void Create(Rect _Rect, CardInfo _Card)
	{
		// A null card uses the card-back style; otherwise the style name comes from the card's
		// string form.
		Create(_Rect, UIStyleStateType.Normal, false, UIRender.GetStyle("3d_" + ((_Card != null) ? _Card.ToString() : "Card_back")), true);
	}

	public void EnableDim()
	{
		Color = Color.gray;
	}

	public void DisableDim()
	{
		Color = Color.white;
	}

	public void EnableHighlight()
	{
	}

	public void DisableHighlight()
	{
	}

	public void Remove()
	{
		Remove(-1f);
	}

	/// <summary>
	/// Scales up from 0.7 and ping-pongs every 0.3 seconds. Each completed run calls
	/// AnimateHighlightDown, which stops the animation on the seventh call.
	/// </summary>
	public void StartAnimatedScaling()
	{
		StopAnimatedScaling();
		m_AnimCount = 0;
		iTween.ScaleFrom(base.gameObject, new Hashtable
		{
			{ "scale", new Vector3(0.7f, 0.7f, 1f) },
			{ "time", 0.3f },
			{ "looptype", iTween.LoopType.pingPong },
			{ "oncomplete", "AnimateHighlightDown" }
		});
	}

	public void StopAnimatedScaling()
	{
		iTween.Stop(base.gameObject);
		// Stopping the tween can leave the scale mid-animation, so it is reset to one.
		base.gameObject.transform.localScale = Vector3.one;
	}

	private void AnimateHighlightDown()
	{
		m_AnimCount++;
		if (m_AnimCount > 6)
		{
			StopAnimatedScaling();
		}
	}

	protected override void OnWillRenderObject()
	{
		base.OnWillRenderObject();
		if (this.IsNotNULL() && HasSprite && HasMaterial)
		{
			m_MaterialDescr.Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
			m_MaterialDescr.Material.SetVector("_MainTexRect", Sprite.UVs.ToVector4());
		}
	}

	protected override UIMaterial LoadMaterial()
	{
		return new UISpecialMaterial(delegate(UIMaterial _Material)
		{
			Shader shader2 = LoadShader(_Material, _Material.ForceBlendMode);
			Material material = new Material(shader2);
			material.SetTexture("_MaskTex", CardMask);
			material.SetVector("_Offset", new Vector4(0f, 0.03f, 0f, 0f));
			material.SetFloat("_Size", 0.06f);
			return material;
		}, LoadShader, GetAttributes());
	}

	/// <summary>
	/// With clipping, _Force is stored in UseTexClip and selects the no-stencil clip shader.
	/// Without clipping, the plain masked shader is used.
	/// </summary>
	private Shader LoadShader(UIMaterial _Material, bool _Force)
	{
		if (HasClipping)
		{
			_Material.UseTexClip = _Force;
			return Shader.Find((!_Material.UseTexClip) ? "UI/MaskedCardClip" : "UI/MaskedCardClip_NoStencil");
		}
		return Shader.Find("UI/MaskedCard");
	}
}
