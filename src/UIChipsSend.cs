using System;
using UnityEngine;
using Network;
using Network.Packets;

/// <summary>
/// Sends chips to another player: the amount is picked between the least a transfer may be and
/// what today's limit and the balance allow, then the transfer is asked of the server.
/// </summary>
public class UIChipsSend : UIChipsAmountPicker
{
	/// <summary>
	/// The least a transfer may be (the send dialog refuses a transfer when less is possible).
	/// </summary>
	private const long MIN_AMOUNT = 1000;

	private Action m_Success;
	private Action m_Fail;
	private PlayerInfo m_Player;

	/// <summary>
	/// The store can sell chips as a gift, so a player over the limit may buy them for the friend.
	/// </summary>
	public static bool CanBuyChips
	{
		get
		{
			var offers = RemoteConfig.StoreOffersTypes;
			return offers != null && offers.Contains(StoreItem.ItemType.CHIPS);
		}
	}

	public static UIChipsSend Create(UINode _Group, string _ID, Rect _Rect, Action _Close, Action _Success, Action _Fail, PlayerInfo _Player, long _Limit)
	{
		UIChipsSend content = UITools.CreateObject<UIChipsSend>(_Group, _ID);
		content.m_Success = _Success;
		content.m_Fail = _Fail;
		content.m_Player = _Player;
		long max = Math.Min(_Limit, (long)Account.instance.Info.RealAmount);
		content.Create(_Rect, _Close, MIN_AMOUNT, max, MIN_AMOUNT);
		return content;
	}

	protected override string Title { get { return Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"); } }

	protected override string Subtitle { get { return m_Player != null ? m_Player.Nick : null; } }

	protected override string ConfirmText { get { return Language.Get("GENERAL_OK"); } }

	/// <summary>
	/// Asks the server to transfer the amount; a refusal is shown as an error.
	/// </summary>
	protected override void OnConfirm()
	{
		if (m_Player == null)
			return;

		long amount = Amount;
		UIProcessing.Instantiate();
		GameClient.instance.Send(new Transfer(m_Player.ID, amount,
			() =>
			{
				UIProcessing.DestroyInstance();
				if (m_Success != null)
					m_Success();
			},
			_Error =>
			{
				UIProcessing.DestroyInstance();
				UIDialogText.Instantiate("error_chips", Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"), _Error, true, UIDialog.BehaviourType.HideIfHidden, false);
				if (m_Fail != null)
					m_Fail();
			},
			() =>
			{
				UIProcessing.DestroyInstance();
			}));
	}

	protected override void OnCancel()
	{
		if (m_Fail != null)
			m_Fail();
	}
}
