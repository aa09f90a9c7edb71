using System;
using UnityEngine;

/// <summary>
/// The roulette sit'n'go tile: the roulette icon at the side, the caption and short description,
/// a clock counting to the tournament's end while it runs (to its start before), and the play
/// button below it. The subclass places the parts.
/// </summary>
public abstract class UITournamentButtonRouletteSitNGo : UITournamentButtonBase<RouletteSitNGoInfo>
{
	#region Layout

	protected virtual UIStyle TileStyle
	{
		get { return UIRender.GetStyle("button_tile"); }
	}

	/// <summary>
	/// The space under the clock's block, from the bottom of the tile.
	/// </summary>
	protected abstract float TimerBottomOffset { get; }
	protected abstract float TimerDescrHeight { get; }
	protected abstract float TimerHeight { get; }
	protected abstract float TimerDescrPaddingBot { get; }
	protected abstract float TimerPaddingBot { get; }

	protected abstract Rect TimerDescrRect { get; }
	protected abstract Rect TimerRect { get; }
	protected abstract Rect MainIconRect { get; }
	protected abstract Rect PlayButtonRect { get; }

	/// <summary>
	/// The clock's block: its caption, the clock and the gaps under both.
	/// </summary>
	protected float TimerNodeHeight
	{
		get { return TimerDescrHeight + TimerDescrPaddingBot + TimerHeight + TimerPaddingBot; }
	}

	/// <summary>
	/// The top of the clock's caption; the block ends TimerBottomOffset above the tile's bottom.
	/// </summary>
	protected float TimerDescrY
	{
		get { return Root.RectInLCS.yMax - TimerBottomOffset - TimerNodeHeight; }
	}

	#endregion

	#region Subclass parts

	protected virtual void CreateCaptionLabel(string _Text)
	{
		UIText.Create(Root, "title", new Rect(Root.RectInLCS.x, Root.RectInLCS.y, Root.RectInLCS.width, TimerDescrHeight), _Text.ToUpperInvariant(), UIRender.GetStyle("tournaments_caption"));
	}

	protected virtual void CreateShortDescrLabel(string _Text)
	{
		UIText.Create(Root, "label_short_descr", new Rect(Root.RectInLCS.x, Root.RectInLCS.y + TimerDescrHeight, Root.RectInLCS.width, TimerDescrHeight), _Text.ToUpperInvariant(), UIRender.GetStyle("tournaments_short_desc"));
	}

	protected override UIStyle GetIconStyle()
	{
		return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_roulette");
	}

	protected override string GetHelpButtonTitle()
	{
		return Language.Get("ROULETTE_SITNGO_TITLE");
	}

	protected override string GetHelpButtonDesc()
	{
		return Language.Get("ROULETTE_SITNGO_DESCRIPTION");
	}

	protected override float GetHelpNodeWidth()
	{
		return 500f;
	}

	#endregion

	#region Layout of the tile

	/// <summary>
	/// The play button is the tile's last part, so the tile's own layout is made here: the
	/// common caption, icon and description give way to this tile's, then the clock and the
	/// button are placed.
	/// </summary>
	protected override void CreatePlayButton(UINode _Group, Action _Action, UIStyle _Style, string _Text)
	{
		foreach (UINode child in _Group.GetChilds())
		{
			if (child.name == "caption" || child.name == "icon" || child.name == "short_desc")
				child.Remove();
		}

		CreateCaptionLabel(GetCaptionLabelText());
		UIImage.Create(_Group, "icon", MainIconRect, GetIconStyle(), false).IgnoreEvents = true;
		CreateShortDescrLabel(GetShortDescLabelText());
		CreateTimer(_Group);
		UIButton.Create(_Group, "play", PlayButtonRect, _Text, TileStyle, _Action, UIButtonHoverModificator.DarkenColor);
	}

	/// <summary>
	/// Without a tournament in the schedule the tile shows no clock.
	/// </summary>
	private void CreateTimer(UINode _Group)
	{
		RouletteSitNGoInfo tournament = m_Tournament;
		if (tournament == null)
			return;

		UIText.Create(_Group, "timer_descr", TimerDescrRect,
			tournament.IsActive ? Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS") : Language.Get("TOURNAMENTS_WEEKLY_TIME_START_SHORT"),
			UIRender.GetStyle("tournaments_weekly_time_remains_hd"));

		UIClock.Create(_Group, "timer", TimerRect, new UISize(TimerHeight * 20f / 38f, TimerHeight),
			() => tournament.IsActive ? tournament.TimeToFinish : tournament.TimeToStart,
			UIRender.GetStyle("tournaments_weekly_time_start_long_hd"), "DAYS_LEFT",
			tournament.IsActive ? UIRender.GetStyle("timer_dots") : UIRender.GetStyle("timer_dots_green"),
			tournament.IsActive ? UIRender.GetStyle("timer_digits") : UIRender.GetStyle("timer_digits_green"),
			(_Time) => tournament.IsActive ? tournament.IsFinishedSoon : tournament.IsSoon);
	}

	#endregion
}
