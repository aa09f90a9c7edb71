using UnityEngine;
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

public class QuestInfo
{
	/// <summary>
	/// Required progress above this value is treated as a money amount and put into the description
	/// text.
	/// </summary>
	const int MONEY_THRESOLD = 99;
	public	ulong	ID;
	public	GameID	GameID;
	public	int		Type;
	public	int		Icon;
	public	string	Name;
	public	string	JumpDestination;		// for deeplink
	public	int		RequiredProgress;
	public	int		CurrentProgress;
	public	int		RewardChips;
	public	int		RewardGold;
	public	int		RewardTickets;
	public	int		RewardWeeklyPoints;
	public	bool	Done;
	public	bool	Claimed;

	/// <summary>
	/// RequiredProgress of zero, which is the parse default, divides by zero and gives NaN or
	/// infinity rather than throwing.
	/// </summary>
	public	float ProgressInPercents{get{return	(float)CurrentProgress / (float)RequiredProgress;}}
	/// <summary>
	/// Example: REQUIRED="100" counts as money, REQUIRED="99" does not.
	/// </summary>
	public	bool  ProgressIsMoney{get{return	RequiredProgress > MONEY_THRESOLD;}}
	/// <summary>
	/// Always the current clock time, not a value read from the server.
	/// </summary>
	public	DateTime Date {get{return DateTime.Now; /*info belongs to CURRENT date*/}}
	public	string Description
	{
		get
		{
			string	descr = Language.Get(Name, true, Name);
			// A money quest's localized text carries the required amount as placeholder {0}.
			return	ProgressIsMoney ? string.Format(descr, RequiredProgress) : descr;
		}
	}
	/// <summary>
	/// Halo for a badge in the quest window; color varies depending on game
	/// </summary>
	public	Color HaloColor
	{
		get
		{
			// Bands are checked in rising order, so each test only needs an upper bound; types
			// above 32 share the colour of the 13 to 19 band.
			if (Type < 8)
				return	new Color32(225, 70,  255, 255);
			if (Type < 13)
				return	new Color32(225, 21,   0,  255);
			if (Type < 20)
				return	new Color32(  0, 170, 255, 255);
			if (Type <= 32)
				return	new Color32( 45, 255,  0,  255);
			else
				return	new Color32(  0, 170, 255, 255);
		}
	}

	/// <summary>
	/// Parse complete set of quests for a player
	/// </summary>
	/// <param name="_QuestsNode">XML-node "QUESTS". Can be null or empty due to there are no running quests</param>
	public static QuestInfo[] ParseAll(IEnumerable<XElement> _QuestsNode)
	{
		// Empty or missing input gives an empty array, never null.
		if (_QuestsNode == null || !_QuestsNode.Any())
			return	new QuestInfo[]{};
		List<QuestInfo> list = new List<QuestInfo>();
		foreach (XElement node in _QuestsNode)
		{
			QuestInfo info = Parse(node);
			// Parse never returns null here, since it throws on a null node, so this check drops
			// nothing.
			if (info != null)
				list.Add(info);
		}
		return	list.ToArray();
	}
	/// <summary>
	/// Parse concrete quest for a player
	/// </summary>
	/// <param name="_QuestNode">XML-node "QUEST". Can't be null</param>
	public static QuestInfo Parse(XElement _QuestNode)
	{
		if (_QuestNode == null)
			throw new Exception("Error in XML-response format: QUEST not found");
		XElement reward			= _QuestNode.Element("REWARD");		// node "QUEST/REWARD"
		QuestInfo info = new QuestInfo
		{
			#region EXAMPLE
			//<QUESTS>
			//	<QUEST ID="70" GID="0" CLASS="downloader" NAME="B3_QUEST_NAME_07" TYPE="4" PIC_ID="1" DONE="1" CLAIMED="0">
			//		<REWARD CHIPS="25000" GOLD="350" SCRATCH="0"/>
			//	</QUEST>
			//</QUESTS>
			#endregion
			ID						= _QuestNode.GetULongAttr("ID"),
			GameID					= (GameID)(uint)_QuestNode.GetULongAttr("GID", uint.MaxValue),
			Type					= _QuestNode.GetIntAttr("TYPE", 0),
			Icon					= _QuestNode.GetIntAttr("PIC_ID", 0),
			Name					= WWW.UnEscapeURL(_QuestNode.GetStrAttr("NAME", string.Empty)),
			CurrentProgress			= _QuestNode.GetIntAttr("CURRENT", 0),
			RequiredProgress		= _QuestNode.GetIntAttr("REQUIRED", 0),
			Done					= _QuestNode.GetIntAttr("DONE", 0)	== 1,
			Claimed					= _QuestNode.GetIntAttr("CLAIMED", 0) == 1,
			JumpDestination			= _QuestNode.GetStrAttr("TARGET", string.Empty),
			RewardChips				= reward != null ? reward.GetIntAttr("CHIPS", 0) : 0,
			RewardGold				= reward != null ? reward.GetIntAttr("GOLD", 0) : 0,
			RewardTickets			= reward != null ? reward.GetIntAttr("SCRATCH", 0) : 0,
			RewardWeeklyPoints		= reward != null ? reward.GetIntAttr("WEEKLY_POINTS", 0) : 0,
		};
		return	info;
	}
	public override string ToString()
	{
		return	string.Format("Quest #{0} type {9} ({1}) progress: {2}/{3} ({4}, {5}). Reward: {6} chips, {7} gold, {8} tickets ",
														ID,		 Description,		CurrentProgress, RequiredProgress, (Done ? "Done" : "Incomplete"), (Claimed ? "Claimed" :"Unclaimed"),
														RewardChips, RewardGold, RewardTickets, Type);
	}
	/// <summary>
	/// Only progress and state are copied; the name, rewards and type stay as first parsed.
	/// </summary>
	public void UpdateProgress(QuestInfo _newInfo)
	{
		this.CurrentProgress	= _newInfo.CurrentProgress;
		this.Done				= _newInfo.Done;
		this.Claimed			= _newInfo.Claimed;
	}
}
