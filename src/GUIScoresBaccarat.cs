/*
 * Drives the baccarat hand-score display: an Animator switches between a logo and the score panel,
 * and two ScoreView objects show the player and banker totals. Each ScoreView cross-fades its
 * number between two TextMesh objects and tints the second material of its mesh. It runs its
 * coroutines on the owning MonoBehaviour and stops its previous text or color routine before
 * starting another, so at most one of each runs. Awake sets the animator speed and initialises
 * both views, which must happen before SetHandScore or Highlight is called.
 */
using System.Collections;
using UnityEngine;

public class GUIScoresBaccarat : MonoBehaviour
{
	private const string LOGO_TRIGGER	= "Logo";
	private const string SCORE_TRIGGER	= "Score";

	[SerializeField]
	private Animator	m_Animator		= null;
	[SerializeField]
	private Shader		m_TextShader	= null;

	/// <summary>
	/// Tint for a highlighted side; m_MainColor is used otherwise.
	/// </summary>
	[SerializeField]
	private Color		m_WinColor;
	[SerializeField]
	private Color		m_MainColor;

	[SerializeField]
	private ScoreView	m_PlayerScore	= null;
	[SerializeField]
	private ScoreView	m_BankerScore	= null;

	#region ScoreView

	/// <summary>
	/// One side's display, configured in the inspector: a visible text, a fading copy of the old
	/// text, and a tinted mesh.
	/// </summary>
	[System.Serializable]
	private class ScoreView
	{
		[SerializeField]
		private MeshRenderer	m_MeshRenderer			= null;
		[SerializeField]
		private TextMesh		m_TextMesh				= null;
		[SerializeField]
		private TextMesh		m_TextMeshAnimating		= null;

		private Material		m_MeshMaterial		= null;
		/// <summary>
		/// Host for coroutines, since ScoreView itself is not a MonoBehaviour.
		/// </summary>
		private MonoBehaviour	m_MonoBehaviour		= null;
		private IEnumerator		m_TextRoutine		= null;
		private IEnumerator		m_MaterialRoutine	= null;

		public void Init(MonoBehaviour _MonoBehaviour, Shader _TextShader)
		{
			m_MonoBehaviour = _MonoBehaviour;
			// Renderer.materials returns per-renderer instances, so tinting index 1 affects only
			// this mesh.
			m_MeshMaterial = m_MeshRenderer.materials[1];
			// Setting the shader on sharedMaterial changes it for every object that shares that
			// material asset.
			m_TextMesh.GetComponent<Renderer>().sharedMaterial.shader = _TextShader;
			m_TextMeshAnimating.GetComponent<Renderer>().sharedMaterial.shader = _TextShader;

			HideScore(true);
		}

		public void HideScore(bool _Instant)
		{
			if (m_TextRoutine != null)
				m_MonoBehaviour.StopCoroutine(m_TextRoutine);

			if (_Instant)
			{
				m_TextMesh.text = string.Empty;
				m_TextMeshAnimating.text = string.Empty;
				m_TextMesh.color = new Color(m_TextMesh.color.r, m_TextMesh.color.g, m_TextMesh.color.b, 0);
				m_TextMeshAnimating.color = new Color(m_TextMesh.color.r, m_TextMesh.color.g, m_TextMesh.color.b, 0);
			}
			else
			{
				m_MonoBehaviour.StartCoroutine(m_TextRoutine = HideTextRoutine(0.1f));
			}
		}

		public void SetScore(int _Score)
		{
			if (m_TextRoutine != null)
				m_MonoBehaviour.StopCoroutine(m_TextRoutine);

			m_MonoBehaviour.StartCoroutine(m_TextRoutine = ChangeTextRoutine(_Score, 0.25f));
		}

		public void Highlight(Color _Color, float _Time = 0)
		{
			if (m_MaterialRoutine != null)
				m_MonoBehaviour.StopCoroutine(m_MaterialRoutine);

			if (m_MeshMaterial != null)
			{
				if (_Time <= 0f)
				{
					m_MeshMaterial.color = _Color;
				}
				else
				{
					m_MonoBehaviour.StartCoroutine(m_MaterialRoutine = ChangeColor(_Color, _Time));
				}
			}
		}

		#region Coruotines

		IEnumerator ChangeTextRoutine(int _Value, float _Lenght)
		{
			// When the same value is already fully visible, the old copy is just hidden; the same
			// value mid-fade restarts the cross-fade.
			if (m_TextMesh.text.Equals(_Value.ToString()))
			{
				if (Mathf.Approximately(m_TextMesh.color.a, 1f))
				{
					m_TextMeshAnimating.color = new Color(m_TextMesh.color.r, m_TextMesh.color.g, m_TextMesh.color.b, 0);
					yield break;
				}
			}

			// The old text moves to the animating mesh at its current alpha and the new value
			// starts transparent. Over _Lenght seconds the new text eases in and the old eases
			// out; with 0.25 s, t is 0.5 at 0.125 s.
			m_TextMeshAnimating.text = m_TextMesh.text;
			m_TextMeshAnimating.color = new Color(m_TextMesh.color.r, m_TextMesh.color.g, m_TextMesh.color.b, m_TextMesh.color.a);
			m_TextMesh.text = _Value.ToString();
			m_TextMesh.color = new Color(m_TextMesh.color.r, m_TextMesh.color.g, m_TextMesh.color.b, 0);

			float animatingStartAlpha = m_TextMeshAnimating.color.a;
			float start = Time.time;

			while (true)
			{
				float t = Mathf.Clamp01((Time.time - start) / _Lenght);

				m_TextMesh.color = new Color(m_TextMesh.color.r, m_TextMesh.color.g, m_TextMesh.color.b, Utility.EaseInOutQuad(0f, 1f, t));
				m_TextMeshAnimating.color = new Color(m_TextMeshAnimating.color.r, m_TextMeshAnimating.color.g, m_TextMeshAnimating.color.b, Utility.EaseInOutQuad(animatingStartAlpha, 0f, t));

				// The loop ends on the frame t clamps to 1, so the final alphas are exactly 1 and
				// 0.
				if (Mathf.Approximately(t, 1f))
				{
					break;
				}

				yield return null;
			}
		}

		IEnumerator HideTextRoutine(float _Lenght)
		{
			m_TextMeshAnimating.text = string.Empty;
			m_TextMeshAnimating.color = new Color(m_TextMesh.color.r, m_TextMesh.color.g, m_TextMesh.color.b, 0);

			float start = Time.time;

			while (true)
			{
				float t = Mathf.Clamp01((Time.time - start) / _Lenght);

				m_TextMesh.color = new Color(m_TextMesh.color.r, m_TextMesh.color.g, m_TextMesh.color.b, Utility.EaseInOutQuad(1f, 0f, t));

				if (Mathf.Approximately(t, 1f))
				{
					break;
				}

				yield return null;
			}

			// The text is cleared only after a full fade; if SetScore stops this midway, the text
			// is overwritten there instead.
			m_TextMesh.text = string.Empty;
		}

		IEnumerator ChangeColor(Color _Color, float _Time)
		{
			float start = Time.time;
			Color startColor = m_MeshMaterial.color;

			// Does nothing when the material already has the target color.
			if (startColor.Equals(_Color))
			{
				yield break;
			}

			while (true)
			{
				float t = Mathf.Clamp01((Time.time - start) / _Time);
				float phase = EaseFunction.EaseOut.Get(t);

				m_MeshMaterial.color = Color.Lerp(startColor, _Color, phase);
				

				if (Mathf.Approximately(t, 1f))
				{
					break;
				}

				yield return null;
			}
		}

		#endregion
	}

	#endregion

	#region Logo

	public void ShowLogo(bool _Instant)
	{
		// Showing the logo also hides both scores.
		HideHandScores(_Instant);

		// Clears both triggers first so an earlier, unconsumed trigger cannot fire after this one.
		ResetTriggers();
		m_Animator.SetBool("Instant", _Instant);
		m_Animator.SetTrigger(LOGO_TRIGGER);
	}

	#endregion

	#region ShowScores

	public void ShowScores(bool _Instant)
	{
		// Resets both scores to m_MainColor instantly, because the time is 0.
		Highlight(false, false);
	
		ResetTriggers();
		m_Animator.SetBool("Instant", _Instant);
		m_Animator.SetTrigger(SCORE_TRIGGER);
	}

	#endregion

	public void SetHandScore(int _Score, bool _Player)
	{
		if (_Player)
		{
			m_PlayerScore.SetScore(_Score);
		}
		else
		{
			m_BankerScore.SetScore(_Score);
		}
	}
	
	public void Highlight(bool _Player, bool _Banker, float _Time = 0)
	{
		m_PlayerScore.Highlight(_Player ? m_WinColor : m_MainColor, _Time);
		m_BankerScore.Highlight(_Banker ? m_WinColor : m_MainColor, _Time);
	}

	#region Utility

	private void HideHandScores(bool _Instant)
	{
		m_PlayerScore.HideScore(_Instant);
		m_BankerScore.HideScore(_Instant);
	}

	private void ResetTriggers()
	{
		m_Animator.ResetTrigger(LOGO_TRIGGER);
		m_Animator.ResetTrigger(SCORE_TRIGGER);
	}

	#endregion

	#region Unity

	private void Awake()
	{
		// Plays every state of the animator at 1.3 times normal speed.
		m_Animator.speed = 1.3f;

		m_PlayerScore.Init(this, m_TextShader);
		m_BankerScore.Init(this, m_TextShader);
	}

	#endregion
}
