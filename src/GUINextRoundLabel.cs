/*
 * Shows the localized next-round hint balloon at the account player's portrait view. It fades in
 * on creation and fades out after SHOW_TIME seconds or when tapped. It extends the base Create
 * with a delayed Disappear and an invisible full-size button. Each frame it follows the view that
 * the players animator holds for the account player's seat.
 */
using UnityEngine;


	public class GUINextRoundLabel : GUILabelBase
	{	
		public const float SHOW_TIME = 4.0f;

		private const float FADE_IN_TIME = 0.5f;

		private const float FADE_OUT_TIME = 0.5f;

		public GUINextRoundLabel() : base() {}

		public static GUINextRoundLabel Instantiate(UINode _Group, string _ID, Blackjack _BJ)
		{
			GUINextRoundLabel gui_label = UITools.CreateObject<GUINextRoundLabel>(_Group, _ID);
			gui_label.Create(_BJ);
			return gui_label;
		}
		#region Overrides

		protected override float ArrowOffset
		{
			get
			{
				// Shifts the split between the left and right background halves, making the right
				// half wider by twice this value.
				return (AppConfig.IS_HD) ? 7 : 12;
			}
		}

		protected override string Text
		{
			get {return Language.Get("BLACKJACK_NEXT_ROUND_BALOON", false);}
		}

		protected override UIStyle Style
		{
			get
			{
				return (AppConfig.IS_HD) ? UIRender.GetStyle("blackjack_tutorial_banner_text_hd") : UIRender.GetStyle("blackjack_tutorial_banner_text");
			}
		}

		protected override UIStyle StyleLeft
		{
			get
			{
				return (AppConfig.IS_HD) ? UIRender.GetStyle("blackjack_tutorial_banner_l_hd") : UIRender.GetStyle("blackjack_tutorial_banner_l");
			}
		}

		protected override UIStyle StyleRight
		{
			get
			{
				return (AppConfig.IS_HD) ? UIRender.GetStyle("blackjack_tutorial_banner_r_hd") : UIRender.GetStyle("blackjack_tutorial_banner_r");
			}
		}

		protected override void Create(Blackjack _BJ)
		{
			base.Create(_BJ);
			// Invoke calls Disappear by name after SHOW_TIME seconds. If a tap has already
			// triggered it, the m_Done guard makes this call do nothing.
			Invoke("Disappear", SHOW_TIME);

			// A button with no text or style covers the balloon rect, so a tap dismisses it early.
			UIButton.Create(this, "disappear",
				RectInLCS,
				string.Empty,
				UIStyle.none,
				() => {
					Disappear();
				},
				null);
		}

		protected override void UpdatePosition()
		{
			if (m_BJ.IsNULL())
				return;
			bool is_account_player = false;
			foreach (PlayerBlackjack player in m_BJ.Players)
			{
				if (player.Info.IsAccount)
				{
					GUIPlayerView gui_player = m_BJ.GUIPlayersAnim.GetPlayerView(player.BjInfo.Place);
					if (gui_player.IsNotNULL())
					{
						is_account_player = true;
						// Sets the world position directly rather than Offset, placing the node
						// origin at the horizontal center and minimum y of the view's world rect.
						transform.position = new Vector2(gui_player.RectInWCS.center.x, gui_player.RectInWCS.min.y);
					}
				}
			}
			m_BaloonNode.gameObject.SetActive(is_account_player);
		}

		#endregion
	}
