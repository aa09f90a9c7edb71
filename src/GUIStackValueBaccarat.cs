/*
 * Shows a bet value as a fading balloon label above the chips of one baccarat table cell. Create
 * stores the player, value, cell type and table, picks a left or right anchor from the player's
 * seat, and passes the value as a currency string to the base Create. The base class then uses
 * GetTargetPos to place the label, so Create must run before it.
 */
using UnityEngine;

public abstract class GUIStackValueBaccarat : GUIInfoBaloon
{
	public const float SHOW_TOTAL_BET_TIME = 0.8f;

	private double m_Value = 0.0;
	public double CurrValue { get {return m_Value;} }

	//--------------------------------------------------------------
	protected override bool JumpOnStart { get {return false;} }
	protected override float MinShowValue { get {return SHOW_TOTAL_BET_TIME;} }
	protected override bool MoveWhileFadingOut { get {return true;} }
	protected override float FadeInTime { get {return 0.35f;} }
	protected override float FadeOutTime { get {return 0.9f;} }

	//--------------------------------------------------------------
	private PlayerBase m_Player = null;
	protected PlayerBase Player { get {return m_Player;} }

	private BccCellType m_CellType = BccCellType.PLAYER;

	private Baccarat m_Table = null;

	//--------------------------------------------------------------
	protected GUIStackValueBaccarat()
	{
	}

	//--------------------------------------------------------------
	protected override Vector3 GetTargetPos()
	{
		// With no player, or a player who is out of the game, the label target falls back to the
		// world origin.
		if(m_Player == null || !m_Player.InGame()) return Vector3.zero;

		BaccaratCell currentCell = m_Table.DealerAnimator.GetCell(m_Player, m_CellType);
		
		Chip topChip = currentCell.Chips.TopChip();
		// A stack with no top chip, or whose top chip is still in store, has nothing on the table,
		// so the label sits one chip width above the cell's bet position.
		if(topChip == null || topChip.InStore)
			return currentCell.GetBetPosition() + Vector3.up * m_Table.ChipWidth();

		return topChip.transform.position + Vector3.up * m_Table.ChipWidth();
	}

	//--------------------------------------------------------------
	protected void Create(Rect _Rect, double _Value, PlayerBase _Player, BccCellType _CellType, Baccarat _SceneTable, bool _Animate, bool _Temporary)
	{
		m_Player = _Player;
		m_Value = _Value;
		m_CellType = _CellType;
		m_Table = _SceneTable;

		AnchorType anchor = StackValueAnchor(_Player);

		// A temporary label gets a lifetime of 1.5; otherwise -1 is passed.
		base.Create(_Rect, Utility.ToDisplayCurrencyString(m_Value, true, false, false, true, false), _SceneTable.GUICamera, anchor, _Animate, _Temporary ? 1.5f : -1f); 
	}

	//--------------------------------------------------------------
	protected override void CreateLabelContent(UINode _Group, Rect _Rect, AnchorType _AnchorType, string _Value)
	{
		switch (_AnchorType)
		{
			case AnchorType.Left:
			{
				// The style is copied so that mirroring it for left-anchored labels does not
				// change the shared TextStyle.
				UIStyle style = new UIStyle(TextStyle);
				style.StateNormal.ReflectType = UIReflectType.Horizontal;

				UILabel.Create(_Group, "baloon", _Rect, _Value, style);
				break;
			}
			case AnchorType.Right:
			{
				UILabel.Create(_Group, "baloon", _Rect, _Value, TextStyle);
				break;
			}
		}
	}

	//--------------------------------------------------------------
	protected override void FadeInFunc(UINode _Label, AnchorType _AnchorType, float _Phase)
	{
		// Opacity follows an ease-out curve of the fade phase, clamped to the range 0 to 1.
		_Label.SetAlpha(Mathf.Clamp01(EaseFunction.EaseOut.Get(_Phase)));
	}

	//--------------------------------------------------------------
	private AnchorType StackValueAnchor(PlayerBase _Player)
	{
		// Seats above 2 anchor left and seats below 2 anchor right. At seat 2 the cell decides:
		// for example, PlaceIndex 2 with TIE gives Left, and BANKPAIR gives Right.
		if (_Player.PlaceIndex > 2)
			return AnchorType.Left;
		else if (_Player.PlaceIndex < 2)
			return AnchorType.Right;
		else
		{
			switch(m_CellType)
			{
				case BccCellType.PLAYER:
				case BccCellType.BANK:
				case BccCellType.TIE:
					return AnchorType.Left;
				
				case BccCellType.PLAYERPAIR:
				case BccCellType.BANKPAIR:
					return AnchorType.Right;
			}
		}

		// Reached only at seat 2 when the cell type matches none of the listed cases.
		return AnchorType.Right;
	}
}
