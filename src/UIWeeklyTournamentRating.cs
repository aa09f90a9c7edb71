/*
 * Builds the weekly tournament rating dialog: a window, a title, a clipped inner frame holding one
 * of two rating views (overall or friends), and two toggle buttons that switch between them. Each
 * view is created on its first selection and afterwards only shown or hidden, so switching tabs
 * keeps whatever a view has already loaded. When the tournament is active, a footer with a
 * countdown, a hint naming the cup and a play button sits below the frame. Toggle text colours
 * depend on the VIP suffix and are recomputed whenever the tab changes or a force-suffix attribute
 * is attached.
 */
using System;
using UnityEngine;

public class UIWeeklyTournamentRating : UINode
{
	/// <summary>
	/// Creates the node under _Group, then runs the private Create; _FriendsRating picks which tab
	/// is selected first.
	/// </summary>
	public static UIWeeklyTournamentRating Create(UINode _Group, string _ID, Rect _Rect, WeeklyTournamentInfo _Tournament, Action _Close, bool _FriendsRating)
	{
		var temp = UITools.CreateObject<UIWeeklyTournamentRating>(_Group, _ID);
		temp.Create(_Rect, _Tournament, _Close, _FriendsRating);
		return temp;
	}

	const float TOGGLE_WIDTH = 135f;
	const float TOGGLE_HEIGHT = 35f;

	UIWeeklyTournamentRatingOverall m_ContentOverall;
	UIButton m_ToggleOverall;
	UIWeeklyTournamentRatingFriends m_ContentFriends;
	UIButton m_ToggleFriends;

	/// <summary>
	/// Colour of the selected toggle's text, with a different shade when a VIP suffix is present.
	/// </summary>
	Color32 ToggleColorActive
	{
		get
		{
			return this.HasVipSuffix() ?
				new Color32(133,63,123,255):
				new Color32(133,63,65,255);
		}
	}

	Color32 ToggleColorInactive
	{
		get
		{
			return new Color32(255,255,255,255);
		}
	}

	private void Create(Rect _Rect, WeeklyTournamentInfo _Tournament, Action _Close, bool _FriendsRating)
	{
		base.Create(_Rect);

		TournamentManager.Instance.WeeklySchedule.Read();

		UIUtils.CreateDialogWindow(this, "window", RectInLCS);

		// Toggles are placed from the right edge, leaving a TOGGLE_HEIGHT gap before xMax; for a
		// width of 900 this gives toggleRight 730, toggleLeft 595 and titleRight 550.
		var toggleRight = RectInLCS.xMax - TOGGLE_WIDTH - TOGGLE_HEIGHT;
		var toggleLeft = toggleRight - TOGGLE_WIDTH;

		var titleRight = toggleLeft - 45f;

		UIText.Create(this, "title", new Rect(30f, 0f, titleRight, 60f), Utility.StringFormat(_Tournament.IsActive? Language.Get("TOURNAMENTS_WEEKLY_RATING_WINDOW_TITLE"): Language.Get("TOURNAMENTS_WEEKLY_RATING_WINDOW_TITLE_PREV"), _Tournament.Title).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_window_title"));

		var innerFrameW = Rect.width - 50;
		// Previous tournaments get no footer, so their frame keeps 92 units clear at the bottom
		// instead of 145.
		var innerFrameH = _Tournament.IsPrevious ? Rect.height - 92f : Rect.height - 145f;
		var innerFrame = UINode.Create(this, "inner_frame", new Rect(Rect.center.x - innerFrameW / 2f, 60f, innerFrameW, innerFrameH));
		// Clipping keeps the scrolled rating rows from drawing outside the frame.
		innerFrame.EnableAttribute(UIAttributeClipping.ID, true);

		var innerFrameStyle = UIRender.GetStyle("menu_inner_frame");
		UIFrame.Create(this, "frame", innerFrameStyle.Padding.Add(innerFrame.Rect), innerFrameStyle);

		//BUTTONS

		m_ToggleOverall = UIButton.Create(this, "toggle_overall", new Rect(toggleLeft, 12f, TOGGLE_WIDTH, TOGGLE_HEIGHT), Language.Get("TOURNAMENTS_WEEKLY_RATING_WINDOW_OVERALL_TAB").ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_toggle_left"), () => SwitchRatingToggle(innerFrame, _Tournament, true));

		m_ToggleFriends = UIButton.Create(this, "toggle_friends", new Rect(toggleRight, 12f, TOGGLE_WIDTH, TOGGLE_HEIGHT), Language.Get("TOURNAMENTS_WEEKLY_RATING_WINDOW_FRIENDS_TAB").ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_toggle_right"), () => SwitchRatingToggle(innerFrame, _Tournament, false));

		// Must run after both toggles exist, because SwitchRatingToggle writes to both fields; the
		// click lambdas above reuse the same innerFrame and tournament.
		SwitchRatingToggle(innerFrame, _Tournament, !_FriendsRating);

		//FOOTER DATA

		if(_Tournament.IsActive)
		{

			// The timer re-reads the schedule's current tournament on each evaluation and shows
			// zero time when there is none.
			UITimer.Create(this, "timer", new Rect(30f, innerFrame.Rect.yMax+13f, 160f, 45f), new UISize(24f, 44f), () => TournamentManager.Instance.WeeklySchedule.Current == null ? new TimeSpan() : TournamentManager.Instance.WeeklySchedule.Current.TimeToFinish);

			UIText.Create(this, "timer_description", new Rect(30f, innerFrame.Rect.yMax+58f, 160f, 20f), Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS", false).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_time_hint"));

			var cupInfo = CupManager.instance.GetCupInfo(_Tournament.CupID);
			var cupName = cupInfo != null ? cupInfo.Title : "Default Cup Name";

			UIText.Create(this, "hint", new Rect(195f, innerFrame.Rect.yMax+13f, Rect.width - 495f, 60f), Language.Format("TOURNAMENTS_WEEKLY_RATING_HINT", cupName).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_hint"));

			// Play closes this dialog first, then logs the buy-in opening and opens the poker
			// Sit'n'Go dialog.
			UIButton.Create(this, "button_play", new Rect(innerFrame.Rect.xMax-250f, innerFrame.Rect.yMax+18f, 240f, 50f), true, false, false, Language.Get("NOTIFICATION_MESSAGE_PLAY",false).ToUpperInvariant(), null, UIRender.GetStyle("tournaments_window_button_play"), ()=>
			{
				if(_Close != null) _Close();
				StatisticManager.LogTournamentBuyinOpen("weekly_tournament_rating");
				UIDialogSitnGo.Instantiate(GameID.POKER);
			}, UIButtonHoverModificator.AppearingEffect);

		}

		UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, UIRender.GetStyle("dialog_button_close"), _Close);
			
	}

	/// <summary>
	/// Marks the chosen toggle Active and makes it ignore events so it cannot be clicked again,
	/// creates the chosen content the first time it is needed, and hides the other content if it
	/// exists.
	/// </summary>
	private void SwitchRatingToggle(UINode _Root, WeeklyTournamentInfo _Tournament, bool _Overal)
	{

		m_ToggleOverall.State = _Overal ? UIStyleStateType.Active : UIStyleStateType.Normal;
		m_ToggleOverall.IgnoreEvents = _Overal;

		if(_Overal && m_ContentOverall.IsNULL()) m_ContentOverall = UIWeeklyTournamentRatingOverall.Create(_Root, "overall_top", _Root.RectInLCS, _Tournament);
		if(m_ContentOverall.IsNotNULL()) m_ContentOverall.gameObject.SetActive(_Overal);

		m_ToggleFriends.State = _Overal ? UIStyleStateType.Normal : UIStyleStateType.Active;
		m_ToggleFriends.IgnoreEvents = !_Overal;

		if(!_Overal && m_ContentFriends.IsNULL()) m_ContentFriends = UIWeeklyTournamentRatingFriends.Create(_Root, "friends_top", _Root.RectInLCS, _Tournament);
		// Runs after both toggle states are set, so each toggle's colour matches its new state.
		UpdateTextColors();
		if(m_ContentFriends.IsNotNULL()) m_ContentFriends.gameObject.SetActive(!_Overal);

	}

	void UpdateTextColors()
	{
		if(m_ToggleOverall.IsNotNULL())
			m_ToggleOverall.TextColor = m_ToggleOverall.State == UIStyleStateType.Active ? ToggleColorActive : ToggleColorInactive;
		if(m_ToggleFriends.IsNotNULL())
			m_ToggleFriends.TextColor = m_ToggleFriends.State == UIStyleStateType.Active ? ToggleColorActive : ToggleColorInactive;
	}

	public override void AttachAttribute( int _TypeID, UIAttribute _Attribute)
	{
		base.AttachAttribute(_TypeID, _Attribute);
		// A forced suffix can change whether the VIP colours apply, so the toggle texts are
		// recoloured.
		if(_Attribute is UIAttributeForceSuffix)
		{
			UpdateTextColors();
		}
	}
}
