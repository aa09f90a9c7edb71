/*
 * Turns XML elements into achievement groups and the achievements inside them.
 * AchievementGroup.ParseAll runs Parse on each group element, logging and skipping groups that
 * throw or contain no parsed achievement. Parse reads the group ID first and passes it to
 * AchievementDescr.ParseAll, so every item records its group, and that method likewise logs and
 * skips items that fail.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

public class AchievementGroup
{
    public ulong ID;
    public string Name;
    public string Description;
    public GameID GID;
    public bool Visible;

    public AchievementDescr[] Items;

    /// <summary>
    /// Throws on a null element and returns null when no ACHIEVEMENT child parses; a missing GID
    /// defaults to uint.MaxValue, and only a VISIBLE value of 1 (the default when absent) makes the
    /// group visible.
    /// </summary>
    public static AchievementGroup Parse(XElement _Group)
    {
        if (_Group == null)
            throw new Exception("Error in XML-response format: Group not found");

        var groupID = _Group.GetULongAttr("ID");

        var achi = AchievementDescr.ParseAll(groupID, _Group.SelectElements("ACHIEVEMENT"));

        if (achi != null && achi.Length > 0)
        {
            return new AchievementGroup()
            {
                ID = groupID,
                GID = (GameID)_Group.GetULongAttr("GID", uint.MaxValue),
                Name = _Group.GetStrAttr("NAME"),
                Description = _Group.GetStrAttr("DESCRIPTION"),
                Visible = _Group.GetIntAttr("VISIBLE", 1) == 1,
                Items = achi
            };
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// A null sequence gives an empty array; failing or empty groups are left out and the order of
    /// the rest is kept.
    /// </summary>
    public static AchievementGroup[] ParseAll(IEnumerable<XElement> _Groups)
    {
        var list = new List<AchievementGroup>();
        if (_Groups != null)
        {
            foreach (var _Group in _Groups)
            {
                try
                {
                    var group = Parse(_Group);
                    if (group != null)
                        list.Add(group);
                }
                catch (Exception _Ex)
                {
                    Print.LogError("Error parsing achievement groups " + _Ex.Message);
                }
            }
        }

        return list.ToArray();
    }
}

public class AchievementDescr
{
    public ulong ID;
    public ulong GroupID;
    public string Icon;
    public int Rank;
    public ulong RequiredProgress;
    public double Reward;

    /// <summary>
    /// Display text for Reward, built by the Utility currency formatter.
    /// </summary>
    public string RewardString
    {
        get { return Utility.ToDisplayCurrencyString(Reward, true, false, false, true); }
    }

    /// <summary>
    /// Throws on a null element; missing RANK, REWARD and DESIREDLEVEL default to 0.
    /// </summary>
    public static AchievementDescr Parse(ulong _GroupID, XElement _Descriptor)
    {
        if (_Descriptor == null)
            throw new Exception("Error in XML-response format: Descriptor not found");

        return new AchievementDescr
        {
            GroupID = _GroupID,
            ID = _Descriptor.GetULongAttr("ID"),
            Icon = _Descriptor.GetStrAttr("ICONID"),
            Rank = _Descriptor.GetIntAttr("RANK", 0),
            Reward = _Descriptor.GetDoubleAttr("REWARD", 0),
            RequiredProgress = _Descriptor.GetULongAttr("DESIREDLEVEL", 0)
        };
    }

    /// <summary>
    /// A null sequence gives an empty array; items that throw are logged and left out, the rest
    /// keep their order.
    /// </summary>
    public static AchievementDescr[] ParseAll(ulong _GroupID, IEnumerable<XElement> _Descriptors)
    {
        var list = new List<AchievementDescr>();
        if (_Descriptors != null)
        {
            foreach (var _Descr in _Descriptors)
            {
                try
                {
                    list.Add(Parse(_GroupID, _Descr));
                }
                catch (Exception _Ex)
                {
                    Print.LogError("Error parsing achievement in group " + _Ex.Message);
                }
            }
        }

        return list.ToArray();
    }
}
