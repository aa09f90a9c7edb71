/*
 * Flies a set of chips into the dealer's trays one after another, each along an arc of random
 * height, and adds each chip to a tray of equal cost as it lands. Start reverses the chip list and
 * reserves a landing spot for each chip through the trays' predicted fill. It also shrinks the
 * timing to fit MAX_ANIMATION_LEN. Update moves every chip according to its own launch delay.
 * Stop, which Abort also uses, lands the rest at once. Landing targets come from the predicted
 * fill, while the real placement uses the actual fill.
 */
using System.Linq;

public class BlackjackChipDealerTrayCollectAnimation : GameActions.GameAction
{
	private const float MAX_ANIMATION_LEN = 2f;

	private System.Collections.Generic.List<Chip> m_Chips;

	private IChipInfoData m_ChipInfo;

	private float m_StartTime;

	private PlayerBase m_Player;

	private DealerTrayCollection m_Trays;

	private System.Collections.Generic.Dictionary<Chip, UnityEngine.Quaternion> m_SourceRotations;

	private System.Collections.Generic.Dictionary<Chip, float> m_Heights;

	private BlackjackDealerAnimator.GetChipsDelegate m_GetChipList;

	private bool m_Instant;

	private System.Action m_OnStart;

	private System.Action m_OnFinish;

	private float ShootTime { get; set; }

	private float OffsetTime { get; set; }

	public BlackjackChipDealerTrayCollectAnimation(PlayerBase _Player, IChipInfoData _ChipInfo, BlackjackDealerAnimator.GetChipsDelegate _GetChipList, DealerTrayCollection _Trays, IBjDj _BjDj, System.Action _OnStart, System.Action _OnFinish, bool _Instant)
	{
		m_Instant = _Instant;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_ChipInfo = _ChipInfo;
		m_Player = _Player;
		m_GetChipList = _GetChipList;
		m_Trays = _Trays;
	}

	public override void Start()
	{
		m_Chips = m_GetChipList();
		ShootTime = 0.3f;
		OffsetTime = 0.175f;
		m_StartTime = UnityEngine.Time.time;
		// The list is reversed in place, so the chip that was last in the returned list launches
		// first with no delay.
		m_Chips.Reverse();
		m_SourceRotations = new System.Collections.Generic.Dictionary<Chip, UnityEngine.Quaternion>();
		m_Heights = new System.Collections.Generic.Dictionary<Chip, float>();
		foreach (Chip chip in m_Chips)
		{
			DealerTray predictedTray = GetPredictedTray(chip.Type);
			// A chip whose cost has no tray is skipped and gets no height entry, so InternalUpdate
			// skips it as well. A chip listed twice keeps its first rotation and height.
			if (predictedTray == null)
			{
				Print.LogError("Null dealer tray for type: " + chip.Type);
				continue;
			}
			chip.Source = chip.transform.position;
			// The next position is read before AddPredictedChip raises that tray's predicted
			// count, so the next chip of the same cost is given a different spot.
			chip.Target = predictedTray.GetPredictedNextPos();
			AddPredictedChip(predictedTray);
			if (!m_SourceRotations.ContainsKey(chip))
			{
				m_SourceRotations.Add(chip, chip.transform.rotation);
			}
			if (!m_Heights.ContainsKey(chip))
			{
				m_Heights.Add(chip, UnityEngine.Random.Range(0.15f, 1f));
			}
			chip.UpdateLabelPos();
			chip.SetText(chip.Cost);
			chip.LabelDisabled = false;
		}
		float totalTime = TotalTime();
		// Both times are scaled by the same factor, so the total lands exactly on the cap.
		// Example: 12 chips give 12 × 0.175 + 0.125 = 2.225 s, so the scale is about 0.899.
		// ShootTime becomes about 0.270 and OffsetTime about 0.157, which gives a total of 2.0 s.
		if (totalTime > MAX_ANIMATION_LEN)
		{
			float offsetRatio = OffsetTime / ShootTime;
			float timeScale = MAX_ANIMATION_LEN / totalTime;
			ShootTime *= timeScale;
			OffsetTime = offsetRatio * ShootTime;
		}
		if (m_OnStart != null)
		{
			m_OnStart();
		}
		if (m_Instant)
		{
			Pop();
		}
	}

	private float TotalTime()
	{
		// The last chip launches at (Count - 1) × OffsetTime and then flies for ShootTime. With no
		// chips the total is still 0.125 s at the default times.
		return (float)m_Chips.Count * OffsetTime + (ShootTime - OffsetTime);
	}

	public override void Update()
	{
		InternalUpdate(false);
		if (Finished())
		{
			Pop();
		}
	}

	private void InternalUpdate(bool _Stop)
	{
		for (int i = 0; i < m_Chips.Count; i++)
		{
			Chip chip = m_Chips[i];
			if (chip == null || chip.InStore || !m_Heights.ContainsKey(chip))
			{
				continue;
			}
			// Chip i launches i × OffsetTime after m_StartTime. Until then flightTime and phase
			// stay 0, so the chip stays at its source with its shadow still on.
			float launchOffset = (float)i * OffsetTime;
			float flightTime = UnityEngine.Mathf.Max(0f, UnityEngine.Time.time - (m_StartTime + launchOffset));
			if (flightTime > 0f || _Stop)
			{
				chip.EnableShadow(false);
			}
			float phase = ((!_Stop) ? UnityEngine.Mathf.Clamp01(flightTime / ShootTime) : 1f);
			UnityEngine.Vector3 source = chip.Source;
			source.Set(source.x, 0f, source.z);
			UnityEngine.Vector3 target = chip.Target;
			target.Set(target.x, 0f, target.z);
			UnityEngine.Vector3 midpoint = (target + source) / 2f;
			UnityEngine.Vector3 flatPosition = UnityEngine.Vector3.Lerp(source, target, phase);
			float arcHeight = m_Heights[chip];
			// The height is a parabola over the horizontal distance from the midpoint. It equals
			// the source height at both ends and is arcHeight higher at the midpoint. Example:
			// source x 0, target x 2 and arcHeight 0.5 give a curve of 0.5. At phase 0.25, x is
			// 0.5, so the height is 0.375 above Source.y.
			float arcCurve = arcHeight / (source - midpoint).sqrMagnitude;
			float height = (0f - arcCurve) * (flatPosition - midpoint).sqrMagnitude + arcHeight + chip.Source.y;
			chip.transform.position = new UnityEngine.Vector3(flatPosition.x, height, flatPosition.z);
			chip.transform.rotation = UnityEngine.Quaternion.Lerp(m_SourceRotations[chip], GetInputRot(chip.Type), phase);
			// When a chip lands, its Source and Target are pinned to where it stopped. Utilize is
			// then called, and the chip is added to the first tray of its cost that is not full.
			if (_Stop || UnityEngine.Mathf.Approximately(1f, phase))
			{
				chip.Source = chip.transform.position;
				chip.Target = chip.Source;
				chip.Utilize();
				DealerTray tray = GetTray(chip.Type);
				AddChip(tray, chip.Type);
			}
		}
	}

	public override void Stop()
	{
		InternalUpdate(true);
		m_Chips.Clear();
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	public override void Abort()
	{
		Stop();
	}

	public bool Finished()
	{
		return (UnityEngine.Time.time - m_StartTime) / TotalTime() >= 1f;
	}

	/// <summary>
	/// Once a tray is marked full, the first other full tray of the same cost is freed. This keeps
	/// one tray of that cost accepting chips. SetAnotherFree does the same for the actual fill.
	/// </summary>
	private void SetAnotherPredictedFree(DealerTray _Tray)
	{
		System.Collections.Generic.List<DealerTray> fullTrays = new System.Collections.Generic.List<DealerTray>();
		foreach (DealerTray mTray in m_Trays)
		{
			if (mTray != _Tray && mTray.Cost == _Tray.Cost && mTray.IsPredictedFull())
			{
				fullTrays.Add(mTray);
			}
		}
		if (fullTrays.Any())
		{
			fullTrays.First().SetPredictedFree();
		}
	}

	private void SetAnotherFree(DealerTray _Tray)
	{
		System.Collections.Generic.List<DealerTray> fullTrays = new System.Collections.Generic.List<DealerTray>();
		foreach (DealerTray mTray in m_Trays)
		{
			if (mTray != _Tray && mTray.Cost == _Tray.Cost && mTray.IsFull())
			{
				fullTrays.Add(mTray);
			}
		}
		if (fullTrays.Any())
		{
			fullTrays.First().SetFree();
		}
	}

	private DealerTray GetPredictedTray(ChipType _Type)
	{
		long chipCostByType = m_ChipInfo.GetChipCostByType(_Type);
		System.Collections.Generic.List<DealerTray> list = new System.Collections.Generic.List<DealerTray>();
		foreach (DealerTray mTray in m_Trays)
		{
			if (chipCostByType == mTray.Cost)
			{
				list.Add(mTray);
			}
		}
		if (!list.Any())
		{
			return null;
		}
		// The first tray of the chip's cost that is not predicted full is chosen. When all are
		// full it falls back to the first of that cost, and it returns null when the cost has no
		// tray.
		DealerTray dealerTray = list.FirstOrDefault((DealerTray t) => !t.IsPredictedFull());
		if (dealerTray != null)
		{
			return dealerTray;
		}
		return list.First();
	}

	private DealerTray GetTray(ChipType _Type)
	{
		long chipCostByType = m_ChipInfo.GetChipCostByType(_Type);
		System.Collections.Generic.List<DealerTray> list = new System.Collections.Generic.List<DealerTray>();
		foreach (DealerTray mTray in m_Trays)
		{
			if (chipCostByType == mTray.Cost)
			{
				list.Add(mTray);
			}
		}
		if (!list.Any())
		{
			return null;
		}
		DealerTray dealerTray = list.FirstOrDefault((DealerTray t) => !t.IsFull());
		if (dealerTray != null)
		{
			return dealerTray;
		}
		return list.First();
	}

	private void AddPredictedChip(DealerTray _Tray)
	{
		_Tray.IncrementPredictedHeight();
		if (_Tray.IsPredictedFull())
		{
			SetAnotherPredictedFree(_Tray);
		}
	}

	private void AddChip(DealerTray _Tray, ChipType _Type)
	{
		if (_Tray == null)
		{
			Print.LogError("Null dealer tray for type: " + _Type);
			return;
		}
		_Tray.AddChipInTheEnd(m_Player, _Type, true, false);
		if (_Tray.IsFull())
		{
			SetAnotherFree(_Tray);
		}
	}

	private UnityEngine.Quaternion GetInputRot(ChipType _ChipType)
	{
		DealerTray tray = GetTray(_ChipType);
		if (tray == null)
		{
			Print.LogError("Null dealer tray for type: " + _ChipType);
			return UnityEngine.Quaternion.identity;
		}
		return tray.GetInputRot();
	}
}
