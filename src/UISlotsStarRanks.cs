using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The jackpot's star ranking: the player's own row always shows, pinned at the top; the other
/// rows, in place order with a gap line where places are skipped, show only while the ranking is
/// active (the jackpot column open). The player's row is added with no place when the ranking
/// does not hold the player.
/// </summary>
public class UISlotsStarRanks : UINode
{
	#region -------------------------------------------- Constants

	private const float SEPARATOR_HEIGHT = 25f;

	#endregion

	#region -------------------------------------------- Fields

	private float m_RankHeight;
	private bool m_RanksActive = true;
	private UISlotsStarRank m_PinnedRank;
	private UINode m_List;
	private readonly List<UINode> m_Rows = new List<UINode>();

	#endregion

	#region -------------------------------------------- Constructors

	public static UISlotsStarRanks Create(UINode _Group, string _ID, Rect _Rect, int _PlayersCount, SlotsJackpotRankInfo[] _RankInfos)
	{
		UISlotsStarRanks ranks = UITools.CreateObject<UISlotsStarRanks>(_Group, _ID);
		ranks.Create(_Rect, _PlayersCount, _RankInfos);
		return ranks;
	}

	#endregion

	#region -------------------------------------------- Properties

	/// <summary>
	/// The player's own row.
	/// </summary>
	public UISlotsStarRank PinnedRank { get { return m_PinnedRank; } }

	public bool RanksActive { get { return m_RanksActive; } }

	/// <summary>
	/// The rows below the pinned one, in order; gap lines are UIText rows.
	/// </summary>
	public List<UINode> Rows { get { return m_Rows; } }

	#endregion

	#region -------------------------------------------- Ranks

	/// <summary>
	/// Rebuilds the rows; _PlayersCount places in all give the gap after the last row shown.
	/// </summary>
	public void SetRanks(int _PlayersCount, SlotsJackpotRankInfo[] _RankInfos)
	{
		foreach (UINode row in m_Rows)
			if (row.IsNotNULL())
				row.Remove();
		m_Rows.Clear();

		SlotsJackpotRankInfo own = null;
		Dictionary<int, int> gaps = SlotsJackpotRankInfo.GetRankGaps(_RankInfos, _PlayersCount > 0 ? _PlayersCount : null);
		float y = 0f;
		if (_RankInfos != null)
		{
			for (int i = 0; i < _RankInfos.Length; i++)
			{
				SlotsJackpotRankInfo info = _RankInfos[i];
				if (info == null)
					continue;
				if (info.PlayerInfo != null && info.PlayerInfo.IsAccount)
					own = info;

				m_Rows.Add(UISlotsStarRank.Create(m_List, "rank", new Rect(0f, y, RectInLCS.width, m_RankHeight), info));
				y += m_RankHeight;

				int gap;
				if (gaps.TryGetValue(i, out gap))
				{
					m_Rows.Add(UIText.Create(m_List, "separator", new Rect(0f, y, RectInLCS.width, SEPARATOR_HEIGHT), Language.Numeric("SLOTS_JACKPOT_SKIPPED_PLAYERS", gap), UIRender.GetStyle("slots_jackpot_ranks_gap")));
					y += SEPARATOR_HEIGHT;
				}
			}
		}

		if (own == null)
			own = new SlotsJackpotRankInfo(Account.instance.Info, 0L, 0L, -1);
		m_PinnedRank.SetRank(own);

		SetRanksActive(m_RanksActive);
	}

	public void SetRanksActive(bool _Active)
	{
		m_RanksActive = _Active;
		if (m_List.IsNotNULL())
			m_List.gameObject.SetActive(_Active);
	}

	#endregion

	#region -------------------------------------------- Internal

	private void Create(Rect _Rect, int _PlayersCount, SlotsJackpotRankInfo[] _RankInfos)
	{
		base.Create(_Rect);
		m_RankHeight = _Rect.height;

		m_PinnedRank = UISlotsStarRank.Create(this, "pinned", new Rect(0f, 0f, _Rect.width, m_RankHeight), null);
		m_List = UINode.Create(this, "list", new Rect(0f, m_RankHeight, _Rect.width, 0f));
		m_List.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		if (_RankInfos != null)
			SetRanks(_PlayersCount, _RankInfos);
	}

	#endregion
}
