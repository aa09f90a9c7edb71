/*
 * Chip flight endpoints: target and start positions per player and chip type, with matching
 * rotations.
 */
using UnityEngine;

public interface IChipTo
{
	Vector3 GetChipToTarget(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown);
	Quaternion GetChipToRot();
}

public interface IChipFrom
{
	Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown);
	Quaternion GetInputRot();
}
