using System;
using UnityEngine;

/// <summary>
/// The buy-in picker of a table: how many chips to bring, between the table's minimum and what
/// the balance and the table's maximum allow, with the auto-rebuy switch when the table has one.
/// </summary>
public class UIChipsBuyInGame : UIChipsAmountPicker
{
	private Action<long, bool?> m_Success;
	private Action m_Fail;
	private double m_Balance;
	private string m_Bets;
	private bool? m_AutoRebuy;

	public static UIChipsBuyInGame Create(UINode _Group, string _ID, Rect _Rect, Action _Close, Action<long, bool?> _Success, Action _Fail,
	                                      long _Min, long _Max, long _Default, double _Balance, string _Bets, bool? _AutoRebuyEnabled)
	{
		UIChipsBuyInGame content = UITools.CreateObject<UIChipsBuyInGame>(_Group, _ID);
		content.m_Success = _Success;
		content.m_Fail = _Fail;
		content.m_Balance = _Balance;
		content.m_Bets = _Bets;
		content.m_AutoRebuy = _AutoRebuyEnabled;
		content.Create(_Rect, _Close, _Min, _Max, _Default);
		return content;
	}

	protected override string Title { get { return Language.Get("BUYIN"); } }

	protected override string Subtitle { get { return m_Bets; } }

	protected override string ConfirmText { get { return Language.Get("GENERAL_OK"); } }

	/// <summary>
	/// The balance, and the auto-rebuy switch only when the table has the setting (a null value
	/// means it has none).
	/// </summary>
	protected override float CreateExtraContent(Rect _Rect)
	{
		UIText.Create(this, "balance", new Rect(_Rect.x, _Rect.y, _Rect.width, 28f), m_Balance.ToDisplayCurrencyString(), UIRender.GetStyle("notification_text"));
		if (!m_AutoRebuy.HasValue)
			return 28f;

		UIToggle.Create(this, "auto_rebuy", new Rect(_Rect.center.x - UIToggle.DEFAULT_TOGGLE_WIDTH / 2f, _Rect.y + 32f, UIToggle.DEFAULT_TOGGLE_WIDTH, UIToggle.DEFAULT_TOGGLE_HEIGHT),
			m_AutoRebuy.Value, Language.Get("AUTO_REBUY"), UIRender.GetStyle("menu_page_button"), _Value => m_AutoRebuy = _Value);
		return 32f + UIToggle.DEFAULT_TOGGLE_HEIGHT;
	}

	protected override void OnConfirm()
	{
		if (m_Success != null)
			m_Success(Amount, m_AutoRebuy);
	}

	protected override void OnCancel()
	{
		if (m_Fail != null)
			m_Fail();
	}
}
