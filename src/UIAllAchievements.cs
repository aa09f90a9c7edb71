/*
 * Shows one player's achievements for one game as a scrolling list whose first item is the GameID
 * header, followed by lines of up to four achievement columns. Create builds hidden content and
 * loader nodes inside an inner frame, hooks FindAchievements and CreateAchievement into the list,
 * and starts UpdateAchievements. That request shows the loader; on success it stores the
 * achievements, rebuilds m_AchievementGroups through CreateAchievements, reveals the content and
 * asks the list to query again. While enabled, the node listens to OnAchievementsUpdate and
 * reloads for account players.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAllAchievements : UINode
{
	private const int ROW_COUNT = 4;

	private PlayerInfo m_Player;

	private GameID m_GameID;

	private UINode m_Content;

	private UINode m_Loader;

	private UIObjectsList m_ObjectList;

	private Achievement[] m_Achievements;

	/// <summary>
	/// These are the items fed to the list: the GameID header first, then AchievementsLine values.
	/// </summary>
	private List<object> m_AchievementGroups = new List<object>();

	public static UIAllAchievements Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, GameID _GameID)
	{
		UIAllAchievements uIAllAchievements = UITools.CreateObject<UIAllAchievements>(_Group, _ID);
		uIAllAchievements.Create(_Rect, _Player, _GameID);
		return uIAllAchievements;
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		// The handler is subscribed on enable and removed on disable, so a disabled view does not
		// reload.
		AchievementManager.Instance.OnAchievementsUpdate += OnAchievementsUpdate;
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		AchievementManager.Instance.OnAchievementsUpdate -= OnAchievementsUpdate;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, GameID _GameID)
	{
		Create(_Rect);
		m_Player = _Player;
		m_GameID = _GameID;
		UIUtils.CreateInnerFrame(this, RectInLCS, delegate(Rect _FrameRect)
		{
			m_Content = UINode.Create(this, "content", _FrameRect, false);
			m_Loader = UILoader.Create(this, "loader", _FrameRect, string.Empty, null, null, 0f);
			m_Content.gameObject.SetActive(false);
			m_Loader.gameObject.SetActive(false);
			m_AchievementGroups.Clear();
			// The list holds only the header until CreateAchievements runs.
			m_AchievementGroups.Add(_GameID);
			m_ObjectList = UIObjectsList.Create(m_Content, "list", m_Content.RectInLCS, FindAchievements, CreateAchievement, null, null, null, true, UIDraggable.DraggableBehavior.None, true);
			m_ObjectList.EnableAttribute(UIAttributeClipping.ID, true);
			m_ObjectList.SearchAgainUsingLastQuery(false);
			UpdateAchievements();
		}, false, null, null);
	}

	private void FindAchievements(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
	{
		if (ExtensionUINode.IsNULL(this))
		{
			return;
		}
		ArrayList arrayList = new ArrayList();
		// The list gets a fresh ArrayList holding the current items, so later Clear calls in
		// CreateAchievements do not change it.
		arrayList.AddRange(m_AchievementGroups.ToArray());
		if (_Response != null)
		{
			_Response(arrayList, _QueryID, _Reset);
		}
	}

	private UIObjectsListItem CreateAchievement(UINode _Group, string _Background, object _Item, int _Index)
	{
		if (_Item is GameID)
		{
			GameID gid = (GameID)_Item;
			Rect rect = new Rect(0f, 0f, m_ObjectList.RectInLCS.width, 110f);
			// GameID.INVALID selects the common-achievements header texts.
			if (gid != GameID.INVALID)
			{
				return UIAchievementListItem.Create(_Group, "game_info", rect, Language.Format("ACHIEVEMENTS_ALL_TITLE", Account.instance.GetTitleByGameID(gid)).ToUpperInvariant(), Language.Format("ACHIEVEMENTS_ALL_DESCRIPTION", Account.instance.GetTitleByGameID(gid)));
			}
			return UIAchievementListItem.Create(_Group, "game_info", rect, Language.Get("ACHIEVEMENTS_COMMON_TITLE", false, null), Language.Get("ACHIEVEMENTS_COMMON_DESCRIPTION", false, null));
		}
		if (_Item is AchievementsLine)
		{
			// The 204 height matches the row layout in UIAchievementGroupListItem, leaving 6 above
			// the icon.
			Rect lineRect = new Rect(0f, 0f, m_ObjectList.RectInLCS.width, 204f);
			return UIAchievementGroupListItem.Create(_Group, "achievement", lineRect, m_Player, (AchievementsLine)_Item, m_Achievements);
		}
		return null;
	}

	private void UpdateAchievements()
	{
		m_Content.gameObject.SetActive(false);
		m_Loader.gameObject.SetActive(true);
		AchievementManager.RequestAchievements(m_Player.ID, delegate(Achievement[] _Achievements)
		{
			// The callback checks that the node still exists before touching its fields.
			if (!ExtensionUINode.IsNULL(this))
			{
				m_Achievements = _Achievements;
				CreateAchievements();
				if (ExtensionUINode.IsNotNULL(m_Content))
				{
					m_Content.gameObject.SetActive(true);
				}
				if (ExtensionUINode.IsNotNULL(m_Loader))
				{
					m_Loader.gameObject.SetActive(false);
				}
				if (ExtensionUINode.IsNotNULL(m_ObjectList))
				{
					m_ObjectList.SearchAgainUsingLastQuery(false);
				}
			}
		}, delegate(string _Message)
		{
			// On failure the loader is hidden but the content stays hidden, leaving the frame
			// empty.
			Print.LogError(string.Format("Update achievements failed. Message: '{0}'", _Message));
			if (ExtensionUINode.IsNotNULL(m_Loader))
			{
				m_Loader.gameObject.SetActive(false);
			}
		});
	}

	private void CreateAchievements()
	{
		m_AchievementGroups.Clear();
		m_AchievementGroups.Add(m_GameID);
		IEnumerable<AchievementGroup> groups = AchievementManager.Instance.Groups;
		// Without groups, only the header remains in the list.
		if (groups == null)
		{
			return;
		}
		int column = 0;
		List<AchievementsLine> lines = new List<AchievementsLine>();
		foreach (AchievementGroup group in groups)
		{
			if (group.GID != m_GameID)
			{
				continue;
			}
			Achievement achievement = null;
			// An account prefers the lowest-rank achieved, unclaimed achievement, then the highest
			// achieved rank, then the group's first item. For example, achieved ranks 1 to 3 with
			// 2 and 3 unclaimed picks 2; with all claimed it picks 3.
			if (m_Player.IsAccount)
			{
				achievement = GetMinRankAchievement(group.ID, m_Achievements);
			}
			if (achievement == null)
			{
				achievement = GetMaxRankAchievement(group.ID, m_Achievements);
			}
			if (achievement == null)
			{
				achievement = Achievement.GetAchievement(group.Items[0].ID, m_Achievements);
			}
			// Hidden groups appear only once their chosen achievement is achieved.
			if (!group.Visible)
			{
				if (achievement == null || !achievement.Achieved)
				{
					continue;
				}
			}
			if (achievement == null)
			{
				continue;
			}
			// A new line starts when the last one is full; six groups give one full line and one
			// line with two filled slots, whose other two keep ID 0.
			if (lines.Count == 0 || column >= lines[lines.Count - 1].Achievements.Length)
			{
				column = 0;
				lines.Add(new AchievementsLine { Achievements = new AchievementInfo[ROW_COUNT] });
			}
			lines[lines.Count - 1].Achievements[column++] = new AchievementInfo
			{
				ID = achievement.ID,
				Claimed = achievement.Claimed,
				Achieved = achievement.Achieved
			};
		}
		foreach (AchievementsLine line in lines)
		{
			m_AchievementGroups.Add(line);
		}
	}

	private void OnAchievementsUpdate()
	{
		// Only account players reload on updates.
		if (!ExtensionUINode.IsNULL(this) && m_Player.IsAccount)
		{
			UpdateAchievements();
		}
	}

	private Achievement GetMinRankAchievement(ulong _GroupID, Achievement[] _Achievements)
	{
		Achievement result = null;
		foreach (Achievement achievement in _Achievements)
		{
			AchievementDescr description = achievement.Description;
			if (description == null || description.GroupID != _GroupID || !achievement.Achieved || achievement.Claimed)
			{
				continue;
			}
			if (result == null)
			{
				result = achievement;
			}
			else if (description.Rank < result.Description.Rank)
			{
				result = achievement;
			}
		}
		return result;
	}

	private Achievement GetMaxRankAchievement(ulong _GroupID, Achievement[] _Achievements)
	{
		Achievement result = null;
		foreach (Achievement achievement in _Achievements)
		{
			AchievementDescr description = achievement.Description;
			if (description == null || description.GroupID != _GroupID || !achievement.Achieved)
			{
				continue;
			}
			if (result == null)
			{
				result = achievement;
			}
			else if (description.Rank > result.Description.Rank)
			{
				result = achievement;
			}
		}
		return result;
	}

	public struct AchievementsLine
	{
		public AchievementInfo[] Achievements;

		public override int GetHashCode()
		{
			// The hash starts from the length and folds in each slot as hash * 17 + slot hash.
			int hash = Achievements.Length;
			for (int i = 0; i < Achievements.Length; i++)
			{
				hash = hash * 17 + Achievements[i].GetHashCode();
			}
			return hash;
		}

		public override bool Equals(object obj)
		{
			// Lines are equal when their lengths match and every slot is equal field by field.
			AchievementsLine other = (AchievementsLine)obj;
			if (other.Achievements.Length != Achievements.Length)
			{
				return false;
			}
			for (int i = 0; i < other.Achievements.Length; i++)
			{
				if (!other.Achievements[i].Equals(Achievements[i]))
				{
					return false;
				}
			}
			return true;
		}
	}

	public struct AchievementInfo
	{
		public ulong ID;

		public bool Claimed;

		public bool Achieved;
	}
}
