/*
 * Holds one player's achievement state read from XML and chooses which achievements to show.
 * ParseAll turns XML elements into instances, and GetAchievements lines them up with a group's
 * descriptors. GetTopAchievements keeps one achievement per group of a given game by folding each
 * through GetBestAchievement and IsTopThan. Descriptors and groups come from the
 * AchievementManager singleton, looked up by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class Achievement
{
    public ulong ID
    {
        get;
        private set;
    }

    public ulong Progress
    {
        get;
        set;
    }

    public bool Achieved
    {
        get;
        set;
    }

    public bool Claimed
    {
        get;
        set;
    }

    /// <summary>
    /// Looked up from the manager on every read rather than stored, so it is null whenever the
    /// manager has no descriptor for ID.
    /// </summary>
    public AchievementDescr Description
    {
        get
        {
            return AchievementManager.Instance.GetAchievementDescr(this.ID);
        }
    }

	public Achievement()
	{
	}

	public Achievement(ulong _ID, bool _Achieved, bool _Claimed)
	{
        this.ID = _ID;
        this.Achieved = _Achieved;
        this.Claimed = _Claimed;
	}

	public Achievement(XElement _Achievement)
	{
		if (_Achievement == null)
		{
			throw new Exception("Error in XML-response format: Achievement not found");
		}
		this.ID = _Achievement.GetULongAttr("ID");
		this.Progress = _Achievement.GetULongAttr("LEVEL", 0uL);
		// ACHIEVED is read as an integer, and only the value 1 counts as achieved.
		this.Achieved = (_Achievement.GetIntAttr("ACHIEVED", 0) == 1);
		this.Claimed = _Achievement.GetBoolAttr("CLAIMED", false);
	}

	/// <summary>
	/// Null or empty input gives an empty array. Elements whose constructor throws are logged and
	/// dropped, so the result can be shorter than the input.
	/// </summary>
	public static Achievement[] ParseAll(IEnumerable<XElement> _Achives)
    {
        if (_Achives == null || !_Achives.Any<XElement>())
        {
            return new Achievement[0];
        }

        var result = new List<Achievement>();
        foreach (XElement xelement in _Achives)
        {
            try
            {
                result.Add(new Achievement(xelement));
            }
            catch (Exception e)
            {
                Print.LogError("Error parsing player achievement " + e.Message);
            }
        }
        return result.ToArray();
    }

    public static Achievement GetAchievement(ulong _AchievementID, Achievement[] _Achievements)
    {
        foreach (Achievement achievement in _Achievements)
        {
            if (achievement.ID == _AchievementID)
            {
                return achievement;
            }
        }
        // An ID with no match gets a fresh unachieved, unclaimed instance, so callers always
        // receive an object.
        return new Achievement(_AchievementID, false, false);
    }

    public static Achievement[] GetAchievements(AchievementGroup _Group, Achievement[] _Achievements)
    {
        var achievements = new List<Achievement>();
        // The output follows the group's item order and skips null descriptors.
        foreach (AchievementDescr achievementDescr in _Group.Items)
        {
            if (achievementDescr == null)
            {
                continue;
            }
            Achievement achievement = GetAchievement(achievementDescr.ID, _Achievements);
            if (achievement == null)
            {
                continue;
            }
            achievements.Add(achievement);
        }

        return achievements.ToArray();
    }

    /// <summary>
    /// Achievements without a descriptor, or whose group belongs to another game, are skipped. Per
    /// group, the new achievement is passed first and the stored one second, so on a tie the
    /// earlier one stays.
    /// </summary>
    public static Achievement[] GetTopAchievements(PlayerInfo _Player, GameID _GameID, Achievement[] _Achievements)
    {
        var achievementsByGroup = new Dictionary<ulong, Achievement>();
        foreach (Achievement achievement in _Achievements)
        {
            if (achievement == null || achievement.Description == null)
            {
                continue;
            }
            AchievementGroup achievementGroup = AchievementManager.Instance.GetAchievementGroup(achievement.Description.GroupID);
            if (achievementGroup == null || achievementGroup.GID != _GameID)
            {
                continue;
            }
            if (achievementsByGroup.ContainsKey(achievementGroup.ID))
            {
                achievementsByGroup[achievementGroup.ID] = GetBestAchievement(achievement, achievementsByGroup[achievementGroup.ID], _Player.IsAccount);
            }
            else
            {
                achievementsByGroup[achievementGroup.ID] = achievement;
            }
        }
        return achievementsByGroup.Values.ToArray<Achievement>();
    }

    public static Achievement GetBestAchievement(Achievement _A, Achievement _B, bool _Unclaimed)
    {
        return (_A.IsTopThan(_B, _Unclaimed)) ? _A : _B;
    }

    /// <summary>
    /// An achieved achievement beats an unachieved one. With _Unclaimed set, unclaimed beats
    /// claimed, and between two unclaimed the lower Rank wins; otherwise the higher Rank wins.
    /// Example: both achieved and unclaimed, ranks 2 and 3: with _Unclaimed true rank 2 is on top,
    /// with false rank 3 is.
    /// </summary>
    public bool IsTopThan(Achievement _Achievement, bool _Unclaimed)
    {
        if (_Achievement == null)
        {
            return true;
        }
        if (Achieved != _Achievement.Achieved)
        {
            return Achieved && !_Achievement.Achieved;
        }
        if (_Unclaimed && Claimed != _Achievement.Claimed)
        {
            return !Claimed && _Achievement.Claimed;
        }
        if (_Unclaimed && !Claimed && !_Achievement.Claimed)
        {
            return Description.Rank < _Achievement.Description.Rank;
        }
        return Description.Rank > _Achievement.Description.Rank;
    }
}
