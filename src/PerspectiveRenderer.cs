using System;
using UnityEngine;

/// <summary>
/// Draws the renderer of its object with the perspective shaders, as if seen by a camera standing
/// over an anchor point of the UI: each frame the view data of that point is handed to the
/// materials. Materials are copies of the renderer's own, with the shader picked for the type and
/// the node's attributes (mask, clipping).
/// </summary>
public class PerspectiveRenderer : MonoBehaviour
{
	public PerspectiveRendererType Type = PerspectiveRendererType.Autodetection;
	public bool Sprite;
	/// <summary>
	/// Distances along the camera axis, from the model, that map to the shader's depth range.
	/// </summary>
	public float Min = -100f;
	public float Max = 100f;

	public Transform PerspectiveAnchor;
	public Vector2 PerspectiveOffset;

	private Renderer m_Renderer;
	private Material[] m_Sources;
	private UIMaterial[] m_Materials;
	private MaterialPropertyBlock m_PropertyBlock;

	private void Awake()
	{
		m_Renderer = GetComponent<Renderer>();
		m_Sources = m_Renderer != null ? m_Renderer.sharedMaterials : new Material[0];
		m_PropertyBlock = new MaterialPropertyBlock();
	}

	private void OnDestroy()
	{
		ReleaseMaterials();
	}

	/// <summary>
	/// Builds the materials again for these attributes.
	/// </summary>
	public void LoadMaterials(UIAttribute[] _Attributes)
	{
		if (m_Renderer == null)
		{
			return;
		}

		ReleaseMaterials();

		m_Materials = new UIMaterial[m_Sources.Length];
		Material[] materials = new Material[m_Sources.Length];
		for (int i = 0; i < m_Sources.Length; i++)
		{
			Material source = m_Sources[i] != null ? new Material(m_Sources[i]) : null;
			m_Materials[i] = UIRender.AllocMaterial(PerspectiveUtility.LoadMaterial(source, Type, Sprite, _Attributes));
			materials[i] = m_Materials[i].Material;
		}
		m_Renderer.sharedMaterials = materials;
	}

	public void SetColor(Color _Color)
	{
		if (m_Renderer == null)
		{
			return;
		}

		m_Renderer.GetPropertyBlock(m_PropertyBlock);
		m_PropertyBlock.SetColor("_Color", _Color);
		m_Renderer.SetPropertyBlock(m_PropertyBlock);
	}

	public void SetTexture(Texture _Texture)
	{
		if (m_Renderer == null)
		{
			return;
		}

		m_Renderer.GetPropertyBlock(m_PropertyBlock);
		m_PropertyBlock.SetTexture("_MainTex", _Texture);
		m_Renderer.SetPropertyBlock(m_PropertyBlock);
	}

	private void OnWillRenderObject()
	{
		if (m_Renderer == null || UICamera.instance == null)
		{
			return;
		}

		Vector2 anchor = PerspectiveAnchor != null ? (Vector2)PerspectiveAnchor.TransformPoint(PerspectiveOffset) : PerspectiveOffset;
		PerspectiveData data = PerspectiveUtility.Perspective(UICamera.Camera, Min, Max, transform.position, anchor, anchor);

		m_Renderer.GetPropertyBlock(m_PropertyBlock);
		m_PropertyBlock.SetFloat("_PerspectiveMin", data.Min);
		m_PropertyBlock.SetFloat("_PerspectiveMax", data.Max);
		m_PropertyBlock.SetMatrix("_PerspectiveView", data.ViewMatrix);
		m_PropertyBlock.SetVector("_PerspectivePosition", data.ViewPosition);
		m_Renderer.SetPropertyBlock(m_PropertyBlock);

		if (m_Materials != null)
		{
			foreach (UIMaterial material in m_Materials)
			{
				if (material != null)
				{
					material.Apply();
				}
			}
		}
	}

	private void ReleaseMaterials()
	{
		if (m_Materials == null)
		{
			return;
		}

		foreach (UIMaterial material in m_Materials)
		{
			UIRender.DeallocMaterial(material);
		}
		m_Materials = null;
	}
}
