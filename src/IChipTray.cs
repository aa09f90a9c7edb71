/*
 * Chip tray contract: the next free position, and adding or removing a player's chip of a given
 * type.
 */
using UnityEngine;

public interface IChipTray
{
	Vector3 GetNextPos();
	void AddChipInTheEnd(PlayerBase _Player, ChipType _ChipType, bool _SequencedAnimation, bool _Refresh);
	void RemoveChip(PlayerBase _Player, ChipType _Type, bool _SequencedAnimation = true);
}
