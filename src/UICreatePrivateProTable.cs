/*
 * Dialog content for creating a private pro poker table. The base dialog uses the overridden
 * factory properties to build a banner, an inner frame, a balance line and one create button. The
 * inner frame holds a stakes title with a help tip, a three-row table of buy-in, blinds and
 * places, and a category wheel. The wheel reports the chosen category ID to OnUpdateCategory,
 * which stores it and fills the value texts. Pressing the button looks that ID up again, checks
 * chips against the minimum buy-in, asks the table manager to create a private pro table with the
 * return callback, and then closes the dialog.
 */
using System;
using System.Linq;
using UnityEngine;

public class UICreatePrivateProTable : UIDialogNotificationContent {
	#region Internal variables

	private const float COL1_POS_X = 55f;
	private const float COL2_POS_X = 295f;
	private const float COL1_WIDTH = 175f;
	private const float COL2_WIDTH = 155f;
	private const float SEP_WIDTH = 20f;
	private const float SEP1_POS_X = 247f;

	private UIText m_BuyInValue;
	private UIText m_BlindValue;
	private UIText m_PlayersValue;

	private System.Action m_Return;

	/// <summary>
	/// Starts empty. A repeated report of the same ID returns early and leaves the texts untouched.
	/// </summary>
	private string m_CategoryID = String.Empty;
	#endregion

	#region Public interface

	public static UICreatePrivateProTable Create(UINode _Group, string _ID, Rect _Rect, Action _Close, Action _Return) {
		UICreatePrivateProTable node = UITools.CreateObject<UICreatePrivateProTable>(_Group, _ID);
		node.Create(_Rect, _Close, _Return);
		return node;
	}

	private void Create(Rect _Rect, Action _Close, Action _Return) {
		base.Create(_Rect, _Close);

		m_Return = _Return;
	}

	private void OnUpdateCategory(string _CategoryID) {
		if (_CategoryID == m_CategoryID) {
			return;
		}

		var category = (PokerCategory)DeskCategoriesGroup.PokerPro.GetCategoryByID(_CategoryID);
		m_CategoryID = _CategoryID;

		if (m_BuyInValue.IsNotNULL()) {
			m_BuyInValue.Text = category.Buyin.ToString();
		}

		if (m_BlindValue.IsNotNULL()) {
			m_BlindValue.Text = category.BetsString();
		}

		if (m_PlayersValue.IsNotNULL()) {
			m_PlayersValue.Text = category.Places.ToString();
		}
	}

	#endregion

	#region Private interface

	protected override Action<Rect> CreateBannerNode { get { return _Rect => CreateBanner(this, _Rect, GetBannerColor(), GetTitle(), GetSubtitle()); } }
	protected override Func<Rect, Rect> CreateInnerContentNode { get { return CreateInnerFrameContent; } }
	protected override Func<Rect, Rect> CreateTextsNode { get { return CreateTexts; } }
	/// <summary>
	/// The buttons factory builds the buttons and passes the given rect back unchanged.
	/// </summary>
	protected override Func<Rect, Rect> CreateButtonsNode { get { return _Rect => { CreateButtons(this, _Rect, GetButtons()); return _Rect; }; } }

	private float Col1PosX {
		get { return COL1_POS_X; }
	}

	private float Col2PosX {
		get { return COL2_POS_X; }
	}

	private float Col1Width {
		get { return COL1_WIDTH; }
	}

	private float Col2Width {
		get { return COL2_WIDTH; }
	}

	#region Texts

	private BannerColor GetBannerColor() {
		return BannerColor.Red;
	}

	private string GetTitle() {
		return Language.Get("CREATE_PRIVATE_TABLE_TITLE")
			.ToUpperInvariant();
	}

	private string GetSubtitle() {
		return String.Empty;
	}

	#endregion

	private Rect CreateInnerFrameContent(Rect _Rect) {
		// The frame's height is fixed at 322 whatever height the base dialog passes in.
		_Rect.height = 322f;
		UINode frame = UINode.Create(this, "inner_frame", _Rect);
		UIUtils.CreateInnerFrame(frame, frame.RectInLCS);

		// A half-width offset of 252.5 centres the 505-wide panels. The top panel spans y 50 to
		// 102, the bottom one y 104 to 234, the triangle y 234 to 250, and the wheel begins at y
		// 256.
		float x0 = frame.RectInLCS.center.x - 252.5f;
		float y0 = 50f;
		const float topHeight = 52f;
		const float bottomHeight = 130f;
		var topRect = new Rect(x0, y0, 505f, topHeight);
		UIImage.Create(frame, "top", topRect, UIRender.GetStyle("background_transparent_top"));

		var bottomRect = new Rect(x0, y0 + 54f, 505f, bottomHeight);
		UIImage.Create(frame, "bottom", bottomRect, UIRender.GetStyle("background_transparent_bottom"));

		var triangleRect = new Rect(frame.RectInLCS.center.x - 12f, bottomRect.yMax, 24f, 16f);
		UIImage.Create(frame, "triangle", triangleRect, UIRender.GetStyle("background_transparent_triangle"));

		CreateContentTop(frame, topRect);
		CreateContentBottom(frame, bottomRect);

		UIBuyInWheelProCategories.Create(frame, "tournament_wheel", new Rect(frame.RectInLCS.center.x - 275f, 256f, 550f, 50f), OnUpdateCategory, AppConfig.IS_HD);
		
		return _Rect;
	}

	private void CreateContentTop(UINode _Parent, Rect _Rect) {
		UINode top = UINode.Create(_Parent, "top", _Rect);
		{
			UIText.Create(top,
				"title",
				new Rect(top.RectInLCS.center.x - 225f, top.RectInLCS.center.y - SEP_WIDTH, 450f, 40f),
				Language.Get("CREATE_PRIVATE_PRO_TABLE_SELECT_STAKES")
					.ToUpperInvariant(),
				UIRender.GetStyle("sitngo_buyin_title"));

			// The info icon is 44x44, inset 4 from the top-right corner, so its x is xMax - 48.
			var privateInfoRect = new Rect(top.RectInLCS.xMax - 44 - 4,
				top.RectInLCS.yMin + 4,
				44f,
				44f);
			var infoImage = UIImage.Create(top, "help_button_image", privateInfoRect, UIRender.GetStyle("help_icon2"));

			UINode buttonHelp = null;
			// The 80x80 help button covers the top-right corner over the icon, which gives a
			// larger tap area than the icon itself.
			buttonHelp = UIButton.Create(top,
				"help_button",
				new Rect(top.RectInLCS.xMax - 80,
					top.RectInLCS.yMin,
					80f,
					80f),
				null,
				null,
				() => {
					const float width = 500;
					const float height = 130;
					// The tip is 500 wide, centred on the dialog and placed 5 below the icon.
					float x = RectInWCS.center.x - width / 2;
					float y = infoImage.RectInWCS.yMax + 5;
					// The tip moves right only when the icon's left edge lies more than 460 past
					// the tip's left edge. With x 150 and the icon at 650, x becomes 190.
					x += Mathf.Max(0, infoImage.RectInWCS.xMin - x - width + 40);

					UITip.Instantiate(new Rect(x, y, width, height),
						Language.Get("CREATE_PRIVATE_TABLE_TITLE")
							.ToUpperInvariant(),
						UIRender.GetStyle("tournaments_window_text_header"),
						Language.Get("CREATE_PRIVATE_TABLE_HELP"),
						UIRender.GetStyle("tournaments_window_text_body"),
						UITip.ArrowAlignment.Top, buttonHelp);
				});
		}
	}

	private void CreateContentBottom(UINode _Parent, Rect _Rect) {
		UINode bottom = UINode.Create(_Parent, "bottom", _Rect);
		bottom.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		// Labels
		var columnLabelStyle = UIRender.GetStyle("create_private_pro_table_label");
		// The labels share column 1 (x 55, width 175). Rows sit at y 7, 46 and 85, each 38 tall
		// with a 1-unit gap.
		UIText.Create(bottom,
			"column_place_1",
			new Rect(Col1PosX, 7f, Col1Width, 38f),
			Language.Get("CREATE_PRIVATE_PRO_TABLE_BUYINS").ToUpperInvariant(),
			columnLabelStyle
		);

		UIText.Create(bottom,
			"column_place_2",
			new Rect(Col1PosX, 46f, Col1Width, 38f),
			Language.Get("CREATE_PRIVATE_PRO_TABLE_STAKES").ToUpperInvariant(),
			columnLabelStyle
		);

		UIText.Create(bottom,
			"column_place_3",
			new Rect(Col1PosX, 85f, Col1Width, 38f),
			Language.Get("CREATE_PRIVATE_PRO_TABLE_PLACES").ToUpperInvariant(),
			columnLabelStyle
		);

		var columnValueStyle = UIRender.GetStyle("create_private_pro_table_value");
		m_BuyInValue = UIText.Create(bottom,
			"column_values_1",
			new Rect(Col2PosX, 7f, Col2Width, 38f),
			string.Empty,
			columnValueStyle
		);

		m_BlindValue = UIText.Create(bottom,
			"column_values_2",
			new Rect(Col2PosX, 46f, Col2Width, 38f),
			string.Empty,
			columnValueStyle
		);

		// The places value uses the disabled value style, unlike the buy-in and blind values.
		m_PlayersValue = UIText.Create(bottom,
			"column_values_3",
			new Rect(Col2PosX, 85f, Col2Width, 38f),
			string.Empty,
			UIRender.GetStyle("create_private_pro_table_value_disabled")
		);
	}

	#region Buttons

	#region Texts

	private Rect CreateTexts(Rect _Rect) {
		_Rect.height = 45f;
		// Trims 15 from each side, so a 500-wide rect becomes 470 wide and starts 15 further
		// right.
		_Rect = new RectOffset(15, 15, 0, 0).Remove(_Rect);

		UIText.Create(this, "balance", _Rect, GetBalanceText(), UIRender.GetStyle("dialog_create_private_table_balance"));

		return _Rect;
	}

	private string GetBalanceText() {
		// Without account info the balance shows as zero instead of failing.
		double balance = Account.instance.Info != null ? Account.instance.Info.RealAmount : 0;
		string amount = balance.ToDisplayCurrencyString(false, false, true, true, false);
		return Language.Format("DIALOG_CHIPS_BALANCE", amount)
			.ToUpperInvariant();
	}

	#endregion

	private UIContentButton[] GetButtons() {
		return new[] {
			new UIContentButton {
				Text = Language.Get("CREATE_PRIVATE_TABLE_BUTTON"),
				Type = UIContentButton.ButtonType.PositiveRadial,
				Delegate = () => {
					// With no stored category, as happens before the wheel reports one, the lookup
					// gives null and the press does nothing.
					var category = DeskCategoriesGroup.PokerPro.GetCategoryByID(m_CategoryID) as PokerCategory;
					if (category == null) {
						return;
					}

					// The close callback is passed along to the chip check, and the table is
					// created only when the check passes.
					if (GameManager.instance.IsEnoughChips(category.Buyin.MinBuyin, m_Close)) {
						var info = new PokerTableInfo {
							ID = ulong.MaxValue,
							Private = true,
							GameID = GameID.POKER,
							Places = category.Places,
							Buyin = category.Buyin,
							MinBet = category.SmallBlind,
							MaxBet = category.BigBlind,
							IsPro = true
						};
						TableManager.Instance.Create(info, m_Return);
						if (m_Close != null) {
							m_Close();
						}
					}
				},
				DontCloseOnPress = true,
				HotKey = KeyCode.Return
			}
		};
	}

	#endregion

	#endregion
}
