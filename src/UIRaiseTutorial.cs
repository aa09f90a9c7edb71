using System.Collections;
using UnityEngine;

/// <summary>
/// Shown the first time a player opens the raise control: the slider opens on the default
/// stake and a finger drags it up to the maximum and back, so the player sees how the amount is
/// chosen. It removes itself when the demonstration ends; the raise button works as usual after.
/// </summary>
public class UIRaiseTutorial : UINode
{
	private const float MOVE_TIME = 1f;
	private const float PAUSE_TIME = 0.3f;

	private UIRaiseBet m_Slider;
	private UIFinger m_Finger;
	private double m_Default;
	private double m_Max;

	public static UIRaiseTutorial Create(UINode _Group, UIRaiseBet _Slider, GameID _GameID, double _Default, double _Max, UIButton _RaiseButton)
	{
		UIRaiseTutorial tutorial = UITools.CreateObject<UIRaiseTutorial>(_Group, "raise_tutorial");
		tutorial.Create(_Slider, _GameID, _Default, _Max, _RaiseButton);
		return tutorial;
	}

	private void Create(UIRaiseBet _Slider, GameID _GameID, double _Default, double _Max, UIButton _RaiseButton)
	{
		Create(_Slider.RectInLCS);
		IgnoreEvents = true;
		m_Slider = _Slider;
		m_Default = _Default;
		m_Max = _Max;

		m_Slider.Show(_Default, _Max, _Default);
		if (_RaiseButton.IsNotNULL())
		{
			_RaiseButton.AreaHovered();
		}

		// The blackjack table has its own finger; the poker tables share the three-card one.
		UIStyle fingerStyle = _GameID == GameID.BLACKJACK ? UIRender.GetStyle("blackjack_tutorial_finger")
			: AppConfig.IS_HD ? UIRender.GetStyle("tcpoker_tutorial_finger_hd") : UIRender.GetStyle("tcpoker_tutorial_finger");
		m_Finger = UIFinger.Instantiate(m_Slider, fingerStyle);
		StartCoroutine(Demonstrate());
	}

	protected override void DoDestroy()
	{
		if (m_Finger.IsNotNULL())
		{
			m_Finger.Remove();
		}
		base.DoDestroy();
	}

	private IEnumerator Demonstrate()
	{
		Vector2 from = m_Slider.CenterForValue(m_Default);
		m_Finger.MoveInstant(from);
		yield return m_Finger.MoveAndTouch(from, 0f, PAUSE_TIME);

		yield return StartCoroutine(Drag(m_Default, m_Max));
		yield return new WaitForSeconds(PAUSE_TIME);
		yield return StartCoroutine(Drag(m_Max, m_Default));

		yield return m_Finger.TouchUp(PAUSE_TIME);
		Remove();
	}

	/// <summary>
	/// Moves the finger along the slider and the slider's value with it.
	/// </summary>
	private IEnumerator Drag(double _From, double _To)
	{
		for (float time = 0f; time < MOVE_TIME; time += Time.deltaTime)
		{
			double value = _From + (_To - _From) * (time / MOVE_TIME);
			m_Slider.UpdateVal(value);
			m_Finger.MoveInstant(m_Slider.CenterForValue(value));
			yield return null;
		}
		m_Slider.UpdateVal(_To);
		m_Finger.MoveInstant(m_Slider.CenterForValue(_To));
	}
}
