/*
 * Social contracts: inviting friends with a redeem code and an optional list, fetching the friend
 * list, the look of the login control, event and purchase tracking, payment and currency, and a
 * source of player info.
 */
using System.Collections.Generic;
using Promises;

public interface IFriendsInviter
{
	Promise InviteFriends(string _Redeem, List<SocialFriend> _Friends = null);

	UIStyle InviteFriendsIcon { get; }
	UIStyle InviteFriendsStyle { get; }
	string InviteFriendsLabel { get; }
	int? InviteLimit { get; }
}

public interface IFriendListProvider : IFriendsInviter
{
	/// <summary>
	/// Extends the inviter, so any friend list provider can also send invites.
	/// </summary>
	Deferred<List<SocialFriend>> GetFriends();
}

public interface ILoginInterfaceProvider
{
	string LoginLabel { get; }
	string LoginIcon { get; }
	UIStyle LoginButton { get; }
}

public interface ISocialMobileTracker
{
	void LogEvent(string _Event, Dictionary<string, object> _Parameters);
	void LogPurchase(double _Amount, string _Currency);
}

public interface ISocialPayment
{
	Promise<CurrencyInfo> GetCurrency();
	Promise Pay(string _ItemID);
}

public interface IPlayerInfoProvider
{
	PlayerInfo PlayerInfo { get; }
}
