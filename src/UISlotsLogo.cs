/*
 * Base class for per-game logos that carry a free-spins counter, which slides in and out. Create
 * picks the subclass for the slots type and returns null for any other type. Setting FreeSpin
 * updates the label and, through Toggle, runs a 0.6 s coroutine that moves Phase between 0 and 1.
 * Each Phase change repositions and fades m_FreeSpinContainer between the subclass's min and max
 * positions. The animation uses m_FreeSpinContainer and m_FreeSpinsLabel without null checks.
 */
using UnityEngine;

public abstract class UISlotsLogo : UINode
{
	//-----------------------------------------------------

	protected const float SHINE_ANGLE = 80f;
	protected const float SHINE_SIZE = 0.25f;

	private bool m_Toggle = false;
	private float m_Phase = 0f;
	private int m_FreeSpin = 0;

	protected UIShineText m_FreeSpinsLabel;
	protected UINode m_FreeSpinContainer;

	//-----------------------------------------------------

	public  static UISlotsLogo Create(UINode _Group, Rect _Rect, SlotsType _SlotsType)
	{
		UISlotsLogo instance;
		switch (_SlotsType)
		{
			case SlotsType.BUFFALO:
				instance = UITools.CreateObject<UISlotsLogoBuffalo>(_Group, "logo");
				break;
			case SlotsType.CLEOPATRA:
				instance = UITools.CreateObject<UISlotsLogoCleopatra>(_Group, "logo");
				break;
			case SlotsType.GENIES:
				instance = UITools.CreateObject<UISlotsLogoGenies>(_Group, "logo");
				break;
			case SlotsType.DIAMOND_RUSH:
				instance = UITools.CreateObject<UISlotsLogoDiamondRush>(_Group, "logo");
				break;
			case SlotsType.MAYAN_JUNGLE:
				instance = UITools.CreateObject<UISlotsLogoMayanJungle>(_Group, "logo");
				break;
			case SlotsType.UNICORN_KINGDOM:
				instance = UITools.CreateObject<UISlotsLogoUnicornKingdom>(_Group, "logo");
				break;
			case SlotsType.GRAND_FINAL:
				instance = UITools.CreateObject<UISlotsLogoGrandFinal>(_Group, "logo");
				break;
			default:
				return null;
		}
		
		instance.Create(_Rect);
		return instance;
	}

	//-----------------------------------------------------

	public int FreeSpin
	{
		get { return m_FreeSpin; }
		set
		{
			// Negative counts clamp to 0, and diff is the signed change. For example, 3 to 5 gives
			// diff 2 and a shine, while 5 to 3 only updates the text.
			int count = Mathf.Max(0, value);
			int diff = count - m_FreeSpin;
			if (diff == 0)
			{
				return;
			}

			m_FreeSpin = count;
			bool show = m_FreeSpin > 0;

			// At zero the text is left unchanged while the container animates out.
			if (m_FreeSpinsLabel.IsNotNULL() && show)
			{
				m_FreeSpinsLabel.Text = string.Format("FREE SPINS: {0}", m_FreeSpin);
				if (diff > 0)
				{
					m_FreeSpinsLabel.Shine(0f, 0.7f);
				}
			}

			// Toggle ignores an unchanged state, so the slide only restarts when the count crosses
			// between zero and non-zero.
			Toggle(show);
		}
	}

	protected abstract float LogoOffset { get; }

	protected float LogoPosition { get { return (Parent.IsNotNULL() ? Parent.Offset.y : Offset.y); } }

	protected abstract float MinFreeSpinPosition { get; }
	protected abstract float MaxFreeSpinPosition { get; }
	
	private float Phase
	{
		get {return m_Phase;}
		set
		{
			float phase = Mathf.Clamp01(value);
			if (Mathf.Approximately(phase, m_Phase))
			{
				return;
			}

			m_Phase = phase;
			ProcessPhase();
		}
	}

	//-----------------------------------------------------

	private void Toggle(bool? _Toggle = null)
	{
		// A null argument flips the current state.
		bool toggle = _Toggle.HasValue ? _Toggle.Value : !m_Toggle;
		if (toggle == m_Toggle)
		{
			return;
		}

		StopAllCoroutines();
		
		m_Toggle = toggle;
		// Starting from the current Phase rather than from 0 or 1 lets a reversed toggle continue
		// from wherever the interrupted slide stopped.
		float source = Phase;
		float target = (m_Toggle ? 1 : 0);
		
		StartCoroutine(Coroutines.Update(
			
			() =>
			{
				m_FreeSpinContainer.gameObject.SetActive(true);
			},
			
			(_Time) =>
			{
				Phase = Mathf.Lerp(source, target, _Time);
			},
			
			() =>
			{
				if (m_Toggle)
				{
					m_FreeSpinsLabel.Shine(0f, 0.7f);
				}
				else
				{
					m_FreeSpinContainer.gameObject.SetActive(false);
				}
			},
			
			0.6f,
			-1f
		));
	}

	private void ProcessPhase()
	{
		AnimateFreeSpinLabel();
	}

	private void AnimateFreeSpinLabel()
	{
		// The position follows Phase remapped over 0..0.4 and clamped, so the slide with its back
		// ease finishes well before the toggle does.
		float tp = Mathf.Clamp01(Utility.Remap01(Phase, 0f, 0.4f, false));
		
		Vector2 offset = m_FreeSpinContainer.Offset;
		offset.y = EaseFunction.EaseOutBack.Get(MinFreeSpinPosition, MaxFreeSpinPosition, tp);
		m_FreeSpinContainer.Offset = offset;
		
		// Alpha follows Phase remapped over 0..SHINE_SIZE (0.25), so the container is already
		// opaque early in the slide.
		m_FreeSpinContainer.Alpha = Utility.Remap01(Phase, 0f, SHINE_SIZE, false);
	}
}
