/*
 * Builds the page in two steps. Create lays out a loading text, an empty progress line and a
 * centred loader, then asks InviteManager for the programs with OnLoaded and OnFailed as
 * callbacks. OnLoaded picks one program with SelectProgram, fills the text and progress, and adds
 * one button for each invite route that is available. Both callbacks remove the loader and first
 * check whether the page still exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Invite page: loads the invite programs, shows the first one not yet completed (its text and
/// progress) and offers the invite routes the device has: SMS, e-mail and the social network.
/// </summary>
public class UIFriendsInvite : UINode
{
	private const float BUTTON_HEIGHT = 80f;
	private const float BUTTON_SPACING = 15f;

	public static string ID { get { return typeof(UIFriendsInvite).Name; } }

	private UILoader m_Loader;
	private UIText m_Text;
	private UIText m_Progress;
	private InviteInfo m_Info;

	public static UIFriendsInvite Create(UINode _Group, string _ID, Rect _Rect)
	{
		UIFriendsInvite page = UITools.CreateObject<UIFriendsInvite>(_Group, _ID);
		page.Create(_Rect);
		return page;
	}

	public new void Create(Rect _Rect)
	{
		base.Create(_Rect);
		m_Text = UIText.Create(this, "text", new Rect(20f, 20f, RectInLCS.width - 40f, RectInLCS.height - BUTTON_HEIGHT - 80f), Language.Get("FRIENDS_INVITE_DIALOG_LOADING"), UIRender.GetStyle("dialog_text"));
		m_Progress = UIText.Create(this, "progress", new Rect(20f, RectInLCS.height - BUTTON_HEIGHT - 60f, RectInLCS.width - 40f, 40f), string.Empty, UIRender.GetStyle("dialog_text"));
		m_Loader = UILoader.Create(this, "loader", new Rect(RectInLCS.width * 0.5f - 40f, RectInLCS.height * 0.5f - 40f, 80f, 80f), string.Empty);

		// The callbacks may come after this node is gone, which is why both of them start with an
		// IsNULL check.
		InviteManager.LoadInviteInfo(OnLoaded, OnFailed);
	}

	public InviteInfo Info
	{
		get { return m_Info; }
	}

	/// <summary>
	/// The first program whose progress has not reached its max, else the first program.
	/// </summary>
	public static InviteInfo SelectProgram(List<InviteInfo> _Programs)
	{
		// A null or empty list gives null, and OnLoaded shows that as the error text.
		if (_Programs == null || _Programs.Count == 0)
			return null;
		foreach (InviteInfo info in _Programs)
		{
			if (info.Progress < info.Max)
				return info;
		}
		// When every program has reached its max, the first one is still shown.
		return _Programs[0];
	}

	private void OnLoaded(List<InviteInfo> _Programs)
	{
		if (this.IsNULL())
			return;
		RemoveLoader();

		m_Info = SelectProgram(_Programs);
		if (m_Info == null)
		{
			OnFailed();
			return;
		}

		m_Text.Text = string.IsNullOrEmpty(m_Info.Descr) ? m_Info.DefText : m_Info.Descr;
		m_Progress.Text = Language.Format("FRIENDS_INVITE_PROGRESS", m_Info.Progress, m_Info.Max);

		List<UIContentButton> buttons = new List<UIContentButton>();
		// The button delegates read this local, so each one invites with the code of the chosen
		// program.
		string redeem = m_Info.Redeem;
		if (InviteManager.IsSMSAvailable)
			buttons.Add(new UIContentButton { Text = Language.Get("FRIENDS_INVITE_BY_SMS"), Delegate = () => InviteManager.InviteBySMS(redeem) });
		if (InviteManager.IsEmailAvailable)
			buttons.Add(new UIContentButton { Text = Language.Get("FRIENDS_INVITE_BY_EMAIL"), Delegate = () => InviteManager.InviteByEMail(redeem) });
		if (InviteManager.IsSocialAbailable)
			buttons.Add(new UIContentButton { Text = SocialManager.Instance.SocialName, Type = UIContentButton.ButtonType.Positive, Delegate = () => InviteManager.InviteBySocial(redeem) });

		// The buttons share the width left after 20 of margin on each side and the gaps between
		// them. For example, a width of 440 with three buttons gives (440 - 40 - 30) / 3 ≈ 123.3
		// each. Max(1, …) prevents a division by zero when no route is available, and the loop
		// then creates no buttons.
		float width = (RectInLCS.width - 40f - BUTTON_SPACING * (buttons.Count - 1)) / Mathf.Max(1, buttons.Count);
		for (int i = 0; i < buttons.Count; i++)
		{
			UIContentButton button = buttons[i];
			UIButton.Create(this, "button_" + i, UIContentButton.GetButtonRect(new Rect(20f + i * (width + BUTTON_SPACING), RectInLCS.height - BUTTON_HEIGHT - 10f, width, BUTTON_HEIGHT)), button.Text.ToUpperInvariant(), ExtensionButtonType.ToStyle(button.Type), button.Delegate);
		}
	}

	private void OnFailed()
	{
		if (this.IsNULL())
			return;
		RemoveLoader();
		m_Text.Text = Language.Get("FRIENDS_INVITE_DIALOG_ERROR");
	}

	private void RemoveLoader()
	{
		if (m_Loader.IsNotNULL())
			m_Loader.Remove();
		// The loader is set to null, so a later call does nothing.
		m_Loader = null;
	}
}
