/*
 * Builds a lobby sale banner for one store tier, laid out in a 492-unit-tall design space and
 * scaled to the banner's actual height. Create stores the tier, welcome bonus, skin and close
 * callback, builds every child node, then registers the banner with the statistic watchers.
 * DoDestroy undoes that registration and the VIP skin subscription. Because the VIP skin changes
 * the background, rays and timer styles, both DoEnable and the VIP skin event clear the children
 * and rebuild the whole banner. Clicks on the banner area or the close button are logged; the area
 * and buy buttons open the store page with this tier selected.
 */
using UnityEngine;

public class UIStoreTierSaleBanner : UIStoreItemView, AdvertisingManager.IBanner
{
	private StoreTier m_Item;
	private WelcomeBonus m_WelcomeBonus;
	private UIStoreSkin m_Skin;
	private System.Action m_Close;
	/// <summary>
	/// Ratio of the current height to the 492-unit reference; a 246-high banner gives 0.5, so the
	/// 200-unit icon becomes 100.
	/// </summary>
	private float BannerVerticalScale
	{
		get
		{
			return RectInLCS.height / 492f;
		}
	}

	public UINode BannerNode
	{
		get
		{
			return this;
		}
	}

	/// <summary>
	/// Always reports true to the advertising banner interface.
	/// </summary>
	public bool IsLoaded
	{
		get
		{
			return true;
		}
	}

	public static UIStoreTierSaleBanner Create (UINode _Parent, string _ID, Rect _Rect, StoreTier _Item, WelcomeBonus _WelcomeBonus, System.Action _Close)
	{
		UIStoreTierSaleBanner viewItem = UITools.CreateObject<UIStoreTierSaleBanner>(_Parent, _ID);
		viewItem.Create(_Rect, _Item, _WelcomeBonus, _Close);

		return viewItem;
	}

	protected override void DoAwake ()
	{
		base.DoAwake();
		// Paired with the unsubscription in DoDestroy so the manager keeps no handler on a
		// destroyed banner.
		VipManager.instance.OnVipSkinEnable += OnVipSkinChanged;
	}

	protected override void DoEnable ()
	{
		base.DoEnable();
		// Rebuilds with the current VIP skin state on each enable; OnVipSkinChanged does nothing
		// until Create has set the tier.
		OnVipSkinChanged();
	}

	protected override void DoDestroy ()
	{
		base.DoDestroy();
		StatisticManager.instance.UnregisterBannerFromStatisticWatchers(this);
		VipManager.instance.OnVipSkinEnable -= OnVipSkinChanged;
	}

	private void Create (Rect _Rect, StoreTier _Item, WelcomeBonus _WelcomeBonus, System.Action _Close)
	{
		base.Create (_Rect);

		m_Item = _Item;
		m_WelcomeBonus = _WelcomeBonus;
		// The skin is picked by item type and supplies the description styles and buy button
		// style.
		m_Skin = UIStoreSkin.Create(m_Item.Type);
		m_Close = _Close;
		CreateBanner();
		// Registered only after the content exists; DoDestroy removes the registration.
		StatisticManager.instance.RegisterBannerInStatisticWatchers(this);
	}

	private void CreateBanner ()
	{
		if (m_Item == null)
		{
			return;
		}
		//add background for temp banner
		UIImage.Create(this, "background",
			RectInLCS,
			m_Item.Type == StoreItem.ItemType.COINS?
				UIRender.GetStyle("store_banner_bg_gold"):
				VipManager.instance.VipSkinEnabled?
					UIRender.GetStyle("store_banner_bg_vip"):
					UIRender.GetStyle("store_banner_bg"));
		//add rays for the background above
		UIImage.Create(this, "rays",
			RectInLCS,
			m_Item.Type == StoreItem.ItemType.COINS?
				UIRender.GetStyle("store_banner_rays_gold"):
				VipManager.instance.VipSkinEnabled?
					UIRender.GetStyle("store_banner_rays_vip"):
					UIRender.GetStyle("store_banner_rays"));
		//add tile above the main background
		UIImage.Create(this, "tile",
			RectInLCS,
			UIRender.GetStyle("button_tile_2"));

		string titleText;
		// Title by progress: no bonus flag gives TITLE_0, BonusCur up to ProgressiveLevel gives
		// TITLE_1, BonusCur at BonusMax gives TITLE_3, otherwise TITLE_2. With ProgressiveLevel 2
		// and BonusMax 5, BonusCur 2 gives TITLE_1, 3 gives TITLE_2, 5 gives TITLE_3.
		if(!HaveBonusFlag(m_Item, m_WelcomeBonus))
		{
			//show welcome banner
			titleText = Language.Get("STORE_BANNER_TITLE_0");
		} else if (m_Item.BonusCur <= m_Item.ProgressiveLevel)
		{
			//show get bonus
			titleText = Language.Get("STORE_BANNER_TITLE_1");
		} else if (m_Item.BonusCur == m_Item.BonusMax)
		{
			//show lucky banner
			titleText = Language.Get("STORE_BANNER_TITLE_3");
		} else
		{
			//show get more from progressive banner
			titleText = Language.Get("STORE_BANNER_TITLE_2");
		}
		// No title node is made when the lookup yields null or empty text.
		if (!string.IsNullOrEmpty(titleText))
		{
			titleText = titleText.ToUpperInvariant();

			UIStyle titleStyle = UIRender.GetStyle("store_banner_title");
			// A 10% margin on each side leaves 80% for the title, whose height comes from
			// CalcHeight so that wrapped lines fit.
			float horizontalOffset = RectInLCS.width * 0.1f;
			float width = RectInLCS.width - 2 * horizontalOffset;
			UIText.Create(this, "title",
				new Rect(
					horizontalOffset,
					BannerVerticalScale * 100f,
					width,
					titleStyle.CalcHeight(titleText, width)),
				titleText,
				titleStyle);
		}

		//add image above the main background
		float itemIconSize = BannerVerticalScale * 200; //item(icon) size is 200x200
		// The icon is centred, then raised by a fixed 10 units that do not scale.
		Rect itemIconRect = new Rect ((RectInLCS.width - itemIconSize) / 2, (RectInLCS.height - itemIconSize) / 2 - 10,
			itemIconSize, itemIconSize);

		CrtIcon(m_Item.Icon, itemIconRect);

		//icon rays image
		UIImage.Create(this, "stars",
			new Rect (itemIconRect.x, itemIconRect.y - itemIconRect.height * BannerVerticalScale * 0.2f, itemIconRect.width, itemIconRect.height),
			UIRender.GetStyle("store_banner_stars"));

		//add text above the main background
		if (HaveBonusFlag(m_Item, m_WelcomeBonus))
		{
			// The flag is 95% of the banner width, pushed right by 1 unit, starts 160 scaled units
			// above the bottom and is 88 scaled units tall.
			float width = RectInLCS.width * 0.95f;
			CreateBonusFlagView(m_Item, m_WelcomeBonus, new Rect (RectInLCS.width - width + 1, RectInLCS.height - BannerVerticalScale * 160, width, BannerVerticalScale * (44+44)), m_Skin);
		} else
		{
			UIStyle descStyle = new UIStyle(string.IsNullOrEmpty(m_Item.Background) ? m_Skin.DescTextStyle : m_Skin.ImageDescTextStyle);
			descStyle.Alignment = TextAnchor.MiddleCenter;
			// Font size follows the banner scale; for example, 24 at scale 0.5 becomes 12.
			descStyle.FontSize = Mathf.RoundToInt(BannerVerticalScale * descStyle.FontSize);
			// The description starts 12 scaled units above the icon's bottom and stops 82 scaled
			// units short of the banner bottom, clearing the buy button.
			CrtDesc(m_Item, new Rect(0, itemIconRect.yMax - BannerVerticalScale * 12, RectInLCS.width, RectInLCS.height - itemIconRect.yMax - BannerVerticalScale * 82), descStyle, true, 2f);
		}

		//add timer
		if (m_Item.SaleTimeout.TotalSeconds > 0)
		{
			// The timer appears only while sale time remains.
			CreateTimer();
		}

		// Covers the whole banner, so a click anywhere logs an area click and opens the Coins or
		// Chips page with this item selected.
		UIButton.Create (this, "button",
			RectInLCS,
			string.Empty,
			null,
			()=>{
				StatisticManager.LogTierSaleBannerStats(BannerStatsEventType.AREA_BTN_CLICKED, "lobby_center", m_Item.SaleTimeOver, m_Item.ItemID);
				MenuStore.Instantiate(m_Item.Type == StoreItem.ItemType.COINS ? UIStore.PageType.Coins : UIStore.PageType.Chips, StoreItem.SelectItemByID(m_Item.ItemID));
		});

		// Width is capped at 260, otherwise 70% of the banner; width 300 gives 210, width 400
		// gives 260. The buy button opens the same page without logging.
		float buttonWidth = Mathf.Min(260, RectInLCS.width * 0.7f);
		float buttonHeight = BannerVerticalScale * 50;
		UIButton.Create (this, "buy_button",
			new Rect (
				(RectInLCS.width - buttonWidth)/2,
				RectInLCS.height - buttonHeight - BannerVerticalScale * 16,
				buttonWidth,
				buttonHeight),
			true, true, true,
			Language.Get("DAILY_QUESTS_DIALOG_BUTTON_JUMP").ToUpperInvariant(),
			m_Skin.BuyButton,
			()=>{MenuStore.Instantiate(m_Item.Type == StoreItem.ItemType.COINS ? UIStore.PageType.Coins : UIStore.PageType.Chips, StoreItem.SelectItemByID(m_Item.ItemID));},
			UIButtonHoverModificator.AppearingEffect);

		// The frame is created after all content nodes.
		CreateFrame(m_Close);
	}

	private void CreateFrame(System.Action _Close)
	{
		// The frame style depends on whether a close callback was supplied.
		UIStyle frameStyle = UIUtils.GetWindowFrameStyle(_Close != null);
		UIFrame.Create(this, "frame",
			frameStyle.AddPaddingToRect(RectInLCS),
			frameStyle);
		// The close button is always created: it logs the click, then runs the callback only if
		// there is one.
		UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, frameStyle, () =>
		{
			StatisticManager.LogTierSaleBannerStats(BannerStatsEventType.CLOSE_BTN_CLICKED, "lobby_center", m_Item.SaleTimeOver, m_Item.ItemID);
			if (_Close != null) _Close();
		});
	}
	private void CreateTimer ()
	{
		UIStyle timerBgStyle;
		// Timer background by stage: 0 and up to ProgressiveLevel share bg_1; below BonusMax uses
		// bg_2, gold for every non-chips type; at or past BonusMax uses bg_3, with the VIP variant
		// only for chips under the VIP skin.
		if (m_Item.BonusCur == 0) //first time salestie
		{
			timerBgStyle = UIRender.GetStyle("store_timer_bg_1");
		} else if (m_Item.BonusCur <= m_Item.ProgressiveLevel) //showed this banner, but hasn't got progressive
		{
			timerBgStyle = UIRender.GetStyle("store_timer_bg_1");
		} else if (m_Item.BonusCur < m_Item.BonusMax) //showed this banner have got some progressive
		{
			timerBgStyle = m_Item.Type == StoreItem.ItemType.CHIPS? UIRender.GetStyle("store_timer_bg_2") : UIRender.GetStyle("store_timer_bg_2_gold");
		} else //showed this banner got max bonus
		{
			if (m_Item.Type == StoreItem.ItemType.CHIPS && VipManager.instance.VipSkinEnabled){
				timerBgStyle = UIRender.GetStyle("store_timer_bg_3_vip");
			} else {
				timerBgStyle = UIRender.GetStyle("store_timer_bg_3");
			}
		}
		// The timer is 210 by 70 scaled units, centred horizontally, and sits a fixed 8 units from
		// the top.
		Rect timerRect = new Rect (
			(RectInLCS.width - BannerVerticalScale * 210)/2,
			8f,
			BannerVerticalScale * 210, BannerVerticalScale * 70);
		UIImage.Create(this, "timer_background",
			timerRect,
			timerBgStyle);
		//add timer text
		float timerTextVerticalOffset = BannerVerticalScale * 10;
		// The text area is built from the timer rect using a RectOffs made from the 10 scaled-unit
		// offset.
		Rect timerTextRect = new RectOffs(
			timerTextVerticalOffset, -timerTextVerticalOffset,
			timerTextVerticalOffset, -timerTextVerticalOffset)
				.Add(timerRect);
		// Each digit is half as wide as it is tall; the delegate reads SaleTimeout on each call,
		// not once.
		UITimer.Create(this, "timer", timerTextRect, new UISize(timerTextRect.height/2, timerTextRect.height), () => m_Item.SaleTimeout, true);
	}

	private void OnVipSkinChanged ()
	{
		if (m_Item == null)
		{
			return;
		}
		// Clearing first keeps the rebuild from stacking duplicate children.
		RemoveAllNodes();
		CreateBanner();
	}

	#region Statistic
	public void OnWatched()
	{
		// Logs TIME_FINISHED with the tier's sale-over state and item ID.
		StatisticManager.LogTierSaleBannerStats(BannerStatsEventType.TIME_FINISHED, "lobby_center", m_Item.SaleTimeOver, m_Item.ItemID);
	}
	#endregion
}
