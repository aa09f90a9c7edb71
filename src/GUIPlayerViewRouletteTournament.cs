/*
 * Builds and refreshes a tournament roulette player panel that exists in two layouts, a regular
 * one and a narrow one, both rooted under m_PlayerView. The Create* helpers take their geometry
 * from abstract properties a subclass supplies. CreatePlayerViewRegular or CreatePlayerViewNarrow
 * has to run first, because it makes the parent node the other helpers of that layout attach to. A
 * part that was never created stays null, so every update checks it before writing. Each
 * UpdateView eases the shown bet total toward the player's TotalBet, toggles the show-bets buttons
 * and ready marks, then lets the base view continue.
 */
using System;
using UnityEngine;

public abstract class GUIPlayerViewRouletteTournament : GUIPlayerView
{
	protected const float REGULAR_LINE_MARGIN = 1f;

	protected UINode m_RegularView;
	protected UINode m_NarrowView;

	private UIAttributeColor m_RegularColor;
	private UIAttributeColor m_NarrowColor;

	private UIText	m_RegularMoney;
	private UIText	m_RegularBets;
	private UIText	m_RegularRank;
	private GUIPlayerReady m_RegularReadyView;
	private UIShowBetsButton m_RegularShowBetsButton;

	protected UIText m_NarrowMoney;
	private UIText	m_NarrowBets;
	private UIText	m_NarrowRank;
	private GUIPlayerReady m_NarrowReadyView;
	private UIShowBetsButton m_NarrowShowBetsButton;
	private UIImage m_NarrowFriendStar;
	private UIImage m_RegularFriendStar;

	private UINode m_RegularGiftView;
	private UINode m_NarrowGiftView;

	/// <summary>
	/// Bet total currently shown; UpdateView moves it toward the target over several frames instead
	/// of jumping.
	/// </summary>
	private double m_DisplayBetsValue;

	/// <summary>
	/// Last value written to the bet labels; it starts at -1 so the first UpdateView with a
	/// roulette player differs from the initial shown value of 0 and fills the labels.
	/// </summary>
	private double m_PrevBetsAmount = -1;

	private UILabel m_MoneyWinView;

	protected UIWinnerFrame m_Winner;

	public int Rank
	{
		set 
		{ 
			// Written as an uppercase Roman numeral to both layouts' rank labels, skipping any
			// that were not created.
			string _RankStr = Utility.ToRoman(value).ToUpperInvariant();
			if (m_RegularRank.IsNotNULL()) m_RegularRank.Text = _RankStr;
			if (m_NarrowRank.IsNotNULL()) m_NarrowRank.Text = _RankStr;
		}
	}

	protected float RegularFadePhase
	{
		// Fade phases are the alpha of each layout's color attribute; before the layout exists the
		// getter reads 0 and the setter does nothing.
		get { return (m_RegularColor != null) ? m_RegularColor.Alpha : 0; }
		set { if (m_RegularColor != null) m_RegularColor.Alpha = value; }
	}

	protected float NarrowFadePhase
	{
		get { return (m_NarrowColor != null) ? m_NarrowColor.Alpha : 0; }
		set { if (m_NarrowColor != null) m_NarrowColor.Alpha = value; }
	}

	protected abstract UINode DefaultRoot { get; }
	protected Rect DefaultRect { get { return DefaultRoot.IsNotNULL() ? DefaultRoot.RectInLCS : new Rect(); } }

	protected abstract Rect AvatarRect { get; }

	protected abstract Rect NarrowRect { get; }
	protected abstract Rect NarrowAvatarRect { get; }
	protected abstract Rect NarrowRankRect { get; }
	protected abstract float NarrowContentHeight { get; }

	protected abstract Rect MoneyRect { get; }

	protected abstract UIStyle NarrowRankStyle { get; }

	public const float DEFAULT_WIDTH = 120;
	public const float DEFAULT_HEIGHT = 210f;
	public const float DEFAULT_AVATAR_OFFSET = 24f;

	private float GiftViewOffs { get { return AvatarRect.center.y; } }

	protected float Scale
	{
		// Sizes scale against the 120-unit reference width: a 180-wide view gives Scale 1.5, so
		// RegularLineHeight is 31.5 and RegularMoneyIconSize is 25.5.
		get { return m_PlayerView.RectInLCS.width / DEFAULT_WIDTH; }
	}

	protected float ScaledAvatarOffset { get { return Scale * DEFAULT_AVATAR_OFFSET; } }

	/// <summary>
	/// Second of the three narrow rows: x starts 24 past the avatar, the width leaves 45 free at
	/// the right, and y equals one row height.
	/// </summary>
	protected Rect NarrowMoneyRect { get { return new Rect(NarrowAvatarRect.xMax + DEFAULT_AVATAR_OFFSET, NarrowLineHeight, m_NarrowView.RectInLCS.width - NarrowAvatarRect.xMax - 45, NarrowLineHeight); } }
	/// <summary>
	/// Narrow content is split into three equal rows for name, money and bets; a content height of
	/// 60 gives 20-unit rows.
	/// </summary>
	protected float NarrowLineHeight { get { return NarrowContentHeight / 3f; } }
	protected float RegularLineHeight { get { return Scale * 21f; } }

	public PlayerViewOrientation Orientation { get; private set; }

	public override UINode GiftView
	{
		get
		{
			// Prefers the regular gift node; null when neither layout created one.
			if (m_RegularGiftView.IsNotNULL()) return m_RegularGiftView;
			return m_NarrowGiftView;
		}
	}

	private Rect GiftViewRect
	{
		get
		{
			// A 92x92 box centred vertically on the avatar's centre, and horizontally on x 0 for
			// LEFT orientation or on ViewRect's right edge otherwise.
			return (Orientation == PlayerViewOrientation.LEFT) ? new Rect(-46, GiftViewOffs-46f, 92, 92) :  new Rect(ViewRect.xMax - 46, GiftViewOffs-46f, 92, 92);
		}
	}

	private int PlayerColor
	{
		get
		{
			PlayerRoulette _Player = Player as PlayerRoulette;
			// int.MaxValue matches no chip color, so a non-roulette player falls to the default
			// case in ChipStyle.
			return _Player != null ? _Player.ChipColor : int.MaxValue;
		}
	}

	private UIStyle ChipStyle
	{
		get
		{
			// ORANGE and VIOLET map to the yellow and purple styles; any unlisted color uses red.
			switch (PlayerColor)
			{
				case (int)Roulette.BetChipColor.RED:		return UIRender.GetStyle("roulette_tournament_playerview_bank_red");
				case (int)Roulette.BetChipColor.GREEN:		return UIRender.GetStyle("roulette_tournament_playerview_bank_green");
				case (int)Roulette.BetChipColor.BLUE:		return UIRender.GetStyle("roulette_tournament_playerview_bank_blue");
				case (int)Roulette.BetChipColor.ORANGE:	return UIRender.GetStyle("roulette_tournament_playerview_bank_yellow");
				case (int)Roulette.BetChipColor.VIOLET:	return UIRender.GetStyle("roulette_tournament_playerview_bank_purple");
				default:										return UIRender.GetStyle("roulette_tournament_playerview_bank_red");
			}
		}
	}

	protected float RegularMoneyIconSize
	{
		get
		{
			return Scale * 17f;
		}
	}

	protected UIStyle MoneyStyle { get { return UIRender.GetStyle("roulette_tournament_playerview_money"); } }

	protected void Create(Rect _Rect, Table _Table, PlayerBase _Player, bool _ShowOwnPlayer, PlayerViewOrientation _Orientation)
	{
		// Set before base.Create so it already holds the right value for anything base creation
		// reads, such as GiftViewRect.
		Orientation = _Orientation;

		base.Create(_Rect, _Table, _Player, _ShowOwnPlayer);

		transform.localPosition = Vector2.zero;
	}

	protected abstract UINode MoneyDiffAnimationRoot { get; }
	protected abstract Vector2 StartWinMoneyPosition { get; }
	protected abstract Vector2 EndWinMoneyPosition { get; }

	public override void ShowMoneyChanged(double _Diff)
	{
		base.ShowMoneyChanged(_Diff);
		// The win label is passed by reference and kept in m_MoneyWinView, so UpdateMoneyChanged
		// moves that same label from the start position to the end position.
		ShowMoneyChanged(MoneyDiffAnimationRoot, _Diff, StartWinMoneyPosition, ref m_MoneyWinView);
	}

	public void SetConfirm(bool _Confirm)
	{
		if (m_RegularReadyView.IsNotNULL()) m_RegularReadyView.SetReady(_Confirm);
		if (m_NarrowReadyView.IsNotNULL()) m_NarrowReadyView.SetReady(_Confirm);
	}

	public override void EnableWinnerEffect(float _ShowTime = -1f)
	{
		if (m_Winner.IsNotNULL()) m_Winner.StartAnimation(_ShowTime);
	}

	public override void EndWinnerEffectWithFade()
	{
		if (m_Winner.IsNotNULL()) m_Winner.EndAnimationWithFade();
	}

	protected override bool UpdateMoneyChanged()
	{
		return UpdateMoneyChanged(m_MoneyWinView, StartWinMoneyPosition, EndWinMoneyPosition);
	}

	protected void UpdateBetsView()
	{
		if (m_RegularBets.IsNotNULL()) m_RegularBets.Text = Utility.ToDisplayCurrencyString(m_DisplayBetsValue, false, false, true, true, false);
		if (m_NarrowBets.IsNotNULL()) m_NarrowBets.Text = Utility.ToDisplayCurrencyString(m_DisplayBetsValue, false, false, true, true, false);
	}

	protected override void UpdateView()
	{
		double _BetsTargetValue = GetDisplayBetsTargetValue();

		double _BetsDiff = _BetsTargetValue - m_DisplayBetsValue;

		// Gaps above 5 close by a frame-rate-scaled fraction: a gap of 1000 at deltaTime 0.016
		// gives a factor of 0.16, so 160 is added. At deltaTime 0.1 or more the factor reaches 1
		// and the whole gap is taken. Gaps of 5 or less snap to the target.
		if (Math.Abs(_BetsDiff) > 5)
		{
			float _Diff = (Time.deltaTime * 10f);
			if (_Diff < 1f) _BetsDiff *= _Diff;
			m_DisplayBetsValue += _BetsDiff;
		}
		else
		{
			m_DisplayBetsValue = _BetsTargetValue;
		}

		PlayerRoulette _Player = Player as PlayerRoulette;
		if (_Player != null)
		{
			// Labels are rewritten only when the shown value has changed.
			if (m_PrevBetsAmount != m_DisplayBetsValue)
			{
				m_PrevBetsAmount = m_DisplayBetsValue;

				UpdateBetsView();
			}	
		}

		// Show-bets buttons are visible only while a Roulette table is in its betting state.
		bool _InBetstate = Table is Roulette && (Table as Roulette).IsBetstate();
		if (m_RegularShowBetsButton.IsNotNULL()) m_RegularShowBetsButton.gameObject.SetActive(_InBetstate);
		if (m_NarrowShowBetsButton.IsNotNULL()) m_NarrowShowBetsButton.gameObject.SetActive(_InBetstate);

		// Player is cast directly here, so it must be a PlayerRoulette by this point, unlike the
		// checked cast above.
		SetConfirm(((PlayerRoulette)Player).BetsConfirmed);

		base.UpdateView();
	}

	protected float GetAnimationPhase(ViewModeRoulette _FromView, ViewModeRoulette _ToView, ViewModeRoulette _Target)
	{
		Roulette _Roulette = Table as Roulette;

		// Weight of _Target in a switch from _FromView to _ToView. It is 1 if both are the target,
		// the animator's phase when switching into the target, 1 minus the phase when leaving it,
		// and 0 otherwise. At phase 0.3 the destination gets 0.3 and the source 0.7. Table is read
		// only in the middle two cases, where it must be a Roulette.
		if (_FromView == _Target || _ToView == _Target)
		{
			if (_FromView == _ToView) return 1f;

			if (_ToView == _Target)
			{
				return _Roulette.TableAnimator.AnimationPhase;
			}
			else
			{
				return 1f - _Roulette.TableAnimator.AnimationPhase;
			}
		}
		return 0f;
	}

	protected override void UpdateMoneyView()
	{
		UpdateMoneyView(m_RegularMoney);
		UpdateMoneyView(m_NarrowMoney);
	}

	protected override double GetDisplayMoneyTargetValue()
	{
		if (Player != null && !Player.Leave) 
		{
			// Shown money adds the bets back: Money 1000, DynamicMoneyValue 0 and TotalBet 200
			// display 1200. A missing or leaving player shows 0.
			return Player.Money - DynamicMoneyValue + GetDisplayBetsTargetValue();
		}
		return 0;
	}

	private long GetDisplayBetsTargetValue()
	{
		if (Player != null && !Player.Leave)
		{
			return GetTotalBet();
		}
		return 0;
	}

	private long GetTotalBet()
	{
		PlayerRoulette player = Player as PlayerRoulette;
		// TotalBet is truncated to a whole number.
		return player != null ? (long)player.TotalBet : 0;
	}

	protected override Color GetDisplayMoneyColor()
	{
		return GUIPlayerView.DefaultColor;
	}

	protected override void OnScaleChanged()
	{
		// Both gift nodes are passed to UnscaleNode on every scale change.
		UnscaleNode(m_NarrowGiftView);
		UnscaleNode(m_RegularGiftView);
	}

	protected override void OnUpdateFriends()
	{
		if (m_NarrowFriendStar.IsNotNULL()) m_NarrowFriendStar.gameObject.SetActive(Player.Info.IsFriend);
		if (m_RegularFriendStar.IsNotNULL()) m_RegularFriendStar.gameObject.SetActive(Player.Info.IsFriend);
	}

	/// <summary>
	/// The sticker overrides are empty, so this view creates, shows and stops no stickers.
	/// </summary>
	public override void ShowStickerAboveAvatar(StickerInfo _Sticker)
	{

	}

	public override void HideStickerAboveAvatar()
	{

	}

	protected override void CreateStickerBackground()
	{

	}

	protected override void CreateStickerNode()
	{

	}

	protected override void StopSticker()
	{

	}

	protected void CreatePlayerViewNarrow()
	{
		m_NarrowView = UINode.Create(m_PlayerView, "narrow", NarrowRect, false);
		m_NarrowView.TouchOffset = new RectOffs(-46, 46, -46, 46);
		// The color attribute is kept in a field so NarrowFadePhase can drive this layout's alpha;
		// the regular layout does the same below.
		m_NarrowView.EnableAttribute(m_NarrowColor = new UIAttributeColor(m_NarrowView));
	}

	protected void CreatePlayerViewRegular()
	{
		m_RegularView = UINode.Create(m_PlayerView, "regular", m_PlayerView.RectInLCS, false);
		m_RegularView.TouchOffset = new RectOffs(-46, 46, -46, 46);
		m_RegularView.EnableAttribute(m_RegularColor = new UIAttributeColor(m_RegularView));
	}

	protected void CreateBackgroundRegular()
	{
		UIStyle _RegStyle1 = UIRender.GetStyle("roulette_tournament_playerview_background_top");
		// The top strip spans DefaultRect's width at the sprite's unscaled height; the bottom
		// piece starts under the avatar and is scaled by Scale in both directions.
		UIImage.Create(m_RegularView, "background_top", new Rect(DefaultRect.x, DefaultRect.y, DefaultRect.width, _RegStyle1.SpriteSize.height), _RegStyle1, false);

		UIStyle _RegStyle2 = UIRender.GetStyle("roulette_tournament_playerview_background_bot");
		UIImage.Create(m_RegularView, "background_bot", new Rect(DefaultRect.x, AvatarRect.yMax, _RegStyle2.SpriteSize.width * Scale, _RegStyle2.SpriteSize.height * Scale), _RegStyle2, false);
	}

	protected void CreateBackgroundNarrow(UIStyle _Style)
	{
		UIImage.Create(m_NarrowView, "background", m_NarrowView.RectInLCS, _Style, false);
	}

	protected void CreateAvatarNarrow()
	{
		AvatarInfo _Info = Player.Info.GetAvatarInfo();
		// Falls back to the default avatar style when none is set, then forces crop-to-fill with
		// no border on the style object it received.
		if (UIStyle.IsNullOrNone(_Info.Style)) _Info.Style = UIRender.GetStyle("default_avatar");
		_Info.Style.StateNormal.ScaleMode = UIScaleMode.ScaleToFillCrop;
		_Info.Style.Border = new RectOffset(0, 0, 0, 0);
		Rect _AvatarRect = NarrowAvatarRect;
		// The avatar is inset 2 units on every side of NarrowAvatarRect.
		UIRoundEdgeImage.Create(m_NarrowView, "avatar", new RectOffset(2,2,2,2).Remove(_AvatarRect), 6f, _Info.Style, true);
	}

	protected void CreateAvatarRegular()
	{
		CreateAvatar(m_RegularView, AvatarRect);
	}

	protected void CreateNameRegular()
	{
		// The name starts one line height plus 1 from the left and fills the band above the
		// avatar.
		float _Width = RegularLineHeight + 1f;
		Rect _Rect = new Rect(_Width, 0, m_RegularView.RectInLCS.width - _Width, AvatarRect.y);
		CreateName(m_RegularView, _Rect, UIRender.GetStyle("roulette_tournament_playerview_name"));
	}

	protected void CreateNameNarrow()
	{
		UIText.Create(m_NarrowView, "name", new Rect(NarrowAvatarRect.xMax + DEFAULT_AVATAR_OFFSET, 0, m_NarrowView.RectInLCS.width - NarrowAvatarRect.xMax - 45, NarrowLineHeight), Player.Info.Nick, UIRender.GetStyle("roulette_tournament_playerview_narrow_name"));
	}

	protected void CreateMoneyNarrow()
	{
		// The 16-unit chip icon is centred in the second row: with 20-unit rows its y is 20 + (20
		// - 16) / 2 = 22.
		UIImage.Create(m_NarrowView, "chip_icon", new Rect(NarrowAvatarRect.xMax + 4, NarrowLineHeight + (NarrowLineHeight - 16) / 2, 16, 16), ChipStyle, false);
		m_NarrowMoney = UIText.Create(m_NarrowView, "money", NarrowMoneyRect, "", UIRender.GetStyle("roulette_tournament_playerview_narrow_money"));
	}

	protected void CreateMoneyRegular()
	{
		// Regular rows sit below the avatar: money on the first, bets on the second, rank on the
		// third. Each icon is centred in its row.
		UIImage.Create(m_RegularView, "money_icon", new Rect(3, AvatarRect.yMax + 1 + (RegularLineHeight - RegularMoneyIconSize)/2, RegularMoneyIconSize, RegularMoneyIconSize), ChipStyle, false);
		m_RegularMoney = CreateMoneyView(m_RegularView, MoneyRect, MoneyStyle);
	}

	protected void CreateBetsNarrow()
	{
		// The bets icon is tinted with the player's bet color, and UpdateBetsView fills the new
		// label with the current shown value right away.
		UIImage.Create(m_NarrowView, "bets_icon", new Rect(NarrowAvatarRect.xMax + 5, NarrowLineHeight * 2 + (NarrowLineHeight - 14) / 2, 14, 14), UIRender.GetStyle("roulette_tournament_playerview_narrow_bets_icon"), false).Color = GUIPlayerViewPortraitRoulette.GetBetColor(PlayerColor);
		m_NarrowBets = UIText.Create(m_NarrowView, "bets", new Rect(NarrowAvatarRect.xMax + DEFAULT_AVATAR_OFFSET, NarrowLineHeight * 2, m_NarrowView.RectInLCS.width - NarrowAvatarRect.xMax - 45, NarrowLineHeight), "", UIRender.GetStyle("roulette_tournament_playerview_narrow_bets"));
		UpdateBetsView();
	}

	protected void CreateBetsRegular()
	{
		UIImage.Create(m_RegularView, "bets_icon", new Rect(3, AvatarRect.yMax + RegularLineHeight + 2 + (RegularLineHeight - RegularMoneyIconSize)/2, RegularMoneyIconSize, RegularMoneyIconSize), UIRender.GetStyle("roulette_tournament_playerview_bets_icon"), false).Color = GUIPlayerViewPortraitRoulette.GetBetColor(PlayerColor);
		UIStyle _Style = UIRender.GetStyle("roulette_tournament_playerview_bets");
		// The label height is the style's font size times Scale, centred in the second line under
		// the avatar.
		float _FontSize = _Style.FontSize * Scale;
		m_RegularBets = UIText.Create(m_RegularView, "bets", new Rect(0, AvatarRect.yMax + RegularLineHeight + 2 + (RegularLineHeight - _FontSize) / 2, RectInLCS.width, _FontSize), "", _Style);
		UpdateBetsView();
	}

	protected void CreateRankNarrow()
	{
		// Rank labels show rank 1 until the Rank setter replaces them.
		m_NarrowRank = UIText.Create(m_NarrowView, "rank", NarrowRankRect, Utility.ToRoman(1).ToUpperInvariant(), NarrowRankStyle);
	}

	protected void CreateRankRegular()
	{
		m_RegularRank = UIText.Create(m_RegularView, "rank", new Rect(0, AvatarRect.yMax + 2 * RegularLineHeight + 1, RectInLCS.width, 20), Utility.ToRoman(1).ToUpperInvariant(), UIRender.GetStyle("roulette_tournament_playerview_rank"));
	}

	protected void CreateFriendStarRegular()
	{
		m_RegularFriendStar = CreateFriendStar(m_RegularView);
	}

	protected void CreateFriendStarNarrow()
	{
		m_NarrowFriendStar = CreateFriendStar(m_NarrowView);
	}

	protected void CreateProfileButtonNarrow()
	{
		CreateProfileButton(m_NarrowView);
	}

	protected void CreateProfileButtonRegular()
	{
		CreateProfileButton(m_RegularView);
	}

	protected void CreateGiftRegular()
	{
		// Tutorial players get no gift node in either layout.
		if (Player.Type == PlayerType.Tutorial) return;

		m_RegularGiftView = UINode.Create(m_RegularView, "gift_view", GiftViewRect, true);
		CreateGift(m_RegularGiftView, Orientation, true);
	}

	protected void CreateGiftNarrow()
	{
		if (Player.Type == PlayerType.Tutorial) return;

		m_NarrowGiftView = UINode.Create(m_NarrowView, "gift_view", GiftViewRect, true);
		CreateGift(m_NarrowGiftView, Orientation, true);
	}

	protected void CreateShowBetsButtonRegular()
	{
		// A square of 45 * Scale whose centre sits 10 units in from the right edge; at Scale 1, x
		// is width - 32.5.
		m_RegularShowBetsButton = UIShowBetsButton.Create(m_RegularView, "show_bets", new Rect(RectInLCS.width - 22.5f * Scale - 10f, AvatarRect.yMax - 8f, 45f * Scale, 45f * Scale), Table as Roulette, Player, null);
	}

	protected void CreateShowBetsButtonNarrow()
	{
		Roulette _Roulette = Table as Roulette;
		// Toggling the narrow button tells the table's manual player, if there is one, that an
		// outside action occurred.
		m_NarrowShowBetsButton = UIShowBetsButton.Create(m_NarrowView, "show_bets2", new Rect(m_NarrowView.RectInLCS.width - 32, NarrowContentHeight / 2 - 25 - 5, 54, 54), _Roulette, Player, delegate(bool _Toggle) 
		{ 
			if (_Roulette.ManualPlayer != null) _Roulette.ManualPlayer.NotifyExternalActionOccured();
		} );
	}

	protected void CreateConfirmViewNarrow()
	{
		// 20 units tall and centred on the first narrow row, at y = row height / 2 - 10.
		m_NarrowReadyView = GUIPlayerReady.Create(m_NarrowView, "ready", new Rect(NarrowAvatarRect.xMax + 2, NarrowLineHeight / 2 - 10, m_NarrowView.RectInLCS.width - NarrowContentHeight - 30, 20));
	}

	protected void CreateConfirmViewRegular()
	{
		// One line tall, centred vertically in the band above the avatar.
		m_RegularReadyView = GUIPlayerReady.Create(m_RegularView, "ready", new Rect(1, (AvatarRect.y - RegularLineHeight) / 2, m_PlayerView.RectInLCS.width - 2, RegularLineHeight));
	}
}
