/*
 * Chip tray that supplies the ChipTrayBase hooks from the Roulette: chips and stacks come from
 * ChipStore, limits from the table config, and tilt clips from ChipAnimator. Init stores the
 * Roulette before DoInit, because the hooks read it.
 */
using UnityEngine;

public class GUIChipTray : ChipTrayBase
{
	private Roulette m_Roulette;
	
	public void Init(Roulette _Roulette)
	{
		m_Roulette = _Roulette;
		
		DoInit();
	}

	public override Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown)
	{
		Vector3 trayPos = m_TrayPos.transform.position;

		// Chips arrive beside the top chip when one exists, otherwise beside the tray point.
		if (m_Chips.Count > 0 && m_Chips[m_Chips.Count-1] != null)
		{
			trayPos = m_Chips[m_Chips.Count-1].transform.position;
		}
		
		float addY = 0;
		
		// Without a player z stays unchanged; the local account's chips land 0.07 forward and
		// other players' chips land 0.07 back. A top chip at z 1.0 gives 1.07 for the local
		// player.
		if (_Player != null)
		{
			if (((PlayerInfo)_Player.Info) != null && Account.instance != null && _Player.Info.ID == Account.instance.ID)
			{
				addY = 0.07f;
			}
			else
			{
				addY = -0.07f;
			}
		}

		trayPos = new Vector3(trayPos.x + 0.2f, 
		                              ChipAnimatorBase.GetBaseY() + 0.21f,
		                              trayPos.z + addY);
		
		return trayPos;
	}

	public override Quaternion GetInputRot()
	{
		return Quaternion.identity;
	}

	public override Vector3 GetChipToTarget(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown)
	{
		return GetInputPos(_Player, _ChipType);
	}
	
	public override Quaternion GetChipToRot()
	{
		return GetInputRot();
	}

	public override Vector3 GetNextPos()
	{
		return m_TrayPos.transform.position;
	}

	protected override void SetupTrayChipLabel(Chip _Chip)
	{
		// Tray chip labels are shrunk to 75% of their size.
		_Chip.Label.GetComponent<TextMesh>().characterSize *= 0.75f;
	}

	protected override Chip CrtChip(ChipType _ChipType, PlayerBase _Player)
	{
		return m_Roulette.ChipStore.CreateChip(_Player as PlayerRoulette, _ChipType, true);
	}

	protected override bool UseOptimizedFlow()
	{
		return true;
	}

	protected override int ChipsLimit(Chip _Chip)
	{
		// One more than the tray maximum, doubled for the local account's chips: a maximum of 10
		// gives 11, or 22.
		int chipLimit = m_Roulette.TableConfig.ActiveConfig.MaxChipNumInTray + 1;

		if (_Chip.Owner != null && _Chip.Owner.Info.ID == Account.instance.ID)
		{
			chipLimit *= 2;
		}
		
		return chipLimit;
	}

	protected override int ChipsLimit()
	{
		return m_Roulette.TableConfig.ActiveConfig.MaxChipNumInTray;
	}

	protected override Transform InputPosTransform()
	{
		// The input point is the child named TrayPos.
		return transform.Find("TrayPos").transform;
	}

	protected override IChipInfoData ChipInfo()
	{
		return m_Roulette;
	}

	protected override AnimationClip[] GetClips()
	{
		return m_Roulette.ChipAnimator.TiltAnimations;
	}

	protected override void UtilizeStack(ChipCreatorManager.ChipStack _Stack)
	{
		m_Roulette.ChipStore.UtilizeTrayStack(_Stack);
	}
	
	protected override ChipCreatorManager.ChipStack CrtStack(Vector3 _Pos) 
	{
		return m_Roulette.ChipStore.CreateTrayStack(_Pos);
	}

	protected override void SetupAddedChipTransform(Chip _NewChip)
	{
		StraightChipAdding(_NewChip);
	}
	
	protected override void SetupRemovedChip(int _Index)
	{
		StraightChipRemoving(_Index);
	}
}
