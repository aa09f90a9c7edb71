/*
 * Turns a string into a text mesh. Create and the Text, RenderedText and TextStyle setters parse
 * the string into a UIString, and those setters and State call UpdateText; UpdateText runs Layout,
 * which fills the glyph and emoji quad lists, m_Lines and m_Bounding, then BuildMesh, which turns
 * those lists into mesh configs and materials. m_Configs and m_Colors are kept between rebuilds,
 * so UpdateColor can recolour the existing mesh without a new layout. Resizing the node, a new
 * attribute and a repacked emoji atlas also lead back into UpdateText or UpdateMaterials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text node. The text is parsed into a UIString (rich-text colours, emoji, joined marks),
/// split into lines by the style's wrapping and line-break rules, fitted and shortened as the
/// style asks, reordered for right-to-left runs, aligned in the node's rect less the padding, and
/// built into one mesh: glyph quads from the font texture, emoji quads from the emoji atlas.
/// </summary>
[UIPool.PoolType]
public class UIText : UINode, IText
{
	#region Constants

	/// <summary>
	/// These indexes line up with the material order UpdateMaterials sets: font material first,
	/// emoji material second.
	/// </summary>
	private const int FONT_MESH = 0;
	private const int EMOJI_MESH = 1;

	#endregion

	#region Members

	/// <summary>
	/// The raw string as given; m_RenderedText is its parsed form and the one that is laid out.
	/// </summary>
	[SerializeField]
	private string m_Text;
	private UIString m_RenderedText;
	private UIStyleStateType m_State = UIStyleStateType.Normal;
	private bool m_AutoFit;
	/// <summary>
	/// Passed to every Parse call; only the first Create overload sets it.
	/// </summary>
	private int? m_MaxLength;

	protected UIStyle m_Style;
	protected bool m_DisablePP;

	/// <summary>
	/// The style the last layout drew with: m_Style, or its fitted copy.
	/// </summary>
	private UIStyle m_RenderStyle;
	/// <summary>
	/// Starts as an empty array rather than null, so Lines never returns null.
	/// </summary>
	private UIString[] m_Lines = new UIString[0];
	private Rect m_Bounding;
	/// <summary>
	/// Glyph quads and emoji quads; Layout clears and refills both, and BuildMesh reads them.
	/// m_Sprites is also handed out live by GetSprites.
	/// </summary>
	private readonly List<UIQuad> m_Sprites = new List<UIQuad>();
	private readonly List<UIQuad> m_EmojiSprites = new List<UIQuad>();

	private MeshFilter m_MeshFilter;
	private MeshRenderer m_MeshRenderer;
	/// <summary>
	/// Colour buffer passed by ref to UIMesh.Generate and UIMesh.UpdateColor.
	/// </summary>
	private Color[] m_Colors;
	private List<UIMesh.Config> m_Configs;
	private UIMaterial m_FontMaterial;
	private UIMaterial m_EmojiMaterial;
	/// <summary>
	/// Guards against re-entry: the auto-fit branch sets RectInLCS, which goes through UpdateSizes
	/// back into UpdateText.
	/// </summary>
	private bool m_Updating;

	#endregion

	#region Create

	public static UIText Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, bool _AutoFit = false, int? _MaxLength = null)
	{
		UIText text = UITools.CreateObject<UIText>(_Group, _ID);
		// Set before Create, because Create parses the text and Parse reads m_MaxLength.
		text.m_MaxLength = _MaxLength;
		text.Create(_Rect, _Text, UIStyleStateType.Normal, _Style, _AutoFit);
		return text;
	}

	public static UIText Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyleStateType _State, UIStyle _Style, bool _AutoFit = false)
	{
		UIText text = UITools.CreateObject<UIText>(_Group, _ID);
		text.Create(_Rect, _Text, _State, _Style, _AutoFit);
		return text;
	}

	[FactoryMethod]
	public static UINode Deserialize(UITreeLoader _Loader, UINode _Parent, Dictionary<string, object> _Json)
	{
		// A style described in the JSON wins; otherwise the style is looked up by its StyleName.
		UIStyle style = _Json.GetStyleFromJson(_Loader.BaseUrl) ?? UIRender.GetStyle(_Json.GetJson<string>("StyleName", null));
		return Create(_Parent, _Json.GetJson<string>("Name", null), _Json.GetJsonRect("Rect", default(Rect)), _Json.GetTextOrLocale("LocalizationKey", "Text"), style, _Json.GetJson<bool>("AutoFit", false));
	}

	/// <summary>
	/// With _AutoFit the node's size follows the text's size (padding included).
	/// </summary>
	protected void Create(Rect _Rect, string _Text, UIStyleStateType _State, UIStyle _Style, bool _AutoFit)
	{
		base.Create(_Rect);

		m_State = _State;
		m_Style = _Style ?? UIStyle.none;
		m_AutoFit = _AutoFit;
		m_Text = _Text ?? string.Empty;
		// Parsed only after m_Style is set, since Parse reads the style's rich-text flag.
		m_RenderedText = Parse(m_Text);

		UpdateText();
	}

	/// <summary>
	/// The rect the text of a style takes inside a rect: padding removed, lines wrapped, aligned.
	/// </summary>
	public static Rect ComputeBounding(Rect _Rect, string _Text, UIStyle _Style)
	{
		UIString text = new UIString(_Text, null, true, _Style.RichText).CombineSymbols();
		Rect area = _Style.RemovePaddingFromRect(_Rect, UIStyleStateType.Normal);
		// The unpadded rect is passed on because the other overload removes the padding itself.
		return ComputeBounding(_Rect, _Style.SplitText(text, area.width), _Style);
	}

	public static Rect ComputeBounding(Rect _Rect, UIString[] _Lines, UIStyle _Style)
	{
		Rect area = _Style.RemovePaddingFromRect(_Rect, UIStyleStateType.Normal);
		Vector2 size = _Style.CalcSize(_Lines);
		return new Rect(UITools.GetHorzOffset(area, size.x, _Style.Alignment), UITools.GetVertOffset(area, size.y, _Style.Alignment), size.x, size.y);
	}

	#endregion

	#region Properties

	public virtual string Text
	{
		get { return m_Text; }
		set
		{
			value = value ?? string.Empty;
			// The value has already been turned from null into empty, so clearing a text that is
			// already empty does nothing.
			if (value == m_Text)
			{
				return;
			}

			m_Text = value;
			m_RenderedText = Parse(m_Text);
			UpdateText();
		}
	}

	/// <summary>
	/// The parsed text; setting it lays out the given symbols as they are.
	/// </summary>
	public UIString RenderedText
	{
		get { return m_RenderedText; }
		set
		{
			m_RenderedText = value ?? new UIString();
			// m_Text is rebuilt from the symbols, so Text and RenderedText stay in step.
			m_Text = m_RenderedText.ToString();
			UpdateText();
		}
	}

	public UIStyle TextStyle
	{
		get { return m_Style; }
		set
		{
			if (value == m_Style)
			{
				return;
			}

			m_Style = value ?? UIStyle.none;
			// The text is parsed again because the new style may turn rich text on or off.
			m_RenderedText = Parse(m_Text);
			UpdateText();
		}
	}

	public UIStyleStateType State
	{
		get { return m_State; }
		set
		{
			if (value == m_State)
			{
				return;
			}

			m_State = value;
			UpdateText();
		}
	}

	/// <summary>
	/// The rect, in node space, that the laid-out lines take.
	/// </summary>
	public Rect Bounding
	{
		get { return m_Bounding; }
	}

	/// <summary>
	/// The lines of the last layout, in display order.
	/// </summary>
	public UIString[] Lines
	{
		get { return m_Lines; }
	}

	/// <summary>
	/// The area the lines are laid out in: the node rect less the style's padding.
	/// </summary>
	protected virtual Rect MaxRect
	{
		get
		{
			return m_Style.RemovePaddingFromRect(RectInLCS, m_State);
		}
	}

	protected virtual TextAnchor TextAlignment
	{
		// While a fitted copy is in use, its alignment is the one used for layout.
		get { return m_RenderStyle != null ? m_RenderStyle.Alignment : m_Style.Alignment; }
	}

	#endregion

	#region IText

	public List<UIQuad> GetSprites()
	{
		return m_Sprites;
	}

	#endregion

	#region Layout

	public void DisablePixelPerfect()
	{
		if (m_DisablePP)
		{
			return;
		}

		// Quads built from now on get Vector2.right instead of Vector2.zero as their second
		// argument.
		m_DisablePP = true;
		UpdateText();
	}

	/// <summary>
	/// Lays the text out again and rebuilds the mesh.
	/// </summary>
	protected void UpdateText()
	{
		if (m_Updating || m_Style == null)
		{
			return;
		}

		m_Updating = true;
		try
		{
			Layout();
			BuildMesh();

			if (m_AutoFit)
			{
				// Size comes from the style the layout actually used; with no layout it is zero.
				Vector2 size = m_RenderStyle != null ? m_RenderStyle.CalcScreenSize(m_Lines) : Vector2.zero;
				Rect rect = RectInLCS;
				if (!Mathf.Approximately(rect.width, size.x) || !Mathf.Approximately(rect.height, size.y))
				{
					RectInLCS = new Rect(rect.x, rect.y, size.x, size.y);
					// Layout runs a second time because wrapping and alignment depend on the width
					// that was just changed.
					Layout();
					BuildMesh();
				}
			}
		}
		finally
		{
			m_Updating = false;
		}
	}

	private UIString Parse(string _Text)
	{
		bool richText = m_Style != null && m_Style.RichText;
		return new UIString(_Text, m_MaxLength, true, richText).CombineSymbols();
	}

	private void Layout()
	{
		m_Sprites.Clear();
		m_EmojiSprites.Clear();
		// State is reset first, so an early return below leaves no lines, no quads and an empty
		// bounding at the area's corner.
		m_Lines = new UIString[0];
		m_Bounding = new Rect(MaxRect.x, MaxRect.y, 0f, 0f);
		m_RenderStyle = m_Style;

		if (m_Style.Font == null || m_RenderedText == null || m_RenderedText.Length == 0)
		{
			return;
		}

		Rect area = MaxRect;
		UIStyle style = m_Style;
		// Fitting needs a width; a zero or negative height means no height limit.
		if (style.FitText && area.width > 0f)
		{
			style = style.GetFitStyle(m_RenderedText, area.width, area.height > 0f ? area.height : float.PositiveInfinity);
		}
		m_RenderStyle = style;

		// The order matters: wrap to the width, then shorten to the area, then reorder
		// right-to-left runs on the final lines.
		UIString[] lines = style.SplitText(m_RenderedText, area.width);
		lines = style.ShortenText(lines, new UISize(area.width, area.height));
		lines = ReorderRightToLeft(lines);
		m_Lines = lines;

		float lineHeight = style.CalcLineHeight();
		FontMetrics metrics = style.FontMetrics;
		// With no font metrics the shift is zero.
		float lineShift = metrics != null ? metrics.GetLineShift(style.FontSizePP) / UICamera.pixelSize - lineHeight * 0.25f : 0f;
		TextAnchor alignment = TextAlignment;

		Vector2 size = style.CalcSize(lines);
		float top = UITools.GetVertOffset(area, size.y, alignment);
		m_Bounding = new Rect(UITools.GetHorzOffset(area, size.x, alignment), top, size.x, size.y);

		Color fontColor = style.FontColor;
		int position = 0;
		for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
		{
			UIString line = lines[lineIndex];
			float left = UITools.GetHorzOffset(area, style.CalcWidth(line), alignment);
			Vector2 offset = new Vector2(left, top + lineHeight * (lineIndex + 0.5f));
			float pen = 0f;

			foreach (CharHunk hunk in line)
			{
				Color colorMask = hunk.FontData != null ? hunk.FontData.FontColor : fontColor;
				if (hunk.IsEmoji)
				{
					pen += BuildEmoji(hunk, offset, new Vector2(pen, lineHeight), colorMask, style);
				}
				else
				{
					foreach (char character in hunk.Hunk)
					{
						int count = m_Sprites.Count;
						// The char-level quad builder is virtual, so subclasses can place
						// characters differently.
						pen += BuildSpriteForChar(m_Sprites, character, offset, new Vector2(pen, lineHeight), lineShift, lineIndex, hunk.IsGlyph, colorMask).x;
						for (int i = count; i < m_Sprites.Count; i++)
						{
							// Every quad made for a character is tagged with the index of its
							// hunk.
							m_Sprites[i].MetaData = position.ToString();
						}
					}
				}
				// The counter counts hunks, emoji included, and does not restart per line, so tags
				// match hunk positions in the whole text.
				position++;
			}
		}
	}

	/// <summary>
	/// Lines holding right-to-left letters are put in display order; the first strong letter sets
	/// the paragraph direction.
	/// </summary>
	private static UIString[] ReorderRightToLeft(UIString[] _Lines)
	{
		bool hasRtl = false;
		bool? documentIsLtr = null;
		foreach (UIString line in _Lines)
		{
			foreach (CharHunk hunk in line)
			{
				CharHunkDirection direction = hunk.Direction;
				if (direction == CharHunkDirection.RightToLeft)
				{
					hasRtl = true;
				}
				// Only the first hunk with a strong direction sets the paragraph direction.
				if (documentIsLtr == null && (direction == CharHunkDirection.RightToLeft || direction == CharHunkDirection.LeftToRight))
				{
					documentIsLtr = direction == CharHunkDirection.LeftToRight;
				}
			}
		}

		if (!hasRtl)
		{
			// Lines with no right-to-left hunk are returned as they are.
			return _Lines;
		}

		RtlTextReverter reverter = new RtlTextReverter();
		reverter.Process(_Lines, documentIsLtr ?? true);
		return reverter.GetResult();
	}

	/// <summary>
	/// Adds the quad of one character with its left edge at the pen (_LineSize.x) of a line whose
	/// middle is at _Offset.y; the baseline lies a quarter line below the middle, moved by the
	/// font's line shift. Returns the pen advance.
	/// </summary>
	protected virtual Vector2 BuildSpriteForChar(List<UIQuad> _MainList, char _Character, Vector2 _Offset, Vector2 _LineSize, float _LineShift, int _LineIndex, bool _IsGlyph, Color _ColorMask)
	{
		CharacterInfo info;
		UIStyle style = m_RenderStyle ?? m_Style;
		float scale = 1f / UICamera.pixelSize;
		if (!style.GetCharacterInfo(_Character, out info))
		{
			// A character the font lacks adds no quad and no advance.
			return Vector2.zero;
		}

		// MinMaxRect with maxY as the y-min gives y = maxY and height = minY - maxY, which is
		// negative; the quad then uses -height. For minY -2 and maxY 10 at scale 1, the quad's top
		// is 10 above the baseline and it is 12 tall.
		Rect glyph = Rect.MinMaxRect(info.minX, info.maxY, info.maxX, info.minY);
		float x = _Offset.x + _LineSize.x + glyph.x * scale;
		float y = _Offset.y + _LineSize.y * 0.25f + _LineShift - glyph.y * scale;

		_MainList.Add(new UIQuad(
			new Rect(x, y, glyph.width * scale, -glyph.height * scale),
			m_DisablePP ? Vector2.right : Vector2.zero,
			info.uvTopLeft,
			info.uvTopRight,
			info.uvBottomRight,
			info.uvBottomLeft,
			_ColorMask));

		return new Vector2(info.advance * scale, 0f);
	}

	/// <summary>
	/// An emoji is a square of the font size standing on the line.
	/// </summary>
	private float BuildEmoji(CharHunk _Hunk, Vector2 _Offset, Vector2 _LineSize, Color _ColorMask, UIStyle _Style)
	{
		float size = _Style.FontSize;
		Emoji emoji = Emoji.instance;
		UIAtlasRect sprite = emoji != null ? emoji.GetSprite(_Hunk.Hunk) : null;
		if (sprite != null && sprite.Valid)
		{
			Rect uv = sprite.UVs;
			float x = _Offset.x + _LineSize.x;
			// The square's top is half the font size above the line's middle.
			float y = _Offset.y - size * 0.5f;
			m_EmojiSprites.Add(new UIQuad(
				new Rect(x, y, size, size),
				m_DisablePP ? Vector2.right : Vector2.zero,
				new Vector2(uv.xMin, uv.yMax),
				new Vector2(uv.xMax, uv.yMax),
				new Vector2(uv.xMax, uv.yMin),
				new Vector2(uv.xMin, uv.yMin),
				Color.white));
		}
		// The advance is the font size even when no valid sprite is found, so the text after it
		// keeps its place.
		return size;
	}

	#endregion

	#region Mesh

	private void BuildMesh()
	{
		bool hasEmoji = m_EmojiSprites.Count > 0;
		if (m_Sprites.Count == 0 && !hasEmoji)
		{
			// Without any quad the mesh, its components and its materials are removed.
			RemoveMesh();
			return;
		}

		if (m_MeshFilter == null)
		{
			m_MeshFilter = gameObject.AddComponent<MeshFilter>();
		}
		if (m_MeshRenderer == null)
		{
			m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		if (m_MeshFilter.sharedMesh == null)
		{
			m_MeshFilter.sharedMesh = new Mesh();
		}

		// Materials are set before the configs, so the renderer has one material per mesh index.
		UpdateMaterials(hasEmoji);

		m_Configs = new List<UIMesh.Config>();
		Color color = GetObjectColor();
		UIStyle style = m_RenderStyle ?? m_Style;
		if (style.TextEffect == UITextEffect.Shadow)
		{
			Color shadow = style.ShadowColor;
			shadow.a *= color.a;
			// The shadow config is added before the main one, with the shadow alpha scaled by the
			// node's alpha.
			m_Configs.Add(new UIMesh.Config { Color = shadow, PosOffs = style.ShadowOffset, Sprites = m_Sprites, Mesh = FONT_MESH });
		}
		m_Configs.Add(new UIMesh.Config { Color = color, Sprites = m_Sprites, Mesh = FONT_MESH, UseMask = true });
		if (hasEmoji)
		{
			// Emoji keep their own colours; only the node's alpha reaches them.
			m_Configs.Add(new UIMesh.Config { Color = new Color(1f, 1f, 1f, color.a), Sprites = m_EmojiSprites, Mesh = EMOJI_MESH });
		}

		int vertices = UIMesh.Generate(m_MeshFilter.sharedMesh, UIReflectType.None, m_Configs, ref m_Colors);
		// A fully transparent node keeps its mesh but turns the renderer off.
		m_MeshRenderer.enabled = !Mathf.Approximately(color.a, 0f);
		UITools.LogMeshVertices(GetType(), vertices);
	}

	private Color GetObjectColor()
	{
		// The node's final colour is multiplied by the style's colour mask for the current state.
		return GetColorFinal() * m_Style.GetColorMask(m_State);
	}

	private void UpdateMaterials(bool _HasEmoji)
	{
		// Earlier allocations are released first, so repeated rebuilds do not pile up materials.
		ReleaseMaterials();

		UIStyle style = m_RenderStyle ?? m_Style;
		Texture fontTexture = style.Font != null && style.Font.material != null ? style.Font.material.mainTexture : null;
		m_FontMaterial = UIRender.AllocMaterial(new UISimpleMaterial(UIShaderType.Font, fontTexture, GetAttributes()));

		if (_HasEmoji)
		{
			m_EmojiMaterial = UIRender.AllocMaterial(new UISimpleMaterial(UIShaderType.Transparent, Emoji.instance.TextureForMaterial, GetAttributes()));
			m_MeshRenderer.sharedMaterials = new Material[] { m_FontMaterial.Material, m_EmojiMaterial.Material };
		}
		else
		{
			m_MeshRenderer.sharedMaterials = new Material[] { m_FontMaterial.Material };
		}
	}

	private void ReleaseMaterials()
	{
		if (m_FontMaterial != null)
		{
			UIRender.DeallocMaterial(m_FontMaterial);
			m_FontMaterial = null;
		}
		if (m_EmojiMaterial != null)
		{
			UIRender.DeallocMaterial(m_EmojiMaterial);
			m_EmojiMaterial = null;
		}
	}

	private void RemoveMesh()
	{
		ReleaseMaterials();

		// While the object is being destroyed, components are left alone; DoDestroy frees the
		// mesh.
		if (Destroying)
		{
			return;
		}
		if (m_MeshFilter != null)
		{
			if (m_MeshFilter.sharedMesh != null)
			{
				DestroyImmediate(m_MeshFilter.sharedMesh);
			}
			DestroyImmediate(m_MeshFilter);
			m_MeshFilter = null;
		}
		if (m_MeshRenderer != null)
		{
			DestroyImmediate(m_MeshRenderer);
			m_MeshRenderer = null;
		}
	}

	#endregion

	#region UINode

	protected override void DoAwake()
	{
		base.DoAwake();
		Thickness = 1;
		// Unsubscribed in DoDestroy.
		SingleAtlas.textureRebuild += OnTextureRebuild;
	}

	protected override void DoDestroy()
	{
		SingleAtlas.textureRebuild -= OnTextureRebuild;
		base.DoDestroy();

		ReleaseMaterials();
		if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null)
		{
			// The mesh is created in BuildMesh, so it is destroyed here along with the node.
			Destroy(m_MeshFilter.sharedMesh);
		}
	}

	public override void UpdateColor(Color _ColorParent)
	{
		base.UpdateColor(_ColorParent);

		if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null && m_Configs != null)
		{
			Color color = GetObjectColor();
			foreach (UIMesh.Config config in m_Configs)
			{
				// Emoji configs get white with the node's alpha, the masked main config gets the
				// node colour, and the shadow keeps its RGB with the shadow alpha scaled by the
				// node's alpha.
				config.Color = config.Mesh == EMOJI_MESH ? new Color(1f, 1f, 1f, color.a) : config.UseMask ? color : new Color(config.Color.r, config.Color.g, config.Color.b, (m_RenderStyle ?? m_Style).ShadowColor.a * color.a);
			}
			UIMesh.UpdateColor(m_MeshFilter.sharedMesh, m_Configs, ref m_Colors);
		}

		if (m_MeshRenderer != null)
		{
			m_MeshRenderer.enabled = !Mathf.Approximately(GetObjectColor().a, 0f);
		}
	}

	public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
	{
		base.AttachAttribute(_TypeID, _Attribute);

		if (m_MeshRenderer != null)
		{
			// The new attribute is passed into freshly allocated materials through GetAttributes.
			UpdateMaterials(m_EmojiSprites.Count > 0);
		}
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);

		// Moving the node does not change the layout; only a change of size relays the text.
		if (!Mathf.Approximately(_Prev.width, _New.width) || !Mathf.Approximately(_Prev.height, _New.height))
		{
			UpdateText();
		}
	}

	/// <summary>
	/// The emoji atlas was packed again, so emoji quads need new UVs.
	/// </summary>
	private void OnTextureRebuild()
	{
		// Only texts holding an emoji need new UVs.
		if (this.IsNotNULL() && m_RenderedText != null && HasEmoji(m_RenderedText))
		{
			UpdateText();
		}
	}

	private static bool HasEmoji(UIString _Text)
	{
		foreach (CharHunk hunk in _Text)
		{
			if (hunk.IsEmoji)
			{
				return true;
			}
		}
		return false;
	}

	#endregion
}
