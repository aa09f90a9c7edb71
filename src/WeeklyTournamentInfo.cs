/*
 * Weekly tournament record adding a title, a cup id and two leaderboards, overall and friends,
 * each with the account's own place and rank. Leaderboards are fetched from the server on demand
 * and cached in these fields; every fetch also replaces the shared Ranks table.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using UnityEngine;



public class WeeklyTournamentInfo : TournamentInfo
{
    public string							Title;
	public int								CupID;

	public WeeklyTournamentRank[]			Ranks;

	public WeeklyTournamentPlace[]			RatingOverall;
	public WeeklyTournamentRank				MyRankOverall;
	public WeeklyTournamentPlace			MyPlaceOverall;

	public WeeklyTournamentPlace[]			RatingFriends;
	public WeeklyTournamentRank				MyRankFriends;
	public WeeklyTournamentPlace			MyPlaceFriends;

	public WeeklyTournamentInfo()
	{

	}

	public WeeklyTournamentInfo(XElement _Node): base(_Node)
	{
		// A null node leaves Title and CupID at their defaults.
		if (_Node == null)
			return;

		Title	= _Node.GetStrAttr( "TITLE", string.Empty);
		CupID	= _Node.GetIntAttr( "CUP");
	}

	public override int BannerBeforeStartMaxHours { get { return RemoteConfig.WeeklyBannerBeforeStartMaxHours; } }
	public override int BannerBeforeFinishMaxHours { get { return RemoteConfig.WeeklyBannerBeforeFinishMaxHours; } }

	public override void LogBannerStats(BannerStatsEventType _Type, string _PlaceID)
	{
		StatisticManager.LogBannerStats(
			_Type,
			_PlaceID,
			ID.ToString(),
			Title,
			-1,
			string.Empty,
			IsActive ? BannerEventState.ACTIVE : BannerEventState.NONE,
			IsUpcoming ? Utility.ConvertToUnixMilliTimeStamp(StartTime) : Utility.ConvertToUnixMilliTimeStamp(FinishTime)
		);
	}

	public WeeklyTournamentRank GetRankByPlace(int _Place)
	{
		// Expects Ranks ordered by FirstPlace: ranks starting at 1, 4 and 11 map place 7 to the
		// one from 4; null Ranks or a place below every FirstPlace gives null.
		return Ranks?.LastOrDefault(_Rank => _Rank.FirstPlace <= _Place);
	}

	public void GetRatingAsync(bool _Friends, Action<WeeklyTournamentPlace[]> _Callback, bool _ForceUpdate=true)
	{
		// The request is skipped only when _ForceUpdate is false and the chosen list is cached;
		// the callback then gets the cache at once.
		if (_ForceUpdate || (_Friends && RatingFriends==null) || (!_Friends && RatingOverall == null))
		{
			GameClient.instance.Send(new Network.Packets.SeeWeeklyTournament(_Friends, ID, delegate(WeeklyTournamentPlace[] _Top, WeeklyTournamentRank[] _Ranks)
			{
				Ranks = _Ranks;

				if (_Friends)
				{
					RatingFriends = _Top;
					// Own place is the first entry whose player is the account; if none, the own
					// rank is null as well.
					MyPlaceFriends = _Top?.FirstOrDefault(p => p.Player.IsAccount);
					MyRankFriends = MyPlaceFriends != null ? GetRankByPlace(MyPlaceFriends.PlaceNumber) : null;
				}
				else
				{
					RatingOverall = _Top;
					MyPlaceOverall = _Top?.FirstOrDefault(p => p.Player.IsAccount);
					MyRankOverall = MyPlaceOverall != null ? GetRankByPlace(MyPlaceOverall.PlaceNumber) : null;
				}

				if (_Callback != null)
					_Callback(_Top);
			}, Print.LogError));
		}
		else if (_Callback != null)
		{
			_Callback(_Friends ? RatingFriends : RatingOverall);
		}
	}

	public UIStyle GetCupIcon()
	{
		return AtlasManager.instance.PrefetchCupIcon(CupManager.instance.GetCupInfo(CupID));
	}
}
