using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pick bonus: the player taps items one at a time. The server has already decided the rewards:
/// the n-th pick gets the n-th reward, whichever item it is. A pick that is not a good guess, or
/// that leaves no reveals, ends the game: the items left are opened with the rewards not picked,
/// and the bonus finishes FinishDelay seconds later.
/// </summary>
public class UISlotsBonusSelect : UISlotsBonus
{
	#region -------------------------------------------- Constants

	private const float SHOW_ITEM_DELAY = 0.1f;
	private const float OPEN_REWARD_DELAY = 1f;

	#endregion

	#region -------------------------------------------- Fields

	private readonly List<IUISlotsBonusItem> m_BonusItems = new List<IUISlotsBonusItem>();
	private readonly List<IUISlotsBonusItem> m_SelectedItems = new List<IUISlotsBonusItem>();
	private int m_LastRewardInfoIndex = -1;
	private bool m_Finishing;

	#endregion

	#region -------------------------------------------- Properties

	public List<IUISlotsBonusItem> BonusItems { get { return m_BonusItems; } }

	public int SelectedItemsCount { get { return m_SelectedItems.Count; } }

	/// <summary>
	/// The index in RewardInfos of the last reward given, -1 before the first pick.
	/// </summary>
	protected int LastRewardInfoIndex { get { return m_LastRewardInfoIndex; } }

	/// <summary>
	/// Seconds between the last pick and the end of the bonus.
	/// </summary>
	protected virtual float FinishDelay { get { return 3f; } }

	#endregion

	#region -------------------------------------------- Picks

	/// <summary>
	/// Shows the items one after another, GetDelayForShowItem apart.
	/// </summary>
	protected void ShowBonusItems()
	{
		float delay = GetDelayForShowItem();
		for (int i = 0; i < m_BonusItems.Count; i++)
		{
			if (m_BonusItems[i] == null)
				continue;
			m_BonusItems[i].Reset(i);
			m_BonusItems[i].Show(delay * i);
		}
	}

	protected virtual float GetDelayForShowItem()
	{
		return SHOW_ITEM_DELAY;
	}

	/// <summary>
	/// The item at _Index gets the next reward. An item picked twice (an item, not an index: a
	/// conveyer puts new items in old places), or a pick after the game has ended or when no
	/// reward is left, is ignored.
	/// </summary>
	protected void DoSelect(int _Index)
	{
		if (m_Finishing || _Index < 0 || _Index >= m_BonusItems.Count)
			return;
		IUISlotsBonusItem item = m_BonusItems[_Index];
		if (item == null || m_SelectedItems.Contains(item))
			return;
		if (m_LastRewardInfoIndex + 1 >= RewardInfos.Length)
			return;

		m_LastRewardInfoIndex++;
		m_SelectedItems.Add(item);

		SlotsRewardInfo reward = RewardInfos[m_LastRewardInfoIndex];
		item.Claim(reward);
		OnItemClaimed(reward);
	}

	/// <summary>
	/// Ends the game when the last pick was not a good guess or left no reveals; the game goes on
	/// otherwise.
	/// </summary>
	protected void DoFinish()
	{
		if (m_Finishing || m_LastRewardInfoIndex < 0)
			return;

		SlotsRewardInfo reward = RewardInfos[m_LastRewardInfoIndex];
		bool last = m_LastRewardInfoIndex + 1 >= RewardInfos.Length;
		if (IsGoodGuess(reward) && reward.Reveals > 0 && !last)
			return;

		m_Finishing = true;
		StartCoroutine(FinishRoutine());
	}

	protected virtual void OnItemClaimed(SlotsRewardInfo _RewardInfo)
	{
	}

	protected virtual bool IsGoodGuess(SlotsRewardInfo _RewardInfo)
	{
		return _RewardInfo != null;
	}

	/// <summary>
	/// Opens each item not picked with the next reward not given, in item order; items beyond the
	/// rewards open empty.
	/// </summary>
	protected virtual void OpenReward()
	{
		int reward = m_LastRewardInfoIndex + 1;
		for (int i = 0; i < m_BonusItems.Count; i++)
		{
			if (m_BonusItems[i] == null || m_SelectedItems.Contains(m_BonusItems[i]))
				continue;
			m_BonusItems[i].Open(reward < RewardInfos.Length ? RewardInfos[reward] : null);
			reward++;
		}
	}

	private IEnumerator FinishRoutine()
	{
		yield return new WaitForSeconds(OPEN_REWARD_DELAY);
		OpenReward();
		yield return new WaitForSeconds(FinishDelay);
		InvokeFinish();
	}

	#endregion
}
