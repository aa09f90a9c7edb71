/*
 * Flashes an overlay image across this node in three waves after Spell is called. Spell records
 * the start time and rebuilds the overlay hidden and clear. Each frame, Update shows the overlay
 * and drives its alpha from the elapsed time until 1.8 s have passed, then hides it. Calling Spell
 * again during a flash replaces the overlay and restarts the timing.
 */
using System;
using UnityEngine;

public class UIMultiviewBucket : UINode
{
	private const float SPELL_WAVE_TIME = 0.6f;

	private const float SPELL_WAVE_COUNT = 3f;

	private const float SPELL_ALPHA = 0.5f;

	private UINode m_SpellNode;

	private float m_StartSpellTime;

	public static UIMultiviewBucket Create(UINode _Group, string _Name, Rect _Rect)
	{
		UIMultiviewBucket uIMultiviewBucket = UITools.CreateObject<UIMultiviewBucket>(_Group, "bucket");
		uIMultiviewBucket.Create(_Rect);
		return uIMultiviewBucket;
	}

	public void Spell()
	{
		m_StartSpellTime = Time.time;
		CreateSpellNode();
	}

	private void Update()
	{
		if (m_SpellNode.IsNotNULL())
		{
			float elapsed = Time.time - m_StartSpellTime;
			// 0.6 × 3 gives a 1.8 s flash.
			float duration = SPELL_WAVE_TIME * SPELL_WAVE_COUNT;
			bool isFlashing = elapsed < duration;
			// Deactivation runs once, on the first frame past the flash; after that the node stays
			// inactive until the next Spell.
			if (!isFlashing && m_SpellNode.gameObject.activeSelf)
			{
				m_SpellNode.gameObject.SetActive(value: false);
			}
			if (isFlashing)
			{
				if (!m_SpellNode.gameObject.activeSelf)
				{
					m_SpellNode.gameObject.SetActive(value: true);
				}
				// phase runs 0..π over the flash, so |sin(3·phase)| gives three peaks, one per 0.6 s
				// wave, each reaching alpha 0.5.
				float phase = (float)Math.PI * elapsed / duration;
				// At 0.3 s the phase is π/6, so the pulse is |sin(π/2)| = 1 and alpha is 0.5. At
				// 0.6 s the pulse is |sin(π)| = 0, the gap between waves.
				float pulse = Mathf.Abs(Mathf.Sin(SPELL_WAVE_COUNT * phase));
				m_SpellNode.SetAlpha(pulse * SPELL_ALPHA);
			}
		}
	}

	private void CreateSpellNode()
	{
		// Removing the old overlay keeps only one spell node per bucket when Spell repeats.
		if (m_SpellNode.IsNotNULL())
		{
			m_SpellNode.Remove();
		}
		UIStyle style = UIRender.GetStyle("white_pattern");
		m_SpellNode = UIImage.Create(this, "spell", base.RectInLCS, style);
		m_SpellNode.IgnoreEvents = true;
		// Starts clear and inactive; Update activates it and sets its alpha on the next frame.
		m_SpellNode.Color = Color.clear;
		m_SpellNode.gameObject.SetActive(value: false);
	}
}
