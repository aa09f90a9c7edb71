/*
 * Draws a styled atlas sprite as a mesh built in code on the node's own GameObject. Style and
 * state choose an image name. UpdateSprite drops the current material and sprite and registers a
 * callback with AtlasManager. The callback, OnSpriteUpdate, sets Sprite (moving the per-sprite
 * link, enabled and on-screen counters) and calls BuildMesh. BuildMesh computes a content rect
 * from the scale mode, adds MeshFilter and renderer components when needed, allocates a material,
 * and fills the mesh with a nine-slice grid, repeated tiles or mirrored tiles; it removes those
 * components again when nothing is drawn. Color changes rewrite vertex colors in place and can
 * swap between the opaque and transparent shader. Skinned mode adds four corner bones and weights
 * every grid vertex to one of them.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using static UIPool;
using UnityEngine;
using Object = UnityEngine.Object;

[PoolType]
public class UIImage
	:	UINode
	,	IImage
{
	[SerializeField]
	protected UIStyle m_Style;

	/// <summary>
	/// Local-space rect the content is laid out in, set by BuildMesh through ComputeBounding; the
	/// tile builders, Reflect and the mesh bounds all read it.
	/// </summary>
	protected Rect m_Bounding;
	
	[SerializeField]
	private UIAtlasRect m_Sprite;

	[SerializeField]
	private bool m_IsFrame;

	/// <summary>
	/// Handle from UIRender.AllocMaterial; every replacement deallocates the previous handle first,
	/// so at most one is held.
	/// </summary>
	protected UIMaterial m_MaterialDescr;

	[SerializeField]
	protected MeshFilter m_MeshFilter;

	[SerializeField]
	protected Renderer m_MeshRenderer;

	/// <summary>
	/// Selects which style state supplies the image name, scale mode, reflect type and color mask.
	/// </summary>
	private UIStyleStateType m_State;
	
	/// <summary>
	/// Kept after a build so UpdateColor can rewrite vertex colors without rebuilding the mesh.
	/// </summary>
	protected Color[] m_Colors;
	/// <summary>
	/// Unit-space (0..1) UVs per vertex, mapped into the atlas rect by BuildUVs.
	/// </summary>
	private Vector2[] m_sUVs;
	/// <summary>
	/// Output buffer of BuildUVs; each builder reallocates it to the same length as m_sUVs.
	/// </summary>
	private Vector2[] m_dUVs;
	/// <summary>
	/// Written to uv2: (1,0) on every vertex when pixel-perfect is disabled, zero otherwise.
	/// </summary>
	private Vector2[] m_dUV2s;
	/// <summary>
	/// Optional transform applied to the unit UVs before they are mapped into the atlas rect.
	/// </summary>
	private Matrix4x4? m_UVMatrix = null;

	/// <summary>
	/// These two flags mirror this image's contribution to the current sprite's EnabledCounter and
	/// OnScreenCounter.
	/// </summary>
	private bool m_SpriteEnabled;
	private bool m_SpriteOnScreen;

	/// <summary>
	/// Raised at the end of every OnSpriteUpdate, whether or not the sprite is valid.
	/// </summary>
	public event Action OnSpriteStateChanged;

	[SerializeField]
	private bool m_SkinnedMesh = false;

	[SerializeField]
	private Transform[] m_Bones;

	[SerializeField]
	private Matrix4x4[] m_BindPoses;

	/// <summary>
	/// The short overloads use the Normal state, a non-frame image and always-on-screen.
	/// </summary>
	public static UIImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _SkinnedMesh = false)
	{
		return Create(_Group, _ID, _Rect, UIStyleStateType.Normal, false, _Style, true, _SkinnedMesh);
	}

	public static UIImage Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, UIStyle _Style, bool _SkinnedMesh = false)
	{
		return Create(_Group, _ID, _Rect, _StyleState, false, _Style, true, _SkinnedMesh);
	}

	public static UIImage Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style, bool _AlwaysOnScreen = true, bool _SkinnedMesh = false)
	{
		// The object is created first and then initialized; the instance Create needs the node's
		// transform and GameObject.
		var image = UITools.CreateObject<UIImage>(_Group, _ID);
		image.Create(_Rect, _StyleState, _IsFrame, _Style, _AlwaysOnScreen, _SkinnedMesh);
		return image;
	}

	[FactoryMethod]
	public static UINode Deserialize(UITreeLoader _Loader, UINode _Parent, Dictionary<string, object> _Json)
	{
		// The normal state's image is preloaded through the loader before the node is built. The
		// name defaults to null and the rect to a zero rect.
		var style = _Json.GetStyleFromJson(_Loader.BaseUrl);

		if (style != null)
		{
			_Loader.PreloadSprite(style.StateNormal.ImageName);
		}

		var image = Create(_Parent, _Json.GetJson<string>("Name", null), _Json.GetJsonRect("Rect", default(Rect)), style, false);

		if (_Json.GetJson<bool>("DisablePixelPerfect", false))
		{
			image.DisablePixelPerfect();
		}

		return image;
	}

	/// <summary>
	/// Keeps the sprite's EnabledCounter in step with the flag. The early return stops repeated
	/// sets from counting twice. With no sprite only the flag changes, and the Sprite setter
	/// applies it when a sprite is assigned.
	/// </summary>
	private bool SpriteEnabled
	{
		get
		{
			return m_SpriteEnabled;
		}

		set
		{
			if (m_SpriteEnabled == value)
			{
				return;
			}

			m_SpriteEnabled = value;

			if (Sprite != null)
			{
				if (value)
				{
					Sprite.EnabledCounter++; 
				}
				else
				{
					Sprite.EnabledCounter--; 
				}
			}
		}
	}

	/// <summary>
	/// The value is stored before the check. Two nulls, or two equal matrices, count as unchanged
	/// and skip the rebuild; any other change re-registers the sprite so the mesh is rebuilt with
	/// the new UV transform.
	/// </summary>
	public Matrix4x4? UVMatrix
	{
		get
		{
			return m_UVMatrix;
		}

		set
		{
			var prev = m_UVMatrix; 

			m_UVMatrix = value;

			if (prev.HasValue == value.HasValue && (!prev.HasValue || prev.Value == value.Value))
			{
				return;
			}

			UpdateSprite();
		}
	}

	/// <summary>
	/// Same counting scheme as SpriteEnabled, applied to OnScreenCounter. When Create is called
	/// with _AlwaysOnScreen false, this stays false until set from outside.
	/// </summary>
	public bool SpriteOnScreen
	{
		get
		{
			return m_SpriteOnScreen;
		}

		set
		{
			if (m_SpriteOnScreen == value)
			{
				return;
			}

			m_SpriteOnScreen = value;

			if (Sprite != null)
			{
				if (value)
				{
					Sprite.OnScreenCounter++; 
				}
				else
				{
					Sprite.OnScreenCounter--;
				}
			}
		}
	}

	/// <summary>
	/// On a change, the old sprite loses this image's callback, its link count and any enabled or
	/// on-screen contribution; the new sprite gains them. The counters on each atlas rect therefore
	/// track how many images use it. Setting null releases everything.
	/// </summary>
	protected UIAtlasRect Sprite
	{
		get
		{
			return m_Sprite;
		}

		set
		{
			if (m_Sprite == value)
			{
				return;
			}

			if (m_Sprite != null)
			{
				m_Sprite.OnValidChanged -= OnSpriteUpdate;
				m_Sprite.LinkCounter--;
				if (SpriteEnabled)
				{
					m_Sprite.EnabledCounter--;
				}

				if (SpriteOnScreen)
				{
					m_Sprite.OnScreenCounter--;
				}
			}

			m_Sprite = value;

			if (value != null)
			{
				value.OnValidChanged += OnSpriteUpdate;
				value.LinkCounter++;
				if (SpriteEnabled)
				{
					value.EnabledCounter++;
				}

				if (SpriteOnScreen)
				{
					value.OnScreenCounter++;
				}
			}
		}
	}

	/// <summary>
	/// Writes the image name into the style state object for the current state, then re-registers.
	/// It does nothing when there is no style or the name is the same.
	/// </summary>
	private string SpriteName
	{
		get
		{
			return ImageStyle == null ? null : ImageStyle.GetStyleState(m_State).ImageName;
		}

		set
		{
			if (SpriteName == value || ImageStyle == null)
			{
				return;
			}

			ImageStyle.GetStyleState(m_State).ImageName = value;

			UpdateSprite();
		}
	}

	/// <summary>
	/// True with no style or with UIStyle.none; otherwise true only for an assigned, valid sprite.
	/// </summary>
	public bool ImageIsValid
	{
		get
		{
			return ImageStyle == null || ImageStyle == UIStyle.none ? true : Sprite != null && Sprite.Valid;
		}
	}

	/// <summary>
	/// Dereferences Sprite without a check. Within this class it is reached only from LoadMaterial,
	/// which UpdateMaterial calls only after checking for a sprite.
	/// </summary>
	protected virtual Texture Texture
	{
		get
		{
			return Sprite.Atlas == null ? null : Sprite.Atlas.Texture;
		}
	}

	/// <summary>
	/// A different style triggers a full sprite re-registration.
	/// </summary>
	public UIStyle ImageStyle
	{
		get
		{
			return m_Style;
		}

		set
		{
			if (m_Style != value)
			{
				m_Style = value;

				UpdateSprite();
			}
		}
	}

	/// <summary>
	/// The sprite is reloaded only when the state actually changes, because name, scale mode and
	/// reflection all depend on it.
	/// </summary>
	public UIStyleStateType State
	{
		get
		{
			return m_State;
		}

		set
		{
			var prev = m_State;

			m_State = value;

			if (m_State != prev)
			{
				UpdateSprite();
			}
		}
	}

	/// <summary>
	/// TouchDown is added so OnProcessEvent receives the events it hit-tests.
	/// </summary>
	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.TouchDown;
		}
	}

	/// <summary>
	/// Unity calls this for each camera about to render the object; the material descriptor is
	/// applied each time.
	/// </summary>
	protected virtual void OnWillRenderObject()
	{
		if (m_MaterialDescr != null)
		{
			m_MaterialDescr.Apply();
		}
	}

	/// <summary>
	/// base.Create runs first because RectInLCS must be set before bones are placed. The sprite is
	/// loaded only when the style is real, or when it is UIStyle.none but its normal state has a
	/// sprite request. UpdateScreen is subscribed here and unsubscribed in DoDestroy.
	/// </summary>
	protected virtual void Create(Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style, bool _AlwaysOnScreen = true, bool _SkinnedMesh = false)
	{
		base.Create(_Rect);

		m_Style = _Style;

		m_IsFrame = _IsFrame;

		m_State = _StyleState;
		
		m_SkinnedMesh = _SkinnedMesh;

		if (m_SkinnedMesh)
		{
			UpdateSkinnedMeshBones();
		}

		if (m_Style != null && (m_Style != UIStyle.none || m_Style.StateNormal.SpriteRequest != null))
		{
			UpdateSprite();
		}

		SpriteEnabled = gameObject.activeInHierarchy;

		if (_AlwaysOnScreen)
		{
			SpriteOnScreen = true;
		}

		UIRender.OnUpdateScreen += UpdateScreen;
	}

	protected override void DoEnable()
	{
		base.DoEnable();

		SpriteEnabled = true;
	}

	protected override void DoDisable()
	{
		base.DoDisable();

		SpriteEnabled = false;
	}

	/// <summary>
	/// A touch-down is consumed only when a mesh filter exists and the point lies in the local
	/// rect. For a frame, a point inside the rect with the border removed is not consumed. Example:
	/// a 0..100 rect with a 10 border consumes x=5 but not x=50. The base handler runs in every
	/// case that passes the first check.
	/// </summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		if (this.IsNULL() || !gameObject.activeSelf || IgnoreEvents)
		{
			return;
		}

		if (_Event.ClearType == UIEventType.TouchDown && m_MeshFilter != null)
		{
			var localMousePos = _Event.GetLocalPosition(transform);

			if (RectInLCS.Contains(localMousePos))
			{
				var innerFrame = !m_IsFrame || !(m_Style.Border.Remove(RectInLCS)).Contains(localMousePos);

				if (innerFrame)
				{
					SetHotControlAndFocusControl();

					UseEvent(_Event);
				}
			}
		}

		base.OnProcessEvent(_Event);
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		Thickness = 1;
	}

	/// <summary>
	/// Destroys the mesh this image created, releases the material, and nulls Sprite so its
	/// counters and subscription are reversed. It then unregisters from AtlasManager so no later
	/// callback reaches this image.
	/// </summary>
	protected override void DoDestroy()
	{
		m_Style = null;

		base.DoDestroy();
		UIRender.OnUpdateScreen -= UpdateScreen;

		if( m_MeshFilter != null && m_MeshFilter.sharedMesh != null)
		{
			Destroy(m_MeshFilter.sharedMesh); 
		}
		
		if( m_MaterialDescr != null)
		{
			UIRender.DeallocMaterial(m_MaterialDescr); 
		}

		m_MaterialDescr = null;

		Sprite = null;

		AtlasManager.instance.Unregister(OnSpriteUpdate);
	}

	/// <summary>
	/// Vertex colors are rewritten in place. The material is rebuilt only when opacity changes
	/// class: the opaque shader with a now-translucent color, or the reverse. The renderer is
	/// hidden when alpha is approximately zero.
	/// </summary>
	public override void UpdateColor(Color _ColorParent)
	{
		base.UpdateColor(_ColorParent);

		var objectColor = GetObjectColor();

		if( m_MeshFilter != null && m_MeshFilter.sharedMesh != null && m_Colors != null)
		{
			for(int i = 0; i < m_Colors.Length; ++i)
			{
				m_Colors[i] = objectColor; 
			}

			m_MeshFilter.sharedMesh.colors = m_Colors;
		}

		if( m_MaterialDescr != null && Sprite != null && m_Style != null && m_MaterialDescr is UISimpleMaterial)
		{
			var simpleMaterial = m_MaterialDescr as UISimpleMaterial;
			var oppy = IsOpaque(objectColor);

			if (simpleMaterial.ShaderType == UIShaderType.Opaque && !oppy)
			{
				UpdateMaterial(); 
			}
			else if (simpleMaterial.ShaderType == UIShaderType.Transparent && oppy)
			{
				UpdateMaterial();
			}
		}

		if( m_MeshRenderer != null)
		{
			m_MeshRenderer.enabled = !Mathf.Approximately(objectColor.a, 0f);
		}
	}

	/// <summary>
	/// Bone positions and bind poses depend on the rect, so they are forced to reset before the
	/// rebuild.
	/// </summary>
	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);

		if (m_SkinnedMesh)
		{
			UpdateSkinnedMeshBones(true);
		}

		BuildMesh();
	}

	/// <summary>
	/// The suffix attribute changes which sprite variant is registered, so it needs full
	/// re-registration. Other attributes only reach the material, through GetAttributes in
	/// LoadMaterial.
	/// </summary>
	public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
	{
		base.AttachAttribute(_TypeID, _Attribute);

		if (_TypeID == UIAttributeForceSuffix.ID)
		{
			UpdateSprite();
		}
		else
		{
			UpdateMaterial();
		}
	}

	/// <summary>
	/// Writes into the style state object and rebuilds only if the reflect type differs.
	/// </summary>
	public void ChangeReflectType(UIReflectType _ReflectType, UIStyleStateType _StyleStateType)
	{
		if (m_Style != null && m_Style.GetReflectType(_StyleStateType) != _ReflectType)
		{
			m_Style.GetStyleState(_StyleStateType).ReflectType = _ReflectType;

			UpdateSprite();
		}
	}

	/// <summary>
	/// Once set, it stays set; it takes effect through uv2 on the next build.
	/// </summary>
	private bool m_DisablePP = false;
	public void DisablePixelPerfect()
	{
		if (m_DisablePP)
		{
			return;
		}

		m_DisablePP = true;

		BuildMesh();
	}

	/// <summary>
	/// Moves the four bones back to the rect corners without recomputing bind poses. It acts only
	/// when exactly four bones exist.
	/// </summary>
	public void ResetBones()
	{
		if (m_Bones != null && m_Bones.Length == 4)
		{
			m_Bones[0].localPosition = new Vector3(RectInLCS.xMin, RectInLCS.yMin);
			m_Bones[1].localPosition = new Vector3(RectInLCS.xMax, RectInLCS.yMin);
			m_Bones[2].localPosition = new Vector3(RectInLCS.xMin, RectInLCS.yMax);
			m_Bones[3].localPosition = new Vector3(RectInLCS.xMax, RectInLCS.yMax);
		}
	}

	protected UISuffix GetSuffix()
	{
		var suffAttr = GetAttribute(UIAttributeForceSuffix.ID) as UIAttributeForceSuffix;
		return suffAttr == null ? UISuffix.None : suffAttr.Suffix;
	}

	/// <summary>
	/// Only pixel-perfect styles rebuild on a screen change, because their geometry depends on
	/// UICamera.pixelSize.
	/// </summary>
	private void UpdateScreen()
	{
		if (m_Style != null && m_Style != UIStyle.none && m_Style.PixelPerfect)
		{
			BuildMesh();
		}
	}

	/// <summary>
	/// Always releases the current material. A new one is allocated only with a sprite, a real
	/// style and a renderer; otherwise the field stays null.
	/// </summary>
	protected void UpdateMaterial()
	{
		if( m_MaterialDescr != null)
		{
			UIRender.DeallocMaterial(m_MaterialDescr); 
		}

		m_MaterialDescr = null;

		if( Sprite != null && m_Style != null && m_Style != UIStyle.none && m_MeshRenderer != null)
		{
			m_MaterialDescr = UIRender.AllocMaterial(LoadMaterial());

			m_MeshRenderer.sharedMaterial = m_MaterialDescr.Material;
		}
	}

	/// <summary>
	/// Unregistering before registering keeps a single callback per image. When the current state
	/// has neither an image name nor a sprite request, the mesh, filter and renderer are removed at
	/// once, unless the node is being destroyed.
	/// </summary>
	protected void UpdateSprite()
	{
		if (m_MaterialDescr != null)
		{
			UIRender.DeallocMaterial(m_MaterialDescr);
		}

		m_MaterialDescr = null;
		Sprite = null;

		AtlasManager.instance.Unregister(OnSpriteUpdate);

		if( m_Style != null && (!string.IsNullOrEmpty(m_Style.GetStyleState(m_State).ImageName) || m_Style.GetStyleState(m_State).SpriteRequest != null))
		{
			var state = m_Style.GetStyleState(m_State);
				// AtlasManager later calls OnSpriteUpdate with the resolved sprite.
				AtlasManager.instance.Register(
						state.ImageName
					,	state.ScaleMode
					,	state.SpriteRequest
					,	OnSpriteUpdate
					,	false
					,	GetSuffix());
		}
		else if( !Destroying)
		{
			if (m_MeshFilter != null)
			{
				if (m_MeshFilter.sharedMesh != null)
				{
					DestroyImmediate(m_MeshFilter.sharedMesh); 
				}

				DestroyImmediate(m_MeshFilter); 
			}
			
			if( m_MeshRenderer != null)
			{
				DestroyImmediate(m_MeshRenderer); 
			}
		}
	}

	/// <summary>
	/// AtlasManager may pass null or an invalid sprite. The renderer is then disabled and the mesh
	/// is left as it is.
	/// </summary>
	protected virtual void OnSpriteUpdate(UIAtlasRect _Sprite)
	{
		Sprite = _Sprite;

		if(m_MeshRenderer != null)
		{
			m_MeshRenderer.enabled = Sprite != null && Sprite.Valid;
		}

		if (Sprite != null && Sprite.Valid)
		{
			BuildMesh();
		}

		if (OnSpriteStateChanged != null)
		{
			OnSpriteStateChanged();
		}
	}

	/// <summary>
	/// Bones are rebuilt when forced, missing, empty or holding any null entry; the old bone
	/// objects are destroyed first.
	/// </summary>
	private void UpdateSkinnedMeshBones(bool _Force = false)
	{
		bool resetBones = _Force || m_Bones == null || m_Bones.Length < 1;

		if (!resetBones)
		{
			foreach(var bone in m_Bones)
			{
				resetBones |= bone == null;
			}
		}

		if (resetBones && m_Bones != null)
		{
			foreach (var bone in m_Bones)
			{
				if (bone != null)
				{
					DestroyImmediate(bone.gameObject);
				}
			}
			
			m_Bones = null;
		}
		
		if (resetBones)
		{
			m_Bones = new Transform[4];
			// Each bone is parented at a rect corner. Its bind pose is its world-to-local matrix
			// times the image's local-to-world matrix, capturing the current placement.
			m_Bones[0] = new GameObject("top-left").transform;
			m_Bones[1] = new GameObject("top-right").transform;
			m_Bones[2] = new GameObject("bottom-left").transform;
			m_Bones[3] = new GameObject("bottom-right").transform;

			foreach (var bone in m_Bones)
			{
				bone.SetParent(transform, false);
			}

			m_Bones[0].localPosition = new Vector3(RectInLCS.x, RectInLCS.y, 0);
			m_Bones[1].localPosition = new Vector3(RectInLCS.xMax, RectInLCS.y, 0);
			m_Bones[2].localPosition = new Vector3(RectInLCS.x, RectInLCS.yMax, 0);
			m_Bones[3].localPosition = new Vector3(RectInLCS.xMax, RectInLCS.yMax, 0);

			m_BindPoses = new Matrix4x4[4];

			for (int i = 0; i < m_Bones.Length; i++)
			{
				m_BindPoses[i] = m_Bones[i].worldToLocalMatrix * transform.localToWorldMatrix;
			}
		}

		// Bones and bind poses are pushed only when the renderer is a SkinnedMeshRenderer.
		if (m_MeshRenderer != null && m_MeshRenderer is SkinnedMeshRenderer)
		{
			(m_MeshRenderer as SkinnedMeshRenderer).rootBone = transform;
			(m_MeshRenderer as SkinnedMeshRenderer).bones = m_Bones;

			if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null)
			{
				m_MeshFilter.sharedMesh.bindposes = m_BindPoses;
				(m_MeshRenderer as SkinnedMeshRenderer).sharedMesh = m_MeshFilter.sharedMesh;
			}
		}
	}

	/// <summary>
	/// Ensures bones exist before assigning weights. Unity requires one weight per mesh vertex.
	/// </summary>
	private void SetSkinnedMeshBonesWeights(BoneWeight[] _Weights)
	{
		UpdateSkinnedMeshBones();
		if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null)
		{
			m_MeshFilter.sharedMesh.boneWeights = _Weights;
		}
	}

	/// <summary>
	/// newVerts stays 0 when the sprite is missing or invalid, the bounding rect is empty, or the
	/// builder emits nothing. In those cases the filter and renderer are removed, unless the node
	/// is being destroyed.
	/// </summary>
	protected virtual void BuildMesh()
	{
		var newVerts = 0;

		if (m_Sprite != null && m_Sprite.Valid)
		{
			m_Bounding = ComputeBounding(RectInLCS, m_Style.GetScaleMode(m_State), m_Style);

			if (m_Bounding.width > 0 && m_Bounding.height > 0)
			{
				if (m_MeshFilter == null)
				{
					m_MeshFilter = gameObject.AddComponent<MeshFilter>(); 
				}

				if (m_MeshRenderer == null)
				{
					if (m_SkinnedMesh)
					{
						m_MeshRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
					}
					else
					{
						m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
					}
				}

				if (m_MeshFilter.sharedMesh == null)
				{
					m_MeshFilter.sharedMesh = new Mesh(); 
				}

				UpdateMaterial();

				newVerts = BuildMeshArrays();

				var objColor = GetObjectColor();
				m_MeshRenderer.enabled = !Mathf.Approximately(objColor.a, 0f);
			}
		}

		if (newVerts == 0)
		{
			if (!Destroying)
			{
				if (m_MeshFilter != null)
				{
					DestroyImmediate(m_MeshFilter);
				}

				if (m_MeshRenderer != null)
				{
					DestroyImmediate(m_MeshRenderer);
				}
			}
		}
		else
		{
			UITools.LogMeshVertices(GetType(), newVerts);
		}
	}

	/// <summary>
	/// ScaleToFit example: rect 200x100 and sprite 50x50 give a height of 200 after width-fitting;
	/// this exceeds 100, so both scale to 100x100, centred at x+50. ScaleToFill with the same
	/// inputs keeps 200x200, centred at y-50 and overflowing the rect.
	/// </summary>
	protected Rect ComputeBounding(Rect _Rect, UIScaleMode _ScaleMode, UIStyle _Style)
	{
		switch(_ScaleMode)
		{
			case UIScaleMode.ScaleToFit:
			{
				if (Sprite == null)
				{
					return _Rect;
				}

				var size = GetSpriteSize(m_Style, m_State, GetSuffix());
				size.height *= _Rect.width / size.width;
				size.width = _Rect.width;
				if (size.height > _Rect.height)
				{
					size.width *= _Rect.height / size.height;
					size.height = _Rect.height;
				}
				
				return new Rect(
						_Rect.x + (_Rect.width - size.width) * 0.5f + _Style.ContentOffset.x
					,	_Rect.y + (_Rect.height - size.height) * 0.5f + _Style.ContentOffset.y
					,	size.width
					,	size.height);
			}

			// Native sprite size, placed by the style alignment.
			case UIScaleMode.PixelPerfect:
			{
				if (Sprite == null)
				{
					return _Rect;
				}

				var size = GetSpriteSize(m_Style, m_State, GetSuffix());

				return new Rect(
						UITools.GetHorzOffset(_Rect, size.width, _Style.Alignment) + _Style.ContentOffset.x
					,	UITools.GetVertOffset(_Rect, size.height, _Style.Alignment) + _Style.ContentOffset.y
					,	size.width
					,	size.height);
			}

			case UIScaleMode.ScaleToFill:
			{
				if (Sprite == null)
				{
					return _Rect;
				}

				var size = GetSpriteSize(m_Style, m_State, GetSuffix());
				size.height *= _Rect.width / size.width;
				size.width = _Rect.width;
				if (size.height < _Rect.height)
				{
					size.width *= _Rect.height / size.height;
					size.height = _Rect.height;
				}
				
				return new Rect(
						_Rect.x + (_Rect.width - size.width) * 0.5f + _Style.ContentOffset.x
					,	_Rect.y + (_Rect.height - size.height) * 0.5f + _Style.ContentOffset.y
					,	size.width
					,	size.height);
			}

			// The rect itself; cropping happens in BuildMeshArraysForScaleMode.
			case UIScaleMode.ScaleToFillCrop:
			{
				if (Sprite == null)
				{
					return _Rect;
				}

				return new Rect(
					_Rect.x + _Style.ContentOffset.x,
					_Rect.y + _Style.ContentOffset.y,
					_Rect.width, _Rect.height);

			}

			// Covers StretchToFill and both tile modes; no content offset is applied.
			default:
			{
				return _Rect;
			}
		}
	}

	/// <summary>
	/// Returns 0 when no style or sprite is present, or for a scale mode not listed.
	/// </summary>
	private int BuildMeshArrays()
	{
		if (m_Style != null && (m_Style != UIStyle.none || m_Style.StateNormal.SpriteRequest != null) && Sprite != null)
		{
			var scaleMode = m_Style.GetScaleMode(m_State);
			
			switch(scaleMode)
			{			
				case UIScaleMode.StretchToFill:
				case UIScaleMode.ScaleToFit:
				case UIScaleMode.PixelPerfect:
				case UIScaleMode.ScaleToFill:
				case UIScaleMode.ScaleToFillCrop:
					return BuildMeshArraysForScaleMode(scaleMode);

				case UIScaleMode.RepeatedTile:
					return BuildMeshArraysForRepeatedTileMode();

				case UIScaleMode.MirroredTile:
					return BuildMeshArraysForMirroredTileMode();
			}
		}

		return 0;
	}

	protected virtual Rect GetPixelRect()
	{
		return Sprite.GetPixelRect(m_Style.Overflow);
	}

	protected virtual UISize GetSpriteSize(UIStyle _Style, UIStyleStateType _State, UISuffix _Suffix)
	{
		return _Style.GetSpriteSize(_State, _Suffix);
	}

	protected virtual Rect GetUV()
	{
		return Sprite.GetUV(m_Style.Overflow);
	}

	private void SetBoneWeihgt(int _Row, int _Line, List<BoneWeight> _BoneWeights)
	{
		var bw = new BoneWeight();

		if (_Row < 2)
		{
			bw.boneIndex0 = _Line < 2 ? 0 : 2;
			bw.weight0 = 1;
		}
		else
		{
			bw.boneIndex0 = _Line < 2 ? 1 : 3;
			bw.weight0 = 1;
		}

		_BoneWeights.Add(bw);
	}

	/// <summary>
	/// Builds a nine-slice grid. koef converts border pixels to local units when pixel-perfect and
	/// is 1 otherwise. ScaleToFillCrop lays the grid out on the ScaleToFill rect and clips it to
	/// m_Bounding afterwards.
	/// </summary>
	private int BuildMeshArraysForScaleMode(UIScaleMode _ScaleMode)
	{
		var pixelRect = GetPixelRect();
		var border = new RectOffs(m_Style.Border.left, m_Style.Border.right, m_Style.Border.top, m_Style.Border.bottom);
		var koef = m_Style.PixelPerfect ? Sprite.Scale / UICamera.pixelSize : 1f;
		var bounding = _ScaleMode == UIScaleMode.ScaleToFillCrop ? ComputeBounding(RectInLCS, UIScaleMode.ScaleToFill, m_Style) : m_Bounding;

		// Borders that don't fit shrink proportionally. Example: left and right 30, koef 1, width
		// 40 gives lerp 0.667, so both become 20 and the middle column 0.
		if (border.Horizontal * koef > bounding.width)
		{
			var lerp = bounding.width / (border.Horizontal * koef);

			border.left = border.left * lerp;
			border.right = border.right * lerp;			
		}

		if (border.Vertical * koef > bounding.height)
		{
			var lerp = bounding.height / (border.Vertical * koef);

			border.top = border.top * lerp;
			border.bottom = border.bottom * lerp;			
		}
		
		var sgLeft = (float)border.left;
		var sgMidX = bounding.width - border.Horizontal * koef;
		var sgRight = (float)border.right;

		var sgTop = (float)border.top;
		var sgMidY = bounding.height - border.Vertical * koef;
		var sgBottom = (float)border.bottom;

		var pxLeft = pixelRect.width - border.Horizontal * Sprite.Scale;
		var pxMidY = pixelRect.height - border.Vertical * Sprite.Scale;

		// Column edges in local units. uA holds the matching offsets in sprite pixels: border
		// sizes times Sprite.Scale, with the middle taking the remaining pixel width.
		var xA = new[] { bounding.x
						, bounding.x + sgLeft * koef
						, bounding.x + sgLeft * koef + sgMidX
						, bounding.x + sgLeft * koef + sgMidX + sgRight * koef };
		var uA = new[] { 0, sgLeft * Sprite.Scale, sgLeft * Sprite.Scale + pxLeft, sgLeft * Sprite.Scale + pxLeft + sgRight * Sprite.Scale };

		var yA = new[] { bounding.y
						, bounding.y + sgTop * koef
						, bounding.y + sgTop * koef + sgMidY
						, bounding.y + sgTop * koef + sgMidY + sgBottom * koef };
		// Runs from full height down to 0, so the line at bounding.y samples the top of the pixel
		// rect.
		var vA = new[] { sgBottom * Sprite.Scale + pxMidY + sgTop * Sprite.Scale
						, sgBottom * Sprite.Scale + pxMidY
						, sgBottom * Sprite.Scale
						, 0f};

		// Edges outside m_Bounding move onto it, and their UV is interpolated by the same
		// fraction. Example: a segment 0..100 with u 0..1 clipped at x=25 gets u=0.25.
		if (_ScaleMode == UIScaleMode.ScaleToFillCrop)
		{
			for(int i = 0; i < 3; ++i)
			{
				if (xA[i] < m_Bounding.xMin)
				{
					uA[i] = Mathf.Lerp(uA[i], uA[i+1], Mathf.InverseLerp(xA[i], xA[i+1], m_Bounding.xMin));
					xA[i] = m_Bounding.xMin;
				}

				if (xA[i+1] > m_Bounding.xMax)
				{
					uA[i+1] = Mathf.Lerp(uA[i], uA[i+1], Mathf.InverseLerp(xA[i], xA[i+1], m_Bounding.xMax));
					xA[i+1] = m_Bounding.xMax;
				}

				if (yA[i] < m_Bounding.yMin)
				{
					vA[i] = Mathf.Lerp(vA[i], vA[i+1], Mathf.InverseLerp(yA[i], yA[i+1], m_Bounding.yMin));
					yA[i] = m_Bounding.yMin;
				}

				if (yA[i+1] > m_Bounding.yMax)
				{
					vA[i+1] = Mathf.Lerp(vA[i], vA[i+1], Mathf.InverseLerp(yA[i], yA[i+1], m_Bounding.yMax));
					yA[i+1] = m_Bounding.yMax;
				}
			}
		}

		// Converts pixel offsets into 0..1 within the sprite's pixel rect.
		for(int i = 0; i < 4; ++i)
		{
			uA[i] /= pixelRect.width;
			vA[i] /= pixelRect.height;
		}

		var grid = new List<Vector4>();
		var weights = new List<BoneWeight>();

		var has_mid_x = -1;
		var mid_x = -1;
		// Emits one horizontal line of vertices and skips zero-width columns. has_mid_x records
		// the middle column's cell index within the line, or stays -1 if that column collapsed.
		System.Action<int> buildLine =
			(int _line) =>
			{
				var startGrid = grid.Count;

				for(int i = 1; i < 4; ++i)
				{
					if (xA[i] > xA[i - 1])
					{
						if (grid.Count == startGrid)
						{
							grid.Add(new Vector4(xA[i - 1], yA[_line], uA[i - 1], vA[_line]));
							SetBoneWeihgt(i - 1, _line, weights);
						}

						grid.Add(new Vector4(xA[i], yA[_line], uA[i], vA[_line]));
						SetBoneWeihgt(i, _line, weights);

						if (i == 2)
						{
							has_mid_x = grid.Count - startGrid - 2;
						}
					}
				}
			};

		var row_count = 0;
		// Zero-height rows are skipped. mid_x records which emitted row is the middle one.
		for(int i = 1; i < 4; ++i)
		{
			if (yA[i] > yA[i - 1])
			{
				if (grid.Count == 0)
				{
					buildLine(i - 1);
				}

				buildLine(i);

				row_count++;

				if (i == 2)
				{
					mid_x = row_count - 1;
				}
			}
		}

		if (grid.Count > 0)
		{
			// Each line holds cols+1 vertices. Example: a full nine-slice has 16 vertices over 4
			// lines, so cols = 16/4 - 1 = 3.
			var cols = grid.Count / (row_count + 1) - 1;

			var vertices = new Vector3[grid.Count];

			m_Colors = new Color[grid.Count];
			m_dUVs = new Vector2[grid.Count];
			m_dUV2s = new Vector2[grid.Count];
			m_sUVs = new Vector2[grid.Count];

			var triangles = new int[row_count * cols * 6];
			var objColor = GetObjectColor();

			for(int i = 0; i < grid.Count; ++i)
			{
				vertices[i] = new Vector3(grid[i].x, grid[i].y, 0);
				m_Colors[i] = objColor;
				m_sUVs[i] = new Vector2(grid[i].z, grid[i].w);
				m_dUV2s[i] = m_DisablePP ? Vector2.right : Vector2.zero;
			}

			Reflect(m_Style.GetReflectType(m_State), vertices);

			for(int row = 0; row < row_count; ++row)
			{
				for(int col = 0; col < cols; ++col)
				{
					// For frames the centre cell gets degenerate triangles on one index, so it
					// draws nothing while the triangle count stays fixed.
					if (m_IsFrame && has_mid_x == col && mid_x == row)
					{
						triangles[(row * cols + col) * 6 + 0] = row * (cols + 1) + col;
						triangles[(row * cols + col) * 6 + 1] = row * (cols + 1) + col;
						triangles[(row * cols + col) * 6 + 2] = row * (cols + 1) + col;
						triangles[(row * cols + col) * 6 + 3] = row * (cols + 1) + col;
						triangles[(row * cols + col) * 6 + 4] = row * (cols + 1) + col;
						triangles[(row * cols + col) * 6 + 5] = row * (cols + 1) + col;
					}
					else
					{
						triangles[(row * cols + col) * 6 + 0] = row * (cols + 1) + col + 0;
						triangles[(row * cols + col) * 6 + 1] = row * (cols + 1) + col + (cols + 1) + 0;
						triangles[(row * cols + col) * 6 + 2] = row * (cols + 1) + col + 0 + 1;
						triangles[(row * cols + col) * 6 + 3] = row * (cols + 1) + col + 0 + 1;
						triangles[(row * cols + col) * 6 + 4] = row * (cols + 1) + col + (cols + 1) + 0;
						triangles[(row * cols + col) * 6 + 5] = row * (cols + 1) + col + (cols + 1) + 0 + 1;
					}
				}
			}

			// Clearing first stops the new vertex array from conflicting with old triangle indices
			// when the vertex count changes.
			m_MeshFilter.sharedMesh.Clear();

			m_MeshFilter.sharedMesh.vertices = vertices;
			m_MeshFilter.sharedMesh.uv = BuildUVs(m_sUVs, GetUV());
			m_MeshFilter.sharedMesh.uv2 = m_dUV2s;
			m_MeshFilter.sharedMesh.colors = m_Colors;
			m_MeshFilter.sharedMesh.triangles = triangles;

			m_MeshFilter.sharedMesh.bounds = new Bounds(m_Bounding.center, new Vector3(m_Bounding.width, m_Bounding.height, 0f));

			if (m_SkinnedMesh)
			{
				// One weight was added per grid vertex, so the counts match.
				SetSkinnedMeshBonesWeights(weights.ToArray());
			}

			return vertices.Length;
		}

		return 0;
	}

	/// <summary>
	/// Each tile has its own four vertices. Tile size is pixel size over koef, which here is
	/// pixelSize when pixel-perfect and Sprite.Scale otherwise. Example: width 100 with tile 30
	/// gives 4 columns, and the last tile is clipped from 90..120 to 90..100 with clipDelta.width
	/// 0.333.
	/// </summary>
	private int BuildMeshArraysForRepeatedTileMode()
	{
		var pixelRect = GetPixelRect();
		var koef = m_Style.PixelPerfect ? UICamera.pixelSize : Sprite.Scale;
		var w = pixelRect.width / koef;
		var h = pixelRect.height / koef;

		var cols = Mathf.CeilToInt(m_Bounding.width / w);
		var rows = Mathf.CeilToInt(m_Bounding.height / h);
		var arrSize = rows * cols * 4;

		var vertices = new Vector3[arrSize];
		m_Colors = new Color[arrSize];
		m_sUVs = new Vector2[arrSize];
		m_dUVs = new Vector2[arrSize];
		m_dUV2s = new Vector2[arrSize];
		var triangles = new int[rows * cols * 6];

		var objColor = GetObjectColor();

		for (int x = 0; x < cols; ++x)
		{
			for (int y = 0; y < rows; ++y)
			{
				var offset = x + y * cols;
				
				var clipDelta = new Rect(0f, 0f, 1f, 1f);

				vertices[offset * 4 + 0] = new Vector3(m_Bounding.x + x * w, m_Bounding.y + y * h, 0);
				vertices[offset * 4 + 1] = new Vector3(m_Bounding.x + x * w, m_Bounding.y + (y + 1) * h, 0);
				vertices[offset * 4 + 2] = new Vector3(m_Bounding.x + (x + 1) * w, m_Bounding.y + (y + 1) * h, 0);
				vertices[offset * 4 + 3] = new Vector3(m_Bounding.x + (x + 1) * w, m_Bounding.y + y * h, 0);

				if (vertices[offset * 4 + 2].x > m_Bounding.xMax)
				{
					clipDelta.width = (m_Bounding.xMax - vertices[offset * 4 + 0].x)/ w;
					vertices[offset * 4 + 2].x = m_Bounding.xMax;
					vertices[offset * 4 + 3].x = m_Bounding.xMax;
				}

				if (vertices[offset * 4 + 1].y > m_Bounding.yMax)
				{
					var val = (m_Bounding.yMax - vertices[offset * 4 + 0].y)/ h;
					clipDelta.height = val;
					// The v range becomes 1-val..1, so a clipped tile keeps the texture part next
					// to its start edge.
					clipDelta.y = 1f - val;
					vertices[offset * 4 + 1].y = m_Bounding.yMax;
					vertices[offset * 4 + 2].y = m_Bounding.yMax;
				}

				m_Colors[offset * 4 + 0] = m_Colors[offset * 4 + 1] = m_Colors[offset * 4 + 2] = m_Colors[offset * 4 + 3] = objColor;

				m_sUVs[offset * 4 + 0] = new Vector3(clipDelta.xMin, clipDelta.yMax, 0);
				m_sUVs[offset * 4 + 1] = new Vector3(clipDelta.xMin, clipDelta.yMin, 0);
				m_sUVs[offset * 4 + 2] = new Vector3(clipDelta.xMax, clipDelta.yMin, 0);
				m_sUVs[offset * 4 + 3] = new Vector3(clipDelta.xMax, clipDelta.yMax, 0);

				m_dUV2s[offset * 4 + 0] = m_dUV2s[offset * 4 + 1] = m_dUV2s[offset * 4 + 2] = m_dUV2s[offset * 4 + 3] = m_DisablePP ? Vector2.right : Vector2.zero;

				// Two triangles per tile: 0,1,3 and 3,1,2.
				triangles[offset * 6 + 0] = offset * 4 + 0;
				triangles[offset * 6 + 1] = offset * 4 + 1;
				triangles[offset * 6 + 2] = offset * 4 + 3;
				
				triangles[offset * 6 + 3] = offset * 4 + 3;
				triangles[offset * 6 + 4] = offset * 4 + 1;
				triangles[offset * 6 + 5] = offset * 4 + 2;
			}
		}

		Reflect(m_Style.GetReflectType(m_State), vertices);

		m_MeshFilter.sharedMesh.Clear();

		m_MeshFilter.sharedMesh.vertices = vertices;
		m_MeshFilter.sharedMesh.uv = BuildUVs(m_sUVs, GetUV());
		m_MeshFilter.sharedMesh.uv2 = m_dUV2s;
		m_MeshFilter.sharedMesh.colors = m_Colors;
		m_MeshFilter.sharedMesh.triangles = triangles;

		m_MeshFilter.sharedMesh.bounds = new Bounds(m_Bounding.center, new Vector3(m_Bounding.width, m_Bounding.height, 0f));

		return vertices.Length;
	}

	/// <summary>
	/// Uses a shared-vertex grid of (rows+1)x(cols+1) vertices whose UVs alternate 0/1, so
	/// neighbouring tiles mirror. Here x walks rows and y walks columns. The array is sized
	/// rows*cols*4, which is at least (rows+1)*(cols+1) for rows and cols of 1 or more.
	/// </summary>
	private int BuildMeshArraysForMirroredTileMode()
	{
		var pixelRect = GetPixelRect();
		var koef = m_Style.PixelPerfect ? UICamera.pixelSize : Sprite.Scale;
		var w = pixelRect.width / koef;
		var h = pixelRect.height / koef;

		var cols = Mathf.CeilToInt(m_Bounding.width / w);
		var rows = Mathf.CeilToInt(m_Bounding.height / h);
		var arrSize = rows * cols * 4;

		var vertices = new Vector3[arrSize];
		m_Colors = new Color[arrSize];
		m_sUVs = new Vector2[arrSize];
		m_dUVs = new Vector2[arrSize];
		m_dUV2s = new Vector2[arrSize];
		var triangles = new int[rows * cols * 6];

		var objColor = GetObjectColor();

		for (int x = 0; x <= rows; ++x)
		{
			for (int y = 0; y <= cols; ++y)
			{
				var offset = x * (cols + 1) + y;

				vertices[offset] = new Vector3(m_Bounding.xMin + y * w, m_Bounding.yMin + x * h, 0);
				m_Colors[offset] = objColor;
				m_sUVs[offset] = new Vector2(y % 2 == 0 ? 0 : 1, x % 2 == 0 ? 1 : 0);

				m_dUV2s[offset] = m_DisablePP ? Vector2.right : Vector2.zero;

				if (y < cols && x < rows)
				{
					var tri_offset = (x * cols + y) * 6;

					triangles[tri_offset + 0] = offset;
					triangles[tri_offset + 1] = offset + (cols + 1);
					triangles[tri_offset + 2] = offset + 1;

					triangles[tri_offset + 3] = offset + 1;
					triangles[tri_offset + 4] = offset + (cols + 1);
					triangles[tri_offset + 5] = offset + (cols + 1) + 1;
				}
				else
				{
					// Only last-row and last-column vertices can pass the bound. They are clamped,
					// and their UV is moved toward the mirrored value by the visible fraction.
					// Example: w 30, bound 100, vertex at 120: c = 0.333, u goes from 0 to 0.667,
					// so the last tile samples 1 to 0.667.
					if (vertices[offset].x > m_Bounding.xMax)
					{
						var c = Mathf.Clamp01(1f - (vertices[offset].x - m_Bounding.xMax) / w);

						vertices[offset].x = m_Bounding.xMax;
						m_sUVs[offset].x = Mathf.Lerp(Mathf.Abs(m_sUVs[offset].x - 1), m_sUVs[offset].x, c);
					}

					if (vertices[offset].y > m_Bounding.yMax)
					{
						var c = Mathf.Clamp01(1f - (vertices[offset].y - m_Bounding.yMax) / h);

						vertices[offset].y = m_Bounding.yMax;
						m_sUVs[offset].y = Mathf.Lerp(Mathf.Abs(m_sUVs[offset].y - 1), m_sUVs[offset].y, c);
					}
				}
			}
		}

		Reflect(m_Style.GetReflectType(m_State), vertices);

		m_MeshFilter.sharedMesh.Clear();

		m_MeshFilter.sharedMesh.vertices = vertices;
		m_MeshFilter.sharedMesh.uv = BuildUVs(m_sUVs, GetUV());
		m_MeshFilter.sharedMesh.uv2 = m_dUV2s;
		m_MeshFilter.sharedMesh.colors = m_Colors;
		m_MeshFilter.sharedMesh.triangles = triangles;

		m_MeshFilter.sharedMesh.bounds = new Bounds(m_Bounding.center, new Vector3(m_Bounding.width, m_Bounding.height, 0f));

		return vertices.Length;
	}

	/// <summary>
	/// The matrix is applied in place to _Source, which rewrites m_sUVs. Unit coordinates are then
	/// mapped into the atlas rect. Example: rect (0.5,0.25,0.25,0.25) maps (1,0) to (0.75,0.25).
	/// </summary>
	protected Vector2[] BuildUVs(Vector2[] _Source, Rect _UVs)
	{
		if (m_UVMatrix != null)
		{
			for (int i = 0; i < _Source.Length; ++i)
			{
				_Source[i] = m_UVMatrix.Value.MultiplyPoint3x4(_Source[i]);
			}
		}

		for (int i = 0; i < _Source.Length; ++i)
		{
			m_dUVs[i] = new Vector2(_Source[i].x * _UVs.width + _UVs.x, _Source[i].y * _UVs.height + _UVs.y);
		}

		return m_dUVs;
	}

	/// <summary>
	/// Mirrors across the centre of m_Bounding. Example: bounding 10..110 moves x=30 to 90. Other
	/// reflect types leave vertices unchanged.
	/// </summary>
	private void Reflect(UIReflectType _Reflect, Vector3[] _Vertices)
	{
		switch(_Reflect)
		{
			case UIReflectType.Horizontal:
			{
				for(int i = 0; i < _Vertices.Length; ++i)
				{
					_Vertices[i].x = m_Bounding.xMax - _Vertices[i].x + m_Bounding.xMin;
				}
				break;
			}

			case UIReflectType.Vertical:
			{
				for (int i = 0; i < _Vertices.Length; ++i)
				{
					_Vertices[i].y = m_Bounding.yMax - _Vertices[i].y + m_Bounding.yMin;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Final node color times the style's color mask for the current state.
	/// </summary>
	protected Color GetObjectColor()
	{
		return m_Style != null ? GetColorFinal() * m_Style.GetColorMask(m_State) : GetColorFinal();
	}

	/// <summary>
	/// The opaque shader is chosen only for an RGB24 sprite with alpha approximately 1.
	/// </summary>
	protected virtual UIMaterial LoadMaterial()
	{
		var objectColor = GetObjectColor();
		var opaqueImage = IsOpaque(objectColor);
		return new UISimpleMaterial(opaqueImage ? UIShaderType.Opaque : UIShaderType.Transparent, Texture, GetAttributes());
	}

	private bool IsOpaque(Color _Color)
	{
		return Sprite.Format == TextureFormat.RGB24 && Mathf.Approximately(_Color.a, 1);
	}

	/// <summary>
	/// Marked as used implicitly; it sets the image name for the current state.
	/// </summary>
	[UsedImplicitly]
	private void ChangeSprite(string _SpriteName)
	{
		SpriteName = _SpriteName;
	}
}
