/*
 * Builds the body of the boost tournament dialog: a red banner with a help tip, a framed panel
 * with the chosen category's jackpot and its best players, a category wheel, a balance line and a
 * Play button. Create reads the boost schedule before handing over to the base dialog. The wheel
 * reports the centred category to OnUpdateCategory, which makes it the manager's current category,
 * refreshes the jackpot text and redraws the players. The best players arrive later from a
 * GetBoostTop request, so whichever of the response and the wheel report comes last draws the
 * visible list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Network;
using Network.Packets;

[UIGenerator("ui/boost_tournament")]
public class UIBoostTournament : UIDialogNotificationContent
{
	/// <summary>
	/// Jackpot label, filled in by OnUpdateCategory and left empty until a category is reported.
	/// </summary>
	private UIText m_JackpotText;

	/// <summary>
	/// Best players keyed by category ID from the GetBoostTop response; null until that response
	/// arrives, which is how both update paths tell whether there is anything to draw.
	/// </summary>
	private Dictionary<string, PlayerInfo[]> m_BestPlayers;
	/// <summary>
	/// Full rect of the bottom panel, kept so the players node can be re-centred after shrinking or
	/// restored for the empty message.
	/// </summary>
	private Rect m_PlayersRect;
	private UINode m_PlayersNode;

	/// <summary>
	/// ID of the category last applied; it starts empty, so any non-empty first ID passes the
	/// equality check in OnUpdateCategory.
	/// </summary>
	private string m_CategoryID = string.Empty;

////////////////////////////////////////////////////////////////////
	// UIDialogNotificationContent
	protected override Action<Rect> CreateBannerNode
	{
		get
		{
			return (_Rect) =>
			{
				this.CreateBanner(this, _Rect, UIDialogNotificationContent.BannerColor.Red, 
					Language.Get("TOURNAMENTS_BOOST_TITLE_SHORT"), 
					string.Empty);

				// Centre of the help icon: 58.5 in from the banner's right edge and 36 below its
				// top.
				Vector2 size = new Vector2(_Rect.xMax - 18.5f - 40f, _Rect.yMin + 36f);

				UINode image = UIImage.Create(this, "tournament_help_button_image", new Rect(size.x - 18.5f, size.y - 18.5f, 37f, 37f), UIRender.GetStyle("help_icon2"));
				// Declared before assignment so the click lambda can pass the button itself as the
				// tip's anchor; C# rejects reading a local inside its own initializer.
				UINode button = null;
				// The 80x80 button shares the icon's centre, so its hit area is larger than the
				// 37x37 image.
				button = UIButton.Create(this, "tournament_help_button", new Rect(size.x - 40f, size.y - 40f, 80f, 80f), null, null, new Action(() =>
				{
					// The tip spans the dialog width plus 25 on each side and opens 5 below the
					// icon, with its arrow pointing up at the button.
					float x = RectInWCS.x - 25f;
					float y = image.RectInWCS.yMax + 5f;
					float width = RectInWCS.width + 50f;

					UITip.Instantiate(new Rect(x, y, width, 120f), 
						Language.Get("TOURNAMENTS_BOOST_TITLE"), 
						UIRender.GetStyle("tournaments_window_text_header"), 
						Language.Get("TOURNAMENTS_BOOST_DESCRIPTION"), 
						UIRender.GetStyle("tournaments_window_text_body"),
						UITip.ArrowAlignment.Top, button, false, false);
				}));
			};
		}
	}

	protected override Func<Rect, Rect> CreateInnerContentNode
	{
		get
		{
			return this.CreateInnerFrameContent;
		}
	}

	protected override Func<Rect, Rect> CreateTextsNode
	{
		get
		{
			return this.CreateTexts;
		}
	}

	protected override Func<Rect, Rect> CreateButtonsNode
	{
		get
		{
			return (_Rect) => 
			{
				// Buttons are laid into the given rect, which is returned unchanged.
				CreateButtons(this, _Rect, GetButtons());
				return _Rect;
			};
		}
	}
	
	// UIDialog
	public override void Create(Rect _Rect, Action _Close)
	{
		TournamentManager.Instance.BoostSchedule.Read();
		
		base.Create(_Rect, _Close);
	}

	private void OnUpdateCategory(string _CategoryID)
	{
		// The wheel reports on every move update, so a repeat of the current ID is ignored instead
		// of redrawing.
		if (_CategoryID == m_CategoryID)
			return;

		var categories = TournamentManager.Instance.GetBoostCategories();
		// The cast expects the boost categories to be PokerBoostCategory items; their MaxPot feeds
		// the jackpot text.
		var category = (PokerBoostCategory)categories.GetCategoryByID(_CategoryID);
		categories.Current = category;
		m_CategoryID = _CategoryID;
		// The label may not exist yet, and the players are redrawn only once the response has
		// filled m_BestPlayers.
		if (m_JackpotText.IsNotNULL())
			m_JackpotText.Text = GetMaxPot(category.MaxPot);

		if (m_BestPlayers != null)
			UpdateBestPlayers(m_CategoryID);
	}

	private string GetMaxPot(long _MaxPot)
	{
		return Utility.ToDisplayCurrencyString(_MaxPot, false, false, true);
	}

	private Rect CreateInnerFrameContent(Rect _Rect)
	{
		const float PADDING_TOP = 0f;
		const float PADDING_BOTTOM = 50f;
		const float WHEEL_HEIGHT = 100f;
		const float CONTENT_HEIGHT = 98f;
		const float PARTS_SPASE = 2f;

		// Height = 100 + 50 - 0 + 76 + 34 + 98 = 358, covering the bottom padding, the three
		// panels and the wheel band.
		_Rect.height = WHEEL_HEIGHT + PADDING_BOTTOM - PADDING_TOP + 76f + 34f + CONTENT_HEIGHT;

		UINode parent = UINode.Create(this, "inner_frame", _Rect);
		UIUtils.CreateInnerFrame(parent, parent.RectInLCS);

		// Left edge of the 505-wide panels, centred in the frame (252.5 is half of 505).
		float x = parent.RectInLCS.center.x - 252.5f;

		const float WIDTH = 505f;

		// Panels stack from y = 50 with 2 between them: top 50 to 126, middle 128 to 162, bottom
		// 164 to 262.
		float y = PADDING_BOTTOM;
		const float HEIGHT_TOP = 76f;
		var rect_top = new Rect(x, y, WIDTH, HEIGHT_TOP);
		UIImage.Create(parent, "top", rect_top, UIRender.GetStyle("background_transparent_top"));

		y += HEIGHT_TOP + PARTS_SPASE;
		const float HEIGHT_MIDDLE = 34f;
		var rect_middle = new Rect(x, y, WIDTH, HEIGHT_MIDDLE);
		UIImage.Create(parent, "middle", rect_middle, UIRender.GetStyle("background_transparent_middle"));

		y += HEIGHT_MIDDLE + PARTS_SPASE;
		const float HEIGHT_BOTTOM = CONTENT_HEIGHT;
		var rect_bottom = new Rect(x, y, WIDTH, HEIGHT_BOTTOM);
		UIImage.Create(parent, "bottom", rect_bottom, UIRender.GetStyle("background_transparent_bottom"));

		const float SIZE_TRIANGLE = 24f;
		// A 24x16 pointer hangs centred under the bottom panel, starting at y = 262.
		var rect_triangle = new Rect(parent.RectInLCS.center.x - SIZE_TRIANGLE / 2f, y + HEIGHT_BOTTOM, SIZE_TRIANGLE, 16f);
		UIImage.Create(parent, "triangle", rect_triangle, UIRender.GetStyle("background_transparent_triangle"));

		// Each filler receives its panel's rect in the frame's local space.
		CreateContentTop(parent, rect_top);
		CreateContentMiddle(parent, rect_middle);
		CreateContentBottom(parent, rect_bottom);

		y = y + HEIGHT_BOTTOM;

		y -= PADDING_TOP;

		var offset = 22f;
		// The wheel starts 22 below the bottom panel, at 262 + 22 = 284, and is 550 wide and 50
		// high, centred; its moves drive OnUpdateCategory.
		y += offset;

		const float WHEEL_WIDTH = 550f;
		var wheel = UIBuyInWheelBoost.Create(parent, "tournament_wheel", new Rect(parent.RectInLCS.center.x - WHEEL_WIDTH / 2f, y, WHEEL_WIDTH, 50f), OnUpdateCategory);

		return _Rect;
	}

	private void CreateContentTop(UINode _Parent, Rect _Rect)
	{
		// The title takes the top 32 of the panel and the amount fills the remaining 44 (76 - 32).
		const float TITLE_HEIGHT = 32f;
		float title_y = _Rect.yMin;
		UIText.Create(_Parent, "title", new Rect(_Rect.xMin, title_y, _Rect.width, TITLE_HEIGHT), 
			Language.Get("TOURNAMENTS_BOOST_JACKPOT"), 
			UIRender.GetStyle("boost_award_title"));

		float text_y = title_y + TITLE_HEIGHT;
		m_JackpotText = UIText.Create(_Parent, "max_award", new Rect(_Rect.xMin, text_y, _Rect.width, _Rect.height - TITLE_HEIGHT), 
			string.Empty, 
			UIRender.GetStyle("boost_award"));
	}

	private void CreateContentMiddle(UINode _Parent, Rect _Rect)
	{
		UIText.Create(_Parent, "column_chips", _Rect, Language.Get("TOURNAMENTS_BOOST_BEST_POTS"), UIRender.GetStyle("sitngo_buyin_column_title_center"));
	}

	private void CreateContentBottom(UINode _Parent, Rect _Rect)
	{
		// Rect stored so UpdateBestPlayers and CreateEmpty can size the node against the full
		// panel.
		m_PlayersRect = _Rect;
		m_PlayersNode = UINode.Create(_Parent, "bottom", _Rect);

		m_PlayersNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		// Only the per-category dictionary of the reply is used; the first array is ignored. The
		// list is drawn for whatever m_CategoryID holds when the reply arrives.
		GameClient.instance.Send(new GetBoostTop((PlayerInfo[] _BestPlayers, Dictionary<string, PlayerInfo[]> _Categories) => 
		{
			m_BestPlayers = _Categories;
			if (m_BestPlayers != null)
				UpdateBestPlayers(m_CategoryID);
		}, null));
	}

	private Rect CreateTexts(Rect _Rect)
	{
		const float HEIGHT = 45f;
		_Rect.height = HEIGHT;
		// Fixed height of 45, with 15 trimmed from the left and right.
		_Rect = new RectOffset(15, 15, 0, 0).Remove(_Rect);

		List<string> strings = new List<string>()
		{
			Language.Format("DIALOG_CHIPS_BALANCE", Utility.ToDisplayCurrencyString(Account.instance.Info.RealAmount, false, false, true)).ToUpperInvariant()
		};

		UITournamentRewardString.Create(this, "tournament_reward_string", _Rect, strings.ToArray(), UIRender.GetStyle("sitngo_buyin_comment"));
		return _Rect;
	}

	private void UpdateBestPlayers(string _CategoryId)
	{
		// Nothing can be drawn until both the node and the response exist.
		if (!m_PlayersNode.IsNotNULL() || m_BestPlayers == null)
			return;

		// Old entries are cleared first so switching categories does not stack avatars.
		m_PlayersNode.RemoveAllNodes();

		PlayerInfo[] bestPlayers;
		if (!m_BestPlayers.TryGetValue(_CategoryId, out bestPlayers))
		{
			CreateEmpty();
			return;
		}

		if (bestPlayers == null || bestPlayers.Length == 0)
		{
			CreateEmpty();
			return;
		}

		const float PLAYER_WIDTH = 126f;
		// At most three players, each in a 126-wide slot laid left to right.
		int maxCount = Mathf.Min(bestPlayers.Length, 3);
		var rect = new Rect(0f, 0f, PLAYER_WIDTH, m_PlayersRect.height);

		for (int i = 0; i < maxCount; i++)
		{
			CreatePlayer(m_PlayersNode, rect, bestPlayers[i]);
			rect.x += rect.width;
		}

		// The node shrinks to the used width and is centred on the panel: two players give a width
		// of 252, placed 126 left of the panel's centre.
		float width = PLAYER_WIDTH * maxCount;

		// Override real size
		m_PlayersNode.Rect = new Rect(m_PlayersRect.center.x - width / 2f, m_PlayersRect.yMin, width, m_PlayersRect.height);
	}

	private void CreateEmpty()
	{
		// Restores the full panel rect, which an earlier list may have narrowed, so the message
		// spans the whole panel.
		m_PlayersNode.Rect = m_PlayersRect;
		UIText.Create(
			m_PlayersNode,
			"column_chips",
			m_PlayersNode.RectInLCS,
			Language.Get("TOURNAMENTS_BOOST_BEST_POTS_EMPTY"),
			UIRender.GetStyle("sitngo_buyin_column_title_center"));
	}

	private void CreatePlayer(UINode _Group, Rect _AreaRect, PlayerInfo _Player)
	{
		const float AVATAR_SIZE = 58f;
		const float AVATAR_OFFSET = 4f;

		// A 58x58 avatar centred horizontally, 4 below the slot top; the amount starts 62 down,
		// beneath it.
		var avatarRect = new Rect(_AreaRect.center.x - AVATAR_SIZE / 2f, _AreaRect.yMin + AVATAR_OFFSET, AVATAR_SIZE, AVATAR_SIZE);
		UIPlayerAvatar2 avatar = UIPlayerAvatar2.Create(_Group, "avatar", avatarRect, Color.white, _Player);

		const float MONEY_OFFSET = 62f;

		// The avatar is created even for a null entry; only the amount is skipped.
		if (_Player != null)
		{
			UIText.Create(_Group, "money", new Rect(_AreaRect.xMin, _AreaRect.yMin + MONEY_OFFSET, _AreaRect.width, _AreaRect.height - MONEY_OFFSET), 
				Utility.ToDisplayCurrencyString(_Player.Amount, true, false, false), 
				UIRender.GetStyle("boost_top_player_amount"));
		}
	}
	
	private UIContentButton[] GetButtons()
	{
		return new UIContentButton[] { new UIContentButton()
		{
			Text                = Language.Get("TOURNAMENTS_SITNGO_PLAY"),
			Type                = UIContentButton.ButtonType.PositiveRadial,
			Delegate            = () => 
			{
				// The category is looked up from m_CategoryID at press time, so play uses whatever
				// the wheel last reported; m_Close goes to PlayBoost instead of the press closing
				// the dialog, since DontCloseOnPress is set.
				var category = TournamentManager.Instance.GetBoostCategories().GetCategoryByID(m_CategoryID) as ITournamentCategory;
				TableManager.Instance.PlayBoost(GameID.POKER, category, m_Close);
			},
			DontCloseOnPress    = true,
			HotKey              = KeyCode.Return

		} };
	}
}
