/*
 * Shows a weekly tournament that has ended: a winners caption and the title, a row of winner
 * avatars with wreaths and nicks, and a button that opens the full rating dialog. The rating is
 * requested asynchronously, and a loader covers the winners area until the callback builds the
 * avatars and hides it. The gold and silver wreath styles are prepared once in Create, and every
 * CreateWreath call uses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIFinishedWeeklyTournamentBannerView : UINode
{
	UIStyle m_Gold;
	UIStyle m_Silver;
	UINode m_Loader;
	
	public static UIFinishedWeeklyTournamentBannerView Create(UINode _Parent, string _ID, Rect _Rect, WeeklyTournamentInfo _Tournament)
	{
		var view = CreateObject<UIFinishedWeeklyTournamentBannerView>(_Parent, _ID);
		view.Create(_Rect, _Tournament);
		return view;
	}
	
	void Create(Rect _Rect, WeeklyTournamentInfo _Tournament)
	{
		base.Create(_Rect);
		
		m_Gold = new UIStyle(UIRender.GetStyle("collection_wreath_gold"));
		// Setting the wreaths to scale-to-fit lets them stretch over the enlarged wreath rect.
		m_Gold.StateNormal.ScaleMode = UIScaleMode.ScaleToFit;
		m_Silver = new UIStyle(UIRender.GetStyle("collection_wreath_silver"));
		m_Silver.StateNormal.ScaleMode = UIScaleMode.ScaleToFit;
		
		// This is the vertical start of the winners row. For example, a height of 400 gives (400 +
		// 106 - 186) / 2 = 160.
		float wrapSpaceHeight = (RectInLCS.height + 50f + 56f - 110f - 30f - 46f) / 2f;
		
		UIText.Create(this, "label_short_descr", new Rect(0f, 28f, RectInLCS.width, 22f), Language.Get("TOURNAMENT_WEEKLY_WINNERS").ToUpperInvariant(),
					  UIRender.GetStyle("tournaments_weekly_time_remains_news_feed"));
		UIText.Create(this, "label_caption", new Rect(0f, 50f, RectInLCS.width, 56f), _Tournament.Title.ToUpperInvariant(), UIRender.GetStyle("news_feed_tournaments_weekly_title"));
		
		UINode winnersNode = Create(this, "winners_node", new Rect(0f, wrapSpaceHeight, RectInLCS.width, 110f));
		_Tournament.GetRatingAsync(false, (winners) => { CreateWinnersAvatars(winnersNode, winners); }, true);
		m_Loader = UILoader.Create(winnersNode, "winners_node_loader", new Rect(0f, 0f, winnersNode.Rect.width, winnersNode.Rect.height));
		
		string text = Language.Get("TOURNAMENT_WEEKLY_WINNERS_LIST").ToUpperInvariant();
		UIStyle style = UIRender.GetStyle("tournaments_weekly_rating_prev_label");
		
		// The button is the label's width, capped at the banner width, centred horizontally, with
		// its bottom edge 46 above the banner's bottom.
		float width = Mathf.Min(RectInLCS.width, style.CalcScreenWidth(text));
		UIButton.Create(this, "tournaments_weekly_button_rating_prev", new Rect((RectInLCS.width - width) / 2f, RectInLCS.yMax - 30f - 46f, width, 30f), text, style, () =>
		{
			UIDialogWeeklyTournamentRating.Instantiate(_Tournament, false);
		});
	}

	void CreateWinnersAvatars(UINode _Parent, WeeklyTournamentPlace[] _Winners)
	{
		// If the result is null or IsNULL reports the parent, nothing is built and the loader
		// stays visible.
		if (_Winners == null || _Parent.IsNULL())
		{
			return;
		}

		// Only the first four places are shown; an empty result also leaves the loader up.
		List<WeeklyTournamentPlace> winners = _Winners.Take(4).ToList();
		if (winners.Count == 0)
		{
			return;
		}

		const float avatarSize = 70f;
		// Avatars and gaps share the width evenly, with a gap at each end. For example, width 600
		// with four winners gives (600 - 280) / 5 = 64, so the avatars start at 64, 198, 332 and
		// 466.
		float spaceBetween = (_Parent.RectInLCS.width - winners.Count * avatarSize) / (winners.Count + 1);
		float current = spaceBetween;
		// Centres vertically the 70-high avatar, a 5-unit gap and the 22-high nick as one block.
		float top = (_Parent.RectInLCS.height - avatarSize - 5f - 22f) / 2f;
		
		foreach (WeeklyTournamentPlace _Winner in winners)
		{
			Rect avatarRect = new Rect(current, top, avatarSize, avatarSize);
			
			UIPlayerAvatar2.Create(_Parent, "winner", avatarRect, Color.clear, _Winner.Player);
			CreateWreath(_Winner, _Parent, avatarRect);
			
			UIText.Create(_Parent, "winner_name", new Rect(current, top + 5f + avatarSize, avatarSize, 22f), _Winner.Player.Nick, UIRender.GetStyle("tournaments_weekly_time_remains_news_feed"));
			
			current += spaceBetween + avatarSize;
		}

		if (m_Loader.IsNotNULL())
		{
			m_Loader.gameObject.SetActive(false);
		}
	}
	
	private void CreateWreath(WeeklyTournamentPlace _Winner, UINode _Parent, Rect _Rect)
	{
		int wreathType = _Winner.PlaceNumber;
		// Place 1 gets the gold wreath; every other place gets silver.
		UIStyle style = (wreathType == 1) ? m_Gold : m_Silver;
		
		Rect wreathRect = _Rect;
		// The wreath extends 10 units past the avatar on each side, making it 90 square around a
		// 70 avatar.
		wreathRect.xMin -= 10f;
		wreathRect.yMin -= 10f;
		wreathRect.xMax += 10f;
		wreathRect.yMax += 10f;
		
		UIImage.Create(_Parent, "wreath", wreathRect, style, false);
	}
}
