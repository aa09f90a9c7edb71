/// <summary>
/// Pays an amount out of the dealer's trays as a stack of chips that fly to m_To. ChipMath splits
/// the amount into chip types. After m_StartDelay, each new OffsetTime slot creates the next chip,
/// removes it from a tray and launches it along an arc. The stack rises 0.03 per chip, and the top
/// chip finally shows the whole amount. Stop, which Abort also uses, creates any chips not yet
/// made, lands them all, and hides every label except the top one, which it turns toward the
/// player.
/// </summary>
public class BlackjackChipDealerTrayPayAnimation : GameActions.GameAction
{
	private struct Rotations
	{
		public UnityEngine.Quaternion source;

		public UnityEngine.Quaternion target;
	}

	private const float MAX_ANIMATION_TIME = 1f;

	private double m_Amount;

	private ChipStoreBlackjack m_Store;

	private System.Collections.Generic.List<Chip> m_Chips;

	private IChipInfoData m_ChipInfo;

	private System.Collections.Generic.List<ChipType> m_Types;

	private float m_StartTime;

	private UnityEngine.Vector3 m_To;

	private PlayerBase m_Player;

	private DealerTrayCollection m_Trays;

	private System.Collections.Generic.Dictionary<Chip, Rotations> m_Rotations;

	private System.Collections.Generic.Dictionary<Chip, float> m_Heights;

	private long m_TotalCost;

	private float m_StartDelay;

	private IBjDj m_BjDj;

	private int m_SoundCounter;

	private BlackjackDealerAnimator m_Dealer;

	private bool m_Instant;

	private System.Action m_OnStart;

	private System.Action m_OnFinish;

	private float ShootTime { get; set; }

	private float OffsetTime { get; set; }

	public BlackjackChipDealerTrayPayAnimation(PlayerBase _Player, IChipInfoData _ChipInfo, ChipStoreBlackjack _ChipStore, double _Amount, UnityEngine.Vector3 _To, System.Collections.Generic.List<Chip> _Chips, DealerTrayCollection _Trays, float _StartDelay, IBjDj _BjDj, BlackjackDealerAnimator _Dealer, System.Action _OnStart, System.Action _OnFinish, bool _Instant)
	{
		m_Instant = _Instant;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_Dealer = _Dealer;
		m_BjDj = _BjDj;
		m_Amount = _Amount;
		m_Store = _ChipStore;
		m_ChipInfo = _ChipInfo;
		m_To = _To;
		m_Player = _Player;
		m_Chips = _Chips;
		m_Trays = _Trays;
		m_StartDelay = _StartDelay;
	}

	public override void Start()
	{
		ShootTime = 0.2f;
		OffsetTime = 0.1f;
		m_Rotations = new System.Collections.Generic.Dictionary<Chip, Rotations>();
		m_Heights = new System.Collections.Generic.Dictionary<Chip, float>();
		// The types are fixed once here, and their count sets both the timing and how many chips
		// are created.
		m_Types = ChipMath.ChangeChips(m_ChipInfo, (long)m_Amount, true, m_Dealer.ChipStackLimit);
		m_StartTime = UnityEngine.Time.time;
		float totalTime = TotalTime();
		// Example: 15 types give 15 × 0.1 + 0.1 = 1.6 s, so the scale is 0.625. ShootTime becomes
		// 0.125 and OffsetTime 0.0625, which gives exactly 1 s after the start delay.
		if (totalTime > MAX_ANIMATION_TIME)
		{
			float offsetRatio = OffsetTime / ShootTime;
			float timeScale = MAX_ANIMATION_TIME / totalTime;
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
		return (float)m_Types.Count * OffsetTime + (ShootTime - OffsetTime);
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
		if (UnityEngine.Time.time - m_StartDelay - m_StartTime < 0f && !_Stop)
		{
			return;
		}
		// dueSlot is the index of the newest chip that should exist by now. For example, 0.25 s
		// past the delay with OffsetTime 0.1 gives 2, so chips 0 to 2 are created. On stop, the
		// value reaches the type count, so every remaining chip is created.
		int dueSlot = (_Stop ? m_Types.Count : UnityEngine.Mathf.FloorToInt((UnityEngine.Time.time - m_StartDelay - m_StartTime) / OffsetTime));
		while (dueSlot >= m_Chips.Count && m_Chips.Count < m_Types.Count)
		{
			Chip chip = m_Store.CreateChip(null, m_Types[m_Chips.Count], false);
			if (dueSlot == m_Chips.Count)
			{
				// Only the chip created at index dueSlot gets FakeCost, chosen so that m_TotalCost
				// afterwards equals the amount. Example: paying 35 with types 25 then 10, chip 0
				// gets FakeCost 10 and a total of 35. Chip 1 then gets 35 - (10 + 35) = -10, and
				// the total stays 35.
				chip.FakeCost = (long)m_Amount - (chip.Cost + m_TotalCost);
			}
			m_TotalCost += chip.Cost + chip.FakeCost;
			m_Chips.Add(chip);
			if (m_Chips.Count == 1)
			{
				chip.EnableShadow(true);
			}
			chip.Source = GetInputPos(chip.Type);
			// Each chip lands 0.03 higher than the one before it, which builds the stack upward
			// from m_To.
			chip.Target = m_To + 0.03f * UnityEngine.Vector3.up * (m_Chips.Count - 1);
			RemoveChip(chip.Type);
			chip.transform.position = chip.Source;
			chip.transform.rotation = GetInputRot(chip.Type);
			UnityEngine.Quaternion target = UnityEngine.Quaternion.Euler(-90f, UnityEngine.Random.Range(0, 360), 0f);
			// Every chip gets a random yaw except the last one, which lands with yaw 0.
			if (m_Chips.Count == m_Types.Count)
			{
				target = UnityEngine.Quaternion.Euler(-90f, 0f, 0f);
			}
			if (!m_Rotations.ContainsKey(chip))
			{
				m_Rotations.Add(chip, new Rotations
				{
					source = chip.transform.rotation,
					target = target
				});
			}
			if (!m_Heights.ContainsKey(chip))
			{
				m_Heights.Add(chip, UnityEngine.Random.Range(0.15f, 1f));
			}
		}
		for (int i = 0; i < m_Chips.Count; i++)
		{
			Chip flyingChip = m_Chips[i];
			float launchOffset = (float)i * OffsetTime;
			float flightTime = UnityEngine.Mathf.Max(0f, UnityEngine.Time.time - m_StartDelay - (m_StartTime + launchOffset));
			float phase = ((!_Stop) ? UnityEngine.Mathf.Clamp01(flightTime / ShootTime) : 1f);
			UnityEngine.Vector3 source = flyingChip.Source;
			source.Set(source.x, 0f, source.z);
			UnityEngine.Vector3 flatTarget = flyingChip.Target;
			flatTarget.Set(flatTarget.x, 0f, flatTarget.z);
			UnityEngine.Vector3 midpoint = (flatTarget + source) / 2f;
			UnityEngine.Vector3 flatPosition = UnityEngine.Vector3.Lerp(source, flatTarget, phase);
			float arcHeight = 0f;
			m_Heights.TryGetValue(flyingChip, out arcHeight);
			float arcCurve = arcHeight / (flatTarget - midpoint).sqrMagnitude;
			// Here the arc is measured from Target.y, the chip's level in the stack. The chip
			// starts and lands at that height and peaks arcHeight above it.
			float height = (0f - arcCurve) * (flatPosition - midpoint).sqrMagnitude + arcHeight + flyingChip.Target.y;
			flyingChip.transform.position = new UnityEngine.Vector3(flatPosition.x, height, flatPosition.z);
			if (m_Rotations.TryGetValue(flyingChip, out var rotations))
			{
				flyingChip.transform.rotation = UnityEngine.Quaternion.Lerp(rotations.source, rotations.target, phase);
			}
			if (phase >= 0.8f && m_BjDj != null && i == m_SoundCounter)
			{
				m_SoundCounter++;
			}
			// The top chip's label switches to the full amount only when it lands.
			if (UnityEngine.Mathf.Approximately(phase, 1f) && i == m_Types.Count - 1)
			{
				flyingChip.SetText(m_Amount);
			}
			if (_Stop)
			{
				flyingChip.Source = flyingChip.transform.position;
				flyingChip.Target = flyingChip.Source;
			}
		}
	}

	public override void Stop()
	{
		InternalUpdate(true);
		// After all chips are landed, only the top chip keeps its label, turned toward the player.
		for (int i = 0; i < m_Chips.Count; i++)
		{
			Chip chip = m_Chips[i];
			if (i < m_Chips.Count - 1)
			{
				chip.LabelDisabled = true;
			}
			else
			{
				chip.SetLabelRotation(ChipStore.ChipLabelToPlayerRotation(m_Player));
			}
		}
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
		// m_StartDelay is added to the total because all launches wait for it.
		return (UnityEngine.Time.time - m_StartTime) / (TotalTime() + m_StartDelay) >= 1f;
	}

	private void RemoveChip(ChipType _ChipType)
	{
		DealerTray tray = GetTray(_ChipType);
		if (tray == null)
		{
			Print.LogError("Null dealer tray for type for remove: " + _ChipType);
		}
		else
		{
			tray.RemoveChip(m_Player, _ChipType, true);
		}
	}

	private UnityEngine.Vector3 GetInputPos(ChipType _ChipType)
	{
		DealerTray tray = GetTray(_ChipType);
		if (tray == null)
		{
			Print.LogError("Null dealer tray for type: " + _ChipType);
			return UnityEngine.Vector3.zero;
		}
		return tray.GetInputPos(null, ChipType.Unknown);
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

	/// <summary>
	/// This returns the first tray matching the cost, whether or not it is full.
	/// </summary>
	private DealerTray GetTray(ChipType _Type)
	{
		long chipCostByType = m_ChipInfo.GetChipCostByType(_Type);
		foreach (DealerTray mTray in m_Trays)
		{
			if (chipCostByType == mTray.Cost)
			{
				return mTray;
			}
		}
		return null;
	}
}
