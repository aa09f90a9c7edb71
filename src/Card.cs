using System;
using UnityEngine;
using GameActions;

/// <summary>
/// A 3D playing card of a table, taken from and given back to its CardStore. Its face shows the
/// sprite of its CardInfo; with no info the card lies face down. The card queues its own moves in
/// its action pool and tells its hand when it comes to rest at its place.
/// </summary>
public class Card : MonoBehaviour
{
	#region Nested

	/// <summary>
	/// A sprite of the UI atlas drawn by a 3D material: the material gets the atlas texture and the
	/// sprite's rect in it once the atlas holds the sprite.
	/// </summary>
	public class CardSprite
	{
		private Action m_OnLoaded;

		public Material SpriteMaterial;

		public UIAtlasRect Sprite { get; private set; }

		/// <summary>
		/// The sprite's UV rect in the atlas texture.
		/// </summary>
		public Rect Rect { get; private set; }

		/// <summary>
		/// Asks the atlas for the sprite of the style _StyleName; _OnLoaded runs each time the
		/// sprite becomes valid, so the material follows the atlas when it is rebuilt.
		/// </summary>
		public void SetSprite(string _StyleName, Action _OnLoaded)
		{
			OnDestroy();
			m_OnLoaded = _OnLoaded;

			UIStyle style = UIRender.GetStyle(_StyleName);
			if (style == null)
				return;

			var state = style.GetStyleState(UIStyleStateType.Normal);
			if (!string.IsNullOrEmpty(state.ImageName) || state.SpriteRequest != null)
				AtlasManager.instance.Register(state.ImageName, state.ScaleMode, state.SpriteRequest, OnSpriteUpdate, false, UISuffix.None);
		}

		/// <summary>
		/// Lets the sprite go; the material keeps what it last showed.
		/// </summary>
		public void OnDestroy()
		{
			AtlasManager.instance.Unregister(OnSpriteUpdate);
			if (Sprite != null)
			{
				Sprite.OnValidChanged -= OnSpriteUpdate;
				Sprite.LinkCounter--;
			}
			Sprite = null;
		}

		private void OnSpriteUpdate(UIAtlasRect _Sprite)
		{
			if (Sprite != _Sprite)
			{
				if (Sprite != null)
				{
					Sprite.OnValidChanged -= OnSpriteUpdate;
					Sprite.LinkCounter--;
				}
				Sprite = _Sprite;
				if (Sprite != null)
				{
					Sprite.OnValidChanged += OnSpriteUpdate;
					Sprite.LinkCounter++;
				}
			}

			if (Sprite == null || !Sprite.Valid)
				return;

			Rect = Sprite.UVs;
			if (m_OnLoaded != null && SpriteMaterial != null)
				m_OnLoaded();
		}
	}

	#endregion

	#region Inspector Variables

	[SerializeField] Renderer m_Renderer = null;

	#endregion

	#region Values

	private CardInfo m_Info;
	private CardSprite m_FaceSprite = new CardSprite();
	private CardSprite m_BackSprite = new CardSprite();
	private GameActionsPool m_ActionsPool;
	private float m_Highlight;
	private float m_Shadow;
	private Coroutine m_HighlightCoroutine;
	private Coroutine m_ShadowCoroutine;

	#endregion

	#region Properties

	/// <summary>
	/// The store the card came from and goes back to.
	/// </summary>
	public CardStore Store { get; set; }

	/// <summary>
	/// The face shown; null while the card lies face down.
	/// </summary>
	public CardInfo Info
	{
		get { return m_Info; }
		set
		{
			m_Info = value;
			if (value != null)
				ShowSprite(m_FaceSprite, 0, value.ToString());
		}
	}

	/// <summary>
	/// The card lies still at its place and no animation moves it.
	/// </summary>
	public bool Static { get; set; }

	/// <summary>
	/// The card is seen in its hand (it is not still in the dealer's fingers).
	/// </summary>
	public bool ViewInHand { get; set; }

	public GameActionsPool ActionsPool
	{
		get
		{
			if (m_ActionsPool == null)
				m_ActionsPool = gameObject.AddComponent<GameActionsPool>();
			return m_ActionsPool;
		}
	}

	public AnimationCard AnimationCard { get { return GetComponent<AnimationCard>(); } }

	public event Action<Card> OnPlaced;

	#endregion

	#region Operations

	/// <summary>
	/// Shows the back style on the card's back material.
	/// </summary>
	public void SetBack(CardSet.CardBackStyle _Style)
	{
		ShowSprite(m_BackSprite, 1, _Style.StyleName);
	}

	/// <summary>
	/// The card comes to rest at its place: it shows again and its hand is told.
	/// </summary>
	public void Place()
	{
		gameObject.SetActive(true);
		Static = true;
		if (OnPlaced != null)
			OnPlaced(this);
	}

	/// <summary>
	/// A hand mesh (the dealer's fingers) takes the look of this card.
	/// </summary>
	public void CopyMaterials(SkinnedMeshRenderer _Mesh)
	{
		if (_Mesh != null && m_Renderer != null)
			_Mesh.sharedMaterials = m_Renderer.sharedMaterials;
	}

	/// <summary>
	/// Gives the card back to its store; without a store it is destroyed.
	/// </summary>
	public void Utilize()
	{
		OnPlaced = null;
		if (m_ActionsPool != null)
			m_ActionsPool.Reset();

		if (Store != null)
			Store.UtilizeCard(this);
		else
			Destroy(gameObject);
	}

	/// <summary>
	/// Lights the face up (it belongs to the shown combination) or back down, fading the face
	/// material's "_Highlight" over _Duration.
	/// </summary>
	public void SetHighlight(bool _Highlight, float _Duration = 0f)
	{
		FadeFace(ref m_HighlightCoroutine, "_Highlight", m_Highlight, _Highlight ? 1f : 0f, _Duration, _Value => m_Highlight = _Value);
	}

	/// <summary>
	/// Darkens the face (it is out of the shown combination) or lifts the shade, fading the face
	/// material's "_Shadow" over _Duration.
	/// </summary>
	public void SetShadow(bool _Shadow, float _Duration = 0f)
	{
		FadeFace(ref m_ShadowCoroutine, "_Shadow", m_Shadow, _Shadow ? 1f : 0f, _Duration, _Value => m_Shadow = _Value);
	}

	private void FadeFace(ref Coroutine _Running, string _Property, float _From, float _To, float _Duration, Action<float> _Store)
	{
		if (_Running != null)
			StopCoroutine(_Running);
		_Running = null;

		Action<float> apply = _Value =>
		{
			_Store(_Value);
			if (m_Renderer != null && m_Renderer.materials.Length > 0)
				m_Renderer.materials[0].SetFloat(_Property, _Value);
		};

		if (_Duration <= 0f || !gameObject.activeInHierarchy)
			apply(_To);
		else
			_Running = StartCoroutine(Coroutines.Update(_Phase => apply(Mathf.Lerp(_From, _To, _Phase)), _Duration));
	}

	private void ShowSprite(CardSprite _Sprite, int _MaterialIndex, string _StyleName)
	{
		if (m_Renderer == null || m_Renderer.materials.Length <= _MaterialIndex)
			return;

		_Sprite.SpriteMaterial = m_Renderer.materials[_MaterialIndex];
		_Sprite.SetSprite(_StyleName, () =>
		{
			_Sprite.SpriteMaterial.SetVector("_MainTex_Mat", _Sprite.Rect.ToVector4());
			_Sprite.SpriteMaterial.SetTexture("_MainTex", _Sprite.Sprite.Atlas.Texture);
		});
	}

	private void OnDestroy()
	{
		m_FaceSprite.OnDestroy();
		m_BackSprite.OnDestroy();
	}

	#endregion
}
