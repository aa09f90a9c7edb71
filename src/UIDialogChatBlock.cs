/*
 * Opens a modal chat-block dialog bound to the given table. It frames a chat-block panel built for
 * that table's game and the given player-row mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogChatBlock
{
	public static string ID
	{
		get
		{
			return "UIChatBlock";
		}
	}

	public static UIDialogModal Instantiate(bool _OnPlayerRowMode, Table _Table)
	{
		UIDialogModal dialog = null;

		// Reads dialog when invoked, after the assignment below has stored it.
		System.Action close = delegate ()
		{
			if (ExtensionUINode.IsNotNULL(dialog))
			{
				dialog.Remove(false);
			}
		};

		dialog = UIDialogModal.Instantiate(
			ID,
			_Table,
			new UISize(890.0f, 577.0f),
			(Rect _DialogRect) =>
			{
				return UIWindowFrame.Create(
					null,
					"window_chatBlock",
					_DialogRect,
					(_Frame, _FrameRect) =>
					{
						UIChatBlock content = UIChatBlock.Create(
							_Frame,
							"chatBlock_content",
							_FrameRect,
							_OnPlayerRowMode,
							_Table,
							_Table.GameID);

						// Falls back to an empty rect when the panel is not created.
						return ExtensionUINode.IsNULL(content) ? Rect.zero : content.Rect;
					},
					close);
			},
			true,
			null,
			UIPriority.Dialog,
			null,
			UIDialog.BehaviourType.HideIfHidden);

		return dialog;
	}
}
