/*
 * Builds a player's profile summary block. A status strip sits at the top, with a framed avatar
 * below it. An optional gift button overlaps the avatar's right edge, and a nickname and detail
 * rows fill the column to the avatar's right. Whether a table is present and whether the layout is
 * narrow decide which controls appear and which can be edited. The gift button's click handler
 * reads the table's session and seated players when it is clicked, not when the block is built.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerProfileInfoBlock : UINode
{
	/// <summary>
	/// Creates the node under the group, then lays out its children through the private Create.
	/// </summary>
	public static UIPlayerProfileInfoBlock Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Info, bool _IsNarrow, Table _Table)
	{
		UIPlayerProfileInfoBlock uIPlayerProfileInfoBlock = UITools.CreateObject<UIPlayerProfileInfoBlock>(_Group, _ID);
		uIPlayerProfileInfoBlock.Create(_Rect, _Info, _IsNarrow, _Table);
		return uIPlayerProfileInfoBlock;
	}

	private void Create(Rect _Rect, PlayerInfo _Info, bool _IsNarrow, Table _Table)
	{
		base.Create(_Rect);

		// Editing is offered only outside a table and in the wide layout. This flag gates the
		// status editing, the change-picture button and the nick editing.
		bool isEditable = _Table.IsNULL() && !_IsNarrow;
		UINode statusGroup = UIPlayerStatus.Create(this, "status", new Rect(0f, -2f, _Rect.width, 42f), _Info, 15f, isEditable);

		float avatarSize = _IsNarrow ? 100f : 128f;
		// The avatar square sits 10 units below the status strip: 100 units on a side when narrow,
		// 128 when wide.
		UINode uINode = UINode.Create(this, "avatar_node", new Rect(2f, statusGroup.Rect.yMax + 10f, avatarSize, avatarSize), false);
		UIPlayerAvatar.Create(uINode, "avatar", uINode.RectInLCS, _Info, false);
		UIResizableNode.Create(uINode, "ResizableNode", uINode.RectInLCS, delegate(UINode _Node)
		{
			UIStyle style = UIRender.GetStyle("avatar_white_frame");
			// The frame rect is the avatar rect grown by the style's Normal-state padding, so it
			// surrounds the picture.
			UIFrame.Create(_Node, "avatar_frame", style.AddPaddingToRect(uINode.RectInLCS, UIStyleStateType.Normal), style);
		});

		if (_Info.IsAccount && isEditable)
		{
			UIButton.Create(uINode, "change_picture", uINode.RectInLCS, delegate(UINode _Parent)
			{
				// The change-picture overlay covers only the bottom 30-unit strip of the avatar.
				Rect rect = new Rect(uINode.RectInLCS.xMin, uINode.RectInLCS.yMax - 30f, uINode.RectInLCS.width, 30f);
				UIImage.Create(_Parent, "background", rect, UIRender.GetStyle("blank_image"), false).Alpha = 0.5f;
				UIImage.Create(_Parent, "icon", new RectOffset(2, -2, -4, -4).Add(rect), UIRender.GetStyle("profile_icon_photo"), false);
			}, string.Empty, null, _Info.IsAccount, UIRender.GetStyle("profile_avatar_hover_button"), delegate
			{
				StatisticManager.LogUIButtonClick("edit_avatar");
				GameManager.instance.CreateAvatarPhoto();
			}, UIButtonHoverModificator.DarkeningEffectForHoverImage);
		}

		// The gift control appears for the player's own account, or for anyone when shown at a
		// table.
		bool showGift = _Info.IsAccount || _Table.IsNotNULL();
		if (showGift)
		{
			UIPlayerGift.Create(this, "gift", new Rect(uINode.Rect.xMax - 40f, uINode.Rect.center.y - 40f, 80f, 80f), () => _Info.Gift, delegate
			{
				// At a table and not spectating, the gift shop opens for everyone seated. A
				// spectator gets an explanatory dialog instead. With no table, only the account
				// owner can open the shop, and only for themselves.
				if (_Table.IsNotNULL() && !_Table.Session.Spectate)
				{
					List<PlayerInfo> list = new List<PlayerInfo>
					{
						_Info
					};
					foreach (PlayerBase current in _Table.Players)
					{
						// The shown player is already first in the list, so they are skipped here.
						// Empty seats and players who are leaving are skipped too.
						if (current != null && !current.Leave && _Info != current.Info)
						{
							list.Add(current.Info);
						}
					}
					UIDialogGiftsShop.Instantiate(_Table, list.ToArray(), null, null, false);
				}
				else if (_Table.IsNotNULL())
				{
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("CANT_SEND_GIFT_FROM_OBSERVE_TITLE"), Language.Get("CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE"), true, UIDialog.BehaviourType.HideIfHidden, false);
					StatisticManager.LogErrorMessage("CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE");
				}
				else if (_Info.IsAccount)
				{
					UIDialogGiftsShop.Instantiate(_Table, new PlayerInfo[]
					{
						_Info
					}, null, null, false);
				}
			}, false, true);
		}

		// Text starts after the avatar, plus room for the overlapping gift button. For example,
		// wide with a gift: 128 + 40 = 168.
		float textX = avatarSize + (float)(showGift ? 40 : 15);

		UIPlayerNick.Create(this, "nick", new Rect(textX, uINode.Rect.yMin - (float)(_IsNarrow ? 6 : 4), _Rect.width - textX, (float)(_IsNarrow ? 30 : 40)), _Info, (_Info.IsAccount && isEditable) ? UIRender.GetStyle("profile_account_name") : UIRender.GetStyle("menu_friend_profile_name"), _Info.IsAccount && isEditable, null);

		float rowHeight = (float)(_IsNarrow ? 22 : 26);
		float rowGap = 5f;
		// The height holds three rows and three gaps. Wide: 3*26 + 15 = 93; narrow: 3*22 + 15 =
		// 81.
		float detailsHeight = 3f * rowHeight + rowGap * 3f;

		// The details are bottom-anchored, shifted 4 units down when narrow and 4 units up when
		// wide.
		UIPlayerProfileInfo.Create(this, "details", new Rect(textX, _Rect.height - detailsHeight + (float)(_IsNarrow ? 4 : -4), _Rect.width - textX, detailsHeight), _Info, !_IsNarrow, (!_IsNarrow) ? 28f : 22f, rowHeight, rowGap);
	}
}
