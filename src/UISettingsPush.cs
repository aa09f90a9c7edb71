/*
 * Builds the push notification settings panel from settings loaded from the server. Create shows a
 * loader and sends GetSettings; on success the loader is replaced by five toggle rows built from
 * the response, and on failure by an error message. Each toggle sends UpdateSettings for its
 * PushType and replaces m_PushSettings with the settings the server returns. Both response
 * handlers first check that this node still exists, because the panel can be removed while the
 * request is pending.
 */
using Network.Packets;
using UnityEngine;

public class UISettingsPush : UINode
{
	private UIDraggable m_ScrollView;

	/// <summary>
	/// Unset until GetSettings succeeds; CreateView reads it, so it runs only from the success
	/// handler.
	/// </summary>
	private PushSettings m_PushSettings;

	public static UISettingsPush Create(UINode _Parent, string _ID, Rect _Rect)
	{
		UISettingsPush uISettingsPush = UITools.CreateObject<UISettingsPush>(_Parent, _ID);
		uISettingsPush.Create(_Rect);
		return uISettingsPush;
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		Rect rectInLCS = new Rect(0f, 0f, base.RectInLCS.width, base.RectInLCS.height - 17f);
		UIUtils.CreateInnerFrame(this, rectInLCS, delegate(Rect _layoutArea)
		{
			UILoader loader = UILoader.Create(this, "loader", _layoutArea, string.Empty);
			GameClient.instance.Send(new GetSettings(delegate(PushSettings _Response)
			{
				// Skips the update if this node was destroyed before the reply arrived.
				if (!ExtensionUINode.IsNULL(this))
				{
					loader.Remove();
					m_PushSettings = _Response;
					CreateView(_layoutArea);
				}
			}, delegate(string _Error)
			{
				if (!ExtensionUINode.IsNULL(this))
				{
					Print.LogError(_Error);
					loader.Remove();
					// The error text spans the whole node rect, not just the frame's layout area.
					UIText.Create(this, "error", RectInLCS, Language.Get("ERROR_SERVICE_UNAVABLE"), UIRender.GetStyle("menu_message_label"));
				}
			}));
		});
	}

	private void CreateView(Rect _Area)
	{
		UINode uINode = UILinkedList.Create(null, "settings_list", new Rect(0f, 0f, 740f, 0f), UILinkedList.Direction.Vertical);
		// Every row shares these rects: a 260 px label, the toggle 30 px after it at x = 290, and
		// the description 30 px after the toggle at x = 464, stretching to 80 px before the area's
		// xMax (286 px wide when xMax is 800).
		Rect labelRect = new Rect(0f, 10f, 260f, 68f);
		Rect toggleRect = new Rect(labelRect.xMax + 30f, 21f, 144f, 44f);
		Rect descriptionRect = new Rect(toggleRect.xMax + 30f, 10f, _Area.xMax - toggleRect.xMax - 80f, 68f);
		UINode.Create(uINode, "empty", new Rect(0f, 0f, 740f, 30f));
		float rowX = 42f;
		UINode dailyBonusRow = UINode.Create(uINode, "daily_bonus", new Rect(42f, 0f, _Area.xMax - rowX, Mathf.Max(68f, 44f)));
		UIText.Create(dailyBonusRow, "daily_bonus_label", labelRect, Language.Get("SETTINGS_PUSH_DAILY_BONUS"), UIRender.GetStyle("settings_param_label_right"));
		// Returns true at once so the toggle flips immediately; the server's reply later replaces
		// m_PushSettings.
		UIUtils.CreateToggle(dailyBonusRow, toggleRect, m_PushSettings.ReceiveDailyBonus, delegate(bool _Value)
		{
			GameClient.instance.Send(new UpdateSettings(PushType.DailyBonus, _Value, delegate(PushSettings _Response)
			{
				m_PushSettings = _Response;
			}));
			return true;
		});
		UIText.Create(dailyBonusRow, "daily_bonus_desc", descriptionRect, Language.Get("SETTINGS_PUSH_DAILY_BONUS_DESC"), UIRender.GetStyle("settings_param_description"));
		UINode giftsRow = UINode.Create(uINode, "gifts", new Rect(42f, 0f, _Area.xMax - rowX, Mathf.Max(68f, 44f)));
		UIText.Create(giftsRow, "gifts_label", labelRect, Language.Get("SETTINGS_PUSH_FRIENDS_ACTIONS"), UIRender.GetStyle("settings_param_label_right"));
		UIUtils.CreateToggle(giftsRow, toggleRect, m_PushSettings.ReceiveGifts, delegate(bool _Value)
		{
			GameClient.instance.Send(new UpdateSettings(PushType.Gifts, _Value, delegate(PushSettings _Response)
			{
				m_PushSettings = _Response;
			}));
			return true;
		});
		UIText.Create(giftsRow, "gifts_desc", descriptionRect, Language.Get("SETTINGS_PUSH_FRIENDS_ACTIONS_DESC"), UIRender.GetStyle("settings_param_description"));
		UINode friendsActionsRow = UINode.Create(uINode, "friends_actions", new Rect(42f, 0f, _Area.xMax - rowX, Mathf.Max(68f, 44f)));
		UIText.Create(friendsActionsRow, "friends_actions_label", labelRect, Language.Get("SETTINGS_PUSH_NEW_FRIENDS"), UIRender.GetStyle("settings_param_label_right"));
		UIUtils.CreateToggle(friendsActionsRow, toggleRect, m_PushSettings.ReceiveFriendsActivity, delegate(bool _Value)
		{
			GameClient.instance.Send(new UpdateSettings(PushType.Friends, _Value, delegate(PushSettings _Response)
			{
				m_PushSettings = _Response;
			}));
			return true;
		});
		UIText.Create(friendsActionsRow, "friends_actions_desc", descriptionRect, Language.Get("SETTINGS_PUSH_NEW_FRIENDS_DESC"), UIRender.GetStyle("settings_param_description"));
		UINode invitesRow = UINode.Create(uINode, "invites", new Rect(42f, 0f, _Area.xMax - rowX, Mathf.Max(68f, 44f)));
		UIText.Create(invitesRow, "invites_label", labelRect, Language.Get("SETTINGS_PUSH_INVITE"), UIRender.GetStyle("settings_param_label_right"));
		UIUtils.CreateToggle(invitesRow, toggleRect, m_PushSettings.ReceiveInvites, delegate(bool _Value)
		{
			GameClient.instance.Send(new UpdateSettings(PushType.Invites, _Value, delegate(PushSettings _Response)
			{
				m_PushSettings = _Response;
			}));
			return true;
		});
		UIText.Create(invitesRow, "invites_desc", descriptionRect, Language.Get("SETTINGS_PUSH_INVITE_DESC"), UIRender.GetStyle("settings_param_description"));
		UINode messagesRow = UINode.Create(uINode, "messages", new Rect(42f, 0f, _Area.xMax - rowX, Mathf.Max(68f, 44f)));
		UIText.Create(messagesRow, "messages_label", labelRect, Language.Get("SETTINGS_PUSH_MESSAGES"), UIRender.GetStyle("settings_param_label_right"));
		UIUtils.CreateToggle(messagesRow, toggleRect, m_PushSettings.ReceiveMessages, delegate(bool _Value)
		{
			GameClient.instance.Send(new UpdateSettings(PushType.Messages, _Value, delegate(PushSettings _Response)
			{
				m_PushSettings = _Response;
			}));
			return true;
		});
		UIText.Create(messagesRow, "messages_desc", descriptionRect, Language.Get("SETTINGS_PUSH_MESSAGES_DESC"), UIRender.GetStyle("settings_param_description"));
		UINode.Create(uINode, "empty", new Rect(0f, 0f, _Area.xMax - rowX, 30f));
		// Scrolls only when the list overflows by more than 60 px; otherwise the list is linked
		// directly at its top-left, without the centering the general panel applies.
		if (uINode.RectInLCS.height - 60f > _Area.height)
		{
			m_ScrollView = UIDraggable.Create(this, "settings_draggable", new Rect(0f, 4f, _Area.width, _Area.height), new Vector2(0f, 1f), UIDraggable.DraggableBehavior.None);
			m_ScrollView.LinkChild(uINode);
			m_ScrollView.EnableAttribute(UIAttributeClipping.ID, true);
			m_ScrollView.Movable = uINode;
		}
		else
		{
			LinkChild(uINode);
		}
	}
}
