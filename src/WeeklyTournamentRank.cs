/*
 * One reward band of a weekly tournament, covering places FROM to TO, parsed from XML attributes
 * with MAIN_REWARD defaulting to Cup. GetIcon picks an icon by the main reward type.
 */
using System.Xml.Linq;



public class WeeklyTournamentRank
{
	public enum RewardType
	{
		Chips,
		Gold,
		Property,
		Cup
	}

	public int			Number;

	public int			FirstPlace;
	public int			LastPlace;

	public int			RewardCupId;
	public int			RewardChips;
	public int			RewardGold;
	public string		RewardProperty;
	public RewardType	MainReward;

	public int			RewardPicID;
	
	public WeeklyTournamentRank()
	{

	}

	public WeeklyTournamentRank(XElement _rankElem)
	{
		Number			= _rankElem.GetIntAttr( "VALUE");

		FirstPlace		= _rankElem.GetIntAttr( "FROM");
		LastPlace		= _rankElem.GetIntAttr( "TO");

		RewardCupId		= _rankElem.GetIntAttr( "CUP");
		RewardChips		= _rankElem.GetIntAttr( "CHIPS");
		RewardGold		= _rankElem.GetIntAttr( "GOLD");
		RewardProperty	= _rankElem.GetStrAttr( "PROPERTY", string.Empty);
		MainReward		= _rankElem.GetEnumAttr<RewardType>("MAIN_REWARD", RewardType.Cup);

		RewardPicID		= _rankElem.GetIntAttr("REWARD_PIC_ID");
	}

	public UIStyle GetIcon()
	{
		switch (MainReward)
		{
			// A cup reward with cup id 0, or a property reward with an empty or unknown item id,
			// falls through to null.
			case RewardType.Cup:
				if (RewardCupId != 0)
				{
					CupInfo cupInfo = CupManager.instance.GetCupInfo(RewardCupId);
					return AtlasManager.instance.PrefetchCupIcon(cupInfo);
				}
				break;
			case RewardType.Property:
				if(!string.IsNullOrEmpty(RewardProperty))
				{
					ShopItem shopItem = ShopManager.instance.GetItemByTypeID(RewardProperty);
					if(shopItem != null)
						return AtlasManager.instance.PrefetchStoreItemIcon(shopItem.Icon, false);
				}
				break;
			case RewardType.Chips:
			// Chips and gold both use the reward picture id, not the amounts.
			case RewardType.Gold:
				return AtlasManager.instance.PrefetchWeeklyTnRewardIcon(RewardPicID);
		}

		return null;
	}
}
