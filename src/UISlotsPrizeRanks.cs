/*
 * A collapsible jackpot prize panel. Create builds the background, a clipped content node, a
 * hidden scroll area, the title with its toggle button and arrow, a column header and a frame.
 * SetPayouts then fills the scroll with rows and gap separators, reusing pooled nodes. Toggle
 * changes the open state and either snaps Phase or eases it over time. Each Phase change resizes
 * the panel between the min and max rects, rotates the arrow and re-pins the account's row so it
 * stays visible while the list scrolls. SetPayouts relies on the rank list and scroll node, so it
 * works only after Create has run.
 */
#pragma warning disable 0649, 0108

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISlotsPrizeRanks : UINode
{
	/// <summary>
	/// Row heights used both by StackRanks for layout and by RestrictPayouts to find the pinned
	/// row, so the two must agree.
	/// </summary>
	private const float RANK_HEIGHT = 25f;
	private const float SEPARATOR_HEIGHT = 25f;

	private const float TOGGLE_DURATION = 0.25f;

	/// <summary>
	/// The min and max rects are the collapsed and expanded inner areas with padding removed; for
	/// example, a 300x60 min rect with 10 padding on all sides becomes (10, 10, 280, 40).
	/// </summary>
	private RectOffset m_Padding;
	private Rect m_MinRect;
	private Rect m_MaxRect;

	private UINode m_Content;
	private UINode m_Background;
	private UINode m_TitleNode;
	private UINode m_ArrowNode;
	private UINode m_HeaderNode;
	private UINode m_Frame;
	private RectOffset m_FrameMargin;

	/// <summary>
	/// The phase runs from 0 (collapsed) to 1 (expanded).
	/// </summary>
	private float m_Phase;
	private bool m_Toggle;
	private bool m_Pressed;
	private UIDraggable m_Scroll;
	/// <summary>
	/// Index into m_Ranks of the row kept in view; it is -1 until SetPayouts picks one.
	/// </summary>
	private int m_PinnedRank;
	private List<UISlotsPrizeRank> m_Ranks;
	private List<UIText> m_Separators;
	/// <summary>
	/// Each key is a rank index followed by a separator, and its value is the count shown in that
	/// separator's text.
	/// </summary>
	private Dictionary<int, int> m_Gaps;

	private Action<bool> m_OnToggle;

	private static readonly Color32 BACKGROUND_COLOR = new Color32(10, 30, 45, 255);

	public static UISlotsPrizeRanks Create(UINode _Group, string _ID, RectOffset _Padding, Rect _MinRect, Rect _MaxRect, SlotsJackpotRankInfo[] _RankInfos, Action<bool> _OnToggle)
	{
		UISlotsPrizeRanks _UISlotsPrizeRanks = UITools.CreateObject<UISlotsPrizeRanks>(_Group, _ID);
		_UISlotsPrizeRanks.Create(_Padding, _MinRect, _MaxRect, _RankInfos, _OnToggle);
		return _UISlotsPrizeRanks;
	}

	#region Overrides

	/// <summary>
	/// The setter clamps the value, so 1.5 is stored as 1, and it skips ProcessPhase when the value
	/// is almost unchanged.
	/// </summary>
	public float Phase
	{
		get
		{
			return m_Phase;
		}
		set
		{
			float _Value = Mathf.Clamp01(value);
			if (Mathf.Approximately(_Value, m_Phase))
			{
				return;
			}
			m_Phase = _Value;
			ProcessPhase();
		}
	}

	/// <summary>
	/// TouchUp is requested only while expanded, so OnProcessEvent can collapse the panel on a
	/// release outside it.
	/// </summary>
	public override UIEventType SupportEvents
	{
		get
		{
			UIEventType supportEvents = base.SupportEvents;
			if (m_Toggle)
			{
				supportEvents |= UIEventType.TouchUp;
			}
			return supportEvents;
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// A null argument flips the state. Stopping coroutines lets a toggle during an animation
	/// restart from the current Phase. The callback fires at once, before any animation ends.
	/// </summary>
	public void Toggle(bool? _Toggle = null, bool _Instant = false)
	{
		StopAllCoroutines();

		m_Toggle = _Toggle != null ? (bool)_Toggle : !m_Toggle;
		// Unity cannot start a coroutine on an inactive object, so an inactive panel snaps to its
		// state.
		if (_Instant || !gameObject.activeInHierarchy)
		{
			#pragma warning disable 0219
			Phase = m_Toggle ? 1 : 0;
			#pragma warning restore 0219
			SetPayoutsActive(m_Toggle);
		}
		else
		{
			StartCoroutine(ToggleRoutine(TOGGLE_DURATION));
		}

		if (m_OnToggle != null)
		{
			m_OnToggle(m_Toggle);
		}
	}

	/// <summary>
	/// Hides all pooled rows and separators, then reactivates or creates one row per input index
	/// and a separator after each gap index.
	/// </summary>
	public void SetPayouts(SlotsJackpotRankInfo[] _RankInfos)
	{
		DisableRanks();

		m_PinnedRank = -1;
		m_Gaps = SlotsJackpotRankInfo.GetRankGaps(_RankInfos);

		if (_RankInfos != null &&
			_RankInfos.Length > 0)
		{
			int _SeparatorIndex = 0;
			int _RankCount = _RankInfos.Length;
			for (int i = 0; i < _RankCount; ++i)
			{
				SlotsJackpotRankInfo _RankInfo = _RankInfos[i];
				if (_RankInfo == null)
				{
					continue;
				}

				if (_RankInfo.PlayerInfo != null &&
					_RankInfo.PlayerInfo.IsAccount)
				{
					m_PinnedRank = i;
				}

				CreateRank(i, _RankInfo);

				if (m_Gaps.ContainsKey(i))
				{
					CreateSeparator(_SeparatorIndex++, m_Gaps[i]);
				}
			}
		}

		// If no entry belongs to the account, a row for the current account with zero values is
		// appended at index Length. With 5 entries it lands at index 5.
		if (m_PinnedRank == -1)
		{
			m_PinnedRank = _RankInfos != null ? _RankInfos.Length : 0;
			CreateRank(m_PinnedRank, new SlotsJackpotRankInfo(Account.instance.Info, 0L, 0L, -1));
		}

		// Layout runs first, and then the pinned row's stacked offset is replaced by its clamped
		// position.
		StackRanks();
		RestrictPayouts();
	}

	#endregion

	#region Input

	/// <summary>
	/// A press that starts inside and ends outside does not collapse the panel. Only a release
	/// outside with no inside press does.
	/// </summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		Vector2 _Position = _Event.GetLocalPosition(transform);

		if (_Event.Type == UIEventType.TouchDown)
		{
			if (RectInLCS.Contains(_Position))
			{
				m_Pressed = true;
			}
		}

		if (_Event.Type == UIEventType.TouchUp)
		{
			if (!m_Pressed)
			{
				if (!RectInLCS.Contains(_Position))
				{
					Toggle(false);
				}
			}

			m_Pressed = false;
		}

		base.OnProcessEvent(_Event);
	}

	#endregion

	#region Internal

	/// <summary>
	/// ProcessPhase needs the background, content, frame and arrow, so it runs after every Create
	/// step. With no rank infos no rows are built, not even the account row.
	/// </summary>
	private void Create(RectOffset _Padding, Rect _MinRect, Rect _MaxRect, SlotsJackpotRankInfo[] _RankInfos, Action<bool> _OnToggle)
	{
		base.Create(_MinRect);

		m_OnToggle = _OnToggle;

		m_Padding = _Padding;

		m_MinRect = new Rect(_Padding.left, _Padding.top, _MinRect.width - _Padding.horizontal, _MinRect.height - _Padding.vertical);
		m_MaxRect = new Rect(_Padding.left, _Padding.top, _MaxRect.width - _Padding.horizontal, _MaxRect.height - _Padding.vertical);

		m_PinnedRank = -1;
		m_Ranks = new List<UISlotsPrizeRank>();
		m_Separators = new List<UIText>();

		CreateBackground();
		CreateContent();
		CreatePayoutsNode();
		CreateTitle();
		CreateHeader();
		CreateFrame();

		ProcessPhase();

		if (_RankInfos != null &&
			_RankInfos.Length > 0)
		{
			SetPayouts(_RankInfos);
		}
	}

	private void CreateBackground()
	{
		m_Background = UIImage.Create(this, "background", m_MinRect, UIRender.GetStyle("white_pattern"));
		m_Background.Color = BACKGROUND_COLOR;
	}

	private void CreateFrame()
	{
		UIStyle _FrameStyle = UIRender.GetStyle("slots_jackpot_payouts_frame");
		m_FrameMargin = _FrameStyle.Padding;
		// The frame is the content rect grown by the frame style's padding.
		m_Frame = UIFrame.Create(this, "frame", m_FrameMargin.Add(m_MinRect), _FrameStyle);
	}

	private void CreateContent()
	{
		m_Content = UINode.Create(this, "content", m_MinRect);
		// Clipping hides scroll rows outside the content rect while the panel is collapsed or
		// animating.
		m_Content.EnableAttribute(UIAttributeClipping.ID, true);
	}

	private void CreateTitle()
	{
		// The title fills the whole collapsed rect, so the collapsed panel shows only the title.
		m_TitleNode = UINode.Create(m_Content, "title", new Rect(0f, 0f, m_MinRect.width, m_MinRect.height));

		{
			UINode _BackgroundNode = UIImage.Create(m_TitleNode, "background", m_TitleNode.RectInLCS, UIRender.GetStyle("white_pattern"));
			_BackgroundNode.Color = BACKGROUND_COLOR;
		}

		UIText.Create(m_TitleNode, "label", m_TitleNode.RectInLCS, Language.Get("SLOTS_JACKPOT_ALL_PRIZES"), UIRender.GetStyle("slots_jackpot_payouts_title"));

		// The arrow pivot sits at (width - margin, margin), which centres it in a square at the
		// right end. For 280x40, the margin is 20 and the pivot is at (260, 20).
		float _Margin = Mathf.Min(m_MinRect.width, m_MinRect.height) / 2f;

		{
			UIStyle _ArrowStyle = UIRender.GetStyle("slots_jackpot_payouts_arrow");
			UISize _ArrowSize = _ArrowStyle.SpriteSize;

			m_ArrowNode = UINode.Create(m_TitleNode, "arrow", new Rect(m_MinRect.width - _Margin, _Margin, 0f, 0f));
			// The image is centred on a zero-size pivot, so rotating the pivot spins the arrow
			// about its middle.
			UIImage.Create(m_ArrowNode, "arrow", new Rect(-_ArrowSize.width / 2f, -_ArrowSize.height / 2f, _ArrowSize.width, _ArrowSize.height), _ArrowStyle);
		}

		UIButton.Create(m_TitleNode, "toggle", m_TitleNode.RectInLCS, string.Empty, UIStyle.none, () =>
		{
			Toggle();
		});
	}

	private void CreateHeader()
	{
		float _TitleHeight = m_MinRect.height;
		// The header sits just below the title. It is SEPARATOR_HEIGHT tall plus a 2-pixel line.
		m_HeaderNode = UINode.Create(m_Content, "header", new Rect(0f, _TitleHeight, m_MinRect.width, SEPARATOR_HEIGHT + 2f));

		{
			UINode _BackgroundNode = UIImage.Create(m_HeaderNode, "background", m_HeaderNode.RectInLCS, UIRender.GetStyle("white_pattern"));
			_BackgroundNode.Color = BACKGROUND_COLOR;
		}

		float _LabelWidth = m_HeaderNode.RectInLCS.width / 2f;
		UIStyle _LabelStyle = UIRender.GetStyle("slots_jackpot_payouts_column");

		{
			UIStyle _PositionStyle = new UIStyle(_LabelStyle);
			_PositionStyle.Alignment = TextAnchor.MiddleLeft;
			UIText.Create(m_HeaderNode, "position", new Rect(0f, 0f, _LabelWidth, SEPARATOR_HEIGHT), Language.Get("SLOTS_JACKPOT_PLACE"), _PositionStyle);
		}

		{
			UIStyle _PayoutStyle = new UIStyle(_LabelStyle);
			_PayoutStyle.Alignment = TextAnchor.MiddleRight;
			UIText.Create(m_HeaderNode, "payout", new Rect(_LabelWidth, 0f, _LabelWidth, SEPARATOR_HEIGHT), Language.Get("SLOTS_JACKPOT_PRIZE"), _PayoutStyle);
		}

		UIImage.Create(m_HeaderNode, "separator", new Rect(0f, SEPARATOR_HEIGHT, m_MinRect.width, 2f), UIRender.GetStyle("slots_jackpot_separator"));
	}

	private void CreatePayoutsNode()
	{
		// The scroll starts below the title and header and fills the rest of the max rect. A min
		// height of 40 and a max height of 400 give an offset of 67 and a height of 333.
		float _OffsetHeight = m_MinRect.height + SEPARATOR_HEIGHT + 2f;
		m_Scroll = UIDraggable.Create(m_Content, "content", new Rect(0f, _OffsetHeight, m_MinRect.width, m_MaxRect.height - _OffsetHeight), Vector2.up, UIDraggable.DraggableBehavior.None);
		m_Scroll.OnUpdate += delegate
		{
			RestrictPayouts();
		};
		m_Scroll.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reuses the pooled row at the index if there is one. Rows whose PlayerInfo.IsAccount attach
	/// to the scroll node itself, so they do not move with dragging. Other rows attach to Movable.
	/// The XOR re-parents a reused row whose highlight state changed.
	/// </summary>
	private void CreateRank(int _RankIndex, SlotsJackpotRankInfo _RankInfo)
	{
		if (m_Ranks == null ||
			_RankInfo == null ||
			m_Scroll.IsNULL())
		{
			return;
		}

		bool _Highlighted = _RankInfo.PlayerInfo != null && _RankInfo.PlayerInfo.IsAccount;

		if (_RankIndex >= 0 && _RankIndex < m_Ranks.Count && m_Ranks[_RankIndex].IsNotNULL())
		{
			UISlotsPrizeRank _Rank = m_Ranks[_RankIndex];
			if (_Rank.Highlighted ^ _Highlighted)
			{
				UINode _Movable = (_Highlighted) ? m_Scroll : m_Scroll.Movable;
				if (_Movable.IsNotNULL())
				{
					_Movable.LinkChild(_Rank);
				}
			}
			_Rank.gameObject.SetActive(true);
			_Rank.SetRank(_RankInfo);
		}
		else
		{
			UISlotsPrizeRank _UISlotsPrizeRank = UISlotsPrizeRank.Create((_Highlighted) ? m_Scroll : m_Scroll.Movable, "payout", new Rect(0f, 0f, m_Scroll.RectInLCS.width, RANK_HEIGHT), _RankInfo);
			m_Ranks.Add(_UISlotsPrizeRank);
		}
	}

	/// <summary>
	/// Reuses the pooled separator at the index, or creates one under Movable so it scrolls with
	/// the rows.
	/// </summary>
	private void CreateSeparator(int _Index, int _Length)
	{
		string _Text = Language.Numeric("SLOTS_JACKPOT_SKIPPED_PLAYERS", _Length);
		if (_Index >= 0 && _Index < m_Separators.Count && m_Separators[_Index].IsNotNULL())
		{
			UIText _Separator = m_Separators[_Index];
			_Separator.gameObject.SetActive(true);
			_Separator.Text = _Text;
		}
		else
		{
			if (m_Scroll.IsNotNULL())
			{
				UIStyle _SeparatorStyle = UIRender.GetStyle("slots_jackpot_ranks_gap");
				UIText _UISlotsPrizeSeparator = UIText.Create(m_Scroll.Movable, "separator", new Rect(0f, 0f, m_Scroll.RectInLCS.width, SEPARATOR_HEIGHT), _Text, _SeparatorStyle);
				m_Separators.Add(_UISlotsPrizeSeparator);
			}
		}
	}

	/// <summary>
	/// Rows and separators are hidden rather than destroyed, so later SetPayouts calls can reuse
	/// them by index.
	/// </summary>
	private void DisableRanks()
	{
		if (m_Ranks != null && m_Ranks.Count > 0)
		{
			foreach (UISlotsPrizeRank _Rank in m_Ranks)
			{
				if (_Rank.IsNotNULL())
				{
					_Rank.gameObject.SetActive(false);
				}
			}
		}

		if (m_Separators != null && m_Separators.Count > 0)
		{
			foreach (UIText _Separator in m_Separators)
			{
				if (_Separator.IsNotNULL())
				{
					_Separator.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Stacks active rows from the top and puts a separator after each gap index, then sizes
	/// Movable to the total. For three rows with a gap after row 0, the rows sit at 0, 50 and 75,
	/// the separator at 25, and the height is 100.
	/// </summary>
	private void StackRanks()
	{
		if (m_Scroll.IsNULL() || m_Scroll.Movable.IsNULL() || m_Ranks == null)
		{
			return;
		}

		float _Width = m_Scroll.RectInLCS.width;

		float _Height = 0f;

		int _SeparatorIndex = 0;

		int _RankCount = m_Ranks.Count;
		for (int i = 0; i < _RankCount; ++i)
		{
			UISlotsPrizeRank _Rank = m_Ranks[i];
			if (_Rank.IsNULL() || !_Rank.gameObject.activeSelf)
			{
				continue;
			}

			_Rank.Offset = new Vector2(0f, _Height);
			_Height += RANK_HEIGHT;

			// A separator slot is used up at each gap index, even if that separator is inactive.
			if (m_Gaps.ContainsKey(i) && _SeparatorIndex < m_Separators.Count)
			{
				UIText _Separator = m_Separators[_SeparatorIndex++];
				if (_Separator.IsNotNULL() && _Separator.gameObject.activeSelf)
				{
					_Separator.Offset = new Vector2(0f, _Height);
					_Height += SEPARATOR_HEIGHT;
				}
			}
		}

		Rect _MovableRect = m_Scroll.Movable.Rect;
		_MovableRect.size = new Vector2(_Width, _Height);
		m_Scroll.Movable.Rect = _MovableRect;
	}

	/// <summary>
	/// Runs on every scroll update and phase change. It works out where the pinned row would sit
	/// given the scroll offset and clamps it into the visible area.
	/// </summary>
	private void RestrictPayouts()
	{
		if (m_Ranks == null || m_Ranks.Count == 0)
		{
			return;
		}

		if (m_PinnedRank < 0 || m_PinnedRank >= m_Ranks.Count)
		{
			return;
		}

		UISlotsPrizeRank _Rank = m_Ranks[m_PinnedRank];
		if (_Rank.IsNULL() || !_Rank.gameObject.activeSelf)
		{
			return;
		}

		float _Height = m_Scroll.Movable.Offset.y;
		// Each gap key at or below the pinned index adds one separator height.
		foreach (int _Index in m_Gaps.Keys)
		{
			if (m_PinnedRank >= _Index)
			{
				_Height += SEPARATOR_HEIGHT;
			}
		}
		_Height += m_PinnedRank * RANK_HEIGHT;
		// Take pinned index 20, offset 0, one gap and a scroll height of 333. That gives 25 + 500
		// = 525, clamped to 308, so the row sticks to the bottom.
		_Height = Mathf.Clamp(_Height, 0f, (m_Scroll.RectInLCS.height - RANK_HEIGHT));

		_Rank.Offset = new Vector2(0f, _Height);
	}

	private void SetPayoutsActive(bool _Value)
	{
		if (m_HeaderNode.IsNotNULL())
		{
			m_HeaderNode.gameObject.SetActive(_Value);
		}

		if (m_Scroll.IsNotNULL())
		{
			m_Scroll.gameObject.SetActive(_Value);
		}
	}

	private IEnumerator ToggleRoutine(float _Duration)
	{
		// Payouts are activated first so they stay visible during either direction of the
		// animation.
		SetPayoutsActive(true);

		float _Source = Phase;
		float _Target = (m_Toggle) ? 1f : 0f;
		// The time scales with the remaining distance: going from 0.4 to 1 takes 0.25 * 0.6 = 0.15
		// s. At zero distance the loop is skipped.
		float _Duraton = _Duration * Mathf.Abs(_Target - _Source);

		float _Time = 0f;
		while (_Time < _Duraton)
		{
			yield return null;
			_Time += Time.deltaTime;
			Phase = EaseFunction.EaseInOut.Get(_Source, _Target, _Time / _Duraton);
		}
		Phase = _Target;

		// Once collapsed, the header and scroll are hidden again.
		SetPayoutsActive(m_Toggle);
	}

	private void ProcessPhase()
	{
		AnimatePayouts();
		AnimateContent();
		AnimateArrow();
	}

	private void AnimatePayouts()
	{
		Rect _Rect = RectInLCS;
		// The outer height is the lerped inner height plus the vertical padding. With heights 40
		// and 400, padding 20 and phase 0.5, the height is 240.
		_Rect.height = Mathf.Lerp(m_MinRect.height, m_MaxRect.height, Phase) + m_Padding.vertical;
		RectInLCS = _Rect;
	}

	private void AnimateContent()
	{
		Rect _Rect = new Rect(Vector2.Lerp(m_MinRect.position, m_MaxRect.position, Phase), Vector2.Lerp(m_MinRect.size, m_MaxRect.size, Phase));
		m_Background.Rect = _Rect;
		m_Content.Rect = _Rect;
		m_Frame.Rect = m_FrameMargin.Add(_Rect);

		RestrictPayouts();
	}

	private void AnimateArrow()
	{
		// The arrow turns 0 to 180 degrees over the first half of the phase and stays at 180 after
		// that.
		float _Angle = Mathf.Lerp(0f, 180f, Mathf.Clamp01(Phase / 0.5f));
		m_ArrowNode.transform.localEulerAngles = new Vector3(0f, 0f, _Angle);
	}

	#endregion
}
