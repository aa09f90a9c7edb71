/*
 * Runs a tile-pick bonus screen. It lays out a background and five staggered rows of tiles, and
 * adds three scroll panels: reveals left, payout on the right, rules between them. CreateContent
 * starts a coroutine that builds the panels and opens them in a timed sequence. Only after that
 * sequence ends does it call the base CreateContent, so the base completion callback comes last.
 * The Payout and Reveals properties keep the numbers and push them to labels that the panel
 * delegates create. Tapping a tile selects its index and then calls DoFinish. Each claimed reward
 * adds to the payout and replaces the reveals count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISlotsBonusCleopatraTiles : UISlotsBonusSelect
{
	/// <summary>
	/// Same height for all three top panels, so they line up in one strip.
	/// </summary>
	private const float INFO_PANEL_HEIGHT = 85.0f;

	private long m_Payout = 0;
	/// <summary>
	/// The setter stores the total and, once the amount label exists, forwards it through
	/// SetAmount. Before the panel delegate has created that label, only the field changes.
	/// </summary>
	private long Payout
	{
		get { return this.m_Payout; }
		set
		{
			this.m_Payout = value;
			if (this.m_PayoutLabel.IsNotNULL())
			{
				this.m_PayoutLabel.SetAmount(this.m_Payout, true, 0.2f, null);
			}
		}
	}
	private int m_Reveals = 0;
	/// <summary>
	/// The reveals label is built with Reveals.ToString(), so a value set before the label exists
	/// still shows when it appears.
	/// </summary>
	private int Reveals
	{
		get { return this.m_Reveals; }
		set
		{
			this.m_Reveals = value;
			if (this.m_RevealsLabel.IsNotNULL())
			{
				this.m_RevealsLabel.Text = this.m_Reveals.ToString();
			}
		}
	}
	
	/// <summary>
	/// Parent of every tile row. CreateItems insets it from the screen rect and sets its touch
	/// offset.
	/// </summary>
	private UINode m_ItemsNode;

	private UIText m_RevealsLabel;
	private UISlotsAmount m_PayoutLabel;

	/// <summary>
	/// Wait, in seconds, that this bonus reports to the base class after finishing.
	/// </summary>
	protected override float FinishDelay { get { return 5.0f; } }

	/// <summary>
	/// The base CreateContent is wrapped in the coroutine callback, so the caller's
	/// _OnContentCreated runs only after every panel has opened.
	/// </summary>
	public override void CreateContent(UINode _Group, System.Action _OnContentCreated = null)
	{
		this.StartCoroutine(this.CreateContentCoroutine(() =>
		{
			base.CreateContent(_Group, _OnContentCreated);
		}));
	}

	IEnumerator CreateContentCoroutine(System.Action _OnContentCreated)
	{
		// Without bonus args, both counters start at zero.
		this.Payout = this.BonusArgs != null ? this.BonusArgs.InitialPayout : 0;
		this.Reveals = this.BonusArgs != null ? this.BonusArgs.Reveals : 0;

		// On HD the panels sit below the menu bar. A 5 px margin is added in both modes.
		float verticalOffset = (AppConfig.IS_HD ? MenuBarHD.ViewHeight : 0.0f) + 5.0f;

		//Attempts:
		UISlotsBonusInfoCleopatra revealsInfo = UISlotsBonusInfoCleopatra.Create(
			_Group: this,
			_ID: "reveals",
			_Rect: new Rect(this.RectInLCS.x + 5.0f, this.RectInLCS.y + verticalOffset, 250.0f, UISlotsBonusCleopatraTiles.INFO_PANEL_HEIGHT),
			_CreateContentDelegate: (UINode _Node, Rect _Rect) =>
			{
				// The top 40% of the panel holds the attempts heading. The bottom 60% holds the
				// count and the icon.
				UIStyle attemptsStyle = UIRender.GetStyle("slots_cleopatra_bonus_rules_bottom");
				UIText.Create(
					_Group: _Node,
					_ID: "rules_label",
					_Rect: new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height * 0.4f),
					_Text: Language.Get("SLOTS_BONUS_ATTEMPTS"),
					_Style: attemptsStyle,
					_AutoFit: false);

				UIStyle revealStyle = UIRender.GetStyle("slots_cleopatra_bonus_reveal");
				float iconHeight = _Rect.height * 0.6f;
				// The icon width comes from the sprite aspect, so it keeps its proportions. With
				// an 85 px panel the icon is 51 px tall.
				float iconWidth = iconHeight * revealStyle.SpriteSize.Aspect;
				// The icon starts at the panel's horizontal middle. The count label made below
				// covers the left half, so the number sits left of the icon.
				UIImage.Create(
					_Group: _Node,
					_ID: "icon",
                    _Rect: new Rect(_Rect.width * 0.5f, _Rect.y + _Rect.height * 0.4f, iconWidth, iconHeight),
					_Style: revealStyle);

				this.m_RevealsLabel = UIText.Create(
					_Group: _Node,
					_ID: "reveals_label",
					_Rect: new Rect(0.0f, _Rect.y + _Rect.height * 0.4f, _Rect.width * 0.5f, iconHeight),
					_Text: this.Reveals.ToString(),
					_Style: revealStyle,
					_AutoFit: false);
			},
			_AnimationDuration: 0.7f);

		//YOU WIN:
		UISlotsBonusInfoCleopatra amountInfo = UISlotsBonusInfoCleopatra.Create(
			_Group: this,
			_ID: "amount",
			_Rect: new Rect(this.RectInLCS.xMax - 255.0f, this.RectInLCS.y + verticalOffset, 250.0f, UISlotsBonusCleopatraTiles.INFO_PANEL_HEIGHT),
			_CreateContentDelegate: (UINode _Node, Rect _Rect) =>
			{
				UIText.Create(
					_Group: _Node,
					_ID: "rules_label",
					_Rect: new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height * 0.4f),
					_Text: Language.Get("SLOTS_BONUS_YOU_WIN"),
					_Style: UIRender.GetStyle("slots_cleopatra_bonus_rules_bottom"),
					_AutoFit: false);

				// Kept in a field so the Payout setter can update it. It fills the bottom 60%
				// under the "you win" heading.
				this.m_PayoutLabel = UISlotsAmount.Create(
					_Group: _Node,
					_ID: "amount_label",
					_Rect: new Rect(_Rect.x, _Rect.y + _Rect.height * 0.4f, _Rect.width, _Rect.height * 0.6f),
					_Style: UIRender.GetStyle("slots_cleopatra_bonus_rules_top"),
					_Sign: true,
					_SeparateThousands: true);
			},
			_AnimationDuration: 0.75f);

		//Rules:
		UISlotsBonusInfoCleopatra rulesInfo = UISlotsBonusInfoCleopatra.Create(
			_Group: this,
			_ID: "rules",
			_Rect: new Rect(this.RectInLCS.x + 255.0f, this.RectInLCS.y + verticalOffset, this.RectInLCS.width - 2 * 255.0f, UISlotsBonusCleopatraTiles.INFO_PANEL_HEIGHT),
			_CreateContentDelegate: (UINode _Node, Rect _Rect) =>
			{
				// The rules panel fills the gap between the two 250 px side panels plus their 5 px
				// margins. For a 1136 px wide rect that is 1136 - 510 = 626 px, starting at x +
				// 255.
				UIStyle rulesStyle = UIRender.GetStyle("slots_cleopatra_bonus_rules_top");
				// The split here is the reverse of the side panels: the rules take the top 60% and
				// the hint the bottom 40%.
				UIText.Create(
					_Group: _Node,
					_ID: "rules_label",
					_Rect: new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height * 0.6f),
					_Text: Language.Get("SLOTS_BONUS_CLEOPATRA_RULES"),
					_Style: rulesStyle,
					_AutoFit: false);

				UIStyle hintStyle = UIRender.GetStyle("slots_cleopatra_bonus_rules_bottom");
				UIText.Create(
					_Group: _Node,
					_ID: "rules_label",
					_Rect: new Rect(_Rect.x, _Rect.y + _Rect.height * 0.6f, _Rect.width, _Rect.height * 0.4f),
					_Text: Language.Get("SLOTS_BONUS_CLEOPATRA_HINT"),
					_Style: hintStyle,
					_AutoFit: false);
			},
			_AnimationDuration: 0.5f);

		// Timing: the rules open first, the tiles appear 0.45 s later, and the two side panels
		// open after another 0.75 s.
		rulesInfo.Open();

		yield return new WaitForSeconds(0.45f);

		this.ShowBonusItems();

		yield return new WaitForSeconds(0.75f);

		revealsInfo.Open();
		amountInfo.Open();

		_OnContentCreated?.Invoke();
	}

	/// <summary>
	/// The background is created before the items, so it is added to the hierarchy first.
	/// </summary>
	protected override void CreateView()
	{
		this.CreateBackground();
		this.CreateItems();
	}

	/// <summary>
	/// A null reward changes nothing. The payout accumulates, but the reveals count is overwritten
	/// with the value the reward carries rather than decremented.
	/// </summary>
	protected override void OnItemClaimed(SlotsRewardInfo _RewardInfo)
	{
		if (_RewardInfo == null)
		{
			return;
		}

		this.Payout += _RewardInfo.Payout;
		this.Reveals = _RewardInfo.Reveals;
	}

	void CreateBackground()
	{
		// HD uses a separate bonus background; otherwise the main Cleopatra background is reused.
		// If loading returns null, no background node is made.
		string backgroundPath = AppConfig.IS_HD ? "Backgrounds/cleopatra_bonus_background@hd" : "Backgrounds/cleopatra_main_background";
		Sprite sprite = ResourceManager.LoadSprite(backgroundPath, "cleopatra_tiles_background");
		if (sprite != null)
		{
			// The rect is widened by the camera's screen offset, so the image covers more than the
			// content rect.
			UISpriteImage.Create(this,
				"background",
				UICamera.ScreenRectOffset.Add(this.RectInLCS),
				sprite,
				UIScaleMode.ScaleToFillCrop,
				_ReflectType: UIReflectType.None,
				_AlphaIsTransparent: true);
		}
	}

	void CreateItems()
	{
		// The constructor order is left, right, top, bottom. The touch offset uses the same
		// amounts, with left and top negated.
		RectOffset itemsRectOffset = new RectOffset(260, 50, 250, 25);
		RectOffs itemsTouchOffset = new RectOffs(-260.0f, 50.0f, -250.0f, 25.0f);
		this.m_ItemsNode = UINode.Create(this, "items", itemsRectOffset.Remove(this.RectInLCS), _Centered: false);
		this.m_ItemsNode.TouchOffset = itemsTouchOffset;
		this.m_ItemsNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		// Rows alternate three and two tiles. The two-tile rows are inset 150 px on each side so
		// their tiles fall between those of their neighbours. The top offset grows from -40 to -60
		// row by row, and the row index becomes the tile's Thickness.
		SlotsUtils.CreateBonusItemsLine(this.m_ItemsNode, 0, 5, 3, true, new RectOffset(0, 0, -40, 0), 3, (UINode _Group, Rect _Rect) =>
		{
			this.CreateBonusItem(_Group, _Rect, 0);
		});

		SlotsUtils.CreateBonusItemsLine(this.m_ItemsNode, 1, 5, 2, true, new RectOffset(150, 150, -45, 0), 2, (UINode _Group, Rect _Rect) =>
		{
			this.CreateBonusItem(_Group, _Rect, 1);
		});

		SlotsUtils.CreateBonusItemsLine(this.m_ItemsNode, 2, 5, 3, true, new RectOffset(0, 0, -50, 0), 3, (UINode _Group, Rect _Rect) =>
		{
			this.CreateBonusItem(_Group, _Rect, 2);
		});

		SlotsUtils.CreateBonusItemsLine(this.m_ItemsNode, 3, 5, 2, true, new RectOffset(150, 150, -55, 0), 2, (UINode _Group, Rect _Rect) =>
		{
			this.CreateBonusItem(_Group, _Rect, 3);
		});

		SlotsUtils.CreateBonusItemsLine(this.m_ItemsNode, 4, 5, 3, true, new RectOffset(0, 0, -60, 0), 3, (UINode _Group, Rect _Rect) =>
		{
			this.CreateBonusItem(_Group, _Rect, 4);
		});
	}

	void CreateBonusItem(UINode _Group, Rect _Rect, int _Thickness)
	{
		// The index is read before the item is added, so it equals the item's position in
		// BonusItems and the value DoSelect later receives.
		int index = this.BonusItems.Count;

		UISlotsBonusItem item = UISlotsCleopatraTilesItem.Create(
			_Group: _Group,
			_ID: "bonus_item",
			_Rect: _Rect,
			_Action: () =>
			{
				// Each tap selects that tile and immediately asks the base to finish.
				this.DoSelect(index);
				this.DoFinish();
			});

		item.Thickness = _Thickness;
		
		this.BonusItems.Add(item);
	}
}
