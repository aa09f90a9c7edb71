using System;
using UnityEngine;

/// <summary>
/// A tournament kind's tile in the tournament list: a framed background, the caption at the top,
/// the kind's icon, a short description, a help button that shows the kind's description in a
/// panel over the tile, and a play button at the bottom. The subclass gives the texts, styles and
/// what play does.
/// </summary>
public abstract class UITournamentButton : UINode
{
	#region Members

	private const float CAPTION_HEIGHT = 50f;
	private const float SHORT_DESC_HEIGHT = 60f;
	private const float HELP_BUTTON_SIZE = 44f;
	private const float PLAY_BUTTON_HEIGHT = 70f;
	private const float PLAY_BUTTON_MARGIN = 40f;

	private Action m_Close;
	private UINode m_Root;
	private UINode m_Help;

	#endregion

	#region Properties

	/// <summary>
	/// The node the tile's content is built in.
	/// </summary>
	protected UINode Root
	{
		get { return m_Root; }
	}

	protected virtual UIStyle FrameStyle
	{
		get { return UIRender.GetStyle(AppConfig.IS_HD ? "tournaments_frame_hd" : "tournaments_frame"); }
	}

	#endregion

	#region Subclass parts

	protected abstract UIStyle GetFrameBgStyle();
	protected abstract string GetCaptionLabelText();
	protected abstract UIStyle GetIconStyle();
	protected abstract string GetHelpButtonTitle();
	protected abstract string GetHelpButtonDesc();
	protected abstract float GetHelpNodeWidth();
	protected abstract string GetShortDescLabelText();

	protected virtual float GetIconSize()
	{
		return 150f;
	}

	/// <summary>
	/// Closes what the tile was opened from; subclasses then open the kind's own dialog.
	/// </summary>
	protected virtual void OnPlayButtonClicked()
	{
		if (m_Close != null)
		{
			m_Close();
		}
	}

	protected virtual void CreatePlayButton(UINode _Group, Action _Action, UIStyle _Style, string _Text)
	{
		Rect rect = _Group.RectInLCS;
		UIButton.Create(_Group, "play", new Rect(rect.x + PLAY_BUTTON_MARGIN, rect.yMax - PLAY_BUTTON_HEIGHT - 20f, rect.width - PLAY_BUTTON_MARGIN * 2f, PLAY_BUTTON_HEIGHT), _Text, _Style, _Action, UIButtonHoverModificator.DarkenColor);
	}

	#endregion

	#region Create

	protected void Create(Rect _Rect, Action _Close)
	{
		Create(_Rect);
		m_Close = _Close;

		UIStyle frame = FrameStyle;
		if (!UIStyle.IsNullOrNone(frame))
		{
			UIImage.Create(this, "frame", frame.AddPaddingToRect(RectInLCS), frame, false);
		}

		m_Root = UINode.Create(this, "root", RectInLCS);
		Rect rect = m_Root.RectInLCS;
		UIImage.Create(m_Root, "background", rect, GetFrameBgStyle(), false);

		UIText.Create(m_Root, "caption", new Rect(rect.x + HELP_BUTTON_SIZE, rect.y, rect.width - HELP_BUTTON_SIZE * 2f, CAPTION_HEIGHT), GetCaptionLabelText(), UIRender.GetStyle("tournaments_caption"));

		float iconSize = GetIconSize();
		UIImage icon = UIImage.Create(m_Root, "icon", new Rect(rect.center.x - iconSize * 0.5f, rect.y + CAPTION_HEIGHT, iconSize, iconSize), GetIconStyle(), false);
		icon.IgnoreEvents = true;

		UIText.Create(m_Root, "short_desc", new Rect(rect.x + 20f, rect.y + CAPTION_HEIGHT + iconSize, rect.width - 40f, SHORT_DESC_HEIGHT), GetShortDescLabelText(), UIRender.GetStyle("tournaments_short_desc"));

		UIButton.Create(m_Root, "help", new Rect(rect.xMax - HELP_BUTTON_SIZE - 6f, rect.y + 6f, HELP_BUTTON_SIZE, HELP_BUTTON_SIZE), "?", UIRender.GetStyle("tournaments_help_button"), ToggleHelp, UIButtonHoverModificator.DarkenColor);

		CreatePlayButton(m_Root, OnPlayButtonClicked, UIRender.GetStyle("tournaments_play_button"), Language.Get("LOBBY_PLAY_BUTTON").ToUpperInvariant());
	}

	/// <summary>
	/// Shows or hides the panel with the kind's title and description, centred over the tile; a
	/// touch on the panel hides it.
	/// </summary>
	private void ToggleHelp()
	{
		if (m_Help.IsNotNULL())
		{
			m_Help.Remove();
			m_Help = null;
			return;
		}

		Rect rect = m_Root.RectInLCS;
		float width = GetHelpNodeWidth();
		UIStyle titleStyle = UIRender.GetStyle("tournaments_help_title");
		UIStyle textStyle = UIRender.GetStyle("tournaments_help_text");
		string desc = GetHelpButtonDesc();
		float textHeight = textStyle.CalcScreenHeight(desc, width - 40f);
		float height = CAPTION_HEIGHT + textHeight + 40f;

		Rect helpRect = new Rect(rect.center.x - width * 0.5f, rect.y + CAPTION_HEIGHT, width, height);
		m_Help = UIButton.Create(this, "help_panel", helpRect, string.Empty, UIRender.GetStyle("tournaments_help_background"), ToggleHelp);
		UIText.Create(m_Help, "title", new Rect(20f, 10f, width - 40f, CAPTION_HEIGHT), GetHelpButtonTitle(), titleStyle);
		UIText.Create(m_Help, "text", new Rect(20f, CAPTION_HEIGHT + 10f, width - 40f, textHeight), desc, textStyle);
	}

	#endregion
}
