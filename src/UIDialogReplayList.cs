using UnityEngine;

/// <summary>
/// Dialog with the list of the hands recorded at a table; picking one opens its replay.
/// </summary>
public class UIDialogReplayList
{
	public const string ID = "replay_list";

	public static UIDialogModal Instantiate(GameID _GameID, ReplayRecorder _Recorder)
	{
		UIDialogModal dialog = null;
		System.Action close = () =>
		{
			if (dialog.IsNotNULL())
			{
				dialog.Remove();
			}
		};

		dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(900f, 600f), _DialogRect =>
		{
			return UIWindowFrame.Create(null, "window", _DialogRect,
				(_Frame, _FrameRect) => UIReplayList.Create(_Frame, "replay_list", _FrameRect, _Recorder, close, _GameID).Rect,
				close);
		}, true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.CloseIfHidden);
		return dialog;
	}
}
