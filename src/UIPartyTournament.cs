/*
 * Builds the party tournament dialog through the base content's node factories: a banner, an inner
 * frame holding the logo, the stake wheel and the auto-rebuy toggle, then the rules text and a
 * play button. The wheel reports its centred category to OnUpdateCategory, which records the ID
 * and makes that category current. Play looks the recorded ID up again and starts the party game
 * with the toggle's state. Party and Data are read again on each access, so the title, rules and
 * logo fall back to defaults while no party is current or upcoming.
 */
using System;
using UnityEngine;

/// <summary>
/// The party tournament window: the party's logo, title and rules, the stake wheel of the party
/// categories, whether the stack is bought again when it runs out, and the play button.
/// </summary>
public class UIPartyTournament : UIDialogNotificationContent
{
	private const float WHEEL_WIDTH = 550f;
	private const float LOGO_SIZE = 120f;

	private string m_CategoryID = string.Empty;
	private UIToggle m_AutoRebuy;

	/// <summary>
	/// The party running now, else the next one.
	/// </summary>
	private PartyInfo Party
	{
		get { return TournamentManager.Instance.PartySchedule.Current ?? TournamentManager.Instance.PartySchedule.Upcoming; }
	}

	private PartyData Data
	{
		get { return Party != null ? TournamentManager.Instance.GetPartyData(Party.Type) : null; }
	}

	protected override Action<Rect> CreateBannerNode
	{
		get
		{
			return _Rect => CreateBanner(this, _Rect, BannerColor.Magenta,
				Data != null ? Data.FullTitle : Language.Get("PARTY_SPECIAL_MODE"), string.Empty);
		}
	}

	protected override Func<Rect, Rect> CreateInnerContentNode
	{
		get { return CreateInnerFrameContent; }
	}

	protected override Func<Rect, Rect> CreateTextsNode
	{
		get
		{
			return _Rect =>
			{
				UIText.Create(this, "rules", _Rect, Data != null ? Data.FullDescription : string.Empty, UIRender.GetStyle("tournaments_window_text_body"));
				return _Rect;
			};
		}
	}

	protected override Func<Rect, Rect> CreateButtonsNode
	{
		get
		{
			return _Rect =>
			{
				CreateButtons(this, _Rect, new[]
				{
					new UIContentButton
					{
						Text = Language.Get("TOURNAMENTS_SITNGO_PLAY"),
						Type = UIContentButton.ButtonType.PositiveRadial,
						Delegate = Play,
						DontCloseOnPress = true,
						HotKey = KeyCode.Return
					}
				});
				return _Rect;
			};
		}
	}

	private Rect CreateInnerFrameContent(Rect _Rect)
	{
		// The frame's height is the logo (120), the wheel row (50), the toggle row (44) and 20 of
		// margin, 234 in all. The logo sits at y 10, so the wheel starts at 130 and the toggle at
		// 184.
		_Rect.height = LOGO_SIZE + 50f + 44f + 20f;
		UINode parent = UINode.Create(this, "inner_frame", _Rect);
		UIUtils.CreateInnerFrame(parent, parent.RectInLCS, null);

		UIStyle logo = Party != null ? TournamentManager.Instance.GetPartyLogo(Party.Type) : UIStyle.none;
		UIImage.Create(parent, "logo", new Rect(parent.RectInLCS.center.x - LOGO_SIZE / 2f, 10f, LOGO_SIZE, LOGO_SIZE), logo);

		float y = LOGO_SIZE + 10f;
		UIBuyInWheelParty.Create(parent, "party_wheel", new Rect(parent.RectInLCS.center.x - WHEEL_WIDTH / 2f, y, WHEEL_WIDTH, 50f), AppConfig.IS_HD, OnUpdateCategory);

		y += 54f;
		m_AutoRebuy = UIToggle.Create(parent, "auto_rebuy", new Rect(parent.RectInLCS.center.x - UIToggle.DEFAULT_TOGGLE_WIDTH / 2f, y, UIToggle.DEFAULT_TOGGLE_WIDTH, UIToggle.DEFAULT_TOGGLE_HEIGHT),
			false, Language.Get("AUTO_REBUY"), UIRender.GetStyle("toggle_button"), null);
		return _Rect;
	}

	/// <summary>
	/// The centred stake becomes the party categories' current one, so the wheel opens on it next
	/// time.
	/// </summary>
	private void OnUpdateCategory(string _CategoryID)
	{
		// Repeated reports of the same ID do nothing. While no party categories exist,
		// m_CategoryID keeps its last value, which is empty at start.
		if (_CategoryID == m_CategoryID)
			return;

		Categories categories = TournamentManager.Instance.GetPartyCategories();
		if (categories == null)
			return;

		categories.Current = categories.GetCategoryByID(_CategoryID);
		m_CategoryID = _CategoryID;
	}

	private void Play()
	{
		Categories categories = TournamentManager.Instance.GetPartyCategories();
		PokerCategory category = categories != null ? categories.GetCategoryByID(m_CategoryID) as PokerCategory : null;
		// Without a matching category Play returns, and the dialog stays open because the button
		// is set not to close when pressed.
		if (category == null)
			return;

		TableManager.Instance.PlayParty(GameID.POKER, category, m_AutoRebuy.IsNotNULL() && m_AutoRebuy.Toggled, m_Close);
	}
}
