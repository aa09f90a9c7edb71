/*
 * Builds a modal confirmation dialog for removing a friend: a window frame holding the friend's
 * card, the removal text and an attention-styled button. Confirming shows a processing indicator
 * and sends a remove request. On success the indicator is hidden and the friends list is refreshed
 * with true; on error or cancel the indicator is only hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogBuddyRemove
{
	public static string ID
	{
		get
		{
			return "UIDialogBuddyRemove";
		}
	}

	public static UIDialogModal Instantiate(PlayerInfo _Friend)
	{
		UIDialogModal dialog = null;

		// Captures dialog by reference, so the delegate sees the dialog once the assignment below
		// completes; the null check covers a call made before that.
		System.Action close = delegate ()
		{
			if (ExtensionUINode.IsNotNULL(dialog))
			{
				dialog.Remove(false);
			}
		};

		dialog = UIDialogModal.Instantiate(
			ID,
			new UISize(740.0f, 100.0f),
			(Rect _DialogRect) =>
			{
				return UIWindowFrame.Create(
					null,
					"window_buddy",
					_DialogRect,
					(_Frame, _FrameRect) =>
					{
						UIBuddy content = UIBuddy.Create(
							_Frame,
							"frame_buddy",
							_FrameRect,
							_Friend,
							Language.Format("FRIENDS_DIALOG_REMOVE_TEXT", _Friend.Nick),
							Language.Get("FRIENDS_DIALOG_REMOVE_BUTTON"),
							() =>
							{
								UIProcessing.Instantiate();

								GameClient.instance.Send(new Network.Packets.RemoveBuddy(
									_Friend.ID,
									() =>
									{
										UIProcessing.DestroyInstance();

										FriendManager.instance.RefreshFriends(true);
									},
									(_Error) =>
									{
										UIProcessing.DestroyInstance();
									},
									() =>
									{
										UIProcessing.DestroyInstance();
									}));
							},
							close,
							UIContentButton.ButtonType.Attention);

						return content.Rect;
					},
					close);
			},
			true,
			null,
			UIPriority.Dialog,
			UIDialog.BehaviourType.HideIfHidden);

		return dialog;
	}
}
