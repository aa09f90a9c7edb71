using System;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_IPHONE
using Facebook.Unity;
#endif
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using System.Security;

public class GUIHandStatus : UINode
{
	private class StateData
	{
		public BlackjackHandState State;

		public BlackjackDealerAnimator.Hand Hand;

		public double Win;

		public int DealerDraw;

		public bool HardHand;

		public bool OpponentsHand;

		public bool DealerHand
		{
			get
			{
				return this.DealerDraw > 0;
			}
		}

		public StateData(GUIHandStatus.StateData _Data)
		{
			if (_Data != null)
			{
				this.State = _Data.State;
				this.Hand = _Data.Hand;
				this.Win = _Data.Win;
				this.DealerDraw = _Data.DealerDraw;
				this.HardHand = _Data.HardHand;
				this.OpponentsHand = _Data.OpponentsHand;
			}
		}

		public StateData(BlackjackHandState _State, BlackjackDealerAnimator.Hand _Hand, double _Win, int _DealerDraw, bool _HardHand, bool _OpponentsHand)
		{
			this.State = _State;
			this.Hand = _Hand;
			this.Win = _Win;
			this.DealerDraw = _DealerDraw;
			this.HardHand = _HardHand;
			this.OpponentsHand = _OpponentsHand;
		}

		public void Log()
		{
			Print.LogError(string.Format("State: {0}. Hand: {1}, Win: {2}, DealerDraw: {3}, HardHand: {4}. OpponentsHand: {5}", new object[]
			{
				this.State,
				this.Hand,
				this.Win,
				this.DealerDraw,
				this.HardHand,
				this.OpponentsHand
			}));
		}
	}

	private const float SCALE_TIME = 0.2f;

	private const float FADE_IN_TIME = 0.2f;

	private const float VISIBILITY_FADE = 0.2f;

	private const float TEMP_SHOW_TIME = 0.7f;

	private const float BANNER_APPEAR_TIME = 0.5f;

	private const float UP_SCALE = 0.65f;

	private const float SHOW_BANNER_TIME = 0.2f;

	private const float JUMP_TIME = 0.2f;

	private const float OFFSET_JUMP = 0.5f;

	private const float STATUS_ATTENTION_TIME = 1f;

	private GUICardStatus m_CardStatus;

	private GUICardStatus m_CardStatusLeft;

	private GUICardStatus m_CardStatusRight;

	private Vector3 m_LastRealPos;

	private float m_StartFadeTime;

	private float m_BannerTargetSize;

	private float m_StartAnimateBannerTime;

	private float m_BannerMinSize;

	private float m_LastBannerW;

	private float m_PrevBannerPhase;

	private bool m_PrevLeft;

	private bool m_HideOnlyBanner;

	private float m_HideOnlyBannerStartTIme;

	private bool m_FadeDone;

	private Blackjack m_Bj;

	private GUIHandStatus.StateData m_State;

	private GUIHandStatus.StateData m_BeforeInvis;

	private UINode m_Content;

	private UIImage m_Banner;

	private UIText m_Status;

	private bool m_Visible = true;

	private bool m_Empty = true;

	private float m_AttentionStartTime = -1f;

	private bool CardStatusMode
	{
		get
		{
			return true;
		}
	}

	public bool Jump { get; set; }

	private float BannerHeight
	{
		get
		{
			bool isOpponentOrDealer = this.m_State != null && (this.m_State.OpponentsHand || this.m_State.DealerDraw > 0);
			if (AppConfig.IS_HD)
			{
				return (!isOpponentOrDealer) ? 50f : 46f;
			}
			return (!isOpponentOrDealer) ? 68f : 62f;
		}
	}

	public static GUIHandStatus Instantiate(Blackjack _Blackjack)
	{
		GUIHandStatus gUIHandStatus = UITools.CreateObject<GUIHandStatus>(_Blackjack.Miscellaneous.HandInfoRoot, "hand_info");
		gUIHandStatus.Create(_Blackjack.RectInLCS, _Blackjack);
		return gUIHandStatus;
	}

	private void Create(Rect _Rect, Blackjack _Blackjack)
	{
		base.Create(_Rect);
		this.m_Bj = _Blackjack;
		this.m_CardStatusRight = this.m_Bj.DealerAnimator.CreateCardStatusRight();
		this.m_CardStatusLeft = this.m_Bj.DealerAnimator.CreateCardStatusLeft();
		if (this.m_CardStatusRight != null)
		{
			this.m_CardStatusRight.gameObject.SetActive(false);
		}
		if (this.m_CardStatusLeft != null)
		{
			this.m_CardStatusLeft.gameObject.SetActive(false);
		}
		this.UpdateState(BlackjackHandState.NONE, null, -1.0, 0, false, false, true, false);
	}

	public void RemoveFlag(bool _Instant)
	{
		if (this.m_State == null)
		{
			return;
		}
		GUIHandStatus.StateData stateData = new GUIHandStatus.StateData(this.m_State);
		if (!this.m_Visible)
		{
			stateData = new GUIHandStatus.StateData(this.m_BeforeInvis);
		}
		stateData.Win = -1.0;
		this.UpdateState(stateData, _Instant, false);
	}

	public void SetVisibility(bool _Visible, bool _Instant)
	{
		if (_Visible == this.m_Visible)
		{
			return;
		}
		if (!_Visible)
		{
			this.m_BeforeInvis = new GUIHandStatus.StateData(this.m_State);
			if (this.m_State == null || this.m_State.Hand == null)
			{
				this.UpdateState(BlackjackHandState.NONE, null, -1.0, -1, false, false, _Instant, false);
			}
			else
			{
				this.UpdateState(BlackjackHandState.NONE, this.m_State.Hand, this.m_State.Win, this.m_State.DealerDraw, this.m_State.HardHand, this.m_State.OpponentsHand, _Instant, false);
			}
			this.m_Visible = false;
		}
		else
		{
			this.m_Visible = true;
			this.UpdateState(this.m_BeforeInvis, _Instant, false);
		}
	}

	public void SetState(BlackjackHandState _State, BlackjackDealerAnimator.Hand _Hand, bool _HardHand, bool _OpponentsHand, double _Win = -1.0, int _DealerDraw = -1, bool _ShowAttentionStatus = false)
	{
		this.UpdateState(_State, _Hand, _Win, _DealerDraw, _HardHand, _OpponentsHand, false, _ShowAttentionStatus);
	}

	public void UpdateScores(bool _Instant, bool _ForceBjFlag)
	{
		this.UpdateState(this.m_State, _Instant, _ForceBjFlag);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (this.m_CardStatusLeft != null)
		{
			UnityEngine.Object.DestroyImmediate(this.m_CardStatusLeft.gameObject);
		}
		if (this.m_CardStatusRight != null)
		{
			UnityEngine.Object.DestroyImmediate(this.m_CardStatusRight.gameObject);
		}
		if (this.m_Content.IsNotNULL())
		{
			this.m_Content.Remove(-1f);
		}
	}

	private void LateUpdate()
	{
		this.UpdatePos();
		this.AnimateBanner(Mathf.Clamp01((Time.time - this.m_StartAnimateBannerTime) / 0.2f));
		if (this.m_Content.IsNotNULL())
		{
			float fadePhase = Mathf.Clamp01((Time.time - this.m_StartFadeTime) / 0.2f);
			float alpha = (!this.m_Empty) ? fadePhase : (1f - fadePhase);
			this.m_Content.SetAlpha(alpha);
			if (this.m_CardStatus != null && this.m_CardStatus.gameObject.activeSelf)
			{
				this.m_CardStatus.SetAlpha(alpha);
			}
			if (Mathf.Approximately(1f, fadePhase) && !this.m_FadeDone)
			{
				this.m_FadeDone = true;
				if (this.m_Empty)
				{
					this.m_Content.Remove(-1f);
					if (this.m_CardStatus != null)
					{
						this.m_CardStatus.gameObject.SetActive(false);
					}
				}
				else if (this.CardStatusMode)
				{
					this.m_HideOnlyBanner = true;
					this.m_HideOnlyBannerStartTIme = Time.time;
				}
			}
			if (fadePhase >= 0.5f && this.Jump && !this.CardStatusMode)
			{
				float jumpPhase = Mathf.Clamp01((Time.time - this.m_StartFadeTime - 0.1f) / 0.2f);
				if (!this.m_Empty)
				{
					float jumpFactor = 1f;
					if (jumpPhase <= 0.5f)
					{
						jumpFactor = jumpPhase / 0.5f;
					}
					else
					{
						jumpFactor = 1f - (jumpPhase - 0.5f) / 0.5f;
					}
					float jumpOffset = -20f * jumpFactor;
					if (this.m_Content.IsNotNULL())
					{
						this.m_Content.Offset = new Vector2(this.m_LastRealPos.x, this.m_LastRealPos.y + jumpOffset);
					}
					if (Mathf.Approximately(1f, jumpPhase))
					{
						this.Jump = false;
					}
				}
			}
			if (this.m_HideOnlyBanner && Time.time - this.m_HideOnlyBannerStartTIme >= 1f)
			{
				float bannerFadePhase = Mathf.Clamp01((Time.time - this.m_HideOnlyBannerStartTIme - 1f) / 0.2f);
				if (this.m_Banner.IsNotNULL())
				{
					this.m_Banner.SetAlpha(1f - bannerFadePhase);
				}
				if (this.m_Status.IsNotNULL())
				{
					this.m_Status.SetAlpha(1f - bannerFadePhase);
				}
				if (Mathf.Approximately(1f, bannerFadePhase))
				{
					this.m_HideOnlyBanner = false;
					if (this.m_Banner.IsNotNULL())
					{
						UnityEngine.Object.DestroyImmediate(this.m_Banner.gameObject);
					}
					if (this.m_Status.IsNotNULL())
					{
						UnityEngine.Object.DestroyImmediate(this.m_Status.gameObject);
					}
				}
			}
		}
		if (!this.CardStatusMode && this.m_AttentionStartTime >= 0f && Time.time - this.m_AttentionStartTime > 1.2f)
		{
			this.m_AttentionStartTime = -1f;
			this.RemoveFlag(false);
		}
		if (this.m_Visible && this.m_PrevLeft != this.Left(this.m_State) && !this.m_Empty)
		{
			this.UpdateState(this.m_State, false, false);
		}
	}

	private void AnimateBanner(float _Phase)
	{
		if (Mathf.Approximately(_Phase, this.m_PrevBannerPhase))
		{
			return;
		}
		if (this.m_Banner.IsNotNULL())
		{
			this.m_LastBannerW = Mathf.Lerp(this.m_BannerMinSize, this.m_BannerTargetSize, _Phase);
			bool isMirrored = this.m_Banner.ImageStyle.StateNormal.ReflectType == UIReflectType.Horizontal;
			this.m_Banner.Rect = new Rect((!isMirrored) ? 0f : (-this.m_LastBannerW), this.m_Banner.Rect.y, this.m_LastBannerW, this.m_Banner.Rect.height);
			if (this.m_FadeDone && this.CardStatusMode && !this.m_HideOnlyBanner)
			{
				this.m_Banner.SetAlpha(_Phase);
			}
			if (Mathf.Approximately(1f, _Phase) && this.CardStatusMode)
			{
				this.m_HideOnlyBanner = true;
				this.m_HideOnlyBannerStartTIme = Time.time;
			}
		}
		if (this.m_Status.IsNotNULL())
		{
			this.m_Status.SetAlpha((!Mathf.Approximately(_Phase, 1f)) ? 0f : 1f);
		}
		this.m_PrevBannerPhase = _Phase;
	}

	private void UpdatePos()
	{
		if (this.m_Content.IsNotNULL())
		{
			if (!this.m_Empty)
			{
				this.m_LastRealPos = this.TargetCrd();
			}
			this.m_Content.Offset = this.m_LastRealPos;
		}
		this.UpdateCardPos(false);
	}

	private void UpdateCardPos(bool _Instant)
	{
		if (this.m_CardStatus != null && this.m_State != null && this.m_State.Hand != null && this.m_CardStatus.gameObject.activeSelf && this.m_State.Hand.CardsCount() > 0)
		{
			Card card = this.m_State.Hand.GetCard(0);
			if (card.ViewInHand)
			{
				this.m_CardStatus.Goto(this.m_State.Hand.CardsScoresPlace(this.m_CardStatus == this.m_CardStatusRight), _Instant);
				this.m_CardStatus.transform.eulerAngles = new Vector3(this.m_CardStatus.transform.eulerAngles.x, card.transform.rotation.eulerAngles.y, this.m_CardStatus.transform.eulerAngles.z);
			}
		}
	}

	private bool IsOpp()
	{
		return this.m_State != null && this.m_State.OpponentsHand;
	}

	private string GetWord(BlackjackHandState _State, double _Win)
	{
		string arg = (!this.CardStatusMode) ? Language.Get("BLACKJACK_BANNER_WIN", false, null) : Language.Get("BLACKJACK_BANNER_WIN_NO_VALUE", false, null);
		switch (_State)
		{
		case BlackjackHandState.SEVENS:
			if (_Win > 0.0)
			{
				return arg;
			}
			if (_Win < 0.0)
			{
				return Language.Get("BLACKJACK_BANNER_777", false, null);
			}
			return Language.Get("BLACKJACK_BANNER_DRAW", false, null);
		case BlackjackHandState.BJ_ROYAL:
			if (_Win > 0.0)
			{
				return arg;
			}
			if (_Win < 0.0)
			{
				return Language.Get("BLACKJACK_BANNER_BJ_ROYAL", false, null);
			}
			return Language.Get("BLACKJACK_BANNER_DRAW", false, null);
		case BlackjackHandState.BJ:
			if (_Win > 0.0)
			{
				return arg;
			}
			if (_Win < 0.0)
			{
				return Language.Get("BLACKJACK_BANNER_BJ", false, null);
			}
			return Language.Get("BLACKJACK_BANNER_DRAW", false, null);
		case BlackjackHandState.DEAL:
		case BlackjackHandState.PLAYING:
			return string.Empty;
		case BlackjackHandState.WIN:
			return arg;
		case BlackjackHandState.LOSE:
			return Language.Get("BLACKJACK_BANNER_LOSE", false, null);
		case BlackjackHandState.BUST:
			return Language.Get("BLACKJACK_BANNER_BUST", false, null);
		case BlackjackHandState.DRAW:
			return Language.Get("BLACKJACK_BANNER_DRAW", false, null);
		}
		return string.Empty;
	}

	private Vector3 TargetCrd()
	{
		if (this.m_State == null || this.m_State.Hand == null)
		{
			return new Vector3(-100f, -100f, 0f);
		}
		Vector3 worldPoint = this.m_State.Hand.GetHandStatusPos(this.BannerInRightCardCorner());
		return this.m_Bj.GUICamera.WorldToUIPoint(worldPoint);
	}

	private bool BannerInRightCardCorner()
	{
		if (this.m_State == null || this.m_State.Hand == null)
		{
			return true;
		}
		int place = this.m_State.Hand.Place;
		PlayerBlackjack playerBlackjack = this.m_Bj.GetPlayerByID(Account.instance.ID) as PlayerBlackjack;
		bool isSplit = this.m_State.Hand.HandDesc.IsSplitedHand();
		bool isFirstHand = this.m_State.Hand.HandDesc.IndexOfHandId(this.m_State.Hand.Id) == 0;
		if ((playerBlackjack == null && place == 1) || (playerBlackjack != null && playerBlackjack.PlaceIndex == place))
		{
			return !isSplit || isFirstHand;
		}
		if (playerBlackjack == null || playerBlackjack.PlaceIndex == 1)
		{
			if (place == 0)
			{
				return true;
			}
			if (place == 2)
			{
				return false;
			}
		}
		if (playerBlackjack != null)
		{
			if (playerBlackjack.PlaceIndex == 0)
			{
				return false;
			}
			if (playerBlackjack.PlaceIndex == 2)
			{
				return true;
			}
		}
		return true;
	}

	private int MaxStrength(BlackjackDealerAnimator.Hand _Hand, BlackjackHandState _State, int _DealerDraw, bool _HardHand)
	{
		string text = this.Strength(_Hand, _State, _DealerDraw, _HardHand);
		if (string.IsNullOrEmpty(text))
		{
			return 0;
		}
		string[] parts = text.Split(new char[]
		{
			'/'
		});
		return int.Parse(parts[parts.Length - 1]);
	}

	private string Strength(BlackjackDealerAnimator.Hand _Hand, BlackjackHandState _State, int _DealerDraw, bool _HardHand)
	{
		if (_Hand == null || _Hand.CardsCount() < 1)
		{
			return string.Empty;
		}
		int total = 0;
		int lowTotal = -1;
		List<Card> aces = new List<Card>();
		List<Card> otherCards = new List<Card>();
		foreach (Card current in _Hand.GetCards())
		{
			if (current.Info != null)
			{
				if (current.Info.Value == CardValue.Ace)
				{
					aces.Add(current);
				}
				else
				{
					otherCards.Add(current);
				}
			}
		}
		foreach (Card otherCard in otherCards)
		{
			if (otherCard.Info != null)
			{
				total += Mathf.RoundToInt((float)Mathf.Min(10, (int)otherCard.Info.Value));
			}
		}
		if (aces.Count > 0 && total + 11 + Mathf.RoundToInt(Mathf.Max(0f, (float)(aces.Count - 1))) <= 21)
		{
			lowTotal = total + aces.Count;
			total += 11 + Mathf.RoundToInt(Mathf.Max(0f, (float)(aces.Count - 1)));
		}
		else
		{
			total += aces.Count;
		}
		if (lowTotal == 21)
		{
			lowTotal = -1;
			total = 21;
		}
		if (_State == BlackjackHandState.BJ || _State == BlackjackHandState.BJ_ROYAL || _State == BlackjackHandState.SEVENS)
		{
			total = 21;
			lowTotal = -1;
		}
		if (_DealerDraw > 0)
		{
			int bestTotal = Mathf.RoundToInt((float)Mathf.Max(new int[]
			{
				Mathf.Max(total, lowTotal)
			}));
			if (bestTotal >= _DealerDraw)
			{
				total = bestTotal;
				lowTotal = -1;
			}
		}
		if (_HardHand)
		{
			lowTotal = -1;
		}
		if (lowTotal > 0 && total != 21)
		{
			return string.Format("{0}/{1}", lowTotal.ToString(), total.ToString());
		}
		return total.ToString();
	}

	private bool ShouldBeBanner(BlackjackHandState _State)
	{
		return _State != BlackjackHandState.NONE && _State != BlackjackHandState.PLAYING && _State != BlackjackHandState.DEAL;
	}

	private void UpdateState(GUIHandStatus.StateData _StateData, bool _Instant, bool _ForceBjFlag)
	{
		if (_StateData == null)
		{
			return;
		}
		this.UpdateState(_StateData.State, _StateData.Hand, _StateData.Win, _StateData.DealerDraw, _StateData.HardHand, _StateData.OpponentsHand, _Instant, _ForceBjFlag);
	}

	private void UpdateState(BlackjackHandState _State, BlackjackDealerAnimator.Hand _Hand, double _Win, int _DealerDraw, bool _HardHand, bool _OpponentsHand, bool _Instant, bool _ShowAttentionStatus)
	{
		BlackjackHandState state = _State;
		_ShowAttentionStatus &= !_Instant;
		if (!this.m_Visible)
		{
			this.m_BeforeInvis = new GUIHandStatus.StateData(_State, _Hand, _Win, _DealerDraw, _HardHand, _OpponentsHand);
			return;
		}
		this.m_HideOnlyBanner = false;
		_HardHand |= !(_State == BlackjackHandState.DEAL);
		int maxStrength = this.MaxStrength(_Hand, _State, _DealerDraw, _HardHand);
		this.m_State = new GUIHandStatus.StateData(_State, _Hand, _Win, _DealerDraw, _HardHand, _OpponentsHand);
		bool dealerDraws = _DealerDraw > 0;
		string word = this.GetWord(this.m_State.State, _Win);
		bool isAttentionState = GUIHandStatus.IsAttentionState(_State, dealerDraws);
		bool showWord = _Win >= 0.0 || (isAttentionState && _ShowAttentionStatus);
		if (dealerDraws && !isAttentionState)
		{
			word = string.Empty;
		}
		if (showWord)
		{
			word = string.Format(word, Utility.ToDisplayCurrencyString(_Win, true, false, false, true, false));
		}
		else
		{
			word = string.Empty;
		}
		bool hasStrength = this.m_State.State != BlackjackHandState.NONE && maxStrength != 0;
		bool hasWinWord = hasStrength && !string.IsNullOrEmpty(word) && _Win >= 0.0;
		string text = this.Strength(_Hand, _State, _DealerDraw, _HardHand);
		string scores = text;
		if (_DealerDraw > 0 && this.m_Bj.Session != null && (this.m_Bj.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Insurance && !this.CardStatusMode)
		{
			scores = ((!this.m_Bj.Spectate) ? Language.Get("ACE", false, null) : Language.Get("INSURANCE", false, null));
		}
		bool isEmpty = (!hasStrength && !hasWinWord) || this.m_State.State == BlackjackHandState.NONE || state == BlackjackHandState.NONE;
		bool left = false;
		if (this.m_State.Hand != null)
		{
			left = this.Left(this.m_State);
		}
		if (isEmpty == this.m_Empty && !this.m_Empty)
		{
			this.InitModel(word, scores, GUIHandStatus.GetStyle(this.m_State.State, this.m_State.OpponentsHand, this.m_State.DealerHand), this.m_State.State, left, this.m_State.OpponentsHand, this.m_State.DealerHand);
		}
		else
		{
			this.m_Empty = isEmpty;
			if (!this.m_Empty)
			{
				this.InitModel(word, scores, GUIHandStatus.GetStyle(this.m_State.State, this.m_State.OpponentsHand, this.m_State.DealerHand), this.m_State.State, left, this.m_State.OpponentsHand, this.m_State.DealerHand);
			}
			this.m_StartFadeTime = Time.time;
			this.m_FadeDone = false;
		}
		if (isAttentionState && _ShowAttentionStatus && !this.m_Empty)
		{
			this.m_AttentionStartTime = Time.time;
		}
		else
		{
			this.m_AttentionStartTime = -1f;
		}
	}

	private static bool IsAttentionState(BlackjackHandState _State, bool _Dealer)
	{
		return _State == BlackjackHandState.BJ || _State == BlackjackHandState.BJ_ROYAL || _State == BlackjackHandState.SEVENS || (_State == BlackjackHandState.BUST && _Dealer);
	}

	private static UIStyle GetStyle(BlackjackHandState _State, bool _Opponent, bool _Dealer)
	{
		string text = string.Empty;
		string dealerStyle = "blackjack_handstatus_banner_dealer";
		string royalStyle = "blackjack_handstatus_banner_royal";
		string lightBlueStyle = "blackjack_handstatus_banner_lightblue";
		switch (_State)
		{
		case BlackjackHandState.SEVENS:
		case BlackjackHandState.BJ_ROYAL:
			text = royalStyle;
			break;
		case BlackjackHandState.BJ:
			text = "blackjack_handstatus_banner_yellow";
			break;
		case BlackjackHandState.DEAL:
		case BlackjackHandState.PLAYING:
			if (_Opponent)
			{
				text = lightBlueStyle;
			}
			else
			{
				text = dealerStyle;
			}
			break;
		case BlackjackHandState.WIN:
			text = "blackjack_handstatus_banner_green";
			break;
		case BlackjackHandState.LOSE:
		case BlackjackHandState.BUST:
			if (_Dealer)
			{
				text = "blackjack_handstatus_banner_red";
			}
			else
			{
				text = royalStyle;
			}
			break;
		case BlackjackHandState.DRAW:
			if (_Opponent)
			{
				text = lightBlueStyle;
			}
			else
			{
				text = royalStyle;
			}
			break;
		}
		text += ((!AppConfig.IS_HD) ? string.Empty : "_hd");
		return UIRender.GetStyle(text);
	}

	private void InitModel(string _Status, string _Scores, UIStyle _BannerStyle, BlackjackHandState _State, bool _Left, bool _Opponent, bool _Dealer)
	{
		if (this.m_Content.IsNotNULL())
		{
			this.m_Content.Remove(-1f);
		}
		if (_BannerStyle == null)
		{
			if (this.m_CardStatus != null && this.m_CardStatus.gameObject.activeSelf)
			{
				this.m_CardStatus.gameObject.SetActive(false);
			}
			return;
		}
		bool isRight = this.CardStatusRight();
		if (this.CardStatusMode)
		{
			this.m_CardStatus = ((!isRight) ? this.m_CardStatusLeft : this.m_CardStatusRight);
		}
		if (this.m_CardStatus != null)
		{
			if (!this.m_CardStatus.gameObject.activeSelf)
			{
				this.m_CardStatus.gameObject.SetActive(true);
				this.UpdateCardPos(true);
			}
			this.m_CardStatus.UpdateStyle(_State, _Opponent, _Dealer);
			this.m_CardStatus.SetScores(_Scores.ToString());
		}
		_Status = _Status.ToUpperInvariant();
		bool noBanner = string.IsNullOrEmpty(_Status) && this.CardStatusMode;
		if (!string.IsNullOrEmpty(_Status))
		{
			_Scores = string.Empty;
		}
		float bannerHeight = this.BannerHeight;
		float width = _BannerStyle.CalcScreenWidth((!string.IsNullOrEmpty(_Status)) ? _Status : _Scores);
		UIStyle uIStyle = new UIStyle(_BannerStyle);
		if (_Left)
		{
			uIStyle.StateNormal.ReflectType = UIReflectType.Horizontal;
			uIStyle.Padding = new RectOffset(uIStyle.Padding.right, uIStyle.Padding.left, uIStyle.Padding.top, uIStyle.Padding.bottom);
		}
		this.m_BannerMinSize = Mathf.Max((float)uIStyle.Padding.horizontal, this.m_LastBannerW);
		if (this.CardStatusMode)
		{
			this.m_BannerMinSize = (float)uIStyle.Padding.horizontal;
		}
		if (!Mathf.Approximately(0f, width - this.m_BannerTargetSize) || this.CardStatusMode)
		{
			this.m_StartAnimateBannerTime = Time.time;
			this.m_PrevBannerPhase = -1f;
		}
		this.m_BannerTargetSize = width;
		UINode parent = (!string.IsNullOrEmpty(_Status)) ? this.m_Bj.Miscellaneous.HandInfoRootTop : this;
		this.m_Content = UINode.Create(parent, "hand_content", new Rect(0f, 0f, 0f, 0f), false);
		this.m_Content.RectInLCS = new Rect((!_Left) ? 0f : (-width), -bannerHeight, width, bannerHeight);
		if (!noBanner)
		{
			this.m_Banner = UIImage.Create(this.m_Content, "banner", this.m_Content.RectInLCS, uIStyle, false);
			if (!string.IsNullOrEmpty(_Scores))
			{
				UIText.Create(this.m_Content, "scores", this.m_Content.RectInLCS, _Scores, uIStyle, false, null);
			}
			if (!string.IsNullOrEmpty(_Status))
			{
				this.m_Status = UIText.Create(this.m_Content, "status", this.m_Content.RectInLCS, _Status, uIStyle, false, null);
			}
		}
		this.m_PrevLeft = _Left;
		this.UpdatePos();
		this.AnimateBanner(0f);
	}

	private bool CardStatusRight()
	{
		if (this.m_State == null || this.m_State.Hand == null)
		{
			return true;
		}
		return this.m_State.Hand.HandDesc.IndexOfHandId(this.m_State.Hand.HandDesc.HandId) < 1;
	}

	private bool Left(GUIHandStatus.StateData _State)
	{
		if (this.CardStatusMode)
		{
			return this.LeftCardsMode(_State);
		}
		return this.LeftNoCardsMode(_State);
	}

	private bool LeftCardsMode(GUIHandStatus.StateData _State)
	{
		if (_State == null || _State.Hand == null)
		{
			return false;
		}
		PlayerBlackjack playerBlackjack = this.m_Bj.GetPlayerByID(Account.instance.ID) as PlayerBlackjack;
		if (playerBlackjack == null || playerBlackjack.PlaceIndex == 1)
		{
			if (_State.Hand.Place == 0)
			{
				return false;
			}
			if (_State.Hand.Place == 2)
			{
				return true;
			}
			if (!_State.Hand.HandDesc.IsSplitedHand())
			{
				return false;
			}
			return _State.Hand.HandDesc.IndexOfHandId(_State.Hand.Id) != 0;
		}
		else
		{
			if (playerBlackjack.PlaceIndex == 0)
			{
				if (_State.Hand.Place != 0)
				{
					return true;
				}
				if (!_State.Hand.HandDesc.IsSplitedHand())
				{
					return false;
				}
				return _State.Hand.HandDesc.IndexOfHandId(_State.Hand.Id) != 0;
			}
			if (playerBlackjack.PlaceIndex == 2)
			{
				if (_State.Hand.Place != 2)
				{
					return false;
				}
				if (!_State.Hand.HandDesc.IsSplitedHand())
				{
					return false;
				}
				return _State.Hand.HandDesc.IndexOfHandId(_State.Hand.Id) != 0;
			}
			return false;
		}
	}

	private bool LeftNoCardsMode(GUIHandStatus.StateData _State)
	{
		if (_State == null || _State.Hand == null)
		{
			return false;
		}
		PlayerBlackjack playerBlackjack = this.m_Bj.GetPlayerByID(Account.instance.ID) as PlayerBlackjack;
		if (playerBlackjack == null)
		{
			if (_State.Hand.Place == 2)
			{
				return true;
			}
			if (_State.Hand.Place == 1)
			{
				int handIndex = _State.Hand.HandDesc.IndexOfHandId(_State.Hand.Id);
				if (handIndex == 1 && _State.Hand.HandDesc.IsSplitedHand())
				{
					return true;
				}
			}
			return false;
		}
		if (_State.Hand.Place == 3)
		{
			return playerBlackjack.PlaceIndex == 2;
		}
		if (playerBlackjack.PlaceIndex == 0)
		{
			if (_State.Hand.Place == 0)
			{
				int handIndex = _State.Hand.HandDesc.IndexOfHandId(_State.Hand.Id);
				if (handIndex == 1 && _State.Hand.HandDesc.IsSplitedHand())
				{
					return true;
				}
			}
			return false;
		}
		if (playerBlackjack.PlaceIndex == 1)
		{
			if (_State.Hand.Place == 2)
			{
				return true;
			}
			if (_State.Hand.Place == 1)
			{
				int handIndex = _State.Hand.HandDesc.IndexOfHandId(_State.Hand.Id);
				if (handIndex == 1 && _State.Hand.HandDesc.IsSplitedHand())
				{
					return true;
				}
			}
			return false;
		}
		if (playerBlackjack.PlaceIndex == 2)
		{
			if (_State.Hand.Place == 2 && _State.Hand.HandDesc.IndexOfHandId(_State.Hand.Id) == 0 && _State.Hand.HandDesc.IsSplitedHand())
			{
				return false;
			}
			return true;
		}
		return false;
	}
}
