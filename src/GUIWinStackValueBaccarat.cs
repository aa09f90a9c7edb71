/*
 * Creates the win-amount form of the baccarat stack balloon: Instantiate builds the node under the
 * given group and forwards every argument to the shared Create. Its only addition is the text
 * style.
 */
using UnityEngine;

public class GUIWinStackValueBaccarat : GUIStackValueBaccarat
{
	/// <summary>
	/// HD builds use the _hd variant of the style.
	/// </summary>
	protected override UIStyle TextStyle { get { return AppConfig.IS_HD ? UIRender.GetStyle("baccarat_win_stackvalue_flag_hd") : UIRender.GetStyle("baccarat_win_stackvalue_flag"); } }

	//--------------------------------------------------------------
	public static GUIWinStackValueBaccarat Instantiate(UINode _Group, string _ID, Rect _Rect, double _Value, PlayerBase _Player, BccCellType _CellType, Baccarat _SceneTable, bool _Animate, bool _Temporary)
	{
		GUIWinStackValueBaccarat node = UITools.CreateObject<GUIWinStackValueBaccarat>(_Group, _ID);

		node.Create(_Rect, _Value, _Player, _CellType, _SceneTable, _Animate, _Temporary);

		return node;
	}
}
