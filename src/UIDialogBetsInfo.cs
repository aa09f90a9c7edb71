using UnityEngine;

/// <summary>
/// The roulette bets help in a dialog of the table's own screen: the help center's roulette page,
/// opened at its bets tab.
/// </summary>
public class UIDialogBetsInfo
{
	public static string ID { get { return "UIDialogBetsInfo"; } }

	public static UIDialogModal Instantiate(Roulette _Roulette)
	{
		UIDialogModal dialog = null;
		System.Action close = delegate
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		UINodeObserver holder = _Roulette.IsNotNULL() ? (UINodeObserver)_Roulette : Account.instance.DialogHolder;
		dialog = UIDialogModal.Instantiate(ID, holder, new UISize(1000f, 680f), delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "window_bets_info", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
					{
						return UIHelpCenterRoulettePage.Create(__Frame, "bets_info", __FrameRect).Rect;
					}, close);
			});
		return dialog;
	}
}
