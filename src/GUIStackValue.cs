/*
 * Shows a bet amount as a currency balloon floating above the top chip of one hand's stack or its
 * insurance stack. Create stores the player, hand, value and table and picks a left or right
 * anchor from the seating. It then hands the formatted text and the table's GUI camera to the base
 * balloon. GetTargetPos supplies the world point the base tracks, and left-anchored labels get a
 * mirrored style.
 */
using UnityEngine;

	/// <summary>
	/// Отображает отдельную ставку игрока
	/// </summary>
	public class GUIStackValue : GUIInfoBaloon 
	{
		public const float SHOW_TOTAL_BET_TIME = 0.8f;

		private double m_Value;

		private PlayerBlackjack m_Player;
		private int m_Hand;
		private bool m_Insurance;
		private Blackjack m_Table;

		public GUIStackValue() : base()
		{}


		public static GUIStackValue Instantiate(UINode _Group,
		                                        string _ID,
		                                        Rect _Rect,
		                                        double _Value,
		                                        PlayerBlackjack _Player,
												int _Hand,
		                                        Blackjack _Blackjack,
		                                        bool _Animate,
		                                        bool _Temporary,
												bool _Insurance)
		{
			GUIStackValue gui_stack_value = UITools.CreateObject<GUIStackValue>(_Group, _ID);
			gui_stack_value.Create(_Rect, _Value, _Player, _Hand, _Blackjack, _Animate, _Temporary, _Insurance);
			return gui_stack_value;
		}

		protected override Vector3 GetTargetPos()
		{
			// No player, or a player not in the game, yields the origin.
			if (m_Player == null || !m_Player.InGame())
				return Vector3.zero;
			Chip chip = m_Insurance ? m_Table.DealerAnimator.GetTopChipInsurance(m_Player, m_Hand) : m_Table.DealerAnimator.GetTopChip(m_Player, m_Hand);

			// NaN marks a missing chip or one already back in store, which differs from the zero
			// result above.
			if (chip == null || chip.InStore)
				return new Vector3(float.NaN, float.NaN, float.NaN);
			// One chip width above the top chip.
			return chip.transform.position + Vector3.up * m_Table.ChipWidth();
		}

		protected override bool JumpOnStart
		{
			get {return false;}
		}

		protected override float MinShowValue
		{
			get {return SHOW_TOTAL_BET_TIME;}
		}

		#region Private Members

		protected override UIStyle TextStyle
		{
			get
			{
				return (AppConfig.IS_HD) ? UIRender.GetStyle("blackjack_stackvalue_flag_hd") : UIRender.GetStyle("blackjack_stackvalue_flag");
			}
		}

		private string StrValue
		{
			get
			{
				return Utility.ToDisplayCurrencyString(m_Value, true, false, false);
			}
		}
		#endregion

		#region Interaction

		public double CurrValue 
		{
			get 
			{
				return m_Value;
			}
		}
		#endregion

		private void Create(Rect _Rect, double _Value, PlayerBlackjack _Player, int _Hand, Blackjack _Blackjack, bool _Animate, bool _Temporary, bool _Insurance)
		{
			m_Insurance = _Insurance;
			m_Player = _Player;
			m_Hand = _Hand;
			m_Value = _Value;
			m_Table = _Blackjack;
			// StackValueAnchor reads m_Hand, so the fields above must be set first.
			AnchorType anchorType = StackValueAnchor(_Blackjack, _Player);
			Create(_Rect, StrValue, _Blackjack.GUICamera, anchorType, _Animate, _Temporary ? 1.5f : -1);
		}

		/// <summary>
		/// With a split (more than one hand), the account player's first hand goes right and other
		/// hands go left. With one hand, the account's seat decides: 0 gives right, 2 gives left,
		/// and 1 gives right unless this bet's player sits at seat 2. Without an account player,
		/// the bet's own player decides, splits first, then right unless it sits at seat 2. For
		/// example, a player at seat 1 with one hand gets Right.
		/// </summary>
		private AnchorType StackValueAnchor(Blackjack _Blackjack, PlayerBlackjack _Player)
		{
			bool is_for_left = true;
			PlayerBlackjack account = _Blackjack.GetPlayerByID(Account.instance.ID) as PlayerBlackjack;
			if (account != null)
			{
				if (account.BjInfo.Hands.Length > 1)
					is_for_left = account.BjInfo.Hands[0].Number != m_Hand;
				else
				{
					switch (account.PlaceIndex)
					{
					case 0: is_for_left = false; break;
					case 1:
						if (_Player != null && _Player.PlaceIndex != 2)
							is_for_left = false;
						break;
					case 2: is_for_left = true; break;
					}
				}
			}
			else if(_Player != null && _Player.BjInfo.Hands.Length > 1)
				is_for_left = _Player.BjInfo.Hands[0].Number != m_Hand;
			else if (_Player != null && _Player.PlaceIndex != 2)
				is_for_left = false;

			return is_for_left ? AnchorType.Left : AnchorType.Right;
		}

		#region Overrides

		protected override void CreateLabelContent(UINode _Group, Rect _Rect, AnchorType _AnchorType, string _Value)
		{
			if(_AnchorType == AnchorType.Left)
			{
				// A new style built from TextStyle receives horizontal reflection, so only the
				// left-anchored balloon is mirrored.
				UIStyle style = new UIStyle(TextStyle);
				style.StateNormal.ReflectType = UIReflectType.Horizontal;
				UILabel.Create(_Group, "baloon", _Rect, _Value, style);
			}
			else if (_AnchorType == AnchorType.Right)
			{
				UILabel.Create(_Group, "baloon", _Rect, _Value, TextStyle);
			}

		}

		protected override void FadeInFunc(UINode _Label, AnchorType _AnchorType, float _Phase)
		{
			// A plain alpha fade clamped to 0..1.
			_Label.SetAlpha(Mathf.Clamp01(_Phase));
		}
		#endregion
	}
