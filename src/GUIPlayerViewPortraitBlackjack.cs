/*
 * Blackjack player portrait that can swap its name for a localized action status. CreateView adds
 * a state text occupying the same rect as the name and starts in the name-showing state. SetState
 * then shows Hit, Stand, Split or Double in place of the name, and any other action restores the
 * name. The content node also gets a progress element, and the gift view offset depends on the HD
 * flag.
 */
using System;
using UnityEngine;

	public class GUIPlayerViewPortraitBlackjack : GUIPlayerViewPortrait
	{
		private UIText m_StateText;
		public GUIPlayerViewPortraitBlackjack() : base() {}

		public static new GUIPlayerViewPortraitBlackjack Instantiate(UINode _Group, Rect _Rect, Table _Table, PlayerBase _Player, PlayerViewOrientation _Orientation)
		{
			GUIPlayerViewPortraitBlackjack gui_player_view = UITools.CreateObject<GUIPlayerViewPortraitBlackjack>(_Group, "PlayerView");
			gui_player_view.Create(_Rect, _Table, _Player, true, _Orientation, true);
			return gui_player_view;
		}

		#region Overrides

		protected override bool HasConfirmView
		{
			get {return true;}
		}
		protected override bool HasConfirmIcon
		{	
			get {return false;}
		}
		
		protected override float GiftViewOffs
		{
			get 
			{
				// In HD the gift view sits at the view's vertical center. Otherwise it sits 36% of
				// the height up from yMin.
				return AppConfig.IS_HD ? ViewRect.center.y : ViewRect.yMin + ViewRect.height * 0.36f;
			}
		}

		/// <summary>
		/// Each of the four recognized actions hides the name and shows the status text. Anything
		/// else, including None, falls through and restores the name. Because m_StateText is
		/// assigned in CreateView, this must not be called before CreateView.
		/// </summary>
		public void SetState(BlackjackPlayerAction _Action)
		{
			if(_Action == BlackjackPlayerAction.Hit)
			{
				m_StateText.Text = Language.Get("BLACKJACK_PLAYER_ACTION_HIT");
				m_StateText.gameObject.SetActive(true);
				m_NameView.gameObject.SetActive(false);
				return;
			}

			if(_Action == BlackjackPlayerAction.Stand)
			{
				m_StateText.Text = Language.Get("BLACKJACK_PLAYER_ACTION_STAND");
				m_StateText.gameObject.SetActive(true);
				m_NameView.gameObject.SetActive(false);
				return;
			}

			if (_Action == BlackjackPlayerAction.Split)
			{
				m_StateText.Text = Language.Get("BLACKJACK_PLAYER_ACTION_SPLIT_STATUS");
				m_StateText.gameObject.SetActive(true);
				m_NameView.gameObject.SetActive(false);
				return;
			}

			if (_Action == BlackjackPlayerAction.Double)
			{
				m_StateText.Text = Language.Get("BLACKJACK_PLAYER_ACTION_DOUBLE_STATUS");
				m_StateText.gameObject.SetActive(true);
				m_NameView.gameObject.SetActive(false);
				return;
			}

			m_StateText.gameObject.SetActive(false);
			m_NameView.gameObject.SetActive(true);
		}

		protected override void CreateView()
		{
			base.CreateView();

			UIStyle textStyle = UIRender.GetStyle("game_opponent_state_blackjack");
			// Uses the same rect as the name, so SetState shows only one of the two at a time.
			m_StateText = UIText.Create(m_PlayerView, "game_opponent_state", NameRect, string.Empty, textStyle);

			// Starts out showing the name.
			SetState(BlackjackPlayerAction.None);
		}

		protected override void CreateContentNode(){
			base.CreateContentNode ();
			CreateProgress ();
		}

		#endregion
	}
