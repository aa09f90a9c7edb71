using System.Collections.Generic;
using System.Linq;
using Promises;

/// <summary>
/// A social network that lists the player's friends and invites them. The friends already invited
/// are remembered per game account (PlayerPrefs "SOCIAL_INVITED_FRIENDS_&lt;uid&gt;", their IDs
/// joined by commas), so the lists can show who was asked.
/// </summary>
public abstract class FriendListProviderSocialManager : SocialManager, IFriendListProvider
{
	//====================================================
	// Consts
	//====================================================
	private const string INVITED_FRIENDS_KEY = "SOCIAL_INVITED_FRIENDS_";

	//====================================================
	// Fields
	//====================================================
	private readonly HashSet<string> m_InvitedFriends = new HashSet<string>();

	//====================================================
	// Properties
	//====================================================
	public abstract bool IsLoginValid { get; }

	/// <summary>
	/// Signed in, and allowed to read the friend list.
	/// </summary>
	public abstract bool CanGetFriends { get; }

	public abstract UIStyle InviteFriendsIcon { get; }
	public abstract UIStyle InviteFriendsStyle { get; }
	public abstract string InviteFriendsLabel { get; }
	public abstract int? InviteLimit { get; }

	private static string InvitedFriendsKey
	{
		get { return INVITED_FRIENDS_KEY + Account.instance.ID; }
	}

	//====================================================
	// Public functions
	//====================================================
	public abstract Promise Init();

	/// <summary>
	/// The friends who play the game.
	/// </summary>
	public abstract Deferred<List<SocialFriend>> GetFriends();

	/// <summary>
	/// The friends who can be invited to the game.
	/// </summary>
	public abstract Deferred<List<SocialFriend>> GetFriendsWithoutApp();

	public abstract Promise InviteFriends(string _Redeem, List<SocialFriend> _Friends = null);

	public void LoadInvitedFriendsCache()
	{
		m_InvitedFriends.Clear();
		string saved = PlayerPrefsController.GetString(InvitedFriendsKey, string.Empty);
		foreach (string id in saved.Split(',').Where(_ID => !string.IsNullOrEmpty(_ID)))
			m_InvitedFriends.Add(id);
	}

	public void AddInvitedFriendToCache(SocialFriend _Friend)
	{
		if (_Friend == null || !m_InvitedFriends.Add(_Friend.ID))
			return;
		PlayerPrefsController.SetString(InvitedFriendsKey, string.Join(",", m_InvitedFriends.ToArray()));
	}

	public bool FriendIsInvited(SocialFriend _Friend)
	{
		return _Friend != null && m_InvitedFriends.Contains(_Friend.ID);
	}
}
