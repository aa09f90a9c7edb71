/*
 * Wraps a Unity Animation with start and finish events and measures the z extent of the object's
 * rendered geometry. PlayAnimation sets a playing flag and raises OnStartAnimation; Update polls
 * each frame and raises OnFinishAnimation once the animation stops or is gone. SelectItem only
 * relays OnSelectItem.
 */
using System;
using System.Linq;

using UnityEngine;

public class BoostWheel : MonoBehaviour {
	public event Action OnStartAnimation;
	public event Action OnFinishAnimation;
	public event Action OnSelectItem;

	private bool m_IsPlaying;

	[SerializeField]
	private Transform m_TitleMount;
	public Transform TitleMount {
		get { return m_TitleMount; }
	}

	[SerializeField]
	private Transform m_AwardMount;
	public Transform AwardMount {
		get { return m_AwardMount; }
	}

	[SerializeField]
	private ParticleSystem m_Particles;
	public ParticleSystem Particles {
		get { return m_Particles; }
	}

	[SerializeField]
	private Animation m_Animation;

	private void Update() {
		if (m_IsPlaying) {
			// Also ends the playing state if the Animation reference is lost mid-play, so the
			// finish event is still raised once.
			if (m_Animation == null || !m_Animation.isPlaying) {
				m_IsPlaying = false;
				if (OnFinishAnimation != null) {
					OnFinishAnimation();
				}
			}
		}
	}

	public void PlayAnimation() {
		if (m_Animation == null) {
			return;
		}

		//Play animation
		m_IsPlaying = true;
		m_Animation.wrapMode = WrapMode.Once;
		m_Animation.Play();
		if (OnStartAnimation != null) {
			OnStartAnimation();
		}
	}

	public void SelectItem() {
		if (OnSelectItem != null) {
			OnSelectItem();
		}
	}

	public int CalcThickness() {
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

		const float THICK_CORRECTION = 450f;
		// thick
		float min = renderers.Min(_Renderer => _Renderer.transform.TransformBounds(_Renderer.bounds).min.z);
		float max = renderers.Max(_Renderer => _Renderer.transform.TransformBounds(_Renderer.bounds).max.z);
		float thickness = Mathf.Abs(max - min);
		// Rounded up, then a fixed 450 is added: a 12.3 span yields 13 + 450 = 463.
		return Mathf.CeilToInt(thickness) + (int)THICK_CORRECTION;
	}
}
