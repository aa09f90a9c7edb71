/*
 * Places signal, clock and battery indicators in one of two layouts. With a large title they sit
 * directly in this node around the title: signal and battery to its left, clock to its right.
 * Otherwise they run left to right in an inner node. That node is re-centred whenever the battery
 * indicator reports a charge status change, because its width depends on whether the battery
 * shows.
 */
using System;
using UnityEngine;
using Kingdoms.UIExtensions;
public class UIIndicatorsBlock : UINode
{
	private UIChargeIndicator m_ChargeIndicator;

	private UIStyle m_CurrentStyle;

	private UINode m_ParentNode;

	private float m_TitleWidth;

	private bool m_IsLargeTitle;

	private bool m_IsGameSelector;

	private Rect SignalRect
	{
		get
		{
			if (m_IsLargeTitle)
				return new Rect((base.Rect.width - m_TitleWidth) * 0.5f - 28f, base.Rect.y + 2f, 28f, 24f);
			return new Rect(0f, 4f, m_IsGameSelector ? 24 : 28, m_IsGameSelector ? 4 : 24);
		}
	}

	private Rect ChargeRect
	{
		get
		{
			if (m_IsLargeTitle)
				return new Rect(SignalRect.x - 28f - 4f, base.Rect.y + 1, 28f, 24f);
			return new Rect(TimeRect.xMax, m_IsGameSelector ? 3 : 4, m_IsGameSelector ? 24 : 28, m_IsGameSelector ? 8 : 24);
		}
	}

	private Rect TimeRect
	{
		get
		{
			if (m_IsLargeTitle)
				return new Rect((base.Rect.width + m_TitleWidth) * 0.5f, base.Rect.y + 2f, TimeWidth, 24f);
			return new Rect(SignalRect.xMax, m_IsGameSelector ? 1 : 4, TimeWidth, m_IsGameSelector ? 12 : 24);
		}
	}

	private float TimeWidth
	{
		get
		{
			// Width is measured on a fixed sample time in the current short pattern, so it does
			// not change as the clock ticks.
			string text = new DateTime(9999, 12, 31, 23, 59, 59).ToString(CultureManager.ShortTimePattern);
			return m_CurrentStyle.CalcScreenWidth(text) + m_CurrentStyle.Padding.vertical;
		}
	}

	private Rect NodeRect
	{
		get
		{
			if (!m_ChargeIndicator.IsNotNULL())
				return default(Rect);
			// A hidden battery drops its width and subtracts the style's right padding instead;
			// the height still counts the battery rect.
			float width = SignalRect.width + TimeRect.width + (m_ChargeIndicator.IsVisible ? ChargeRect.width : (0f - m_CurrentStyle.Padding.right));
			float height = Mathf.Max(Mathf.Max(SignalRect.height, ChargeRect.height), TimeRect.height);
			// Example: widths 28 + 60 + 28 = 116 in a 740 wide node give x = 312.
			float x = (base.Rect.width - width) / 2f;
			return new Rect(x, 0f, width, height);
		}
	}

	public static UIIndicatorsBlock Create(UINode _Group, string _ID, Rect _Rect, bool _IsSelector, bool _IsLargeTitle = false, float _TitleWidth = 0f)
	{
		UIIndicatorsBlock uIIndicatorsBlock = UITools.CreateObject<UIIndicatorsBlock>(_Group, _ID);
		uIIndicatorsBlock.Create(_Rect, _IsSelector, _IsLargeTitle, _TitleWidth);
		return uIIndicatorsBlock;
	}

	private void Create(Rect _Rect, bool _IsSelector, bool _IsLargeTitle, float _TitleWidth)
	{
		Create(_Rect);
		m_IsGameSelector = _IsSelector;
		m_IsLargeTitle = _IsLargeTitle;
		m_TitleWidth = _TitleWidth;
		m_CurrentStyle = (m_IsGameSelector ? UIRender.GetStyle("indicator_clock_hd") : UIRender.GetStyle("indicator_clock"));
		m_ParentNode = (m_IsLargeTitle ? this : UINode.Create(this, "indicators_inner_block"));
		UISignalIndicator.Create(m_ParentNode, "indicator_connection", SignalRect);
		UITimeIndicator.Create(m_ParentNode, "indicator_clock", TimeRect, m_CurrentStyle);
		m_ChargeIndicator = UIChargeIndicator.Create(m_ParentNode, "indicator_battery", ChargeRect);
		CheckIndicatorsSize();
		m_ChargeIndicator.OnChargeStatusChanged += CheckIndicatorsSize;
	}

	private void CheckIndicatorsSize()
	{
		if (!m_IsLargeTitle)
			m_ParentNode.Rect = NodeRect;
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		// The null check covers an enable that happens before Create has built the battery
		// indicator.
		if (m_ChargeIndicator.IsNotNULL())
			m_ChargeIndicator.OnChargeStatusChanged += CheckIndicatorsSize;
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		if (m_ChargeIndicator.IsNotNULL())
			m_ChargeIndicator.OnChargeStatusChanged -= CheckIndicatorsSize;
	}
}
