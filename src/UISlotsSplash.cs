/*
 * Splash node, loaded and cloned by slots type and narrow flag, framed between a narrow or regular
 * unsafe zone and the shared safe zone. One Phase from 0 to 1 drives both the content scale and
 * the sampled animation clip. The Phase setter and OnValidate both run ProcessPhase. Envelope and
 * Expand call Resize, which fits the node to the target rect, or to the screen when there is no
 * target, and then sets the phase.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UISlotsSplash : UIPerspectiveNode
{
	public static UISlotsSplash Create(UINode _Group, SlotsType _SlotsType, UINode _Target)
	{
		return Create(_Group, _SlotsType, false, _Target);
	}
	public static	UISlotsSplash Create(UINode _Group, SlotsType _SlotsType, bool _Narrow, UINode _Target)
	{
		string name = string.Format("Splashes/{0}_{1}_splash", _SlotsType.ToString().ToLowerInvariant(), _Narrow ? "narrow" : "regular");

		UISlotsSplash result = ResourceManager.Load<UISlotsSplash>(name);

		if(ExtensionUINode.IsNULL(result))
		{
			return null;
		}

		Transform group = _Group.IsNotNULL() ? _Group.transform : null;

		UISlotsSplash clone = Object.Instantiate<UISlotsSplash>(result, group);

		if(_Group.IsNotNULL())
		{
			_Group.LinkChild(clone);
		}

		clone.Create(_SlotsType, _Narrow, _Target);

		return clone;
	}

	[SerializeField, Range(0f, 1f)]		float m_Phase;
	[SerializeField]					bool  m_Narrow;
	[SerializeField]					AnimationClip m_AnimationClip;
	[SerializeField]					Transform m_Content;
	[SerializeField]					UINode	  m_Target;

	SlotsType m_SlotsType;

	public	SlotsType SlotsType						{ get { return m_SlotsType; } }
	/// <summary>
	/// A value approximately equal to the current phase is ignored, so nothing is recomputed.
	/// </summary>
	public	float	  Phase								{ get { return m_Phase; } set { if(Mathf.Approximately(value, m_Phase)) { return; } m_Phase = value; ProcessPhase(); } }
	private	Vector2   SafeZone							{ get { return UISlotsTable.SafeZone; } }
	private Vector2   UnsafeZone						{ get { return m_Narrow ? UISlotsTable.NarrowUnsafeZone : UISlotsTable.RegularUnsafeZone; } }

	public	UINode	  Target							{ set { if(m_Target.IsNotEqual(value)) { InitializeRenderers(m_Target = value); } } }

	void OnValidate()
	{
		ProcessPhase();
	}

	[ContextMenu("Shrink")]
	public void Envelope()
	{
		Resize(UnsafeZone, 0f);
	}
	[ContextMenu("Expand")]
	public void Expand()
	{
		Resize(SafeZone, 1f);
	}

	public	void	Resize(Vector2 _Zone, float _Phase)
	{
		Rect rect = m_Target.IsNotNULL() ? m_Target.RectInLCS : UICamera.ScreenRect;

		float cameraAspect = rect.width / rect.height;

		float scaleX = rect.width / _Zone.x;
		float scaleY = rect.height / _Zone.y;

		// The larger ratio makes the zone cover the whole rect: a 1920x1080 rect with a 1000x1000
		// zone gives 1.92 against 1.08, so the scale is 1.92.
		float scale = Mathf.Max(scaleX, scaleY);

		transform.localPosition = rect.center;

		transform.localScale = new Vector3(scale, scale, 1f);
		// A 180 degree turn about X flips the vertical axis.
		transform.localRotation = Quaternion.Euler(180f, 0f, 0f);

		Rect r = new Rect(Vector2.zero, _Zone);
		r = Utility.FitRect(r, cameraAspect);

		RectInLCS = new Rect(-r.size / 2, r.size);

		Phase = _Phase;
	}

	private void Create(SlotsType _SlotsType, bool _Narrow, UINode _Target)
	{
		m_SlotsType = _SlotsType;
		// m_Narrow must be set before UnsafeZone is read for the initial rect, since that property
		// depends on it.
		m_Narrow = _Narrow;
		m_Target = _Target;

		RectInLCS = new Rect(-UnsafeZone.x / 2, -UnsafeZone.y / 2, UnsafeZone.x, UnsafeZone.y);

		EnableAttribute(UIAttributeMask.ID, true);

		InitializeRenderers(m_Target);
	}

	private	void	ProcessPhase()
	{
		ProcessScale();
		ProcessAnimation();
	}
	private void ProcessScale()
	{
		Rect rect = m_Target.IsNotNULL() ? m_Target.RectInLCS : UICamera.ScreenRect;

		float cameraAspect = rect.width / rect.height;


		// Stretches the safe zone to the target aspect two ways, once keeping its width and once
		// keeping its height. It keeps the result with the smaller area and lerps the scale from 1
		// to that shrink factor by Phase. A 1000x800 safe zone at 16:9 keeps 1000x562.5, giving a
		// factor of 0.703.
		Vector2 larger			= new Vector2(SafeZone.x, SafeZone.x / cameraAspect);
		Vector2 higher			= new Vector2(SafeZone.y * cameraAspect, SafeZone.y);

		float SquareLarger		= Mathf.Abs(larger.x * larger.y);
		float SquareHigher		= Mathf.Abs(higher.x * higher.y);

		Vector2 bigger			= SquareLarger < SquareHigher ? larger : higher;

		float scaleX			= bigger.x / SafeZone.x;
		float scaleY			= bigger.y / SafeZone.y;

		float maxScale			= Mathf.Min(scaleX, scaleY);
		float lerpedScale		= Mathf.Lerp(1f, maxScale, Phase);

		m_Content.localScale	= new Vector3(lerpedScale, lerpedScale, lerpedScale);
	}
	private	void	ProcessAnimation()
	{
		// Without a clip only the scale step runs; with one, the clip is sampled at the same
		// fraction of its length.
		if(m_AnimationClip == null)
		{
			return;
		}

		float time = m_AnimationClip.length * Phase;

		m_AnimationClip.SampleAnimation(gameObject, time);
	}
}
