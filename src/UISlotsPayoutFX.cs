/*
 * Plays a payout effect. The base effect's SlotsPayoutFX component supplies a payout anchor, under
 * which the amount is drawn as glyph mesh text. A hidden title pivot holds the title and subtitle.
 * After the base animation, the title scales up from zero over 0.3 s. Then, if a payout anchor
 * exists, the amount eases 15 units from its origin and keeps bobbing ±15 around it.
 */
using UnityEngine;
using System.Collections;

public class UISlotsPayoutFX : UISlotsFX
{
	//-----------------------------------------------------
	
	private UINode m_TitlePivot;
	private UINode m_PayoutPivot;
	
	//-----------------------------------------------------
	
	public static UISlotsPayoutFX Create(
		UINode _Group,
		string _ID,
		Rect _Rect,
		string _Title,
		string _Subtitle,
		long _Payout,
		UIStyle _TitleStyle,
		UIStyle _SubTitleStyle
	)
	{
		UISlotsPayoutFX instance = UITools.CreateObject<UISlotsPayoutFX>(_Group, _ID);
		instance.Create(_Rect, _Title, _Subtitle, _Payout, _TitleStyle, _SubTitleStyle);

		return instance;
	}

	private void Create(Rect _Rect, string _Title, string _Subtitle, long _Payout, UIStyle _TitleStyle, UIStyle _SubTitleStyle)
	{
		Create(_Rect, "slots_payout_fx", 1f, 1000);

		SlotsPayoutFX fxComponent = FXNode.GetComponent<SlotsPayoutFX>();
		// The amount text and the floating motion are only created when this yields a node.
		m_PayoutPivot = UITools.AttachNode<UINode>(fxComponent != null ? fxComponent.PayoutNode : null);
		if (m_PayoutPivot.IsNotNULL())
		{
			// The text spans 90% of the width and is centred; for example, a width of 400 gives x
			// -180..180.
			float width = RectInLCS.width * 0.9f;
			// Only digits, '$' and ',' are listed, and each symbol is drawn from a glyph sprite
			// named after it.
			UIMeshText.Create(
				m_PayoutPivot, 
				"payout", 
				new Rect(-width / 2f, 0f, width, 0f),
				Utility.ToDisplayCurrencyString(_Payout, false, false, true, true), 
				true, 
				TextAnchor.MiddleCenter, 
				_Symbol => "Glyphs/FX/fx_glyph_" + UICustomText.GetSymbolName(_Symbol), 
				"0123456789$,"
			).Thickness = 10;
		}

		// Title pivot.
		float titleHeight = _TitleStyle.CalcScreenHeight(_Title, _Rect.width, true);
		float subtitleHeight = _SubTitleStyle.CalcScreenHeight(_Subtitle, _Rect.width, true);

		// The title fills -titleHeight..0 relative to the pivot and the subtitle fills
		// 0..subtitleHeight. Placing the pivot at yMin + titleHeight + 22 therefore starts the
		// title 22 units from the node's yMin edge.
		m_TitlePivot = UINode.Create(FXNode, "title_pivot", new Rect(0f, FXNode.RectInLCS.yMin + titleHeight + 22f, 0f, 0f), false);
		m_TitlePivot.gameObject.SetActive(false);

		// Title.
		UIText.Create(m_TitlePivot, "title", new Rect(-_Rect.width / 2f, -titleHeight, _Rect.width, titleHeight), _Title, _TitleStyle, false);

		// Subtitle.
		UIText.Create(m_TitlePivot, "subtitle", new Rect(-_Rect.width / 2f, 0f, _Rect.width, subtitleHeight), _Subtitle, _SubTitleStyle, false);
	}

	//-----------------------------------------------------

	protected override IEnumerator AnimationRoutine()
	{
		yield return base.AnimationRoutine();
		yield return TitleRoutine(0.3f);
	}

	private IEnumerator TitleRoutine(float _Duration)
	{
		if (m_TitlePivot.IsNULL())
		{
			yield break;
		}

		m_TitlePivot.gameObject.SetActive(true);
		
		m_TitlePivot.transform.localScale = new Vector3(0f, 0f, 1f);

		Vector3 source = new Vector3(0f, 0f, 1f);
		Vector3 target = new Vector3(1f, 1f, 1f);

		float time = 0f;
		while (time < _Duration)
		{
			yield return null;

			time += Time.deltaTime;
			m_TitlePivot.transform.localScale = Vector3.Lerp(source, target, time / _Duration);
		}

		m_TitlePivot.transform.localScale = target;

		if (m_PayoutPivot.IsNULL())
		{
			yield break;
		}

		yield return new WaitForSeconds(0.4f);
		// The float is started rather than yielded, so its endless loop doesn't stop
		// AnimationRoutine from finishing.
		StartCoroutine(FloatRoutine(1.4f));
	}

	private IEnumerator FloatRoutine(float _Duration)
	{
		float origin = m_PayoutPivot.Offset.y;
		float source = origin - 15f;
		float target = origin + 15f;

		Vector2 offset = m_PayoutPivot.Offset;

		float time = 0f;
		while (time < _Duration)
		{
			yield return null;

			time += Time.deltaTime;
			// The first pass eases from the origin to origin - 15, so the bob below starts at one
			// extreme without a jump.
			offset.y = EaseFunction.EaseOut.Get(origin, source, time / _Duration);
			m_PayoutPivot.Offset = offset;
		}

		time = 0f;
		while (true)
		{
			yield return null;

			// time advances one unit per _Duration and wraps at 2, and PingPong turns it into
			// 0→1→0. Each half swing therefore takes 1.4 s.
			time = (time + Time.deltaTime / _Duration) % 2f;
			offset.y = EaseFunction.EaseInOut.Get(source, target, Mathf.PingPong(time, 1f));
			m_PayoutPivot.Offset = offset;
		}
	}
}
