using System;
using System.Collections.Generic;
using System.Linq;
using Network.Packets;

/// <summary>
/// The achievements of the game: their groups and descriptions from the login, the player's next
/// achievements shown in the news feed (GETNEXTACHIEVEMENTS), any player's achievements
/// (GETACHIEVEMENTS) and claiming a reward. Listeners hear when the player's achievements change.
/// </summary>
public class AchievementManager
{
	//====================================================
	// Consts
	//====================================================
	private const int NEXT_ACHIEVEMENTS_COUNT = 3;

	//====================================================
	// Fields
	//====================================================
	private static AchievementManager m_Instance;

	private AchievementGroup[] m_Groups = new AchievementGroup[0];
	private readonly Dictionary<ulong, AchievementDescr> m_Descriptions = new Dictionary<ulong, AchievementDescr>();
	private bool m_NextRequested;

	//====================================================
	// Events
	//====================================================
	public event Action OnAchievementsUpdate;
	public event Action GotNextAchievements;

	//====================================================
	// Properties
	//====================================================
	public static AchievementManager Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new AchievementManager();
			return m_Instance;
		}
	}

	public IEnumerable<AchievementGroup> Groups
	{
		get { return m_Groups; }
	}

	/// <summary>
	/// The achievements the player works on next; null until the first reply.
	/// </summary>
	public Achievement[] NextAchievements { get; private set; }

	/// <summary>
	/// False once the player earned or claimed something since NextAchievements came.
	/// </summary>
	public bool NextAchievementValid { get; private set; }

	//====================================================
	// Public functions
	//====================================================
	private AchievementManager()
	{
		EventSink.AchievementGot += _Args => InvalidateAchievements();
	}

	public void Init(AchievementGroup[] _Groups)
	{
		m_Groups = _Groups ?? new AchievementGroup[0];
		m_Descriptions.Clear();
		foreach (AchievementGroup group in m_Groups)
		{
			if (group.Items == null)
				continue;
			foreach (AchievementDescr descr in group.Items)
				m_Descriptions[descr.ID] = descr;
		}
		NextAchievements = null;
		InvalidateAchievements();
	}

	public AchievementGroup GetAchievementGroup(ulong _GroupID)
	{
		return m_Groups.FirstOrDefault(_Group => _Group.ID == _GroupID);
	}

	public AchievementDescr GetAchievementDescr(ulong _ID)
	{
		AchievementDescr descr;
		return m_Descriptions.TryGetValue(_ID, out descr) ? descr : null;
	}

	/// <summary>
	/// True for the content of a game this app does not play (it belongs to a sibling app).
	/// </summary>
	public bool IsOtherGameContent(GameID _GameID)
	{
		return _GameID != GameID.INVALID && !TableManager.Instance.IsSupport(_GameID);
	}

	/// <summary>
	/// The games of the visible groups: the ones this app plays first, then the others, each part
	/// by game ID.
	/// </summary>
	public List<GameID> GetSortedGameIDs()
	{
		return m_Groups.Where(_Group => _Group.Visible)
		               .Select(_Group => _Group.GID)
		               .Distinct()
		               .OrderBy(_GameID => IsOtherGameContent(_GameID))
		               .ThenBy(_GameID => (uint)_GameID)
		               .ToList();
	}

	/// <summary>
	/// Asks for the next achievements once at a time; GotNextAchievements follows the reply.
	/// </summary>
	public void RequestNextAchievements()
	{
		if (m_NextRequested)
			return;
		m_NextRequested = true;
		GameClient.instance.Send(new GetNextAchievements(NEXT_ACHIEVEMENTS_COUNT, _Achievements =>
		{
			m_NextRequested = false;
			NextAchievements = _Achievements ?? new Achievement[0];
			NextAchievementValid = true;
			if (GotNextAchievements != null)
				GotNextAchievements();
		}, _Error =>
		{
			m_NextRequested = false;
			Print.LogError("GetNextAchievements failed: " + _Error);
		}));
	}

	public static void RequestAchievements(ulong _PlayerID, Action<Achievement[]> _Success, Action<string> _Failed)
	{
		GameClient.instance.Send(new GetAchievements(_PlayerID, _Success, _Error =>
		{
			Print.LogError("GetAchievements failed: " + _Error);
			if (_Failed != null)
				_Failed(_Error);
		}));
	}

	/// <summary>
	/// A player's achievements for a view that shows the best _Count of each game; the account's
	/// own view also refreshes the next achievements once they are stale.
	/// </summary>
	public static void RequestAchievements(ulong _PlayerID, int _Count, bool _IsAccount, Action<Achievement[]> _Success, Action<string> _Failed)
	{
		if (_IsAccount && !Instance.NextAchievementValid)
			Instance.RequestNextAchievements();
		RequestAchievements(_PlayerID, _Success, _Failed);
	}

	public void ClaimReward(ulong _ID)
	{
		GameClient.instance.Send(new ClaimAchievementReward(_ID, () =>
		{
			MarkGotArgsAsClaimed(_ID);
			InvalidateAchievements();
		}, _Error =>
		{
			Print.LogError("ClaimAchievementReward failed: " + _Error);
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), _Error, true);
		}));
	}

	//====================================================
	// Private functions
	//====================================================
	/// <summary>
	/// The stale next achievements are asked for again once they were asked for at all; the news
	/// feed rebuilds its rows on the answer.
	/// </summary>
	private void InvalidateAchievements()
	{
		NextAchievementValid = false;
		if (NextAchievements != null)
			RequestNextAchievements();
		if (OnAchievementsUpdate != null)
			OnAchievementsUpdate();
	}

	/// <summary>
	/// The stored events of the claimed achievement turn claimed, so its row moves to the collected
	/// group and offers no claim again.
	/// </summary>
	private void MarkGotArgsAsClaimed(ulong _ID)
	{
		EventManager.EventsList list;
		if (!EventManager.Instance.History.TryGetValue(ServerEventType.Achievements, out list))
			return;
		bool changed = false;
		foreach (AchievementGotEventArgs args in list.List.OfType<AchievementGotEventArgs>().Where(_Args => _Args.AchievementID == _ID && !_Args.Claimed))
		{
			args.Claimed = true;
			args.DateOfLastChange = DateTime.Now;
			changed = true;
		}
		if (changed)
			list.SetDirty();
	}
}
