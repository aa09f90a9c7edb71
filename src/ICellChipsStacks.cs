/*
 * Hands out chip stacks for cells, per place for one's own, and takes them back through the
 * matching Utilize method.
 */
using UnityEngine;

public interface ICellChipsStacks
{
	ChipCreatorManager.ChipStack CreateOwnStack(int _Place, Vector3 _Pos);
	ChipCreatorManager.ChipStack CreateStack(Vector3 _Pos);
	void UtilizeOwnCellStack(int _Place, ChipCreatorManager.ChipStack _ChipStack);
	void UtilizeCellStack(ChipCreatorManager.ChipStack _ChipStack);
}
