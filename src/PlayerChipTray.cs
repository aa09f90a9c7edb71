using UnityEngine;

/// <summary>
/// The chip tray in front of one seat of the blackjack and baccarat tables: the seat's money as
/// chips from the table's chip store, laid in the slots the table's tray master gives the seat.
/// Chips for bets are taken from it and won chips come back to it.
/// </summary>
public class PlayerChipTray : ChipTrayBase
{
	private ChipStore m_Store;
	private IChipInfoData m_ChipInfo;
	private ChipsSystem.TrayMaster m_Master;
	private int m_Place;

	public void Init(ChipStore _Store, IChipInfoData _ChipInfo, ChipsSystem.TrayMaster _Master, int _Place)
	{
		m_Store = _Store;
		m_ChipInfo = _ChipInfo;
		m_Master = _Master;
		m_Place = _Place;

		DoInit();
	}

	/// <summary>
	/// Chips leave from and arrive at the top of the row.
	/// </summary>
	public override Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown)
	{
		return GetNextPos();
	}

	public override Quaternion GetInputRot()
	{
		return m_Master != null ? m_Master.GetChipRotation(m_Place, m_Chips.Count) : m_TrayPos.rotation;
	}

	public override Vector3 GetChipToTarget(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown)
	{
		return GetNextPos();
	}

	public override Quaternion GetChipToRot()
	{
		return GetInputRot();
	}

	/// <summary>
	/// The slot the next chip takes.
	/// </summary>
	public override Vector3 GetNextPos()
	{
		return m_Master != null ? m_Master.GetChipPosition(m_Place, m_Chips.Count) : m_TrayPos.position;
	}

	protected override void SetupTrayChipLabel(Chip _Chip)
	{
		_Chip.LabelDisabled = true;
	}

	protected override Chip CrtChip(ChipType _ChipType, PlayerBase _Player)
	{
		return m_Store.CreateChip(_Player, _ChipType, true);
	}

	/// <summary>
	/// The tray holds real chips only, no batched stacks.
	/// </summary>
	protected override bool UseOptimizedFlow()
	{
		return false;
	}

	protected override ChipCreatorManager.ChipStack CrtStack(Vector3 _Pos)
	{
		return null;
	}

	protected override void UtilizeStack(ChipCreatorManager.ChipStack _Stack)
	{
	}

	protected override int ChipsLimit(Chip _Chip)
	{
		return ChipsLimit();
	}

	protected override int ChipsLimit()
	{
		return m_Master != null ? m_Master.GetChipsLimit(m_Place) : 0;
	}

	protected override Transform InputPosTransform()
	{
		return transform;
	}

	protected override IChipInfoData ChipInfo()
	{
		return m_ChipInfo;
	}

	protected override AnimationClip[] GetClips()
	{
		return new AnimationClip[0];
	}

	/// <summary>
	/// A new chip lies in the next slot of the seat's row.
	/// </summary>
	protected override void SetupAddedChipTransform(Chip _Chip)
	{
		_Chip.transform.position = GetNextPos();
		_Chip.transform.rotation = GetInputRot();
		_Chip.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// After a removal the chip at _Index (already moved up the list) takes that slot.
	/// </summary>
	protected override void SetupRemovedChip(int _Index)
	{
		if (m_Master == null)
		{
			StraightChipRemoving(_Index);
			return;
		}

		m_Chips[_Index].transform.position = m_Master.GetChipPosition(m_Place, _Index);
		m_Chips[_Index].Source = m_Chips[_Index].transform.position;
		m_Chips[_Index].Target = m_Chips[_Index].transform.position;
	}
}
