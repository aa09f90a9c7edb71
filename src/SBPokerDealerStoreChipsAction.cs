/*
 * Dealer animation that collects a player's chips from cells and drops them into trays. For each
 * stack the dealer is frozen and moves its current modifier along a lifted spline to the top of
 * the stack. It starts losing grip weight past phase 0.6, and at the end it fires the stage
 * callback and sounds. It then makes a second zero-offset move and unfreezes before reporting the
 * chips taken.
 */
using System;
using ChipsSystem;
using UnityEngine;

public class SBPokerDealerStoreChipsAction : DealerStoreChipsAction<SBPokerDealer>
{
	/// <summary>
	/// Weight passed to SetGripLoseChipsWeight once the approach passes phase 0.6.
	/// </summary>
	private const float MAX_CHIP_HOLD_WEIGHT = 0.25f;

	private readonly Action<ChipsCountInfo, Vector3> m_OnChipsInHandSound;

	private readonly Action<ChipsCountInfo, Vector3> m_OnPickupChipsSound;

	public SBPokerDealerStoreChipsAction(SBPokerDealer _Dealer, DealerChipTrayCollection2 _DealerTrays, PlayerAvatar _PlayerAvatar, SBPokerCell[] _Cells, Action<ChipsCountInfo, Vector3> _OnChipsInHandSound = null, Action<ChipsCountInfo, Vector3> _OnPickupChipsSound = null)
		: base(_Dealer, _DealerTrays, _PlayerAvatar, _Cells)
	{
		m_OnChipsInHandSound = _OnChipsInHandSound;
		m_OnPickupChipsSound = _OnPickupChipsSound;
	}

	protected override void DealerTakeStack(SBPokerDealer _Dealer, ChipsSystem.Cell _Cell, int _ChipsCount, Action<bool> _OnTakeChips)
	{
		_Dealer.TakePlayerChips(_Cell as SBPokerCell, _ChipsCount, _OnTakeChips);
	}

	protected override void DropChipsToTray(SBPokerDealer _Dealer, int _TrayIndex, int _ChipsCount, Action _OnStageChips)
	{
		_Dealer.DropChipsToTray(_TrayIndex, _ChipsCount, _OnStageChips);
	}

	protected override bool DealerTakeNextStack(SBPokerDealer _Dealer, ChipsSystem.Cell _Cell, int _ChipsCount, bool _RightHand, Action _OnStageChips, Action _OnTakeChips)
	{
		SBPokerCell cell = _Cell as SBPokerCell;
		_Dealer.Freeze();
		// Offset from the stack base to the position at index Count, one past the top chip.
		Vector3 _Offset = cell.ChipStack.ChipPosition(cell.ChipStack.Count) - cell.ChipStack.Position;
		// Keeps the grip change to a single call per move.
		bool startGrip = false;
		_Dealer.MoveCurrentModifierTo(new SBPokerDealer.CellModifierDescriptor(cell), _Offset, GetSpline, GetRotationFunc, 3.5f, EaseFunction.EaseIn, delegate(float _Phase)
		{
			if (_Phase > 0.6f && !startGrip)
			{
				startGrip = true;
				_Dealer.SetGripLoseChipsWeight(MAX_CHIP_HOLD_WEIGHT, 0.4f);
			}
		}, delegate
		{
			if (_OnStageChips != null)
			{
				_OnStageChips();
			}
			if (m_OnChipsInHandSound != null)
			{
				m_OnChipsInHandSound(new ChipsCountInfo(_ChipsCount), cell.ChipStack.Position);
			}
			if (m_OnPickupChipsSound != null)
			{
				m_OnPickupChipsSound(new ChipsCountInfo(_ChipsCount), cell.ChipStack.Position);
			}
			// The second move uses zero tangents and holds the target rotation for every phase.
			_Dealer.MoveCurrentModifierTo(new SBPokerDealer.CellModifierDescriptor(cell), Vector3.zero, (Vector3 aPos, Vector3 bPos) => new CubicHermiteSpline(new Vector3[2] { aPos, bPos }, new Vector3[2] { Vector3.zero, Vector3.zero }), (Quaternion aRot, Quaternion bRot) => (float p) => bRot, 1f, EaseFunction.EaseIn, null, delegate
			{
				_Dealer.Unfreeze();
				if (_OnTakeChips != null)
				{
					_OnTakeChips();
				}
			});
		});
		// Always reports that a stack was taken.
		return true;
	}

	private Func<float, Quaternion> GetRotationFunc(Quaternion _From, Quaternion _To)
	{
		// Eased through UnitBezier(0, 1, phase) instead of a linear phase.
		return (float _Phase) => Quaternion.Lerp(_From, _To, Utility.UnitBezier(0f, 1f, _Phase));
	}

	private ISpline3 GetSpline(Vector3 _From, Vector3 _To)
	{
		float distance = Vector3.Magnitude(_From - _To);
		// The lift is 2.5 times the distance, capped at 2.7: 0.4 gives 1.0, and 1.08 or more gives
		// 2.7. It becomes the upward start tangent, while the end tangent is zero.
		float lift = Mathf.Min(10f * distance * 0.25f, 2.7f);
		CubicHermiteSpline cubicHermiteSpline = new CubicHermiteSpline(new Vector3[2] { _From, _To }, new Vector3[2]
		{
			new Vector3(0f, lift, 0f),
			new Vector3(0f, 0f, 0f)
		});
		return new ConstantVelocitySpline3(cubicHermiteSpline, 10);
	}
}
