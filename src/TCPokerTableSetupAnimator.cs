/*
 * Supplies the base table animator with the camera states of a three-card poker table, their
 * invalid and default values, and the animation graph loaded from Resources.
 */
using System;
using UnityEngine;



/// <summary>
/// Анимация сцены стола TCPoker.
/// </summary>
public class TCPokerTableSetupAnimator : TableSetupAnimator
{
	/// <summary>
	///  Доступные состояния анимации.
	/// </summary>
	public enum TableState
	{
        None		=	0,
		Spectate	=	1,
		Place0		=	2,
		Place1		=	3,
		Place2		=	4,
		BetPlace0	=	5,
		BetPlace1	=	6,
		BetPlace2	=	7,
	}

    protected override Type EnumType
    {
		get { return typeof(TableState); }
    }

    protected override Enum InvalidValue
    {
        get { return TableState.None; }
    }

    protected override Enum DefaultValue
    {
        get { return TableState.Spectate; }
    }

    protected override ISMAnimGraph LoadGraph()
    {
		// Tables alternate between two graph assets by slot parity: slot 3 gives 3 % 2 = 1, so
		// TCPokerCamera1 is loaded.
		string assetName = "TCPokerCamera" + (int)m_Table.Slot % 2;

		// Загружаем граф
		return Resources.Load<SMAnimGraph>(assetName);
    }

}
