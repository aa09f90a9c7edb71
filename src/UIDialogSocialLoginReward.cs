/*
 * Asks the server for the social-login registration bonus while a processing overlay is shown. A
 * reward modal appears only for a positive bonus, and showing it calls Shown on the reward info. A
 * flag set by the login button decides whether removal logs a close click, so a login is not also
 * counted as a close.
 */
using UnityEngine;

using Network;
using Network.Packets;

public class UIDialogSocialLoginReward
{
	public static string ID	{ get { return "UIDialogSocialLoginReward"; } }

	public static void Instantiate()
	{
		UIProcessing.Instantiate();
		GameClient.instance.Send(
			new SeeFacebookRegBonus(
				delegate (long bonus) {
					UIProcessing.DestroyInstance();

					// For a zero or negative bonus the overlay is already gone, nothing is shown
					// and Shown is not called.
					if (bonus <= 0)
						return;

					UIDialogModal dialog = null;

					bool loginClicked = false;
					Account.instance.SocialLoginRewardInfo.Shown();

					System.Action closeAction = delegate
					{
						if (dialog.IsNotNULL())
							dialog.Remove();
					};

					System.Action loginClickedAction = delegate
					{
						StatisticManager.LogSocialLoginRewardLoginClicked();
						loginClicked = true;
						closeAction();
					};

					dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(724.0f, 450.0f), delegate(Rect __DialogRect)
						{
							return UIWindowFrame.Create(null, "window_frame", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
								{
									var content = UISocialLoginRewardContent.Create(__Frame, "social_login_reward_content", __FrameRect, loginClickedAction, bonus);

                                    return content.Rect;
								}, closeAction, UIRender.GetStyle("dialog_login_reward_bg"), false, false);
						}, true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.HideIfHidden, null, 3.0f);
					// Runs on every removal, whether it comes from the frame's close or from the
					// login button.
					dialog.OnRemove += delegate(UINode obj)
					{
						if (!loginClicked)
							StatisticManager.LogSocialLoginRewardCloseClicked();
					};
				}, delegate () {
				// On failure, only the overlay is removed.
				UIProcessing.DestroyInstance();
			}));
	}
}
