/*
 * Presents a gift offer, from another player or from the casino, as a modal dialog with Decline
 * and Accept buttons. Decision sends the choice to the server through AcceptGift, stores it in
 * Result and marks this event type dirty in the event manager. The shop item is looked up by
 * GiftID on every access, and when it can't be found no view is made.
 */
using System;
using Network.Packets;
using UnityEngine;

public class GiftOfferEventArgs : ServerEventArgs
{
	public GiftOfferEventArgs()
	{
	}

	public GiftOfferEventArgs(bool _Offline, ulong _OfferID, string _GiftID, ulong _FromID, string _FromNick, string _FromAvatar) : base(_Offline)
	{
		this.OfferID = _OfferID;
		this.FromID = _FromID;
		this.GiftID = _GiftID;
		this.FromNick = _FromNick;
		this.FromAvatar = _FromAvatar;
	}

	public ulong OfferID { get; set; }

	public ulong FromID { get; set; }

	public string GiftID { get; set; }

	public string FromNick { get; set; }

	public string FromAvatar { get; set; }

	/// <summary>
	/// Starts as None; Decision acts only while it is still None.
	/// </summary>
	public GiftOfferEventArgs.DecisionResult Result { get; set; }

	private ShopItem ShopItem
	{
		get
		{
			return ShopManager.instance.GetItemByTypeID(this.GiftID);
		}
	}

	private string Title
	{
		get
		{
			ShopItem shopItem = this.ShopItem;
			return (shopItem != null) ? shopItem.Name : string.Empty;
		}
	}

	private string Text
	{
		get
		{
			// A sender ID of 0 is shown as a gift from the casino; otherwise the sender's nick
			// fills the message.
			return (this.FromID == 0uL) ? Language.Get("NOTIFICATION_BOX_GIFT_FROM_CASINO", false, null) : Language.Format("NOTIFICATION_GIFT_USER", new object[]
			{
				this.FromNick
			});
		}
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		return _Style == UIContentStyle.Modal && this.ShopItem != null;
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		if (!this.HasValidView(_Style))
		{
			return null;
		}
		if (_Style == UIContentStyle.Modal)
		{
			ShopItem shopItem = this.ShopItem;
			// Besides the two buttons, the trailing callback passed to the dialog also calls
			// Decision(false).
			return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red, this.Text.ToUpperInvariant(), null, UIDialogNotificationContent.CreateInnerFrame(AtlasManager.instance.PrefetchStoreItemIcon(shopItem.Icon, false), shopItem.IsProperty, new UISize(128f, 128f), null), UIDialogNotificationContent.CreateTexts(this.Title, Language.Get("NOTIFICATION_GIFT_OFFER_TEXT", false, null), false), (Action _Close) => new UIContentButton[]
			{
				new UIContentButton
				{
					Text = Language.Get("GIFT_OFFER_DECLINE", false, null).ToUpperInvariant(),
					Delegate = delegate
					{
						this.Decision(false);
					},
					Type = UIContentButton.ButtonType.Neutral
				},
				new UIContentButton
				{
					Text = Language.Get("GIFT_OFFER_ACCEPT", false, null).ToUpperInvariant(),
					Delegate = delegate
					{
						this.Decision(true);
					},
					Type = UIContentButton.ButtonType.Positive
				}
			}, UIDialog.BehaviourType.HideIfHidden, null, delegate
			{
				this.Decision(false);
			}, null, null, null);
		}
		return null;
	}

	private void Decision(bool _Accept)
	{
		// This guard makes every later call a no-op, so the decline callback firing after an
		// accept sends nothing more.
		if (this.Result != GiftOfferEventArgs.DecisionResult.None)
		{
			return;
		}
		GameClient.instance.Send(new AcceptGift(this.OfferID, _Accept));
		this.Result = ((!_Accept) ? GiftOfferEventArgs.DecisionResult.Decline : GiftOfferEventArgs.DecisionResult.Accept);
		// Updates the change time and flags the event type dirty, so holders of this event can see
		// the new Result.
		this.DateOfLastChange = DateTime.Now;
		EventManager.Instance.SetDirty(this.Type);
	}

	public enum DecisionResult
	{
		None,
		Accept,
		Decline
	}
}
