/*
 * Decides how a player buys chips into a table. The amount is clamped between the table's limits
 * and the player's balance; the code then shows a chooser dialog, succeeds at once, or reports
 * that chips are short.
 */
using System;
using UnityEngine;

public static class UIDialogChipsBuyInGame
{
	/// <summary>
	/// Uses the table's own minimum buy-in as the requested minimum.
	/// </summary>
	public static void Instantiate(Table _Table, TableInfo _Info, UINodeObserver _Holder, System.Action<long, bool?> _Success, System.Action _Fail, bool? _AutoRebuyEnabled)
	{
		Instantiate(_Table, _Info, _Holder, _Info.Buyin.MinBuyin, _Success, _Fail, _AutoRebuyEnabled);
	}

	public static void Instantiate(Table _Table, TableInfo _Info, UINodeObserver _Holder, long _MinAmount, System.Action<long, bool?> _Success, System.Action _Fail, bool? _AutoRebuyEnabled)
	{
		double balance = Account.instance.Info != null ? Account.instance.GetAmount(_Table) : 0;

		// The range runs from the larger of the table and requested minimums to the smaller of the
		// balance and the table maximum. The balance counts as 0 when there is no account info.
		long min = Math.Max(_Info.Buyin.MinBuyin, _MinAmount);
		long max = Account.instance != null ? (long)Math.Min(balance, _Info.Buyin.MaxBuyin) : 0;

		if (max > min)
		{
			UIDialogNotification.Instantiate(
				"UIChipsBuyInGame",
				(_Group, _ID, _Rect, _Close) => 
				{
					// The initial amount is the previous buy-in clamped into range, or else the
					// midpoint. For example, min 100 and max 500 give 300, and a previous buy-in
					// of 800 gives 500.
					return UIChipsBuyInGame.Create(
						_Group, 
						_ID, 
						_Rect, 
						_Close, 
						_Success, 
						_Fail, 
						min, 
						max, 
						_Info.YourBuyIn > 0 ? (long)Math.Max(min, Math.Min(_Info.YourBuyIn, max)) : (min + max) / 2, 
						balance, 
						Language.Format(_Info.BetsStringKey, _Info.BlindsToString()), 
						_AutoRebuyEnabled
					);
				},
				UIDialog.BehaviourType.HideIfHidden,
				null,
				null,
				null,
				_Holder);
		}
		else if (max == min)
		{
			// Only one amount is possible, so no dialog is shown.
			if (_Success != null)
			{
				_Success(max, _AutoRebuyEnabled);
			}
		}
		else
		{
			// A maximum below the minimum means the balance cannot cover it.
			GameManager.instance.IsEnoughChips(min, null, "NOT_ENOUGH_CHIPS_TITLE", _Fail);
		}
	}
}
