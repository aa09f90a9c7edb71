/*
 * Shows a chip being dragged over the roulette table, with the static instance holding at most one
 * at a time. While the chip exists, it wraps DialogManager's start and hide resolvers so that any
 * dialog removes the chip before the earlier resolver runs. DoDestroy puts those resolvers back.
 * Each touch move re-highlights the cell or anonce under the chip centre and moves the chip and
 * its cost label. A touch up forwards a TouchUp at the chip centre to the current control round,
 * then removes the chip.
 */
using System;
using UnityEngine;

public class GUIDraggedChip : UINode
{
	Vector2 ChipCenter
	{
		get
		{
			return m_Chip.RectInWCS.center;
		}
	}

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.All;
		}
	}

	public ChipType ChipType
	{
		get
		{
			return m_DraggedChipType;
		}
	}

	public BetInfo2 Bet
	{
		get
		{
			return m_Bet;
		}
	}

	public int BetIndex
	{
		get
		{
			return m_BetIndex;
		}
	}

	Vector2 ChipOffset
	{
		get; set;
	}

	static public void Instantiate(Roulette _Roulette, ChipType _ChipType, double _Amount, BetInfo2 _Bet, int _BetIndex, Vector2 _InitPos)
	{
		// An existing dragged chip is removed before the new one is made.
		if (instance.IsNotNULL())
		{
			instance.Remove();
		}
		
		instance = UITools.CreateObject<GUIDraggedChip>(_Roulette.UIRootForDraggedChip, "DraggedChip");
		instance.Create(_Roulette, _ChipType, _Amount, _Bet, _BetIndex, _InitPos);
	}

	bool OnHideDialogResolver(UIDialog.BehaviourType _Type)
	{
		Remove();

		// Chains to the resolver that was in place before this chip. If there was none, it returns
		// true.
		return m_PrevHideResolver != null ? m_PrevHideResolver(_Type) : true;
	}
	
	bool OnStartDialogResolver(UIDialog.BehaviourType _Type)
	{
		Remove();

		return m_PrevStartResolver != null ? m_PrevStartResolver(_Type) : true;
	}

	protected override void DoAwake()
	{
		base.DoAwake();

		// The current resolvers are saved before they are replaced, so DoDestroy can restore them
		// and the wrappers can chain to them.
		m_PrevStartResolver = DialogManager.instance.OnStartResolver;
		m_PrevHideResolver = DialogManager.instance.OnHideResolver;

		DialogManager.instance.OnStartResolver = OnStartDialogResolver;
		DialogManager.instance.OnHideResolver = OnHideDialogResolver;

		UIRender.HotControl = 0;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();

		// Restores the saved resolvers, or DialogManager's default ones when none were saved.
		DialogManager.instance.OnStartResolver = (m_PrevStartResolver  == null )? DialogManager.StartResolver : m_PrevStartResolver;
		DialogManager.instance.OnHideResolver = (m_PrevHideResolver == null )? DialogManager.HideResolver : m_PrevHideResolver;

		ResetSpelledCells();
		UIRender.HotControl = 0;
		instance = null;
	}

	public CollisionManager.HitInfo HitTheTable(Vector2 _ScreenPoint, Roulette _Roulette, params int[] _Layers)
	{
		Ray Ray = _Roulette.GUICamera.Camera.ScreenPointToRay(_ScreenPoint);
		// Hit-tests against the requested layers, passing the roulette's objects layer mask as a
		// separate argument.
		CollisionManager.HitInfo HitInfo = CollisionManager.Raycast(
			Ray,
			Layers.GetFlags(_Layers),
			Layers.GetFlags(_Roulette.ObjectsLayer));
		return HitInfo;
	}
	
	public void Create(Roulette _Roulette, ChipType _ChipType, double _Amount, BetInfo2 _Bet, int _BetIndex, Vector2 _InitPos)
	{
		base.Create(UICamera.viewPort);

		m_DraggedChipType = _ChipType;
		m_Roulette = _Roulette;
		m_Bet = _Bet;
		m_BetIndex = _BetIndex;
	
		UIStyle ChipStyle = UIUtils.GetChipStyle(m_DraggedChipType, false);
		
		// The chip is drawn at 1.4 times its sprite size, centred on _InitPos and shifted 6 units
		// toward smaller x and y. A 40-wide sprite, for example, becomes 56 wide with x = initX -
		// 28 - 6.
		float SizeScale = 1.4f;
		
		Rect ChipRect = new Rect(
			_InitPos.x - 0.5f * SizeScale * ChipStyle.SpriteSize.width - 6.0f,
			_InitPos.y - 0.5f * SizeScale * ChipStyle.SpriteSize.height - 6.0f,
			SizeScale * ChipStyle.SpriteSize.width,
			SizeScale * ChipStyle.SpriteSize.height);
		
		m_Chip = UIImage.Create(this, "chip", ChipRect, ChipStyle);

		UIStyle TextCostStyle = UIRender.GetStyle("game_control_dragged_chip_text");
		
		m_TextCost = UIText.Create(this, "chip_cost", ChipRect,
			Utility.CashToCompactString(_Amount), TextCostStyle);

		// MoveEvent adds this shift only for touch input: one sprite height toward negative y.
		ChipOffset = new Vector2(0,-ChipStyle.SpriteSize.height);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);

		switch (_Event.Type)
		{
		case UIEventType.TouchMove:
			MoveEvent(_Event);
			break;
			
		case UIEventType.TouchUp:
			TouchUpEvent();
			break;
		}
		
		// TouchUp is left unused so that it can still reach other handlers. Every other event is
		// consumed here.
		if (_Event.Type != UIEventType.TouchUp)
		{
			UseEvent(_Event);
		}
	}
	
	void TouchUpEvent()
	{
		//Sending touch event
		if (m_Roulette.CurrControlRound != null)
		{
			// Passes the chip's world-space centre to the round, not the pointer position.
			m_Roulette.CurrControlRound.Select(new UIEvent()
			                                   {
				Position = ChipCenter,
				Type = UIEventType.TouchUp
			});
		}
		
		Remove();
	}

	void MoveEvent(UIEvent _Event)
	{
		//clear old cell highlighting
		ResetSpelledCells();
		
		//get hit info
		Vector2 ChipPos = UICamera.Camera.WorldToScreenPoint(ChipCenter);
		CollisionManager.HitInfo HitInfo = HitTheTable(ChipPos, m_Roulette, m_Roulette.LayerAnonce, m_Roulette.LayerCell);
		Cell Cell = null;
		if (HitInfo != null)
		{
			//check cell
			if (HitInfo.Layer == m_Roulette.LayerCell)
			{
				Cell = HitInfo.Collision.GetComponent<Cell>();
			}
			//check anonce
			if (HitInfo.Layer == m_Roulette.LayerAnonce)
			{
				Anonce Anonce = HitInfo.Collision.GetComponent<Anonce>();
				if (Anonce != null)
				{
					//show one cell
					SetSpelledAnonce(Anonce);
				}
			}
		}
		//check cell
		if (Cell != null)
		{
			//show active cells
			SetSpelledCells(new[] { Cell });
		}
		
		//update position
		if (m_Chip.IsNotNULL())
		{
			// The offset moves the chip's local rect centre onto the pointer.
			m_Chip.Offset = _Event.Position - m_Chip.RectInLCS.center;
			if (_Event.SourceType == UIEventSource.Touch)
			{
				m_Chip.Offset += ChipOffset;
			}
		}
		if (m_TextCost.IsNotNULL())
		{
			m_TextCost.Offset = _Event.Position - m_TextCost.RectInLCS.center;
			if (_Event.SourceType == UIEventSource.Touch)
			{
				m_TextCost.Offset += ChipOffset;
			}
		}
	}

	void SetSpelledCells(Cell[] _Cells)
	{
		m_Roulette.Tablo.SetActiveCells(_Cells, true, 1.0f);
	}

	void SetSpelledAnonce(Anonce _Anonce)
	{
		m_Roulette.Tablo.ActiveAnonce = _Anonce;
	}
	
	void ResetSpelledCells()
	{
		m_Roulette.Tablo.ResetActiveCells();
		m_Roulette.Tablo.ResetAnonceCells();
	}

	//members
	Roulette m_Roulette = null;
	BetInfo2 m_Bet;
	int m_BetIndex;
	ChipType m_DraggedChipType;
	UINode m_Chip;
	UIText m_TextCost;
	Func<UIDialog.BehaviourType, bool> m_PrevStartResolver;
	Func<UIDialog.BehaviourType, bool> m_PrevHideResolver;

	public static GUIDraggedChip instance = null;
};
