/*
 * Shows a localized message, an "or" label and a social login button, and above them a
 * horizontally paged strip of other players' avatars fetched from the server. Create works out
 * m_PageWidth, the number of 100-unit cells that fit in the clip. UpdateStrangersList runs every
 * 60 seconds, asks for three pages of players and, on each reply, tears down and rebuilds the
 * strip and its page dots. Tapping an avatar opens that player in the friends menu's search page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UINewsFeedFriendsStub : UINode
{
	/// <summary>
	/// Avatar side length; cells sit every 100 units, so 95 plus the 5-unit padding fills each
	/// step.
	/// </summary>
	private const float FRIEND_SIZE = 95;
	private const float FRIEND_PADDING = 5;

	private UINode m_StrangersClip;
	private UIDraggable m_StrangersView;
	private UIPageDots m_StrangersDots;

	/// <summary>
	/// Avatars per page, not a width in units; it sets both the page layout and the request size.
	/// </summary>
	private int m_PageWidth;

	public static UINewsFeedFriendsStub Create(UINode _Group, string _ID, Rect _Rect)
	{
		UINewsFeedFriendsStub friendsStub = UITools.CreateObject<UINewsFeedFriendsStub>(_Group, _ID);
		friendsStub.Create(_Rect);
		return friendsStub;
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		// The first call runs immediately and then repeats every 60 seconds; calls while inactive
		// return early.
		this.InvokeRepeating("UpdateStrangersList", 0, 60);
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		float paddingRigth = 14f;
		float paddingLeft = 25f;

		// Left padding is removed from both sides, then the right padding as well; a width of 600
		// gives 550, then 536, with content starting at x 39.
		float rectWidth =  RectInLCS.width - 2f * paddingLeft;

		paddingLeft = paddingLeft + paddingRigth;
		rectWidth = rectWidth - paddingRigth;

		m_StrangersClip = UINode.Create(this, "strangers_clip", new Rect (paddingLeft, 10,rectWidth, 105f));
		m_StrangersClip.EnableAttribute(UIAttributeClipping.ID, true);

		//FRIEND_PADDING are between cells, so plus one cell and remove last
		float pageWidth = ( m_StrangersClip.RectInLCS.width + FRIEND_PADDING) / 100f;
		// A clip 536 wide gives (536 + 5) / 100 = 5.41, so five avatars per page.
		m_PageWidth = Mathf.FloorToInt(pageWidth);

		float starMessagePosition = m_StrangersClip.RectInLCS.yMax + 40f;
		float messageHeight = AppConfig.IS_HD ? 160 : 120;

		var titleStyle = new UIStyle(UIRender.GetStyle("social_friends_title_message")) {Alignment = TextAnchor.MiddleCenter};
		UIText.Create(this, "message", new Rect(paddingLeft, starMessagePosition, rectWidth, messageHeight), Language.Get("FRIENDS_LIST_EMPTY_MESSAGE").ToUpperInvariant(), titleStyle);

		starMessagePosition += messageHeight;

		UIText.Create(this, "or_label", new Rect(paddingLeft, starMessagePosition, rectWidth, 20), Language.Get("OFFER_OR").ToUpper(), UIRender.GetStyle("social_friends_title_message"));

		starMessagePosition += 20;

		UIButton loginButton = UIUtils.CreateSocialLoginButton(this, new Rect(0,0, 500,110), SocialLogin);
		var loginButtonRect = loginButton.Rect;
		// The button is centred 7 units right of the panel centre, halfway between the "or"
		// label's bottom and the panel's bottom.
		loginButtonRect.center = new Vector2(RectInLCS.center.x + paddingRigth / 2, (starMessagePosition + RectInLCS.yMax) / 2);
		loginButton.Rect = loginButtonRect;
	}

	private void OpenProfile(PlayerInfo _Info)
	{
		MenuFriends.Instantiate(UIFriends.PageType.Search, _Info, false);
	}

	private void SocialLogin()
	{
		// Only a social manager of this provider type can fetch friends; with any other, the
		// button does nothing.
		var socialManager = SocialManager.Instance as FriendListProviderSocialManager;
		if(socialManager == null)
			return;
		StatisticManager.LogUIButtonClick("UINewsFeedFriendsStub_social_login");
		socialManager.GetFriendsWithoutApp().OnResolved(() => MenuFriends.Instantiate(UIFriends.PageType.Friends, null, false));
	}

	private void UpdateStrangersList()
	{
		if (ExtensionUINode.IsNULL(this) || !this.gameObject.activeInHierarchy) return;

		if(Connector.Instance.Blocked)
			return;

		// On error the strip and dots are removed, leaving the panel with no strangers shown.
		Action<string> errorCallback = _Error =>
		{
			if (ExtensionUINode.IsNULL(this) || !this.gameObject.activeInHierarchy) return;
			if (ExtensionUINode.IsNotNULL(m_StrangersView)) m_StrangersView.Remove(-1);
			if (ExtensionUINode.IsNotNULL(m_StrangersDots)) m_StrangersDots.Remove(-1);
		};

		Action<PlayerInfo[]> callback = _Strangers =>
		{
			if (ExtensionUINode.IsNULL(this) || !this.gameObject.activeInHierarchy) return;
			if (ExtensionUINode.IsNotNULL(m_StrangersView)) m_StrangersView.Remove(-1);
			if (ExtensionUINode.IsNotNULL(m_StrangersDots)) m_StrangersDots.Remove(-1);
			// An empty or null reply also leaves no strip, since the old one was already removed
			// above.
			if(_Strangers == null || !_Strangers.Any())
			{
				return;
			}

			m_StrangersView = UIDraggable.Create(m_StrangersClip, "strangers_view", new RectOffset(1, 1, 0, 0).Remove(m_StrangersClip.RectInLCS), new Vector2(1f, 0f), UIDraggable.DraggableBehavior.Auto);
			var clipRect = m_StrangersClip.Rect;
			m_StrangersDots = UIPageDots.Create(this, "strangers_dots", new Rect(clipRect.x,clipRect.yMax, clipRect.width, 20), m_StrangersView);

			if(_Strangers.Length == 0)
				return;

			// Cell rects for one page sit at x 0, 100, 200 and so on, reused for every page.
			Rect[] pageFriendsRect = new Rect[m_PageWidth];

			int idx = 0;
			for(int column = 0; column < m_PageWidth; column++)
			{
				pageFriendsRect[idx] = new Rect(column * 100, 0, FRIEND_SIZE, FRIEND_SIZE);
				idx++;
			}

			// Twelve players at five per page give three pages, the last holding two.
			int pageCount = Mathf.CeilToInt((float)_Strangers.Length/m_PageWidth);
			for(int page = 0; page < pageCount; page++)
			{
				// Pages are spaced by the last cell's right edge plus padding: five cells end at
				// 495, so pages start at 0, 500 and 1000.
				UINode pageNode = UINode.Create(m_StrangersView.Movable,
					"page_" + page,
					new Rect(page * (pageFriendsRect.Last().xMax + FRIEND_PADDING), 2, pageFriendsRect.Last().xMax, FRIEND_SIZE));
				pageNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

				for(int column = 0; column < pageFriendsRect.Length; column++)
				{
					int index = page * m_PageWidth + column;
					// Cells past the end of the array stay empty, which only happens on the last
					// page.
					if(index >= _Strangers.Length)
						continue;

					PlayerInfo stranger = _Strangers[index];
					UINode avatarNode = UINode.Create(pageNode, "avatar_node_" + index, pageFriendsRect[column]);
					{
						UIPlayerAvatar.Create(avatarNode, "stranger_profile_face_" + index, avatarNode.RectInLCS, stranger, false);
						UIFrame.Create(avatarNode, "frame_" + index, new RectOffset(1, 1, 1, 1).Add(avatarNode.RectInLCS),
							UIRender.GetStyle("white_pattern"));
						UIButton.Create(avatarNode, "stranger_profile_button_" + index, avatarNode.RectInLCS, string.Empty, UIRender.GetStyle("menu_main_invite_friends"), () => this.OpenProfile(stranger), UIButtonHoverModificator.AppearingEffect);
					}
				}

				// The first page is widened to the full view width, and the last is shifted left
				// by the same amount so its right edge stays put; with a single page, only the
				// first rule applies.
				if(page == 0)
				{
					pageNode.RectInLCS = new Rect(pageNode.RectInLCS.x, pageNode.RectInLCS.y, m_StrangersView.RectInLCS.width, pageNode.RectInLCS.height);
				}
				else if(page == pageCount - 1)
				{
					pageNode.RectInLCS = new Rect(pageNode.RectInLCS.x - m_StrangersView.RectInLCS.width + pageNode.RectInLCS.width, pageNode.RectInLCS.y, m_StrangersView.RectInLCS.width, pageNode.RectInLCS.height);
				}
			}
			m_StrangersView.Movable.ApplyBoundChildRectToSelf();
			// Content bounds are applied before recentering, and the view snaps immediately to the
			// first page.
			m_StrangersView.Recenter(m_StrangersView.Movable.GetChilds().First(), true);
		};

		// Requests three pages' worth of players, for example 15 when five fit on a page.
		GameClient.instance.Send(new Network.Packets.GetStrangers(callback, errorCallback, m_PageWidth * 3));
	}
}
