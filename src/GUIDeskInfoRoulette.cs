/*
 * Sets up a desk info panel with the outside-bet limits of the table's roulette category. On HD it
 * also keeps the desk animation in step with the table camera's view transitions. Init reads the
 * limits, samples the start pose, and subscribes OnCameraViewChanged to
 * TableAnimator.SampleAnimation, which OnDestroy unsubscribes. On each callback a clip is chosen
 * from the animator's from/to view modes and sampled at the animator's phase.
 */
using UnityEngine;

public class GUIDeskInfoRoulette : GUIDeskInfo
{
	// PUBLIC METHODS

	public void	Init(Roulette _Roulette)
	{
		// save parameters
		m_Roulette = _Roulette;

		// Casts the session table to RouletteTableInfo to reach its category.
		RouletteCategory RouletteCategory = ((RouletteTableInfo) m_Roulette.Session.Table).Category;

		// The seeds mean the OUTSIDE entry's own limits pass through unchanged. If the category
		// has no OUTSIDE entry, Init receives double.MaxValue and 0.
		double MinBet = double.MaxValue;
		double MaxBet = 0.0f;
		BetMinMax OutsideBet;
		if (RouletteCategory.Bets.TryGetValue((int) CellInfo.Type.OUTSIDE, out OutsideBet))
		{
			MinBet = OutsideBet.MinBet < MinBet? OutsideBet.MinBet : MinBet;
			MaxBet = OutsideBet.MaxBet > MaxBet? OutsideBet.MaxBet : MaxBet;
		}	
		
		Init(MinBet, MaxBet);

		// At first we must apply animation frame for avoid changes in spectate view.
		if (AnimateDesk)
		{
			// Poses the desk at frame 0 of the perspective-to-spin clip before any view change
			// arrives.
			Animation.GetClip(AnimPerspectiveToSpin).SampleAnimation(gameObject, 0.0f);
		}

		// adding callbacks
		m_Roulette.TableAnimator.SampleAnimation += OnCameraViewChanged;
	}

	// MONOBEHAVOUR METHODS

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// removing callbacks
		m_Roulette.TableAnimator.SampleAnimation -= OnCameraViewChanged;
	}

	// PRIVATE METHODS
	//
	Animation Animation
	{
		get
		{
			if (m_Animation == null)
			{
				// Looked up once and cached in m_Animation.
				m_Animation = GetComponent<Animation>();
			}
			return m_Animation;
		}
	}

	bool AnimateDesk
	{
		get
		{
			return AppConfig.IS_HD;
		}
	}

	string AnimPerspectiveToSpin
	{
		get
		{
			return "Desk-Rotation_Mp to Game";
		}
	}

	string AnimSpectateToSpin
	{
		get
		{
			return "Desk-Rotation_Intro to Game";
		}
	}

	string AnimOrthoToSpin
	{
		get
		{
			return "Desk-Rotation_Top to Game";
		}
	}

	AnimationClip ActualClip
	{
		get
		{
			var ValueFrom = (ViewModeRoulette) m_Roulette.TableAnimator.ViewModeFrom;
			var ValueTo = (ViewModeRoulette) m_Roulette.TableAnimator.ViewModeTo;

			// A clip is chosen only for a transition into or out of SPIN between two different
			// modes. Spectate is checked first, then perspective, then orthogonal. For example,
			// SPECTATE→SPIN gives the spectate clip, while PERSPECTIVE→ORTHOGONAL returns null.
			if ((ValueTo == ViewModeRoulette.SPIN || ValueFrom == ViewModeRoulette.SPIN) && ValueFrom != ValueTo)
			{
				if (ValueTo == ViewModeRoulette.SPECTATE || ValueFrom == ViewModeRoulette.SPECTATE)
				{
					return Animation.GetClip(AnimSpectateToSpin);
				}
				else if (ValueFrom == ViewModeRoulette.PERSPECTIVE || ValueTo == ViewModeRoulette.PERSPECTIVE)
				{
					return Animation.GetClip(AnimPerspectiveToSpin);
				}
				else if (ValueFrom == ViewModeRoulette.ORTHOGONAL || ValueTo == ViewModeRoulette.ORTHOGONAL)
				{
					return Animation.GetClip(AnimOrthoToSpin);
				}
			}

			return null;
		}
	}

	bool NeedToSwitchAnimation
	{
		get
		{
			// This is the same test as the outer condition in ActualClip.
			if ((((ViewModeRoulette) m_Roulette.TableAnimator.ViewModeTo == ViewModeRoulette.SPIN) ||
				((ViewModeRoulette) m_Roulette.TableAnimator.ViewModeFrom == ViewModeRoulette.SPIN))
				&&
				(m_Roulette.TableAnimator.ViewModeFrom != m_Roulette.TableAnimator.ViewModeTo))
			{
				return true;
			}

			return false;
		}
	}

	void UpdateViewMode()
	{
		if (!AnimateDesk)
		{
			return;
		}

		if (!NeedToSwitchAnimation)
		{
			return;
		}

		AnimationClip ActivationAnimation = ActualClip;

		if (ActivationAnimation == null)
		{
			return;
		}
			
		// Sampling time is the clip length scaled by the animator phase. For example, a 2 s clip
		// at phase 0.25 is sampled at 0.5 s.
		ActivationAnimation.SampleAnimation(gameObject, ActivationAnimation.length * m_Roulette.TableAnimator.AnimationPhase);
	}

	// EVENT HANDLERS

	void OnCameraViewChanged()
	{
		UpdateViewMode();
	}

	// MEMBERS

	Roulette			m_Roulette;
	Animation			m_Animation;
}
