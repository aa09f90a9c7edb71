using UnityEngine;

/// <summary>
/// A row of the jackpot's star ranking: the place (or the nickname for a player with no place), a
/// star and the stars collected. The player's own row is highlighted; its star is where the stars
/// won on the reels fly to.
/// </summary>
public class UISlotsStarRank : UINode
{
	#region -------------------------------------------- Fields

	private bool m_Highlighted;
	private UINode m_Background;
	private UIText m_RankLabel;
	private UIText m_StarsLabel;

	#endregion

	#region -------------------------------------------- Constructors

	public static UISlotsStarRank Create(UINode _Group, string _ID, Rect _Rect, SlotsJackpotRankInfo _Rank)
	{
		UISlotsStarRank rank = UITools.CreateObject<UISlotsStarRank>(_Group, _ID);
		rank.Create(_Rect, _Rank);
		return rank;
	}

	#endregion

	#region -------------------------------------------- Properties

	public bool Highlighted { get { return m_Highlighted; } }

	/// <summary>
	/// The star icon of the row.
	/// </summary>
	public UIImage Star { get; private set; }

	#endregion

	#region -------------------------------------------- Rank

	public void SetRank(SlotsJackpotRankInfo _Rank)
	{
		if (_Rank == null)
			return;

		m_Highlighted = _Rank.PlayerInfo != null && _Rank.PlayerInfo.IsAccount;
		if (m_Background.IsNotNULL())
			m_Background.gameObject.SetActive(m_Highlighted);
		if (m_RankLabel.IsNotNULL())
		{
			m_RankLabel.Text = GetRankText(_Rank);
			m_RankLabel.TextStyle = GetStyle(TextAnchor.MiddleLeft);
		}
		if (m_StarsLabel.IsNotNULL())
		{
			m_StarsLabel.Text = Utility.ToDisplayCurrencyString(_Rank.Stars, true, false, false, false, true);
			m_StarsLabel.TextStyle = GetStyle(TextAnchor.MiddleRight);
		}
	}

	/// <summary>
	/// Places count from #1; a player with no place shows the nickname.
	/// </summary>
	private static string GetRankText(SlotsJackpotRankInfo _Rank)
	{
		if (_Rank.Rank >= 0)
			return string.Format("#{0}", _Rank.Rank + 1);
		return _Rank.PlayerInfo != null ? _Rank.PlayerInfo.Nick : string.Empty;
	}

	private UIStyle GetStyle(TextAnchor _Alignment)
	{
		UIStyle style = UIRender.GetStyle(m_Highlighted ? "slots_jackpot_rank_label_account" : "slots_jackpot_rank_label_opponent");
		return new UIStyle(style) { Alignment = _Alignment };
	}

	#endregion

	#region -------------------------------------------- Internal

	private void Create(Rect _Rect, SlotsJackpotRankInfo _Rank)
	{
		base.Create(_Rect);

		m_Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("white_pattern"));
		m_Background.Color = new Color32(0, 54, 69, 0xFF);

		float half = RectInLCS.width / 2f;
		UIStyle starStyle = UIRender.GetStyle("slots_jackpot_star");
		float starSize = RectInLCS.height * 0.6f;
		Star = UIImage.Create(this, "star", new Rect(half - starSize / 2f, (RectInLCS.height - starSize) / 2f, starSize, starSize), starStyle);

		m_RankLabel = UIText.Create(this, "position", new Rect(0f, 0f, half - starSize / 2f, RectInLCS.height), string.Empty, GetStyle(TextAnchor.MiddleLeft));
		m_StarsLabel = UIText.Create(this, "stars", new Rect(half + starSize / 2f, 0f, half - starSize / 2f, RectInLCS.height), string.Empty, GetStyle(TextAnchor.MiddleRight));

		SetRank(_Rank);
		if (_Rank == null)
			m_Background.gameObject.SetActive(false);
	}

	#endregion
}
