/*
 * Builds a panel that offers chips for logging in through a social network, made of a background
 * strip, a flag showing the formatted chip amount, a gift image, a social login button and a
 * privacy note. The static Create makes the node through UITools and then runs the private Create,
 * which stores the callback and amount before laying out the children. Pressing the button runs
 * the stored callback, if there is one, and then asks SocialManager to log in again with the
 * social account. Destroying the panel calls MenuMain.ShowPopupDialogs after the base teardown.
 */
using System;
using UnityEngine;

public class UISocialLoginRewardContent : UINode
{
	private Action m_Return;

	private long m_Amount;

	public static UISocialLoginRewardContent Create(UINode _Group, string _ID, Rect _Rect, Action _Return, long _Amount)
	{
		UISocialLoginRewardContent uISocialLoginRewardContent = UITools.CreateObject<UISocialLoginRewardContent>(_Group, _ID);
		uISocialLoginRewardContent.Create(_Rect, _Return, _Amount);
		return uISocialLoginRewardContent;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		MenuMain.ShowPopupDialogs();
	}

	private void Create(Rect _Rect, Action _Return, long _Amount)
	{
		base.Create(_Rect);
		m_Return = _Return;
		// m_Amount has to be set before CreateFlagText runs below, because that method formats it
		// into the flag caption.
		m_Amount = _Amount;
		UIImage.Create(this, "bottom_bg", new Rect(0f, base.Rect.height - 140f + 12f, base.Rect.width, 140f), UIRender.GetStyle("dialog_enable_notifications_bg"), false);
		UIImage.Create(this, "flag", new Rect(0f, 30f, base.Rect.width - 10f, 108f), UIRender.GetStyle("social_login_reward_flag"), false);
		CreateFlagText(new Rect(0f, 30f, base.Rect.width, 108f));
		UIImage.Create(this, "gift", new Rect(-130f, -80f, base.Rect.width, base.Rect.height), UIRender.GetStyle("social_login_reward_gift"), false);
		// The button is 400 wide and centred, and its top sits 180 above the panel's bottom edge;
		// in a 600-high panel the top is at 420.
		Rect rect = new Rect(base.Rect.width * 0.5f - 200f, base.Rect.height - 90f - 90f, 400f, 90f);
		UIUtils.CreateSocialLoginButton(this, rect, delegate
		{
			if (m_Return != null)
			{
				m_Return();
			}
			SocialManager.Instance.ReloginWithSocial();
		});
		UIText.Create(this, "bottom_text", new Rect(0f, base.Rect.height - 60f + 12f, base.Rect.width, 60f), Language.Get("WE_NOT_PUBLISH_SOCIAL_INFO"), UIRender.GetStyle("social_login_reward_not_publish_info"));
	}

	private void CreateFlagText(Rect _Rect)
	{
		Rect rect = new Rect(_Rect.x + 250f, _Rect.y + 10f, _Rect.width - base.Rect.x - 200f - 50f - 50f, 60f);
		string textString = Utility.ToDisplayCurrencyString(m_Amount);
		textString = Language.Format("NOTIFICATION_BONUS_CHIPS_VALUE", textString).ToUpperInvariant();
		UIText.Create(this, "flag_text", rect, textString, UIRender.GetStyle("social_login_reward_free_chips"));
		UIText.Create(this, "flag_text_bottom", new Rect(rect.x, rect.y + rect.height, rect.width, 30f), Language.Get("WHEN_YOU_SOCIAL_LOGIN"), UIRender.GetStyle("social_login_reward_when_social"));
	}
}
