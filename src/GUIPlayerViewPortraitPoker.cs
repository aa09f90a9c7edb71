/*
 * Builds and drives the poker-specific parts of a seat portrait on top of the base portrait view:
 * the stake label and chip stack, a dim overlay, a VIP badge, a state label that replaces the
 * name, and a fixed row of hidden card slots. Subclasses supply the card count, settings, card
 * rects, pocket cards and the deal coroutine. DealPlayerCards keeps the running deal coroutine in
 * m_DealPlayerCardsRoutine, which HighlightPlayerCardsCoroutine waits on and DeletePlayerCards
 * stops. Stake changes are written to the PlayerPoker model, and UpdateView redraws the label only
 * when the model value differs from the cached one. StartRebase relayouts the seat at once, and
 * UpdateView then slides it into place over 0.3 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public abstract class GUIPlayerViewPortraitPoker : GUIPlayerViewPortrait
{
	protected const float ANIM_TIME = 0.3f;
	private UINode m_StakeNode;
	private UILabel m_StakeLabel;
	private UINode m_StakeChipsNode;
	private UIChipStack m_ChipStack;
	protected UINode m_VipBadge;
	private UIText m_StateLabel;
	private UIImage m_Dim;
	protected bool m_PlayerCardsShown;
	protected UINode m_PlayerCardsRoot;
	private UILabel m_MoneyChangedLabel;
	/// <summary>
	/// Seat-move state set by StartRebase. m_IsMoving stays true until UpdateView finishes the
	/// slide, using Table.TimeProvider time and the rect captured before the move.
	/// </summary>
	private bool m_IsMoving;
	private UIPokerPlace m_NewPlace;
	private float m_StartMovingTime;
	private Rect m_StartMovingRect;
	/// <summary>
	/// Last stake drawn into m_StakeLabel. CreateStakeNode sets it to double.MaxValue so the next
	/// UpdateView always redraws.
	/// </summary>
	private double m_PlayerPreviousStake;
	/// <summary>
	/// Set by DealPlayerCards and cleared by DeletePlayerCards. HighlightPlayerCardsCoroutine polls
	/// it for null before touching the cards.
	/// </summary>
	protected IEnumerator m_DealPlayerCardsRoutine;
	/// <summary>
	/// Filled once in CreateContentNode with CardsNumber hidden slots, so an index here is a card
	/// position.
	/// </summary>
	protected List<UIPokerCard> m_PlayerCards = new List<UIPokerCard>();
	protected abstract int CardsNumber
	{
		get;
	}
	protected abstract PokerSettings Settings
	{
		get;
	}
	protected Rect VipBadgeRect
	{
		get
		{
			// Zero-sized anchor at the vertical centre of the view: at its right edge for LEFT
			// orientation, otherwise at x 0.
			return (base.Orientation != PlayerViewOrientation.LEFT) ? new Rect(0f, base.ViewRect.center.y, 0f, 0f) : new Rect(base.ViewRect.xMax, base.ViewRect.center.y, 0f, 0f);
		}
	}
	public bool PlayingAnimation
	{
		get;
		protected set;
	}
	protected override bool HasConfirmView
	{
		get
		{
			return false;
		}
	}
	protected override float GiftViewOffs
	{
		get
		{
			return base.ViewRect.center.y;
		}
	}
	protected Vector2 DealerPosition
	{
		get
		{
			return Table.Board.RectInWCS.center;
		}
	}
	public UIPokerPlace Place
	{
		get;
		private set;
	}
	public List<UIPokerCard> PlayerCards
	{
		get
		{
			return this.m_PlayerCards;
		}
	}
	public static float PokerPlaceWidth
	{
		get
		{
			return 120f;
		}
	}
	public static float PokerPlaceHeight
	{
		get
		{
			return 168f;
		}
	}
	public new PokerBase Table
	{
		get
		{
			return base.Table as PokerBase;
		}
	}
	protected override Rect StickerRect
	{
		get
		{
			// Maps VIP scale to an offset weight: scale 1 gives 0, so no shift; scale 1.15 gives
			// 0.5; scale 1.3 gives 1, the full StickerOffset.
			float offsetFactor = (StickersManager.GetScaleForVipLevel(base.Player.Info.VipLevel) - 1f) / 0.3f;
			return new Rect(base.AvatarRect.position + Place.PositionConfig.StickerOffset * offsetFactor, base.AvatarRect.size);
		}
	}
	public void ShowDim()
	{
		if (m_Dim.IsNotNULL())
		{
			m_Dim.gameObject.SetActive(true);
		}
	}
	public void HideDim()
	{
		if (m_Dim.IsNotNULL())
		{
			m_Dim.gameObject.SetActive(false);
		}
	}
	public void FoldCards()
	{
		foreach (UIPokerCard card in m_PlayerCards)
		{
			if (card.IsNotNULL())
			{
				card.EnableFolding();
			}
		}
	}
	public void UnfoldCards()
	{
		foreach (UIPokerCard card in m_PlayerCards)
		{
			if (card.IsNotNULL())
			{
				card.DisableFolding();
			}
		}
	}
	/// <summary>
	/// Values of zero or less return without touching the model or the chips. Otherwise it stores
	/// the stake, rebuilds the chips and animates them in.
	/// </summary>
	public void SetStake(double _Value, bool _Instant = false)
	{
		if (_Value <= 0.0)
		{
			return;
		}
		// The cast drops the fraction, so 12.9 picks chip styles for 12 while the model keeps
		// 12.9.
		List<string> chipStyleFromValue = UIUtils.GetChipStyleFromValue((long)_Value);
		((PlayerPoker)base.Player).Stake = _Value;
		if (m_ChipStack.IsNULL())
		{
			// The chip stack is created on the first positive stake and reused afterwards with its
			// chips replaced.
			m_ChipStack = UIChipStack.Create(m_StakeChipsNode, m_StakeChipsNode.RectInLCS, 10);
			m_ChipStack.CreateChips(chipStyleFromValue);
		}
		else
		{
			m_ChipStack.DeleteChips();
			m_ChipStack.CreateChips(chipStyleFromValue);
		}
		// Converts the seat's world-space centre into the chip transform's space so the chips can
		// fly out from the player.
		Vector3 seatCentre = m_ChipStack.ChipTransform.InverseTransformPoint(m_PlayerView.RectInWCS.center);
		Vector3 localPosition = m_ChipStack.ChipTransform.localPosition;
		if (_Instant)
		{
			// Start and end are the same point, so the chips appear without travelling.
			m_ChipStack.MoveChips(localPosition, localPosition, 1f, 1f, false, false);
		}
		else
		{
			m_ChipStack.MoveChips(seatCentre, localPosition, 0f, 1f, true, false);
		}
	}
	public void DeletePlayerStake()
	{
		if (m_ChipStack.IsNotNULL())
		{
			m_ChipStack.DeleteChips();
		}
		((PlayerPoker)base.Player).Stake = 0.0;
	}
	/// <summary>
	/// Zeroing the model stake makes the next UpdateView hide the stake label while the chips
	/// animate toward the pot.
	/// </summary>
	public void FinishBetRound(Rect _TablePotRect)
	{
		((PlayerPoker)base.Player).Stake = 0.0;
		if (m_ChipStack.IsNotNULL() && m_ChipStack.ChipTransform != null)
		{
			Vector3 localPosition = m_ChipStack.ChipTransform.localPosition;
			// Target is the pot rect's position shifted back by half its size: a rect at (100, 50)
			// sized 40×20 gives (80, 40).
			Vector3 to = m_ChipStack.ChipTransform.InverseTransformPoint(new Vector2(_TablePotRect.x - _TablePotRect.width / 2f, _TablePotRect.y - _TablePotRect.height / 2f));
			m_ChipStack.MoveChips(localPosition, to, 1f, 0.3f, true, true);
		}
	}
	public override void ShowMoneyChanged(double _Diff)
	{
		string text = Utility.ToDisplayCurrencyString(_Diff, true, true, false, true, false);
		UIStyle style = UIRender.GetStyle("player_money_changed");
		if (m_MoneyChangedLabel.IsNotNULL())
		{
			// The tween callbacks read m_MoneyChangedLabel, so the old tweens are stopped first.
			// Otherwise the old completion callback would remove the new label.
			iTween.StopByName(base.gameObject, "money_changed");
			m_MoneyChangedLabel.Remove(-1f);
		}
		m_MoneyChangedLabel = UILabel.Create(m_PlayerView, "money_diff", default(Rect), string.Empty, style, false, null);
		float labelWidth = style.CalcScreenWidth(text);
		float labelHeight = 28f;
		// Centres the label on its origin: a width of 80 gives x −40, and height 28 gives y −14.
		m_MoneyChangedLabel.RectInLCS = new Rect(-labelWidth * 0.5f, -labelHeight * 0.5f, labelWidth, labelHeight);
		m_MoneyChangedLabel.Text = text;
		m_MoneyChangedLabel.Offset = new Vector2(base.ViewRect.width * 0.75f, base.ViewRect.yMax - 20f);
		// Moves the label from its y to the view's bottom edge over 2.4 s, then
		// ShowMoneyChangedCallback removes it. The second tween fades alpha from 1 to 0.4 over 2.1
		// s.
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"easetype",
			iTween.EaseType.easeInQuad,
			"name",
			"money_changed",
			"time",
			2.4f,
			"onupdate",
			"UpdateMoneyPosition",
			"from",
			m_MoneyChangedLabel.Rect.y,
			"to",
			base.ViewRect.yMin,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"ShowMoneyChangedCallback"
		}));
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"easetype",
			iTween.EaseType.easeInQuint,
			"name",
			"money_changed",
			"from",
			1,
			"to",
			0.4f,
			"time",
			2.1000001f,
			"onupdate",
			"SetMoneyChangedLabelAlpha"
		}));
	}
	public void ShineCard(int _Index, float _Duration)
	{
		// An out-of-range index or a missing card is ignored.
		if (_Index < 0 || _Index >= m_PlayerCards.Count || m_PlayerCards[_Index].IsNULL())
		{
			return;
		}
		m_PlayerCards[_Index].Shine(_Duration);
	}
	public void HighlightPlayerCards(List<CardInfo> _HighlightCards, List<CardInfo> _CombinationCards, bool _DoDim)
	{
		// Runs as a coroutine so it can wait for an unfinished deal.
		base.StartCoroutine(this.HighlightPlayerCardsCoroutine(_HighlightCards, _CombinationCards, _DoDim));
	}
	public void ResetPlayerCardsHighlight()
	{
		// Unlike FoldCards, this does no null check per card.
		foreach (UIPokerCard card in m_PlayerCards)
		{
			card.DisableHighlight();
			card.DisableDim();
		}
	}
	/// <summary>
	/// With _Created true the seat jumps at once. Otherwise AssignToNewPlace snaps Rect to the
	/// target, and UpdateView overwrites it with positions interpolated from m_StartMovingRect.
	/// </summary>
	public void StartRebase(UIPokerPlace _NewPlace, bool _Created)
	{
		this.m_NewPlace = _NewPlace;
		this.m_StartMovingTime = Table.TimeProvider.Time;
		// Captured before AssignToNewPlace moves Rect, so the slide starts from the old seat.
		this.m_StartMovingRect = base.Rect;
		this.m_IsMoving = !_Created;
		this.AssignToNewPlace(this.m_NewPlace);
	}
	public void ShowHints()
	{
		base.StartCoroutine(this.ShowHintsRoutine());
	}
	public void HideCardsAboveAvatar()
	{
		this.DeletePlayerCards(true);
	}
	public void FlipCard(CardInfo _Card, int _Position)
	{
		if (this.m_PlayerCards == null || _Position < 0 || _Position >= this.m_PlayerCards.Count)
		{
			return;
		}
		this.m_PlayerCards[_Position].SetCard(_Card);
		// The root is a UIAnimator only for ThreeCard and PocketPair parties; otherwise the cast
		// yields null and the card changes without animation.
		UIAnimator cardsAnimator = this.m_PlayerCardsRoot as UIAnimator;
		if (cardsAnimator.IsNotNULL())
		{
			// While the flip plays, PlayingAnimation is true and the table's card combination is
			// locked; both are released at the end.
			cardsAnimator.Play(UIRender.GetAnimation("party_three_card"), delegate
			{
				this.PlayingAnimation = true;
				Table.LockCardCombination(true);
			}, delegate
			{
				this.PlayingAnimation = false;
				Table.LockCardCombination(false);
			});
		}
	}
	public void DealPlayerCards(CardInfo[] _Cards, bool _Animate = true)
	{
		// Always clears first, so a null or empty array leaves no cards dealt.
		this.DeletePlayerCards(false);
		if (_Cards != null && _Cards.Length > 0)
		{
			// The coroutine is stored before it starts so it can be stopped or waited on.
			base.StartCoroutine(this.m_DealPlayerCardsRoutine = this.DealPlayerCardsCoroutine(_Cards, _Animate));
		}
	}
	public void HidePlayerCards(List<CardInfo> _Cards)
	{
		foreach (UIPokerCard card in m_PlayerCards)
		{
			// Matches through CardInfo equality in Contains; _Cards must not be null.
			if (_Cards.Contains(card.Card))
			{
				card.gameObject.SetActive(false);
			}
		}
	}
	public virtual void DeletePlayerCards(bool _Animate = false)
	{
		// The base only stops a running deal. Hiding the slots is done by OnDeletePlayerCards and
		// by overrides.
		if (this.m_DealPlayerCardsRoutine != null)
		{
			base.StopCoroutine(this.m_DealPlayerCardsRoutine);
			this.m_DealPlayerCardsRoutine = null;
		}
	}
	public void ResetToDefaultState()
	{
		this.HideDim();
		this.DeletePlayerStake();
		this.HidePocketCards(false);
		this.DeletePlayerCards(false);
		this.StopTimeout();
		this.PlayingAnimation = false;
		PlayerPoker playerPoker = (PlayerPoker)base.Player;
		// An empty State makes UpdateView show the name label again instead of the state label.
		playerPoker.State = string.Empty;
	}
	public abstract void MoveCardsUp(CardCombination _Combination, List<CardInfo> _Cards);
	public abstract void ShowCardsAboveAvatar(CardInfo[] _Cards);
	public abstract void DealPocketCards(bool _Animate);
	public abstract void HidePocketCards(bool _Animate);
	protected abstract Rect GetCardRect(int _Index);
	protected abstract void CreatePocketCards();
	protected abstract IEnumerator DealPlayerCardsCoroutine(CardInfo[] _Cards, bool _Animate);
	protected void Create(Table _Table, UIPokerPlace _Place, PlayerPoker _Player, bool _EnableGiftButton = true)
	{
		this.Place = _Place;
		// The seat rect is the place offset with the fixed 120×168 size.
		base.Create(new Rect(_Place.Offset.x, _Place.Offset.y, GUIPlayerViewPortraitPoker.PokerPlaceWidth, GUIPlayerViewPortraitPoker.PokerPlaceHeight), _Table, _Player, true, _Place.Orientation, _EnableGiftButton);
	}
	protected override void CreateView()
	{
		base.CreateView();
		PlayerPoker playerPoker = (PlayerPoker)base.Player;
		// Shares NameRect with the name view; UpdateView shows exactly one of the two, depending
		// on whether State is empty.
		this.m_StateLabel = UIText.Create(this.m_PlayerView, "game_opponent_state", base.NameRect, (!string.IsNullOrEmpty(playerPoker.State)) ? Language.Get(playerPoker.State, false, null) : string.Empty, null, false, null);
		this.UpdateStateLabelStyle();
		this.m_VipBadge = UIImage.Create(this.m_PlayerView, "vip_badge", this.VipBadgeRect, UIRender.GetStyle("game_opponent_vip_badge"), false);
		this.UpdateVipBadge();
	}
	protected override void CreateContentNode()
	{
		base.CreateContentNode();
		UIStyle style = UIRender.GetStyle("poker_player_dim");
		this.m_Dim = UIImage.Create(this.m_ContentNode, "Dim", base.ViewRect, style, false);
		this.m_Dim.gameObject.SetActive(false);
		this.CreateStakeNode();
		this.m_StakeChipsNode = UINode.Create(this.m_ContentNode, "stake_chips_parent", this.Place.PositionConfig.StakeChipsRect, false);
		this.CreateProgress();
		this.CreatePocketCards();
		// Only these party types get an animator root, which FlipCard needs.
		bool hasFlipAnimation = Table.PartyType == PokerPartyType.ThreeCard || Table.PartyType == PokerPartyType.PocketPair;
		this.m_PlayerCardsRoot = ((!hasFlipAnimation) ? UINode.Create(this.m_ContentNode, "player_cards", base.ViewRect, false) : UIAnimator.Create(this.m_ContentNode, "player_cards", base.ViewRect));
		for (int i = 0; i < this.CardsNumber; i++)
		{
			// In flip parties only the last slot gets the flip flag. Swap parties pass true for
			// the final argument on every slot.
			bool isLastFlipCard = hasFlipAnimation && i == this.CardsNumber - 1;
			// Slots are named poker_card_01, poker_card_02 and so on. Party tables use the party
			// card-back style, and other tables pass a null style.
			UIPokerCard card = UIPokerCard.Create(this.m_PlayerCardsRoot, string.Format("poker_card_{0:00}", i + 1), this.GetCardRect(i), (!Table.IsParty) ? null : UIRender.GetStyle("party_card_back"), isLastFlipCard, isLastFlipCard || Table.PartyType == PokerPartyType.Swap);
			card.gameObject.SetActive(false);
			this.m_PlayerCards.Add(card);
		}
		this.m_PlayerCardsShown = false;
	}
	protected override void HideCoroutine()
	{
		base.HideCoroutine();
		if (this.IsNotNULL())
		{
			this.m_ContentNode.gameObject.SetActive(false);
		}
	}
	private void UpdateStateLabelStyle()
	{
		if (this.m_StateLabel.IsNotNULL())
		{
			// Adds the _vip suffix to the style name when HasVipSuffix reports it.
			this.m_StateLabel.TextStyle = UIRender.GetStyle(string.Format("game_opponent_state{0}", (this.HasVipSuffix() ? "_vip" : string.Empty)));
		}
	}
	/// <summary>
	/// Reapplies every place-dependent layout: rect, orientation, stake node, chips, gift, badge,
	/// sticker and pocket cards. CreateStakeNode also forces a stake label redraw.
	/// </summary>
	private void AssignToNewPlace(UIPokerPlace _NewPlace)
	{
		this.Place = _NewPlace;
		base.Rect = new Rect(_NewPlace.Offset.x, _NewPlace.Offset.y, base.Rect.width, base.Rect.height);
		base.Orientation = _NewPlace.Orientation;
		this.CreateStakeNode();
		this.m_StakeChipsNode.Rect = this.Place.PositionConfig.StakeChipsRect;
		if (this.m_ChipStack.IsNotNULL())
		{
			this.m_ChipStack.Reset();
		}
		this.m_GiftView.Rect = this.GiftViewRect;
		this.m_Gift.Flip = (base.Orientation == PlayerViewOrientation.RIGHT);
		if (this.m_VipBadge.IsNotNULL())
		{
			this.m_VipBadge.Rect = this.VipBadgeRect;
		}
		this.m_Sticker.Rect = this.StickerRect;
		this.CreatePocketCards();
	}
	protected override void UpdateView()
	{
		base.UpdateView();
		PlayerPoker playerPoker = (PlayerPoker)base.Player;
		if (this.m_IsMoving)
		{
			if (Table.TimeProvider.Time - this.m_StartMovingTime < 0.3f)
			{
				// Linear slide: start x 100, target 200, 0.15 s elapsed gives progress 0.5 and x
				// 150.
				float moveProgress = (Table.TimeProvider.Time - this.m_StartMovingTime) / 0.3f;
				float offsetX = (this.m_NewPlace.Offset.x - this.m_StartMovingRect.x) * moveProgress;
				float offsetY = (this.m_NewPlace.Offset.y - this.m_StartMovingRect.y) * moveProgress;
				base.Rect = new Rect(this.m_StartMovingRect.x + offsetX, this.m_StartMovingRect.y + offsetY, base.Rect.width, base.Rect.height);
			}
			else
			{
				// Once 0.3 s have passed, the seat snaps exactly onto the target and movement
				// ends.
				base.Rect = new Rect(this.m_NewPlace.Offset.x, this.m_NewPlace.Offset.y, base.Rect.width, base.Rect.height);
				this.m_IsMoving = false;
			}
		}
		// Compared with the cached value so the label is resized only when the stake changes.
		if (this.m_StakeLabel.IsNotNULL() && playerPoker.Stake != this.m_PlayerPreviousStake)
		{
			if (playerPoker.Stake > 0.0)
			{
				string text = Utility.ToDisplayCurrencyString(playerPoker.Stake, true, false, false, true, false);
				Vector2 textSize = this.m_StakeLabel.Style.CalcScreenSize(text, 0f, true);
				float textWidth = this.m_StakeLabel.Style.CalcWidth(text);
				// When the cards are on the right, the label grows rightward from 0. Otherwise x
				// is −textWidth, so the text ends at the node origin.
				this.m_StakeLabel.Rect = new Rect((!this.Place.PositionConfig.IsCardsRightSide) ? (-textWidth) : 0f, this.m_StakeLabel.Rect.y, textSize.x, this.m_StakeLabel.Rect.height);
				this.m_StakeLabel.gameObject.SetActive(true);
				this.m_StakeLabel.Text = text;
			}
			else
			{
				this.m_StakeLabel.gameObject.SetActive(false);
			}
			this.m_PlayerPreviousStake = playerPoker.Stake;
		}
		if (this.m_StateLabel.IsNotNULL() && this.m_NameView.IsNotNULL())
		{
			if (!string.IsNullOrEmpty(playerPoker.State))
			{
				this.m_NameView.gameObject.SetActive(false);
				this.m_StateLabel.gameObject.SetActive(true);
				this.m_StateLabel.Text = ((!string.IsNullOrEmpty(playerPoker.State)) ? Language.Get(playerPoker.State, false, null) : string.Empty);
			}
			else
			{
				this.m_StateLabel.gameObject.SetActive(false);
				this.m_NameView.gameObject.SetActive(true);
			}
		}
		this.UpdateVipBadge();
	}
	private IEnumerator HighlightPlayerCardsCoroutine(List<CardInfo> _HighlightCards, List<CardInfo> _CombinationCards, bool _DoDim)
	{
		// Waits until the deal routine field is cleared, so freshly dealt cards are styled after
		// they exist.
		while (this.m_DealPlayerCardsRoutine != null)
		{
			yield return null;
		}
		// With hints off and dimming requested, cards in neither list are only dimmed and nothing
		// is highlighted.
		if (!this.Settings.EnableCardHints && _DoDim)
		{
			foreach (UIPokerCard card in this.m_PlayerCards)
			{
				if (!_HighlightCards.Contains(card.Card))
				{
					if (!_CombinationCards.Contains(card.Card))
					{
						card.EnableDim();
					}
				}
			}
		}
		else
		{
			foreach (UIPokerCard card in this.m_PlayerCards)
			{
				if (_HighlightCards.Contains(card.Card))
				{
					card.EnableHighlight();
					// Removes matched cards from the caller's lists, so a value that occurs twice
					// in m_PlayerCards is matched once per list entry.
					_HighlightCards.Remove(card.Card);
				}
				else
				{
					// Without dimming, or for cards in the combination list, highlight and dim are
					// cleared; every other card is dimmed.
					if (!_DoDim || _CombinationCards.Contains(card.Card))
					{
						card.DisableDim();
						card.DisableHighlight();
						_CombinationCards.Remove(card.Card);
						continue;
					}
					card.EnableDim();
				}
			}
		}
		yield break;
	}
	private void CreateStakeNode()
	{
		if (this.m_StakeNode.IsNULL())
		{
			this.m_StakeNode = UINode.Create(this.m_ContentNode, "Stake", this.Place.PositionConfig.StakeRect, false);
		}
		else
		{
			this.m_StakeNode.Rect = this.Place.PositionConfig.StakeRect;
		}
		// No real stake equals double.MaxValue, so the next UpdateView redraws the new label.
		this.m_PlayerPreviousStake = double.MaxValue;
		if (this.m_StakeLabel.IsNotNULL())
		{
			this.m_StakeLabel.Remove(-1f);
		}
		// Picks one of four styles by the cards' side and AppConfig.IS_HD.
		UIStyle style = (!this.Place.PositionConfig.IsCardsRightSide) ? ((!AppConfig.IS_HD) ? UIRender.GetStyle("pot_back_left") : UIRender.GetStyle("pot_back_left_hd")) : ((!AppConfig.IS_HD) ? UIRender.GetStyle("pot_back_right") : UIRender.GetStyle("pot_back_right_hd"));
		Vector2 stakeSize = PokerEventBased.StakeSize;
		this.m_StakeLabel = UILabel.Create(this.m_StakeNode, "PotLabel", new Rect(-stakeSize.x / 2f, -stakeSize.y / 2f, stakeSize.x, stakeSize.y), string.Empty, style, false, null);
	}
	protected override bool UpdateMoneyChanged()
	{
		return false;
	}
	private void UpdateVipBadge()
	{
		if (base.Player != null && base.Player.Info != null && this.m_VipBadge.IsNotNULL())
		{
			// For the local account, VIP status is read from Account.instance rather than the
			// seat's copy.
			PlayerInfo playerInfo = (!base.Player.Info.IsAccount) ? base.Player.Info : Account.instance.Info;
			this.m_VipBadge.gameObject.SetActive(playerInfo.Vip);
		}
	}
	private void ShowMoneyChangedCallback()
	{
		// Completion target of the position tween started in ShowMoneyChanged.
		this.m_MoneyChangedLabel.Remove(-1f);
	}
	private void UpdateMoneyPosition(float _Y)
	{
		if (this.m_MoneyChangedLabel.IsNotNULL())
		{
			Vector3 localPosition = this.m_MoneyChangedLabel.transform.localPosition;
			localPosition.y = _Y;
			this.m_MoneyChangedLabel.transform.localPosition = localPosition;
		}
	}
	private void SetMoneyChangedLabelAlpha(float value)
	{
		this.m_MoneyChangedLabel.SetAlpha(value);
	}
	private IEnumerator ShowHintsRoutine()
	{
		// The count is kept in PlayerPrefsController, so the hint appears at most three times
		// overall.
		int showCount = PlayerPrefsController.GetInt("YOUR_PLACE_HINT_SHOW_COUNT", 0);
		if (showCount < 3)
		{
			PlayerPrefsController.SetInt("YOUR_PLACE_HINT_SHOW_COUNT", showCount + 1);
			// Placed 25 units plus its 76 height above the view; the bounce moves it back down by
			// those 25.
			UINode hint = UINode.Create(this, "place_hint", new Rect(-87f, this.RectInLCS.y - 76f - 25f, 174f, 76f), false);
			UIStyle balloonLStyle = UIRender.GetStyle("your_place_hint_balloon_l");
			UIStyle balloonRStyle = UIRender.GetStyle("your_place_hint_balloon_r");
			Rect balloonRect = new Rect(hint.RectInLCS.x, hint.RectInLCS.y, 174f, 76f);
			// Splits the 174-wide balloon around the right style's left border: a border of 20
			// gives 77 for the left part and 97 for the right, still 174 in total.
			float balloonSplitPlace = (balloonRect.width - balloonRStyle.Border.left) / 2f;
			UIImage.Create(hint, "backgroundL", new Rect(balloonRect.x, balloonRect.y, balloonSplitPlace, balloonRect.height), balloonLStyle, false);
			UIImage.Create(hint, "backgroundR", new Rect(balloonRect.x + balloonSplitPlace, balloonRect.y, (balloonRect.width + balloonRStyle.Border.left) / 2f, balloonRect.height), balloonRStyle, false);
			UIText.Create(hint, "hint", balloonRect, Language.Get("POKER_YOUR_PLACE_HINT", false, null), balloonLStyle, false, null);
			hint.Remove(3.5f);
			Vector2 source = hint.Offset;
			Vector2 target = source + new Vector2(0f, 25f);
			float time = 0f;
			while (time < 1f)
			{
				if (hint.IsNULL())
				{
					break;
				}
				// PingPong of time×7 runs 3.5 down-and-up cycles while time goes from 0 to 1.
				hint.Offset = EaseFunction.EaseOut.Get(source, target, Mathf.PingPong(time * 7f, 1f));
				// Dividing by 3.5 makes the loop last about 3.5 s, matching hint.Remove(3.5f). The
				// null check stops the loop once the hint is gone.
				time += Time.deltaTime / 3.5f;
				yield return null;
			}
		}
		if (this.Table.IsOmaha && !this.Table.Replay && !Account.instance.OmahaAdvancedHelpWatched)
		{
			yield return new WaitForSeconds(0.5f);
			// For Omaha outside replays, until the advanced help is watched, the combinations
			// panel waits until no dialog is open and IsTimeout is true.
			yield return new WaitUntil(() => !DialogManager.instance.IsAnyDialogActive && base.IsTimeout);
			this.Table.CreateCardCombinationsPanel();
		}
		yield break;
	}
	public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
	{
		base.AttachAttribute(_TypeID, _Attribute);
		// A forced suffix can change HasVipSuffix, so the state label style is recomputed.
		if (_Attribute is UIAttributeForceSuffix)
		{
			this.UpdateStateLabelStyle();
		}
	}
	/// <summary>
	/// Hides the slots without destroying them, so later deals reuse the same objects.
	/// </summary>
	protected virtual void OnDeletePlayerCards()
	{
		this.m_PlayerCardsShown = false;
		foreach (UIPokerCard card in m_PlayerCards)
		{
			card.gameObject.SetActive(false);
		}
	}
}
