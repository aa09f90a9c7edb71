/*
 * Holds one player's payout read from a reward element. The element's own attributes become the
 * ante reward, and the optional LUCKY_THREE_BONUS and LUCKY_SIX_BONUS children become the two
 * side-bet rewards. GetTotalAmount adds the three.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

public class SBPokerRewardInfo
{
	public SBPokerRewardInfo( XElement _Reward )
	{
		PlayerID = _Reward.GetULongAttr( "ID" );
		AntReward = TCPokerBonusRewardInfo.Parse( _Reward );
		Lucky3 = TCPokerBonusRewardInfo.Parse( _Reward.SelectSingleElement( "LUCKY_THREE_BONUS" ) );
		Lucky6 = TCPokerBonusRewardInfo.Parse( _Reward.SelectSingleElement( "LUCKY_SIX_BONUS" ) );
	}

	public ulong PlayerID
	{
		get;
		private set;
	}

	public TCPokerBonusRewardInfo AntReward
	{
		get;
		private set;
	}

	public TCPokerBonusRewardInfo Lucky3
	{
		get;
		private set;
	}

	public TCPokerBonusRewardInfo Lucky6
	{
		get;
		private set;
	}

	public long GetTotalAmount()
	{
		// An absent reward counts as 0: ante 100, no Lucky3 and Lucky6 50 give 150.
		return ( AntReward != null ? AntReward.Amount : 0 ) + ( Lucky3 != null ? Lucky3.Amount : 0 ) + ( Lucky6 != null ? Lucky6.Amount : 0 );
	}

	public static SBPokerRewardInfo Parse( XElement _Reward )
	{
		return _Reward != null ? new SBPokerRewardInfo( _Reward ): null;
	}

	public static SBPokerRewardInfo[] ParseAll( IEnumerable<XElement> _Rewards )
	{
		var res = new List<SBPokerRewardInfo>();
		if( _Rewards != null )
			res.AddRange( _Rewards.Select( Parse ) );
		return res.ToArray();
	}
}
