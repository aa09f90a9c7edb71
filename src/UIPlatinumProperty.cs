/*
 * Shows a shop group's platinum item as a card with an icon, a name and description, a claim
 * button and a bar counting how many of the group's items the player owns. UpdateProperty
 * recalculates the owned properties and the unlocked and claimed flags, then rebuilds the icon,
 * info and progress containers from those fields. Each builder removes its previous container
 * first, so UpdateProperty can be called again to redraw the card. Clicking the icon opens a
 * property dialog, and the claim button sends a BuyGift packet. Both report success by passing the
 * platinum item to the success callback, and report failure by passing false to the failure
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIPlatinumProperty : UINode {

    private PlayerInfo m_Player;
    private ShopClass m_Group;
    private Property[] m_Property;
    private Property m_PlatinumProperty;

    private bool m_Unlocked;
    private bool m_Claimed;

    private Action<ShopItem> m_Success;
    private Action<bool> m_Failed;

    private UINode m_IconContainer;
    private UINode m_InfoContainer;
    private UINode m_ProgressContainer;

    /// <summary>
    /// Creates the node under _Parent, then runs the private Create, which stores the player and
    /// callbacks before the first UpdateProperty draws anything.
    /// </summary>
    public static UIPlatinumProperty Create(UINode _Parent, string _ID, Rect _Rect, PlayerInfo _Player, ShopClass _Group, Property[] _Property, Action<ShopItem> _Success, Action<bool> _Failed) {
        UIPlatinumProperty tResult = UITools.CreateObject<UIPlatinumProperty>(_Parent, _ID);
        tResult.Create(_Rect, _Player, _Group, _Property, _Success, _Failed);
        return tResult;
    }

    #region Info
    private ShopItem Item {
        get {
            return m_Group.PlatinumItem;
        }
    }

    /// <summary>
    /// Progress is the number of owned properties in the group and Target is the group's item
    /// count. The bar fill is Progress / Target, so owning 3 of 5 items draws a 0.6 bar.
    /// </summary>
    private float Progress {
        get {
            return m_Property.Length;
        }
    }

    private float Target {
        get {
            return m_Group.ItemsCount;
        }
    }

    private Rect IconContainerRect {
        get {
            return new Rect(20f, 18f, 180f, 180f);
        }
    }

    private Rect InfoContainerRect {
        get {
            // Starts 20 units right of the icon, which ends at x = 200, so x = 220 and 10 units
            // are left at the right edge. For a node 700 wide this gives a width of 470.
            return new Rect(IconContainerRect.xMax + 20f, IconContainerRect.y, RectInLCS.width - IconContainerRect.xMax - 30f, IconContainerRect.height);
        }
    }

    private Rect ProgressContainerRect {
        get {
            // Sits 135 below the top of the info area (y = 153), in line with the claim button
            // row.
            return new Rect(InfoContainerRect.x, InfoContainerRect.y + 135f, 128f, 40f);
        }
    }

    private Rect IconRect {
        get {
            return new Rect(0f, 0f, IconContainerRect.width, IconContainerRect.height);
        }
    }

    private UIStyle FrameStyle {
        get {
            return UIRender.GetStyle("property_image_frame_platinum");
        }
    }

    private UIStyle ProgressStyle {
        get {
            return UIRender.GetStyle("property_group_progress");
        }
    }

    private UISize ProgressSize {
        get {
            return ProgressStyle.GetSpriteSize(UIStyleStateType.Normal);
        }
    }

    private string DescriptionTitle {
        get {
            return m_Claimed ? Language.Get("PROPERTY_PLATINUM_DESC_COLLECTED") : Language.Get("PROPERTY_PLATINUM_DESC");
        }
    }
    
    private string ButtonTitle {
        get {
            return m_Claimed ? Language.Get("NOTIFICATION_BOX_COLLECTED") : Language.Get("PROPERTY_PLATINUM_BUTTON_GET");
        }
    }

    /// <summary>
    /// The attention style is used only while the item can be claimed, so the button's look always
    /// matches ButtonCondition.
    /// </summary>
    private UIStyle ButtonStyle {
        get {
            return m_Unlocked && !m_Claimed ? UIContentButton.ButtonType.AttentionRadial.ToStyle() : UIContentButton.ButtonType.DisabledRadial.ToStyle();
        }
    }
    
    private bool ButtonCondition {
        get {
            return m_Unlocked && !m_Claimed;
        }
    }
    #endregion

    #region Public
    /// <summary>
    /// m_Group, m_Property and the two flags must all be set before the three Create calls, because
    /// every builder reads them. The item counts as unlocked only when the owned group properties
    /// match the group's item array in length, and as claimed when the platinum property's Count is
    /// above zero.
    /// </summary>
    public void UpdateProperty(ShopClass _Group, Property[] _Property) {
        m_Group = _Group;
        m_Property = Property.GetPropertyByGroup(_Property, _Group);
        m_PlatinumProperty = Property.GetPropertyByTypeID(_Property, _Group.PlatinumItem.TypeID);
        m_Unlocked = m_Property.Length == _Group.Items.Length;
        m_Claimed = m_PlatinumProperty.Count > 0;
        CreateIcon();
        CreateInfo();
        CreateProgress();
    }
    #endregion

    #region Private
    private void Create(Rect _Rect, PlayerInfo _Player, ShopClass _Group, Property[] _Property, Action<ShopItem> _Success, Action<bool> _Failed) {
        Create(_Rect);
        m_Player = _Player;
        m_Success = _Success;
        m_Failed = _Failed;
        UpdateProperty(_Group, _Property);
    }

    private void CreateIcon() {
        if (m_IconContainer.IsNotNULL()) {
            m_IconContainer.Remove();
        }
        m_IconContainer = UINode.Create(this, "icon_container", IconContainerRect);
        UIWebImage.Create(m_IconContainer, "icon", IconRect, AtlasManager.instance.PrefetchStoreItemIcon(Item.Icon), true, true);
        // The dark half-transparent pattern and the lock image are drawn only while the item is
        // neither unlocked nor claimed.
        if (!m_Unlocked && !m_Claimed) {
            UIImage.Create(m_IconContainer, "foreground", IconRect, UIRender.GetStyle("white_pattern")).Color = new Color32(16, 16, 16, 128);
            UIImage.Create(m_IconContainer, "lock", IconRect, UIRender.GetStyle("property_platinum_locked"));
        }
        UIImage.Create(m_IconContainer, "frame", FrameStyle.AddPaddingToRect(IconRect), FrameStyle);
        // An invisible button covers the whole icon, so a click anywhere on it opens the Info
        // dialog.
        UIButton.Create(m_IconContainer, "info_button", IconRect, string.Empty, UIRender.GetStyle("invisible_rect_button"), Info);
    }

    private void CreateInfo() {
        if (m_InfoContainer.IsNotNULL()) {
            m_InfoContainer.Remove();
        }
        m_InfoContainer = UINode.Create(this, "info_container", InfoContainerRect);
        m_InfoContainer.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        UIText.Create(m_InfoContainer, "title", new Rect(0f, 0f, InfoContainerRect.width, 35f), Item.Name.ToUpperInvariant(), UIRender.GetStyle("property_group_title"));
        UIText.Create(m_InfoContainer, "description", new Rect(0f, 40f, InfoContainerRect.width, 80f), DescriptionTitle.ToUpperInvariant(), UIRender.GetStyle("property_group_desc"));
        // The claim button exists only when the shown player is the local account.
        if (m_Player.IsAccount) {
            // The variable is declared before it is assigned so the delegate can capture it and
            // hand the same button to Claim.
            UIButton button = null;
            button = UIButton.Create(m_InfoContainer, "claim_button", new Rect(InfoContainerRect.width - 210f, 128f, 200f, 46f), true, false, false, ButtonTitle.ToUpperInvariant(), ButtonStyle, delegate {
                Claim(button);
            }, UIButtonHoverModificator.AppearingEffect);
            button.Condition = ButtonCondition;
        }
    }

    private void CreateProgress() {
        if (m_ProgressContainer.IsNotNULL()) {
            m_ProgressContainer.Remove();
        }
        m_ProgressContainer = UINode.Create(this, "progress_container", ProgressContainerRect);
        UIText.Create(m_ProgressContainer, "title", new Rect(0, 0f, ProgressContainerRect.width - 47f, 24f), Language.Get("PROPERTY_GROUP_COLLECTED").ToUpperInvariant(), UIRender.GetStyle("property_group_progress_title"));
        UIText.Create(m_ProgressContainer, "value", new Rect(ProgressContainerRect.width - 47f, 0f, 47f, 24f), Language.Format("DAILY_QUESTS_DIALOG_PROGRESS_SHORT", Progress, Target), UIRender.GetStyle("property_group_progress_count"));
        UIProgressBar.Create(m_ProgressContainer, "progress", new Rect(0f, ProgressContainerRect.height - ProgressSize.height, ProgressContainerRect.width, ProgressSize.height), Progress / Target, ProgressStyle, UIRender.GetStyle("property_group_progress_bg"), ProgressSize.height);
    }

    private void Info() {
        UIDialogProperty.Instantiate(Item, m_PlatinumProperty, m_Player, () => {
            if (m_Success != null) {
                m_Success(Item);
            }
        }, m_Failed);
    }

    /// <summary>
    /// m_Claimed is set and the button is restyled before the request is sent, so the button turns
    /// disabled at once and cannot be pressed twice while the server replies. On success the
    /// platinum item goes to m_Success. The error callback logs a statistic and then reports false,
    /// and the third callback reports false without logging.
    /// </summary>
    private void Claim(UIButton _Button) {
        m_Claimed = true;
        _Button.Condition = ButtonCondition;
        _Button.Style = ButtonStyle;
        GameClient.instance.Send(new Network.Packets.BuyGift(m_Group.PlatinumItem.TypeID, new[] { m_Player }, (Gift _Property) => {
            if (m_Success != null) {
                m_Success(Item);
            }
        }, (string _Message) => {
            StatisticManager.LogErrorMessage("ERROR_CLAIM_PLATINUM_PROPERTY");
            if (m_Failed != null) {
                m_Failed(false);
            }
        }, () => {
            if (m_Failed != null) {
                m_Failed(false);
            }
        }));
    }
    #endregion
}
