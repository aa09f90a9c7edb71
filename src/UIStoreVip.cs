/*
 * Shows the VIP store panel. Create lays out a logo, a description, a horizontal screenshot
 * gallery picked by screen aspect, a loader in the middle button slot and a status line, then asks
 * PaymentManager for products. When they arrive, up to three VIP tiers get buy buttons in fixed
 * slots, each starting a purchase. Update rewrites the status when VIP state or remaining days
 * change. Disabling removes the panel and flags it for nulling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class UIStoreVip : UINode
{
	private enum AspectType
	{
		iPhone4,
		iPhone5,
		iPad
	}

	/// <summary>
	/// Matches the three button slots and three titles, which bound how many products get buttons.
	/// </summary>
	private const int MAX_ITEMS_COUNT = 3;
	private const float GAP = 4f;

	private UIDraggable m_ScreensView;
	private AspectType m_Aspect;
	private UINode m_Loader;
	private UIText m_VipStatusText;
	/// <summary>
	/// Set on disable; IsNeedToBeNULL reports it so the removed view counts as gone.
	/// </summary>
	private bool m_IsDestroyed;

	/// <summary>
	/// Last shown values, compared in Update so the text is rewritten only on a change.
	/// </summary>
	private bool m_VipEnabled;
	private int m_DaysRemaining;

	private readonly List<Rect> m_ButtonsRects = new List<Rect>();

	private readonly string[] m_IPhone4Screens = new[]
	{
		"store_vip_screen_iphone4_3",
		"store_vip_screen_iphone4_2",
		"store_vip_screen_iphone4_1"
	};
	private readonly string[] m_IPhone5Screens = new[]
	{
		"store_vip_screen_iphone5_1",
		"store_vip_screen_iphone5_2",
		"store_vip_screen_iphone5_3"
	};

	public static UIStoreVip Create(UINode _Parent, string _ID, Rect _Rect)
	{
		var view = UITools.CreateObject<UIStoreVip>(_Parent, _ID);
		view.Create (_Rect);
		return view;
	}

	private bool VipEnabled
	{
		get { return VipManager.instance.VipEnabled; }
	}

	private int DaysRemaining
	{
		// Floors the quotient by 86400, e.g. 200000 gives 2 and -1 gives -1.
		get { return (int)Math.Floor(Account.instance.Info.VipExpires / 86400.0); }
	}

	protected override void DoEnable()
	{
		base.DoEnable();

		StatisticManager.LogOpenStore(StoreItem.ItemType.VIP);
	}

	private void Update()
	{
		// Rewrites the status only when the VIP flag or the day count differs from what was last
		// shown.
		var _DaysRemaining = DaysRemaining;
		if (_DaysRemaining != m_DaysRemaining
		    || m_VipEnabled != VipEnabled)
		{
			UpdateVipStatusText(VipEnabled, _DaysRemaining);
		}
	}

	protected override void DoDisable()
	{
		base.DoDisable();

		// Removes the panel as soon as it is disabled, then flags it.
		Remove(0f);

		m_IsDestroyed = true;
	}

	protected override void DoAwake()
	{
		base.DoAwake();

		// CreateScreensGallery reads m_Aspect, so it must be set before the gallery is built.
		m_Aspect = CalculateAspectType();
	}

	protected override void DoDestroy()
	{
		base.DoDestroy ();

		// Frees assets no longer referenced once the panel is gone.
		Resources.UnloadUnusedAssets();
	}

	public override bool IsNeedToBeNULL()
	{
		return base.IsNeedToBeNULL() || m_IsDestroyed;
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		// Three right-aligned 260×90 slots at 71, 188 and 306 below the top, in tier order.
		m_ButtonsRects.Add(new Rect(RectInLCS.xMax - 270f, RectInLCS.y + 90f - 19f, 260f, 90f));
		m_ButtonsRects.Add(new Rect(RectInLCS.xMax - 270f, RectInLCS.y + 207f - 19f, 260f, 90f));
		m_ButtonsRects.Add(new Rect(RectInLCS.xMax - 270f, RectInLCS.y + 325f - 19f, 260f, 90f));

		var _LogoStyle = UIRender.GetStyle("store_vip_logo");
		var _LogoRect = new Rect(
			RectInLCS.x,
			RectInLCS.y - 10f,
			_LogoStyle.SpriteSize.width,
			_LogoStyle.SpriteSize.height);

		UIImage.Create(this, "Logo", _LogoRect, _LogoStyle);

		UIText.Create(this,
			"Description",
			new Rect(RectInLCS.x + 135f, RectInLCS.y - 10f, RectInLCS.width - 180f, 72f),
			Language.Format("STORE_VIP_DESCRIPTION", AppConfig.CLUB_NAME),
			UIRender.GetStyle("store_vip_description"));

		UIUtils.CreateInnerFrame(this,
			new Rect(RectInLCS.x + 10f, RectInLCS.y + 66f, RectInLCS.width - 300f, 340f),
			(_Area) => CreateScreensGallery(this, _Area));

		// The loader fills the middle slot until the first buy button is created.
		m_Loader = UILoader.Create(this, "Loader", m_ButtonsRects[1], string.Empty);

		// Placed 19 below the panel's bottom edge.
		m_VipStatusText = UIText.Create(this,
			"VipStatus",
			new Rect(
				RectInLCS.x + 15f,
				RectInLCS.yMax + 19f,
				600f,
				38f),
			string.Empty,
			UIRender.GetStyle("store_vip_status"));

		UpdateVipStatusText(VipEnabled, DaysRemaining);
		
		// Without a PaymentManager no products are requested, so no buttons appear and the loader
		// stays.
		if (PaymentManager.Instance != null)
		{
			PaymentManager.Instance.Request(ProductListReceived);
		}
	}

	private void UpdateVipStatusText(bool _VipEnabled, int _DaysRemaining)
	{
		m_VipEnabled = _VipEnabled;
		m_DaysRemaining = _DaysRemaining;
		if (m_VipStatusText.IsNotNULL())
		{
			m_VipStatusText.Text = _VipEnabled
				? Language.Format("STORE_VIP_STATUS_VIP", _DaysRemaining)
				: Language.Get("STORE_VIP_STATUS_NOT_VIP");
		}
	}

	private void CreateScreensGallery(UINode _Node, Rect _Rect)
	{
		m_ScreensView = UIDraggable.Create(_Node, "ScreensView", _Rect, new Vector2(1f, 0f), UIDraggable.DraggableBehavior.None);
		
		UIScrollView.Create(_Node,
			"scroll_view",
			_Rect,
			m_ScreensView,
			new Vector2(0f, 10f),
			UIScrollView.Oreintation.Horizontal);

		var _ImageOffsetX = 2f;
		string[] _ScreenStyles = null;

		// iPad reuses the iPhone4 screens; the null check below logs and builds no pages if none
		// matched.
		switch (m_Aspect)
		{
			case AspectType.iPhone4:
				_ScreenStyles = m_IPhone4Screens;
				break;

			case AspectType.iPhone5:
				_ScreenStyles = m_IPhone5Screens;
				break;

			case AspectType.iPad:
				_ScreenStyles = m_IPhone4Screens;
				break;
		}

		if (_ScreenStyles == null)
		{
			Print.LogError("screenStyles is NULL");
			return;
		}

		for (var _Index = 0; _Index < _ScreenStyles.Length; _Index++)
		{
			UIStyle _ImageStyle;
			Rect _ImageRect;
			GetRectAndStyle(_ScreenStyles, _Index, _ImageOffsetX, out _ImageStyle, out _ImageRect);

			UIImage.Create(m_ScreensView.Movable, "page_" + _Index, _ImageRect, _ImageStyle);

			// Each page starts 4 after the previous one and the first sits at 2, e.g. widths of
			// 300 give 2, 306 and 610.
			_ImageOffsetX += _ImageStyle.SpriteSize.width + 4f;
		}

		// Sizes the movable content to its pages so dragging stops at the last page; clipping
		// hides pages outside the view.
		m_ScreensView.Movable.ApplyBoundChildRectToSelf();
		m_ScreensView.EnableAttribute(UIAttributeClipping.ID);
	}

	/// <summary>
	/// A screen of the gallery at its sprite's size, at the given x and centred in the gallery's
	/// height.
	/// </summary>
	private void GetRectAndStyle(string[] _ScreenStyles, int _Index, float _OffsetX, out UIStyle _Style, out Rect _Rect)
	{
		_Style = UIRender.GetStyle(_ScreenStyles[_Index]);
		UISize size = _Style.SpriteSize;
		_Rect = new Rect(_OffsetX, 0.5f * (m_ScreensView.RectInLCS.height - size.height), size.width, size.height);
	}

	private void CreateBuyButtons(List<StoreTier> _Products)
	{
		// Titles are fixed by index, so whichever product comes first gets the 30-day title.
		var _ButtonTitles = new List<string>
		{							
			Language.Format("STORE_VIP_X_DAYS", 30),
			Language.Format("STORE_VIP_X_DAYS", 90),
			Language.Format("STORE_VIP_X_DAYS", 180)
		};

		for (var _Index = 0; _Index < Mathf.Min(_Products.Count, MAX_ITEMS_COUNT); _Index++)
		{
			// Drops the loader before the first button takes its place.
			if (m_Loader.IsNotNULL())
			{
				m_Loader.Remove(-1f);
			}

			CreateBuyButton(_Index, m_ButtonsRects[_Index], _ButtonTitles[_Index], _Products[_Index]);
		}
	}

	private void CreateBuyButton(int _Index, Rect _Rect, string _Text, StoreTier _StoreItem)
	{
		var _BackStyle = UIRender.GetStyle("store_vip_buy_button");

		UIButton.Create(this,
			"BuyButton" + _Index,
			_Rect,
			true,
			true,
			false,
			_Text,
			_Node =>
			{
				var _InnerFrameStyle = UIRender.GetStyle("store_vip_buy_button_inner_frame");

				// The price block sits 30 in from each side and 45 below the button top, 35 high.
				var _PriceRect = new Rect(
					_Node.RectInLCS.x + 30f,
					_Node.RectInLCS.y + 45f,
					_Node.RectInLCS.width - 60f,
					35f);

				var _BackgroundStyle = UIRender.GetStyle("store_vip_buy_button_inner_block");
				var _BackgroundRect = _PriceRect;
				var _BackgroundImage = UIImage.Create(_Node, "BuyButtonPrice", _BackgroundRect, _BackgroundStyle);

				// Draws the inner frame with its padding around the price block.
				UIResizableNode.Create(_BackgroundImage, "ResizableNode", _BackgroundImage.RectInLCS, _ResNode => UIImage.Create(
					_ResNode,
					"BuyButtonInnerFrame",
					_InnerFrameStyle.AddPaddingToRect(_ResNode.RectInLCS),
					_InnerFrameStyle));

				var _TextStyle = UIRender.GetStyle("store_vip_buy_button_price");
				UIText.Create(_BackgroundImage, "BuyButtonPrice", _BackgroundImage.RectInLCS, _StoreItem.Price, _TextStyle);
			},
			_BackStyle,
			() =>
			{
				// PaymentManager is checked again at tap time, since it may be gone by then.
				if (PaymentManager.Instance != null)
				{
					PaymentManager.Instance.Purchase(_StoreItem);
				}
			},
			UIButtonHoverModificator.AppearingEffect);
	}

	private AspectType CalculateAspectType()
	{
		// Adds 0.05 tolerance to width/height, e.g. a 1.78 ratio gives iPhone5, 1.5 gives iPhone4
		// and 1.33 gives iPad.
		var _A = UICamera.width / UICamera.height + 0.05f;

		if (_A > 1.775f)
		{
			return AspectType.iPhone5;
		}

		if (_A > 1.5f)
		{
			return AspectType.iPhone4;
		}

		return AspectType.iPad;
	}

	private void ProductListReceived(PaymentManager.StoreData _StoreData)
	{
		// The product list can arrive after the view is gone; it then returns without creating
		// buttons.
		if (this.IsNULL())
		{
			return;
		}

		var _StoreTiers = _StoreData.GetStoreTiers<StoreTier>(
			StoreItem.ItemType.VIP);

		Print.Log("ProductListReceived " + _StoreTiers.Count);

		// With no VIP tiers the loader stays and no buttons appear.
		if (_StoreTiers.Count > 0)
		{
			CreateBuyButtons(_StoreTiers);
		}
	}
}
