/*
 * Brings the chips on one hand's bet place into line with a final amount. Start does nothing more
 * if the player is out of game or the dealer animator accepts the current chips. Otherwise it
 * removes the stack value display and then either rebuilds the stack at once (instant mode) or
 * queues work. It compares the chips present with the chip breakdown of the final amount, then
 * queues either a bet-chip animation that adds chips or a take-bet action that removes them.
 * Either queued action can end in InstantFix, which rebuilds the stack. Start pops itself on every
 * path.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GameActions;

public class BlackjackHumanPlayerUpdateBetAction : GameAction
{
	private List<Chip> m_Chips;

	private Quaternion[] m_SourceRots;
	private Vector3 m_BetPlace;
	private ChipStoreBlackjack m_ChipStore;
	private double m_FinalAmount;

	private PlayerBlackjack m_Player;

	private GameObject m_Sampler;
	private AnimationClip m_Clip;
	private AnimationSampler m_Anim;
	private float m_RotationPhase;
	private int m_Hand;
	private bool m_NoNeedToFix;

	private PlayerHands m_Avatar;
	private IChipTray m_Tray;

	private IChipFrom m_ChipSource;
	private Blackjack m_Blackjack;
	private BlackjackDealerAnimator m_DealerAnimator;

	private bool m_Instant; // Моментально ли применяем изменения

	// Payload

	private Action m_OnStart;
	private Action m_OnFinish;

	public BlackjackHumanPlayerUpdateBetAction( Blackjack _Blackjack, BlackjackDealerAnimator _DealerAnimator, int _Hand, PlayerBlackjack _Player, ChipStoreBlackjack _ChipStore, List<Chip> _Chips,
												Vector3 _BetPlace, double _FinalAmount, PlayerHands _Avatar, IChipTray _Tray, IChipFrom _ChipSource, Action _OnStart, Action _OnFinish, bool _Instant )
	{
		m_Instant = _Instant;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_Blackjack = _Blackjack;
		m_Tray = _Tray;
		m_ChipSource = _ChipSource;
		m_Avatar = _Avatar;
		m_Chips = _Chips;
		m_BetPlace = _BetPlace;
		m_ChipStore = _ChipStore;
		m_FinalAmount = _FinalAmount;
		m_Player = _Player;
		m_DealerAnimator  = _DealerAnimator;
		m_Hand = _Hand;
	}

	public override void Start()
	{
		if( m_OnStart != null )
		{
			m_OnStart();
		}

		// The flag is kept because Stop uses it to decide whether it must call the finish callback
		// itself.
		m_NoNeedToFix = !m_Player.InGame() || m_DealerAnimator.ChipNumIsValid( m_Player, m_FinalAmount, m_Hand );
		if( m_NoNeedToFix )
		{
			Pop();
			return;
		}

		m_Blackjack.Miscellaneous.RemoveStackValue( m_Player, m_Instant );

		if( m_Instant )
		{
			InstantFix();
			Pop();
			return;
		}

		// The breakdown is for the final amount truncated to a whole number by the long cast.
		List<ChipType> changed = ChipMath.ChangeChips( m_Blackjack, (long)m_FinalAmount, true, m_Blackjack.DealerAnimator.MaxChipsNumForBet );

		// Positive diff means chips are missing and negative diff means surplus, e.g. 5 types
		// needed with 3 chips present gives 2, so chips are added.
		int diff = changed.Count - m_Chips.Count;

		// With an existing stack, the added chips are followed by an InstantFix rebuild. With an
		// empty stack, the whole final amount is animated as new chips.
		bool needToRepaintStack = m_Chips.Count > 0;

		bool enough;
		List<Chip> toRemove = new List<Chip>(); // Фишки, которые нужно убрать
		double producedAskedAmount = 0;

		// Количество фишек совпадает

		if( diff == 0 )
		{
			long currentAmount = ChipMath.GetChipsAmount( m_Blackjack, m_Chips ); // Текущее количество фишек

			// Разность  требуемой к существующей
			long containerDelta = (long)m_FinalAmount - currentAmount;

			// Если чипы от играка переползли - то требуемая сумма < количество имеющихся

			if( containerDelta < 0 )
			{
				// The count matches but the chips are worth more than needed, so the top chip (the
				// list's last element) is taken away and the stack is rebuilt afterwards.
				enough = false;

				if( m_Chips.Count > 0 )
				{
					toRemove = m_Chips.GetRange( m_Chips.Count - 1, 1 );
				}
			}
			else
			{
				enough = true;

				// Узнаем стоимость последней фишки в отставшемся наборе

				Chip lastChip = null;
				if( m_Chips != null && m_Chips.Count > 0 )
				{
					lastChip = m_Chips[m_Chips.Count - 1];
				}

				// One chip is added on top: its cost comes from the top chip's type, or from
				// Purple when there is no top chip or it is still in the store.
				ChipType lastChipType = lastChip == null || lastChip.InStore ? ChipType.Purple : lastChip.Type;

				producedAskedAmount = !needToRepaintStack ? m_FinalAmount : m_Blackjack.GetChipCostByType( lastChipType );
			}
		}
		else if( diff < 0 )
		{
			enough = false;
			// Фишек слишком много

			int diffAbs = -diff;
			// The surplus is taken from the end of the list, e.g. 6 chips where 4 are needed gives
			// GetRange(4, 2).
			toRemove = m_Chips.GetRange( m_Chips.Count - diffAbs, diffAbs );
		}
		else
		{
			enough = true;

			// Фишек не хватает

			List<ChipType> producedAsked = changed.GetRange( changed.Count - diff, diff );
			// Only the last diff types of the breakdown set the value to add, unless the stack is
			// empty, when the full final amount is used.
			producedAskedAmount = !needToRepaintStack ? m_FinalAmount : ChipMath.GetChipsAmount( m_Blackjack, producedAsked );
		}

		if( enough )
		{
			// New chips land above the existing stack: the bet place is raised by one chip width
			// per chip present, e.g. 3 chips give 3 widths.
			Vector3 realPos = m_BetPlace + Vector3.up * m_Blackjack.ChipWidth() * m_Chips.Count;

			GameAction anim = m_DealerAnimator.CreateBetChipAnimation( m_Player, m_Blackjack, m_ChipStore, producedAskedAmount, m_Tray, m_ChipSource, realPos, m_Chips, m_Instant, null, null, () =>
			{
				if( needToRepaintStack )
				{
					InstantFix();
				}
			}, m_OnFinish );

			Pool.Add( anim );
		}
		else
		{
			int removeNum = toRemove.Count;
			// The chips to remove form one pass holding one stack. Its start callback drops them
			// from the end of m_Chips, using the count captured before. InstantFix runs as the
			// take-chips callback, and m_OnFinish runs on finish.
			BlackjackHumanPlayerTakeBetAction takeMoney = new BlackjackHumanPlayerTakeBetAction( m_Player, m_Avatar, new List<List<List<Chip>>>() { new List<List<Chip>>() { toRemove } }, m_Tray, m_DealerAnimator, () =>
															{
																m_Chips.RemoveRange( m_Chips.Count - removeNum, removeNum );
															},
															InstantFix, m_OnFinish );

			Pool.Add( takeMoney );
		}

		Pop();
	}

	public override void Update() { }

	/// <summary>
	/// Outside the no-op and instant paths, m_OnFinish belongs to the queued action, so Stop calls
	/// it only in those two paths.
	/// </summary>
	public override void Stop()
	{
		if( m_NoNeedToFix || m_Instant )
		{
			if( m_OnFinish != null )
			{
				m_OnFinish();
			}

			return;
		}
	}

	public override void Abort() { }

	/// <summary>
	/// Utilizes every chip not in the store and hands m_Chips to CrtBjChipStack for the final
	/// amount at the bet place. The loop below then styles m_Chips as the rebuilt stack.
	/// </summary>
	private void InstantFix()
	{
		foreach (var iChip in m_Chips)
		{
			if (iChip != null)
			{
				if (!iChip.InStore)
				{
					iChip.Utilize();
				}
			}
		}

		m_ChipStore.CrtBjChipStack( m_Chips, m_Blackjack, m_FinalAmount, m_BetPlace, true, m_DealerAnimator.MaxChipsNumForBet );

		foreach( var iChip in m_Chips )
		{
			if( iChip == null )
			{
				continue;
			}

			iChip.EnableShadow( false );

			// Source and Target are both pinned to the current position, so the chip has no
			// pending movement.
			iChip.Source = iChip.transform.position;
			iChip.Target = iChip.Source;

			// The last element is the top chip. It alone gets the upright rotation, a label turned
			// toward the player and the final amount as text, while the other chips hide their
			// labels.
			if( m_Chips.IndexOf( iChip ) == m_Chips.Count - 1 )
			{
				iChip.transform.rotation = Quaternion.Euler( -90, iChip.transform.eulerAngles.y, iChip.transform.eulerAngles.z );
				iChip.SetLabelRotation( ChipStore.ChipLabelToPlayerRotation( m_Player ) );

				iChip.SetText( m_FinalAmount );
				iChip.UpdateLabelPos();

				iChip.LabelDisabled = false;
			}
			else
			{
				iChip.LabelDisabled = true;
			}
		}

		if( m_Chips.Count > 0 )
		{
			// Only the bottom chip casts a shadow for the whole stack.
			m_Chips[0].EnableShadow( true );
		}
	}
}
