/*
 * Builds one prize card in a marathon reward list. The card reads its prize from
 * Account.instance.MarathonInfo.Prizes and picks a State from where the prize index sits relative
 * to CurrentLevelPrizeIndex and IsPrizeAvailable. It then builds a flag, check mark, icon, amount
 * text and a button stack under one shared animator node, showing, hiding or fading each part for
 * that state. Pressing claim plays the claim animation, which ends by invoking the finish
 * callback. In the countdown state, a coroutine rewrites a button's text every second and invokes
 * the expiry callback once the wait is over.
 */
using System.Collections;
using UnityEngine;

public class UIMarathonItem : UINode
{
	public const float WIDTH = 207.0f;
	public const float HEIGHT = 400.0f;

	/// <summary>
	/// Each *_POS_Y is the top edge of a part within the card's local rect; x is always computed by
	/// centring, e.g. the flag's x is center.x - 88.
	/// </summary>
	private const float FLAG_POS_Y = -7.0f;
	private const float FLAG_WIDHT = 176.0f;
	private const float FLAG_HEIGHT = 68.0f;
	
	private const float FLAG_TEXT_POS_Y = 15.0f;
	private const float FLAG_TEXT_WIDTH = 150.0f;
	private const float FLAG_TEXT_HEIGHT = 32.0f;
	
	private const float CHECK_MARK_POS_Y = 76.0f;
	private const float CHECK_MARK_WIDTH = 52.0f;
	private const float CHECK_MARK_HEIGHT = 43.0f;
	
	private const float ICON_POS_Y = 115.0f;
	private const float ICON_WIDTH = 181.0f;
	private const float ICON_HEIGHT = 113.0f;

	private const float AMOUNT_TEXT_POS_Y = 250.0f;
	private const float AMOUNT_TEXT_WIDTH = 160.0f;
	private const float AMOUNT_TEXT_HEIGHT = 40.0f;
	
	private const float BUTTON_POS_Y = 323.0f;
	private const float BUTTON_WIDTH = 170.0f;
	private const float BUTTON_HEIGHT = 50.0f;
	
	/// <summary>
	/// Chosen once in Create and never changed afterwards; every Create* helper reads it to decide
	/// visibility and alpha.
	/// </summary>
	private enum State
	{
		Taken,
		Available,
		AvailableTomorrow,
		AvailableAfterCountdown,
		NotAvailable
	}
	
	private System.Action m_OnClaimFinished;
	private System.Action m_OnTimerExpired;
	
	private MarathonPrize m_Item = null;
	private State m_State;
	
	private UIButton m_ClaimButton = null;
	
	private UIAnimator m_Animator = null;
	private SoundStore m_SoundStore = null;
	
	/// <summary>
	/// Set on claim so the idle animation's completion callback stops restarting the loop.
	/// </summary>
	private bool m_ClaimButtonPressed = false;	
	
	public static UIMarathonItem Create(UINode _Group, string _ID, Rect _Rect, int _PrizeIndex, SoundStore _SoundStore, System.Action _OnClaimFinished, System.Action _OnTimerExpired)
	{
		UIMarathonItem item = UITools.CreateObject<UIMarathonItem>(_Group, _ID);
		item.Create(_Rect, _PrizeIndex, _SoundStore, _OnClaimFinished, _OnTimerExpired);
		return item;
	}
	
	/// <summary>
	/// m_Item and m_State must be set before base.Create and the helpers, and base.Create must run
	/// before them, because they use RectInLCS.
	/// </summary>
	private void Create(Rect _Rect, int _PrizeIndex, SoundStore _SoundStore, System.Action _OnClaimFinished, System.Action _OnTimerExpired)
	{
		m_Item = Account.instance.MarathonInfo.Prizes[_PrizeIndex];
		m_State = GetState(_PrizeIndex);
		m_SoundStore = _SoundStore;
		m_OnClaimFinished = _OnClaimFinished;
		m_OnTimerExpired = _OnTimerExpired;
		
		base.Create(_Rect);
		
		// The animator comes first because every later part is parented to it, so one animation
		// moves the whole card.
		CreateAnimator();
		CreateFlag();
		CreateCheckMark();
		CreateIcon();
		CreateAmountText();
		CreateButton();
		
		StartAnimationIdle();
	}
	
	private void CreateAnimator()
	{
		m_Animator = UIAnimator.Create(this, "animator", RectInLCS);
	}
	
	/// <summary>
	/// Worked case with CurrentLevelPrizeIndex = 3 and IsPrizeAvailable true: indices 0–2 give
	/// Taken, 3 gives Available, 4 gives AvailableTomorrow, 5 and above give NotAvailable. With it
	/// false, 3 gives AvailableAfterCountdown and 4 and above give NotAvailable.
	/// </summary>
	private State GetState(int _PrizeIndex)
	{
		MarathonInfo marathonInfo = Account.instance.MarathonInfo;
		
		if (_PrizeIndex < marathonInfo.CurrentLevelPrizeIndex)
		{
			return State.Taken;
		}
		else if (marathonInfo.IsPrizeAvailable)
		{
			if (_PrizeIndex == marathonInfo.CurrentLevelPrizeIndex)
			{
				return State.Available;
			}
			else if (_PrizeIndex == marathonInfo.CurrentLevelPrizeIndex + 1)
			{
				return State.AvailableTomorrow;
			}
		}
		else
		{
			if (_PrizeIndex == marathonInfo.CurrentLevelPrizeIndex)
			{
				return State.AvailableAfterCountdown;
			}
			else if (_PrizeIndex == marathonInfo.CurrentLevelPrizeIndex + 1)
			{
				return State.NotAvailable;
			}
		}
		
		return State.NotAvailable;
	}
	
	private void CreateFlag()
	{
		Rect rect = new Rect(RectInLCS.center.x - FLAG_WIDHT / 2.0f, FLAG_POS_Y, FLAG_WIDHT, FLAG_HEIGHT);
		UINode flags = UINode.Create(m_Animator, "flags", rect);
		
		// Both flag images are built, and exactly one is active: the "off" flag for Taken, the
		// normal flag otherwise.
		UIImage flagTaken = UIImage.Create(flags, "flag_taken", flags.RectInLCS, FlagTakenStyle);
		flagTaken.gameObject.SetActive(m_State == State.Taken);
		
		UIImage flag = UIImage.Create(flags, "flag", flags.RectInLCS, FlagStyle);
		flag.gameObject.SetActive(m_State != State.Taken);
		
		rect = new Rect(flags.RectInLCS.center.x - FLAG_TEXT_WIDTH / 2.0f, FLAG_TEXT_POS_Y, FLAG_TEXT_WIDTH, FLAG_TEXT_HEIGHT);
		UIText flagText = UIText.Create(flags, "text", rect, FlagText, FlatTextStyle);
		flagText.Alpha = m_State == State.Taken ? 0.5f : 1.0f;
	}
	
	private void CreateCheckMark()
	{
		// Centred, then nudged 6 units right.
		Rect rect = new Rect(RectInLCS.center.x - CHECK_MARK_WIDTH / 2.0f + 6.0f, CHECK_MARK_POS_Y, CHECK_MARK_WIDTH, CHECK_MARK_HEIGHT);
		UIImage checkMark = UIImage.Create(m_Animator, "checkMark", rect, CheckMarkStyle);
		// These two lines move the node's origin to the image centre while keeping its drawn
		// position. For 52×43, Offset grows by (26, 21.5) and the local rect becomes (-26, -21.5,
		// 52, 43).
		checkMark.Offset = checkMark.Offset + (checkMark.Rect.size / 2.0f);
		checkMark.RectInLCS = new Rect(- (checkMark.Rect.size / 2.0f), checkMark.Rect.size);
		// The mark is half-visible for Taken and fully transparent otherwise.
		checkMark.Alpha = m_State == State.Taken ? 0.5f : 0.0f;
	}
	
	private void CreateIcon()
	{
		UIStyle iconStyle = null;
		UIStyle iconStyleWhite = null;
		int size = 0;

		// Gifts and properties use their shop icon at 100 units, with the same style reused for
		// the white copy. Other prizes use a daily-bonus icon plus its "_white" variant at 130
		// units.
		if (m_Item.IsGift || m_Item.IsProperty)
		{
			ShopItem shopItem = ShopManager.instance.GetItemByTypeID(m_Item.Id);

			if (shopItem == null)
			{
				Print.LogError("Couldn't get shopItem for gift: " + m_Item.Id);
				iconStyle = UIRender.GetStyle("blank_image");
			}
			else
			{
				iconStyle = AtlasManager.instance.PrefetchStoreItemIcon(shopItem.Icon);
			}
			iconStyleWhite = iconStyle;
			size = 100;
		}
		else
		{
			iconStyle = AtlasManager.instance.PrefetchDailyBonusIcon(m_Item.Id);
			iconStyleWhite = AtlasManager.instance.PrefetchDailyBonusIcon(m_Item.Id + "_white");
			size = 130;
		}

		Rect rect = new Rect(RectInLCS.center.x - (size / 2.0f), RectInLCS.center.y - (size / 2.0f) - 17.0f, size, size);
		UINode icons = UINode.Create(m_Animator, "icons", rect);

		// The origin moves to the icon's bottom centre. For size 130, Rect starts at the old
		// centre x and yMax, and the local rect becomes (-65, -130, 130, 130).
		icons.Rect = new Rect(icons.Rect.center.x, icons.Rect.yMax, rect.width, rect.height);
		icons.RectInLCS = new Rect(-rect.width / 2.0f, -rect.height, rect.width, rect.height);

		UINode icon = UIWebImage.Create(icons, "icon", icons.RectInLCS, iconStyle);
		icon.Alpha = m_State == State.Taken ? 0.5f : 1.0f;

		UINode iconWhite = UIWebImage.Create(icons, "icon_white", icons.RectInLCS, iconStyleWhite);
		// The white copy starts fully transparent.
		iconWhite.Alpha = 0.0f;

		if (m_State == State.Available)
		{
			// Particles are spawned only for the claimable prize, at the icon origin and on the
			// icon's layer so they render with it.
			Transform particles = UITools.InstantiateObject<Transform>(m_Animator, "Particles", "DailyBonusClaimParticle");
			particles.position = icons.transform.position;
			particles.gameObject.layer = icons.gameObject.layer;
		}
	}
	
	private void CreateAmountText()
	{
		Rect rect = new Rect(RectInLCS.center.x - AMOUNT_TEXT_WIDTH / 2.0f, AMOUNT_TEXT_POS_Y, AMOUNT_TEXT_WIDTH, AMOUNT_TEXT_HEIGHT);
		UINode amount = UINode.Create(m_Animator, "amount", rect, true);
		
		UINode glow = UIImage.Create(amount, "glow", amount.RectInLCS, AmountGlowStyle);
		UIText text = UIText.Create(amount, "text", amount.RectInLCS, Amount, AmountStyle);
		text.Alpha = m_State == State.Taken ? 0.5f : 1.0f;
		
		// The glow is sized to 1.2 times the rendered amount text and centred on it, then
		// disabled.
		Vector2 glowSize = AmountStyle.CalcSize(text.RenderedText, 0.0f, true) * 1.2f;
		glow.Rect = new Rect(amount.RectInLCS.center.x - glowSize.x / 2.0f, amount.RectInLCS.center.y - glowSize.y / 2.0f, glowSize.x, glowSize.y);
		glow.gameObject.SetActive(false);
	}
	
	private void CreateButton()
	{
		Rect rect = new Rect(RectInLCS.center.x - BUTTON_WIDTH / 2.0f, BUTTON_POS_Y, BUTTON_WIDTH, BUTTON_HEIGHT);
		UINode buttons = UINode.Create(m_Animator, "buttons", rect);
		
		// All four buttons share the same rect. For each state exactly one is active: collected
		// for Taken, claim for Available, tomorrow for AvailableTomorrow and
		// AvailableAfterCountdown, and not-available for NotAvailable. Only the claim button
		// handles input.
		UIButton buttonTaken = UIButton.Create(buttons, "button_taken", buttons.RectInLCS, true, false, true, ButtonTakenText, ExtensionButtonType.ToStyle(UIContentButton.ButtonType.NeutralRadial));
		buttonTaken.IgnoreEvents = true;
		if (m_State == State.Taken)
		{
			buttonTaken.Alpha = 0.5f;
		}
		else
		{
			buttonTaken.gameObject.SetActive(false);
		}
		
		m_ClaimButton = UIButton.Create(buttons, "button_take", buttons.RectInLCS, true, false, true, ButtonTakeText, ExtensionButtonType.ToStyle(UIContentButton.ButtonType.PositiveRadial), OnButtonClaimPressed);
		m_ClaimButton.gameObject.SetActive(m_State == State.Available);
		
		UIButton buttonTomorrow = UIButton.Create(buttons, "button_tomorrow", buttons.RectInLCS, true, false, true, ButtonTomorrowText, ExtensionButtonType.ToStyle(UIContentButton.ButtonType.NeutralRadial));
		buttonTomorrow.IgnoreEvents = true;
		// In the countdown state, the tomorrow button stays active and its text is replaced by the
		// timer.
		if (m_State == State.AvailableAfterCountdown)
		{
			StartCoroutine(TimerTick(buttonTomorrow));
		}
		else if (m_State != State.AvailableTomorrow)
		{
			buttonTomorrow.gameObject.SetActive(false);
		}

		UIStyle notAvailStyle = new UIStyle(ExtensionButtonType.ToStyle(UIContentButton.ButtonType.NeutralRadial));
		notAvailStyle.FontColor = new Color32(255, 255, 255, 128); // font color shine through (normal disable didn't work)
		
		// Shows the claim text with a half-transparent font and ignores input.
		UINode buttonNotAvailable = UIButton.Create(buttons, "button_not_available", buttons.RectInLCS, true, false, true, ButtonTakeText, notAvailStyle);
		buttonNotAvailable.IgnoreEvents = true;
		buttonNotAvailable.gameObject.SetActive(m_State == State.NotAvailable);
	}
	
	private string Amount
	{
		get
		{
			// Returns an empty string when no prize is set; otherwise the text is looked up under
			// the prize's CaptionBig in the "DAILY_BONUS" group.
			if (m_Item != null)
			{
				return Language.Get(m_Item.CaptionBig, "DAILY_BONUS", true , m_Item.CaptionBig);
			}
			else
			{
				return string.Empty;
			}
		}
	}
	
	private string FlagText
	{
		get
		{
			return Language.Format("DAILY_BONUS_MARAPHON_DAY", m_Item.Level).ToUpperInvariant();
		}
	}
	
	private string ButtonTakenText
	{
		get
		{
			return Language.Get("DAILY_BONUS_MARAPHON_COLLECTED").ToUpperInvariant();
		}
	}
	
	private string ButtonTakeText
	{
		get
		{
			return Language.Get("DAILY_BONUS_MARAPHON_CLAIM_BONUS").ToUpperInvariant();
		}
	}
	
	private string ButtonTomorrowText
	{
		get
		{
			return Language.Get("DAILY_BONUS_TOMORROW").ToUpperInvariant();
		}
	}
	
	private UIStyle FlagStyle
	{
		get
		{
			return UIRender.GetStyle("daily_bonus_flag");
		}
	}
	
	private UIStyle FlagTakenStyle
	{
		get
		{
			return UIRender.GetStyle("daily_bonus_flag_off");
		}
	}
	
	private UIStyle FlatTextStyle
	{
		get
		{
			return UIRender.GetStyle("daily_bonus_flag_text");
		}
	}
	
	private UIStyle CheckMarkStyle
	{
		get
		{
			return UIRender.GetStyle("daily_bonus_check_mark");
		}
	}
	
	private UIStyle AmountStyle
	{
		get
		{
			return UIRender.GetStyle("daily_bonus_amount");
		}
	}
	
	private UIStyle AmountGlowStyle
	{
		get
		{
			return UIRender.GetStyle("daily_bonus_amount_glow");
		}
	}
	
	private void StartAnimationIdle()
	{
		// Guard needed because this runs again from the animation completion callback, after which
		// the card or animator may already be gone.
		if (ExtensionUINode.IsNULL(this) || ExtensionUINode.IsNULL(m_Animator))
		{
			return;
		}
		
		// The completion delegate calls this method again, so the idle animation loops until the
		// claim is pressed or the state is not Available.
		if (m_State == State.Available && !m_ClaimButtonPressed)
		{
			m_Animator.Play(UIRender.GetAnimation("DailyBonusItemIdle"), delegate { m_SoundStore.PlaySfx2D("idle", -1, true); }, delegate { StartAnimationIdle(); });
		}
	}
	
	private void StartAnimationClaim()
	{
		// The finish callback is passed as the completion handler, so the caller is notified only
		// after the claim animation ends.
		m_Animator.Play(UIRender.GetAnimation("DailyBonusItemClaim"), delegate { m_SoundStore.PlaySfx2D("claim", -1, true); }, m_OnClaimFinished);
	}
	
	private void OnButtonClaimPressed()
	{
		// Blocks repeat clicks, and the flag keeps StartAnimationIdle from restarting when an idle
		// pass completes.
		m_ClaimButton.IgnoreEvents = true;
		m_ClaimButtonPressed = true;
		StartAnimationClaim();
	}
	
	private IEnumerator TimerTick(UIButton _ButtonToUpdate)
	{
		System.TimeSpan timeLeft = Account.instance.MarathonInfo.TimeBeforeAvailable;
		// The time is re-read on every pass, so the loop ends as soon as MarathonInfo reports no
		// time left.
		while (timeLeft > System.TimeSpan.Zero)
		{
			timeLeft = Account.instance.MarathonInfo.TimeBeforeAvailable;
			// Only the Hours, Minutes and Seconds components are shown, so days are dropped: 1 day
			// 2:03:04 displays as "02:03:04".
			_ButtonToUpdate.Text = string.Format("{0:00}:{1:00}:{2:00}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
			yield return new WaitForSeconds(1.0f);
		}
		
		// Runs once, after the loop ends, and only if a callback was supplied.
		if (m_OnTimerExpired != null)
		{
			m_OnTimerExpired();
		}
	}
}
