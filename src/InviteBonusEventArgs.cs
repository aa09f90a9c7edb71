/*
 * Shows a chips bonus earned through an invite, either as a news-feed row or as a congratulation
 * dialog whose single button starts a social invite. The dialog text and the button share
 * ButtonText. CreateView deletes the event before building either view.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

public class InviteBonusEventArgs : ServerEventArgs
{
	public long Amount { get; set; }
	public string Comment { get; set; }

	[XmlIgnoreAttribute]
	public override ServerEventType Type { get { return ServerEventType.Bonuses; } }

	/// <summary>
	/// Invite bonuses share group 2 with earned-chips events.
	/// </summary>
	[XmlIgnoreAttribute]
	public override int GroupId { get { return 2; } } // Important

	public InviteBonusEventArgs() { }
	public InviteBonusEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment)
		: base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
	}

	private string Title { get { return Language.Format("NOTIFICATION_BONUS_CHIPS_VALUE", Utility.ToDisplayCurrencyString(Amount, useShortForm: false, isLong: false, separated: true, showThousandSeparators: true, isPoints: false)); } }
	/// <summary>
	/// The label appears both in the hint text and on the button, so changing the key changes both.
	/// </summary>
	private string ButtonText { get { return Language.Get("NOTIFICATION_BOX_INVITE_MORE").ToUpperInvariant(); } }

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		DeleteEvent();

		if (_Style == UIContentStyle.NewsFeed)
		{
			return CreateNewsFeedView(_Group, _Rect, _Index);
		}
		// Every style except NewsFeed gets this dialog, with the friend icon and a "GotChips"
		// sound.
		return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red,
												Language.Get("NOTIFICATION_CONGRATULATIONS").ToUpperInvariant(),
												Language.Get("NOTIFICATION_FRIEND").ToUpperInvariant(),
												UIDialogNotificationContent.CreateInnerFrame(AtlasManager.instance.PrefetchNotificationIcon("notification_friend"), false),
												UIDialogNotificationContent.CreateTexts(Title, Language.Format("NOTIFICATION_INVITE_TEXT", ButtonText), true),
									new Func<Action, UIContentButton[]>(_Close =>
									{
										return new UIContentButton[]
									   {
											new UIContentButton
											{
												Text = ButtonText,
												Delegate = InviteMore,
												Type = UIContentButton.ButtonType.PositiveRadial
											}
									   };
									}),
									UIDialog.BehaviourType.HideIfHidden,
										new Action(() => { SoundManager.instance.PlaySfx2D("GotChips"); }));
	}

	/// <summary>
	/// The button only starts a social invite; this class opens no store page.
	/// </summary>
	private void InviteMore()
	{
		InviteManager.InviteBySocial();
	}

	private UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, int _IndexInList)
	{
		return UINewsFeedUtility.CreateNewsFeedView(_Group,
													 _SuggestedRect,
													 AtlasManager.instance.PrefetchNotificationIcon("notification_friend", isNewsFeed: true),
													 _View =>
														{
															// The title sits at y 13. The subtitle below it is
															// 50 high, which leaves room for a longer bonus line
															// than the 24 used elsewhere.
															var loTitleView = UIText.Create(_View, "text", new Rect(0, 13, _View.RectInLCS.width, 28), Title.ToUpperInvariant(), UIRender.GetStyle("news_feed_item_text"));
															UIText.Create(_View, "text_small", new Rect(0, loTitleView.Rect.yMax + 2, _View.RectInLCS.width, 50), Language.Get("NOTIFICATION_BOX_BOUNS_INVITE"), UIRender.GetStyle("news_feed_item_text_small"));
														});
	}
}
