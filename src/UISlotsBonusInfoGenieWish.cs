/*
 * Builds a bonus info panel whose left, center and right carpet pieces come from fixed styles, and
 * adds two brush sprites at the outer edge of each side piece. The side pieces sit inside their
 * own scale nodes so they can be squeezed apart from the center. UpdateContent splits one phase
 * into two: the first half drives the base content and ScaleControl, which widens the center while
 * narrowing the sides, and the full phase drives the brush swings. The brush and scale-node fields
 * are filled in CreateLeft and CreateRight and are used without null checks, so those must have
 * run before any UpdateContent. When the target phase is below 1, every brush and scale node is
 * held at rest.
 */
using UnityEngine;

public class UISlotsBonusInfoGenieWish : UISlotBonusInfo
{
	#region Variables
	/// <summary>
	/// Side-piece scale nodes; ScaleControl brings their x scale down to 0.65 and back to 1, so
	/// each carpet end shrinks toward its node's origin.
	/// </summary>
	private UINode m_LeftScaleNode = null;
	private UINode m_RightScaleNode = null;
	/// <summary>
	/// Each brush field holds a zero-size group node, and the sprite inside it is offset so that
	/// rotating or scaling the group turns the brush about a fixed point of the sprite rather than
	/// its corner.
	/// </summary>
	private UINode	m_BrushLeftTop		= null;
	private UINode	m_BrushLeftBottom	= null;
	private UINode	m_BrushRightTop		= null;
	private UINode	m_BrushRightBottom	= null;

	/// <summary>
	/// Peak extra x scale of the top brushes, set in Create to the panel width times 0.001; a
	/// 600-wide panel gives 0.6, so the top brushes reach 1.6 times their width at phase 0.5.
	/// </summary>
	private float m_TopBrushScaleCoefficient;

	#endregion
	#region Methods

	/// <summary>
	/// Makes the component under _Group through UITools, then runs the protected Create, which
	/// builds the base panel and sets the brush coefficient.
	/// </summary>
	public static UISlotsBonusInfoGenieWish	Create(UINode _Group, string _ID, Rect _Rect, CreateContentDelegate _CreateContentDelegate, float _AnimationDuration = 0.75f)
	{
		UISlotsBonusInfoGenieWish instance  = UITools.CreateObject<UISlotsBonusInfoGenieWish>(_Group, _ID);
		instance.Create(_Rect, _CreateContentDelegate, _AnimationDuration);
		return instance;
	}

	protected override	UIStyle	LeftStyle
	{
		get
		{
			return UIRender.GetStyle("slots_genies_wish_bonus_carpet_left");
		}
	}

	protected override	UIStyle	CenterStyle
	{
		get
		{
			return UIRender.GetStyle("slots_genies_wish_bonus_carpet_center");
		}
	}

	protected override	UIStyle	RightStyle
	{
		get
		{
			return UIRender.GetStyle("slots_genies_wish_bonus_carpet_right");
		}
	}

	protected override	void	Create(Rect _Rect, CreateContentDelegate _CreateContentDelegate, float _AnimationDuration)
	{
		base.Create(_Rect, _CreateContentDelegate, _AnimationDuration);
		// Computed after base.Create because it reads RectInLCS, so wider panels get a longer
		// top-brush stretch.
		m_TopBrushScaleCoefficient = RectInLCS.width * 0.001f;
	}

	protected override	float	GetCenterVerticalOffset()
	{
		// The center piece is shifted by 7.5% of the panel height; a 200-high panel gives 15
		// units.
		return RectInLCS.height * 0.075f;
	}

	protected override	void	CreateLeft(UINode _Root, Rect _Rect)
	{
		// The node has zero size and sits at the rect's size, and the base left piece is drawn at
		// minus that size, so the node's origin lies at the piece's far corner and ScaleControl
		// narrows the piece toward that corner.
		m_LeftScaleNode = UINode.Create(_Root, "left", new Rect(_Rect.size, Vector2.zero), false);
		m_BrushLeftTop = CreateLeftTopBrush(m_LeftScaleNode, _Rect);
		m_BrushLeftBottom = CreateLeftBottomBrush(m_LeftScaleNode, _Rect);
		base.CreateLeft(m_LeftScaleNode, new Rect(-_Rect.size, _Rect.size));
	}

	private	UINode	CreateLeftTopBrush(UINode _Group, Rect _Rect)
	{
		// The group sits at half the width, 5 units inside y = -height; the sprite is shifted by
		// 79% of its width and 31% of its height, so the brush turns about that point.
		UINode brushGroup = UINode.Create(_Group, "brush_left_top", new Rect(-_Rect.width / 2f, -_Rect.height + 5f, 0f, 0f), false);
		UIStyle	style = UIRender.GetStyle("slots_genies_wish_bonus_brush_topleft");
		UISize size = style.SpriteSize;
		UIImage.Create(brushGroup, "brush", new Rect(-size.width * 0.79f, -size.height * 0.31f, size.width, size.height), style, false);
		return brushGroup;
	}

	private	UINode	CreateLeftBottomBrush(UINode _Group, Rect _Rect)
	{
		// The group sits at half the width, 5 units from y = 0; the sprite is centered in x and
		// shifted by 20% of its height, so the y stretch in AnimateBottomBrushes grows away from
		// that point.
		UINode brushGroup = UINode.Create(_Group, "brush_left_top", new Rect(-_Rect.width / 2f, -5f, 0f, 0f), false);
		UIStyle	style = UIRender.GetStyle("slots_genies_wish_bonus_brush_bottomleft");
		UISize size = style.SpriteSize;
		UIImage.Create(brushGroup, "brush", new Rect(-size.width * 0.5f, -size.height * 0.2f, size.width, size.height), style, false);
		return brushGroup;
	}
	
	protected	override	void	CreateRight(UINode _Root, Rect _Rect)
	{
		// Unlike the left side, this node takes the full _Rect, and the base right piece is laid
		// out in the node's own local rect.
		m_RightScaleNode = UINode.Create(_Root, "right", _Rect, false);
		m_BrushRightTop = CreateRightTopBrush(m_RightScaleNode, _Rect);
		m_BrushRightBottom = CreateRightBottomBrush(m_RightScaleNode, _Rect);
		base.CreateRight(m_RightScaleNode, m_RightScaleNode.RectInLCS);
	}

	private	UINode	CreateRightTopBrush(UINode _Group, Rect _Rect)
	{
		// Mirrors the top-left brush: the 21% x offset is the complement of 79%, so both brushes
		// pivot at the same relative point of their mirrored sprites.
		UINode brushGroup = UINode.Create(_Group, "brush_right_top", new Rect(_Rect.width / 2f, 5f, 0f, 0f), false);
		UIStyle	style = UIRender.GetStyle("slots_genies_wish_bonus_brush_topright");
		UISize size = style.SpriteSize;
		UIImage.Create(brushGroup, "brush", new Rect(-size.width * 0.21f, -size.height * 0.31f, size.width, size.height), style, false);
		return brushGroup;
	}

	private	UINode	CreateRightBottomBrush(UINode _Group, Rect _Rect)
	{
		// Mirrors the bottom-left brush at the opposite edge, 5 units inside y = height.
		UINode brushGroup = UINode.Create(_Group, "brush_right_top", new Rect(_Rect.width / 2f, _Rect.height - 5f, 0f, 0f), false);
		UIStyle	style = UIRender.GetStyle("slots_genies_wish_bonus_brush_bottomright");
		UISize size = style.SpriteSize;
		UIImage.Create(brushGroup, "brush", new Rect(-size.width * 0.5f, -size.height * 0.2f, size.width, size.height), style, false);
		return brushGroup;
	}

	protected override	void	UpdateContent(float _Phase, float _TargetPhase)
	{
		// Only the first half of the phase feeds the content: _Phase 0.25 gives 0.5 and _Phase 0.5
		// gives 1.
		float contentPhase = Utility.Remap01(_Phase, 0, 0.5f);
		// The base content finishes at contentPhase DEFAULT_ANIMATION_DURATION, the same point
		// where ScaleControl turns from stretching to relaxing.
		base.UpdateContent(Utility.Remap01(contentPhase, 0, DEFAULT_ANIMATION_DURATION), _TargetPhase);
		// Animation runs only when the target phase is at least 1; any lower target forces the
		// scale nodes and brushes back to rest.
		if (_TargetPhase >= 1f)
		{
			ScaleControl(contentPhase);
			
			// The brushes take the raw _Phase, so they keep moving through the second half after
			// the content is done.
			AnimateTopBrushes(_Phase);
			AnimateBottomBrushes(_Phase);
		}
		else
		{
			ScaleControl(0f);
			
			AnimateTopBrushes(0f);
			AnimateBottomBrushes(0f);
		}
	}

	private	void	AnimateTopBrushes(float _Phase)
	{
		// Left top brush angles: 0 at phase 0, 85 at 0.25, -10 at 0.4, 30 at 0.7, -5 at 0.9, 0 at
		// 1; the right brush takes the negated angles so the pair mirror each other. Each segment
		// remaps its own range to 0..1 and eases it with EaseInOutQuad.
		if (0f < _Phase && _Phase < 0.25f)
		{
			float phase = Utility.Remap01(_Phase, 0f, 0.25f);
			m_BrushLeftTop.transform.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.AngleAxis(85f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));
			m_BrushRightTop.transform.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.AngleAxis(-85f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));
		}
		else if (0.25f <= _Phase && _Phase < 0.4f)
		{
			float phase = Utility.Remap01(_Phase, 0.25f, 0.4f);
			m_BrushLeftTop.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(85f, Vector3.forward), Quaternion.AngleAxis(-10f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));
			m_BrushRightTop.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(-85f, Vector3.forward), Quaternion.AngleAxis(10f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));
		}
		else if (0.4f <= _Phase && _Phase < 0.7f)
		{
			float phase = Utility.Remap01(_Phase, 0.4f, 0.7f);
			m_BrushLeftTop.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(-10f, Vector3.forward), Quaternion.AngleAxis(30f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));
			m_BrushRightTop.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(10f, Vector3.forward), Quaternion.AngleAxis(-30f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));

			// Inside 0.4 to 0.7 the x scale also rises to 1 + m_TopBrushScaleCoefficient by 0.5
			// and returns to 1 by 0.7, so the later segments leave the scale alone.
			if (_Phase <= 0.5f)
			{
				float scalePhase = Utility.Remap01(_Phase, 0.4f, 0.5f);
				m_BrushLeftTop.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one, Vector3.one + Vector3.right * m_TopBrushScaleCoefficient, scalePhase);
				m_BrushRightTop.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one, Vector3.one + Vector3.right * m_TopBrushScaleCoefficient, scalePhase);
			}
			else
			{
				float scalePhase = Utility.Remap01(_Phase, 0.5f, 0.7f);
				m_BrushLeftTop.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one + Vector3.right * m_TopBrushScaleCoefficient, Vector3.one, scalePhase);
				m_BrushRightTop.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one + Vector3.right * m_TopBrushScaleCoefficient, Vector3.one, scalePhase);
			}
		}
		else if (0.7f <= _Phase && _Phase < 0.9f)
		{
			float phase = Utility.Remap01(_Phase, 0.7f, 0.9f);
			m_BrushLeftTop.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(30f, Vector3.forward), Quaternion.AngleAxis(-5f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));
			m_BrushRightTop.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(-30f, Vector3.forward), Quaternion.AngleAxis(5f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));
		}
		else if (0.9f <= _Phase && _Phase < 1f)
		{
			float phase = Utility.Remap01(_Phase, 0.9f, 1f);
			m_BrushLeftTop.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(-5f, Vector3.forward), Quaternion.identity, EaseFunction.EaseInOutQuad.Get(phase));
			m_BrushRightTop.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(5f, Vector3.forward), Quaternion.identity, EaseFunction.EaseInOutQuad.Get(phase));
		}
		else
		{
			// Reached at phase 0 exactly, since the first branch needs a phase above 0, and at 1
			// or more: both brushes go back to unit scale and no rotation.
			m_BrushLeftTop.transform.localScale = Vector3.one;
			m_BrushLeftTop.transform.localRotation = Quaternion.identity;
			m_BrushRightTop.transform.localScale = Vector3.one;
			m_BrushRightTop.transform.localRotation = Quaternion.identity;
		}
	}
	
	private	void	AnimateBottomBrushes(float _Phase)
	{
		// Bottom brushes stretch in y while rocking: scale 1.6 at 0.25, 1.45 at 0.4, 1.2 at 0.7
		// and 1 at 0.9; left angle -40, 50, -25, 15, then 0 at 1, with the right side negated.
		if (0f < _Phase && _Phase < 0.25f)
		{
			float phase = Utility.Remap01(_Phase, 0f, 0.25f);
			m_BrushLeftBottom.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one, Vector3.one + Vector3.up * 0.6f, phase);
			m_BrushLeftBottom.transform.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.AngleAxis(-40f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));
			m_BrushRightBottom.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one, Vector3.one + Vector3.up * 0.6f, phase);
			m_BrushRightBottom.transform.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.AngleAxis(40f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));
		}
		else if (0.25f <= _Phase && _Phase < 0.4f)
		{
			float phase = Utility.Remap01(_Phase, 0.25f, 0.4f);
			m_BrushLeftBottom.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one + Vector3.up * 0.6f, Vector3.one + Vector3.up * 0.45f, phase);
			m_BrushLeftBottom.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(-40f, Vector3.forward), Quaternion.AngleAxis(50f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));
			m_BrushRightBottom.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one + Vector3.up * 0.6f, Vector3.one + Vector3.up * 0.45f, phase);
			m_BrushRightBottom.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(40f, Vector3.forward), Quaternion.AngleAxis(-50f, Vector3.forward), EaseFunction.EaseInOutQuad.Get(phase));
		}
		else if (0.4f <= _Phase && _Phase < 0.7f)
		{
			float phase = Utility.Remap01(_Phase, 0.4f, 0.7f);
			m_BrushLeftBottom.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one + Vector3.up * 0.45f, Vector3.one + Vector3.up * 0.2f, phase);
			// From 0.4 on, the rotation lerps with the raw segment phase, without easing, while
			// the scale is still eased.
			m_BrushLeftBottom.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(50f, Vector3.forward), Quaternion.AngleAxis(-25f, Vector3.forward), phase);
			m_BrushRightBottom.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one + Vector3.up * 0.45f, Vector3.one + Vector3.up * 0.2f, phase);
			m_BrushRightBottom.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(-50f, Vector3.forward), Quaternion.AngleAxis(25f, Vector3.forward), phase);
		}
		else if (0.7f <= _Phase && _Phase < 0.9f)
		{
			float phase = Utility.Remap01(_Phase, 0.7f, 0.9f);
			m_BrushLeftBottom.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one + Vector3.up * 0.2f, Vector3.one, phase);
			m_BrushLeftBottom.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(-25f, Vector3.forward), Quaternion.AngleAxis(15f, Vector3.forward), phase);
			m_BrushRightBottom.transform.localScale = EaseFunction.EaseInOutQuad.Get(Vector3.one + Vector3.up * 0.2f, Vector3.one, phase);
			m_BrushRightBottom.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(25f, Vector3.forward), Quaternion.AngleAxis(-15f, Vector3.forward), phase);
		}
		else if (0.9f <= _Phase && _Phase < 1f)
		{
			// Scale already reached 1 at the end of the previous segment, so only rotation changes
			// here.
			float phase = Utility.Remap01(_Phase, 0.9f, 1f);
			m_BrushLeftBottom.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(15f, Vector3.forward), Quaternion.identity, phase);
			m_BrushRightBottom.transform.localRotation = Quaternion.Lerp(Quaternion.AngleAxis(-15f, Vector3.forward), Quaternion.identity, phase);
		}
		else
		{
			m_BrushLeftBottom.transform.localScale = Vector3.one;
			m_BrushLeftBottom.transform.localRotation = Quaternion.identity;
			m_BrushRightBottom.transform.localScale = Vector3.one;
			m_BrushRightBottom.transform.localRotation = Quaternion.identity;
		}
	}

	private	void	ScaleControl(float _Phase)
	{
		// Takes the content phase: from 0.5 to DEFAULT_ANIMATION_DURATION the center node widens
		// to 1.2 in x while both side nodes narrow to 0.65, all eased out; from there to 1 all
		// three return to 1. Below 0.5 and from 1 on, all three stay at unit scale, so with _Phase
		// 0.2 (contentPhase 0.4) nothing is scaled yet.
		if (0.5f <= _Phase && _Phase < DEFAULT_ANIMATION_DURATION)
		{
			float phase = Utility.Remap01(_Phase, 0.5f, DEFAULT_ANIMATION_DURATION);
			ScaleNode.transform.localScale = EaseFunction.EaseOut.Get(Vector3.one, Vector3.one + Vector3.right * 0.2f, phase);
			m_LeftScaleNode.transform.localScale = EaseFunction.EaseOut.Get(Vector3.one, Vector3.one - Vector3.right * 0.35f, phase);
			m_RightScaleNode.transform.localScale = EaseFunction.EaseOut.Get(Vector3.one, Vector3.one - Vector3.right * 0.35f, phase);
		}
		else if (DEFAULT_ANIMATION_DURATION <= _Phase && _Phase < 1f)
		{
			float phase = Utility.Remap01(_Phase, DEFAULT_ANIMATION_DURATION, 1f);
			ScaleNode.transform.localScale = EaseFunction.EaseOut.Get(Vector3.one + Vector3.right * 0.2f, Vector3.one, phase);
			m_LeftScaleNode.transform.localScale = EaseFunction.EaseOut.Get(Vector3.one - Vector3.right * 0.35f, Vector3.one, phase);
			m_RightScaleNode.transform.localScale = EaseFunction.EaseOut.Get(Vector3.one - Vector3.right * 0.35f, Vector3.one, phase);
		}
		else
		{
			ScaleNode.transform.localScale = Vector3.one;
			m_LeftScaleNode.transform.localScale = Vector3.one;
			m_RightScaleNode.transform.localScale = Vector3.one;
		}
	}
	#endregion
}
