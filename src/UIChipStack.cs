/*
 * Shows a stack of chip images that can fly together from one point to another. Chips are kept in
 * a pool that can be pre-filled in Create, and m_ChipsCount counts how many pool entries are in
 * use. CreateChips claims or adds chips and gives each a style. MoveChips animates the chips in
 * use with an optional stagger. DeleteChips hides the whole pool and cancels any running movement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIChipStack : UINode
{
	#region PRIVATE_VARIABLES
	private const float CHIPS_FLY_DELAY = 0.07f;
	private const float CHIPS_FLY_TIME = 0.4f;

	/// <summary>
	/// Number of chips in use, always the first m_ChipsCount entries of m_Chips. Entries beyond it
	/// stay in the pool but are inactive.
	/// </summary>
	private int m_ChipsCount = 0;
	private readonly List<UIImage> m_Chips = new List<UIImage>();
	#endregion

	#region CREATE_METHODS
	public static UIChipStack Create(UINode _Group, Rect _Rect, int _ChipCacheSize = 0)
	{
		UIChipStack _Node = UITools.CreateObject<UIChipStack>(_Group, "chips_stack");
		_Node.Create(_Rect, _ChipCacheSize);
		return _Node;
	}

	public Transform ChipTransform
	{
		get
		{
			// The first pooled chip's transform, or null when the pool is empty. That chip may be
			// inactive if no chips are in use.
			return m_Chips.Count > 0 ? m_Chips[0].transform : null;
		}
	}

	public void Create(Rect _Rect, int _ChipCacheSize)
	{
		base.Create(_Rect);

		for (int i = 0; i < _ChipCacheSize; ++i)
		{
			// Pre-created chips have no style and stay inactive until CreateChips claims them.
			// Each is a 32×32 image centred on the node's origin.
			m_Chips.Add(UIImage.Create(this, "chip",  new Rect(RectInLCS.x - 16, RectInLCS.y - 16, 32, 32), null));
			m_Chips[i].gameObject.SetActive(false);
		}
	}

	public void CreateChips(List<string> _ChipStyles)
	{
		foreach (string styleName in _ChipStyles)
		{
			UIStyle chipStyle = UIRender.GetStyle(styleName);
			Rect chipStartRect = new Rect(RectInLCS.x - 16, RectInLCS.y - 16, 32, 32);

			// Pool entries are reused in order before new images are created. The pool grows to
			// the largest number of chips ever in use at once.
			if (m_ChipsCount < m_Chips.Count)
			{
				m_Chips[m_ChipsCount].gameObject.SetActive(true);
				m_Chips[m_ChipsCount].ImageStyle = chipStyle;
				m_Chips[m_ChipsCount].Rect = chipStartRect;
			}
			else
			{
				UIImage chip = UIImage.Create(this, "chip",  chipStartRect, chipStyle);
				m_Chips.Add(chip);
			}

			++m_ChipsCount;
		}
	}

	public void MoveChips(Vector3 _StartPos, Vector3 _EndPos, float _StartAlpha, float _EndAlpha, bool _WithDelay, bool _DeleteAfterMove)
	{
		StartCoroutine(MoveChipsCoroutine(_StartPos, _EndPos, _StartAlpha, _EndAlpha, _WithDelay, _DeleteAfterMove));
	}

	public void DeleteChips()
	{
		// Stopping all coroutines also cancels any chips in flight, leaving them wherever they
		// were.
		StopAllCoroutines();

		foreach (UINode chip in m_Chips)
			chip.gameObject.SetActive(false);

		m_ChipsCount = 0;
	}

	public void Reset()
	{
		foreach (UINode chip in m_Chips)
			chip.Rect = new Rect(RectInLCS.x - 16, RectInLCS.y - 16, 32, 32);
	}
	#endregion

	#region PRIVATE_METHODS
	private IEnumerator MoveChipsCoroutine(Vector3 _StartPos, Vector3 _EndPos, float _StartAlpha, float _EndAlpha, bool _WithDelay, bool _DeleteAfterMove)
	{
		// Chip i starts after i × 0.07 s when staggered. Since all chips fly for the same 0.4 s,
		// waiting on the last one covers the whole stack: with 5 chips, about 0.28 + 0.4 = 0.68 s.
		for (int i = 0; i < m_ChipsCount; ++i)
		{
			if (i != m_ChipsCount - 1)
			{
				StartCoroutine(
					MoveChipCoroutine(m_Chips[i], _StartPos, _EndPos, _StartAlpha, _EndAlpha, CHIPS_FLY_TIME, _WithDelay ? CHIPS_FLY_DELAY * i : 0)
				);
			}
			else
			{
				yield return StartCoroutine(
					MoveChipCoroutine(m_Chips[i], _StartPos, _EndPos, _StartAlpha, _EndAlpha, CHIPS_FLY_TIME, _WithDelay ? CHIPS_FLY_DELAY * i : 0)
				);
			}
		}

		// One more frame is waited before the optional delete.
		yield return null;

		if (_DeleteAfterMove)
		{
			DeleteChips();
		}
	}

	private IEnumerator MoveChipCoroutine(UINode _Chip, Vector3 _StartPos, Vector3 _EndPos, float _StartAlpha, float _EndAlpha, float _AnimTime, float _Delay = 0f)
	{
		if (_Delay > 0)
		{
			yield return new WaitForSeconds(_Delay);
		}

		// The chip jumps to the start only after its delay, so during the stagger it stays where
		// it was.
		_Chip.transform.localPosition = new Vector3(_StartPos.x, _StartPos.y, _Chip.transform.localPosition.z);
		_Chip.SetAlpha(_StartAlpha);

		float time = 0f;
		// Position and alpha ease out together. A final snap after the loop sets the exact end
		// values, even if the last frame passed _AnimTime.
		while (time <= _AnimTime)
		{
			float progress = Mathf.Clamp01(time / _AnimTime);
			float curPosX = Utility.EaseOutQuadFunc(_StartPos.x, _EndPos.x, progress);
			float curPosY = Utility.EaseOutQuadFunc(_StartPos.y, _EndPos.y, progress);
			_Chip.transform.localPosition = new Vector3(curPosX, curPosY, _Chip.transform.localPosition.z);

			float curAlpha = Utility.EaseOutQuadFunc(_StartAlpha, _EndAlpha, progress);
			_Chip.SetAlpha(curAlpha);

			yield return new WaitForEndOfFrame();

			time += Time.deltaTime;
		}

		_Chip.transform.localPosition = new Vector3(_EndPos.x, _EndPos.y, _Chip.transform.localPosition.z);
		_Chip.SetAlpha(_EndAlpha);
	}
	#endregion
}
