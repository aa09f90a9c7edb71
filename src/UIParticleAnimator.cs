using UnityEngine;

/// <summary>
/// A particle effect (a prefab under Resources/FX) placed at the centre of a rect and played.
/// StartSizeScale scales the effect, and so its particles, to the size the node is shown at.
/// </summary>
public class UIParticleAnimator : UINode
{
	private const string EFFECTS_PATH = "FX/";

	private GameObject m_Effect;

	public static UIParticleAnimator Create(UINode _Group, string _ID, Rect _Rect, string _Effect)
	{
		UIParticleAnimator animator = UITools.CreateObject<UIParticleAnimator>(_Group, _ID);
		animator.Create(_Rect, _Effect);
		return animator;
	}

	private void Create(Rect _Rect, string _Effect)
	{
		Create(_Rect);
		IgnoreEvents = true;

		GameObject prefab = ResourceManager.Load<GameObject>(EFFECTS_PATH + _Effect);
		if (prefab == null)
		{
			return;
		}

		m_Effect = Instantiate(prefab);
		m_Effect.transform.SetParent(transform, false);
		m_Effect.transform.localPosition = new Vector3(RectInLCS.center.x, RectInLCS.center.y, 0f);
		m_Effect.SetLayer(gameObject.layer, true);

		foreach (ParticleSystem particles in m_Effect.GetComponentsInChildren<ParticleSystem>())
		{
			particles.Play();
		}
	}

	public float StartSizeScale
	{
		get { return m_Effect != null ? m_Effect.transform.localScale.x : 1f; }
		set
		{
			if (m_Effect != null)
			{
				m_Effect.transform.localScale = new Vector3(value, value, value);
			}
		}
	}
}
