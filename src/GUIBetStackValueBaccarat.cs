/*
 * Defines a baccarat bet stack label whose text style depends on who owns the bet. Instantiate
 * creates the component under a UI group, then runs the inherited Create setup with the rect,
 * value, owner, cell and table, and TextStyle overrides the base style choice.
 */
using UnityEngine;

public class GUIBetStackValueBaccarat : GUIStackValueBaccarat {
	public GUIBetStackValueBaccarat() {
		
	}
	
	public static GUIBetStackValueBaccarat Instantiate(UINode _Group,
	                                             string _ID,
	                                             Rect _Rect,
	                                             double _Value,
	                                             PlayerBase _Player,
	                                             BccCellType _CellType,
	                                             Baccarat _SceneTable,
													 bool _Animate,
	                                             bool _Temporary) {
		
		// CreateObject makes the component under _Group with _ID, and Create must follow before
		// the stack is returned so that its rect, value, owner and cell are set.
		GUIBetStackValueBaccarat _Result = UITools.CreateObject<GUIBetStackValueBaccarat>(_Group, _ID);
		
		_Result.Create(_Rect, _Value, _Player, _CellType, _SceneTable, _Animate, _Temporary);
		
		return _Result;
	}

	protected override UIStyle TextStyle {
		get {
			// Account players get the manual-player style, while a null Player or a non-account
			// one falls back to the host style; each branch picks the _hd variant when
			// AppConfig.IS_HD is set.
			if (Player != null && Player.Info.IsAccount) {
				return AppConfig.IS_HD ? UIRender.GetStyle("baccarat_stackvalue_manual_player_flag_hd") : UIRender.GetStyle("baccarat_stackvalue_manual_player_flag");
			} else {
				return AppConfig.IS_HD ? UIRender.GetStyle("baccarat_stackvalue_host_player_flag_hd") : UIRender.GetStyle("baccarat_stackvalue_host_player_flag");
			}
		}
	}
}
