using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Network.Packets;
using Promises;

/// <summary>
/// Facebook as the game's social network: the game login with the session's access token, the
/// friend lists and invites through the graph API and the request dialog. The SDK calls
/// themselves are the Do* hooks of the subclass.
/// </summary>
public abstract class FBSocialManager : FriendListProviderSocialManager, ILoginInterfaceProvider
{
	//====================================================
	// Consts
	//====================================================
	protected static readonly string[] ReadPermissions = { "public_profile", "email", "user_friends" };
	private const string FRIENDS_PERMISSION = "user_friends";
	private const int MAX_INVITE_RECIPIENTS = 50;

	//====================================================
	// Fields
	//====================================================
	private Deferred m_Init;

	//====================================================
	// Properties
	//====================================================
	public override AccountType AccountType
	{
		get { return AccountType.Facebook; }
	}

	public override string SocialName
	{
		get { return "Facebook"; }
	}

	public override bool CanGetFriends
	{
		get { return IsLoginValid && GetSessionPermissions().Contains(FRIENDS_PERMISSION); }
	}

	public override UIStyle InviteFriendsIcon
	{
		get { return UIRender.GetStyle("facebook_invite_icon"); }
	}

	public override UIStyle InviteFriendsStyle
	{
		get { return UIRender.GetStyle("button_facebook_invite"); }
	}

	public override string InviteFriendsLabel
	{
		get { return Language.Get("FRIENDS_INVITE_FACEBOOK"); }
	}

	/// <summary>
	/// The request dialog takes at most this many recipients at once.
	/// </summary>
	public override int? InviteLimit
	{
		get { return MAX_INVITE_RECIPIENTS; }
	}

	public string LoginLabel
	{
		get { return Language.Get("LOGIN_FACEBOOK"); }
	}

	public string LoginIcon
	{
		get { return "login_facebook_icon"; }
	}

	public UIStyle LoginButton
	{
		get { return UIRender.GetStyle("button_login_facebook"); }
	}

	//====================================================
	// Public functions
	//====================================================
	/// <summary>
	/// The SDK is set up once; every later call shares the first one's promise.
	/// </summary>
	public override Promise Init()
	{
		if (m_Init == null)
			m_Init = DoInit();
		return m_Init;
	}

	public override Promise<Login.ResponseArgs> GameLogin(bool _RecieveEmails)
	{
		Account.instance.SetAuthData(string.Empty, AccountType);
		return DoLogin().Then(() => LoginManager.LoginConnect(() =>
		{
			Deferred<Login.ResponseArgs> sendLoginPacket = new Deferred<Login.ResponseArgs>();
			GameClient.instance.Send(new LoginFacebook(GetAccessToken(), _RecieveEmails,
				sendLoginPacket.Success,
				_Error =>
				{
					sendLoginPacket.Fail(_Error.Error.Text);
					MenuUtils.ShowLoginErrorDialog(_Error, false);
				},
				() => sendLoginPacket.Cancel(),
				true));
			return sendLoginPacket;
		}));
	}

	/// <summary>
	/// A new account made through Facebook counts as a completed registration for its analytics.
	/// </summary>
	public override void OnCreateAccount(Login.ResponseArgs _Response)
	{
		ISocialMobileTracker tracker = this as ISocialMobileTracker;
		if (tracker != null)
			tracker.LogEvent("fb_mobile_complete_registration", new Dictionary<string, object> { { "fb_registration_method", SocialName } });
	}

	public override Deferred<List<SocialFriend>> GetFriends()
	{
		return RequestFriends("/me/friends");
	}

	public override Deferred<List<SocialFriend>> GetFriendsWithoutApp()
	{
		return RequestFriends("/me/invitable_friends");
	}

	/// <summary>
	/// Opens the request dialog with the redeem code in its message, addressed to the given
	/// friends or, with none, to friends the player picks there.
	/// </summary>
	public override Promise InviteFriends(string _Redeem, List<SocialFriend> _Friends = null)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{ "title", Language.Get("FRIENDS_INVITE_DIALOG_TITLE") },
			{ "message", Language.Format("FRIENDS_INVITE_DIALOG_SOCIAL_TEXT", _Redeem) }
		};
		if (_Friends != null && _Friends.Count > 0)
			parameters["to"] = string.Join(",", _Friends.Select(_Friend => _Friend.ID).ToArray());
		return DoLogin().Then(() => DoInviteFriends(parameters));
	}

	public Promise<object> GraphRequest(string _Request, Dictionary<string, string> _Params, string _CustomError)
	{
		return Init().Then(() => DoGraphRequest(_Request, _Params, _CustomError));
	}

	//====================================================
	// Protected functions
	//====================================================
	protected abstract Deferred DoInit();
	protected abstract Deferred<string> DoLogin();
	protected abstract Deferred<string> DoLogout();
	protected abstract Deferred<string> DoInviteFriends(Dictionary<string, object> _Params);
	protected abstract Deferred<string> DoUploadScreenshot(string _Link);
	protected abstract string GetAccessToken();
	protected abstract Deferred<object> DoGraphRequest(string _Request, Dictionary<string, string> _Params, string _CustomError);
	protected abstract List<object> GetSessionPermissions();
	protected abstract Deferred<string> DoRequestPermissions(string[] _Permissions, string _CustomError);

	//====================================================
	// Private functions
	//====================================================
	/// <summary>
	/// Signs in, asks for the friend list permission when the session lacks it, then reads the
	/// list: graph "data" entries with id, name, first_name and picture.data.url.
	/// </summary>
	private Deferred<List<SocialFriend>> RequestFriends(string _Request)
	{
		string error = Language.Format("ERROR_GET_SOCIAL_FRIENDS", SocialName);
		Dictionary<string, string> fields = new Dictionary<string, string> { { "fields", "id,name,first_name,picture" } };
		return DoLogin()
			.Then(() => CanGetFriends ? Resolved() : DoRequestPermissions(new[] { FRIENDS_PERMISSION }, error))
			.Then(() => GraphRequest(_Request, fields, error))
			.Then((object _Reply) =>
			{
				Deferred<List<SocialFriend>> friends = new Deferred<List<SocialFriend>>();
				friends.Success(ParseFriends(_Reply));
				return friends;
			});
	}

	private static Deferred<string> Resolved()
	{
		Deferred<string> resolved = new Deferred<string>();
		resolved.Success();
		return resolved;
	}

	private static List<SocialFriend> ParseFriends(object _Reply)
	{
		List<SocialFriend> friends = new List<SocialFriend>();
		IDictionary reply = _Reply as IDictionary;
		IEnumerable data = reply != null ? reply["data"] as IEnumerable : null;
		if (data == null)
			return friends;
		foreach (IDictionary friend in data.OfType<IDictionary>())
		{
			IDictionary picture = friend.Contains("picture") ? friend["picture"] as IDictionary : null;
			IDictionary pictureData = picture != null && picture.Contains("data") ? picture["data"] as IDictionary : null;
			friends.Add(new SocialFriend(
				friend.Contains("id") ? (string)friend["id"] : string.Empty,
				friend.Contains("name") ? (string)friend["name"] : string.Empty,
				friend.Contains("first_name") ? (string)friend["first_name"] : null,
				pictureData != null && pictureData.Contains("url") ? (string)pictureData["url"] : null));
		}
		return friends;
	}
}
