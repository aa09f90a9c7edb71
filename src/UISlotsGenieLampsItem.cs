/*
 * A lamp item that plays an entry effect, slides into place, bobs while idle, and shows a payout
 * once it is claimed or opened. Create builds the effect and adds the clickable lamp inside the
 * effect's item container when that component is present, plus a payout label on its own pivot.
 * MoveTo slides the item and then starts the idle bob, which loops only while m_Idle is true. Show
 * sets that flag; Claim and Open clear it before starting their own reveal coroutine.
 */
using System.Collections;
using UnityEngine;

public class UISlotsGenieLampsItem : UISlotsBonusItem
{
	#region Variables
	/// <summary>
	/// Stays null if the effect lacks a SlotsGenieLampsItemFX with an item container.
	/// </summary>
	private	UINode			m_ActiveNode		= null;
	private	UINode			m_PayoutPivot		= null;
	private	UIGlyphText		m_PayoutLabel		= null;
	private	UIAttributeColor m_AttributeColor	= null;
	private	UISlotsFX		m_ShowFX			= null;
	/// <summary>
	/// Keeps IdleRoutine looping. If it is false when the idle loop is reached, the bob never
	/// starts, so Show has to come before MoveTo finishes.
	/// </summary>
	private bool			m_Idle				= false;
	#endregion
	#region Methods
	public	static	UISlotsGenieLampsItem	Create(UINode _Group, string _ID, Rect _Rect, System.Action _Action)
	{
		UISlotsGenieLampsItem instance = UITools.CreateObject<UISlotsGenieLampsItem>(_Group, _ID);
		instance.Create(_Rect, _Action);
		return instance;
	}

	public	override	void	Show(float _Delay = 0f)
	{
		if (ExtensionUINode.IsNotNULL(m_ShowFX))
		{
			m_ShowFX.Play();
		}
		m_Idle = true;
	}

	public	override	void	Claim(SlotsRewardInfo _SlotsRewardInfo)
	{
		if (ExtensionUINode.IsNotNULL(m_ActiveNode))
		{
			// Input is turned off before the reveal so the lamp can't be pressed again.
			m_ActiveNode.IgnoreEvents = true;
		}
		if (ExtensionUINode.IsNotNULL(m_PayoutLabel))
		{
			m_PayoutLabel.Text = GetRewardLabel(_SlotsRewardInfo);
		}
		m_Idle = false;
		StartCoroutine(ClaimLampRoutine());
	}

	public	override	void	Open(SlotsRewardInfo _SlotsRewardInfo)
	{
		if (ExtensionUINode.IsNotNULL(m_ActiveNode))
		{
			m_ActiveNode.IgnoreEvents = true;
		}
		if (ExtensionUINode.IsNotNULL(m_PayoutLabel))
		{
			// Open switches the label to the inactive glyph set; Claim keeps the active set from
			// Create.
			m_PayoutLabel.SetStyles(GetInactiveGlyph);
			m_PayoutLabel.Text = GetRewardLabel(_SlotsRewardInfo);
		}
		m_Idle = false;
		StartCoroutine(OpenLampRoutine());
	}

	public	void	MoveTo(float _Delay, Vector2 _TargetPosition)
	{
		StartCoroutine(MoveRoutine(_Delay, _TargetPosition));
	}

	private	void	Create(Rect _Rect, System.Action _Action)
	{
		base.Create(_Rect);

		UIStyle	defaultStyle	= UIRender.GetStyle("slots_genies_bonus_genie_lamps_item");

		m_ShowFX = UISlotsItemFX.Create(this, "fx", RectInLCS, "slots_overlay_bonus_fx");
		SlotsGenieLampsItemFX showFX = m_ShowFX.FXNode.gameObject.GetComponent<SlotsGenieLampsItemFX>();
		if (showFX != null && showFX.ItemContainer != null)
		{
			float width				= m_ShowFX.RectInLCS.width;
			float height			= m_ShowFX.RectInLCS.height;
			UINode itemContainer	= UITools.AttachNode<UINode>(showFX.ItemContainer);

			itemContainer.RectInLCS	= new Rect(-width / 2f, -height / 2f, width, height);
			// The container is centered on the effect's own size and the button fills it; _Action
			// runs when the button is pressed.
			m_ActiveNode			= UIButton.Create(itemContainer, "active", itemContainer.RectInLCS, string.Empty, defaultStyle, _Action, UIButtonHoverModificator.DarkenColorAndScale);
		}

		m_PayoutPivot			= UINode.Create(this, "payout_pivot", RectInLCS);
		m_PayoutLabel			= UIGlyphText.Create(m_PayoutPivot, "payout", new RectOffset(0, 0, 5, 0).Remove(m_PayoutPivot.RectInLCS), string.Empty, false, TextAnchor.MiddleCenter, GetActiveGlyph, ".1234567890$KMBTQ千萬億万亿");
		// The color attribute is kept so OpenLampRoutine can set the label's alpha.
		m_PayoutLabel.EnableAttribute(m_AttributeColor = new UIAttributeColor(m_PayoutLabel));
	}

	private	IEnumerator	MoveRoutine(float _Delay, Vector2 _Target)
	{
		if (_Delay > 0f)
		{
			yield return new WaitForSeconds(_Delay);
		}

		Vector2 source	= Offset;
		Vector2 target	= _Target;
		float time		= 0f;
		// Offset eases out over 0.6 seconds; the line after the loop snaps to the exact target,
		// since the last frame can overshoot the time.
		while (time < 0.6f)
		{
			yield return null;
			time += Time.deltaTime;
			Offset = EaseFunction.EaseOutBack.Get(source, target, time / 0.6f);
		}
		Offset = target;

		// A random 0.2 to 0.6 second wait, so items moved together start bobbing at different
		// moments.
		yield return IdleRoutine(UnityEngine.Random.Range(0.2f, 0.6f));
	}

	private	IEnumerator	IdleRoutine(float _Delay)
	{
		if (_Delay > 0f)
		{
			yield return new WaitForSeconds(_Delay);
		}

		float upperPosition = Rect.y;
		float lowerPosition = Rect.y - 20f;

		float time = 0f;
		while (m_Idle == true)
		{
			yield return null;
			time += Time.deltaTime;

			// PingPong(time / 2) goes from 0 to 1 in 2 seconds and back in 2, a 4-second cycle
			// between Rect.y and 20 units below.
			float phase = Mathf.PingPong(time / 2f, 1f);
			Vector2 offset = Offset;
			offset.y = EaseFunction.EaseInOutQuad.Get(upperPosition, lowerPosition, phase);
			Offset = offset;
		}
	}

	private	IEnumerator	ClaimLampRoutine()
	{
		// The payout starts at 0.01 scale. It pops to 1.2 over 0.45 seconds while the lamp dims to
		// 0.75 grey.
		Vector3 sourceScale = new Vector3(0.01f, 0.01f, 1f);
		Vector3 targetScale = new Vector3(1.2f, 1.2f, 1f);

		Color sourceColor = m_ActiveNode.Color;
		Color targetColor = new Color(0.75f, 0.75f, 0.75f, 1f);

		if (ExtensionUINode.IsNotNULL(m_PayoutPivot))
		{
			m_PayoutPivot.transform.localScale = sourceScale;
		}

		yield return new WaitForSeconds(0.1f);

		// A second effect is spawned inside the show effect's node 0.1 seconds after the claim.
		UISlotsItemFX.Create(m_ShowFX.FXNode, "fx", m_ShowFX.FXNode.RectInLCS, "slots_genie_lamp_bonus_fx");

		float time = 0f;
		while (time < 0.45f)
		{
			yield return null;
			time += Time.deltaTime;	
			if (ExtensionUINode.IsNotNULL(m_PayoutPivot))
			{
				m_PayoutPivot.transform.localScale = EaseFunction.EaseOutBack.Get(sourceScale, targetScale, time / 0.45f);
			}
			m_ActiveNode.Color = Color.Lerp(sourceColor, targetColor, time / 0.45f);
		}

		if (ExtensionUINode.IsNotNULL(m_PayoutPivot))
		{
			m_PayoutPivot.transform.localScale = targetScale;
		}
		m_ActiveNode.Color = targetColor;
	}

	private	IEnumerator	FadeLampRoutine()
	{
		Color source = m_ActiveNode.Color;
		Color target = new Color(0.35f, 0.35f, 0.35f, 1f);
		float time = 0f;
		while (time < 0.1f)
		{
			yield return null;
			time += Time.deltaTime;
			m_ActiveNode.Color = Color.Lerp(source, target, time / 0.1f);
		}
		m_ActiveNode.Color = target;
	}
	
	private	IEnumerator	OpenLampRoutine()
	{
		// The label is hidden first. The lamp then darkens to 0.35 grey in 0.1 seconds, and after
		// a 1.5-second wait the label fades in over 0.3 seconds, only up to half alpha.
		m_AttributeColor.Alpha = 0f;
		yield return FadeLampRoutine();

		yield return new WaitForSeconds(1.5f);

		float time = 0f;
		while (time < 0.3f)
		{
			yield return null;
			time += Time.deltaTime;
			float phase = time / 0.3f;
			m_AttributeColor.Alpha = Mathf.Lerp(0f, 0.5f, phase);
		}
		m_AttributeColor.Alpha = 0.5f;
	}
	#endregion
}
