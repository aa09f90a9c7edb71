/*
 * Shows one row of a jackpot ranking: the rank or nickname on the left half, the payout on the
 * right half, over a background shown only for the player's own entry. Create and SetRank work out
 * the same fields from a SlotsJackpotRankInfo. Create also builds the child nodes, while SetRank
 * reuses them and reapplies text, styles and background. For the player's row, Update compares the
 * stored nickname with the account's every frame and rewrites the rank label when it changes.
 */
using UnityEngine;

/*==========================================================================================
CLASS :     UISlotsPrizeRank
==========================================================================================*/
public class UISlotsPrizeRank : UINode
{
	/*----------------------------------------------------------------------------------------*/
	/* CLASS METHODS                                                                          */
	/*----------------------------------------------------------------------------------------*/
	public static UISlotsPrizeRank			Create(				UINode _Group, string _ID, Rect _Rect, SlotsJackpotRankInfo _Rank)
	{
		UISlotsPrizeRank container = UITools.CreateObject<UISlotsPrizeRank>(_Group, _ID);
		container.Create(_Rect, _Rank);
		
		return container;
	}

	/*----------------------------------------------------------------------------------------*/
	/* GETTERS & SETTERS                                                                      */
	/*----------------------------------------------------------------------------------------*/
	public bool								Highlighted
	{
		get { return m_Highlighted; }
	}
	private string							RankText
	{
		// Rank is 0-based, so 0 shows as #1 and 4 as #5; a negative rank shows the nickname
		// instead.
		get { return m_Rank >= 0 ? string.Format("#{0}", (m_Rank + 1)) : m_Nickname; }
	}
	private string							PayoutText
	{
		get { return Utility.ToDisplayCurrencyString(m_Payout, true, false); }
	}
	private UIStyle							Style
	{
		// The player's own row uses the account label style, other rows the opponent style.
		get { return m_Highlighted ? UIRender.GetStyle("slots_jackpot_payout_label_account") : UIRender.GetStyle("slots_jackpot_payout_label_opponent"); }
	}
	private UIStyle							RankStyle
	{
		// Builds a new style from Style on each read, left-aligned here and right-aligned in
		// PayoutStyle.
		get { return new UIStyle(this.Style) { Alignment = TextAnchor.MiddleLeft }; }
	}
	private UIStyle							PayoutStyle
	{
		get { return new UIStyle(this.Style) { Alignment = TextAnchor.MiddleRight }; }
	}
	
	/*----------------------------------------------------------------------------------------*/
	/* UNITY MESSAGES                                                                         */
	/*----------------------------------------------------------------------------------------*/
	private void							Update()
	{
		// Only the player's row follows the account nickname, so a rename shows without a new
		// SetRank; the label is rewritten only when the name differs.
		if (m_Highlighted && m_RankLabel.IsNotNULL() && m_Nickname != Account.instance.Info.Nick)
		{
			m_Nickname		= Account.instance.Info.Nick;
			m_RankLabel.Text	= this.RankText;
		}
	}

	/*----------------------------------------------------------------------------------------*/
	/* PUBLIC METHODS                                                                       */
	/*----------------------------------------------------------------------------------------*/
	public void								SetRank(			SlotsJackpotRankInfo _Rank)
	{
		// A null rank leaves the row unchanged.
		if (_Rank == null)
		{
			return;
		}

		// Highlighted when the entry's player is the account; a missing PlayerInfo counts as not
		// highlighted.
		m_Highlighted	= _Rank.PlayerInfo != null && _Rank.PlayerInfo.IsAccount;
		m_Rank			= _Rank.Rank;
		m_Payout		= _Rank.Payout;

		// For the player's row the name comes from the live account info, not the rank entry; with
		// no player the name is empty.
		PlayerInfo player	= m_Highlighted ? Account.instance.Info : _Rank.PlayerInfo;
		m_Nickname			= player != null ? player.Nick : string.Empty;

		if (m_RankLabel.IsNotNULL())
		{
			m_RankLabel.Text		= this.RankText;
		}
		if (m_PayoutLabel.IsNotNULL())
		{
			m_PayoutLabel.Text		= this.PayoutText;
		}
		if (m_Background.IsNotNULL())
		{
			// The background appears only for the player's row, and the styles below are reapplied
			// because the highlight may have changed.
			m_Background.gameObject.SetActive(m_Highlighted);
		}
		if (m_RankLabel.IsNotNULL())
		{
			m_RankLabel.TextStyle = this.RankStyle;
		}
		if (m_PayoutLabel.IsNotNULL())
		{
			m_PayoutLabel.TextStyle = this.PayoutStyle;
		}
		// Turns on the moving attribute for the player's row, as Create does.
		if (this.Highlighted)
		{
			EnableAttribute(UIAttributeMoving.ID);
		}
	}
	
	/*----------------------------------------------------------------------------------------*/
	/* PRIVATE METHODS                                                                      */
	/*----------------------------------------------------------------------------------------*/
	private void							Create(				Rect _Rect, SlotsJackpotRankInfo _Rank)
	{
		// The base rect must be set first, because the background and labels are sized from
		// RectInLCS.
		base.Create(_Rect);
		
		// Same steps as in SetRank, but here _Rank must not be null.
		m_Highlighted	= _Rank.PlayerInfo != null && _Rank.PlayerInfo.IsAccount;
		m_Rank			= _Rank.Rank;
		m_Payout		= _Rank.Payout;

		PlayerInfo player	= m_Highlighted ? Account.instance.Info : _Rank.PlayerInfo;
		m_Nickname			= player != null ? player.Nick : string.Empty;

		m_Background = UIImage.Create(this, "background", this.RectInLCS, UIRender.GetStyle("white_pattern"));
		// Opaque fill, hidden unless the row is highlighted.
		m_Background.Color = new Color32(0, 54, 69, 0xFF);
		m_Background.gameObject.SetActive(m_Highlighted);
		
		// The rank label takes the left half and the payout the right half, both at full height.
		float halfWidth	= this.RectInLCS.width / 2;

		m_RankLabel = UIText.Create(this, "position", new Rect(0f, 0f, halfWidth, this.RectInLCS.height), this.RankText, this.RankStyle);
		m_PayoutLabel = UIText.Create(this, "payout", new Rect(halfWidth, 0f, halfWidth, this.RectInLCS.height), this.PayoutText, this.PayoutStyle);

		if (this.Highlighted)
		{
			EnableAttribute(UIAttributeMoving.ID);
		}
	}

	/*----------------------------------------------------------------------------------------*/
	/* PRIVATE VARIABLES                																      */
	/*----------------------------------------------------------------------------------------*/
	private bool							m_Highlighted;
	/// <summary>
	/// 0-based rank; a negative value makes RankText show the nickname.
	/// </summary>
	private int								m_Rank;
	private long							m_Payout;
	/// <summary>
	/// Shown when the rank is negative, and compared with the account name in Update.
	/// </summary>
	private string							m_Nickname;

	private UINode							m_Background;
	private UIText							m_RankLabel;
	private UIText							m_PayoutLabel;
}
