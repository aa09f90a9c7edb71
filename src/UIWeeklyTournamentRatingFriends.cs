/*
 * Fills the friends tab of the rating: it shows a loader, requests the rating asynchronously and,
 * when a social provider is logged in and may list friends, also fetches social friends who are
 * not using the app. Every outcome of that chain ends in FinishFriendsPopulation, which builds the
 * list and removes the loader. The list holds the rated places and, for an active tournament,
 * in-game friends not in the rating, then either cached social friends or a social login row.
 * Social friends are kept in a static cache keyed by account ID, so later instances for the same
 * account reuse them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UIWeeklyTournamentRatingFriends : UINode
{
	public static UIWeeklyTournamentRatingFriends Create(UINode _Group, string _ID, Rect _Rect, WeeklyTournamentInfo _Tournament)
	{
		var temp = UITools.CreateObject<UIWeeklyTournamentRatingFriends>(_Group, _ID);
		temp.Create(_Rect, _Tournament);
		return temp;
	}

	const int SEPARATOR_HEIGHT = 28;
	const int SHADOW_OFFSET = 12;
	/// <summary>
	/// Marker string placed among the list items to request the social login row.
	/// </summary>
	const string LOGIN_SOCIAL_BUTTON = "LOGIN_SOCIAL_BUTTON";

	UIImage m_Background;
	UINode m_ContentNode;
	UIObjectsList m_ObjectList;

	WeeklyTournamentInfo m_Tournament;
	WeeklyTournamentPlace[] m_Top;
	UILoader m_Loader;

	Color32 BackgroundColor
	{
		get
		{
			return this.HasVipSuffix() ?
				new Color32(105,1,81,255):
				new Color32(133,17,17,255);
		}
	}
	private void Create(Rect _Rect, WeeklyTournamentInfo _Tournament)
	{
		base.Create(_Rect);

		m_Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("white_pattern"));
		m_Background.Color = BackgroundColor;
		m_ContentNode = UINode.Create(this, "content", RectInLCS);

		// The loader stays visible until FinishFriendsPopulation removes it.
		m_Loader = UILoader.Create(this, "loader", RectInLCS, string.Empty);

		CreateHeaders();
		m_Tournament = _Tournament;
		_Tournament.GetRatingAsync(true, (WeeklyTournamentPlace[] top) => 
		{
			// The rating may arrive after this node has been destroyed; nothing is built then.
			if (this.IsNULL())
				return;

			m_Top = top;
			// Social friends are fetched only when the provider is logged in and may list friends;
			// otherwise the list is built right away without them.
			if(SocialManager.Instance as FriendListProviderSocialManager != null && ((FriendListProviderSocialManager)SocialManager.Instance).IsLoginValid && ((FriendListProviderSocialManager)SocialManager.Instance).CanGetFriends)
			{
				AddSocialFriends();
			}
			else
			{
				FinishFriendsPopulation();
			}
		});
	}

	void RecreateObjectList()
	{
		if (this.IsNULL())
			return;
		if(m_ObjectList.IsNotNULL())
			m_ObjectList.Remove();

		// The list starts below the header strip; the first lambda supplies the items, the second
		// builds one row per item according to its type.
		m_ObjectList = UIObjectsList.Create(m_ContentNode, "friends_object_list", new RectOffset(0,0,SEPARATOR_HEIGHT,0).Remove(RectInLCS), (_Query,_QueryID, _Reset, _Response) => 
		{
			var all = new ArrayList();
			all.AddRange(m_Top);

			if(m_Tournament.IsActive)
			{
				// Friends with no matching entry in m_Top, that is, friends who have not played.
				var topFriends = FriendManager.instance.Friends.Where(f => m_Top.FirstOrDefault(p => p.Player == f) == null).ToList();
				if(topFriends.Count() > 0) 
				{
					all.Add(Language.Get("TOURNAMENTS_WEEKLY_RATING_NOT_PLAYING_FRIENDS").ToUpperInvariant());
					all.AddRange(topFriends);
				}

				// The cache is used only if it was filled for the current account; without it, a
				// blank separator and the login row appear only when the provider is not logged in
				// or cannot list friends.
				if(m_AccountIdCache == Account.instance.ID && m_SocialCache != null)
				{
					all.Add(Language.Get("INVITE_FRIENDS_BUTTON_TEXT").ToUpperInvariant());
					all.AddRange(m_SocialCache);
				}
				else
				{
					if(SocialManager.Instance as FriendListProviderSocialManager != null)
					{
						if(!((FriendListProviderSocialManager)SocialManager.Instance).IsLoginValid || !((FriendListProviderSocialManager)SocialManager.Instance).CanGetFriends)
						{
							all.Add(string.Empty);
							all.Add(LOGIN_SOCIAL_BUTTON);
						}
					}
				}
					

			}

			if(_Response != null)
				_Response(all, _QueryID, _Reset);
		}, (_Group, _Background, _Item, _Index) => 
		{
			if(_Item is WeeklyTournamentPlace)
			{
				// _Index + 1 is passed as a one-based row number.
				var rank = m_Tournament.GetRankByPlace((_Item as WeeklyTournamentPlace).PlaceNumber);
				return UIWeeklyTournamentRatingPlayingFriendItem.Create(_Group, "item" + _Index, new Rect(0, 0, RectInLCS.width, 68), _Item as WeeklyTournamentPlace, rank, _Index + 1); 
			}
			else if(_Item is PlayerInfo)
			{
				return UIWeeklyTournamentRatingInvitableFriendItem.Create(_Group, "item" + _Index, new Rect(0, 0, RectInLCS.width, 68), _Item as PlayerInfo);
			}
			else if(_Item is SocialFriend)
			{
				return UIWeeklyTournamentRatingSocialFriendItem.Create(_Group, "item" + _Index, new Rect(0, 0, RectInLCS.width, 68), _Item as SocialFriend);
			}
			else if(_Item.ToString() == LOGIN_SOCIAL_BUTTON)
			{
				// The login row calls AddSocialFriends, which rebuilds the whole list once the
				// fetch ends.
				return UIGetSocialFriendsNode.Create(_Group, "get_social_friends", new Rect(0, 0, RectInLCS.width, 250f), AddSocialFriends);
			}
			else
			{
				var text =  _Item.ToString();
				return UIObjectsListItemSeparator.Create(_Group, "label", new Rect(0, 0, RectInLCS.width, 40f), text, string.IsNullOrEmpty(text)? null : UIRender.GetStyle("tournaments_rating_background_label"));
			}
		}, null, null, "tournaments_rating_background_player", false);

		// Runs the first query so the rows are filled at once.
		m_ObjectList.SearchAgainUsingLastQuery(true);
	}

	void CreateHeaders()
	{
		UINode.Create(this, "header", new Rect(0,0,RectInLCS.width,SEPARATOR_HEIGHT));

		UIImage.Create(this, "header_background", new Rect(0,0,RectInLCS.width,40f), UIRender.GetStyle("tournaments_rating_separator_ver_full"));
		UIText.Create(this, "header_friends", new Rect(110f,0f,200f, SEPARATOR_HEIGHT), Language.Format("TOURNAMENTS_WEEKLY_RATING_HEADER_FRIENDS", 1).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_separator_text"));
		UIText.Create(this, "header_points", new Rect(RectInLCS.width - 435f,0f,190.0f,SEPARATOR_HEIGHT), Language.Format("TOURNAMENTS_WEEKLY_POINTS_LONG2_TEXT", string.Empty).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_separator_text"));
		UIText.Create(this, "header_rank", new Rect(RectInLCS.width - 215f,0f,215f, SEPARATOR_HEIGHT), Language.Format("TOURNAMENTS_WEEKLY_RATING_HEADER_RANK", string.Empty).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_separator_text"));
	}

	/// <summary>
	/// Shared by all instances; an ID of 0 and a null list mean nothing is cached.
	/// </summary>
	static ulong m_AccountIdCache = 0;
	static List<SocialFriend> m_SocialCache = null;

	/// <summary>
	/// Does nothing unless the social manager is a friend-list provider; on success the friends are
	/// cached before the list is rebuilt.
	/// </summary>
	void AddSocialFriends()
	{
		var socialManager = SocialManager.Instance as FriendListProviderSocialManager;
		if(socialManager != null)
		{
			var initPromise = socialManager.Init();
			initPromise.OnFail(() => 
			{
				Print.LogError("Failed socialmanager init");
				FinishFriendsPopulation(); 
			});
			initPromise.OnCancel(() => 
			{
				Print.LogError("Cancel socialmanager init");
				FinishFriendsPopulation(); 
			});
			initPromise.OnSuccess(() => 
			{
				// The node can be gone by the time init finishes; the later callbacks rely on
				// RecreateObjectList's own check.
				if(this.IsNULL()) 
					return;
				var friendProm = socialManager.GetFriendsWithoutApp();
				friendProm.OnSuccess((_FriendList)=>
				{
					m_AccountIdCache = Account.instance.ID;
					m_SocialCache = _FriendList;
						FinishFriendsPopulation();
				});
				friendProm.OnCancel(() => {
					Print.LogError("Cancel getting friends");
					FinishFriendsPopulation();
				});
				friendProm.OnFail(() => {
					Print.LogError("Fail to get friends");
					FinishFriendsPopulation();
				});
			});
		}
	}

	/// <summary>
	/// RecreateObjectList removes any previous list, so this can run more than once, for example
	/// after a social login.
	/// </summary>
	void FinishFriendsPopulation()
	{
		RecreateObjectList();
		if(m_Loader.IsNotNULL())
			m_Loader.Remove();
	}

	public override void AttachAttribute( int _TypeID, UIAttribute _Attribute)
	{
		base.AttachAttribute(_TypeID, _Attribute);
		if(_Attribute is UIAttributeForceSuffix && m_Background.IsNotNULL())
		{
			m_Background.Color = BackgroundColor;
		}
	}
}
