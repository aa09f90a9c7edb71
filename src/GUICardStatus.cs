/*
 * Drives a score display through its text, a sliding position, a grow or shrink animation, a
 * material chosen by hand state, and a fade. Goto sets a target that Update eases toward.
 * SetScores starts the size animation, which Update then steps. UpdateStyle and SetAlpha choose
 * between two material sets built in Awake, so Awake must run before any other method.
 */
using UnityEngine;

public class GUICardStatus : MonoBehaviour
{
	[SerializeField] bool m_Right;
	[SerializeField] Material m_DefaultMaterial;
	[SerializeField] Material m_RedMaterial;
	[SerializeField] Material m_GreenMaterial;
	[SerializeField] Material m_YellowMaterial;
	[SerializeField] Material m_DarkMaterial;
	[SerializeField] Transform m_TextPlaceShort;
	[SerializeField] Transform m_TextPlaceLong;
	[SerializeField] Color m_DefaultColor;
	[SerializeField] Color m_BjColor;
	[SerializeField] Shader m_TextShader;
	TextMesh m_Text;
	Material[] m_CustomMaterials;
	Material[] m_SharedMaterials;
	SkinnedMeshRenderer m_MeshRenderer;
	Vector3 m_LastTarget;
	Vector3 m_SrcPos;
	float m_StartTime;
	float m_Alpha = 1;
	bool m_Custom;

	Animation m_Aniamtion;
	bool m_GrowUp;
	float m_StartGrowTime;
	bool m_Animating;

	void Awake ()
	{
		m_Text = GetComponentInChildren<TextMesh>();
		m_Text.GetComponent<MeshRenderer>().sharedMaterial.shader = m_TextShader;

		m_MeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
		m_SharedMaterials = m_MeshRenderer.sharedMaterials;
		// Copies of the first two renderer materials, so the mesh needs at least two; fading
		// writes only to these copies.
		m_CustomMaterials = new Material[]
		{
			new Material(m_SharedMaterials[0]),
			new Material(m_SharedMaterials[1])
		};
		m_MeshRenderer.materials = m_SharedMaterials;

		m_Aniamtion = GetComponent<Animation>();
	}

	void Update ()
	{
		UpdateAnimation();

		if (transform.position != m_LastTarget)
		{
			// Position eases linearly over 0.1 s, e.g. 0.05 s after Goto t is 0.5 and the display
			// sits halfway. At t = 1 it equals the target and this branch stops.
			float t = Mathf.Clamp01 ((Time.time - m_StartTime) / 0.1f);
			transform.position = Vector3.Lerp (m_SrcPos, m_LastTarget, t);
		}
	}

	public void Goto(Vector3 _Pos, bool _Instant)
	{
		// A repeat call with the current target returns here, neither restarting the timer nor
		// applying _Instant.
		if (m_LastTarget == _Pos) return;

		m_SrcPos = transform.position;
		m_LastTarget = _Pos;
		m_StartTime = Time.time;

		if(_Instant) transform.position = _Pos;
	}

	public void SetScores (string _Scores)
	{
		m_Text.text = _Scores;

		// More than two characters selects the long layout, e.g. "21" stays short while "7/17"
		// grows. Only a change of layout restarts the animation.
		bool growUp = _Scores.Length > 2;
		if (m_GrowUp != growUp)
		{
			m_Animating = true;
			m_GrowUp = growUp;
			m_StartGrowTime = Time.time;
			UpdateAnimation();
		}

		if (growUp)
		{
			m_Text.transform.position = m_TextPlaceLong.position;
		}
		else
		{
			m_Text.transform.position = m_TextPlaceShort.position;
		}
	}

	public void UpdateStyle(BlackjackHandState _State, bool _Opponent, bool _Dealer)
	{
		Material normal = m_DefaultMaterial;
		switch (_State)
		{
			case BlackjackHandState.SEVENS:
			case BlackjackHandState.BJ_ROYAL: normal = m_DarkMaterial; break;
			case BlackjackHandState.BJ: normal = m_YellowMaterial; break;
			case BlackjackHandState.BUST:
			case BlackjackHandState.LOSE: normal = _Dealer ? m_RedMaterial : m_DarkMaterial; break;
			case BlackjackHandState.WIN: normal = _Dealer ? m_DefaultMaterial : m_GreenMaterial; break;
			case BlackjackHandState.PLAYING:
			case BlackjackHandState.DEAL: normal = m_DefaultMaterial; break;
			case BlackjackHandState.DRAW: normal = m_DarkMaterial; break;
		}

		// Slot 0 of the shared array takes the chosen material, and the custom set gets a fresh
		// copy carrying the current alpha, so both sets stay in step. Unlisted states keep the
		// default material.
		m_SharedMaterials[0] = normal;
		m_CustomMaterials[0] = new Material(normal);
		m_CustomMaterials[0].SetFloat("_Alpha", m_Alpha);

		if(m_Custom) m_MeshRenderer.materials = m_CustomMaterials;
		else m_MeshRenderer.materials = m_SharedMaterials;

		UpdateTextColor(_State);
	}

	public void SetAlpha(float _Alpha)
	{
		if(m_Alpha == _Alpha) return;
		m_Alpha = _Alpha;

		UpdateTextAlpha(_Alpha);

		// Near-opaque values return to the shared materials. Any other alpha fades copy 0 through
		// its _Alpha property and copy 1 through its color.
		if(Mathf.Approximately(1, _Alpha))
		{
			m_Custom = false;
			m_MeshRenderer.materials = m_SharedMaterials;
		}
		else
		{
			m_Custom = true;
			m_CustomMaterials[0].SetFloat("_Alpha", _Alpha);

			Color c = m_CustomMaterials[1].color;
			m_CustomMaterials[1].color = new Color(c.r, c.g, c.b, _Alpha);

			m_MeshRenderer.materials = m_CustomMaterials;
		}
	}

	void UpdateAnimation()
	{
		if(m_Animating)
		{
			// The text is hidden while growing and visible while shrinking; a finished grow shows
			// it again.
			if(m_Text.gameObject.activeSelf != !m_GrowUp) m_Text.gameObject.SetActive(!m_GrowUp);
			float t = Mathf.Clamp01((Time.time - m_StartGrowTime) / m_Aniamtion.clip.length);
			if(Mathf.Approximately(1, t))
			{
				m_Animating = false;
				if(m_GrowUp) m_Text.gameObject.SetActive(true);
			}

			// Shrinking reverses t, e.g. t 0.25 becomes 0.75.
			if(!m_GrowUp) t = 1 - t;
			m_Aniamtion.clip.SampleAnimation(gameObject, t);
		}
	}

	void UpdateTextColor(BlackjackHandState _State)
	{
		switch(_State)
		{
			case BlackjackHandState.BJ: m_Text.color = m_BjColor; UpdateTextAlpha(m_Alpha); break;
			// Assigning a preset color overwrites alpha, so the current fade is reapplied.
			default: m_Text.color = m_DefaultColor; UpdateTextAlpha(m_Alpha); break;
		}
	}

	void UpdateTextAlpha(float _Alpha)
	{
		Color c = m_Text.color;
		m_Text.color = new Color(c.r, c.g, c.b, _Alpha);
	}
}
