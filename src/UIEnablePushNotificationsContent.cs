/*
 * Lays out a prompt asking the player to turn on push notifications. It holds a title, a subtitle,
 * a flag image carrying a three-part text around a large currency amount, a gift image and a
 * centred button. Pressing the button records the choice on the account, starts remote
 * notifications and calls the return action given to Create. Destroying the node asks MenuMain to
 * show popup dialogs.
 */
using UnityEngine;
public class UIEnablePushNotificationsContent : UINode
{
	/// <summary>
	/// Callback supplied by the caller and run after the button has done its work; it may be null.
	/// </summary>
	private global::System.Action m_Return;

	public static UIEnablePushNotificationsContent Create(UINode _Group, Rect _Rect, global::System.Action _Return)
	{
		UIEnablePushNotificationsContent uIEnablePushNotificationsContent = UITools.CreateObject<UIEnablePushNotificationsContent>(_Group, "UIDialogEnablePushNotificationsContent");
		uIEnablePushNotificationsContent.Create(_Rect, _Return);
		return uIEnablePushNotificationsContent;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		MenuMain.ShowPopupDialogs(false, false, false);
	}

	private void Create(Rect _Rect, global::System.Action _Return)
	{
		base.Create(_Rect);
		m_Return = _Return;
		// Title and subtitle are centred by equal side insets of 150 and 180, so for a 740 wide
		// node the title spans 150 to 590.
		Rect titleRect = new Rect(150f, 5f, base.Rect.width - 300f, 50f);
		UIText.Create(this, "title", titleRect, Language.Get("ENABLE_NOTIFICATIONS"), UIRender.GetStyle("dialog_enable_notifications_title"));
		Rect subtitleRect = new Rect(180f, titleRect.y + titleRect.height + 5f, base.Rect.width - 360f, 20f);
		UIText.Create(this, "subtitle", subtitleRect, Language.Get("AND_RECEIVE_EVERY_DAY"), UIRender.GetStyle("dialog_enable_notifications_subtitle"));
		// The flag sits 20 below the subtitle across the full width, and the flag text is laid out
		// over the same rect.
		UIImage flagImage = UIImage.Create(this, "flag", new Rect(0f, subtitleRect.y + subtitleRect.height + 20f, base.Rect.width, 108f), UIRender.GetStyle("enable_notifications_flag"));
		CreateFlagText(new Rect(0f, flagImage.Rect.y, flagImage.Rect.width, flagImage.Rect.height));
		UIImage.Create(this, "gift", new Rect(-140f, -50f, base.Rect.width, base.Rect.height), UIRender.GetStyle("enable_notifications_gift"));
		float buttonWidth = 310f;
		// The button is centred horizontally and its top sits 90 above the node's bottom; width
		// 740 gives x = 370 - 155 = 215.
		UIButton.Create(this, "buy_button", new Rect(base.Rect.width * 0.5f - buttonWidth * 0.5f, base.Rect.height - 100f + 10f, buttonWidth, 64f), true, true, true, Language.Get("PUSH_NOTIFICATIONS_TURN_ON"), UIRender.GetStyle("dialog_enable_notifications_ok"), OnOkClicked);
	}

	private void CreateFlagText(Rect _Rect)
	{
		double amount = 15000.0;
		string amountString = Utility.ToDisplayCurrencyString(amount, false, false, true, true, false);
		string part1Text = Language.Get("ENABLE_NOTIFICATIONS_FLAGTEXT_PART1");
		string amountText = Utility.StringFormat("{0}", amountString);
		string part3Text = Language.Get("ENABLE_NOTIFICATIONS_FLAGTEXT_PART3");
		UIStyle smallStyle = UIRender.GetStyle("enable_notifications_flag_smalltext");
		string smallTexts = part1Text + part3Text;
		// One fitted style is derived for both small parts together within 250 by 60, so parts one
		// and three share the same style.
		UIStyle fitStyle = smallStyle.GetFitStyle(smallTexts, 250f, 60f);
		UIStyle bigStyle = UIRender.GetStyle("enable_notifications_flag_bigtext");
		float part1Width = fitStyle.CalcWidth(part1Text);
		float part1Height = fitStyle.CalcHeight(part1Text, part1Width);
		float amountWidth = bigStyle.CalcWidth(amountText);
		float amountHeight = bigStyle.CalcHeight(amountText, amountWidth);
		float part3Width = fitStyle.CalcWidth(part3Text);
		float part3Height = fitStyle.CalcHeight(part3Text, part3Width);
		float margin = 210f;
		// The big amount is centred on the flag. roomLeft is the room left of it for part one plus a
		// 210 margin and a 10 gap. If roomLeft is negative, the amount shifts right by that much. For
		// example, flag width 600 and amount width 200 give amountX = 200. Part one width 80 then
		// gives roomLeft = -100, so amountX becomes 300.
		float amountX = _Rect.width * 0.5f - amountWidth * 0.5f;
		float roomLeft = amountX - (part1Width + margin + 10f);
		if (roomLeft < 0f)
			amountX += Mathf.Abs(roomLeft);
		float part1X = amountX - 10f - part1Width;
		float amountTop = (_Rect.height - amountHeight) * 0.5f;
		// Part one ends 10 left of the amount, and its bottom lines up with the amount's bottom
		// raised by a tenth of the amount height.
		Rect part1Rect = new Rect(part1X, amountTop + _Rect.y + (amountHeight - part1Height) - amountHeight * 0.1f, part1Width, part1Height);
		UIText.Create(this, "flag_text_part1", part1Rect, part1Text, fitStyle);
		Rect amountRect = new Rect(part1Rect.x + part1Rect.width + 10f, _Rect.y + amountTop, amountWidth, amountHeight);
		UIText.Create(this, "flag_text_part2", amountRect, amountText, bigStyle);
		// Part three starts 10 right of the amount, and its width is capped so it stops 50 short
		// of the node's right edge.
		float part3Room = base.Rect.width - amountRect.x - amountRect.width - 50f;
		float part3ClippedWidth = Mathf.Min(part3Width, part3Room);
		Rect part3Rect = new Rect(amountRect.x + amountRect.width + 10f, amountTop + _Rect.y + amountHeight - part3Height - amountHeight * 0.1f, part3ClippedWidth, part3Height);
		UIText.Create(this, "flag_text_part3", part3Rect, part3Text, fitStyle);
	}

	private void OnOkClicked()
	{
		// The account flag is set only when an account instance exists; notifications start and
		// the return action runs either way.
		if (Account.instance != null)
			Account.instance.EnableNotificaitonInfo.PlayerEnableNotifications = true;
		RemoteNotificationManager.StartRemoteNotifications();
		if (m_Return != null)
			m_Return();
	}
}
