using UnityEngine;

/// <summary>
/// Dialog with the payout table of a multi-table tournament room: who gets what share of the
/// prize pool.
/// </summary>
public class UIDialogMTTTournamentPayoutTable
{
	public const string ID = "mtt_payout_table";

	public static UIDialogModal Instantiate(long _PrizePool, long _Buyin, long _Fee, MTTData.PayoutTable _PayoutTable)
	{
		UIDialogModal dialog = null;
		System.Action close = () =>
		{
			if (dialog.IsNotNULL())
			{
				dialog.Remove();
			}
		};

		dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(800f, 560f), _DialogRect =>
		{
			return UIWindowFrame.Create(null, "window", _DialogRect,
				(_Frame, _FrameRect) => UIMTTTournamentPayoutTable.Create(_Frame, "payout_table", _FrameRect, _PrizePool, _Buyin, _Fee, _PayoutTable).Rect,
				close);
		}, true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.CloseIfHidden);
		return dialog;
	}
}
