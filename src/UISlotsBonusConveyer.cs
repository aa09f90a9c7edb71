/// <summary>
/// A pick bonus whose items pass by on a conveyer: new items keep coming in the places of old ones,
/// so every pick applies its reward at once and no item is left to open at the end.
/// </summary>
public class UISlotsBonusConveyer : UISlotsBonusSelect
{
	/// <summary>
	/// Adds the reward of a pick to what the bonus shows.
	/// </summary>
	protected virtual void ApplyReward(SlotsRewardInfo _RewardInfo)
	{
	}

	protected override void OnItemClaimed(SlotsRewardInfo _RewardInfo)
	{
		if (_RewardInfo != null)
			ApplyReward(_RewardInfo);
	}

	protected override void OpenReward()
	{
	}
}
