/*
 * Shows a player's current gift as a web image, or a default gift button when there is none. A
 * delegate given at creation is polled in Update. The gift's TypeID is looked up in the shop, and
 * the result decides which of the two nodes is active, whether the icon is mirrored, and when a
 * new icon request goes out. Create stores the delegate and callbacks, builds the child nodes,
 * then runs Update once so the first state is shown at once.
 */
using System;
using UnityEngine;

public class UIPlayerGift : UINode
{
    public delegate Gift PrefetchGift();

    /// <summary>
    /// Source of the gift to show; may return null, which means "no gift" everywhere below.
    /// </summary>
    private PrefetchGift m_GetProperty;

    private UINode m_DefGift;
    private UINode m_CurGift;
	private UIWebImage m_CurGiftImage;
	private bool m_Flip = false;
    private Action m_OnClick = null;
    /// <summary>
    /// TypeID of the gift whose icon was last requested, or the empty string for no gift. It starts
    /// as null, so the first Update always issues a request, even when there is no gift (empty !=
    /// null).
    /// </summary>
    private string m_PrevGiftID;

    public static UIPlayerGift Create(UINode _Group, string _ID, Rect _Rect, PrefetchGift _GetPropertyDelegate, Action _OnClick, bool _Flip = false, bool _EnableGiftButton = true)
    {
        var node = UITools.CreateObject<UIPlayerGift>(_Group, _ID);
		node.Create(_Rect, _GetPropertyDelegate, _OnClick, _Flip, _EnableGiftButton);
        return node;
    }

    /// <summary>
    /// Picks the HD or standard style for the default gift button from AppConfig.IS_HD.
    /// </summary>
    public static UIStyle GiftStyle
    {
        get
		{
			return AppConfig.IS_HD ? UIRender.GetStyle("game_opponent_gift_hd") :
			                         UIRender.GetStyle("game_opponent_gift");
		}
    }

	/// <summary>
	/// The setter only stores the value; the next Update applies it through ChangeReflectType, and
	/// only while the gift has a shop item.
	/// </summary>
	public bool Flip
	{
		get
		{
			return m_Flip;
		}

		set
		{
			m_Flip = value;
		}
	}

    /// <summary>
    /// Both flags start from EnableGifts, so with no delegate both nodes simply follow the account
    /// setting. With gifts disabled, both nodes are hidden.
    /// </summary>
    private void Update()
    {
		var enableDefGift = Account.instance.EnableGifts;
		var enableCurGift = Account.instance.EnableGifts;

		if(m_GetProperty != null && Account.instance.EnableGifts)
		{
			var gift = m_GetProperty();
			// An unknown TypeID yields a null item and is treated the same as having no gift. With
			// no item, flippable is true, but it is unused in that case.
			var item = gift != null ? ShopManager.instance.GetItemByTypeID( gift.TypeID ) : null;
			var flippable = item == null || item.Flippable;

			if (m_CurGift.IsNotNULL())
			{
				// Example: a gift whose TypeID is found in the shop shows m_CurGift and hides
				// m_DefGift; a null gift or unknown item does the reverse.
				enableCurGift = item != null;

				if(item != null)
					ChangeReflectType( flippable && m_Flip ? UIReflectType.Horizontal : UIReflectType.None );
			}

			if (m_DefGift.IsNotNULL())
			{
				enableDefGift = item == null;
			}

			if(m_CurGiftImage.IsNotNULL())
			{
				string giftId = gift != null ? gift.TypeID : string.Empty;

				// Requesting only on a change keeps the image from being reloaded every frame
				// while the same gift stays.
				if (giftId != m_PrevGiftID) 
				{
					m_PrevGiftID = giftId;
					m_CurGiftImage.ImageRequest = GetImageRequst();
				}
			}
		}

		if (m_CurGift.IsNotNULL())
		{
            m_CurGift.gameObject.SetActive(enableCurGift);
		}

		if (m_DefGift.IsNotNULL())
		{
			m_DefGift.gameObject.SetActive(enableDefGift);
		}
    }

	/// <summary>
	/// Reloads the icon only when the reflect mode actually changes. It also syncs m_PrevGiftID, so
	/// the following Update does not request the same icon again.
	/// </summary>
	void ChangeReflectType(UIReflectType _ReflectType)
	{
		if (m_CurGiftImage.IsNotNULL() && _ReflectType != m_CurGiftImage.ReflectType)
		{
			m_CurGiftImage.ChangeReflectType(_ReflectType);

			var gift = m_GetProperty();
			m_PrevGiftID = gift != null ? gift.TypeID : string.Empty;
			m_CurGiftImage.ImageRequest = GetImageRequst();
		}
	}

    /// <summary>
    /// Resolves gift to shop item to icon style. Null is returned when there is no gift or no
    /// matching shop item.
    /// </summary>
    UIStyle GetImageRequst()
    {
        Gift gift = m_GetProperty();
        if (gift != null)
        {
            ShopItem item = ShopManager.instance.GetItemByTypeID(gift.TypeID);
            if (item != null)
            {
                return AtlasManager.instance.PrefetchStoreItemIcon(item.Icon, false);
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

	void Create(Rect _Rect, PrefetchGift _GetProperty, Action _OnClick, bool _Flip, bool _EnableGiftButton)
    {
        // Base Create must come first because RectInLCS, used for every child below, depends on
        // it.
        this.Create(_Rect);

        this.m_GetProperty = _GetProperty;
        this.m_OnClick = _OnClick;
		this.m_Flip = _Flip;

		if(_EnableGiftButton)
		{
			// The default button and its click handler exist only when the gift button is enabled.
			// A null m_OnClick is logged rather than invoked.
			this.m_DefGift = UIButton.Create(this, "defgift", this.RectInLCS, "", GiftStyle, delegate()
	        {
				if (this.m_OnClick != null)
				{
					m_OnClick();
				}
				else
				{
					Print.LogError("m_OnClick is null!");
				}
	        }, UIButtonHoverModificator.DarkeningEffect);
		}

        // The container is always created; the image, badge and buy button are its children, so
        // hiding it in Update hides all of them together.
        this.m_CurGift = UINode.Create(this, "current_gift_container", this.RectInLCS, false);
		this.m_CurGiftImage = UIWebImage.Create(m_CurGift, "curgift", this.RectInLCS, GetImageRequst(), false, true, UIScaleMode.ScaleToFit, m_Flip ? UIReflectType.Horizontal : UIReflectType.None, UIWebImage.FadeAnimationType.FADE_IN_FADE_OUT);

		// The daily bonus badge is decided only here, from the gift at creation time; Update never
		// adds or removes it. It sits 4 units inside the top-right corner with a zero-size rect.
		Gift gift = m_GetProperty();
		if (gift != null && gift.IsDailyBonus)
		{
			// daily bonus badge
			UIImage.Create(m_CurGift, "daily_bonus_badge", new Rect(RectInLCS.xMax - 4.0f, RectInLCS.yMin + 4.0f, 0.0f, 0.0f), UIRender.GetStyle("daily_bonus_gift_badge"));
		}

		if(_EnableGiftButton)
		{
			// A transparent button over the current gift, so clicking an existing gift also calls
			// m_OnClick (silently skipped when null).
			UIButton.Create(m_CurGift, "button_buygift", this.RectInLCS, "", UIStyle.none, delegate()
			{
				if(m_OnClick != null)
				{
					m_OnClick();
				}
			}, null);
		}

        // Sets the initial visibility and icon without waiting for the first frame.
        Update();
    }
}
