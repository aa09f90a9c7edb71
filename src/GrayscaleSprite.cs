/*
 * Pushes the animatable m_Phase value into the renderer's material as "_Phase" through a
 * MaterialPropertyBlock before each render, in edit mode as well. Awake and Reset cache the shader
 * ID and the Renderer. OnWillRenderObject then reads the existing block, sets the float only when
 * the phase changed, and writes the block back.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GrayscaleSprite : MonoBehaviour
{
	#region Fields

	[SerializeField]
	[AnimationProperty("Phase")]
	[Range(0.0f, 1.0f)]
	private float m_Phase;

	/// <summary>
	/// Null before the first render, so the phase is set at least once even when it is 0.
	/// </summary>
	private float? m_PrevPhase;
	private int m_MaterialPhaseID;
	private Renderer m_Renderer;
	private MaterialPropertyBlock m_PropertyBlock;

	#endregion

	#region Properties

	private MaterialPropertyBlock PropertyBlock { get { return m_PropertyBlock ?? (m_PropertyBlock = new MaterialPropertyBlock()); } }

	#endregion

	#region Methods

	private void Initialize()
	{
		m_MaterialPhaseID = Shader.PropertyToID("_Phase");
		m_Renderer = GetComponent<Renderer>();
	}
	private void Awake()
	{
		Initialize();
	}
	private void Reset()
	{
		Initialize();
	}
	private void OnWillRenderObject()
	{
		if (m_Renderer == null)
		{
			return;
		}
		m_Renderer.GetPropertyBlock(PropertyBlock);
		if (m_PrevPhase.HasValue == false || !Mathf.Approximately(m_PrevPhase.Value, m_Phase))
		{
			m_PrevPhase = m_Phase;
			PropertyBlock.SetFloat(m_MaterialPhaseID, m_Phase);
		}
		m_Renderer.SetPropertyBlock(PropertyBlock);
	}

	#endregion
}
