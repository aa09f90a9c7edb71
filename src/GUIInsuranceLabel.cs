/*
 * Shows the localized insurance banner next to the local account player's chip stack, reusing the
 * base label's layout and fade. The base Update calls UpdatePosition every frame, which recomputes
 * the screen offset from the account player's top chip and hides the balloon when no account
 * player has a usable chip position.
 */
using UnityEngine;


	public class GUIInsuranceLabel : GUILabelBase
	{
		public GUIInsuranceLabel() : base() {}

		public static GUIInsuranceLabel Instantiate(UINode _Group, string _ID, Blackjack _Blackjack)
		{
			GUIInsuranceLabel gui_label = UITools.CreateObject<GUIInsuranceLabel>(_Group, _ID);
			gui_label.Create(_Blackjack);
			return gui_label;
		}

		#region Overrides

		protected override float ArrowOffset
		{
			get {return 0.0f;}
		}

		protected override string Text
		{
			get {return Language.Get("INSURANCE", false);}
		}

		protected override UIStyle Style
		{
			get
			{
				return (AppConfig.IS_HD) ? UIRender.GetStyle("blackjack_insurance_hd") : UIRender.GetStyle("blackjack_insurance");
			}
		}

		protected override UIStyle StyleLeft
		{
			get
			{
				return (AppConfig.IS_HD) ? UIRender.GetStyle("blackjack_handstatus_banner_cian_s_hd") : UIRender.GetStyle("blackjack_handstatus_banner_cian_s");
			}
		}

		protected override UIStyle StyleRight
		{
			get
			{
				return (AppConfig.IS_HD) ? UIRender.GetStyle("blackjack_handstatus_banner_cian_hd") : UIRender.GetStyle("blackjack_handstatus_banner_cian");
			}
		}

		protected override void UpdatePosition()
		{
			// Without a table there is nothing to anchor to, so the balloon's visibility is left
			// as it was.
			if (m_BJ.IsNULL())
				return;
			bool is_account_player = false;
			foreach (PlayerBlackjack player in m_BJ.Players)
			{
				if (player.Info.IsAccount)
				{
					Vector3 chip_pos = m_BJ.DealerAnimator.GetChipTopPos(player);

					// A NaN position means there is no chip to anchor to, and that player does not
					// count toward showing the balloon.
					if(!chip_pos.IsNaN())
					{
						is_account_player = true;
						//position left higher (21.11.16)
						Vector3 direction = Quaternion.AngleAxis((player.PlaceIndex - 1) * 45.0f, Vector3.up) * Vector3.forward;
						chip_pos -= (4.0f * m_BJ.ChipWidth()) * direction;
						Offset = (Vector2)m_BJ.GUICamera.WorldToUIPoint(chip_pos);
					}
				}
			}
			m_BaloonNode.gameObject.SetActive(is_account_player);
		}

		#endregion
	}
