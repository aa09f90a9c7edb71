/*
 * Shows a popup for a multi-day marathon offer: a reward panel with chip and coin amounts, a
 * collect button, and a strip with one column per day whose control reflects that day's state.
 * Create marks the offer read and logs it, sets the bonus and scale, calls the base popup's
 * Create, and then subscribes ChangeState to PaymentManager updates; DoDestroy removes that
 * subscription. When a day is pressed, its state changes locally at once and its control is
 * rebuilt. The PaymentManager failure callback restores the old state and rebuilds every day
 * through ResetState. m_DayNodes, m_Bars and m_Buttons are indexed by day and need one slot per
 * day before CreateDay runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIMarathonSpecial : UIBonusPopup
{
	/// <summary>
	/// One node per day index, assigned by CreateDay. A rebuild swaps the new node into the same
	/// slot, so later rebuilds read the current node's parent from here.
	/// </summary>
	private readonly List<UINode> m_DayNodes = new List<UINode>();

	/// <summary>
	/// Per-day button, or null for days drawn as a completed image or a plain label. Press handlers
	/// read the old button here before rebuilding it.
	/// </summary>
	private readonly List<UIButton> m_Buttons = new List<UIButton>();

	/// <summary>
	/// Per-day progress bar. It is visible only for FAILED or COMPLETED days and uses the
	/// highlighted style for FAILED.
	/// </summary>
	private readonly List<UIImage> m_Bars = new List<UIImage>();

	private MarathonBonus m_Bonus;

	/// <summary>
	/// Multiplier applied to every fixed layout size and font size below.
	/// </summary>
	private float m_Scale;

	/// <summary>
	/// Current collect button. Its Condition records whether it was built enabled, which
	/// CheckCollectButton reads so the enabled version is created only once.
	/// </summary>
	private UIButton m_Collect;

	public static UIMarathonSpecial Create(UINode _Group, string _ID, Rect _Rect, MarathonBonus _Bonus, float _Scale, Action _Close)
	{
		UIMarathonSpecial result = UITools.CreateObject<UIMarathonSpecial>(_Group, _ID);
		result.Create(_Rect, _Bonus, _Scale, _Close);
		return result;
	}

	/// <summary>
	/// Unsubscribes ChangeState so PaymentManager stops calling into a destroyed popup. The null
	/// check covers the case where the manager is already gone.
	/// </summary>
	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (PaymentManager.Instance != null)
		{
			PaymentManager.Instance.OnMarathonBonusUpdated -= ChangeState;
		}
	}

	private void Create(Rect _Rect, MarathonBonus _Bonus, float _Scale, Action _Close)
	{
		PaymentManager.Instance.ReadEvent(NewsFeed.SpecialOfferType.MARATHON);
		StatisticManager.LogMarathonBonusOffer(_Bonus);
		// Bonus and scale are stored before the base Create call, so any content built during that
		// call already sees them.
		m_Scale = _Scale;
		m_Bonus = _Bonus;
		int days = m_Bonus.Days.Count;
		// Each text key is first tried with the day count appended (seven days gives
		// POPUP_MARATHON_BONUS_TITLE_7). The unsuffixed key's text is passed as the third
		// argument.
		Create(_Rect, Language.Get("POPUP_MARATHON_BONUS_TITLE_" + days, true, Language.Get("POPUP_MARATHON_BONUS_TITLE")), Language.Get("POPUP_MARATHON_BONUS_HELP_TITLE"), Language.Get("POPUP_MARATHON_BONUS_HELP_TEXT_" + days, true, Language.Get("POPUP_MARATHON_BONUS_HELP_TEXT")), _Close);
		if (PaymentManager.Instance != null)
		{
			PaymentManager.Instance.OnMarathonBonusUpdated += ChangeState;
		}
	}

	protected override void CreateContent(UINode _Node)
	{
		// The left half holds the marathon icon chosen by day count, and the right half holds the
		// panel that backs the reward text and amounts. Both leave an 18-unit margin and stop 180
		// scaled units short of the bottom, where the 144-unit day strip sits.
		UIImage.Create(_Node, "main_icon", new Rect(_Node.RectInLCS.x + 18f * m_Scale, _Node.RectInLCS.y + 18f * m_Scale, 0.5f * _Node.RectInLCS.width - 36f * m_Scale, _Node.RectInLCS.height - 180f * m_Scale), PaymentManager.Instance.GetIcon(NewsFeed.SpecialOfferType.MARATHON, m_Bonus.Days.Count));
		UIImage mainIcon = UIImage.Create(_Node, "main_icon", new Rect(_Node.RectInLCS.x + 0.5f * _Node.RectInLCS.width + 18f * m_Scale, _Node.RectInLCS.y + 18f * m_Scale, 0.5f * _Node.RectInLCS.width - 36f * m_Scale, _Node.RectInLCS.height - 180f * m_Scale), UIRender.GetStyle("personal_offer_count"));
		UIText.Create(_Node, "text", new Rect(mainIcon.Rect.x, mainIcon.Rect.y + m_Scale * 24f, mainIcon.Rect.width, m_Scale * 24f), Language.Get("POPUP_MARATHON_BONUS_REWARD_TEXT"), UIRender.GetStyle("special_offer_marathon_text"));
		// A reward row appears only when its amount is positive. Chips sit 72 and coins 144 scaled
		// units below the panel top.
		if (m_Bonus.Rewards.Chips > 0)
		{
			CreateReward(_Node, mainIcon.Rect, UIRender.GetStyle("personal_offer_chips_3"), m_Scale * 72f, m_Bonus.Rewards.Chips);
		}
		if (m_Bonus.Rewards.Coins > 0)
		{
			CreateReward(_Node, mainIcon.Rect, UIRender.GetStyle("personal_offer_gold_3"), m_Scale * 144f, m_Bonus.Rewards.Coins);
		}
		float buttonHeight = m_Scale * 56f;
		float width = m_Scale * 262f;
		// The collect button starts enabled only when every day is COMPLETED. With an empty day
		// list, All returns true, so it starts enabled.
		CreateCollectButton(_Node, new Rect(mainIcon.Rect.center.x - 0.5f * width, m_Scale * 245f, width, buttonHeight), m_Bonus.Days.All((MarathonBonus.MarathonDay _Day) => _Day.State == MarathonBonus.DayState.COMPLETED));
		UINode daysStrip = UINode.Create(_Node, "marathon", new Rect(_Node.RectInLCS.x, _Node.RectInLCS.yMax - m_Scale * 144f, _Node.RectInLCS.width, m_Scale * 144f));
		daysStrip.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		// A null slot is added to each per-day list before CreateDay, because CreateDay assigns by
		// index. With 5 days, every list ends with 5 entries.
		for (int i = 0; i < m_Bonus.Days.Count; i++)
		{
			m_DayNodes.Add(null);
			m_Bars.Add(null);
			m_Buttons.Add(null);
			CreateDay(daysStrip, i);
		}
	}

	protected override string GetNameForStatistic()
	{
		return "marathon_bonus";
	}

	private void CreateCollectButton(UINode _Node, Rect _Rect, bool _Enabled)
	{
		// Pressing logs the click, asks PaymentManager to claim this bonus ID, and then closes the
		// popup through m_Close if it is set.
		m_Collect = UIButton.Create(_Node, "button", _Rect, true, false, false, Language.Get("POPUP_MARATHON_BONUS_BUTTON_CLAIM"), (!_Enabled) ? UIRender.GetStyle("specials_marathon_collect_button_disabled") : UIRender.GetStyle("specials_marathon_collect_button_enabled"), delegate
		{
			StatisticManager.LogUIButtonClick("special_offer_marathon_collect");
			if (PaymentManager.Instance != null)
			{
				PaymentManager.Instance.ClaimMarathonBonus(m_Bonus.ID);
			}
			if (m_Close != null)
			{
				m_Close();
			}
		}, UIButtonHoverModificator.AppearingEffect, null);
		m_Collect.Condition = _Enabled;
	}

	/// <summary>
	/// Lays out one reward row inside _Rect at vertical offset _Y. The row has a 68-unit icon
	/// raised 12 units, and a count box running from 112 units in to 24 units short of the right
	/// edge, showing the amount as display currency.
	/// </summary>
	private void CreateReward(UINode _Node, Rect _Rect, UIStyle _Icon, float _Y, double _Amount)
	{
		UIImage.Create(_Node, "icon", new Rect(_Rect.x + m_Scale * 20f, _Rect.y + _Y - m_Scale * 12f, m_Scale * 68f, m_Scale * 68f), _Icon);
		UIImage.Create(_Node, "count_back", new Rect(_Rect.x + m_Scale * 112f, _Rect.y + _Y, _Rect.width - m_Scale * 136f, m_Scale * 48f), UIRender.GetStyle("personal_offer_count"));
		UIText.Create(_Node, "count", new Rect(_Rect.x + m_Scale * 112f, _Rect.y + _Y, _Rect.width - m_Scale * 136f, m_Scale * 48f), Utility.ToDisplayCurrencyString(_Amount), UIRender.GetStyle("personal_offer_count"));
	}

	/// <summary>
	/// A day is pressable when it is the current EMPTY day, or when it is FAILED or BOUGHT and the
	/// previous day is COMPLETED; day 0 has no predecessor. For example, day 2 BOUGHT while day 1
	/// is still BOUGHT is not active, so days complete in order.
	/// </summary>
	private bool IsActive(int _Day)
	{
		MarathonBonus.MarathonDay marathonDay = m_Bonus.Days[_Day];
		if (marathonDay.IsCurrent && marathonDay.State == MarathonBonus.DayState.EMPTY)
		{
			return true;
		}
		if (marathonDay.State == MarathonBonus.DayState.FAILED || marathonDay.State == MarathonBonus.DayState.BOUGHT)
		{
			return _Day == 0 || m_Bonus.Days[_Day - 1].State == MarathonBonus.DayState.COMPLETED;
		}
		return false;
	}

	/// <summary>
	/// FAILED shows the recovery price as its label. COMPLETED and other states give null;
	/// COMPLETED days get an image instead of a button.
	/// </summary>
	private string GetButtonText(MarathonBonus.MarathonDay _Day)
	{
		switch (_Day.State)
		{
		case MarathonBonus.DayState.EMPTY:
			return Language.Get("POPUP_MARATHON_BONUS_BUTTON_BUY");
		case MarathonBonus.DayState.FAILED:
			return _Day.Price.ToString();
		case MarathonBonus.DayState.BOUGHT:
			return Language.Get("MULT_TUTORIAL_BALLOON_DONE").ToUpperInvariant();
		default:
			return null;
		}
	}

	/// <summary>
	/// The current EMPTY day is blue, other EMPTY days are green, FAILED is red, and every other
	/// state falls back to green.
	/// </summary>
	private UIStyle GetButtonStyle(MarathonBonus.MarathonDay _Day)
	{
		switch (_Day.State)
		{
		case MarathonBonus.DayState.EMPTY:
			return (!_Day.IsCurrent) ? UIRender.GetStyle("special_offer_marathon_button_green") : UIRender.GetStyle("special_offer_marathon_button_blue");
		case MarathonBonus.DayState.FAILED:
			return UIRender.GetStyle("special_offer_marathon_button_red");
		default:
			return UIRender.GetStyle("special_offer_marathon_button_green");
		}
	}

	/// <summary>
	/// Builds the column for _Day by splitting the strip width equally: with 4 days over 400 units,
	/// day 2 starts at x+200. It overwrites the node and bar slots; removing the previous node is
	/// left to the caller.
	/// </summary>
	private void CreateDay(UINode _Node, int _Day)
	{
		if (_Day < m_Bonus.Days.Count)
		{
			float dayWidth = _Node.RectInLCS.width / (float)m_Bonus.Days.Count;
			UINode dayNode = m_DayNodes[_Day] = UINode.Create(_Node, "day_" + _Day, new Rect(_Node.RectInLCS.x + (float)_Day * dayWidth, _Node.RectInLCS.y, dayWidth, _Node.RectInLCS.height));
			UIImage.Create(dayNode, "back", dayNode.RectInLCS, (!m_Bonus.Days[_Day].IsCurrent) ? UIStyleStateType.Normal : UIStyleStateType.Highlighted, UIRender.GetStyle("special_offer_marathon_day_back"));
			MarathonBonus.DayState state = m_Bonus.Days[_Day].State;
			// The bar overhangs the column by 4 scaled units on each side. OnPressBoughtDay later
			// shows it and grows its width.
			m_Bars[_Day] = UIImage.Create(dayNode, "bar", new Rect((0f - m_Scale) * 4f, (0f - m_Scale) * 4f, dayNode.RectInLCS.width + m_Scale * 8f, m_Scale * 24f), (state != MarathonBonus.DayState.FAILED) ? UIStyleStateType.Normal : UIStyleStateType.Highlighted, UIRender.GetStyle("special_offer_marathon_bar"));
			m_Bars[_Day].gameObject.SetActive(state == MarathonBonus.DayState.FAILED || state == MarathonBonus.DayState.COMPLETED);
			UIImage.Create(dayNode, "glare", new Rect(4f * m_Scale, 4f * m_Scale, dayNode.RectInLCS.width - 8f * m_Scale, 4f * m_Scale), UIRender.GetStyle("special_offer_marathon_glare"));
			// The day label is 1-based, so index 0 reads as day 1.
			UIText.Create(dayNode, "day", new Rect(0f, 38f * m_Scale, dayNode.RectInLCS.width, 24f * m_Scale), Language.Format("DAILY_BONUS_MARAPHON_DAY", _Day + 1).ToUpperInvariant(), UIRender.GetStyle("special_offer_marathon_day_name"));
			CreateDayButton(dayNode, _Day);
		}
	}

	/// <summary>
	/// Creates the day's control under _Node and records it in m_Buttons. COMPLETED gets a static
	/// image, a non-current EMPTY day gets a label, and every other state gets a button that
	/// ignores events unless IsActive holds. The previous control is not removed here.
	/// </summary>
	private void CreateDayButton(UINode _Node, int _Day)
	{
		if (_Day >= m_Bonus.Days.Count)
		{
			return;
		}
		Rect rect = new Rect(0.5f * (_Node.Rect.width - 108f * m_Scale), 82f * m_Scale, 108f * m_Scale, 56f * m_Scale);
		MarathonBonus.MarathonDay marathonDay = m_Bonus.Days[_Day];
		if (marathonDay.State == MarathonBonus.DayState.COMPLETED)
		{
			UIImage.Create(_Node, "complete", new Rect(rect.x - 2f * m_Scale, rect.y, rect.width + 2f * m_Scale, rect.height), UIRender.GetStyle("personal_offer_complete"));
			m_Buttons[_Day] = null;
		}
		else if (marathonDay.State == MarathonBonus.DayState.EMPTY && !marathonDay.IsCurrent)
		{
			UIStyle labelStyle = new UIStyle(UIRender.GetStyle("special_offer_marathon_button_transparent"));
			// The font size is scaled by m_Scale and rounded, so 20 at scale 0.5 becomes 10.
			labelStyle.FontSize = Mathf.RoundToInt(m_Scale * (float)labelStyle.FontSize);
			UILabel.Create(_Node, "complete", rect, GetButtonText(marathonDay), labelStyle);
			m_Buttons[_Day] = null;
		}
		else
		{
			bool isActive = IsActive(_Day);
			UIStyle buttonStyle = new UIStyle(GetButtonStyle(marathonDay));
			buttonStyle.FontSize = Mathf.RoundToInt(m_Scale * (float)buttonStyle.FontSize);
			UIButton button = UIButton.Create(_Node, "complete", rect, GetButtonText(marathonDay), buttonStyle, (!isActive) ? UIStyleStateType.Normal : UIStyleStateType.Highlighted, delegate
			{
				OnPressButton(_Day);
			}, UIButtonHoverModificator.SoftDarkenColor);
			button.IgnoreEvents = !isActive;
			// FAILED buttons get a gold icon beside the price, placed in the button's own
			// coordinates.
			if (marathonDay.State == MarathonBonus.DayState.FAILED)
			{
				UIImage.Create(button, "gold_icon", new Rect(14f, 14f, 25f, 25f).Scale(m_Scale), UIRender.GetStyle("special_offer_marathon_icon_gold"));
			}
			m_Buttons[_Day] = button;
		}
	}

	private void OnPressButton(int _Day)
	{
		if (_Day >= m_Bonus.Days.Count)
		{
			return;
		}
		// COMPLETED has no case, so pressing it does nothing.
		switch (m_Bonus.Days[_Day].State)
		{
		case MarathonBonus.DayState.EMPTY:
			OnPressEmptyDay(_Day);
			break;
		case MarathonBonus.DayState.BOUGHT:
			OnPressBoughtDay(_Day);
			break;
		case MarathonBonus.DayState.FAILED:
			OnPressFailedDay(_Day);
			break;
		}
	}

	/// <summary>
	/// Recovers a failed day for coins; IsEnoughCoins also receives m_Close. The state becomes
	/// COMPLETED before the server call so the UI updates at once. If the call fails, the previous
	/// state is restored and every day is rebuilt.
	/// </summary>
	private void OnPressFailedDay(int _Day)
	{
		MarathonBonus.MarathonDay day = m_Bonus.Days[_Day];
		StatisticManager.LogUIButtonClick("special_offer_marathon_day_fix", new Dictionary<string, object>
		{
			{ "marathon_id", m_Bonus.ID },
			{ "day", day.ID },
			{ "price", day.Price }
		});
		if (GameManager.instance.IsEnoughCoins(day.Price, m_Close, "NOT_ENOUGH_COINS_TITLE", null))
		{
			MarathonBonus.DayState oldState = day.State;
			day.State = MarathonBonus.DayState.COMPLETED;
			PaymentManager.Instance.RecoverMarathonBonus(m_Bonus.ID, day.ID, null, delegate
			{
				day.State = oldState;
				ResetState();
			});
			// The bar leaves the highlighted FAILED style. The new control is created before the
			// old button is removed because its parent is read from the old one.
			m_Bars[_Day].State = UIStyleStateType.Normal;
			UINode oldButton = m_Buttons[_Day];
			CreateDayButton(oldButton.Parent, _Day);
			oldButton.Remove();
			// The next day may now be pressable, and finishing the last open day may enable
			// collecting.
			AnimateNextDay(_Day);
			CheckCollectButton();
		}
	}

	/// <summary>
	/// Marks the day COMPLETED before calling CompleteMarathonBonus, with the same rollback on
	/// failure as a failed-day recovery. It then shows the bar and grows it.
	/// </summary>
	private void OnPressBoughtDay(int _Day)
	{
		MarathonBonus.MarathonDay day = m_Bonus.Days[_Day];
		StatisticManager.LogUIButtonClick("special_offer_marathon_day_complete", new Dictionary<string, object>
		{
			{ "marathon_id", m_Bonus.ID },
			{ "day", day.ID }
		});
		MarathonBonus.DayState oldState = day.State;
		day.State = MarathonBonus.DayState.COMPLETED;
		PaymentManager.Instance.CompleteMarathonBonus(m_Bonus.ID, day.ID, null, delegate
		{
			day.State = oldState;
			ResetState();
		});
		UIImage progress = m_Bars[_Day];
		UINode oldButton = m_Buttons[_Day];
		CreateDayButton(oldButton.Parent, _Day);
		oldButton.Remove();
		progress.gameObject.SetActive(true);
		// The full width is captured first, so each frame eases the width from 0 up to it over 0.6
		// seconds. The null check stops updates once a rebuild has removed the bar.
		float width = progress.Rect.width;
		StartCoroutine(Coroutines.Update(delegate(float _Time)
		{
			if (progress.IsNotNULL())
			{
				Rect rect = progress.Rect;
				rect.width = EaseFunction.Default.Get(0f, width, _Time);
				progress.Rect = rect;
			}
		}, 0.6f, 0f));
		AnimateNextDay(_Day);
		CheckCollectButton();
	}

	private void OnPressEmptyDay(int _Day)
	{
		MarathonBonus.MarathonDay marathonDay = m_Bonus.Days[_Day];
		// Only the current day can be bought. It opens the chips store page and closes this popup,
		// while other EMPTY days do nothing.
		if (marathonDay.IsCurrent)
		{
			StatisticManager.LogUIButtonClick("special_offer_marathon_day_buy", new Dictionary<string, object>
			{
				{ "marathon_id", m_Bonus.ID },
				{ "day", marathonDay.ID }
			});
			MenuStore.Instantiate(UIStore.PageType.Chips, null, null, false);
			if (m_Close != null)
			{
				m_Close();
			}
		}
	}

	/// <summary>
	/// Rebuilds the next day's button so it reflects IsActive again, fades it in over 0.6 seconds,
	/// and removes the old button at the end. EMPTY and COMPLETED next days are skipped: an EMPTY
	/// day's activity ignores the previous day, and a COMPLETED day has no button slot.
	/// </summary>
	private void AnimateNextDay(int _Day)
	{
		if (_Day + 1 >= m_Bonus.Days.Count)
		{
			return;
		}
		MarathonBonus.DayState state = m_Bonus.Days[_Day + 1].State;
		if (state != MarathonBonus.DayState.EMPTY && state != MarathonBonus.DayState.COMPLETED)
		{
			UINode oldButton = m_Buttons[_Day + 1];
			CreateDayButton(oldButton.Parent, _Day + 1);
			UINode newButton = m_Buttons[_Day + 1];
			StartCoroutine(Coroutines.Update(null, delegate(float _Time)
			{
				if (newButton.IsNotNULL())
				{
					newButton.Alpha = EaseFunction.Default.Get(_Time);
				}
			}, delegate
			{
				if (oldButton.IsNotNULL())
				{
					oldButton.Remove();
				}
			}, 0.6f, -1f));
		}
	}

	/// <summary>
	/// Handles PaymentManager updates; IsNULL stops work once this object is destroyed. A null
	/// bonus closes the popup and clears m_Close so it is called only once. Otherwise, only days
	/// whose state or current flag changed are rebuilt.
	/// </summary>
	private void ChangeState(MarathonBonus _Bonus)
	{
		if (this.IsNULL())
		{
			return;
		}
		if (_Bonus == null)
		{
			if (m_Close != null)
			{
				m_Close();
			}
			m_Close = null;
			return;
		}
		MarathonBonus bonus = m_Bonus;
		m_Bonus = _Bonus;
		// Days are compared up to the shorter count: with 7 old and 5 new days, only indexes 0 to
		// 4 are checked.
		for (int i = 0; i < bonus.Days.Count && i < m_Bonus.Days.Count; i++)
		{
			if (bonus.Days[i].State != m_Bonus.Days[i].State || bonus.Days[i].IsCurrent != m_Bonus.Days[i].IsCurrent)
			{
				UINode oldDayNode = m_DayNodes[i];
				CreateDay(oldDayNode.Parent, i);
				oldDayNode.Remove();
			}
		}
		CheckCollectButton();
	}

	/// <summary>
	/// Rebuilds every day column from m_Bonus after a failed server call. Each new node is built
	/// before the old one is removed, since its parent comes from the old node.
	/// </summary>
	private void ResetState()
	{
		for (int i = 0; i < m_Bonus.Days.Count; i++)
		{
			UINode oldDayNode = m_DayNodes[i];
			CreateDay(oldDayNode.Parent, i);
			oldDayNode.Remove();
		}
	}

	/// <summary>
	/// Once every day is COMPLETED and the current collect button was built disabled, builds an
	/// enabled one, fades it in over 0.5 seconds, and removes the old one at the end. The Condition
	/// check keeps repeated calls from stacking buttons.
	/// </summary>
	private void CheckCollectButton()
	{
		if (!m_Collect.Condition && !m_Bonus.Days.Any((MarathonBonus.MarathonDay _Day) => _Day.State != MarathonBonus.DayState.COMPLETED))
		{
			UIButton oldCollect = m_Collect;
			CreateCollectButton(oldCollect.Parent, oldCollect.Rect, _Enabled: true);
			StartCoroutine(Coroutines.Update(null, delegate(float _Time)
			{
				if (m_Collect.IsNotNULL())
				{
					m_Collect.Alpha = EaseFunction.Default.Get(_Time);
				}
			}, delegate
			{
				if (oldCollect.IsNotNULL())
				{
					oldCollect.Remove();
				}
			}, 0.5f, -1f));
		}
	}
}
