/*
 * One Cleopatra tile. It holds a hidden inactive image, a clickable active button with a
 * hand-shaped hit polygon, a payout glyph label and an idle effect. Create must run first, and the
 * static factory does this. Show turns the button on and enables taps after a scale-in. Claim
 * plays the picked-tile effects and shows the inactive backing. Open reveals a tile that was not
 * picked, using inactive glyphs, and blocks its taps.
 */
using System;
using System.Collections;
using UnityEngine;

public class UISlotsCleopatraTilesItem : UISlotsBonusItem
{
	public static UISlotsCleopatraTilesItem Create(UINode _Group, string _ID, Rect _Rect, Action _Action)
	{
		UISlotsCleopatraTilesItem item = UITools.CreateObject<UISlotsCleopatraTilesItem>(_Group, _ID);
		item.Create(_Rect, _Action);
		return item;
	}

	private UIStyle ActiveStyle { get { return UIRender.GetStyle("slots_cleopatra_bonus_item_active"); } }
	private UIStyle InactiveStyle { get { return UIRender.GetStyle("slots_cleopatra_bonus_item_inactive"); } }

	private UIButton m_ActiveNode;
	private UINode m_InactiveNode;
	private UINode m_PayoutPivot;
	private UIGlyphText m_PayoutLabel;

	private UISlotsFX m_IdleFX;
	private UINode m_FX;
	private Vector3 m_FXScale;

	/// <summary>
	/// When the object is inactive in the hierarchy, the coroutine can't run, so taps are enabled
	/// at once without animation.
	/// </summary>
	public override void Show(float _Delay = 0.0f)
	{
		if (this.m_ActiveNode.IsNotNULL())
		{
			this.m_ActiveNode.gameObject.SetActive(true);
		}

		IEnumerator coroutine = SlotsBonusItemScaleAnimator.AnimateRoutine(this.m_ActiveNode, _Delay, 0.45f, () =>
		{
			if (this.m_ActiveNode.IsNotNULL())
			{
				this.m_ActiveNode.IgnoreEvents = false;
			}
		});
		if (this.gameObject.activeInHierarchy)
		{
			this.StartCoroutine(coroutine);
		}
		else if (this.m_ActiveNode.IsNotNULL())
		{
			this.m_ActiveNode.IgnoreEvents = false;
		}
	}

	/// <summary>
	/// For the picked tile: select effect at the centre, inactive backing shown, reward text set,
	/// idle effect shrunk to zero over 0.15 s, then the base claim routine.
	/// </summary>
	public override void Claim(SlotsRewardInfo _SlotsRewardInfo)
	{
		this.CreateSelectFX(this, Vector2.zero);

		if (this.m_InactiveNode.IsNotNULL())
		{
			this.m_InactiveNode.gameObject.SetActive(true);
		}
		
		if (this.m_PayoutLabel.IsNotNULL())
		{
			this.m_PayoutLabel.Text = GetRewardLabel(_SlotsRewardInfo);
		}
		
		if (this.m_IdleFX.IsNotNULL())
		{
			this.StartCoroutine(this.FXScaleRoutine(this.m_IdleFX, 1.0f, 0.0f, 0.15f));
		}

		this.StartCoroutine(ClaimRoutine(this.m_ActiveNode, this.m_PayoutPivot));
	}

	/// <summary>
	/// Taps are blocked first, so an unpicked tile can no longer trigger the selection once it is
	/// revealed.
	/// </summary>
	public override void Open(SlotsRewardInfo _SlotsRewardInfo)
	{
		if (this.m_ActiveNode.IsNotNULL())
		{
			this.m_ActiveNode.IgnoreEvents = true;
		}

		if (this.m_PayoutLabel.IsNotNULL())
		{
			this.m_PayoutLabel.SetStyles(GetInactiveGlyph);
			this.m_PayoutLabel.Text = GetRewardLabel(_SlotsRewardInfo);
		}
		
		if (this.m_IdleFX.IsNotNULL())
		{
			this.StartCoroutine(this.FXScaleRoutine(this.m_IdleFX, 1.0f, 0.0f, 0.15f));
		}

		this.StartCoroutine(OpenRoutine(this.m_ActiveNode, this.m_PayoutPivot));
	}

	/// <summary>
	/// Both visual nodes start hidden, and the button also ignores events, so nothing can be tapped
	/// until Show runs.
	/// </summary>
	void Create(Rect _Rect, Action _Action)
	{
		base.Create(_Rect);

		UIStyle activeStyle = this.ActiveStyle;
		UIStyle inactiveStyle = this.InactiveStyle;

		this.m_InactiveNode = UIImage.Create(
			this,
			"inactive",
			this.CalcInactiveRect(_Rect.size, activeStyle, inactiveStyle),
			inactiveStyle);

		this.m_InactiveNode.gameObject.SetActive(false);

		UISize fitInto = activeStyle.SpriteSize;
		// The larger ratio fits the sprite inside the tile while keeping its aspect. A 200x150
		// sprite in a 100x100 tile gives max(2, 1.5) = 2, so it becomes 100x75.
		float scaleDown = Mathf.Max(fitInto.width / this.RectInLCS.width, fitInto.height / this.RectInLCS.height);
		UISize activeSize = fitInto / scaleDown;

		this.m_ActiveNode = UIButton.Create(
			_Group: this,
			_ID: "active",
			_Rect: new Rect(this.RectInLCS.center - activeSize / 2.0f, activeSize),
			_Style: activeStyle,
			_Text: string.Empty, _Action: _Action,
			_HoverModificator: UIButtonHoverModificator.SoftDarkenColor);
		// The tap area is the four-point polygon from CalculateVertices, not the full rectangle.
		this.m_ActiveNode.SetShape(new UIButtonShapeMesh(this.CalculateVertices(activeSize)));
		this.m_ActiveNode.IgnoreEvents = true;

		this.m_ActiveNode.gameObject.SetActive(false);
		
		this.m_PayoutPivot = UINode.Create(this, "payout_pivot", this.RectInLCS, _Centered: true);
		// The label can draw only the listed characters. The "#" glyph is mapped to the reveal
		// style by the glyph overrides below.
		this.m_PayoutLabel = UIGlyphText.Create(
			_Group: this.m_PayoutPivot,
			_ID: "payout",
			_Rect: this.m_PayoutPivot.RectInLCS,
			_Text: string.Empty,
			_Fit: false,
			_Alignment: TextAnchor.MiddleCenter,
			_GetCharacter: this.GetActiveGlyph,
			_Charset: ".1234567890$KMBTQ千萬億万亿#+",
			_Spacing: 0.0f,
			_ScaleFactor: 1.0f);

        // Effect size is relative to a 215 px tile. A 107.5 px tile gives scale 0.5 and offset
        // (-3.225, -15).
        float fxScale = activeSize.width / 215.0f;
		Vector2 fxOffset = new Vector2(-activeSize.width * 0.03f, -30.0f * fxScale);
		this.m_IdleFX = this.CreateIdleFX(this, fxOffset, fxScale);
	}

	/// <summary>
	/// "#" gets the reveal glyph style; every other symbol falls through to the base style.
	/// </summary>
	protected override UIStyle GetActiveGlyph(string _Symbol)
	{
		if (_Symbol == "#")
		{
			return UIRender.GetStyle("slots_cleopatra_bonus_reveal_glyph");
		}

		return base.GetActiveGlyph(_Symbol);
	}

	protected override UIStyle GetInactiveGlyph(string _Symbol)
	{
		if (_Symbol == "#")
		{
			return UIRender.GetStyle("slots_cleopatra_bonus_reveal_glyph");
		}

		return base.GetInactiveGlyph(_Symbol);
	}

	/// <summary>
	/// The sprite is fitted into the target by the smaller ratio, and the four points are placed as
	/// fractions of that fitted size around the target's half-size. For a 100x75 target with a
	/// 200x150 sprite: scale 0.5, halfRect (50, 37.5), first point (50, 0).
	/// </summary>
	private UnityEngine.Vector2[] CalculateVertices(Vector2 _TargetSize)
	{
		UnityEngine.Vector2 spriteSize = this.ActiveStyle.SpriteSize;
		UnityEngine.Vector2 halfRect = _TargetSize / 2.0f;

		spriteSize *= Mathf.Min(_TargetSize.x / spriteSize.x, _TargetSize.y / spriteSize.y);

		return new[]
		{
			new Vector2(halfRect.x,						                halfRect.y - spriteSize.y * 0.5f),
			new Vector2(halfRect.x - spriteSize.x * 0.45f,		        halfRect.y + spriteSize.y * 0.15f),
			new Vector2(halfRect.x - spriteSize.x * 0.12f,		        halfRect.y + spriteSize.y * 0.42f),
			new Vector2(halfRect.x + spriteSize.x * 0.38f,		        halfRect.y + spriteSize.y * 0.25f)
		};
	}
}
