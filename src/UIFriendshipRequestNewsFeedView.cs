/*
 * Renders a friend-request tile in the news feed. While the request still needs an answer, it
 * shows the sender's nick, a request line, friend info and decline/accept buttons. Once the
 * request is answered, only a faded nick and the info remain. m_Result holds the result seen by
 * the last CreateContent, and CheckItem reports a change when the request's live result differs
 * from it. Pressing a button answers the request, removes both buttons and puts a status text in
 * their place.
 */
using UnityEngine;

public class UIFriendshipRequestNewsFeedView : UINewsFeedItemViewBase
{
	FriendshipRequestEventArgs m_Request;
	/// <summary>
	/// Result captured when the content was last built.
	/// </summary>
	FriendshipRequestEventArgs.RequestResult m_Result;
	/// <summary>
	/// Parent and slot of the buttons, kept so ButtonPressed can put its text in the same place.
	/// </summary>
	UINode m_ButtonsParent;
	Rect m_ButtonsRect;
	
	public static UIFriendshipRequestNewsFeedView Create(UINode _Parent, string _ID, Rect _Rect, FriendshipRequestEventArgs _Request)
	{
		var view = CreateObject<UIFriendshipRequestNewsFeedView>(_Parent, _ID);
		view.Create(_Rect, _Request);
		return view;
	}
	
	protected override bool CheckItem()
	{
		return m_Request.Result != m_Result;
	}
	
	protected override void CreateContent(UINode _Content)
	{
		m_Result = m_Request.Result;
		
		UINewsFeedUtility.CreateFriendAvatar(_Content, new Rect(17f, (_Content.Rect.height - 88f) * 0.5f, 88f, 88f), m_Request.Player);
		
		// A pending request needs a taller block for the extra friend-info row.
		float requestHeight = m_Request.Result == FriendshipRequestEventArgs.RequestResult.NEED_ACTIONS ? 86f : 64f;
		// The block is centred vertically on this node's Rect. For example, a height of 120 gives
		// y 17 for a pending request and 28 otherwise.
		UINode infoNode = Create(_Content, "info", new Rect(121f, (Rect.height - requestHeight) * 0.5f, Rect.width - 121f, requestHeight));
		
		if (m_Request.Result != FriendshipRequestEventArgs.RequestResult.NEED_ACTIONS)
		{
			CreateCompletedRequestView(infoNode);
		}
		else
		{
			CreateNewRequestView(infoNode);
		}
	}
	
	void Create(Rect _Rect, FriendshipRequestEventArgs _Request)
	{
		m_Request = _Request;
		Create(_Rect, ServerEventType.Friends);
	}
	
	void CreateNewRequestView(UINode _Content)
	{
		// The nick and the text stop short of the 225-wide button slot and its 11-unit margin on
		// the right.
		UIPlayerNick.Create(_Content, "nick", new Rect(0f, -4f, _Content.Rect.width - 225f - 11f, 34f), m_Request.Player, UIRender.GetStyle("news_feed_friend_nick"));
		
		UIText.Create(_Content, "text", new Rect(0f, 28f, _Content.Rect.width - 225f - 11f, 24f), Language.Get("NEWS_FEED_FRIENDS_REQUEST_TEXT"), 
					  UIRender.GetStyle("news_feed_friendship_request_text"));
		UINewsFeedUtility.CreateFriendInfo(_Content, new Rect(0f, 61f, _Content.Rect.width, 26f), m_Request.Player);
		
		CreateButtons(_Content, new Rect(_Content.Rect.width - 225f - 11f, 11f, 225f, 62f));
	}
	
	void CreateCompletedRequestView(UINode _Content)
	{
		UIPlayerNick nick = UIPlayerNick.Create(_Content, "nick", new Rect(0f, 0f, _Content.Rect.width, 34f), m_Request.Player, UIRender.GetStyle("news_feed_friend_nick"));
		nick.Alpha = 0.5f;
		
		UINewsFeedUtility.CreateFriendInfo(_Content, new Rect(0f, 36f, _Content.Rect.width, 24f), m_Request.Player);
	}
	
	void CreateButtons(UINode _Content, Rect _Rect)
	{
		m_ButtonsParent = _Content;
		m_ButtonsRect = _Rect;
		// The slot splits in half: decline on the left, accept on the right.
		Rect declineRect = new Rect(_Rect.x, _Rect.y, _Rect.width / 2f, _Rect.height);
		Rect acceptRect = new Rect(_Rect.x + _Rect.width / 2f, _Rect.y, _Rect.width / 2f, _Rect.height);
		
		// Declared before assignment so each click handler can remove both buttons.
		UIButton accept = null;
		UIButton decline = null;
		
		accept = UIButton.Create(_Content, "accept_button", acceptRect, "", UIRender.GetStyle("events_box_accept_button"), () =>
		{
			m_Request.AcceptFriend();
			accept.Remove();
			decline.Remove();
			
			ButtonPressed(Language.Get("NOTIFICATION_BOX_ACCEPTED"));
			StatisticManager.LogUIButtonClick("newsfeed_friendship_request_accepted");
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
		
		decline = UIButton.Create(_Content, "decline_button", declineRect, "", UIRender.GetStyle("events_box_decline_button"), () =>
		{
			m_Request.DeclineFriend();
			accept.Remove();
			decline.Remove();
			
			ButtonPressed(Language.Get("NOTIFICATION_BOX_DECLINE"));
			StatisticManager.LogUIButtonClick("newsfeed_friendship_request_declined");
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
		
		UIStyle acceptStyle = UIRender.GetStyle("dialog_game_notification_accept");
		// Each icon's rect stops 2 units short of the button's bottom edge. The icons ignore
		// events so clicks reach the button beneath.
		UIImage acceptIcon = UIImage.Create(accept, "icon", new RectOffset(0, 0, 0, 2).Remove(new Rect(0f, 0f, acceptRect.width, acceptRect.height)), acceptStyle, false);
		acceptIcon.IgnoreEvents = true;
		
		UIStyle declineStyle = UIRender.GetStyle("dialog_game_notification_decline");
		UIImage declineIcon = UIImage.Create(decline, "icon", new RectOffset(0, 0, 0, 2).Remove(new Rect(0f, 0f, declineRect.width, declineRect.height)), declineStyle, false);
		declineIcon.IgnoreEvents = true;
	}

	/// <summary>
	/// The removed buttons' slot shows the choice made until the request's new result rebuilds
	/// the tile.
	/// </summary>
	void ButtonPressed(string _Text)
	{
		UIText.Create(m_ButtonsParent, "pressed_text", m_ButtonsRect, _Text, UIRender.GetStyle("news_feed_friendship_request_text"));
	}
}
