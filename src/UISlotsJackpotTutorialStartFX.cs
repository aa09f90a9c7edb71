/*
 * Plays a jackpot tutorial star effect. The factory creates the base effect node, keeps the slot
 * item, and adds a hidden, fully transparent star image over the whole rect. After the base
 * animation, the star fades in over 0.5 s and the item's own stars are hidden. The star then fades
 * out in 0.15 s and the routine holds for 2 s more.
 */
using UnityEngine;
using System.Collections;

public class UISlotsJackpotTutorialStartFX : UISlotsFX
{
	//-----------------------------------------------------

	private UISlotsItem m_Item;
	private UINode m_Star;

	//-----------------------------------------------------

	public static UISlotsJackpotTutorialStartFX Create(UINode _Group, Rect _Rect, UISlotsItem _Item, UIStyle _StarStyle)
	{
		UISlotsJackpotTutorialStartFX instance = UITools.CreateObject<UISlotsJackpotTutorialStartFX>(_Group, "jackpot_star_fx_START");
		instance.Create(_Rect, _Item, _StarStyle);

		return instance;
	}

	private void Create(Rect _Rect, UISlotsItem _Item, UIStyle _StarStyle)
	{
		m_Item = _Item;
		Create(_Rect, "jackpot_star_fx_START", 1f, 10);

		// Star.
		m_Star = UIImage.Create(FXNode, "star", new Rect(-_Rect.size / 2f, _Rect.size), _StarStyle, false);
		m_Star.Alpha = 0f;
		m_Star.Thickness = 40;
		m_Star.gameObject.SetActive(false);
	}

	//-----------------------------------------------------

	protected override IEnumerator AnimationRoutine()
	{
		yield return base.AnimationRoutine();

		if (m_Star.IsNotNULL())
		{
			m_Star.gameObject.SetActive(true);
			yield return StarRoutine(1f, 0.5f);

			if (m_Item.IsNotNULL())
			{
				m_Item.ShowStars(false);
			}

			yield return StarRoutine(0f, 0.15f);
		}

		yield return new WaitForSeconds(2f);
	}

	public override void Stop()
	{
		if (m_Star.IsNotNULL())
		{
			// Zeroing the alpha here means a stopped effect never leaves the star visible halfway
			// through a fade.
			m_Star.Alpha = 0f;
		}

		base.Stop();
	}

	private IEnumerator StarRoutine(float _Alpha, float _Duration)
	{
		if (m_Star.IsNULL())
		{
			yield break;
		}

		float source = m_Star.Alpha;
		float target = Mathf.Clamp01(_Alpha);

		float time = 0f;
		while (time < _Duration)
		{
			yield return null;

			time += Time.deltaTime;
			// On the last frame, time/_Duration can pass 1, but Lerp clamps it, and the assignment
			// after the loop pins the exact target.
			m_Star.Alpha = Mathf.Lerp(source, target, time / _Duration);
		}

		m_Star.Alpha = target;
	}
}
