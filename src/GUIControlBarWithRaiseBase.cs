/*
 * An abstract control bar that owns a raise button and a bet slider, both placed under one moving
 * node. CreateRaiseControl builds that node from the union of the slider rect and the button rect.
 * Touch down on the button then opens the slider, or a one-time tutorial, and touch up commits the
 * amount through RaiseOrBet. Subclasses supply the bet range, the rects, the button and the
 * activity checks. UIRender.HotControl holds this node's id from touch down to touch up, which is
 * how touch up knows the press began on the button.
 */
using System;
using UnityEngine;

public abstract class GUIControlBarWithRaiseBase : UINode
{
	private bool m_DisableRaiseControl;

	/// <summary>
	/// ShowRaiseControl sets this to Min when Min exceeds Max, so a release on the button with no
	/// slider still bets Min. It is cleared once spent, or when the press slides off the button
	/// while no slider exists.
	/// </summary>
	private double? m_PreparedBet;

	protected virtual bool DisableRaiseControl
	{
		get
		{
			return m_DisableRaiseControl;
		}
		// Disabling hides an open slider and ends the button hover. Any assignment, true or false,
		// removes an existing tutorial.
		set
		{
			m_DisableRaiseControl = value;
			if (value && RaiseControlSlider.IsActiveSelf)
			{
				HideRaiseControl();
			}
			if (value)
			{
				ButtonRaise.AreaHoverEnded();
			}
			if (RaiseTutorial.IsNotNULL())
			{
				RaiseTutorial.Remove();
			}
		}
	}

	protected virtual bool HasTutorial
	{
		get
		{
			return true;
		}
	}

	protected abstract double Min { get; }

	protected abstract double Max { get; }

	/// <summary>
	/// The slider and the tutorial always open at the lowest allowed amount.
	/// </summary>
	protected double Default
	{
		get
		{
			return Min;
		}
	}

	protected virtual bool MaxIsAllMoney
	{
		get
		{
			return true;
		}
	}

	protected abstract GameID GameID { get; }

	public virtual UIRaiseTutorial RaiseTutorial { get; set; }

	public virtual UIButton ButtonRaise { get; set; }

	public virtual UINode RaiseMovingNode { get; set; }

	public UIRaiseBet RaiseControlSlider { get; set; }

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp;
		}
	}

	public abstract Rect RaiseControlRect { get; }

	public abstract UINode RaiseButtonNode { get; }

	protected abstract Rect RaiseRect { get; }

	public Vector2 RaiseRootOffset { get; private set; }

	public UISize RaiseRectSize { get; private set; }

	protected Vector2 RaiseSliderOffset { get; private set; }

	protected virtual void CreateScreenButtons()
	{
		CreateRaiseControl();
	}

	/// <summary>
	/// Worked example with AllinButtonExtension E, slider (100,50,60,200) and button
	/// (90,260,80,40): the root is 80 wide and 250+E high, the origin is (90,50-E), the button sits
	/// at (0,210+E) and the slider at (10,0,60,200+E). The slider rect therefore grows by E into
	/// the extra strip.
	/// </summary>
	protected void CreateRaiseControl()
	{
		float width = Mathf.Max(RaiseControlRect.xMax, RaiseRect.xMax) - Mathf.Min(RaiseControlRect.x, RaiseRect.x);
		float height = Mathf.Max(RaiseControlRect.yMax, RaiseRect.yMax) - Mathf.Min(RaiseControlRect.y, RaiseRect.y);
		height += UIRaiseBet.AllinButtonExtension;
		// The origin is moved down by the extension, so the strip added to the height lies below
		// the lower y of the two rects.
		Vector2 origin = new Vector2(Mathf.Min(RaiseControlRect.x, RaiseRect.x), Mathf.Min(RaiseControlRect.y, RaiseRect.y) - UIRaiseBet.AllinButtonExtension);
		Rect rootRect = new Rect(0f, 0f, width, height);
		Rect buttonRect = new Rect(RaiseRect.x - origin.x, RaiseRect.y - origin.y, RaiseRect.width, RaiseRect.height);
		RaiseSliderOffset = new Vector2(0f - origin.x, 0f - origin.y);
		RaiseRectSize = new UISize(rootRect.width, rootRect.height);
		Rect sliderRect = new Rect(RaiseControlRect.x - origin.x, RaiseControlRect.y - origin.y - UIRaiseBet.AllinButtonExtension, RaiseControlRect.width, RaiseControlRect.height + UIRaiseBet.AllinButtonExtension);
		RaiseMovingNode = UINode.Create(RaiseButtonNode, "raise_root", rootRect, false);
		RaiseMovingNode.Offset = origin;
		// This is the root's offset relative to the button, the negative of the button's position
		// inside the root.
		RaiseRootOffset = new Vector2(origin.x - RaiseRect.x, origin.y - RaiseRect.y);
		ButtonRaise = CreateCustomRaiseButton(buttonRect, RaiseMovingNode);
		RaiseControlSlider = UIRaiseBet.Create(RaiseMovingNode, "RaiseBet", sliderRect, delegate(double value)
		{
			RaiseOrBet(value);
		}, OnHideRaiseControl, GameID, ButtonRaise);
	}

	/// <summary>
	/// Returns true only when it opens the slider or the tutorial. With Min &gt; Max there is no
	/// range, so Min is stored for the release and false is returned. The tutorial is skipped once
	/// seen, when HasTutorial is false, or when the range is under 0.1. Otherwise it is created and
	/// marked as seen at once.
	/// </summary>
	protected virtual bool ShowRaiseControl()
	{
		double def = Default;
		if (Min > Max)
		{
			m_PreparedBet = Min;
			return false;
		}
		if (!RaiseControlSlider.IsActiveSelf)
		{
			if (Account.instance.RaiseTutorialSeen || !HasTutorial || Max - Min < 0.1)
			{
				ButtonRaise.AreaHovered();
				RaiseControlSlider.Show(Min, Max, def, MaxIsAllMoney);
			}
			else
			{
				TimeoutForTutorial();
				RaiseTutorial = UIRaiseTutorial.Create(this, RaiseControlSlider, GameID, def, Max, ButtonRaise);
				Account.instance.RaiseTutorialSeen = true;
			}
			return true;
		}
		return false;
	}

	protected virtual void HideRaiseControl()
	{
		if (RaiseControlSlider.IsActiveSelf)
		{
			RaiseControlSlider.Hide();
		}
		ButtonRaise.AreaHoverEnded();
	}

	protected virtual void OnHideRaiseControl()
	{
	}

	protected abstract UIButton CreateCustomRaiseButton(Rect _ButtonRect, UINode _Node);

	protected abstract bool RaiseButtonIsActive();

	protected abstract void TimeoutForTutorial();

	/// <summary>
	/// Raise handling runs only while the button is active and the control is not disabled. The
	/// base handler runs at the end in every case except the error return.
	/// </summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		Vector2 position = _Event.Position;
		if (RaiseButtonIsActive() && !DisableRaiseControl)
		{
			if (ButtonRaise.RectInWCS.Contains(position))
			{
				switch (_Event.Type)
				{
				case UIEventType.TouchDown:
				case UIEventType.TouchDown | UIEventType.Check:
					// A second touch down while this node is already hot is logged and dropped
					// without calling the base handler.
					if (UIRender.HotControl == base.UniqueID)
					{
						Debug.LogError("Invalid state of event processing. ScreenPanel shouldn't be HotControl on TouchDown");
						return;
					}
					else
					{
						UIRender.HotControl = base.UniqueID;
						// Check events claim hot control and consume the event, but they do not
						// open the slider.
						if (_Event.IsCheck)
						{
							UseEvent(_Event);
							break;
						}
						ShowRaiseControl();
						UseEvent(_Event);
					}
					break;
				case UIEventType.TouchUp:
					if (UIRender.HotControl == base.UniqueID)
					{
						UIRender.HotControl = 0;
						ButtonRaise.AreaHoverEnded();
						if (RaiseControlSlider.IsActiveSelf)
						{
							// On release, a slider in Normal state commits its rounded amount. In
							// any other state it is only put back to Normal.
							if (RaiseControlSlider.CurrentState == UIRaiseBet.State.Normal)
							{
								RaiseOrBet(RaiseControlSlider.RoundedAmount);
							}
							else
							{
								RaiseControlSlider.CurrentState = UIRaiseBet.State.Normal;
							}
						}
						else if (m_PreparedBet.HasValue)
						{
							RaiseOrBet(m_PreparedBet.Value);
							m_PreparedBet = null;
						}
					}
					break;
				}
			}
			else if (UIRender.HotControl == base.UniqueID)
			{
				// A press that slides off the button releases hot control and switches the slider
				// to Fast.
				switch (_Event.Type)
				{
				case UIEventType.TouchDown:
				case UIEventType.TouchUp:
				case UIEventType.TouchMove:
					UIRender.HotControl = 0;
					if (RaiseControlSlider.IsNotNULL())
					{
						RaiseControlSlider.CurrentState = UIRaiseBet.State.Fast;
					}
					else
					{
						m_PreparedBet = null;
					}
					break;
				}
			}
			else if (_Event.Type == UIEventType.TouchDown && RaiseControlSlider.IsNotNULL() && RaiseControlSlider.IsActiveSelf && RaiseControlSlider.CurrentState == UIRaiseBet.State.Normal && !RaiseControlSlider.RectInWCS.Contains(position) && RaiseControlSlider.isActiveAndEnabled)
			{
				HideRaiseControl();
				base.OnProcessEvent(_Event);
				UseEvent(_Event);
			}
			if (_Event.Type == UIEventType.TouchUp)
			{
				ButtonRaise.AreaHoverEnded();
			}
		}
		base.OnProcessEvent(_Event);
	}

	/// <summary>
	/// The base version only hides the slider. It is reached from the slider's callback and from a
	/// release on the button.
	/// </summary>
	protected virtual void RaiseOrBet(double _Amount)
	{
		HideRaiseControl();
	}
}
