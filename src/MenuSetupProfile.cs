/*
 * Builds the profile setup screen from Account.instance.Info and keeps it in step with that
 * object. OnAttachView lays out the avatar, nick, balance, nick field, location button and play
 * button inside one move group, which the keyboard callback shifts up. Confirming the nick field
 * runs OnChangedNickName, which writes Info.Nick at once and sends SetNick, undoing the change if
 * the server reports an error. Update polls Info.Location every frame to refresh the location
 * button text.
 */
using System;
using UnityEngine;

/// <summary>
/// Profile setup shown after registration: nickname, avatar photo, location, then a play button.
/// </summary>
public class MenuSetupProfile : MultiviewNode
{
	private UIText m_NickLabel;
	private UIButton m_LocationButton;
	private UINode m_MoveGroup;
	private UITextField m_LoginField;

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.Input;
		}
	}

	/// <summary>
	/// Status is set after the new view is attached.
	/// </summary>
	public static void Instantiate()
	{
		MenuUtils.DetachAllAndAttachNew<MenuSetupProfile>(MultiviewSlot.TOP_LEFT);
		Account.instance.Status = AccountStatus.Registration;
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		this.Create(UICamera.viewPort);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		// Escape does not lead back to registration; it asks to leave the app and marks the event
		// as used.
		if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
		{
			MenuUtils.TryExitFromApp();
			base.UseEvent(_Event);
		}
	}

	/// <summary>
	/// Polls every frame because the location can change after UpdateLocation finishes; the text is
	/// assigned only when it differs.
	/// </summary>
	private void Update()
	{
		string text = Account.instance.Info.Location;
		if (string.IsNullOrEmpty(text))
		{
			text = Language.Get("PROFILE_LOCATION_UNKNOWN", false, null);
		}
		// Builds the text the same way OnAttachView does, so on the first frame the strings
		// already match and no assignment happens.
		text = Language.Format("PROFILE_LOCATION_OF_PLAYER", new object[]
		{
			text
		});
		// The null check covers frames where the location button has not been created yet.
		if (!this.m_LocationButton.IsNULL() && this.m_LocationButton.Text != text)
		{
			this.m_LocationButton.Text = text;
		}
	}

	/// <summary>
	/// Sets the nick locally before the server answers, so the label shows it right away; on a
	/// server error the previous nick is restored and the error dialog is shown.
	/// </summary>
	private void OnChangedNickName(string _Name)
	{
		PlayerInfo info = Account.instance.Info;
		if (_Name != info.Nick)
		{
			// Names that fail PlayerNick.Check are ignored without any message.
			if (PlayerNick.Check(_Name))
			{
				// The old nick is kept so the error callback can put it back; both callbacks share
				// info and baseNick.
				string baseNick = info.Nick;
				info.Nick = _Name;
				UIProcessing.Instantiate(Language.Get("GENERAL_UPDATE_NICK", false, null));
				// The success callback and the third callback only remove the overlay, so the
				// locally set nick stays.
				Network.Packets.SetNick data = new Network.Packets.SetNick(_Name, delegate(string a)
				{
					UIProcessing.DestroyInstance();
				}, delegate(string a)
				{
					// The label is reset as well, because the caller copies Info.Nick into it
					// right after this method returns.
					info.Nick = baseNick;
					this.m_NickLabel.Text = info.Nick;
					UIProcessing.DestroyInstance();
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR", false, null), Language.Get("LOGIN_ERROR_BAD_NICK", false, null), true, UIDialog.BehaviourType.HideIfHidden, false);
					StatisticManager.LogErrorMessage("LOGIN_ERROR_BAD_NICK");
				}, new Action(UIProcessing.DestroyInstance));
				GameClient.instance.Send(data);
			}
		}
	}

	private void OnKeyboardRectChanged(Rect _rect)
	{
		// The null check covers keyboard events that arrive without a move group.
		if (!this.m_MoveGroup.IsNULL())
		{
			// Keeps the fields above the keyboard: the offset is keyboard top minus 455, limited
			// to 0..-85.
			this.m_MoveGroup.Offset = new Vector2(this.m_MoveGroup.Offset.x, Mathf.Clamp(_rect.y - 455f, -85f, 0f));
		}
	}

	public override void OnAttachView(MultiviewSlot _Slot, UINode _Group)
	{
		base.OnAttachView(_Slot, _Group);
		PlayerInfo info = Account.instance.Info;
		UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);
		this.m_MoveGroup = UINode.Create(this, "move_group", this.RectInLCS, false);
		UIImage.Create(this.m_MoveGroup, "profile_back", new Rect(this.RectInLCS.width * 0.5f - 387f, 185f, 180f, 267f), UIRender.GetStyle("profile_back"), false);
		UIPlayerAvatar.Create(this.m_MoveGroup, "avatar", new Rect(this.RectInLCS.width * 0.5f - 387f, 228f, 180f, 180f), info, false);
		this.m_NickLabel = UIText.Create(this.m_MoveGroup, "name", new Rect(this.RectInLCS.width * 0.5f - 387f, 185f, 180f, 41f), info.Nick, UIRender.GetStyle("profile_name"), false, null);
		UIText.Create(this.m_MoveGroup, "amount", new Rect(this.RectInLCS.width * 0.5f - 387f, 411f, 180f, 41f), info.Amount.ToString("C", Utility.CurrencyFormatInfo), UIRender.GetStyle("profile_money"), false, null);
		UIButton.Create(this.m_MoveGroup, "edit_photo", new Rect(this.RectInLCS.width * 0.5f - 387f, 368f, 180f, 41f), Language.Get("PROFILE_EDIT_PHOTO", false, null), UIRender.GetStyle("profile_edit_photo"), new Action(GameManager.instance.CreateAvatarPhoto), null);
		UIText.Create(this.m_MoveGroup, "label_info", new Rect(this.RectInLCS.width * 0.5f - 147f, 182f, 483f, 36f), Language.Get("PROFILE_YOUR_INFO", false, null), UIRender.GetStyle("label_your_info"), false, null);
		// Input is limited to AppConfig.NICK_MAX_LENGTH characters.
		this.m_LoginField = UITextField.Create(this.m_MoveGroup, "fields_login", new Rect(this.RectInLCS.width * 0.5f - 147f, 228f, 483f, 57f), info.Nick, Language.Get("PROFILE_ENTER_YOU_NAME", false, null), UIRender.GetStyle("textfield_one_line"), AppConfig.NICK_MAX_LENGTH, false, UIKeyboardType.Text, true, false);
		this.m_LoginField.KeyboardRectChanged += new Action<Rect>(this.OnKeyboardRectChanged);
		this.m_LoginField.BecomeFocusController(this.m_MoveGroup.UniqueID);
		this.m_LoginField.EditingEndedChangesConfirmed += delegate(string _Text)
		{
			// An empty entry leaves the nick unchanged.
			if (!string.IsNullOrEmpty(_Text))
			{
				this.OnChangedNickName(_Text);
				// The label takes Info.Nick rather than _Text, so a name rejected by
				// PlayerNick.Check leaves the old nick on screen.
				this.m_NickLabel.Text = info.Nick;
			}
		};
		string text = info.Location;
		if (string.IsNullOrEmpty(text))
		{
			text = Language.Get("PROFILE_LOCATION_UNKNOWN", false, null);
		}
		// Pressing the button calls UpdateLocation, and the new location reaches the button
		// through the polling in Update.
		this.m_LocationButton = UIButton.Create(this.m_MoveGroup, "button_location", new Rect(UICamera.halfWidth - 148f, 298f, 484f, 52f), Language.Format("PROFILE_LOCATION_OF_PLAYER", new object[]
		{
			text
		}), UIRender.GetStyle("button_forgot_password"), new Action(GameManager.instance.UpdateLocation), UIButtonHoverModificator.DarkeningEffect);
		// The offsets add up to -25, so the play button starts 25 units left of the centre.
		UIButton.Create(this.m_MoveGroup, "button_play", new Rect(this.RectInLCS.width * 0.5f - 47f + 12f - 5f + 15f, 366f, 228f, 51f), true, false, false, Language.Get("PROFILE_PLAY_BUTTON", false, null), UIContentButton.ButtonType.Positive.ToStyle(), delegate
		{
			LoginManager.Instance.OnLoginSuccess(null);
		}, UIButtonHoverModificator.AppearingEffect, null).BecomeFocusController(this.m_MoveGroup.UniqueID);
	}

	public override void OnDetachView()
	{
		base.OnDetachView();
		// The screen is removed when it is detached instead of being kept for reuse.
		base.Remove(0f);
	}
}
