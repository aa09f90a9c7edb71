using UnityEngine;
public class UIEnablePushNotificationsContent : UINode
{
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
		// Popup dialogs are requested again whenever this content is destroyed, whether or not OK
		// was pressed.
		MenuMain.ShowPopupDialogs(false, false, false);
	}

	private void Create(Rect _Rect, global::System.Action _Return)
	{
		base.Create(_Rect);
		m_Return = _Return;
		// The title is inset 150 on each side and the subtitle 180, so both stay clear of the gift
		// image that overlaps the left edge.
		Rect rect = new Rect(150f, 5f, base.Rect.width - 300f, 50f);
		UIText.Create(this, "title", rect, Language.Get("ENABLE_NOTIFICATIONS"), UIRender.GetStyle("dialog_enable_notifications_title"));
		Rect rect2 = new Rect(180f, rect.y + rect.height + 5f, base.Rect.width - 360f, 20f);
		UIText.Create(this, "subtitle", rect2, Language.Get("AND_RECEIVE_EVERY_DAY"), UIRender.GetStyle("dialog_enable_notifications_subtitle"));
		UIImage uIImage = UIImage.Create(this, "flag", new Rect(0f, rect2.y + rect2.height + 20f, base.Rect.width, 108f), UIRender.GetStyle("enable_notifications_flag"));
		CreateFlagText(new Rect(0f, uIImage.Rect.y, uIImage.Rect.width, uIImage.Rect.height));
		UIImage.Create(this, "gift", new Rect(-140f, -50f, base.Rect.width, base.Rect.height), UIRender.GetStyle("enable_notifications_gift"));
		float num = 310f;
		// The button is centred horizontally and its top sits 90 above the bottom edge.
		UIButton.Create(this, "buy_button", new Rect((float)base.Rect.width * 0.5f - num * 0.5f, (float)base.Rect.height - 100f + 10f, num, 64f), true, true, true, Language.Get("PUSH_NOTIFICATIONS_TURN_ON"), UIRender.GetStyle("dialog_enable_notifications_ok"), OnOkClicked);
	}

	private void CreateFlagText(Rect _Rect)
	{
		// This fixed amount is used only for display here. Nothing in this class grants it.
		double num = 15000.0;
		string text = Utility.ToDisplayCurrencyString(num, false, false, true, true, false);
		string text2 = Language.Get("ENABLE_NOTIFICATIONS_FLAGTEXT_PART1");
		string text3 = Utility.StringFormat("{0}", text);
		string text4 = Language.Get("ENABLE_NOTIFICATIONS_FLAGTEXT_PART3");
		UIStyle uIStyle = UIRender.GetStyle("enable_notifications_flag_smalltext");
		string text5 = text2 + text4;
		// The fit style is computed from parts one and three together, so both small texts share
		// one size that fits 250 by 60.
		UIStyle fitStyle = uIStyle.GetFitStyle(text5, 250f, 60f);
		UIStyle style = UIRender.GetStyle("enable_notifications_flag_bigtext");
		float width = fitStyle.CalcWidth(text2);
		float num2 = fitStyle.CalcHeight(text2, width);
		float width2 = style.CalcWidth(text3);
		float num3 = style.CalcHeight(text3, width2);
		float width3 = fitStyle.CalcWidth(text4);
		float num4 = fitStyle.CalcHeight(text4, width3);
		float num5 = 210f;
		// The big amount is centred on the flag. num7 is the room left of it for part one plus a
		// 210 margin and a 10 gap. If num7 is negative, the amount shifts right by that much. For
		// example, flag width 600 and amount width 200 give num6 = 200. Part one width 80 then
		// gives num7 = -100, so num6 becomes 300.
		float num6 = (float)_Rect.width * 0.5f - width2 * 0.5f;
		float num7 = num6 - (width + num5 + 10f);
		if (num7 < 0f)
			num6 += Mathf.Abs(num7);
		float x = num6 - 10f - width;
		float num8 = ((float)_Rect.height - num3) * 0.5f;
		// The bottom of part one is aligned with the bottom of the big amount, then raised by 10%
		// of the amount's height.
		Rect rect = new Rect(x, num8 + (float)_Rect.y + (num3 - num2) - num3 * 0.1f, width, num2);
		UIText.Create(this, "flag_text_part1", rect, text2, fitStyle);
		Rect rect2 = new Rect(rect.x + rect.width + 10f, (float)_Rect.y + num8, width2, num3);
		UIText.Create(this, "flag_text_part2", rect2, text3, style);
		// Part three is clipped so it ends at least 50 before this node's right edge.
		float width4 = (float)base.Rect.width - rect2.x - rect2.width - 50f;
		float num9 = Mathf.Min(width3, width4);
		Rect rect3 = new Rect(rect2.x + rect2.width + 10f, num8 + (float)_Rect.y + num3 - num4 - num3 * 0.1f, num9, num4);
		UIText.Create(this, "flag_text_part3", rect3, text4, fitStyle);
	}

	private void OnOkClicked()
	{
		if (Account.instance != null)
			Account.instance.EnableNotificaitonInfo.PlayerEnableNotifications = true;
		RemoteNotificationManager.StartRemoteNotifications();
		if (m_Return != null)
			m_Return();
	}
}
